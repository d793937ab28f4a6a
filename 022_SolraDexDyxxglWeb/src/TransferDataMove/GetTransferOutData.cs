/*
 * Runs a SQL query held in the form context, with the session node id put in place of $NODEID, and
 * stores the result under "jsondata" before forwarding to "success". When flaggetA00 is true, it
 * stores the A00 column as a comma-joined string; otherwise it stores a paged JSON table using
 * start and limit.
 */
using System;
using Aspose.Cells;
using System.Data;
using SolraDex.DataMove.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;


namespace SolraDex.Dyxxgl.Web.TransferDataMove
{
    class GetTransferOutData : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            JsonTable myjson = new JsonTable();

            string flagGetA00 = WebCommon.GetContextValue(form, request, "flaggetA00");
            string Start = WebCommon.GetContextValue(form, request, "start");
            if (Start.Trim().Length == 0) Start = "0";

            string Limit = WebCommon.GetContextValue(form, request, "limit");

            if (Limit.Trim().Length == 0) Limit = "20";
            string SelectSql = form.Ctx.Get("SelectSql") + "";

            string curPy = HttpContext.Current.Session["NODE_ID"].ToString();
            // The whole statement is upper-cased before substitution, so any literal values in the
            // SQL become upper case as well.
            SelectSql = SelectSql.ToUpper().Replace("$NODEID", curPy.ToString());

            if (flagGetA00.Trim().ToUpper() == "TRUE")
            {
                DataTable DT = DataSource.ExecuteQuery(SelectSql);
                string a00Str = "";
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    // Each row adds its A00 value plus a comma; for example, rows 7 and 9 give
                    // "7,9,".
                    a00Str += DT.Rows[i]["A00"].ToString() + ",";
                }

                CommonsMethod.GetLastSignDelete(ref a00Str, ",");
                form.Ctx.Put("jsondata", a00Str);

            }
            else
            {
                // An empty query stores an empty string rather than calling GetTableJson.
                if (SelectSql == "")
                {
                    form.Ctx.Put("jsondata", "");
                }
                else
                {
                    form.Ctx.Put("jsondata", myjson.GetTableJson(SelectSql, Start, Limit));
                }
            }

            return mapping.FindForward("success");
        }
    }
}
