/*
 * Saves the encoded urlparms value as a new record under code c06 through
 * InfoDataCommon.SaveAddNewInformation. The request then returns to the same success view whatever
 * the save did, so the view tells outcomes apart only by errInfo.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using InfoMationAction = SolraDex.Dyxxgl.Data.InfoMationAction;

namespace SolraDex.Dyxxgl.Web.Train
{
    class MinZhuPYAdd: SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Every path forwards to "success"; a thrown exception leaves its message as errInfo.
            if (request["urlparms"] != null)
            {
                try
                {
                    InfoMationAction.InfoDataCommon.SaveAddNewInformation(request["urlparms"].ToString(), "c06");
                    return mapping.FindForward("success");
                }
                catch (Exception e)
                {
                    form.Ctx.Put("errInfo", e.Message);
                    return mapping.FindForward("success");
                }
            }
            else
            {
                // Without urlparms, nothing is saved and errInfo stays unset, so the view cannot
                // tell this case from a completed save.
                return mapping.FindForward("success");
            }
        }
    }
}
