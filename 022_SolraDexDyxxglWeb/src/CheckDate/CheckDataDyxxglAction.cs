/*
 * Reads the "persons" value through WebCommon.GetContextValue_GUID, which is given both the form
 * and the request. It puts that value into the template context under the same key and then
 * forwards to "success".
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;

namespace SolraDex.Dyxxgl.Web.CheckDate
{
    class CheckDataDyxxglAction : Action
    {
        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strpersons = WebCommon.GetContextValue_GUID(form,request,"persons");
            form.Ctx.Put("persons", strpersons );
            return mapping.FindForward("success");
        }

        #endregion
    }
}
