/*
 * Builds a per-unit list of personnel changes recorded for meetings, limited to people returned by
 * the user's rights subquery, and hands it to the view as a DataTable. Execute builds filter
 * fragments from the request and runs one SQL query that joins the batch, meeting and duty-flow
 * tables. It then folds the rows into Dwbiandong objects. Rows for the same person at the same
 * meeting are deduplicated, with a removal row taking precedence over a current-post row. Rows for
 * the same unit and meeting are merged into one text block. GetTZRYstr, GetNRstr and GetNMstr
 * format each person's appointment and removal text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data;


namespace SolraDex.GBXXGL.Web.Controller
{
    class DWbiandongAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The returned string is placed inside INNER JOIN ( ... ) ur and joined on ur.a00, so
            // it must be a SELECT yielding an a00 column; only people it returns can appear.
            string user = Web.UserRight.GetPersonRight();
            string meetID = request["meetname"];
            string endTime = request["endtime"];
            string beginTime = request["begintime"];
            string meetWhere = "";//会议条件
            string meetWhere2 = "";
            // An empty meetname or 0 means no meeting filter. Two fragments are needed because the
            // outer query names the meeting table BJQEMeet and the inner subquery names it m.
            // Single quotes are doubled before embedding, and missing dates become empty strings
            // in the time range.
            if (!string.IsNullOrEmpty(meetID) && meetID != "0")
            {
                meetWhere = string.Format(" AND BJQEMeet.meetid = '{0}'", meetID.Replace("'", "''"));
                meetWhere2 = string.Format(" AND m.MeetID= '{0}'", meetID.Replace("'", "''"));
            }
            //时间范围
            string timeWhere = string.Format(" AND MBeginTime BETWEEN '{0}' AND '{1}'", (beginTime ?? "").Replace("'", "''"), (endTime ?? "").Replace("'", "''"));


            //查找本单位能看到的批次为同意的会议
            string sql = "" +
 "SELECT  DISTINCT A01.A0101 AS PersonName ,"+
 "ISNULL(BJQE06.BJQE0603, '') AS NiRenZW ,"+
 "ISNULL(BJQE06.BJQE0604, '') AS NiMianZW ,"+
 "ISNULL(BJQE06.BJQE0602, '') AS XianRenZW ,"+
 "dbo.BJQEMeet.MeetName ,"+
 "CONVERT(VARCHAR(20), dbo.BJQEMeet.MeetTime, 23) AS MeetTime ,"+
 "dbo.BJQE05.B00 ,"+
 "dbo.B01.B0101 ,"+
 "dbo.bjqe05.BJQE0547 ,"+
 "dbo.bjqe06.BatchID "+
"FROM    dbo.BJQE06 "+
        "INNER JOIN ({1}) ur ON ur.a00 = bjqe06.a00 "+
        "INNER JOIN dbo.BJQEBatch ON dbo.BJQE06.BatchId = dbo.BJQEBatch.BatchID "+
        "INNER JOIN dbo.BJQEMeet ON dbo.BJQEMeet.MeetID = dbo.BJQEBatch.MeetID "+
        "LEFT JOIN A01 ON A01.A00 = BJQE06.A00 "+
        "LEFT JOIN dbo.BJQE05 ON dbo.BJQE06.A00 = dbo.BJQE05.A00 "+
        "LEFT JOIN dbo.B01 ON dbo.BJQE05.B00 = dbo.B01.B00 "+
        "LEFT JOIN dbo.BJZB12 ON dbo.BJQE06.bJQE0603A = dbo.BJZB12.dmcod "+
        "INNER JOIN ( SELECT DISTINCT "+
        "a.a00 ,"+
        "d.batchid "+
    "FROM   dbo.BJQEDutyFlow d "+
            "INNER JOIN bjqe05 a ON a.RecordID = d.RecordID "+
            "INNER JOIN dbo.BJQEBatch b ON b.BatchID = d.BatchID "+
            "INNER JOIN dbo.BJQEMeet m ON m.MeetID = b.MeetID "+
    "WHERE  d.mtype IN ( '01', '04' ) "+
            "AND d.FlID = '03' "+
            "AND d.IsEnd = 1 "+
            "AND d.Idea = '4' " +
            "{3} " +
            "{0} "+
            ") t ON t.a00 = bjqe06.a00 AND t.batchid = bjqe06.BatchID "+
"WHERE   BJQEMeet.MeetType IN ( '01', '04' ) " +
"{2} " +
"{0} " +
            "ORDER BY MeetTime DESC";


            // Placeholders are {0} the time range (used in both the inner duty-flow subquery and
            // the outer WHERE), {1} the rights subquery, {2} the outer meeting filter and {3} the
            // inner one. The column indexes read below follow the SELECT list order, so reordering
            // that list changes the mapping.
            DataTable newDataTable = DataSource.ExecuteQuery(string.Format(sql, timeWhere, user, meetWhere,meetWhere2));


            List<Dwbiandong> personArr = new List<Dwbiandong>();

            // Rows arrive ordered by MeetTime descending; each becomes one Dwbiandong, which is
            // then added, merged into an existing entry, dropped, or swapped for an existing
            // entry.
            foreach (DataRow row in newDataTable.Rows)
            {
                Dwbiandong dwbiandong = new Dwbiandong();
                dwbiandong.PeopleName = row[0].ToString(); //人名 
                // The text starts with the person's name and an HTML break, followed by the
                // appointment text from column 1 and the removal text from column 2.
                dwbiandong.RenYuanTiaoZheng = row[0].ToString() + ":</br>" + GetTZRYstr(row[1].ToString(), row[2].ToString());//人员调整
                dwbiandong.MeetName = row[4].ToString();//会议名称
                dwbiandong.MeetTime = row[5].ToString();//会议时间
                dwbiandong.B00 = row[6].ToString();//单位主键
                //单位经过处理，当在人员内存在人名相同，同一次会议部分单位调整为现任，切记部分单位同意调整为拟免
                //func(记录中没有人名相同时，纳入该人员的调整人员，当有人名相同时，判断替换现任还拟免)
                dwbiandong.DanWeiName = row[7].ToString();//单位名称
                // DBNull.ToString() yields an empty string, so a null BJQE0547 makes
                // Convert.ToInt32 throw a FormatException.
                dwbiandong.RenMianType = Convert.ToInt32(row[8].ToString());//人免类型 0 现任，1 拟免
                dwbiandong.BatchID = row[9].ToString();//单位的批次 
                if (personArr.Count == 0)
                    personArr.Add(dwbiandong);
                else
                {
                    // isCz set means the current row was merged or rejected and must not be added;
                    // removeB00 and batchID identify an existing entry that the current row
                    // replaces.
                    bool isCz = false;
                    string removeB00 = "";
                    string batchID = "";
                    foreach (Dwbiandong pd in personArr)
                    {
                        // Only the first entry in list order is examined because of the break.
                        // Since the unit check in the else branch runs in the same pass, a unit
                        // match earlier in the list wins over a same-person match later in it.
                        if (pd.PeopleName == dwbiandong.PeopleName && pd.MeetName == dwbiandong.MeetName && pd.MeetTime == dwbiandong.MeetTime)
                        {

                            // For example, a person listed as type 0 under unit U1 and then as
                            // type 1 under U2 at the same meeting: the U1 entry is removed and the
                            // U2 entry added. Every other same-person combination drops the new
                            // row.
                            if (dwbiandong.RenMianType == 1 && pd.RenMianType == 0)//拟免覆盖现任
                            {
                                removeB00 = pd.B00;
                                batchID = pd.BatchID;
                            }
                            else
                            {
                                isCz = true;
                            }
                            break;
                        }
                        else//没有人名相同时，将当前同一单位调整人员纳入新单位人员统计中
                        {
                            // A different person at the same unit and meeting has their text
                            // appended, after a break, to the first matching entry, so one entry
                            // can hold several people.
                            if (pd.DanWeiName == dwbiandong.DanWeiName && pd.MeetName == dwbiandong.MeetName && pd.MeetTime == dwbiandong.MeetTime)
                            {
                                pd.RenYuanTiaoZheng = pd.RenYuanTiaoZheng + "</br>" + dwbiandong.RenYuanTiaoZheng;
                                isCz = true;
                                break;
                            }
                        }
                    }
                    if (!isCz)
                    {
                        if (!string.IsNullOrEmpty(removeB00))
                        {
                            // The entry to remove is located by unit key and batch, not by person,
                            // so it is the first entry with that B00 and BatchID. If none matches,
                            // FirstOrDefault returns null and Remove changes nothing.
                            Dwbiandong rD = personArr.FirstOrDefault(c => c.B00.Equals(removeB00) && c.BatchID.Equals(batchID));
                            personArr.Remove(rD);
                            removeB00 = "";
                            batchID = "";
                        }
                        personArr.Add(dwbiandong);
                    }
                }
            }

            // Only unit, combined text, meeting and unit key reach the view; person name, type and
            // batch are used only during folding.
            DataTable unitDataTable = new DataTable();

            unitDataTable.Columns.Add("DanWeiName");
            unitDataTable.Columns.Add("RenYuanTiaoZheng");
            unitDataTable.Columns.Add("MeetName");
            unitDataTable.Columns.Add("MeetTime");
            unitDataTable.Columns.Add("B00");
            foreach (Dwbiandong p in personArr)
            {
                DataRow dr = unitDataTable.NewRow();
                dr["DanWeiName"] = p.DanWeiName;
                dr["RenYuanTiaoZheng"] = p.RenYuanTiaoZheng;
                dr["MeetName"] = p.MeetName;
                dr["MeetTime"] = p.MeetTime;
                dr["B00"] = p.B00;
                unitDataTable.Rows.Add(dr);
            }
            


            // The view reads the table under "resultDataTable".
            form.Ctx.Put("resultDataTable", unitDataTable);
            ActionForward success = mapping.FindForward("success");
            return success;
        }
        /// <summary>
        /// 传入拟任拟免
        /// </summary>
        private string GetTZRYstr(string nrstr,string nmstr)
        {
            // With no removal text, every semicolon in the appointment text becomes a full stop,
            // e.g. '处长' gives '拟任处长。'. With both texts the result is, e.g., '拟任处长;拟免科长。'.
            if (string.IsNullOrEmpty(nmstr))
            {
                string nr = GetNRstr(nrstr);
                return nr.Replace(';','。');
            }
            else
            {
                string nr = GetNRstr(nrstr);
                string nm = GetNMstr(nmstr);
                return nr + nm;
            }
        }
        private string GetNRstr(string str)
        {
            if(string.IsNullOrEmpty(str))
            return  string.Empty;
            else 
            {
                // Empty input returns an empty string, so GetTZRYstr can concatenate the result
                // without checks.
                return "拟任" + str + ";";
            }
        }
        private string GetNMstr(string str)
        {
            if(string.IsNullOrEmpty(str))
            return  string.Empty;
            else 
            {
                // Removal text that mentions 退休 is kept as it is, without the 拟免 prefix, and only
                // gets a full stop.
                if (str.Contains("退休"))
                {
                    return str + "。";
                }
                else
                {
                    return "拟免" + str + "。";
                }
            }
        }
    }
    /// <summary>
    /// One entry per kept row; its properties are mutable because RenYuanTiaoZheng is extended and
    /// entries are replaced while rows are folded.
    /// </summary>
    public class Dwbiandong
    {
        /// <summary>
        /// 人名
        /// </summary>
        public string PeopleName { get; set; }
        /// <summary>
        /// 人员调整
        /// </summary>
        public string RenYuanTiaoZheng { get; set; }
        public string MeetName { get; set; }
        public string MeetTime { get; set; }
        public string B00 { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string DanWeiName { get; set; }
        /// <summary>
        /// 人免类型 0 ： 现任 ，1 ： 拟免
        /// </summary>
        public int RenMianType { get; set; }

        /// <summary>
        /// Together with B00, identifies the entry to remove when a removal row replaces a
        /// current-post row.
        /// </summary>
        public string BatchID { get; set; }
    }
}
