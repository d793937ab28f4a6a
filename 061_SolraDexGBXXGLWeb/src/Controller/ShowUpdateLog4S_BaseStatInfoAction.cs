/*
 * Shows the change history of S_BaseStatInfo summary records as rows of old and new values for a
 * view, with optype choosing the scope: the whole system, a jb01 group, or one unit. Each branch
 * reads up to 200 of the newest "update" and "add" entries from BAP_OP_LOG together with the
 * acting user's name. It then fills a Hashtable of field captions and hands both to one of two
 * builders, which fold consecutive log entries into one output row per change group.
 * getOutPutTable groups by the whole OP_DIFF and finds captions by the record key. getUpdateLog
 * splits OP_DIFF at '_' into a caption index and a group key. Query and lookup failures are
 * swallowed, so the view receives an empty or partial table instead of an error.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using Aspose.Cells;
using System.Collections;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class ShowUpdateLog4S_BaseStatInfoAction : SolraDex.ezWeb.Controller.Action
    {
         /// <summary>
         /// 整体 根据tblCod获取
         /// </summary>
         /// <param name="request"></param>
         /// <param name="response"></param>
         /// <param name="form"></param>
         /// <param name="mapping"></param>
         /// <returns></returns>
         public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
         {
             // Each parameter defaults to an empty string when absent, and the branch methods then
             // filter on that empty value.
             string tblCod = "";
             if (request["tblCod"] != null)
             {
                 tblCod = request["TblCod"];
             }
             string dwid = "";
             if (request["dwid"] != null)
             {
                 dwid = request["dwid"];
             }

             string optype = "";
             if (request["optype"] != null)
             {
                 optype = request["optype"];
             }
             string jb01 = "";
             if (request["jb01"] != null)
             {
                 jb01 = request["jb01"];
             }

             DataTable dt = null;

             // An optype other than the three listed leaves dt null, and null is what the view
             // receives under "dt".
             switch (optype)
             {
                 case "QuanShi":
                     dt = GetQuanShiLogInfo(tblCod);
                     break;
                 case "ChuShi":
                     dt = GetChuShiLogInfo(tblCod, jb01);
                     break;
                 case "DanWei":
                     dt = GetDanWeiLogInfo(tblCod, dwid);
                     break;

             }

             form.Ctx.Put("dt", dt);

             return mapping.FindForward("success");
         }

        /// <summary>
        /// Whole-system history. The inner query picks this node's QS_BaseInfo records with an
        /// empty jb01. The log query keeps only entries whose OP_PK_VALUE is one of those RecordIDs
        /// and whose OP_TABLE equals tblCod.
        /// </summary>
        public DataTable GetQuanShiLogInfo(string tblCod)
        {
            string nodeid = UserRight.GetNodeId();
            string selectsql = @"select a.RecordID,a.sType,cvalue,updatetime from S_BaseStatInfo  a 
                            WHERE  a.jb01='' and a.nodeid='" + nodeid + "' and a.stype='QS_BaseInfo'";


            // TOP 200 combined with ORDER BY LOG_DATE DESC keeps the 200 newest entries, so the
            // builders see them newest first. The leading line breaks and spaces only shape the
            // SQL text.
            string strLogSql = "\r\n                                                    SELECT TOP 200 OP_PK_VALUE,CONVERT(VARCHAR(100),LOG_DATE,20) AS LOG_DATE,OP_NAME,OP_OLD,OP_NEW,USERIP,BAP_USER.NAME,OP_DIFF " + 
                                "\r\n                                                    FROM BAP_OP_LOG " +
                                "\r\n                                                    INNER JOIN BAP_USER ON BAP_OP_LOG.OP_USER_ID=BAP_USER.[User_ID]" +
                                "\r\n                                                    INNER JOIN (" + selectsql + ") t on t.RecordID= BAP_OP_LOG.OP_PK_VALUE" +
                                "\r\n                                                    WHERE OP_TABLE='" + tblCod.Replace("'", "''") + "' " +
                                "\r\n                                                    AND (OP_NAME = 'update' or OP_NAME = 'add') " +
                                "\r\n                                                    ORDER BY LOG_DATE DESC " +
                            "\r\n                                                ";


            DataTable dt_getUpdateLog = null;
            // If the query fails, dt_getUpdateLog stays null and getOutPutTable returns just the
            // empty column layout.
            try
            {
                dt_getUpdateLog = DataSource.ExecuteQuery(strLogSql);
            }
            catch (Exception)
            {
            }

            #region 添加关系


            // Keys are the RecordIDs from the inner query, which are also the join keys of the log
            // query, so each log row has an entry to look up. Hashtable.Add throws on a repeated
            // RecordID; the catch absorbs that and keeps the keys added so far.
            Hashtable ht_fldCpts = new Hashtable();
            try
            {
                DataTable dt_fieldCode = DataSource.ExecuteQuery(selectsql);

                if (dt_fieldCode != null && dt_fieldCode.Rows.Count > 0)
                {
                    int counts = dt_fieldCode.Rows.Count;
                    string str_fldcpt = "";
                    string[] fldcptArr = str_fldcpt.Split('|');
                    for (int i = 0; i < counts; i++)
                    {
                        string strRecordID = dt_fieldCode.Rows[i]["RecordID"].ToString();
                        string fldcpt = i < fldcptArr.Length ? fldcptArr[i] : "";
                        //添加键值对
                        ht_fldCpts.Add(strRecordID, fldcpt);
                    }
                }
            }
            catch (Exception)
            {
            }
            #endregion

            DataTable dt_outData = getOutPutTable(dt_getUpdateLog, ht_fldCpts);

            
            return dt_outData;
        }


        /// <summary>
        /// 根据tblCod获取 初始化的相关信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetChuShiLogInfo(string tblCod,string jb01)
        {
            string nodeid = UserRight.GetNodeId();
            string userid = UserRight.GetUserId();
            string selectsql = "";

            // With no jb01, the records are those whose jb01 matches the code of the current
            // user's group, found through bap_groups and bap_user. Otherwise the given jb01 is
            // used directly. Either way the same log query and caption table as the whole-system
            // case follow.
            if (jb01 == "")
            {
                selectsql = @"select a.RecordID,a.stype,cvalue,updatetime from S_BaseStatInfo  a 
                                inner join bap_groups b on a.jb01=b.Jb01_dmcod
                                INNER JOIN bap_user c ON c.GroupID=b.GroupID
                                WHERE  c.user_id='" + userid + "' and a.nodeid='" + nodeid + "' and a.stype='CS_BaseInfo'";
            }
            else
            {
                selectsql = @"select a.RecordID,a.stype,cvalue,dbo.DateFmt2(updatetime) as updatetime from S_BaseStatInfo  a
                            WHERE  a.jb01='" + jb01.Replace("'", "''") + "' and a.nodeid='" + nodeid + "' and a.stype='CS_BaseInfo'";
            }

            string strLogSql = "\r\n                                                    SELECT TOP 200 OP_PK_VALUE,CONVERT(VARCHAR(100),LOG_DATE,20) AS LOG_DATE,OP_NAME,OP_OLD,OP_NEW,USERIP,BAP_USER.NAME,OP_DIFF " +
                                "\r\n                                                    FROM BAP_OP_LOG " +
                                "\r\n                                                    INNER JOIN BAP_USER ON BAP_OP_LOG.OP_USER_ID=BAP_USER.[User_ID]" +
                                "\r\n                                                    INNER JOIN (" + selectsql + ") t on t.RecordID= BAP_OP_LOG.OP_PK_VALUE" +
                                "\r\n                                                    WHERE OP_TABLE='" + tblCod.Replace("'", "''") + "' " +
                                "\r\n                                                    AND (OP_NAME = 'update' or OP_NAME = 'add') " +
                                "\r\n                                                    ORDER BY LOG_DATE DESC " +
                            "\r\n                                                ";


            DataTable dt_getUpdateLog = null;
            try
            {
                dt_getUpdateLog = DataSource.ExecuteQuery(strLogSql);
            }
            catch (Exception)
            {
            }

            #region 添加关系


            // Built the same way as in GetQuanShiLogInfo: one key per RecordID of the inner query,
            // with duplicates ending the loop through the catch.
            Hashtable ht_fldCpts = new Hashtable();
            try
            {
                DataTable dt_fieldCode = DataSource.ExecuteQuery(selectsql);

                if (dt_fieldCode != null && dt_fieldCode.Rows.Count > 0)
                {
                    int counts = dt_fieldCode.Rows.Count;
                    string str_fldcpt = "";
                    string[] fldcptArr = str_fldcpt.Split('|');
                    for (int i = 0; i < counts; i++)
                    {
                        string strRecordID = dt_fieldCode.Rows[i]["RecordID"].ToString();
                        string fldcpt = i < fldcptArr.Length ? fldcptArr[i] : "";
                        //添加键值对
                        ht_fldCpts.Add(strRecordID, fldcpt);
                    }
                }
            }
            catch (Exception)
            {
            }
            #endregion

            DataTable dt_outData = getOutPutTable(dt_getUpdateLog, ht_fldCpts);


            return dt_outData;
        }


        /// <summary>
        /// 根据具体的单位
        /// </summary>
        /// <returns></returns>
        public DataTable GetDanWeiLogInfo(string tblCod,string dwid)
        {
            string nodeid = UserRight.GetNodeId();
            string userid = UserRight.GetUserId();

            // leaderType becomes "1" when the unit's b01 row has a b0131 starting with "5". It
            // only decides which caption list is used below.
            string leaderType = "0";

            string unitSql = "select * from b01 where b00='{0}' and b0131 like '5%'";
            unitSql = string.Format(unitSql, dwid.Replace("'", "''"));
            DataTable dt_unit = DataSource.ExecuteQuery(unitSql);
            if (dt_unit.Rows.Count > 0)
            {
                leaderType = "1";
            }

            // Entries here match the unit directly through OP_PK_VALUE = dwid. The secondary sort
            // on OP_DIFF orders entries of the same date by OP_DIFF, which matters because
            // getUpdateLog only merges adjacent rows.
            string strLogSql = "\r\n                                                    SELECT TOP 200 OP_PK_VALUE,CONVERT(VARCHAR(100),LOG_DATE,20) AS LOG_DATE,OP_NAME,OP_OLD,OP_NEW,USERIP,BAP_USER.NAME,OP_DIFF " +
                                 "\r\n                                                    FROM BAP_OP_LOG " +
                                 "\r\n                                                    INNER JOIN BAP_USER ON BAP_OP_LOG.OP_USER_ID=BAP_USER.[User_ID]" +
                                "\r\n                                                    WHERE OP_TABLE='" + tblCod.Replace("'", "''") + "' and OP_PK_VALUE='" + dwid.Replace("'", "''") + "'" +
                                "\r\n                                                    AND (OP_NAME = 'update' or OP_NAME = 'add') " +
                                "\r\n                                                    ORDER BY LOG_DATE DESC,OP_DIFF " +
                            "\r\n                                                ";


            DataTable dt_getUpdateLog = null;
            try
            {
                dt_getUpdateLog = DataSource.ExecuteQuery(strLogSql);
            }
            catch (Exception)
            {
            }

            #region 添加关系


            Hashtable ht_fldCpts = new Hashtable();

            try
            {
                // Captions are keyed by position plus "_", so "0_" is the first and "3_" the
                // fourth, matching the index prefix of OP_DIFF in getUpdateLog. The two lists both
                // have eleven entries and differ only at positions 3, 4 and 6.
                string str_fldcpt = "整体概述|班子简况|历史沿革|核定职数|现有人员|空缺职数|班子结构|免职未退休|后备干部|年内到龄|优秀年轻干部";
                if (leaderType == "1")
                {
                    str_fldcpt = "整体概述|班子简况|历史沿革|领导班子成员组成|配备情况|空缺职数|年龄结构|免职未退休|后备干部|年内到龄|优秀年轻干部";
                }

                string[] fldcptArr = str_fldcpt.Split('|');
                for (int i = 0; i < fldcptArr.Length; i++)
                {
                    string strRecordID = i + "_";
                    string fldcpt = fldcptArr[i];
                    //添加键值对
                    ht_fldCpts.Add(strRecordID, fldcpt);
                }

            }
            catch (Exception)
            {
            }
            #endregion

            // Uses getUpdateLog rather than getOutPutTable because this caption table is keyed by
            // the index inside OP_DIFF, not by the record key.
            DataTable DT_GeTUpLog = getUpdateLog(dt_getUpdateLog, ht_fldCpts);

            return DT_GeTUpLog;
        }



        /// <summary>
        /// 最后组装datatable
        /// </summary>
        /// <param name="dt_getUpdateLog"></param>
        /// <param name="ht_fldCpts"></param>
        /// <returns></returns>
        public DataTable getOutPutTable(DataTable dt_getUpdateLog, Hashtable ht_fldCpts)
        {
            // Output layout shared with getUpdateLog: PK, LOG_DATE, OP_NAME, USERIP, NAME, OP_OLD
            // and OP_NEW, all string columns because DataColumn defaults to string.
            DataTable outData = new DataTable();
            DataColumn newColumn = new DataColumn("PK");

            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("LOG_DATE");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("OP_NAME");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("USERIP");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("NAME");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("OP_OLD");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("OP_NEW");
            outData.Columns.Add(newColumn);

            try
            {
                if (dt_getUpdateLog != null && dt_getUpdateLog.Rows.Count > 0)
                {
                    int counts = dt_getUpdateLog.Rows.Count;
                    // Starting value for the previous group key. The first changed row opens a new
                    // output row as long as its OP_DIFF differs from this string.
                    string str_tempOP_DIFF = "D38B3E58-AE99-4E39-8088-622539A0E160";

                    string str_OP_OLD = "";
                    string str_OP_NEW = "";
                    // Index of the output row being filled, which stays -1 until the first group
                    // opens.
                    int tempC = -1;
                    for (int i = 0; i <= counts - 1; i++)
                    {
                        string str_OP_DIFF = dt_getUpdateLog.Rows[i]["OP_DIFF"].ToString();

                        string LOG_DATE = dt_getUpdateLog.Rows[i]["LOG_DATE"].ToString();
                        string OP_NAME = dt_getUpdateLog.Rows[i]["OP_NAME"].ToString();
                        string USERIP = dt_getUpdateLog.Rows[i]["USERIP"].ToString();
                        string NAME = dt_getUpdateLog.Rows[i]["NAME"].ToString();
                        string OP_PK_VALUE = dt_getUpdateLog.Rows[i]["OP_PK_VALUE"].ToString();

                        string OP_OLD = dt_getUpdateLog.Rows[i]["OP_OLD"].ToString();
                        string OP_NEW = dt_getUpdateLog.Rows[i]["OP_NEW"].ToString();

                        // For an OP_PK_VALUE with no key, the Hashtable returns null and ToString
                        // throws. The catch below then ends the loop and returns the rows built so
                        // far.
                        string OP_FldName = ht_fldCpts[OP_PK_VALUE].ToString();

                        // Entries whose old and new values match are skipped entirely and leave
                        // the current group unchanged.
                        if (OP_OLD != OP_NEW)
                        {


                            // A new OP_DIFF starts a fresh row that takes its PK, date, operation,
                            // IP and user from this entry, which is the newest of its group. Later
                            // entries with the same OP_DIFF only add lines. Example: changed
                            // entries with OP_DIFF A, A, B give two rows, the first with two
                            // old/new lines and the second with one.
                            if (str_tempOP_DIFF != str_OP_DIFF)
                            {
                                str_OP_OLD = "";
                                str_OP_NEW = "";
                                tempC++;
                                DataRow newRow = outData.NewRow();

                                newRow.ItemArray = new object[] { str_OP_DIFF, LOG_DATE, OP_NAME, USERIP, NAME, str_OP_OLD, str_OP_NEW };

                                outData.Rows.Add(newRow);

                            }
                            if (OP_FldName != "")
                            {
                                OP_FldName += "：";
                            }
                            // Each entry appends "caption：value<BR/>", or just "value<BR/>" when
                            // there is no caption. The whole accumulated text is rewritten into
                            // the current row each time, so the row is complete after the last
                            // entry of its group.
                            str_OP_OLD += OP_FldName + OP_OLD + "<BR/>";
                            str_OP_NEW += OP_FldName + OP_NEW + "<BR/>";

                            outData.Rows[tempC]["OP_OLD"] = str_OP_OLD;
                            outData.Rows[tempC]["OP_NEW"] = str_OP_NEW;

                            str_tempOP_DIFF = str_OP_DIFF;

                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return outData;
        }


        /// <summary>
        /// 最后组装datatable
        /// </summary>
        /// <param name="dt_getUpdateLog"></param>
        /// <param name="ht_fldCpts"></param>
        /// <returns></returns>
        public DataTable getUpdateLog(DataTable dt_getUpdateLog, Hashtable ht_fldCpts)
        {
            // Follows the same folding as getOutPutTable, but here the caption and the group both
            // come from OP_DIFF, and PK holds OP_PK_VALUE.
            DataTable outData = new DataTable();
            DataColumn newColumn = new DataColumn("PK");

            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("LOG_DATE");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("OP_NAME");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("USERIP");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("NAME");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("OP_OLD");
            outData.Columns.Add(newColumn);
            newColumn = new DataColumn("OP_NEW");
            outData.Columns.Add(newColumn);

            try
            {
                if (dt_getUpdateLog != null && dt_getUpdateLog.Rows.Count > 0)
                {
                    int counts = dt_getUpdateLog.Rows.Count;
                    //用于存储DD用于区分
                    string str_DD = "D38B3E58-AE99-4E39-8088-622539A0E160";

                    string str_OP_OLD = "";
                    string str_OP_NEW = "";
                    int tempC = -1;
                    for (int i = 0; i <= counts - 1; i++)
                    {
                        //获取前段显示的字段
                        string str_OP_PK = dt_getUpdateLog.Rows[i]["OP_PK_VALUE"].ToString();
                        string LOG_DATE = dt_getUpdateLog.Rows[i]["LOG_DATE"].ToString();
                        string OP_NAME = dt_getUpdateLog.Rows[i]["OP_NAME"].ToString();
                        string USERIP = dt_getUpdateLog.Rows[i]["USERIP"].ToString();
                        string NAME = dt_getUpdateLog.Rows[i]["NAME"].ToString();

                        string OP_DIFF = dt_getUpdateLog.Rows[i]["OP_DIFF"].ToString();
                        string OP_OLD = dt_getUpdateLog.Rows[i]["OP_OLD"].ToString();
                        string OP_NEW = dt_getUpdateLog.Rows[i]["OP_NEW"].ToString();

                        // Example: OP_DIFF "3_abc" gives group key "abc" and caption key "3_", the
                        // fourth caption in the list. An OP_DIFF without '_', or an index with no
                        // caption, throws here, and the catch returns the rows built so far.
                        string[] str_DiffArr = OP_DIFF.Split('_');

                        string OP_TblCod = str_DiffArr[1];
                        string OP_FldName = ht_fldCpts[str_DiffArr[0] + "_"].ToString();

                        if (OP_OLD != OP_NEW)
                        {


                            // Grouping compares only with the previous changed entry, so two
                            // entries of one group separated by another group's entry end up in
                            // separate rows.
                            if (str_DD != OP_TblCod)
                            {
                                str_OP_OLD = "";
                                str_OP_NEW = "";
                                tempC++;
                                DataRow newRow = outData.NewRow();

                                newRow.ItemArray = new object[] { str_OP_PK, LOG_DATE, OP_NAME, USERIP, NAME, str_OP_OLD, str_OP_NEW };

                                outData.Rows.Add(newRow);

                            }
                            // Unlike getOutPutTable, the "：" separator is always added, because
                            // every caption key here is expected to resolve to a name.
                            str_OP_OLD += OP_FldName + "：" + OP_OLD + "<BR/>";
                            str_OP_NEW += OP_FldName + "：" + OP_NEW + "<BR/>";

                            outData.Rows[tempC]["OP_OLD"] = str_OP_OLD;
                            outData.Rows[tempC]["OP_NEW"] = str_OP_NEW;

                            str_DD = OP_TblCod;

                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return outData;
        }


    }
}
