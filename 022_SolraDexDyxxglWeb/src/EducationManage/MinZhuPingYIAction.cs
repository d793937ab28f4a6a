/*
 * Prepares the democratic-appraisal page. It resolves an organization id, loads that
 * organization's persons and a second person list, loads field definitions for the listed codes,
 * and puts all of it into the view context.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using System.Data;
using log4net;

namespace SolraDex.Dyxxgl.Web.EducationManage
{
    //民主评议
    class MinZhuPingYIAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Field codes whose definitions become the table header. The inline comments name the
        /// column each code stands for.
        /// </summary>
        private string[] communications = new string[] { "C0601"    //姓名
                                           ,"C0604"    //出生日期
                                           ,"C0607"   //入党日期
                                           ,"C0611","C0614"};  //现任职务 平议结果
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The request parameter wins. Only when it is missing or empty does the form context's
            // organId apply, and a missing context value becomes "".
            string organId = request.Params["organId"] ?? "";
            if ((organId ?? "") == "")
                organId = String.Concat(form.Ctx.Get("organId"));


            DataTable persons = (new A01Dao()).Gets_A01ByOrganID(organId, "P1");
            // The same DAO call with an empty organization id fills the second list shown on the
            // page.
            DataTable unpersons = (new A01Dao()).Gets_A01ByOrganID("", "P1");


            s_FieldsDefineDao s_field = new s_FieldsDefineDao();
            DataTable fieldsHeader = s_field.Gets_s_FieldsDefineTableByID(communications);


            form.Ctx.Put("header", fieldsHeader);
            form.Ctx.Put("persons", persons);
            form.Ctx.Put("unpersons", unpersons);
            form.Ctx.Put("organ", organId);

            // The "first" marker tells the view to initialise its table on first display.
            form.Ctx.Put("first", "first");  //第一次显示页面初始化表格

            return mapping.FindForward("success");
        }
    }
}
