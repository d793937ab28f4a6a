/*
 * Builds the chart data for one unit's assessment page. It reads the unit id from the request
 * context, then runs three queries over that unit's five latest years in Examine_B01, in a fixed
 * order. Each query writes comma-joined year labels and value series into the form context, and
 * the action then forwards to "success". Each of the three methods catches its own errors and
 * writes "result", so the value the page sees is the one written by the last method. Rows come
 * back newest first, and building each string by prepending puts the chart series in oldest-first
 * order.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Controller;
using SolraDex.Report.Data;
using System.Data;

namespace SolraDex.GBXXGL.Web
{
    public class JBQK_DanweiKaoheAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String danweiid = SolraDex.GBXXGL.Web.Controller.WebCommon.GetContextValue(form, request, "danweiID");
            // Runs the three chart builders in this order; because each one overwrites "result", a
            // failure in an earlier one is hidden if a later one succeeds.
            GetPingjiaChartData(form, danweiid);
            GetPaimingChartData(form, danweiid);
            GetHaolvChartData(form, danweiid);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 取评价近五年评价分
        /// </summary>
        /// <param name="form"></param>
        /// <param name="danweiid"></param>
        private void GetPingjiaChartData(ActionForm form, String danweiid)
        {
            try
            {
                // TOP 5 with Niandu DESC gives the five latest years, or fewer if fewer rows
                // exist; the unit id has its quotes doubled before it is placed in the SQL text.
                String sql = " SELECT TOP 5 Examine_B01.* FROM dbo.Examine_B01 WHERE Examine_B01.B00 = '" + EscapeSqlValue(danweiid) + "' ORDER BY Niandu DESC ";
                DataTable db = DataSource.ExecuteQuery(sql);
                String strNiandu = "", strPingjunfen = "";
                double dblSum = 0;
                int count = 0;
                String dblAvg = "";
                for (int i = 0; i < db.Rows.Count; i++)
                {
                    // Prepending reverses the row order: rows for years Y2 then Y1 give
                    // "'Y1','Y2',", and the trailing comma is removed later.
                    strNiandu = "'" + db.Rows[i]["niandu"].ToString() + "'," + strNiandu;
                    // A null score is charted as 0 but is left out of both the sum and the count,
                    // so it does not lower the average.
                    if (!Convert.IsDBNull(db.Rows[i]["pingjunfen"]))
                    {
                        strPingjunfen = db.Rows[i]["pingjunfen"].ToString() + "," + strPingjunfen;
                        dblSum += Convert.ToDouble(db.Rows[i]["pingjunfen"].ToString());
                        count++;
                    }
                    else
                    {
                        strPingjunfen = "0," + strPingjunfen;
                    }
                }
                // With no rows, or with only null scores, count stays 0, so the average is an
                // empty string and no division by zero happens.
                if (count != 0)
                {
                    // Example: scores 80, 90 and one null give sum 170 and count 2, which formats
                    // as "85.00".
                    dblAvg = (dblSum / count).ToString("F2");
                }

                form.Ctx.Put("result", "success");
                form.Ctx.Put("PingjiaData_avg", dblAvg);
                form.Ctx.Put("PingjiaData_x", CutLastChar(strNiandu));
                form.Ctx.Put("PingjiaData_y", CutLastChar(strPingjunfen));
                form.Ctx.Put("danweiName", GetDanweiNameByID(danweiid));
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", "failed");
                // The message comes from the "erro" key of ex.Data; if that key is unset,
                // Convert.ToString gives an empty string.
                form.Ctx.Put("exceptionDesc", Convert.ToString(ex.Data["erro"]));
            }
        }
        /// <summary>
        /// 取排名近五年排名
        /// </summary>
        /// <param name="form"></param>
        /// <param name="danweiid"></param>
        private void GetPaimingChartData(ActionForm form, String danweiid)
        {
            String intUnitCountMax = "0";
            int intUnitCountMax1 = 0;
            String niandu = "";
            try
            {
                String sql = " SELECT TOP 5 Examine_B01.* FROM dbo.Examine_B01 WHERE Examine_B01.B00 = '" + EscapeSqlValue(danweiid) + "' ORDER BY Niandu DESC ";
                DataTable db = DataSource.ExecuteQuery(sql);
                String strNiandu = "", strPaiming = "";
                for (int i = 0; i < db.Rows.Count; i++)
                {
                    // The first row is the latest year, so its unit count and year become the
                    // "current year" values; with no rows they stay "0" and "".
                    if (i == 0)
                    {
                        intUnitCountMax = db.Rows[i]["Danweishu"].ToString();
                        niandu = db.Rows[i]["niandu"].ToString();
                    }
                    // Tracks the largest rank across the rows and skips empty ranks; a rank that
                    // is not numeric throws, and the catch below marks the result as failed.
                    if (db.Rows[i]["paiming"] != null && !String.IsNullOrEmpty(db.Rows[i]["paiming"].ToString())
                        && Convert.ToInt32(db.Rows[i]["paiming"].ToString()) > intUnitCountMax1)
                    {
                        intUnitCountMax1 = Convert.ToInt32(db.Rows[i]["paiming"].ToString());
                    }
                    strNiandu = "'" + db.Rows[i]["niandu"].ToString() + "'," + strNiandu;
                    // A null or empty rank still adds an empty entry, so the rank series stays
                    // aligned with the year labels.
                    strPaiming = db.Rows[i]["paiming"].ToString() + "," + strPaiming;
                }
                // The axis maximum is the larger of the biggest rank and the current year's unit
                // count: ranks 12 and 30 with a count of 25 give 30, and a count of 40 gives 40.
                if (!String.IsNullOrEmpty(intUnitCountMax) && intUnitCountMax1 < Convert.ToInt32(intUnitCountMax))
                {
                    intUnitCountMax1 = Convert.ToInt32(intUnitCountMax);
                }

                form.Ctx.Put("strNiandu", niandu);// 当年年份
                form.Ctx.Put("strDanweiCount", intUnitCountMax);// 当年单位数
                form.Ctx.Put("intUnitCountMax", intUnitCountMax1);// 近五年单位数
                form.Ctx.Put("result", "success");
                form.Ctx.Put("PaimingData_x", CutLastChar(strNiandu));
                form.Ctx.Put("PaimingData_y", CutLastChar(strPaiming));
                form.Ctx.Put("name", GetDanweiNameByID(danweiid));
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", "failed");
                form.Ctx.Put("exceptionDesc", Convert.ToString(ex.Data["erro"]));
            }
        }
        /// <summary>
        /// 取好率近五年获奖率与表彰率
        /// </summary>
        /// <param name="form"></param>
        /// <param name="danweiid"></param>
        private void GetHaolvChartData(ActionForm form, String danweiid)
        {
            try
            {
                String sql = " SELECT TOP 5 Examine_B01.* "
                           + " FROM dbo.Examine_B01 "
                           + " WHERE Examine_B01.B00 = '" + EscapeSqlValue(danweiid) + "' ORDER BY Niandu DESC ";
                DataTable db = DataSource.ExecuteQuery(sql);
                String strNiandu = "", strHaolv = "", strJiaohaolv = "";
                for (int i = 0; i < db.Rows.Count; i++)
                {
                    strNiandu = "'" + db.Rows[i]["niandu"].ToString() + "'," + strNiandu;
                    if (!Convert.IsDBNull(db.Rows[i]["Haolv"]))
                    {
                        // The stored rate is scaled to a percentage with two decimals, so 0.856
                        // becomes "85.60".
                        strHaolv = (Convert.ToDouble(db.Rows[i]["Haolv"].ToString()) * 100).ToString("F2") + "," + strHaolv;
                    }
                    else
                    {
                        // A null rate adds a blank entry instead of 0, which keeps the positions
                        // aligned with the years.
                        strHaolv = " ," + strHaolv;
                    }
                    if (!Convert.IsDBNull(db.Rows[i]["Jiaohaolv"]))
                    {
                        strJiaohaolv = (Convert.ToDouble(db.Rows[i]["Jiaohaolv"].ToString()) * 100).ToString("F2") + "," + strJiaohaolv;
                    }
                    else
                    {
                        strJiaohaolv = " ," + strJiaohaolv;
                    }
                }
                form.Ctx.Put("result", "success");
                form.Ctx.Put("HaoData_x", CutLastChar(strNiandu));
                form.Ctx.Put("HaoData_y1", CutLastChar(strHaolv));
                form.Ctx.Put("HaoData_y2", CutLastChar(strJiaohaolv));
                form.Ctx.Put("name", GetDanweiNameByID(danweiid));
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", "failed");
                form.Ctx.Put("exceptionDesc", Convert.ToString(ex.Data["erro"]));
            }

        }
        /// <summary>
        /// Drops the final character, the trailing comma left by the builders; null or empty input
        /// gives an empty string.
        /// </summary>
        private String CutLastChar(String strSource)
        {
            String strDest = "";
            if (!String.IsNullOrEmpty(strSource) && !(strSource.Length < 1))
            {
                strDest = strSource.Substring(0, strSource.Length - 1);
            }
            return strDest;
        }
        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL literal; null becomes an
        /// empty string.
        /// </summary>
        private String EscapeSqlValue(String value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// 通过单位ID取单位名称
        /// </summary>
        /// <param name="strB00"></param>
        /// <returns></returns>
        private String GetDanweiNameByID(String strB00)
        {
            String strName = "";
            // Takes the first column of the first B01 row for the unit; any query error is
            // swallowed, and the name is then empty.
            String sql = " select B0104 from B01 where B00 = '" + EscapeSqlValue(strB00) + "'";
            try {
                DataTable db = DataSource.ExecuteQuery(sql);
                if (db != null && db.Rows.Count > 0)
                {
                    strName = db.Rows[0][0].ToString();
                }
            } catch(Exception ex) { }

            return strName;
        }
        /// <summary>
        /// 通过单位ID取单位个数
        /// </summary>
        /// <param name="strB00"></param>
        /// <returns></returns>
        private String GetDanweiCountByID(String strB00)
        {
            String strCount = "";
            // With no ORDER BY, the first returned row decides which Danweishu value is used if
            // the unit has several years.
            String sql = " select Danweishu from Examine_B01 where B00 = '" + EscapeSqlValue(strB00) + "'";
            try
            {
                DataTable db = DataSource.ExecuteQuery(sql);
                if (db != null && db.Rows.Count > 0)
                {
                    strCount = db.Rows[0][0].ToString();
                }
            }
            catch (Exception ex) { }

            return strCount;
        }
    }
    
}
