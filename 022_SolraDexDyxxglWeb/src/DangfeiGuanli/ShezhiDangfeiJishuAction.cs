/*
 * Prepares the page for setting dues bases. It keeps the selected ids in session "p_id", loads
 * those people, the header definitions for BJJA9901 and BJJA9914, and each person's BJJA99 row,
 * and passes them all to the template.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using System.Data;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    class ShezhiDangfeiJishuAction : Action
    {
        /// <summary>
        /// The two field ids whose definitions become the page header.
        /// </summary>
        private string[] communications = { "BJJA9901", "BJJA9914" };
        public ShezhiDangfeiJishuAction()
        {
        }

        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing or empty selectedid keeps the earlier selection stored in the session.
            if ((request.Params["selectedid"] != null ? request.Params["selectedid"] : "") != "")
            {
                HttpContext.Current.Session["p_id"] = (request.Params["selectedid"] != null ? request.Params["selectedid"] : "");//将要处理的节点ID存储到session
            }
            string type = request.Params["type"] != null ? request.Params["type"] : "";
            if ((type == null) || (type == ""))
            {
                type = (form.Ctx.Get("type") != null ? form.Ctx.Get("type").ToString() : "");
            }

            // Appending "" turns a missing session value into one empty id rather than null.
            string[] selectPersonIdArr = (HttpContext.Current.Session["p_id"] + "").Split(',');
            DataTable personDataTable = new A01Dao().Gets_A01ByIds(selectPersonIdArr);//人员对象

            s_FieldsDefineDao d = new s_FieldsDefineDao();
            DataTable dtheader = d.Gets_s_FieldsDefineTableByID(communications);

            
            DataTable sdtable = new BJJA99Dao().Gets_BJJA99ByIds(selectPersonIdArr);//获得票据当页配比
            string zzz = "";
            // Each row adds id:BJJA9901:BJJA9914 followed by a semicolon, so two rows give
            // "id1:a:b;id2:c:d;". This has three parts per entry, unlike the two-part string on
            // the payment page. A null table leaves zzz empty.
            for (int i = 0; sdtable != null && i < sdtable.Rows.Count; i++)
            {
                zzz += sdtable.Rows[i]["selectedid"].ToString()+":";
                zzz += sdtable.Rows[i]["BJJA9901"].ToString()+":";
                zzz += sdtable.Rows[i]["BJJA9914"].ToString();
                zzz += ";";
            }
            form.Ctx.Put("zzz", zzz);


            form.Ctx.Put("selectedid", (HttpContext.Current.Session["p_id"] + ""));//被选中的值

            form.Ctx.Put("header", dtheader);
            form.Ctx.Put("persons", personDataTable);//将人员表放置到模板上下文中
            return mapping.FindForward("success");
        }

        #endregion
    }
}
