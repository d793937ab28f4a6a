using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using InfoMationAction = SolraDex.Dyxxgl.Data.InfoMationAction;

namespace SolraDex.Dyxxgl.Web.Train
{
    /// <summary>
    /// Saves an appraisal record from the urlparms payload.
    /// </summary>
    class MinZhuPYAdd: SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Every path, including a missing payload or a thrown exception, forwards to
            // "success", so the caller cannot tell whether the save happened.
            if (request["urlparms"] != null)
            {
                try
                {
                    InfoMationAction.InfoDataCommon.SaveAddNewInformation(request["urlparms"].ToString(), "c06");
                    return mapping.FindForward("success");
                }
                catch (Exception)
                {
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
