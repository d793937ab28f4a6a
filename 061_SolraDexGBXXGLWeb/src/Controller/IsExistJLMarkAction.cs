/*
 * Decides whether an experience mark may be deleted by looking up the persons linked to it in
 * A01_JLMark_R, then puts a message in the context's error entry.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 该标记是否被选择，如果被选择就不能删除
    /// </summary>
    class IsExistJLMarkAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string userID = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string biaoji = WebCommon.GetContextValue(form, request, "biaoji");
            string personid = WebCommon.GetContextValue(form, request, "a00");

            string success = "success";
            string sql = @"SELECT A00 FROM dbo.A01_JLMark_R 
                        WHERE Dmcod='" + JLMarkAction.SqlText(biaoji) + @"'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            string error = "";
            // The message stays empty when no person is linked. Otherwise it says another cadre
            // holds the mark, and it narrows to the current person when any linked A00 equals
            // personid; for example, links p1 and p2 with personid p2 give the second message.
            if (dt.Rows.Count >= 1)
            {
                error = "该经历被其他干部选定，不能删除";
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["A00"].ToString() == personid)
                    {
                        error = "该经历被选定，不能删除";
                    }
                }
            }
            form.Ctx.Put("error", error);
            return mapping.FindForward(success);
        }
    }
}
