/*
 * Passes the urlparms request value to SaveEditInformation with code BJJA99 when it is present.
 * Every outcome forwards to success.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Util;
namespace SolraDex.Dyxxgl.Web.Train
{
    class fwqzAdd : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Without urlparms nothing is saved.
            if (request["urlparms"] != null)
            {
                try
                {
                    SolraDex.Dyxxgl.Data.InfoMationAction.InfoDataCommon.SaveEditInformation(request["urlparms"].ToString(), "BJJA99");
                    return mapping.FindForward("success");
                }
                catch (Exception e)
                {
                    // A failed save still forwards to success, so the page learns of it only
                    // through errInfo, which holds the exception message.
                    form.Ctx.Put("errInfo", e.Message);
                    return mapping.FindForward("success");
                }
            }
            else
            {
                return mapping.FindForward("success");
            }
        }
    }
}
