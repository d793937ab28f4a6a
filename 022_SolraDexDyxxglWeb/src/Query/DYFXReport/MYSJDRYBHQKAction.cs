/*
 * Builds the sentences of a membership report from SQL Server counts and hands them to the view
 * through form.Ctx. Execute reads startT and endT, runs a fixed series of ad-hoc queries against
 * A01, BJJA60, A01_Function, A02 and D03, and turns each result into a finished Chinese sentence
 * stored under a key such as C401 or C2401. Every query sits in its own try/catch, so a failing
 * step leaves its key unset or its numbers at 0 while the rest still run. Later sentences depend
 * on earlier locals: swwyNum, swhbwyNum and sumNum from the first block, and num58 and num59,
 * which feed the shortfall num60 used by C2201, C2301 and C2401.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.FormDesign.Data;
using SolraDex.FormDesign;
using SolraDex.DataMove;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.User.Data;
using System.Data.SqlClient;
using Aspose.Cells;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    /// <summary>
    /// Derives from the ezWeb controller Action and overrides only Execute; it has no fields, so
    /// all state lives in Execute's locals for a single request and nothing is shared between
    /// calls.
    /// </summary>
    class MYSJDRYBHQKAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Doubles every single quote so a value can be pasted between the quote marks of a T-SQL
        /// string literal without ending it early; for example O'Neil becomes O''Neil. A null input
        /// gives null back instead of throwing. No other character is changed.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs every query in a fixed top-to-bottom order and fills form.Ctx; response is unused,
        /// and request, form and mapping only supply parameters, the context and the forward.
        /// Counts are read with int.Parse on the first row of each result, and every query step
        /// catches its own exceptions, so a failed step never stops the steps after it.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //定义时间的起止点
            string startTime = WebCommon.GetContextValue(form, request, "startT");
            // endT is the report's cut-off and startT bounds the change window used from the C2201
            // block on. Both are compared as text with CONVERT(varchar(10), ..., 120) values,
            // which SQL Server renders as yyyy-mm-dd, so the inputs must use that same shape for
            // the string comparisons to order correctly.
            string endTime = WebCommon.GetContextValue(form, request, "endT");
            // Only an empty endT is replaced by today's date in yyyy-MM-dd form, which matches the
            // style-120 text above. A null endT is not defaulted: EscapeSql returns null and C#
            // concatenation then inserts nothing between the quotes.
            if (endTime == string.Empty || endTime == "")
                endTime = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Both dates are escaped before any SQL is built because every later query splices
            // them straight into its text; moving this step below the query building would put the
            // unescaped input into the statements.
            startTime = EscapeSql(startTime);
            endTime = EscapeSql(endTime);


            // sql is reused for every query; each block overwrites it before its own ExecuteQuery
            // call, so no block depends on the previous text.
            string sql = "";
            //指标一
            int swwyNum = 0;
            int swhbwyNum = 0;
            int sumNum = 0;
            // Two scalar subqueries in one SELECT return a single row: persons joined to BJJA60
            // rows with the fixed bjja6001B GUID, BJJA6004=1 and a BJJA6005 date on or before
            // endTime, counted separately for bjja6003B '002A' and '002P'. COUNT(1) counts joined
            // rows, so a person with two matching BJJA60 rows adds two.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B='002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS swwyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B='002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS swhbwyNum";
            try
            {
                // DataSource resolves through the using alias to SolraDex.Dyxxgl.Data.DataSource;
                // each call runs one statement and returns its result as a DataTable.
                DataTable dt = DataSource.ExecuteQuery(sql);
                // A SELECT of scalar subqueries always yields exactly one row, so Rows[0] exists
                // whenever the query succeeds; ToString followed by int.Parse turns each COUNT
                // value into an int.
                swwyNum = int.Parse(dt.Rows[0]["swwyNum"].ToString());
                swhbwyNum = int.Parse(dt.Rows[0]["swhbwyNum"].ToString());
                // sumNum is used in C401 and reused unchanged in C2401, since filling vacancies
                // later only moves people between the two groups.
                sumNum = swwyNum + swhbwyNum;
                // The sentence prints the raw column strings rather than the parsed ints; both
                // show the same number.
                form.Ctx.Put("C401", "截至" + endTime + "，市委委员、候补委员共" + sumNum.ToString() + "人，其中市委委员" + dt.Rows[0]["swwyNum"].ToString() + "人、候补委员" + dt.Rows[0]["swhbwyNum"].ToString() + "人。");
            }
            catch (Exception ex)
            {
                // Failures are swallowed: C401 is not put, and the totals keep whatever values
                // they had reached, so swwyNum can already be set if only the second parse failed.
                string bb = ex.Message;
            }
            //指标二
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)<40 ) AS [40wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>=40 AND dbo.Age(A01.A00)<50 ) AS [50wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>50 ) AS [A50wyNum]";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // Column names must match the SQL aliases exactly; a missing column throws, which
                // skips the rest of the block including the C601 Put.
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int numwy40 = int.Parse(dt.Rows[0]["40wyNum"].ToString());
                int numwy50 = int.Parse(dt.Rows[0]["50wyNum"].ToString());
                int numwy50Z = int.Parse(dt.Rows[0]["A50wyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                double num50Z = 0.0;
                // Guards the division: with no members every share is shown as 0. Without it,
                // 0.0/0.0 in double arithmetic would give NaN rather than throwing, and NaN would
                // end up in the sentence.
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50Z = 0.0;
                }
                else
                {
                    // Share as a percentage: divide as doubles, round the fraction to four
                    // decimals, then scale by 100, so the value has at most two decimal places.
                    // For example 3 of 8 gives 0.375, stays 0.375 after rounding and becomes 37.5.
                    // Math.Round(double, int) rounds exact midpoints to even.
                    num40 = System.Math.Round((double)numwy40 / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)numwy50 / (double)numwy, 4) * 100;
                    num50Z = System.Math.Round((double)numwy50Z / (double)numwy, 4) * 100;
                }
                // Each share is divided against the same total independently; num40.ToString()
                // uses the current culture's number format.
                form.Ctx.Put("C601", "市委委员、候补委员中40岁以下" + numwy40.ToString() + "人，占" + num40.ToString() + "%；40岁（含）至50岁（不含）" + numwy50.ToString() + "人，占" + num50.ToString() + "%；50岁（含）以上" + numwy50Z + "人，占" + num50Z.ToString() + "%。");


            }
            catch (Exception ex)
            {
                // A failure here leaves C601 unset but does not stop the C701 and C801 blocks that
                // follow.
                string bb = ex.Message;
            }
            //指标三

            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)<40 ) AS [40wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>=40 AND dbo.Age(A01.A00)<50 ) AS [50wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>50 ) AS [A50wyNum]";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int numwy40 = int.Parse(dt.Rows[0]["40wyNum"].ToString());
                int numwy50 = int.Parse(dt.Rows[0]["50wyNum"].ToString());
                int numwy50Z = int.Parse(dt.Rows[0]["A50wyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                double num50Z = 0.0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50Z = 0.0;
                }
                else
                {
                    // Same rounding as the combined block; for example 1 of 4 gives 0.25, which
                    // becomes 25.
                    num40 = System.Math.Round((double)numwy40 / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)numwy50 / (double)numwy, 4) * 100;
                    num50Z = System.Math.Round((double)numwy50Z / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C701", "市委委员中40岁以下" + numwy40.ToString() + "人，占" + num40.ToString() + "%；40岁（含）至50岁（不含）" + numwy50.ToString() + "人，占" + num50.ToString() + "%；50岁（含）以上" + numwy50Z + "人，占" + num50Z.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }


            // Same age split again, this time limited to bjja6003B '002P', feeding C801.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)<40 ) AS [40wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>=40 AND dbo.Age(A01.A00)<50 ) AS [50wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>50 ) AS [A50wyNum]";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int numwy40 = int.Parse(dt.Rows[0]["40wyNum"].ToString());
                int numwy50 = int.Parse(dt.Rows[0]["50wyNum"].ToString());
                int numwy50Z = int.Parse(dt.Rows[0]["A50wyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                double num50Z = 0.0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50Z = 0.0;
                }
                else
                {
                    num40 = System.Math.Round((double)numwy40 / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)numwy50 / (double)numwy, 4) * 100;
                    num50Z = System.Math.Round((double)numwy50Z / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C801", "市委候补委员40岁以下" + numwy40.ToString() + "人，占" + num40.ToString() + "%；40岁（含）至50岁（不含）" + numwy50.ToString() + "人，占" + num50.ToString() + "%；50岁（含）以上" + numwy50Z + "人，占" + num50Z.ToString() + "%。");


            }
            catch (Exception ex)
            {
                // A failure leaves C801 unset; the gender blocks below still run.
                string bb = ex.Message;
            }



            //指标四
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "'  ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=1 ) AS [nwyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=2 ) AS [nvwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int numnwy = int.Parse(dt.Rows[0]["nwyNum"].ToString());
                int numnvwy = int.Parse(dt.Rows[0]["nvwyNum"].ToString());
                // num40 and num50 here hold the A0104=1 and A0104=2 shares; the names are carried
                // over from the age blocks.
                double num40 = 0.0;
                double num50 = 0.0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                }
                else
                {
                    // For example 12 of 16 gives 0.75, becoming 75, and 4 of 16 gives 0.25,
                    // becoming 25.
                    num40 = System.Math.Round((double)numnwy / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)numnvwy / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1001", "市委委员、候补委员中男性" + numnwy.ToString() + "人，占" + num40.ToString() + "%；女性" + numnvwy.ToString() + "人，占" + num50.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }



            // Same gender split restricted to bjja6003B '002A', feeding C1101.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=1 ) AS [nwyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=2 ) AS [nvwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int numnwy = int.Parse(dt.Rows[0]["nwyNum"].ToString());
                int numnvwy = int.Parse(dt.Rows[0]["nvwyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                }
                else
                {
                    num40 = System.Math.Round((double)numnwy / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)numnvwy / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1101", "市委委员中男性" + numnwy.ToString() + "人，占" + num40.ToString() + "%；女性" + numnvwy.ToString() + "人，占" + num50.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }

            // Same gender split restricted to bjja6003B '002P', feeding C1201.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "'  ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=1 ) AS [nwyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=2 ) AS [nvwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int numnwy = int.Parse(dt.Rows[0]["nwyNum"].ToString());
                int numnvwy = int.Parse(dt.Rows[0]["nvwyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                }
                else
                {
                    num40 = System.Math.Round((double)numnwy / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)numnvwy / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1201", "市委候补委员中男性" + numnwy.ToString() + "人，占" + num40.ToString() + "%；女性" + numnvwy.ToString() + "人，占" + num50.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }


            //指标五

            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "'  ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('11','12','13','1A','1B','1C','2E','2F','21','23','2A','2B') ) AS [bkwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('22','2C','2D') ) AS [dzwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('41','44','47') ) AS [gzwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // Four columns are read here; every int.Parse must succeed or the whole block,
                // including its Put, is skipped.
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int bkwy = int.Parse(dt.Rows[0]["bkwyNum"].ToString());
                int dzwy = int.Parse(dt.Rows[0]["dzwyNum"].ToString());
                int gzwy = int.Parse(dt.Rows[0]["gzwyNum"].ToString());
                // num40, num50 and num50z hold the shares of the first, second and third code
                // list, in that order.
                double num40 = 0.0;
                double num50 = 0.0;
                double num50z = 0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50z = 0;
                }
                else
                {
                    // Each list's count is divided by wyNum, the total without the A01_Function
                    // join; codes in none of the three lists are part of the total only.
                    num40 = System.Math.Round((double)bkwy / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)dzwy / (double)numwy, 4) * 100;
                    num50z = System.Math.Round((double)gzwy / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1401", "市委委员、候补委员中大学本科（含）以上" + bkwy.ToString() + "人，占" + num40.ToString() + "%；大专" + dzwy.ToString() + "人，占" + num50.ToString() + "%；高中及以下" + gzwy.ToString() + "人，占" + num50z.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }



            // Same code-list split restricted to bjja6003B '002A', feeding C1501.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('11','12','13','1A','1B','1C','2E','2F','21','23','2A','2B') ) AS [bkwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('22','2C','2D') ) AS [dzwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('41','44','47') ) AS [gzwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int bkwy = int.Parse(dt.Rows[0]["bkwyNum"].ToString());
                int dzwy = int.Parse(dt.Rows[0]["dzwyNum"].ToString());
                int gzwy = int.Parse(dt.Rows[0]["gzwyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                double num50z = 0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50z = 0;
                }
                else
                {
                    num40 = System.Math.Round((double)bkwy / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)dzwy / (double)numwy, 4) * 100;
                    num50z = System.Math.Round((double)gzwy / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1501", "市委委员中大学本科（含）以上" + bkwy.ToString() + "人，占" + num40.ToString() + "%；大专" + dzwy.ToString() + "人，占" + num50.ToString() + "%；高中及以下" + gzwy.ToString() + "人，占" + num50z.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }

            // Same code-list split restricted to bjja6003B '002P', feeding C1601.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('11','12','13','1A','1B','1C','2E','2F','21','23','2A','2B') ) AS [bkwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('22','2C','2D') ) AS [dzwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('41','44','47') ) AS [gzwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int bkwy = int.Parse(dt.Rows[0]["bkwyNum"].ToString());
                int dzwy = int.Parse(dt.Rows[0]["dzwyNum"].ToString());
                int gzwy = int.Parse(dt.Rows[0]["gzwyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                double num50z = 0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50z = 0;
                }
                else
                {
                    num40 = System.Math.Round((double)bkwy / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)dzwy / (double)numwy, 4) * 100;
                    num50z = System.Math.Round((double)gzwy / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1601", "市委候补委员中大学本科（含）以上" + bkwy.ToString() + "人，占" + num40.ToString() + "%；大专" + dzwy.ToString() + "人，占" + num50.ToString() + "%；高中及以下" + gzwy.ToString() + "人，占" + num50z.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }

            // Splits by A01_Function.A05_A0501B_Dmcod into four groups: a four-code list, the
            // single codes '0121' and '0122', and a seven-code list. Codes outside all four groups
            // are counted only in wyNum.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod in ('0101','0102','0111','0112') ) AS [bjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0121' ) AS [zjwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0122' ) AS [fjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','002P') AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod IN ('0131','0132','0141','0142','0150','0160','0199') ) AS [cjwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int bj = int.Parse(dt.Rows[0]["bjwyNum"].ToString());
                int zj = int.Parse(dt.Rows[0]["zjwyNum"].ToString());
                int fj = int.Parse(dt.Rows[0]["fjwyNum"].ToString());
                int cj = int.Parse(dt.Rows[0]["cjwyNum"].ToString());
                // num40, num50, num50z and num50zj map to bjwyNum, zjwyNum, fjwyNum and cjwyNum in
                // that order.
                double num40 = 0.0;
                double num50 = 0.0;
                double num50z = 0;
                double num50zj = 0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50z = 0;
                    num50zj = 0;
                }
                else
                {
                    // For example with 20 in wyNum and 5 in bjwyNum: 5/20 is 0.25, which becomes
                    // 25.
                    num40 = System.Math.Round((double)bj / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)zj / (double)numwy, 4) * 100;
                    num50z = System.Math.Round((double)fj / (double)numwy, 4) * 100;
                    num50zj = System.Math.Round((double)cj / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1801", "市委委员、候补委员中副部级（含）以上" + bj.ToString() + "人，占" + num40.ToString() + "%；正局级" + zj.ToString() + "人，占" + num50.ToString() + "%；副局级" + fj.ToString() + "人，占" + num50z.ToString() + "%；处级及以下" + cj.ToString() + "人，占" + num50zj.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }

            // Same four-group split restricted to bjja6003B '002A', feeding C1901.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod in ('0101','0102','0111','0112') ) AS [bjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0121' ) AS [zjwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0122' ) AS [fjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod IN ('0131','0132','0141','0142','0150','0160','0199') ) AS [cjwyNum]";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int bj = int.Parse(dt.Rows[0]["bjwyNum"].ToString());
                int zj = int.Parse(dt.Rows[0]["zjwyNum"].ToString());
                int fj = int.Parse(dt.Rows[0]["fjwyNum"].ToString());
                int cj = int.Parse(dt.Rows[0]["cjwyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                double num50z = 0;
                double num50zj = 0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50z = 0;
                    num50zj = 0;
                }
                else
                {
                    num40 = System.Math.Round((double)bj / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)zj / (double)numwy, 4) * 100;
                    num50z = System.Math.Round((double)fj / (double)numwy, 4) * 100;
                    num50zj = System.Math.Round((double)cj / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C1901", "市委委员中副部级（含）以上" + bj.ToString() + "人，占" + num40.ToString() + "%；正局级" + zj.ToString() + "人，占" + num50.ToString() + "%；副局级" + fj.ToString() + "人，占" + num50z.ToString() + "%；处级及以下" + cj.ToString() + "人，占" + num50zj.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }


            // Same four-group split restricted to bjja6003B '002P'.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod in ('0101','0102','0111','0112') ) AS [bjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0121' ) AS [zjwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0122' ) AS [fjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod IN ('0131','0132','0141','0142','0150','0160','0199') ) AS [cjwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int numwy = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int bj = int.Parse(dt.Rows[0]["bjwyNum"].ToString());
                int zj = int.Parse(dt.Rows[0]["zjwyNum"].ToString());
                int fj = int.Parse(dt.Rows[0]["fjwyNum"].ToString());
                int cj = int.Parse(dt.Rows[0]["cjwyNum"].ToString());
                double num40 = 0.0;
                double num50 = 0.0;
                double num50z = 0;
                double num50zj = 0;
                if (numwy == 0)
                {
                    num40 = 0.0;
                    num50 = 0.0;
                    num50z = 0;
                    num50zj = 0;
                }
                else
                {
                    num40 = System.Math.Round((double)bj / (double)numwy, 4) * 100;
                    num50 = System.Math.Round((double)zj / (double)numwy, 4) * 100;
                    num50z = System.Math.Round((double)fj / (double)numwy, 4) * 100;
                    num50zj = System.Math.Round((double)cj / (double)numwy, 4) * 100;
                }
                form.Ctx.Put("C2001", "市委候补委员中正局级正局级" + zj.ToString() + "人，占" + num50.ToString() + "%；副局级" + fj.ToString() + "人，占" + num50z.ToString() + "%；处级及以下" + cj.ToString() + "人，占" + num50zj.ToString() + "%。");


            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            //指标六七八
            int numwyBH = 0;
            // Base for the C2201 change sentence: '002A' rows with a non-empty BJJA6014, since
            // ISNULL turns null into '' so both null and empty are excluded, whose BJJA6006 or
            // BJJA6005 date falls between startTime and endTime inclusive. BJJA6004 is not
            // filtered here, unlike the earlier counts.
            sql = "SELECT  ( SELECT COUNT(1) FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND ISNULL(bjja60.BJJA6014,'')<>'' AND (CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' or convert(varchar(10),dbo.BJJA60.BJJA6005,120) BETWEEN '" + startTime + "' and '" + endTime + "' )) AS wyNum ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // If the query fails numwyBH stays 0 and C2201 is still built with that 0.
                numwyBH = int.Parse(dt.Rows[0]["wyNum"].ToString());

            }
            catch (Exception ex)
            {
                // The swallowed error only affects numwyBH; the name lists below run regardless.
                string bb = ex.Message;
            }
            //年龄53
            int num53 = 0;
            string str53 = "";
            // Lists persons with a '002A' row, BJJA6004=0, BJJA6014='02' and a BJJA6006 date
            // within the window. DISTINCT on the A00/A0101 pair keeps one row per person even when
            // several BJJA60 rows match.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='02' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // The count is the number of listed rows, so it always agrees with the names
                // joined below.
                num53 = dt.Rows.Count;
                // Builds a name list separated by 、. For example rows for names X and Y give X、Y、,
                // then the trailing separator is cut and the list is wrapped as (X、Y). With no
                // rows str53 stays empty and the sentence shows only the count.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str53 = str53 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (str53.Length > 0)
                    str53 = "(" + str53.Substring(0, str53.Length - 1) + ")";

            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }

            //调任56
            int num56 = 0;
            string str56 = "";
            // Same pattern with BJJA6004=0 and BJJA6014='06', feeding num56 and str56.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='06' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                num56 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str56 = str56 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (str56.Length > 0)
                    str56 = "(" + str56.Substring(0, str56.Length - 1) + ")";

            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            //辞去54
            int num54 = 0;
            string str54 = "";
            // Same pattern with BJJA6014='03', feeding num54 and str54.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='03' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                num54 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str54 = str54 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (str54.Length > 0)
                    str54 = "(" + str54.Substring(0, str54.Length - 1) + ")";

            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            //开除55
            int num55 = 0;
            string str55 = "";
            // Same pattern with BJJA6014='04', feeding num55 and str55.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='04' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                num55 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str55 = str55 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (str55.Length > 0)
                    str55 = "(" + str55.Substring(0, str55.Length - 1) + ")";

            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            //调入57
            int num57 = 0;
            string str57 = "";

            // Differs from the four lists above: it takes BJJA6004=1 rows, accepts bjja6003B
            // '002A' or 'T01K', and tests the BJJA6005 date instead of BJJA6006 against the
            // window; BJJA6014 is again '06'.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B in ('002A','T01K') AND bjja60.BJJA6004=1 AND bjja60.BJJA6014='06' AND CONVERT(VARCHAR(10),bjja60.BJJA6005,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                num57 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str57 = str57 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (str57.Length > 0)
                    str57 = "(" + str57.Substring(0, str57.Length - 1) + ")";

            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }

            //额定
            int num58 = 0;
            // num58 is the value read from D03 and num59 the current '002A' count; both start at
            // 0, so a failed query still leaves a number for the shortfall below.
            int num59 = 0;
            // Reads bjxd0305 from D03 rows of one fixed D00 whose D0304 lies in the window and
            // whose D0371 is strictly before endTime. Only the first returned row is used; with
            // none, num58 stays 0 and num60 ends up 0. D0304 and D0371 are compared without
            // CONVERT, so their stored form decides how the comparison behaves.
            sql = "SELECT bjxd0305 FROM D03 WHERE D00='EE6129C0-DD24-4D1E-9BA6-4E10CBBF2E57' AND D0371<'" + endTime + "' AND D0304 BETWEEN '" + startTime + "' AND '" + endTime + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                    num58 = int.Parse(dt.Rows[0]["bjxd0305"].ToString());
                else
                {
                }
            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }

            // Current count of '002A' persons as of endTime with the same filter as swwyNum;
            // querying it again here means num60 does not depend on the first block having
            // succeeded.
            sql = "SELECT count(A01.A00) as Num FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // An aggregate without GROUP BY always returns one row, so this check only matters
                // if the query shape changes.
                if (dt.Rows.Count > 0)
                    num59 = int.Parse(dt.Rows[0]["Num"].ToString());
                else
                {
                }
            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            //递补
            int num60 = 0;
            // num60 is the shortfall num58 - num59 and is never negative: num58 13 and num59 11
            // give 2, while num59 of 13 or more leaves 0.
            if (num58 > num59)
            {
                num60 = num58 - num59;

            }
            else
            {

            }



            // Assembles C2201 from the window dates, numwyBH and the five count/name pairs, each
            // name list already wrapped in parentheses or empty. It runs outside any try, so the
            // key is always set, with zeros for steps that failed.
            form.Ctx.Put("C2201", startTime + "至" + endTime + "，" + numwyBH.ToString() + "名市委委员中有" + num53.ToString() + "名" + str53 + "由中央免去市委委员职务，有" + num56.ToString() + "名" + str56 + "因工作需要调离北京市，有" + num54.ToString() + "名" + str54 + "主动辞去市委委员职务，有" + num55.ToString() + "名" + str55 + "因受开除党籍处分自动丧失市委委员资格。" + num57.ToString() + "名同志" + str57 + "因工作需要调入北京市任市委常委、委员。市委委员实缺" + num60.ToString() + "名。");

            string candidate = "";
            // Names are looked up only for a positive shortfall; otherwise C2301 gets the shorter
            // sentence without names.
            if (num60 > 0)
            {
                // Names of all current '002P' persons as of endTime. The query has no ORDER BY, so
                // which names are taken depends on the order the database returns.
                sql = "SELECT distinct A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = 'DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B = '002P' AND bjja60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "'";
                try
                {
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Only the first num60 rows are used: num60 of 2 with five rows takes rows
                        // 0 and 1 and ignores the rest. Fewer rows than num60 simply lists them
                        // all.
                        if (i < num60)
                        {
                            candidate = candidate + dt.Rows[i]["A0101"].ToString() + "、";
                        }
                        else
                        {

                        }
                    }
                    // The trailing 、 is cut, but unlike the earlier lists no parentheses are added
                    // because the names sit directly in the sentence.
                    if (candidate.Length > 0)
                        candidate = candidate.Substring(0, candidate.Length - 1);
                }
                catch (Exception ex)
                {
                    string bb = ex.Message;
                }
                // If the lookup failed, candidate is empty and the sentence is still put, with
                // nothing between its two parts.
                form.Ctx.Put("C2301", "按照有关规定，市委委员出缺后由市委候补委员依次递补。可递补" + candidate + "同志为市委委员。");
            }
            else
            {
                form.Ctx.Put("C2301", "按照有关规定，市委委员出缺后由市委候补委员依次递补。");

            }
            // Filling moves num60 people from the second group to the first, so the total stays
            // sumNum: 11 and 5 with num60 of 2 become 13 and 3, still 16. These rely on swwyNum
            // and swhbwyNum from the first block, which are 0 if it failed.
            int swwyNumAfterFill = swwyNum + num60;
            int swhbwyNumAfterFill = swhbwyNum - num60;
            form.Ctx.Put("C2401", "递补后，实有市委委员、候补委员" + sumNum.ToString() + "名，其中市委委员" + swwyNumAfterFill.ToString() + "名，市委候补委员" + swhbwyNumAfterFill.ToString() + "名。");

            int num601 = 0;
            // Counts '002A' persons, with the same filter as swwyNum, who also have one A02 row
            // with A0255=1 and an A0243 date in the window and another A02 row with A0255=0 and an
            // A0265 date in the window. COUNT(A01.A00) counts every matching combination of the
            // two A02 rows.
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B='002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // An aggregate without GROUP BY always returns one row, so num601 is set whenever
                // the query succeeds.
                if (dt.Rows.Count > 0)
                    num601 = int.Parse(dt.Rows[0]["Num"].ToString());
                else
                {
                }
            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            int num602 = 0;
            string str602 = "";
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B='002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "' and A022.BJXA0271 in ('13','1E')";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                num602 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str602 = str602 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (str602.Length > 0)
                    str602 = "(" + str602.Substring(0, str602.Length - 1) + ")";
            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            // Uses swwyNum from the first block as the base count; num601 and num602 come from the
            // two A02 queries above. Built outside any try, so C2601 is always put.
            form.Ctx.Put("C2601", startTime + "至" + endTime + "，" + swwyNum + "名市委委员中有" + num601.ToString() + "名工作职务发生变化。其中，退休" + num602.ToString() + "名" + str602 + "；。");
            int num701 = 0;
            // Same A02 change test as num601 but for '002P' persons, feeding the count in C2701.
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B='002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                    num701 = int.Parse(dt.Rows[0]["Num"].ToString());
                else
                {
                }
            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            int num702 = 0;
            string str702 = "";
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='DC692105-BF14-4494-9045-2514B8B8C31E' AND dbo.BJJA60.bjja6003B='002P' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "' and A022.BJXA0271 in ('13','1E')";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                num702 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str702 = str702 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (str702.Length > 0)
                    str702 = "(" + str702.Substring(0, str702.Length - 1) + ")";
            }
            catch (Exception ex)
            {
                string bb = ex.Message;
            }
            // Mirrors C2601 for the second group, with swhbwyNum from the first block as the base
            // count.
            form.Ctx.Put("C2701", startTime + "至" + endTime + "，" + swhbwyNum + "名市委候补委员中有" + num701.ToString() + "名工作职务发生变化。其中，退休" + num702.ToString() + "名" + str702 + "；。");



            // Always forwards to success; any key whose step failed is simply missing from
            // form.Ctx.
            return mapping.FindForward("success");
        }
    }
}
