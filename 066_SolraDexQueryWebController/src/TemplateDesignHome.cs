/*
 * Gives the template design start page the list of systems from jb_systemid. When the current user
 * has an entry in Bap_User_Grp_DisplayTemplate_R, it also passes the user's display template and
 * group. Query errors are swallowed, so the page always forwards to "success" with whatever was
 * loaded.
 */
using System;
using System.Web;
using SolraDex.Query.Data;
using System.Data;
using SolraDex.GBXXGL.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Query.Web.Controller
{
    public class TemplateDesignHome : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // This line sits outside the try block, so a missing USER_ID throws before any query
            // runs.
            string userid = HttpContext.Current.Session["USER_ID"].ToString();
            string sql = "select distinct s.* from jb_systemid s ";
            DataTable dt = null;
            try
            {
                dt = DataSource.ExecuteQuery(sql);                
                form.Ctx.Put("dtsys", dt);
                // top 1 ordered by grpcod picks the user's row with the lowest group code.
                sql = " select top 1 displaytemplateid,grpcod from dbo.Bap_User_Grp_DisplayTemplate_R where userid='" + SqlText(userid) + "' order by grpcod ";
                DataTable dtTemp = DataSource.ExecuteQuery(sql);
                if (dtTemp.Rows.Count > 0)
                {
                    // With no row, userdis and usergrp are simply absent from the context.
                    string userdis = dtTemp.Rows[0][0] + "";
                    string usergrp = dtTemp.Rows[0][1] + "";
                    form.Ctx.Put("userdis", userdis);
                    form.Ctx.Put("usergrp", usergrp);
                }
            }
            catch (Exception)
            {
            }

            return mapping.FindForward("success");

        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
