/*
 * Passes the user's person right, statname and the display and stat settings to the template and
 * forwards to success; nothing is queried or computed.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class Stat_JBQKTJ : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // statname is read straight from the request indexer (query string, form, cookies,
            // then server variables), not from form.Ctx, and becomes empty when absent.
            string statname = request["statname"] ?? "";
            //加入权限控制
            string right = UserRight.GetPersonRight();

            //请求参数
            string loadparastr = WebCommon.GetContextValue(form, request, "loadpara");
            // Form-first lookup: a non-empty form.Ctx value overrides the query string and posted
            // form, which are checked in that order.
            string displaytempidstr = WebCommon.GetContextValue(form, request, "displaytempid");
            string staturlstr = WebCommon.GetContextValue(form, request, "staturl");
            string statparastr = WebCommon.GetContextValue(form, request, "statpara");
            string isLoadstr = WebCommon.GetContextValue(form, request, "isLoad");
            string stattypestr = WebCommon.GetContextValue(form, request, "stattype");

            string rowrulestr = WebCommon.GetContextValue(form, request, "rowrule");
            string alterrowstr = WebCommon.GetContextValue(form, request, "alterrow");
            string tjparmsstr = WebCommon.GetContextValue(form, request, "tjparms");

            //前台参数传入模版
            form.Ctx.Put("right", right);
            form.Ctx.Put("displaytempid", displaytempidstr);
            form.Ctx.Put("staturl", staturlstr);
            form.Ctx.Put("statpara", statparastr);
            form.Ctx.Put("isLoad", isLoadstr);
            form.Ctx.Put("stattype", stattypestr);
            form.Ctx.Put("rowrule", rowrulestr);
            form.Ctx.Put("alterrow", alterrowstr);
            form.Ctx.Put("tjparms", tjparmsstr);
            form.Ctx.Put("statname", statname);
            return mapping.FindForward("success");
        }
    }

}
