/*
 * Loads the information-set lists for groups A, B and D, with "2000" as the second argument to
 * each call. It puts them in the context as tblcodA, tblcodB and tblcodD for the export navigation
 * page.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web
{
    class ExportDataNavigationData : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string A_infs = InfsetDefineDao.GetAllInfsets("A","2000");
            string B_infs = InfsetDefineDao.GetAllInfsets("B", "2000");
            string D_infs = InfsetDefineDao.GetAllInfsets("D", "2000");
            form.Ctx.Put("tblcodA", A_infs);
            form.Ctx.Put("tblcodB", B_infs);
            form.Ctx.Put("tblcodD", D_infs);
            return mapping.FindForward("success");
        }
    }
}
