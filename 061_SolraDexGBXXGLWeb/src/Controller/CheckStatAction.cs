/*
 * Runs an allowed statistics stored procedure for one template and node. It then reads the
 * collected cells back and flattens them into delimited strings, which it puts in the form context
 * for the view. Execute checks statname against CollectProcedures and calls the procedure with the
 * node and template GUIDs. GetStatValue then queries the joined collection tables ordered by relid
 * and builds the strings. Any exception in parsing, the procedure or the query is caught and
 * ignored, and the "success" forward is returned on every path.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Web.Model;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class CheckStatAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 采集过程：统计页可提交的存储过程名
        /// </summary>
        private static readonly string[] CollectProcedures = { "Stat_DataCollect" };

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tid = WebCommon.GetContextValue(form, request, "tid");
            string nodeid = WebCommon.GetContextValue(form, request, "nodeid");
            string statname = WebCommon.GetContextValue(form, request, "statname");
            // Only names in CollectProcedures are executed. Any other statname, including null,
            // returns at once without putting anything in the context.
            if (Array.IndexOf(CollectProcedures, statname) < 0)
                return mapping.FindForward("success");

            float degree = 0;
            try
            {
                // new Guid throws on a null or malformed id, and the empty catch below then leaves
                // the context without statistic values.
                SqlParameter[] sp2 = { new SqlParameter("@nodeid", new Guid(nodeid)),
                                                new SqlParameter("@templateID", new Guid(tid))
                                            };
                DataSource.ExecuteNonQuery(statname, sp2);

                string results = ""; string condition = ""; string sqlwhere = "";
                string rowcount = ""; string date = "";
                // GetStatValue reads the rows that the procedure has just written, so it must run
                // after the ExecuteNonQuery call.
                GetStatValue(tid, nodeid, ref results, ref condition, ref sqlwhere, ref rowcount, ref date);
                form.Ctx.Put("condition", condition);
                form.Ctx.Put("results", results);
                form.Ctx.Put("rowcount", rowcount);
                form.Ctx.Put("sqlwhere", sqlwhere);
                form.Ctx.Put("date", date);
            }
            catch (Exception ex)
            { }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取统计结果
        /// </summary>
        /// <param name="tempid">模板ID</param>
        /// <param name="nodeid">节点ID</param>
        /// <param name="results">统计结果</param>
        /// <param name="condition">统计结果公式</param>
        /// <param name="date">统计时间</param>
        public void GetStatValue(string tempid, string nodeid, ref string results, ref string condition,
            ref string sqlwhere, ref string rowcount, ref string date)
        {
            // Both ids are placed in the SQL text as quoted literals after SqlText doubles any
            // single quotes.
            string sql = "select distinct dt.rowid,tpd.relid,reldata,con,sqlwhere,date from Stat_CollectTPData tpd "
                                    + "inner join stat_CollectTemplateData  td on tpd.templateid=td.templateid and "
                                    + "tpd.nodeid=td.nodeid inner join Stat_CollectTPContentDefine dt on dt.templateid=tpd.templateid and dt.relid=tpd.relid where "
                                    + "tpd.templateid='" + SqlText(tempid) + "' and tpd.nodeid='" + SqlText(nodeid) + "' order by tpd.relid ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            results = "";
            condition = "";
            rowcount = "";
            date = "";
            sqlwhere = "";
            if (dt.Rows.Count > 0)
            {
                // rid starts at "1", so leading rows with rowid "1" join the first group with a
                // plain "|" separator. Each later change of rowid in the relid order starts a new
                // group with "#|".
                string rid = "1";
                sqlwhere = dt.Rows[0]["sqlwhere"] + "";
                date = dt.Rows[0]["date"].ToString();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    string data = dr["reldata"] + "";
                    string rowid = dr["rowid"] + "";
                    string con = dr["con"] + "";
                    if (rid == rowid)
                    {
                        results = results + "|" + data;
                        condition = condition + "|" + con;
                    }
                    else
                    {
                        results = results + "#|" + data;
                        condition = condition + "#|" + con;
                        rid = rowid;
                    }
                }
                // Only results gets the closing "|". The condition string has none.
                results = results != "" ? results + "|" : results;
                // rowcount holds the last rowid seen, not the number of rows in the table.
                rowcount = rid;
            }
        }

        private static string SqlText(string value)
        {
            // A null value becomes an empty string before the quotes are doubled.
            return (value ?? "").Replace("'", "''");
        }
    }
}
