/*
 * Turns the paging values RowCount, TRName, PageSize and CurrentPage into template values, looking
 * each one up in form.Ctx first. PageSize defaults to 15 and CurrentPage to 1.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;
using System.Web.SessionState;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class StatPagingAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
           //从request和formctx中获取参数要这样取webcommon.GetContextValue(form, request, "key");
            string rowCount = WebCommon.GetContextValue(form, request, "RowCount");
            string trName = WebCommon.GetContextValue(form, request, "TRName");
            string pageSize = WebCommon.GetContextValue(form, request, "PageSize");
            if ((pageSize ?? "") == "")
            {
                pageSize = "15";
            }
            string currentPage = WebCommon.GetContextValue(form, request, "CurrentPage");
            if ((currentPage ?? "") == "")
            {
                currentPage = "1";
            }
            form.Ctx.Put("TRName", trName);
            // RowCount has no default, so an empty or non-numeric value makes Convert.ToInt32
            // throw FormatException; a non-numeric PageSize or CurrentPage throws the same way.
            form.Ctx.Put("RowCount", Convert.ToInt32(rowCount));
            form.Ctx.Put("PageSize", Convert.ToInt32(pageSize));
            form.Ctx.Put("CurrentPage", Convert.ToInt32(currentPage));
            return mapping.FindForward("success");
        }
    }
}
