/*
 * Checks whether a unit has child units in zb02_hiber. If it has, result becomes "*" followed by
 * that unit's dmcpt from zb02; otherwise result is an empty string. The unit id comes from the
 * request, or from the form context when the request has none.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;

namespace SolraDex.DataShare.Web.Unit
{
    public class UnitHasSubAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            Object occ = "";
            string str = "";
            string checkid = request["checkid"] + "";
            if (checkid == "")
            {
                checkid = (form.Ctx.Get("checkid") + "");
            };

            if (checkid != "")
            {
                // ExecuteScalar returns the first matching dmcod, or null when no row names this
                // unit as its parent.
                string sql = "select dmcod from zb02_hiber where dmparentcod=@checkid";
                SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);

                conn.Open();
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.Parameters.AddWithValue("@checkid", checkid);
                    occ = cmd.ExecuteScalar();
                    if (occ != "" && occ !=null)
                    {
                        cmd.CommandText = "select dmcpt from zb02 where dmcod=@checkid";
                        // The command and its @checkid parameter are reused for the name lookup;
                        // the "*" prefix marks a unit that has children.
                        str = "*" + cmd.ExecuteScalar().ToString();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }


            // Written on every path that does not throw, and empty when checkid was missing or no
            // child was found.
            form.Ctx.Put("result", str);

            return mapping.FindForward("success");
        }
    }
}
