/*
 * Prepares the function-configuration page. When the pointid value is an empty string, it puts the
 * menu name list, the default menu from ResourceOption and the current node constants into
 * form.Ctx. Any other value forwards with nothing added, and "success" is returned in both cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;
using System.Data.SqlClient;


namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    ///  功能配置相关功能处理Action
    /// </summary>
    public class TestPeiZhiAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TestPeiZhiAction() : base() { }
        
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        /// <param name="form">Action接受的对象</param>
        /// <param name="mapping">Action请求URL的配置信息</param>
        /// <returns>返回一个ActionForward</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm  form, ActionMapping mapping)
        {
            string pointid = QueryWebCommon.GetContextValue(form, request, "pointid");
            string result = "success";
            ResourceOption ro=new ResourceOption();
            if (pointid == "")
            {
                // The four names are added in a fixed order, and the view receives them in that
                // order under "MenuName".
                System.Collections.IList MenuName = new System.Collections.ArrayList();
                MenuName.Add("MenuBlank");
                MenuName.Add("MenuOutPut");
                MenuName.Add("MenuGK");
                MenuName.Add("MenuDW");
                IList arrylist=ro.GetDefaultMenu();
                NodeContant nc=NodeConstantOption.GetCurrentNodeContant();
                form.Ctx.Put("ToolMenu", arrylist);
                form.Ctx.Put("nodeconstant", nc);
            form.Ctx.Put("MenuName", MenuName);
            }
            return mapping.FindForward(result);
        }
    }
}
