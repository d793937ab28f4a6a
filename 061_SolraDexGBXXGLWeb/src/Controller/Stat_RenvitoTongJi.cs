/*
 * Passes the statistical-analysis page's display settings through. Each value, including the
 * template choice, is read from the form context or the request via WebCommon.GetContextValue and
 * put back under the same key. The user's person right is added as "right", then the action
 * forwards to "success". No query runs here.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using System.Web.SessionState;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// StatAction 的统计摘要说明。
    /// 统计分析
    /// </summary>
    public class Stat_RenvitoTongJi : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // "right" holds the person right from GetPersonRight, even though the variable is
            // named UnitRight.
            string UnitRight = SolraDex.GBXXGL.Web.UserRight.GetPersonRight();
            string loadpara = (string)WebCommon.GetContextValue(form, request, "loadpara");
            string displaytempid = (string)WebCommon.GetContextValue(form, request, "displaytempid");
            string staturl = (string)WebCommon.GetContextValue(form, request, "staturl");
            string statpara = (string)WebCommon.GetContextValue(form, request, "statpara");
            string isLoad = (string)WebCommon.GetContextValue(form, request, "isLoad");
            string stattype = (string)WebCommon.GetContextValue(form, request, "stattype");
            string rowrule = (string)WebCommon.GetContextValue(form, request, "rowrule");
            string alterrow = (string)WebCommon.GetContextValue(form, request, "alterrow");
            string tjparms = (string)WebCommon.GetContextValue(form, request, "tjparms");
            // template is the one value this action carries that the year-end report action does
            // not. It is passed to the page unchanged.
            string template= (string)WebCommon.GetContextValue(form, request, "template"); 

            form.Ctx.Put("right", UnitRight);
            form.Ctx.Put("displaytempid", displaytempid);
            form.Ctx.Put("staturl", staturl);
            form.Ctx.Put("statpara", statpara);
            form.Ctx.Put("isLoad", isLoad);
            form.Ctx.Put("stattype", stattype);
            form.Ctx.Put("rowrule", rowrule);
            form.Ctx.Put("alterrow", alterrow);
            form.Ctx.Put("tjparms", tjparms);
            form.Ctx.Put("template", template);
            return mapping.FindForward("success");
        }
    }
}
