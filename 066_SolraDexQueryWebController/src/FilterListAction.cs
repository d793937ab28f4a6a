/*
 * Same filter-list setup as the display filter page but without a fallback id. The display
 * template id from the context selects the template's key count and filter columns, which go into
 * the context along with the key type, key value and collection name. An empty id puts nothing and
 * still forwards to success.
 */
using System;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    class FilterListAction : SolraDex.ezWeb.Controller.Action
    {
        public FilterListAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // 从form.ctx获取context的第一个变量为模板id，实体化BAP_QUERY_DISPLAY_TEMPLATE
            string displaytempid = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");
            // Without an id nothing is loaded, so the view gets none of the filter values.
            if (displaytempid != "")
            {
                BAP_QUERY_DISPLAY_COLUMNSDAO dcdao = new BAP_QUERY_DISPLAY_COLUMNSDAO();
                BAP_QUERY_DISPLAY_TEMPLATE dt = new BAP_QUERY_DISPLAY_TEMPLATE();
                BAP_QUERY_DISPLAY_TEMPLATEDAO dtd = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
                dt = dtd.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);
                int keyCount = 0;
                // KeyCount is assigned to an int without a cast, so its string form is never empty
                // and keyCount takes the template's value.
                if ((dt.KeyCount.ToString() ?? "") != "")
                {
                    keyCount = dt.KeyCount;
                }
                DataTable dtfilter = dcdao.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_Filter(displaytempid);

                form.Ctx.Put("keycount", keyCount);
                form.Ctx.Put("dtfilter", dtfilter);
                form.Ctx.Put("keytype", "filtercolumns");
                form.Ctx.Put("keyvalue", displaytempid);
                form.Ctx.Put("collectionfields", "filtercolumns_" + displaytempid);

            }
            return mapping.FindForward("success");
        }
    }
}
