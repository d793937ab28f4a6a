/*
 * Finds the display template saved for a group code by any user of the session's node and returns
 * its id as "ids", or "notfind". The group code comes from the request or, if that is empty, from
 * the context. When the stored template id is absent from BAP_QUERY_DISPLAY_TEMPLATE, the mappings
 * for that group and node's users are deleted, so later lookups return "notfind" straight away.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
    class getZdyTemplateIdAction : Action
    {
        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string grpcod = request["grpcod"] != null ? (request["grpcod"]) : "";
            if ((grpcod == "") || (grpcod == null))
            {
                grpcod = (form.Ctx.Get("grpcod") != null ? form.Ctx.Get("grpcod").ToString() : "");
            }
            grpcod = grpcod.Replace("'", "''");

            //获取节点Id
            string NodeID = HttpContext.Current.Session["Node_ID"].ToString();

            //获取节点下面的所有用户
            string user_id = "select user_id from bap_user where nodeid = '" + NodeID + "'";

            string sql = "";
            string sql2 = "";

            //条件语句
            sql = " select displayTemplateid from Bap_User_Grp_DisplayTemplate_R where userid in("+user_id+") and grpcod = '"+grpcod+"' and systemid = 2000";
            sql2 = " delete from Bap_User_Grp_DisplayTemplate_R where userid in(" + user_id + ") and grpcod = '" + grpcod + "' and systemid = 2000";

            //分组查询某组织下面用户的显示模板
         DataTable dt = DataSource.ExecuteQuery(sql);

         if (dt.Rows.Count>0)
         {
             // Only the first row is checked. When several users have mappings, the one used
             // depends on the order the query returns.
             string temid = dt.Rows[0].ItemArray[0].ToString();
             //是否存在这种情况
            if (DataSource.ExecuteQuery("select displayTemplateid from BAP_QUERY_DISPLAY_TEMPLATE where displayTemplateid = '" + temid + "'").Rows.Count>0)
            form.Ctx.Put("ids", dt.Rows[0].ItemArray[0].ToString());
            else
             {
                 form.Ctx.Put("ids", "notfind");
                 DataSource.ExecuteNonQuery(sql2);
             }
         }
         else
         {
             form.Ctx.Put("ids", "notfind");
         }
    

            return mapping.FindForward("success");
        }

        #endregion
    }
}
