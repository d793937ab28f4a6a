/*
 * Records a review decision for a batch of submitted feedback items and rebuilds each affected
 * unit's error description. Each item sets valCmd on its matching row in the stat_rptfeedbackinfo
 * table suffixed by CID. The unit's matching rows are then read back and joined to their command
 * captions. Those rows are formatted as HTML paragraphs and written to stat_rptunits.ErrDsc.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// 确认反馈任务
    /// </summary>
    class FeedBackConfirm : Action
    {
        string Tid = "";
        string Col = "";
        string Row = "";
        string RelRid = "";
        string Uid = "";
        string content = "";
        string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
        string nodename = "";
        string time = "";
        string Cid = "";
        string result = "success";
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string ids = request["feedbackarr"] == null ? "" : request["feedbackarr"];
            // Drops the last '§' and everything after it, so "a§b§" becomes "a§b"; the input must
            // contain at least one '§', because Remove(-1) throws.
            int index = ids.LastIndexOf('§');
            ids = ids.Remove(index);
            string num = request["count"] == null ? "" : request["count"];
            string CID = request["CID"] == null ? "" : request["CID"];
            int count = int.Parse(num);
            string descr = request["shenhe"] == null ? "" : request["shenhe"];

            string[] unitids = ids.Split('§');
            for (int j = unitids.Length, i = 0; i < j; i++)
            {
                // A leading comma is stripped so that ss[0] is the uid and not an empty string.
                int index1 = unitids[i].IndexOf(',');
                if (index1 == 0)
                {
                    unitids[i] = unitids[i].Remove(0, 1);
                }
                // Each item must have at least five comma-separated parts in the order uid, tid,
                // RelRid, RowId, ColId, or the indexing below throws.
                string[] ss = unitids[i].Split(',');
                string SQL_Update_Val = "update  [stat_rptfeedbackinfo" + CID.Replace("]", "]]") + "]  set valCmd='" + descr.Replace("'", "''") + "'  where uid='" + ss[0].ToString().Replace("'", "''") + "'  and tid='" + ss[1].ToString().Replace("'", "''") + "'  and RelRid='" + ss[2].Replace("'", "''") + "' and RowId='" + ss[3].Replace("'", "''") + "'  and ColId='" + ss[4].Replace("'", "''") + "'";
                DataSource.ExecuteNonQuery(SQL_Update_Val);

                string val = "";
                // Reads all of this unit's rows whose valCmd matches a DmType 1 command, not just
                // the row updated above.
                string SQL_FeedBackDsc = "select * from [stat_rptfeedbackinfo" + CID.Replace("]", "]]") + "] a inner join Stat_RptFeedbackCmdInfo b  on a.valCmd=b.dmcod where uid='" + ss[0].ToString().Replace("'", "''") + "' and b.DmType=1";
                DataTable dtFeedBackDsc = DataSource.ExecuteQuery(SQL_FeedBackDsc);
                if (dtFeedBackDsc.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtFeedBackDsc.Rows)
                    {
                        string tid = dr["tid"] + "";
                        string getName = " select Name from stat_rpttemplates where tid='" + tid.Replace("'", "''") + "' ";
                        string name = DataSource.ExecuteScalar(getName) + "";
                        string Dsc = dr["ShenHeDesc"] + "";
                        // ShenHeDesc holds entries separated by '￡', each split by '§' into at
                        // least four parts.
                        string[] strDsc = Dsc.Split('￡');
                        string strrow = "";
                        string strcol = "";
                        Dsc = "";
                        for (int m = 0; m < strDsc.Length; m++)
                        {
                            string[] strss = strDsc[m].Split('§');
                            Dsc += strss[1];
                            Dsc += strss[2] + ":<br/>";
                            Dsc += strss[3] + "<br/>";
                            // Takes the text between 行 and 列 as the row and between 列 and 的 as the
                            // column, so "x行3列5的" gives row "3" and column "5". Only the last
                            // entry's values are kept.
                            strrow = strss[2].Substring(strss[2].IndexOf("行") + 1, strss[2].IndexOf("列") - strss[2].IndexOf("行") - 1);
                            strcol = strss[2].Substring(strss[2].IndexOf("列") + 1, strss[2].IndexOf("的") - strss[2].IndexOf("列") - 1);
                        }
                        string value = name + "第" + strrow + "行第" + strcol + "列有以下审核信息:<br/>" + Dsc + "确认信息为:" + dr["Dmcpt"] + "<br/><br/>";
                        val += value;
                    }
                    // Overwrites ErrDsc with all paragraphs built for this unit; it is left
                    // unchanged when the query returns no rows.
                    string SQL_Update_Dsc = "update stat_rptunits set ErrDsc='" + val.Replace("'", "''") + "' where uid='" + ss[0].ToString().Replace("'", "''") + "' ";
                    DataSource.ExecuteNonQuery(SQL_Update_Dsc);
                }
            }
            // result is never reassigned, so the "success" forward is returned.
            return mapping.FindForward(result);
        }


    }
}
