/*
 * Saves a reviewer's suggestion for one checked record through UpdateCheckSuggestion. For type
 * "info" it then re-runs partsCheckAction to rebuild the check listing and forwards to
 * "infosuccess"; otherwise it forwards to "success". The request's xml value is kept URL-encoded
 * as "errxml" for the page.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class partsCheckEditAction : Action
    {
        #region 数据体检处理流程
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personID = request["personid"];//人员编码
            string RecordID = request["RecordID"];
            string errRecordid = request["errrecordid"];
            
            string dsc = request["suggestion"];
            string type = request["type"];
            // A missing xml value is encoded as "".
            string xml = HttpUtility.UrlEncode(request["xml"] != null ? request["xml"] : "");
            string forwarding = "";
            BAP_DataCheck_ListDAO dataCheckDao = new BAP_DataCheck_ListDAO();
            dataCheckDao.UpdateCheckSuggestion(personID, RecordID, errRecordid, dsc, type);
            if (type == "info")
            {
                partsCheckAction partsChheckAction = new partsCheckAction();
                // The nested Execute receives the same request, so its dmcod and type values drive
                // the rebuilt listing. Only the context values it sets are used; its returned
                // forward is discarded in favour of "infosuccess".
                partsChheckAction.Execute(request, response, form, mapping);
                forwarding = "infosuccess";
            }
            else
            {
                forwarding = "success";
            }
            form.Ctx.Put("errxml", xml);
            return mapping.FindForward(forwarding);
        }
        #endregion
    }
}
