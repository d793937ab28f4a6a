/*
 * Loads the A01 rows of the people selected in session under p_id and the field definitions named
 * in communications, and hands both to the view as persons and header. It always forwards to
 * success.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;

namespace SolraDex.Dyxxgl.Web.Train
{
    public class ActiveTrainAction : SolraDex.ezWeb.Controller.Action
    {
        private string[] communications = { "BJJA1107", "BJJA1111", "BJJA1156", "BJJA1131", "BJJA1114B", "BJJA1101", "BJJA1117", "BJJA1114C", "BJJA1104" };
        public ActiveTrainAction()
        {
        }

        /// <summary>
        /// 执行入口
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Only a non-empty selectedid replaces p_id, so without one the selection from an
            // earlier request in the same session is reused.
            if ((request.Params["selectedid"] ?? "") != "")
            {
                HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ?? "";
            }
            string type = request.Params["type"] ?? "";
            if ((type ?? "") == "") { type = "" + form.Ctx.Get("type"); }
            //通过选中的指定ID获得表的详细信息
            string[] ids = ("" + HttpContext.Current.Session["p_id"]).Split(',');
            A01Dao a01Data = new A01Dao();
            // p_id holds comma-separated IDs; an empty p_id yields a single empty ID.
            System.Data.DataTable table = a01Data.Gets_A01ByIds(ids);
            s_FieldsDefineDao f = new s_FieldsDefineDao();
            DataTable Loadtable = f.Gets_s_FieldsDefineTableByID(communications);
            form.Ctx.Put("header", Loadtable);
            form.Ctx.Put("persons", table);
            return mapping.FindForward("success");
        }
    }
}
