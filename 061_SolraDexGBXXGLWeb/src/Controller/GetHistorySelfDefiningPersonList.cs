/*
 * Reloads a saved self-defined person list. The key parameter, empty when missing, goes to
 * ReloadHisList, and the returned table is stored as "dt" before forwarding to "success".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.GBXXGL.Web.Controller
{
    class GetHistorySelfDefiningPersonList : SolraDex.ezWeb.Controller.Action
    {
        public GetHistorySelfDefiningPersonList() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListName_SelfDefining bpl_sd = new BAP_PersonListName_SelfDefining();

            string key = request["key"] == null ? "" : request["key"];

            DataTable dt = bpl_sd.ReloadHisList(key);

            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }
    }
}
