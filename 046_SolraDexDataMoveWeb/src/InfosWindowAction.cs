/*
 * Fills the information-set window: passes the chosen ids back when there are any and loads the
 * information sets of the requested group. The group query runs even when grpcod is empty.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data;

namespace SolraDex.DataMove.Web
{
    class InfosWindowAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string InfoIds = WebCommon.GetContextValue(form, request, "ids");
            if (InfoIds != null && InfoIds != "")
            {
                // When no ids arrive, infoIds is left out of the context, not set to empty.
                form.Ctx.Put("infoIds", InfoIds);
            }
            string GrpCod =  WebCommon.GetContextValue(form, request, "grpcod");
            DataTable ctd = DataMove.Data.InfsetDefineDao.GetInfSets(GrpCod);
            form.Ctx.Put("infoTbl", ctd);
            form.Ctx.Put("grpcod", GrpCod);
            return mapping.FindForward("success");
        }
    }
}
