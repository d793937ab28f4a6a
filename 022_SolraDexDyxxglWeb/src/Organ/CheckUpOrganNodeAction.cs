/*
 * Sets result for the page from two lookups. The first checks whether the organisation named
 * oldorganname sits directly under organid in partymana_hiber. The second checks whether organid
 * belongs to the given node. The node check runs second, and whenever organid has a d01_node_r row
 * it overwrites what the name check stored.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class CheckUpOrganNodeAction : Action
    {
        public static int i = 0;
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string organid = request["organid"].ToString();
            string nodeid = request["nodeid"].ToString();
            string oldorganname = request["oldorganname"].ToString();

            #region 数据库查询
            DataTable dt = DataSource.ExecuteQuery("select nodeid from d01_node_r where d00='" + organid.Replace("'", "''") + "'");
            DataTable dtID = DataSource.ExecuteQuery("select dmcod from partymana where dmcpt = '" + oldorganname.Replace("'", "''") + "'");

            // dmcod comes from the first partymana row with that name. With no such row, result is
            // first set to false. When the stored parent differs from organid, nothing is put at
            // this stage.
            if (dtID.Rows.Count > 0)
            {
                DataTable dtUpID = DataSource.ExecuteQuery("select dmparentcod from partymana_hiber where dmcod = '" + dtID.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'");
                
                if (dtUpID.Rows.Count!=0)
                {
                    if (dtUpID.Rows[0].ItemArray[0].ToString() == organid)
                    {
                        form.Ctx.Put("result", true);
                    }
                }
            }
            else
            {
                form.Ctx.Put("result", false);
            }
            if (dt.Rows.Count!=0)
            {
                // Only the first node row is compared. On a mismatch, Organ.CheckUpOrganNode
                // decides the final value. If organid has no node row and the name check put
                // nothing, result stays absent.
                if (dt.Rows[0].ItemArray[0].ToString() == nodeid && dt.Rows.Count != 0)
                {
                    form.Ctx.Put("result", true);
                }
                else
                {
                    if (SolraDex.Dyxxgl.Data.Organ.CheckUpOrganNode(organid, nodeid))
                    {
                        form.Ctx.Put("result", true);
                    }
                    else
                    {
                        form.Ctx.Put("result", false);
                    }
                }
            }
            
            #endregion

            return mapping.FindForward("success");

        }
    }
}
