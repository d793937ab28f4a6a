/*
 * Loads the experience marks visible for one person into the context and forwards to the matching
 * view. It runs the study query when marktype is "2" and the work query otherwise.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
namespace SolraDex.GBXXGL.Web.Controller
{
    class LoadJLMarkAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string userID = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string personid = WebCommon.GetContextValue(form, request, "personid");
            string forward = WebCommon.GetContextValue(form, request, "forward");
            //标记类型 1经历 2学习
            string markType = WebCommon.GetContextValue(form, request, "marktype");
            forward = forward == "" ? "success" : forward;
            // Creating a JLMarkAction reads USER_ID from the session in its field initializer, and
            // the per-user branch of both queries filters on that value.
            JLMarkAction jl = new JLMarkAction();
            if (markType == "2")
            {
                string sql = jl.getPersonXXJLMark(personid);
                DataTable dt = DataSource.ExecuteQuery(sql);
                form.Ctx.Put("defaultXuexiItems", dt);
                // The study branch always forwards to "double" and ignores the forward value.
                return mapping.FindForward("double");
            }
            else
            {
                string sql = jl.getPersonJLMark(personid);
                DataTable dt = DataSource.ExecuteQuery(sql);
                form.Ctx.Put("defaultBiaojiItems", dt);
                return mapping.FindForward(forward);
            }
        }
    }
}
