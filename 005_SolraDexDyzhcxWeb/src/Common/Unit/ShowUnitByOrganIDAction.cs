/*
 * Looks up unit rows for an organisation id and puts them in the context as "Units". The id comes
 * from the request, or from the context when the request lacks it.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyzhcx.Data.Unit;

namespace SolraDex.Dyzhcx.Web.Common.Unit
{
    public class ShowUnitByOrganIDAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
        
                try
                {
                    DataTable table ;
                    // Appending "" turns a missing parameter into "", so the context value is used
                    // whenever the request has none.
                    string ordId = request["organid"] + "";
                    if (ordId == "") ordId = ((string)form.Ctx.Get("organid")) + "";
                    // An empty id is not an error: "Units" is set to null and the action still
                    // forwards to "success".
                    if (ordId == "")
                    {
                        form.Ctx.Put("Units", null);
                        return mapping.FindForward("success");
                    }
                    table = Data.Unit.Unit.GetUnitB01ByD00(ordId);

                    form.Ctx.Put("Units", table);
                    return mapping.FindForward("success");

                }
                catch (Exception)
                {
                }
                // Any exception from the lookup is discarded, and the request goes to the "error"
                // forward.
                return mapping.FindForward("error");
            

        }
    }
}
