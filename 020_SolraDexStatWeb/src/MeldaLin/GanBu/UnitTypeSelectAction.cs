/*
 * Routes the unit-type choice to the matching edit page. A UnitType of "1" forwards to "first",
 * "2" forwards to "second", and any other value, or none, forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Stat.Web.MeldaLin.GanBu
{
    /// <summary>
    ///	选择编辑单位类型Action
    /// </summary>
    class UnitTypeSelectAction : SolraDex.ezWeb.Controller.Action
    {
        public UnitTypeSelectAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string check = "";
            // A missing parameter leaves check as an empty string, which falls through to
            // "success".
            if (request["UnitType"] != null) check = request["UnitType"];

            if (check == "1") return mapping.FindForward("first");
            else if (check == "2") return mapping.FindForward("second");
            return mapping.FindForward("success");
        }
    }
}
