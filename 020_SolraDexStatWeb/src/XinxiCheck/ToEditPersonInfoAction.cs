/*
 * Prepares the person-editing view. It ensures a session DataSource under "ds" and passes pclass
 * to the template. When a personbrouse parameter exists and ap0101 is non-empty, it queries table
 * a01 for matching a00 and a0101 rows and puts the DataTable in the context as ap0101sperson. The
 * view is chosen from type: "gb" forwards to "gb", and anything else, including a missing type,
 * forwards to "dy".
 */
using System;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System.Data;
using System.Web;

using SolraDex.ezWeb.Util;
using SolraDex.Stat.Web.Model;
using System.Data.OleDb;


using ICSharpCode.SharpZipLib.Zip;




namespace SolraDex.Stat.Web.XinxiCheck
{
    class ToEditPersonInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute( System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping )
        {
            string pclass = request["pclass"];

            string groupId = request["groupId"];
            string personId = request["personId"];
            string type = request["type"];

            form.Ctx.Put("pclass", pclass);

            //获取当前session的ds,session为空则创建
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new DataSource();
            }

            // Only the presence of personbrouse matters, so even an empty value enters this
            // branch. ap0101, by contrast, must also be non-empty.
            if (request["personbrouse"] != null)
            {
                if ((request["ap0101"] ?? "") != "")
                {
                    string a0101 = request["ap0101"].ToString();
                    // Rows match ap0101 against bjxa0112 and pclass against bjxa0111, ordered by
                    // a00 descending. A null pclass is compared as an empty string. The query runs
                    // through the static DataSource.ExecuteQuery, not the session instance.
                    DataTable tb = DataSource.ExecuteQuery("select a00,a0101 from a01 where bjxa0112 = '" + a0101.Replace("'", "''") + "' and bjxa0111='" + (pclass ?? "").Replace("'", "''") + "' order by a00 desc");

                    form.Ctx.Put("ap0101sperson", tb);                
                }

            }




            // The comparison is exact and case-sensitive, so "GB" goes to "dy".
            if (type == "gb")
            {
                return mapping.FindForward( "gb" );

            }
            else
            {
                return mapping.FindForward( "dy" );

            }

        }
    }
}
