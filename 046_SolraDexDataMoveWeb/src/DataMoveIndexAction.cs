// DataMoveIndexAction: the data-move modules' entry (/datamove/Index.do, /gbdatamove/Index.do,
// /datamoveobbevik/Index.do, opened from the main-page menu). Every action and library of these modules
// reads the business system from Session SYSTEM_ID (2000 party, 1011 cadre: log folders, info-set
// lists, bag systems), which nothing on the login path sets. The entry takes SystemId from the request
// (else the one in session, else 2000), puts it into the session and shows the module's menu.
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web
{
    public class DataMoveIndexAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            int systemId;
            if (!int.TryParse(request["SystemId"] ?? HttpContext.Current.Session["SYSTEM_ID"] + "", out systemId))
                systemId = 2000;
            HttpContext.Current.Session["SYSTEM_ID"] = systemId.ToString();
            form.Ctx.Put("SystemId", systemId);
            return mapping.FindForward("success");
        }
    }
}
