/*
 * Renames or deletes one saved history list, keyed by UserID and SaveDate, then reloads the
 * history list and passes it to the view as dt.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    class EditHistorySelfDefiningPersonList : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListName_SelfDefining shldata = new BAP_PersonListName_SelfDefining();

            string type = request["type"] == null ? "" : request["type"];
            string UserID = request["UserID"] == null ? "" : request["UserID"];
            string SaveDate = request["SaveDate"] == null ? "" : request["SaveDate"];
            string NewName = request["NewName"] == null ? "" : request["NewName"];

            // Only type "rename" renames; any other value, including a missing one, deletes the
            // entry.
            if (type == "rename")
            {
                shldata.ReName(UserID, SaveDate,NewName);
            }
            else
            {
                shldata.Delete(UserID, SaveDate);
            }

            
            // The list is reloaded after the change so the view already shows the rename or the
            // removal.
            DataTable shl = shldata.ReloadHisList("");
            form.Ctx.Put("dt", shl);

            return mapping.FindForward("success");
        }
    }
}
