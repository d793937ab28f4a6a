/*
 * Saves a new record when the request carries urlparms, passing that text with the "BJJA11"
 * argument to InfoDataCommon.SaveAddNewInformation. Any exception from the save forwards to
 * "first". A successful save, or a request without urlparms, forwards to "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data.InfoMationAction;

namespace SolraDex.Dyxxgl.Web.EducationManage {
    class DangYuanJiaoYuAdd : Action {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
            // Without urlparms nothing is saved and the request still forwards to success.
            if (request["urlparms"] != null) {
                try {
                    InfoDataCommon.SaveAddNewInformation(request["urlparms"].ToString(), "BJJA11");
                    return mapping.FindForward("success");
                } catch (Exception) {
                    return mapping.FindForward("first");
                }
            }
            return mapping.FindForward("success");
        }
    }
}
