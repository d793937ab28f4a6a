/*
 * Sets up a statistics page in three steps. It sizes a string array to the number of rows the
 * user's unit-right query returns and adds the ResourceOption query parameter list. It then echoes
 * the display and stat settings from context or request into the template.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.GBXXGL.Data;
using System.Collections;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class StatZhiShuPeiBei:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string loadparastr = WebCommon.GetContextValue(form, request, "loadpara");
            string displaytempidstr = WebCommon.GetContextValue(form, request, "displaytempid");
            string staturlstr = WebCommon.GetContextValue(form, request, "staturl");
            string statparastr = WebCommon.GetContextValue(form, request, "statpara");
            string isLoadstr = WebCommon.GetContextValue(form, request, "isLoad");
            string stattypestr = WebCommon.GetContextValue(form, request, "stattype");

            string rowrulestr = WebCommon.GetContextValue(form, request, "rowrule");
            string alterrowstr = WebCommon.GetContextValue(form, request, "alterrow");
            string tjparmsstr = WebCommon.GetContextValue(form, request, "tjparms");
            string a_unit = UserRight.GetUnitRight();
            // GetUnitRight yields SQL text that is run here directly; only its row count is used.
            DataTable dt_unit = DataSource.ExecuteQuery(a_unit);
            int j = dt_unit.Rows.Count;
            // The array has one slot per permitted unit; nothing here fills the slots, so every
            // element is null when the template receives arrunit.
            string[] arr_unit = new string[j];
            form.Ctx.Put("arrunit", arr_unit);
            #region 检验单位权限是否有修改 2010-06-15 add
            ResourceOption rso = new ResourceOption();
            IList queryPara = rso.GetQueryParaInfo();
            form.Ctx.Put("querypara", queryPara);
            #endregion
            //前台参数传入模版
            form.Ctx.Put("displaytempid", displaytempidstr);
            form.Ctx.Put("staturl", staturlstr);
            form.Ctx.Put("statpara", statparastr);
            form.Ctx.Put("isLoad", isLoadstr);
            form.Ctx.Put("stattype", stattypestr);
            form.Ctx.Put("rowrule", rowrulestr);
            form.Ctx.Put("alterrow", alterrowstr);
            form.Ctx.Put("tjparms", tjparmsstr);
            return mapping.FindForward("success");
        }
    }
}
