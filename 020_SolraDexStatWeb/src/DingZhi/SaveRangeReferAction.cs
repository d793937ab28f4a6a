/*
 * Saves a range-level formula after checking that every range it refers to has the same size. The
 * target range's RowNum and ColNum are read from Stat_RptAreaDfn. Each "$$"-separated entry of
 * Info is then split on commas, and when the entry names a range, that range's size is compared to
 * the target's. A mismatch writes an error message and ends the response; otherwise the old
 * range-level row is replaced and a success message is written before the response ends.
 */
using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;


using System.Web;
using System.Data;
using SolraDex.ezWeb;
using System.Text.RegularExpressions;
using NVelocity.Context;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 区域指标
    /// </summary>
	class SaveRangeReferAction:Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cid = request["cid"];
            string gid = request["gid"];
            string tid = request["tid"];
            string rid = request["rid"];
            string info = request["Info"];
            string eqstr = request["content"];
            
            string uid = Guid.NewGuid().ToString();

            string sql1 = "select RowNum,ColNum from Stat_RptAreaDfn where Tid='" + EscapeSql(tid) + "' and RelRid = " + long.Parse(rid);
            DataTable dt=DataSource.ExecuteQuery(sql1);
            // Reads the first returned row only; if no range exists for tid and rid, Rows[0]
            // throws.
            string rows = dt.Rows[0][0].ToString();
            string cols = dt.Rows[0][1].ToString();
            string errInfo = "";
            string[] e0 = new string[] { "$$" };
            // For example, Info "a,b,T1,5$$a,b,T2," yields two entries. The second has an empty
            // fourth field, so it is not size-checked. An entry with fewer than four fields makes
            // sArray1[3] throw.
            string[] sArray = info.Split(e0, StringSplitOptions.RemoveEmptyEntries);
            
            for (int i = 0; i < sArray.Length; i++)
            {
                string[] sArray1 = System.Text.RegularExpressions.Regex.Split(sArray[i], ",", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Field 2 supplies the referenced template id and field 3 its range id, and both
                // are used to look up that range's size.
                if (sArray1[3] != null && sArray1[3] != "")
                {
                    string sql2 = "select RowNum,ColNum from Stat_RptAreaDfn where Tid='" + EscapeSql(sArray1[2]) + "' and RelRid = " + long.Parse(sArray1[3]);
                    DataTable dt1 = DataSource.ExecuteQuery(sql2);
                    string rows1 = dt1.Rows[0][0].ToString();
                    string cols1 = dt1.Rows[0][1].ToString();
                    // Sizes are compared as the strings produced by ToString. A 3-by-4 range
                    // against 3 by 4 passes, while 3 by 5 records the error and stops the loop at
                    // this first mismatch.
                    if (rows1 != rows || cols1 != cols)
                    {
                        errInfo = "区域 " + sArray[i] + "的大小与原来区域大小不符！";
                        break;
                    }
                }
            }
            if (errInfo != "")
            {
                // response.End stops the request here, so no row is deleted or inserted after a
                // size mismatch.
                response.Write(errInfo);
                response.End();
            }
            
           // Range-level rows are those with this RelRid and with ColId and RowId null, which
           // keeps them separate from the cell rows written by SaveCellReferAction.
           string sql = "delete from Stat_RptDataDfn where Cid='" + EscapeSql(cid) + "' and Gid='" + EscapeSql(gid) + "' and Tid='" + EscapeSql(tid) + "' and RelRid=" + long.Parse(rid) + " and  ColId is null  and RowId is null ";
            DataSource.ExecuteNonQuery(sql);

            sql1 = "insert into Stat_RptDataDfn(Id,Cid,Gid,Tid,RelRid,comptEqual,comptEqualDesc,comptEqualInfo) values('" + uid + "','" + EscapeSql(cid) + "','" + EscapeSql(gid) + "','" + EscapeSql(tid) + "'," + long.Parse(rid) + ",'" + EscapeSql(eqstr) + "','','" + EscapeSql(info) + "' )";
            DataSource.ExecuteNonQuery(sql1);

            // The plain-text reply is followed by response.End, so the success forward below is
            // not reached.
            response.Write("保存成功");
            response.End();
            return mapping.FindForward("success");

        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
	}
}
