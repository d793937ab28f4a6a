/*
 * Builds Chinese summary sentences about members picked by a fixed bjja6001B/bjja6003B filter on
 * BJJA60, and stores them in the form context under C301, C501, C701, C901, C1101, C1301 and C1501
 * for the view. It reads the startT and endT dates, defaults endT to today, escapes both, and
 * splices them into SQL text run through DataSource.ExecuteQuery. Each query sits in its own
 * try/catch, so a failing query leaves its key unset or its counts at 0 while later steps still
 * run. The last two sentences reuse counts from earlier blocks, so block order matters:
 * memberTotal from the first query feeds C1501.
 */
using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.OleDb;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    class MYSJDRYBHQKSJWAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns the "success" forward once all blocks have run. Failures in the queries and in
        /// the int.Parse calls are caught block by block, so one bad query only blanks its own
        /// sentence or zeroes its own counts.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // startT is only escaped, never defaulted. It is the lower bound of every BETWEEN
            // range from the period blocks on, and it is printed at the head of C1301 and C1501.
            string startTime = WebCommon.GetContextValue(form, request, "startT");
            string endTime = WebCommon.GetContextValue(form, request, "endT");
            // An empty endT becomes today's date as yyyy-MM-dd. That is the same text form the SQL
            // produces with convert(varchar(10), date, 120), so the <= and BETWEEN tests compare
            // strings that sort like dates.
            if (endTime == string.Empty || endTime == "")
            {
                endTime = DateTime.Now.ToString("yyyy-MM-dd");
            }
            // Doubling single quotes keeps each value inside the '...' literal it is spliced into;
            // see EscapeSqlLiteral.
            startTime = EscapeSqlLiteral(startTime);
            endTime = EscapeSqlLiteral(endTime);

            string sql = "";
            int memberTotal = 0;

            // Counts A01 people joined to a BJJA60 row with the fixed bjja6001B and bjja6003B
            // values, BJJA6004 = 1 and a BJJA6005 date on or before endTime. This same filter is
            // repeated as wyNum in every later count query, so each block divides by a total taken
            // in the same query.
            sql = "SELECT  ( SELECT    COUNT(1)  FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004 = 1 AND convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "') AS wyNum ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // A SELECT of scalar subqueries always yields exactly one row, so Rows[0] exists.
                // If this block fails, memberTotal stays 0 and C1501 later prints 0 as its total.
                memberTotal = int.Parse(dt.Rows[0]["wyNum"].ToString());
                // C301 states the count as of endTime; it is set only after int.Parse succeeds.
                form.Ctx.Put("C301", "截至" + endTime + "，市纪委委员共" + memberTotal.ToString() + "人。");
            }
            catch (Exception e2)
            {
                // Failures are swallowed here and in every later catch: the message is read into a
                // local and dropped, and control moves on to the next block.
                string s = e2.Message;
            }




            // Splits the same members by dbo.Age into three bands: below 40, from 40 up to below
            // 50, and above 50. The query returns the total alongside, so the shares are computed
            // against it.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)<40 ) AS [40wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>=40 AND dbo.Age(A01.A00)<50 ) AS [50wyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE dbo.Age(A01.A00)>50 ) AS [A50wyNum]";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int memberCount = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int under40Count = int.Parse(dt.Rows[0]["40wyNum"].ToString());
                int age40To49Count = int.Parse(dt.Rows[0]["50wyNum"].ToString());
                int age50PlusCount = int.Parse(dt.Rows[0]["A50wyNum"].ToString());
                double under40Share = 0.0;
                double age40To49Share = 0.0;
                double age50PlusShare = 0.0;

                // With no members the shares are set to 0 instead of dividing; double division
                // 0.0/0.0 would not throw but would give NaN, which would then be printed in the
                // sentence.
                if (memberCount == 0)
                {
                    under40Share = 0;
                    age40To49Share = 0;
                    age50PlusShare = 0;
                }
                else
                {
                    // Rounds the ratio to four places before scaling. For example, 7 of 30 gives
                    // 0.23333..., rounded to 0.2333, then times 100 for about 23.33. ToString
                    // prints the double with no fixed format.
                    under40Share = Math.Round((double)under40Count / (double)memberCount, 4) * 100;
                    age40To49Share = Math.Round((double)age40To49Count / (double)memberCount, 4) * 100;
                    age50PlusShare = Math.Round((double)age50PlusCount / (double)memberCount, 4) * 100;
                }

                // C501 holds the age sentence; if any of the four counts fails to parse, the whole
                // block is skipped and C501 is not set.
                form.Ctx.Put("C501", "市纪委委员中40岁以下" + under40Count.ToString() + "人，占" + under40Share.ToString() + "%；40岁（含）至50岁（不含）" + age40To49Count.ToString() + "人，占" + age40To49Share.ToString()+"%；50岁（含）以上"+age50PlusCount+"人，占"+age50PlusShare.ToString()+"%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // Counts members with A0104 = 1 and with A0104 = 2. Anyone with another or NULL A0104
            // is in neither count, so the two shares need not add up to 100.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=1 ) AS [nwyNum],(SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01.A0104=2 ) AS [nvwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int memberCount = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int maleCount = int.Parse(dt.Rows[0]["nwyNum"].ToString());
                int femaleCount = int.Parse(dt.Rows[0]["nvwyNum"].ToString());
                double maleShare = 0.0;
                double femaleShare = 0.0;

                if (memberCount == 0)
                {
                    maleShare = 0;
                    femaleShare = 0;
                }
                else
                {
                    // Both shares use the same four-place rounding as the age shares.
                    maleShare = Math.Round((double)maleCount / (double)memberCount, 4) * 100;
                    femaleShare = Math.Round((double)femaleCount / (double)memberCount, 4) * 100;
                }

                form.Ctx.Put("C701", "市纪委委员中男性" + maleCount.ToString() + "人，占" + maleShare.ToString() + "%；女性" + femaleCount.ToString() + "人，占" + femaleShare.ToString() + "%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            // Education groups come from BJJA08_BJJA0801 code lists. The extra inner join to
            // A01_Function drops members without such a row, and codes outside the three lists
            // fall in no group, so the groups need not add up to wyNum.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('11','12','13','1A','1B','1C','2E','2F','21','23','2A','2B') ) AS [bkwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('22','2C','2D') ) AS [dzwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.BJJA08_BJJA0801 in ('41','44','47') ) AS [gzwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int memberCount = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int bachelorPlusCount = int.Parse(dt.Rows[0]["bkwyNum"].ToString());
                int juniorCollegeCount = int.Parse(dt.Rows[0]["dzwyNum"].ToString());
                int highSchoolOrLessCount = int.Parse(dt.Rows[0]["gzwyNum"].ToString());
                double bachelorPlusShare = 0.0;
                double juniorCollegeShare = 0.0;
                double highSchoolOrLessShare = 0.0;

                if (memberCount == 0)
                {
                    bachelorPlusShare = 0;
                    juniorCollegeShare = 0;
                    highSchoolOrLessShare = 0;
                }
                else
                {
                    // Each of the three shares is taken against wyNum from this same query.
                    bachelorPlusShare = Math.Round((double)bachelorPlusCount / (double)memberCount, 4) * 100;
                    juniorCollegeShare = Math.Round((double)juniorCollegeCount / (double)memberCount, 4) * 100;
                    highSchoolOrLessShare = Math.Round((double)highSchoolOrLessCount / (double)memberCount, 4) * 100;
                }

                form.Ctx.Put("C901", "市纪委委员中大学本科（含）以上" + bachelorPlusCount.ToString() + "人，占" + bachelorPlusShare.ToString() + "%；大专" + juniorCollegeCount.ToString()+ "人，占"+juniorCollegeShare.ToString()+"%；高中及以下"+highSchoolOrLessCount.ToString()+"人，占"+highSchoolOrLessShare.ToString()+"%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // Four post-level groups are chosen by A05_A0501B_Dmcod: a four-code list, '0121',
            // '0122' and a seven-code list. The total again uses the plain wyNum filter.
            sql = "SELECT (SELECT COUNT(1) FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' ) AS wyNum,(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod in ('0101','0102','0111','0112') ) AS [bjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0121' ) AS [zjwyNum], (SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod = '0122' ) AS [fjwyNum],(SELECT COUNT(1) FROM dbo.A01 inner join A01_Function on A01.A00=A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' WHERE A01_Function.A05_A0501B_Dmcod IN ('0131','0132','0141','0142','0150','0160','0199') ) AS [cjwyNum] ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                int memberCount = int.Parse(dt.Rows[0]["wyNum"].ToString());
                int viceMinisterialPlusCount = int.Parse(dt.Rows[0]["bjwyNum"].ToString());
                int bureauChiefCount = int.Parse(dt.Rows[0]["zjwyNum"].ToString());
                int deputyBureauChiefCount = int.Parse(dt.Rows[0]["fjwyNum"].ToString());
                int divisionOrLowerCount = int.Parse(dt.Rows[0]["cjwyNum"].ToString());

                double viceMinisterialPlusShare = 0.0;
                double bureauChiefShare = 0.0;
                double deputyBureauChiefShare = 0.0;
                double divisionOrLowerShare = 0.0;
                // The same zero guard as in the earlier blocks, here covering four shares.
                if (memberCount == 0)
                {
                    viceMinisterialPlusShare = 0;
                    bureauChiefShare = 0;
                    deputyBureauChiefShare = 0;
                    divisionOrLowerShare = 0;
                }
                else
                {
                    viceMinisterialPlusShare = Math.Round((double)viceMinisterialPlusCount / (double)memberCount, 4) * 100;
                    bureauChiefShare = Math.Round((double)bureauChiefCount / (double)memberCount, 4) * 100;
                    deputyBureauChiefShare = Math.Round((double)deputyBureauChiefCount / (double)memberCount, 4) * 100;
                    divisionOrLowerShare = Math.Round((double)divisionOrLowerCount / (double)memberCount, 4) * 100;
                }
                // C1101 gets the four level counts and shares in the order of the SELECT columns.
                form.Ctx.Put("C1101", "市委委员中副部级（含）以上" + viceMinisterialPlusCount.ToString()+ "人，占" + viceMinisterialPlusShare.ToString() + "%；正局级" + bureauChiefCount.ToString() + "人，占" + bureauChiefShare.ToString() + "%；副局级" + deputyBureauChiefCount.ToString()+ "人，占" + deputyBureauChiefShare.ToString() + "%；处级及以下" + divisionOrLowerCount.ToString()+ "人，占" + divisionOrLowerShare.ToString() + "%。");
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }




            int periodNum = 0;
            // periodNum counts BJJA60 rows, not distinct people. A row counts if it has the fixed
            // ids, a non-blank BJJA6014, and either a BJJA6006 or a BJJA6005 date inside
            // startTime..endTime inclusive. There is no BJJA6004 filter, so rows with either flag
            // value count. It is used only as the total in C1301.
            sql = "SELECT  ( SELECT COUNT(1) FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND ISNULL(bjja60.BJJA6014,'')<>'' AND (CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' or convert(varchar(10),dbo.BJJA60.BJJA6005,120) BETWEEN '" + startTime + "' and '" + endTime + "' )) AS wyNum ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // If this fails, periodNum stays 0 and C1301 reports 0 as its total.
                periodNum = int.Parse(dt.Rows[0]["wyNum"].ToString());
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }



            int removedCount = 0;
            string removedNames = "";
            // Lists people whose BJJA60 row has BJJA6004 = 0, BJJA6014 = '02' and a BJJA6006 date
            // in the period. DISTINCT over A00 and A0101 lists a person once even with several
            // matching rows.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='02' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // The count is the number of distinct rows, so it matches the number of names
                // joined below.
                removedCount = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each name gets a trailing 、, so rows A and B give "A、B、". The next step
                    // trims and wraps that to "(A、B)". With no rows the string stays empty, and
                    // nothing appears after the count in the sentence.
                    removedNames = removedNames + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (removedNames.Length > 0)
                    removedNames = "(" + removedNames.Substring(0, removedNames.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }



            int transferredOutCount = 0;
            string transferredOutNames = "";
            // Same pattern as the block above, with BJJA6004 = 0 and BJJA6014 = '06'.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='06' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                transferredOutCount = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    transferredOutNames = transferredOutNames + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (transferredOutNames.Length > 0)
                    transferredOutNames = "(" + transferredOutNames.Substring(0, transferredOutNames.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            int resignedCount = 0;
            string resignedNames = "";
            // Same pattern, with BJJA6014 = '03'.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='03' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                resignedCount = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    resignedNames = resignedNames + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (resignedNames.Length > 0)
                    resignedNames = "(" + resignedNames.Substring(0, resignedNames.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            int expelledCount = 0;
            string expelledNames = "";
            // Same pattern, with BJJA6014 = '04'.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B = '002A' AND bjja60.BJJA6004=0 AND bjja60.BJJA6014='04' AND CONVERT(VARCHAR(10),bjja60.BJJA6006,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                expelledCount = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    expelledNames = expelledNames + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (expelledNames.Length > 0)
                    expelledNames = "(" + expelledNames.Substring(0, expelledNames.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            int transferredInCount = 0;
            string transferredInNames = "";
            // Unlike the four blocks above, this one accepts two bjja6003B values and requires
            // BJJA6004 = 1. It tests the BJJA6005 date against the period, not BJJA6006; BJJA6014
            // is again '06'.
            sql = "SELECT distinct A01.A00,A01.A0101 FROM  dbo.A01 INNER JOIN bjjA60 ON A01.A00 = BJJA60.A00 AND dbo.BJJA60.bjja6001B = '897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B in ('002A','T01K') AND bjja60.BJJA6004=1 AND bjja60.BJJA6014='06' AND CONVERT(VARCHAR(10),bjja60.BJJA6005,120) BETWEEN '" + startTime + "' and '" + endTime + "' ";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                transferredInCount = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    transferredInNames = transferredInNames + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (transferredInNames.Length > 0)
                    transferredInNames = "(" + transferredInNames.Substring(0, transferredInNames.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // C1301 is set even when the blocks above failed, using whatever counts (0 by default)
            // and name lists (empty by default) they left. Each name list sits right after its
            // count.
            form.Ctx.Put("C1301", startTime + "至" + endTime + "，" + periodNum.ToString() + "名市纪委委员中有" + removedCount.ToString() + "名" + removedNames + "由中央免去市纪委委员职务，有" + transferredOutCount.ToString() + "名" + transferredOutNames + "因工作需要调离北京市，有" + resignedCount.ToString() + "名" + resignedNames + "主动辞去市纪委委员职务，有" + expelledCount.ToString() + "名" + expelledNames + "因受开除党籍处分自动丧失市纪委委员资格。" + transferredInCount.ToString() + "名同志"+transferredInNames+"因工作需要调入北京市任市纪委委员。");




            // postChangedCount keeps 0 if the query or the parse fails, and it is used only in
            // C1501.
            int postChangedCount = 0;

            // Counts join rows of a current member with one A02 row having A0255 = 1 and an A0243
            // date in the period, and another A02 row having A0255 = 0 and an A0265 date in the
            // period. A member with several such A02 rows on either side adds one row per
            // combination.
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B='002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // With no row returned, postChangedCount stays 0.
                if (dt.Rows.Count > 0)
                    postChangedCount = int.Parse(dt.Rows[0]["Num"].ToString());
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }

            int retiredCount = 0;
            string retiredNames = "";
            // Uses the same joins as the post-change count, plus a filter on A022.BJXA0271 in two
            // codes, so it narrows the same join rows.
            sql = "SELECT COUNT(A01.A00) as Num FROM dbo.A01 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6001B='897D64E0-4DEB-4673-B463-80B1E3982F54' AND dbo.BJJA60.bjja6003B='002A' AND dbo.BJJA60.BJJA6004=1 and convert(varchar(10),dbo.BJJA60.BJJA6005,120)<= '" + endTime + "' INNER JOIN A02 A021 ON A01.A00=A021.A00 AND A021.A0255=1 AND CONVERT(VARCHAR(10),A021.A0243,120) BETWEEN '" + startTime + "' AND '" + endTime + "' INNER JOIN A02 A022 ON A01.A00=A022.A00 AND A022.A0255=0 AND CONVERT(VARCHAR(10),A022.A0265,120) BETWEEN '" + startTime + "' AND '" + endTime + "' and A022.BJXA0271 in ('13','1E')";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                // retiredCount is taken from the number of rows returned, not from the Num column.
                retiredCount = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    retiredNames = retiredNames + dt.Rows[i]["A0101"].ToString() + "、";
                }
                if (retiredNames.Length > 0)
                    retiredNames = "(" + retiredNames.Substring(0, retiredNames.Length - 1) + ")";
            }
            catch (Exception e2)
            {
                string s = e2.Message;
            }
            // The total shown here is memberTotal from the first query, not periodNum.
            form.Ctx.Put("C1501", startTime + "至" + endTime + "，"+memberTotal.ToString() + "名市纪委委员中有" + postChangedCount.ToString() + "名工作职务发生变化。其中，退休" + retiredCount.ToString() + "名" + retiredNames + "；。");

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns null unchanged and otherwise doubles each single quote. For example, O'Neil
        /// becomes O''Neil, which SQL Server reads back as O'Neil inside a quoted literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
