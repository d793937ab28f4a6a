/*
 * Prepares the filter-input page for a display template. It resolves the display template id,
 * falling back to a fixed id when none was given. It then loads that template's key count and its
 * filter columns. These go into the context, together with the key type and a collection name
 * built from the id, so that the view can render one input per filter column.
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
    /// <summary>
    /// 显示过滤条件列表
    /// </summary>
    class DisplayFilterAction : SolraDex.ezWeb.Controller.Action
    {
        public DisplayFilterAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //取得查询条件结果集的id
            string displaytempid = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");
            //测试句柄
            if (displaytempid == "") displaytempid = "806F92A8-65A0-4614-AEB0-7C5D821AB087";
            // The fallback above fills an empty id, so this check always passes.
            if (displaytempid != "")
            {
                BAP_QUERY_DISPLAY_COLUMNSDAO dcdao = new BAP_QUERY_DISPLAY_COLUMNSDAO();

                //通过id取得过滤条件配置模板
                BAP_QUERY_DISPLAY_TEMPLATE dt = new BAP_QUERY_DISPLAY_TEMPLATE();
                BAP_QUERY_DISPLAY_TEMPLATEDAO dtd = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
                // Loads the template only to read its KeyCount; the empty instance created just
                // before is replaced.
                dt = dtd.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);

                //keyCount记录本次查询中，过滤条件的数量
                int keyCount = 0;

                // KeyCount is assigned to an int without a cast, so its string form is never empty
                // and the branch copies it whenever dt was returned.
                if ((dt.KeyCount.ToString() ?? "") != "")
                {
                    keyCount = dt.KeyCount;
                }

                //根据配置模板的id取出过滤条件列
                DataTable dtfilter = dcdao.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_Filter(displaytempid);

                //传到页面遍历并且生成相应的过滤条件输入框
                form.Ctx.Put("keycount", keyCount);
                form.Ctx.Put("dtfilter", dtfilter);
                form.Ctx.Put("keytype", "filtercolumns");
                form.Ctx.Put("keyvalue", displaytempid);
                // The collection name joins the fixed prefix to the id, e.g. filtercolumns_
                // followed by the template id.
                form.Ctx.Put("collectionfields", "filtercolumns_" + displaytempid);

            }

            return mapping.FindForward("success");
        }
    }
}
