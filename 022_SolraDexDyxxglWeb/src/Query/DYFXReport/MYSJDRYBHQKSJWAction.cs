using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.OleDb;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    /// <summary>
    /// Builds the text summaries of municipal discipline-commission members for the report page.
    /// Each section puts one sentence into the form context under its own key (C301, C501, C701,
    /// C901, C1101, C1301, C1501). A section whose query fails leaves its key unset, and the
    /// remaining sections still run.
    /// </summary>
    class MYSJDRYBHQKSJWAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Both dates are compared against CONVERT(varchar(10), ..., 120), which yields
            // "yyyy-MM-dd". A request value in any other form compares as plain text and gives
            // wrong ranges.
            string startTime = WebCommon.GetContextValue(form, request, "startT");
            string endTime = WebCommon.GetContextValue(form, request, "endT");
            // An empty end date means "up to today", in the same "yyyy-MM-dd" form the SQL
            // comparisons expect.
            if (endTime == string.Empty || endTime == "")
            {
                endTime = DateTime.Now.ToString("yyyy-MM-dd");
            }
            // Both dates are spliced into SQL string literals, so single quotes must be doubled
            // before any query is built.
            startTime = EscapeSqlLiteral(startTime);
            endTime = EscapeSqlLiteral(endTime);

            string sql = "";
            // The total from this first query is reused later in the C1501 sentence. If the query
            // fails, it stays 0 there.
            int num = 0;

            // A member counts when the BJJA60 row matches the fixed organisation and post codes,
            // BJJA6004 = 1, and BJJA6005 (as a date string) is on or before the end date.
            sql = "SELECT  ( SELECT    COUNT(1)  FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004 = 1 AND convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "') AS wyNum ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                num = int.Parse(dt.Rows[0]["wyNum"].ToString());
                form.Ctx.Put("C301", "截至" + endTime + "，市纪委委员共" + num.ToString() + "人。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }




            // One row holds the total plus three age-band counts. Each band repeats the full
            // membership join, so the bands stay consistent with wyNum only while all four copies
            // of the join are edited together.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)<40 ) AS [40wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>=40 AND dbo.Age(A01.A00)<50 ) AS [50wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>50 ) AS [A50wyNum]";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int num2 = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int num3 = int.Parse(dt.Rows[0]["40wyNum"].ToString());
                int num4 = int.Parse(dt.Rows[0]["50wyNum"].ToString());
                int num5 = int.Parse(dt.Rows[0]["A50wyNum"].ToString());
                double pro1 = 0.0;
                double pro2 = 0.0;
                double pro3 = 0.0;

                // With no members, every share is reported as 0 rather than dividing by zero.
                if (num2 == 0)
                {
                    pro1 = 0;
                    pro2 = 0;
                    pro3 = 0;
                }
                else
                {
                    // Rounding to 4 places before multiplying by 100 gives a percentage with two
                    // decimals. For example, 3 of 7 gives 0.4286, shown as about 42.86. Shares may
                    // not add up to 100 because of rounding and members who fall in no band.
                    pro1 = Math.Round((double)num3 / (double)num2, 4) * 100;
                    pro2 = Math.Round((double)num4 / (double)num2, 4) * 100;
                    pro3 = Math.Round((double)num5 / (double)num2, 4) * 100;
                }

                form.Ctx.Put("C501", "市纪委委员中40岁以下" + num3.ToString() + "人，占" + pro1.ToString() + "%；40岁（含）至50岁（不含）" + num4.ToString() + "人，占" + pro2.ToString()+"%；50岁（含）以上"+num5+"人，占"+pro3.ToString()+"%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // The sex split uses A0104 = 1 and A0104 = 2. Members with any other value are counted
            // in wyNum only.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=1 ) AS [nwyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=2 ) AS [nvwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int num2 = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int num3 = int.Parse(dt.Rows[0]["nwyNum"].ToString());
                int num4 = int.Parse(dt.Rows[0]["nvwyNum"].ToString());
                double pro1 = 0.0;
                double pro2 = 0.0;

                if (num2 == 0)
                {
                    pro1 = 0;
                    pro2 = 0;
                }
                else
                {
                    pro1 = Math.Round((double)num3 / (double)num2, 4) * 100;
                    pro2 = Math.Round((double)num4 / (double)num2, 4) * 100;
                }

                form.Ctx.Put("C701", "市纪委委员中男性" + num3.ToString() + "人，占" + pro1.ToString() + "%；女性" + num4.ToString() + "人，占" + pro2.ToString() + "%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            // The education groups come from fixed BJJA08_BJJA0801 code lists. The join to
            // A01_Function can count a member once per matching A01_Function row, so a group count
            // can exceed the number of distinct people.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('11','12','13','1A','1B','1C','2E','2F','21','23','2A','2B') ) AS [bkwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('22','2C','2D') ) AS [dzwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('41','44','47') ) AS [gzwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int num2 = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int num3 = int.Parse(dt.Rows[0]["bkwyNum"].ToString());
                int num4 = int.Parse(dt.Rows[0]["dzwyNum"].ToString());
                int num5 = int.Parse(dt.Rows[0]["gzwyNum"].ToString());
                double pro1 = 0.0;
                double pro2 = 0.0;
                double pro3 = 0.0;

                if (num2 == 0)
                {
                    pro1 = 0;
                    pro2 = 0;
                    pro3 = 0;
                }
                else
                {
                    pro1 = Math.Round((double)num3 / (double)num2, 4) * 100;
                    pro2 = Math.Round((double)num4 / (double)num2, 4) * 100;
                    pro3 = Math.Round((double)num5 / (double)num2, 4) * 100;
                }

                form.Ctx.Put("C901", "市纪委委员中大学本科（含）以上" + num3.ToString() + "人，占" + pro1.ToString() + "%；大专" + num4.ToString()+ "人，占"+pro2.ToString()+"%；高中及以下"+num5.ToString()+"人，占"+pro3.ToString()+"%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // The rank groups come from fixed A05_A0501B_Dmcod code lists, with the same per-row
            // counting as the education query.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod in ('0101','0102','0111','0112') ) AS [bjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0121' ) AS [zjwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0122' ) AS [fjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod IN ('0131','0132','0141','0142','0150','0160','0199') ) AS [cjwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int num2 = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int num3 = int.Parse(dt.Rows[0]["bjwyNum"].ToString());
                int num4 = int.Parse(dt.Rows[0]["zjwyNum"].ToString());
                int num5 = int.Parse(dt.Rows[0]["fjwyNum"].ToString());
                int num6 = int.Parse(dt.Rows[0]["cjwyNum"].ToString());

                double pro1 = 0.0;
                double pro2 = 0.0;
                double pro3 = 0.0;
                double pro4 = 0.0;
                // Four shares share one denominator, and all four are zeroed together when there
                // are no members.
                if (num2 == 0)
                {
                    pro1 = 0;
                    pro2 = 0;
                    pro3 = 0;
                    pro4 = 0;
                }
                else
                {
                    pro1 = Math.Round((double)num3 / (double)num2, 4) * 100;
                    pro2 = Math.Round((double)num4 / (double)num2, 4) * 100;
                    pro3 = Math.Round((double)num5 / (double)num2, 4) * 100;
                    pro4 = Math.Round((double)num6 / (double)num2, 4) * 100;
                }
                form.Ctx.Put("C1101", "市委委员中副部级（含）以上" + num3.ToString()+ "人，占" + pro1.ToString() + "%；正局级" + num4.ToString() + "人，占" + pro2.ToString() + "%；副局级" + num5.ToString()+ "人，占" + pro3.ToString() + "%；处级及以下" + num6.ToString()+ "人，占" + pro4.ToString() + "%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }




            // periodNum is the total for the C1301 sentence. It stays 0 if its query fails, and
            // the sentence is still emitted.
            int periodNum = 0;
            // This counts records with a non-empty BJJA6014 whose BJJA6006 or BJJA6005 date falls
            // within the range. BETWEEN includes both ends, so an event dated on the start or end
            // day is counted.
            sql = "SELECT  ( SELECT COUNT(1) FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND ISNULL(bjja60.BJJA6014,'')<>'' AND (CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' or convert(varchar(10),dbo.BJJA60.BJJA6005,120) BETWEEN '" + startTime + "' and '" + endTime + "' )) AS wyNum ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                periodNum = int.Parse(dt.Rows[0]["wyNum"].ToString());
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }



            // Each departure group below filters on BJJA6004 = 0, one BJJA6014 code and BJJA6006
            // in range. The group's count is the number of distinct (A00, A0101) rows, and its
            // names are listed in query order.
            int count1 = 0;
            string per1 = "";
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='02' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                count1 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each name is followed by "、". The trailing separator is cut off below, and
                    // the list is wrapped in parentheses. An empty result leaves the string empty,
                    // so no "()" appears.
                    per1 = per1 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (per1.Length > 0)
                    per1 = "(" + per1.Substring(0, per1.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }



            int count2 = 0;
            string per2 = "";
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='06' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                count2 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    per2 = per2 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (per2.Length > 0)
                    per2 = "(" + per2.Substring(0, per2.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            int count3 = 0;
            string per3 = "";
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='03' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                count3 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    per3 = per3 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (per3.Length > 0)
                    per3 = "(" + per3.Substring(0, per3.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            int count4 = 0;
            string per4 = "";
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='04' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                count4 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    per4 = per4 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (per4.Length > 0)
                    per4 = "(" + per4.Substring(0, per4.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            int count5 = 0;
            string per5 = "";
            // Arrivals use BJJA6004 = 1 with BJJA6005 in range, and accept two post codes instead
            // of the one used elsewhere.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B in ('002A','T01K') AND bjja60.BJJA6004=1 AND bjja60.BJJA6014='06' AND CONVERT(VARCHAR(10),bjja60.BJJA6005,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                count5 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    per5 = per5 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (per5.Length > 0)
                    per5 = "(" + per5.Substring(0, per5.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // This sentence is always emitted. Any group whose query failed shows 0 with no name
            // list.
            form.Ctx.Put("C1301", startTime + "至" + endTime + "，" + periodNum.ToString() + "名市纪委委员中有" + count1.ToString() + "名" + per1 + "由中央免去市纪委委员职务，有" + count2.ToString() + "名" + per2 + "因工作需要调离北京市，有" + count3.ToString() + "名" + per3 + "主动辞去市纪委委员职务，有" + count4.ToString() + "名" + per4 + "因受开除党籍处分自动丧失市纪委委员资格。" + count5.ToString() + "名同志"+per5+"因工作需要调入北京市任市纪委委员。");




            int num7 = 0;

            // This counts members holding an A02 row with A0255 = 1 and an A0243 date in range,
            // together with a row with A0255 = 0 and an A0265 date in range. Because it joins A02
            // twice, one member can add more than one to the count.
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B='002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // With no row returned, num7 stays 0.
                if (dt.Rows.Count > 0)
                    num7 = int.Parse(dt.Rows[0]["Num"].ToString());
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            int num8 = 0;
            string per6 = "";
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B='002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "' and A022.BJXA0271 in ('13','1E')";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // num8 is taken from the number of rows returned, not from the Num column.
                num8 = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    per6 = per6 + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (per6.Length > 0)
                    per6 = "(" + per6.Substring(0, per6.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // The total shown here is num from the first query, not periodNum.
            form.Ctx.Put("C1501", startTime + "至" + endTime + "，"+num.ToString() + "名市纪委委员中有" + num7.ToString() + "名工作职务发生变化。其中，退休" + num8.ToString() + "名" + per6 + "；。");

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside a '...' SQL literal. A null input
        /// stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
