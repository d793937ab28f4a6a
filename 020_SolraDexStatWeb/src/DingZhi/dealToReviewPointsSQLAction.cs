/*
 * Builds, without running it, a SQL select that compares one report cell's value with cells from
 * other catalogs or templates for a key review point. The request sends parallel comma-separated
 * lists: Ccid, Ctid, hidevalue entries written as relrid:rowid:colid, opra operators, and zuhe
 * text placed around each value. Entry 0 becomes the base cell d, and each later entry a joined
 * cell d1, d2 and so on. The text, with @UID left as a parameter, is returned in "result", or an
 * empty string when any catalog id is empty.
 */
using System;
using System.IO.Compression;
using System.Web;
using System.Net.Mail;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using log4net;
using log4net.Core;
using NVelocity.App;
using NVelocity.Context;

using System.Data.SqlClient;
using System.Web.SessionState;
using Aspose.Cells;

namespace SolraDex.Stat.Web.DingZhi
{
    class dealToReviewPointsSQLAction : SolraDex.ezWeb.Controller.Action
    {
        #region IExcuteAction 成员
        public dealToReviewPointsSQLAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string cidString = request["Ccid"] == null ? "" : request["Ccid"].ToString();
            string gidString = request["Cgid"] == null ? "" : request["Cgid"].ToString();
            string tidString = request["Ctid"] == null ? "" : request["Ctid"].ToString();

            string hidevalue = request["hidevalue"] == null ? "" : request["hidevalue"].ToString();
            string opratorString = request["opra"] == null ? "" : request["opra"].ToString();
            string zuheString = request["zuhe"] == null ? "" : request["zuhe"].ToString();
            string recordid = request["RecordID"] == null ? "" : request["RecordID"].ToString();
            string[] hideArr = hidevalue.Split(',');
            string[] CidArr = cidString.Split(',');
            string[] GidArr = gidString.Split(',');
            // Entries are matched by position, so hidevalue, Ctid, opra and zuhe need at least as
            // many entries as Ccid, or indexing throws.
            string[] TidArr = tidString.Split(',');


          
            string[] opratoeArr = opratorString.Split(',');
            string[] zuheArr = zuheString.Split(',');

            int CidNum = CidArr.Length;
            string zhuheStr = "";
            string comprsql = "";
            string wheresql = "";
            string uniqueSql = "";
            

            string Cid = CidArr[0] ?? "";//第1个cid
            string postilStr = "";//解析后字符串
            string[] postilArr;//解析后字符串数组
            string i_RelRid = "";
            string i_RowId = "";
            string i_ColId = "";
            string beforeStr = "";
            string afterStr = "";

            string selectRecordId = "select cid from Stat_RptKeyReviewPoints where recordid='{0}'";

            selectRecordId = string.Format(selectRecordId, recordid.Replace("'", "''"));
            // resRecordId is the catalog id of the review point record. Cells in that catalog join
            // directly on the unit; cells in other catalogs go through stat_rptcompareunit.
            string resRecordId =DataSource.ExecuteScalar(selectRecordId)+"";


            bool isAddToOne = false;

            //比较数据源模板
            if (Cid != "")
            {
                postilStr = hideArr[0];
                postilArr = postilStr.Split(':');
                i_RelRid = postilArr[0];
                i_RowId = postilArr[1];
                i_ColId = postilArr[2];

                beforeStr = zuheArr[0];
                afterStr = "";

                // A zuhe entry that contains ')' is written after the value, and any other entry
                // before it. So "abs(" yields abs( isnull(d.val,0), and ")" yields isnull(d.val,0)
                // ).
                if (zuheArr[0].IndexOf(")") >= 0)
                {
                    //表示是函数
                    afterStr = zuheArr[0];
                    beforeStr = "";
                }

                // "!=" is rewritten as "<>" for SQL.
                zhuheStr = " select " + beforeStr + " isnull(d.val,0) " + afterStr + " " + opratoeArr[0].Replace("!=", "<>") + " ";
                
                comprsql = " from [Stat_RptData{0}] d inner join stat_rptUnits U on U.uid=d.uid ";

                if (Cid != resRecordId)
                {
                    comprsql += " left join stat_rptcompareunit cmpU on cmpU.lastUid=u.uid and cmpU.lastCid='{0}' ";
                    // isAddToOne records that the unnumbered cmpU join is present, so the loop
                    // adds it at most once.
                    isAddToOne = true;
                }
                comprsql = string.Format(comprsql, Cid);
                // {0} is not used in this template; only the tid and the three coordinates are
                // filled in.
                wheresql = " where d.tid='{1}' and d.relrid={2}  and d.rowid={3} and d.colid ={4} and d.uid=@UID ";

                wheresql = string.Format(wheresql, Cid, TidArr[0], i_RelRid, i_RowId, i_ColId);

            }else
            {
                form.Ctx.Put("result", "");
                return mapping.FindForward("success");
            }


            //唯一性比较模板
            for (int i = 1; i < CidNum; i++)
            {
                Cid = CidArr[i] ?? "";
                if (Cid != "")
                {
                    beforeStr = zuheArr[i];
                    afterStr = "";
                    if (zuheArr[i].IndexOf(")") >= 0)
                    {
                        //表示是函数
                        afterStr = zuheArr[i];
                        beforeStr = "";
                    }
                    if (hideArr[i] != "")
                    {
                        postilStr = hideArr[i];
                        postilArr = postilStr.Split(':');
                        i_RelRid = postilArr[0];
                        i_RowId = postilArr[1];
                        i_ColId = postilArr[2];

                        if (Cid == resRecordId)
                        {
                            // Same catalog as the record: d{i} joins directly on the unit.
                            comprsql += " left join [Stat_RptData{0}] d{1} on d{1}.uid=u.uid and d{1}.tid='{2}' and d{1}.relrid={3} and d{1}.rowid={4} and d{1}.colid={5}";
                            comprsql = string.Format(comprsql, Cid, i, TidArr[i], i_RelRid, i_RowId, i_ColId);
                        }
                        else
                        {
                            if (!isAddToOne)
                            {
                                comprsql += " left join stat_rptcompareunit cmpU on cmpU.uid=u.uid and cmpU.lastCid='{0}' ";
                                comprsql =  string.Format(comprsql, Cid);

                                isAddToOne = true;
                            }
                            // Other catalog: the unit's compare row for that catalog leads to the
                            // earlier unit u{i}, and that unit's data row becomes d{i}.
                            comprsql += " left join stat_rptcompareunit cmpU{1} on cmpU{1}.uid=u.uid and cmpU{1}.lastCid='{0}' left join stat_rptUnits u{1} on u{1}.uid=cmpU{1}.lastUid left join [Stat_RptData{0}] d{1} on d{1}.Uid = u{1}.uid and d{1}.tid = '{2}' and d{1}.relrid={3} and  d{1}.rowid={4} and d{1}.colid = {5} and cmpU{1}.uid=@UID  ";
                            comprsql = string.Format(comprsql, Cid, i, TidArr[i], i_RelRid, i_RowId, i_ColId);
                        }

                        zhuheStr += beforeStr + " isnull(d" + i + ".val,0) " + afterStr + "  ";

                    }else
                    {
                        // An empty hidevalue entry adds only its surrounding zuhe text, so an
                        // entry can carry a bracket or function part without a cell.
                        zhuheStr = zhuheStr + beforeStr + " " + afterStr + "  ";
                    }

                    zhuheStr +=  opratoeArr[i].Replace("!=", "<>") + "    ";
                }else
                {
                    form.Ctx.Put("result", "");
                    return mapping.FindForward("success");
                }

            }
         

            if (zhuheStr != "")
            {
                uniqueSql = zhuheStr + comprsql + wheresql;
            }
           
           
            form.Ctx.Put("result", uniqueSql);
            return mapping.FindForward("success");

        }

        #endregion
    }
}
