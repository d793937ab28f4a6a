/*
 * Given a display template id, passes the template's key count and its ordered result columns to
 * the view as "keycount" and "objs_ordercolumns". Without an id nothing is put in the context, and
 * the request still forwards to success.
 */
using System;
using System.Collections.Generic;


namespace SolraDex.Query.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.Query.Data;
    using NVelocity;
    using System.Web;
    using System.Collections;

    internal class OrderColumnsListAction : Action
    {
        public OrderColumnsListAction()
        {
        }


        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string displayTempID = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");

            if (displayTempID != "")
            {
                BAP_QUERY_DISPLAY_TEMPLATE displayTemp = new BAP_QUERY_DISPLAY_TEMPLATE();
                BAP_QUERY_DISPLAY_TEMPLATEDAO displayTempDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

                displayTemp = displayTempDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(displayTempID);

                //当前结果格式模板一共有几个SQL语言键值，缺省的情况下为0个
                int keycount = 0;
                if ((displayTemp.KeyCount.ToString() ?? "") != "")
                {
                    keycount = displayTemp.KeyCount;
                }
                BAP_QUERY_DISPLAY_COLUMNSDAO orderCoulmnDAO = new BAP_QUERY_DISPLAY_COLUMNSDAO();
                //直接将顺序控制的查询结果列ID，列PublishName，列ColName传送到页面
                IList objs_ordercolumns = orderCoulmnDAO.GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(displayTempID, true);

                // keycount carries the template's KeyCount; the 0 above is only its starting
                // value.
                form.Ctx.Put("keycount", keycount);
                form.Ctx.Put("objs_ordercolumns", objs_ordercolumns);

            }
            return mapping.FindForward("success");
        }
    }

 
}
