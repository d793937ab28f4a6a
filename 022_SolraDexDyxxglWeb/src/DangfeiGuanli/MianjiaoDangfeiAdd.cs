/*
 * Saves edited A01 information passed in the urlparms request value.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data.InfoMationAction;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    class MianJiaoDangFeiAdd : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Without urlparms nothing is saved and the success forward is returned. If saving
            // throws, the exception is dropped and the 'first' forward is returned instead.
            if (request["urlparms"] != null)
            {
                try
                {
                    InfoDataCommon.SaveEditInformation(request["urlparms"].ToString(),"A01");
                    return mapping.FindForward("success");
                }
                catch (Exception er)
                {
                    return mapping.FindForward("first");
                }
            }
            else
            {
                return mapping.FindForward("success");
            }
        }
    }
}
