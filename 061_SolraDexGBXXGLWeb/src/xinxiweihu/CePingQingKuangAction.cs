/*
 * Prepares three chart data sets for one person from the five latest yearly evaluation rows in
 * Examine_A01: average score, ranking, and excellent and competent rates. Each method runs the
 * same newest-first query. It builds comma-separated year labels and values by prepending, so the
 * output runs oldest to newest, then trims the trailing comma with CutLastChar. Each method
 * catches its own errors and writes "result" and "exceptionDesc". Because all three write the same
 * "result" key, the value left in the context comes from whichever method ran last.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Controller;
using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.xinxiweihu
{
    /// <summary>
    /// This action only reads data and writes chart strings into the view context.
    /// </summary>
    public class CePingQingKuangAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personid = WebCommon.GetContextValue(form, request, "personid");

            // The order of these calls matters: the last one decides the final "result" value.
            GetPingjiaChartData(form, personid);
            GetPaimingChartData(form, personid);
            GetYouxiuChartData(form, personid);

            return mapping.FindForward("success");
        }

        /// <summary>
        ///获取测评情况数据
        /// </summary>
        /// <param name="personid"></param>
        private void GetPingjiaChartData(ActionForm form, string personid)
        {
            try
            {
                string sql = " SELECT TOP 5 Examine_A01.* FROM dbo.Examine_A01 WHERE Examine_A01.A00 = '" + EscapeSqlValue(personid) + "' ORDER BY Niandu DESC ";
                DataTable dt = DataSource.ExecuteQuery(sql);

                string strX = "";
                string strY = "";
                double avg = 0.0;
                int count = 0;
                string avgS = "";

                // Rows arrive newest first, and prepending reverses them. Rows A then B give
                // "'B','A',".
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strX = "'" + dt.Rows[i]["niandu"].ToString() + "'," + strX;
                    // A missing score is plotted as 0 but left out of the average. For example,
                    // 80, null and 90 give an average of (80+90)/2 = "85.00".
                    if (dt.Rows[i]["pingjunfen"] != null && dt.Rows[i]["pingjunfen"] != DBNull.Value)
                    {
                        strY = dt.Rows[i]["pingjunfen"].ToString() + "," + strY;

                        avg += Convert.ToDouble(dt.Rows[i]["pingjunfen"].ToString());
                        count++;
                    }
                    else
                    {
                        strY = "0," + strY;
                    }
                }
                // If no row has a score, the average stays an empty string, which avoids dividing
                // by zero.
                if (count != 0)
                {
                    avgS = (avg / count).ToString("F2");
                }

                form.Ctx.Put("result", "success");
                form.Ctx.Put("PingjiaData_avg", avgS);
                form.Ctx.Put("PingjiaData_x", CutLastChar(strX));
                form.Ctx.Put("PingjiaData_y", CutLastChar(strY));
                // The name is stored under "personName" here but under "name" by the other two
                // methods.
                form.Ctx.Put("personName", GetPersonNameByID(personid));
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", "failed");
                form.Ctx.Put("exceptionDesc", (ex.Data["erro"] ?? ex.Message).ToString());
            }
        }

        /// <summary>
        ///获取排名情况数据
        /// </summary>
        /// <param name="personid"></param>
        private void GetPaimingChartData(ActionForm form, string personid)
        {
            // The defaults stand when there are no rows: count "0", axis maximum 0 and an empty
            // year.
            string A00Count = "0";
            int maxCount = 0;
            string niandu = "";

            try
            {
                string sql = " SELECT TOP 5 Examine_A01.* FROM dbo.Examine_A01 WHERE Examine_A01.A00 = '" + EscapeSqlValue(personid) + "' ORDER BY Niandu DESC ";
                DataTable dt = DataSource.ExecuteQuery(sql);

                string strX = "";
                string strY = "";

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Only the first row, the latest year, supplies the head count and the year
                    // shown.
                    if (i == 0)
                    { A00Count = dt.Rows[i]["Renshu"].ToString(); niandu = dt.Rows[i]["niandu"].ToString(); }

                    // The axis maximum becomes the largest rank in the rows and is then raised to
                    // the head count if that is larger. Ranks 3 and 12 with a head count of 10
                    // give 12; ranks 3 and 5 give 10.
                    if (dt.Rows[i]["paiming"] != null && !string.IsNullOrEmpty(dt.Rows[i]["paiming"].ToString()) && Convert.ToInt32(dt.Rows[i]["paiming"].ToString()) > maxCount)
                    {
                        maxCount = Convert.ToInt32(dt.Rows[i]["paiming"].ToString());
                    }
                    strX = "'" + dt.Rows[i]["niandu"].ToString() + "'," + strX;
                    // An empty or null rank produces an empty slot in the value list.
                    strY = dt.Rows[i]["paiming"].ToString() + "," + strY;
                }

                // A null head count converts to "" and is skipped. A non-numeric one throws here
                // and sets "result" to "failed".
                if (!string.IsNullOrEmpty(A00Count) && maxCount < Convert.ToInt32(A00Count))
                {
                    maxCount = Convert.ToInt32(A00Count);
                }

                form.Ctx.Put("strNiandu", niandu);
                form.Ctx.Put("strPersonCount", A00Count);
                form.Ctx.Put("intPersonCountMax", maxCount);
                form.Ctx.Put("result", "success");
                form.Ctx.Put("PaimingData_x", CutLastChar(strX));
                form.Ctx.Put("PaimingData_y", CutLastChar(strY));
                form.Ctx.Put("name", GetPersonNameByID(personid));
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", "failed");
                form.Ctx.Put("exceptionDesc", (ex.Data["erro"] ?? ex.Message).ToString());
            }
        }

        /// <summary>
        ///获取优秀率,称职率数据
        /// </summary>
        /// <param name="personid"></param>
        private void GetYouxiuChartData(ActionForm form, string personid)
        {
            try
            {
                string sql = " SELECT TOP 5 Examine_A01.*  FROM dbo.Examine_A01  WHERE Examine_A01.A00 = '" + EscapeSqlValue(personid) + "' ORDER BY Niandu DESC ";
                DataTable dt = DataSource.ExecuteQuery(sql);

                string strX = "";
                string strY1 = "";
                string strY2 = "";

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strX = "'" + dt.Rows[i]["niandu"].ToString() + "'," + strX;
                    if (dt.Rows[i]["Youxiulv"] != null && dt.Rows[i]["Youxiulv"] != DBNull.Value)
                    {
                        // Rates are stored as fractions and shown as percentages with two
                        // decimals, so 0.256 becomes "25.60". A null rate gives a blank slot.
                        strY1 = (Convert.ToDouble(dt.Rows[i]["Youxiulv"].ToString()) * 100).ToString("F2") + "," + strY1;
                    }
                    else
                    {
                        strY1 = " ," + strY1;
                    }
                    if (dt.Rows[i]["Chenzhilv"] != null && dt.Rows[i]["Chenzhilv"] != DBNull.Value)
                    {
                        strY2 = (Convert.ToDouble(dt.Rows[i]["Chenzhilv"].ToString()) * 100).ToString("F2") + "," + strY2;
                    }
                    else
                    {

                        strY2 = " ," + strY2;
                    }
                }

                form.Ctx.Put("result", "success");
                form.Ctx.Put("YouxiuData_x", CutLastChar(strX));
                form.Ctx.Put("YouxiuData_y1", CutLastChar(strY1));
                form.Ctx.Put("YouxiuData_y2", CutLastChar(strY2));
                form.Ctx.Put("name", GetPersonNameByID(personid));
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", "failed");
                form.Ctx.Put("exceptionDesc", (ex.Data["erro"] ?? ex.Message).ToString());
            }
        }

        /// <summary>
        ///去掉字符串最后一个字符 
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        private string CutLastChar(string strSource)
        {
            string strTarget = "";
            // An empty or null input returns "", so an empty chart series stays empty instead of
            // throwing.
            if (!string.IsNullOrEmpty(strSource) && strSource.Length >= 1)
            {
                // This drops the trailing comma the loops leave behind: "'a','b'," becomes
                // "'a','b'".
                strTarget = strSource.Substring(0, strSource.Length - 1);
            }
            return strTarget;
        }

        /// <summary>
        ///根据干部编号取干部姓名
        /// </summary>
        /// <param name="strA00"></param>
        /// <returns></returns>
        private string GetPersonNameByID(string strA00)
        {
            string strName = "";
            string sql = " select A0101 from a01 where a01.a00 = '" + EscapeSqlValue(strA00) + "'";
            // Any query error is swallowed, and the method then returns "" just as it does when no
            // row matches.
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    strName = dt.Rows[0][0].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return strName;
        }

        /// <summary>
        ///根据干部编号取干部总数
        /// </summary>
        /// <param name="strA00"></param>
        /// <returns></returns>
        private string GetPersonCountByID(string strA00)
        {
            string strCount = "";
            string sql = " select Renshu from Examine_A01 where a01.a00 = '" + EscapeSqlValue(strA00) + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    strCount = dt.Rows[0][0].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return strCount;
        }

        /// <summary>
        ///转义SQL字符串值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Backslashes are doubled first and then single quotes, so O'B\ becomes O''B\\. Null
            // stays null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
