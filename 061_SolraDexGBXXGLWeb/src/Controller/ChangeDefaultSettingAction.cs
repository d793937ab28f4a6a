/*
 * Reads TemplateID from the form or request and, when it is not empty, passes it to
 * XinXiGaiLanAction.InsertOrUpdateBAP_Userconfig. The view always gets an "error" value, empty on
 * success or the exception message on failure, and the forward is always "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class ChangeDefaultSettingAction:Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string forward = "success";
            string TemapetID = WebCommon.GetContextValue(form, request, "TemplateID");
            //设置返回消息
            string strResult = "";
            try
            {
                // An empty TemplateID skips the update, so "error" stays empty.
                if (TemapetID != "")
                {
                    XinXiGaiLanAction.InsertOrUpdateBAP_Userconfig(TemapetID);
                }
            }
            catch (Exception ex)
            {
                // The exception is caught and reported, so a failed update still forwards to
                // "success".
                strResult = ex.Message;
            }
            form.Ctx.Put("error", strResult);
            return mapping.FindForward(forward);
        }
    }
}
