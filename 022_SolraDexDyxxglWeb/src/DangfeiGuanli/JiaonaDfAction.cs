/*
 * Loads dues records for editing. It stores a non-empty selection in session "p_id" and reads the
 * year and month from ye_ar and mon_th, falling back to the context for each. It then fetches the
 * selected people, the header field definitions and their C0404 records for that period. The
 * records reach the template both as the table "sjvalue" and as the id:amount string "sjsj".
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    class JiaonaDfAction : Action
    {
        /// <summary>
        /// Field ids whose definitions form the page header.
        /// </summary>
        private string[] communications = { "BJJA9914", "C0401", "C0404", "C0414", "BJXC0401", "BJXC0402" };
        public JiaonaDfAction()
        {

        }


        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Only a non-empty selectedid overwrites the stored selection, so later requests
            // without it reuse the earlier ids.
            if ((request.Params["selectedid"] != null ? request.Params["selectedid"] : "") != "")
            {
                HttpContext.Current.Session["p_id"] = (request.Params["selectedid"] != null ? request.Params["selectedid"] : "");//将要处理的节点ID存储到session
            }
            string type = request.Params["type"] != null ? request.Params["type"] : "";
            if ((type == null) || (type == ""))
            {
                type = (form.Ctx.Get("type") != null ? form.Ctx.Get("type").ToString() : "");
            }
            // When neither source supplies the year or month, the empty string is passed on
            // unchanged to Gets_C0404ByIds.
            string yeah = request.Params["ye_ar"] != null ? request.Params["ye_ar"] : "";
            if ((yeah == null) || (yeah == ""))
            {
                yeah = (form.Ctx.Get("ye_ar") != null ? form.Ctx.Get("ye_ar").ToString() : "");
            }
            string moth = request.Params["mon_th"] != null ? request.Params["mon_th"] : "";
            if ((moth == null) || (moth == ""))
            {
                moth = (form.Ctx.Get("mon_th") != null ? form.Ctx.Get("mon_th").ToString() : "");
            }
            //可用于修改的缴纳明细情况
            //获得人员对象
            string[] selectPersonIdArr = (HttpContext.Current.Session["p_id"] + "").Split(',');
            DataTable personDataTable = new A01Dao().Gets_A01ByIds(selectPersonIdArr);//人员对象

            s_FieldsDefineDao d = new s_FieldsDefineDao();
            DataTable dtheader = d.Gets_s_FieldsDefineTableByID(communications);//获得对应字段表头

            DataTable sjdtable = new C0404Dao().Gets_C0404ByIds(selectPersonIdArr, moth, yeah);//获得数据对象，此处时间不固定，用于修改

            string sjsj = "";
            // Pairs take the form "id1:120;id2:80;", using the C0404 column as the value. A null
            // table leaves sjsj empty.
            for (int i = 0; sjdtable != null && i < sjdtable.Rows.Count; i++)
            {
                sjsj += sjdtable.Rows[i]["selectedid"].ToString() + ":";
                sjsj += sjdtable.Rows[i]["C0404"].ToString();
                sjsj += ";";
            }

            form.Ctx.Put("sjsj", sjsj);
            form.Ctx.Put("sjvalue", sjdtable);
            form.Ctx.Put("selectedid", (HttpContext.Current.Session["p_id"] + ""));//被选中的值

            form.Ctx.Put("header", dtheader);


            form.Ctx.Put("persons", personDataTable);//将人员表放置到模板上下文中

            return mapping.FindForward("success");
        }
       
        #endregion
    }
   
}
