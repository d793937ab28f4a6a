/*
 * Given a template ID, runs one SQL query listing each node's collected statistics with its group
 * and ordering data, and hands the table to the view. The template ID is quote-doubled by SqlText
 * and spliced into the SQL text, and the sort order comes from pv. The result shows only in the
 * forward name: "success" with dtresult and tab in the context, or "error" with the message under
 * the key error.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using SolraDex.GBXXGL.Web.Model;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class CheckResult : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tid = WebCommon.GetContextValue(form, request, "tid");
            string pv = WebCommon.GetContextValue(form, request, "pv");
            string tab = WebCommon.GetContextValue(form, request, "tab");
            string error = "";
            string jsoncallback = "success";

            pv = pv == "" ? "" : pv;
            try
            {
                // An empty pv sorts by group index, then by position within the group. A non-empty
                // pv sorts by td.degree: "asc" in any case, with surrounding spaces trimmed, gives
                // ascending, and any other value gives descending. For example, " ASC " gives asc
                // and "x" gives desc.
                string order = pv == "" ? " zg.pindex,zgr.porder " : " td.degree " + (pv.Trim().Equals("asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc");
                if (tid != "")
                {
                    // Each left(..., charindex('人', ...)-1) column keeps the text before the first
                    // '人', so "12人" yields "12". If a value lacks '人', charindex returns 0 and
                    // LEFT gets length -1, which SQL Server rejects, so the catch below turns it
                    // into the error forward.
                    string sql = "select td.templateid,td.difdegree,td.editdegree,td.degree,dbo.DateFmt4(td.date) as date,zn.nodeid,zgr.nodename,cd.reldata,cd.rptdata,"
                             + "cd.reldata-cd.rptdata as xz,td.cjgbcount-cd.rptdata as xz2,zgr.porder,zg.groupName,zg.pindex, left(td.A02Edit,charindex('人',td.A02Edit,0)-1) as a02count,left(td.BJJA08Edit,charindex('人',td.BJJA08Edit,0)-1) as a08count,"
                             + "left(td.A15Edit,charindex('人',td.A15Edit,0)-1) as a15count,left(td.BJJA16Edit,charindex('人',td.BJJA16Edit,0)-1) as a16count,left(td.A36Edit,"
                             + "charindex('人',td.A36Edit,0)-1) as a36count,left(td.BadEdit,charindex('人',td.BadEdit,0)-1) as badcount,left(td.PhotoEdit,charindex('人',td.PhotoEdit,0)-1) as photocount,"
                             + "td.PhotoEdit,td.cjgbcount,td.A02Edit,td.BJJA08Edit,td.A15Edit,td.BJJA16Edit,td.A36Edit,td.BadEdit from stat_CollectTemplateData td "
                             + "inner join z_node_zenverex_r zn on td.nodeid=zn.nodeid inner join Z_Node_ZENVEREX_Group_r zgr on zgr.nodeid=zn.nodeid inner join z_node_zenverex_group zg on zg.groupid=zgr.groupid "
                             + "inner join Stat_CollectTPData cd on cd.templateid=td.templateid and cd.nodeid=td.nodeid and cd.relid=1 where td.templateid='" + SqlText(tid) + "' "
                             + "order by " + order + "";
                    DataTable dr = DataSource.ExecuteQuery(sql);
                    form.Ctx.Put("dtresult", dr);
                    form.Ctx.Put("tab", tab);
                }
                else
                    error = "请传入查询模板ID";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            // An empty tid and a thrown exception both end here, and neither puts dtresult into
            // the context.
            if (error != "")
            {
                jsoncallback = "error";
                form.Ctx.Put("error", error);
            }
            return mapping.FindForward(jsoncallback);
        }

        /// <summary>
        /// Doubles every single quote so the value cannot end the quoted SQL literal it is placed
        /// in; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
