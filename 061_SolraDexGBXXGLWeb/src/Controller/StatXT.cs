/*
 * Forwards to the statistics page with the statistic name from the request (or "" when it is
 * missing). The current user's unit right from GetUnitRight is stored as "right", whereas the
 * neighbouring stat actions store the person right.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// StatAction 的统计摘要说明。
    /// </summary>
    public class StatXT : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string statname = (string)request["statname"] == null ? "" : (string)request["statname"];
            string UnitRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            form.Ctx.Put("right", UnitRight);
            form.Ctx.Put("statname", statname);
            return mapping.FindForward("success");
        }
    }
}
