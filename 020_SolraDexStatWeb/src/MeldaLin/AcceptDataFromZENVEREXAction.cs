/*
 * Imports an uploaded zip data package into the statistics report tables of one catalog. Execute
 * checks the upload, looks up the unit uid for the session's period, saves the zip and passes it
 * to ZENVEREXDataToDB, which unpacks it into a time-stamped folder. If the package holds inner
 * zips, that method calls itself for each one, collects their unit uids in the per-thread uidList,
 * and then runs one sync batch over them. Otherwise it checks the catalog and interface version,
 * clears the unit's old rows, and for each file converts the XML tables through
 * LeadOutTemplateInfoAction, bulk copies them and derives postil rows through GetCptPostil.
 * Failures come back as message strings that Execute puts into "emessage", and every path forwards
 * to "success".
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using SolraDex.Stat.Web.DingZhi;
using System.Data;
using System.Collections;
using System.Xml;
using log4net;
using SolraDex.ezWeb;
using System.IO;
using SolraDex.BAP.Util;
namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// Keeps no per-instance state: the only shared state is the static logger and the per-thread
    /// uidList, so all import data is passed through method parameters.
    /// </summary>
    class AcceptDataFromZENVEREXAction : Action
    {
        static ILog log4 = LogManager.GetLogger(typeof(AcceptDataFromZENVEREXAction));

        /// <summary>
        /// Unit uids imported from the inner packages of a nested package. Execute sets it to null
        /// before each import, only the outer call for a zip of zips creates it, and inner calls
        /// add to it only when it is non-null, so a plain package skips collection. ThreadStatic
        /// keeps requests served on different threads from sharing one list.
        /// </summary>
        [ThreadStatic]
        private static List<string> uidList;

        public AcceptDataFromZENVEREXAction()
            : base()
        { }

        /// <summary>
        /// 接收殖统局数据
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">传回浏览器的</param>
        /// <param name="form">参数</param>
        /// <param name="mapping">ActionForward集合</param>
        /// <returns>将要访问的路径，字符形式</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string msg = "";
            string dwuid = request["Uid"] == null ? "" : request["Uid"];
            string cid = request["Cid"] == null ? "" : request["Cid"];
            // Adding "" turns a missing session key into an empty string rather than null.
            string NODE_ID = HttpContext.Current.Session["NODE_ID"] + "";
            string currentPid = HttpContext.Current.Session["CurrentPid"] + "";

            //获取当前单位所在地单位uid
            string strUidSql = @"SELECT * FROM STAT_RPTUNITS A 
                                LEFT JOIN STAT_RPTUNITS_HIBER B ON A.UID=B.DMCOD 
                                WHERE 1=1 AND B.DMPARENTCOD='00000000-0000-0000-0000-000000000000' AND A.UID IN 
                                    (select uid from stat_rptunits_periods_r where pid ='{0}')    order by uorder ";
            // The period id is placed into the query, and the first row by uorder supplies the
            // unit uid that is passed on as curentUid. A period with no linked unit makes Rows[0]
            // throw here, before any upload check and outside the try below.
            strUidSql = string.Format(strUidSql, currentPid);
            string uid = DataSource.ExecuteQuery(strUidSql).Rows[0]["Uid"] + "";


            // With no uploaded file the action stops before anything is saved and shows the prompt
            // message.
            if (request.Files.Count == 0)
            {
                msg = "请选择文件";
                form.Ctx.Put("emessage", msg);
                return mapping.FindForward("success");
            }
            //打印数据包
            HttpPostedFile postFile = request.Files[0];
            // GetFileName drops any client-side directory part, so only the bare name is used for
            // the saved path and the unpack folder.
            string fileName = System.IO.Path.GetFileName(postFile.FileName);
            if (fileName == "")
            {
                msg = "请选择文件";
                form.Ctx.Put("emessage", msg);
                return mapping.FindForward("success");
            }
            // The extension is the text after the last dot. For "pkg.ZIP", i is 3 and s is "ZIP",
            // which passes after ToLower. For a name with no dot, i is -1, s is the whole name,
            // and the check fails.
            int i = fileName.LastIndexOf('.');
            string s = fileName.Substring(i + 1, fileName.Length - 1 - i);
            if (s.ToLower() != "zip")
            {
                msg = "请选择后缀名为zip的文件";
                form.Ctx.Put("emessage",msg);
                return mapping.FindForward("success");
            }
            // Every upload is saved flat under AppPath\modules\stat\doc\AcceptData, and that
            // directory is created on first use.
            string filePath = System.IO.Path.Combine(Constant.AppPath, @"modules\stat\doc\AcceptData");
            if (!System.IO.Directory.Exists(filePath))
            {
                SolraDex.BAP.Util.FileUtil.CreateDirectory(filePath); // 如果位置不存在，创建到指定文件夹下
            }
            filePath = System.IO.Path.Combine(filePath, fileName);
            postFile.SaveAs(filePath);
            // One LeadOutTemplateInfoAction instance supplies the unzip and the XML-to-table
            // conversions, and it is passed down through every recursive call.
            LeadOutTemplateInfoAction lti = new LeadOutTemplateInfoAction();
            // The connection is created closed. ZENVEREXDataToDB opens it only when it imports XML
            // files and closes it in its finally block.
            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            try
            {
                // Cleared before each import so that a list left on this thread by an earlier
                // request is never reused.
                uidList = null;
                string returnMsg = ZENVEREXDataToDB(conn, postFile, lti, filePath, fileName, cid, uid, currentPid, NODE_ID);  
                // An empty return means success. Any other text is a message for the user, and it
                // replaces the success message.
                if (!string.IsNullOrEmpty(returnMsg))
                {
                    form.Ctx.Put("emessage", returnMsg);
                    return mapping.FindForward("success");
                }
            }
            catch (Exception exp)
            {
                // Catches exceptions raised outside ZENVEREXDataToDB's own try, such as failures
                // in unzipping, in reading rpt000 or in the nested sync, and shows their message
                // on the same page.
                form.Ctx.Put("emessage", exp.Message);
                return mapping.FindForward("success");
            }
            // Reached only when the import returned an empty message and threw nothing.
            form.Ctx.Put("emessage", "数据接收成功");

            return mapping.FindForward("success");
        }  

        /// <summary>
        /// Turns explanation rows in dtSmData into cell-level postil rows added to dtPostil. For
        /// each row added it also deletes the stored row for that cell in Stat_RptPostil{CID}, so
        /// the bulk copy that follows replaces it rather than duplicating it. The template
        /// expression's dataSrc names target cells as "(RelRid,RowId,ColId)", joined by '|' within
        /// a group and ';' between groups. val carries the matching values, split by '$' per group
        /// and '∮' per cell. A cell already present in dtPostil for the same Uid and Tid is never
        /// added twice. The same dtPostil instance is returned.
        /// </summary>
        private DataTable GetCptPostil(DataTable dtPostil, DataTable dtSmData, string CID)
        {
            // Keys have the form upper-case Tid plus "_" plus OrderId. These four pairs are
            // excluded from the flag 4/5 branch and are the only rows the multi-cell text branch
            // further down handles.
            Hashtable htCpt = new Hashtable();
            htCpt.Add("1369CEBA-51F1-4BC6-A5F3-8CC08BE08DA2_6", "6");
            htCpt.Add("16FABA6C-1C8B-4D3A-B1FA-BA1D9E1C4AB4_9", "9");
            htCpt.Add("FA1E3BEF-9C99-4A1C-B3E2-9F6D080EE53E_12", "12");
            htCpt.Add("A350A025-3FF0-4A14-BCAB-6ECB7C65EFF2_14", "14");
            string Uid = "";
            string TID = "";
            string OrderId = "";
            string val = "";
            string valTitle = "";
            if (dtSmData != null && dtSmData.Rows.Count > 0)
            {
                foreach (DataRow dr in dtSmData.Rows)
                {
                    Uid = dr["Uid"] + "";
                    TID = dr["Tid"] + "";
                    OrderId = dr["OrderId"] + "";
                    val = dr["val"] + "";
                    valTitle = dr["valTitle"] + "";
                    // Only a Tid as long as a GUID string (36 characters) is looked up. Other rows
                    // are skipped without writing anything.
                    if (!string.IsNullOrEmpty(TID) && TID.Length == Guid.Empty.ToString().Length)
                    {
                        // OrderId is inserted unquoted. That works because dtSmData types OrderId
                        // as Int32, so its text is a number.
                        DataTable dtTemp = DataSource.ExecuteQuery(string.Format(" select dataSrc,flag from dbo.Stat_RptTemplatesExpDfn WHERE Tid = '{0}' and OrderId = {1}", TID, OrderId));
                        // A row whose template expression has no definition produces no postil.
                        if (dtTemp == null || dtTemp.Rows.Count < 1)
                            continue;
                        string flag = dtTemp.Rows[0]["flag"].ToString().Trim();
                        string dataSrc = dtTemp.Rows[0]["dataSrc"].ToString().Trim();
                        if (!string.IsNullOrEmpty(dataSrc))
                        {
                            // Example: dataSrc "(1,2,3)|(1,2,4);(2,1,1)" with val "a∮b$c" gives
                            // two groups. Group 0 pairs cell 1,2,3 with "a" and cell 1,2,4 with
                            // "b". Group 1 pairs cell 2,1,1 with "c".
                            string[] dataSrcs = dataSrc.Split(';');
                            string[] vals = val.Split('$');
                            //选择表计算赋值
                            if (flag == "5" || flag == "4")
                            {
                                // When the group counts differ, nothing is written for this row,
                                // because flag 4 and 5 rows always end at the continue below.
                                if (dataSrcs.Length == vals.Length)
                                {
                                    for (int i = 0; i < dataSrcs.Length; i++)
                                    {
                                        string[] cellTemp = dataSrcs[i].Split('|');
                                        string[] valTemp = vals[i].Split('∮');
                                        // When each cell has its own value, cell j takes
                                        // valTemp[j] with "#：" turned into "#". A literal "null"
                                        // value leaves that cell without a postil.
                                        if (cellTemp.Length == valTemp.Length && !htCpt.ContainsKey(TID.Trim().ToUpper() + "_" + OrderId.Trim()))
                                        {
                                            for (int j = 0; j < cellTemp.Length; j++)
                                            {
                                                string cellStr = cellTemp[j].Replace("(", "").Replace(")", "");
                                                string[] cellId = cellStr.Split(',');
                                                if (cellId.Length == 3)
                                                {
                                                    string RelRid = cellId[0] == null ? "" : cellId[0];
                                                    string RowId = cellId[1] == null ? "" : cellId[1];
                                                    string ColId = cellId[2] == null ? "" : cellId[2];
                                                    // RelRid, RowId and ColId go into the filter
                                                    // unquoted, so the cell parts of dataSrc must be
                                                    // numeric text for Select to parse them.
                                                    if (dtPostil.Select(string.Format("Uid='{0}' and Tid = '{1}' and RelRid = {2} and RowId = {3} and ColId ={4}", Uid, TID, RelRid, RowId, ColId)).Length < 1 && valTemp[j] != "null")
                                                    {
                                                        DataRow drTemp = dtPostil.NewRow();
                                                        drTemp["Uid"] = Uid;
                                                        drTemp["Tid"] = TID;
                                                        drTemp["RelRid"] = RelRid;
                                                        drTemp["RowId"] = RowId;
                                                        drTemp["ColId"] = ColId;
                                                        drTemp["val"] = valTemp[j].Replace("#：", "#");
                                                        if (string.IsNullOrEmpty(valTitle))
                                                        {
                                                            drTemp["valTitle"] = DBNull.Value;
                                                        }
                                                        else
                                                        {
                                                            drTemp["valTitle"] = valTitle;
                                                        }
                                                        dtPostil.Rows.Add(drTemp);
                                                        // The stored row is deleted only when the cell is
                                                        // newly added here, so each cell is cleared once per
                                                        // import even if several rows name it.
                                                        DataSource.ExecuteNonQuery(string.Format(" Delete from [Stat_RptPostil{0}] where uid = '{1}' and tid = '{2}' and RelRid = {3} and RowId = {4} and ColId = {5}", CID, Uid, TID, RelRid, RowId, ColId));
                                                    }
                                                }
                                            }
                                        }
                                        else if (cellTemp.Length != valTemp.Length && !htCpt.ContainsKey(TID.Trim().ToUpper() + "_" + OrderId.Trim()))
                                        {
                                            for (int j = 0; j < cellTemp.Length; j++)
                                            {
                                                string cellStr = cellTemp[j].Replace("(", "").Replace(")", "");
                                                string[] cellId = cellStr.Split(',');
                                                if (cellId.Length == 3)
                                                {
                                                    string RelRid = cellId[0] == null ? "" : cellId[0];
                                                    string RowId = cellId[1] == null ? "" : cellId[1];
                                                    string ColId = cellId[2] == null ? "" : cellId[2];
                                                    if (dtPostil.Select(string.Format("Uid='{0}' and Tid = '{1}' and RelRid = {2} and RowId = {3} and ColId ={4}", Uid, TID, RelRid, RowId, ColId)).Length < 1)
                                                    {
                                                        DataRow drTemp = dtPostil.NewRow();
                                                        drTemp["Uid"] = Uid;
                                                        drTemp["Tid"] = TID;
                                                        drTemp["RelRid"] = RelRid;
                                                        drTemp["RowId"] = RowId;
                                                        drTemp["ColId"] = ColId;
                                                        if (j == 0)
                                                        {
                                                            drTemp["val"] = vals[i];
                                                        }
                                                        else
                                                        {
                                                            drTemp["val"] = "";
                                                        }

                                                        if (string.IsNullOrEmpty(valTitle))
                                                        {
                                                            drTemp["valTitle"] = DBNull.Value;
                                                        }
                                                        else
                                                        {
                                                            drTemp["valTitle"] = valTitle;
                                                        }
                                                        dtPostil.Rows.Add(drTemp);
                                                        DataSource.ExecuteNonQuery(string.Format(" Delete from [Stat_RptPostil{0}] where uid = '{1}' and tid = '{2}' and RelRid = {3} and RowId = {4} and ColId = {5}", CID, Uid, TID, RelRid, RowId, ColId));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Flag 4 and 5 rows never reach the single-cell or text branches
                                // below.
                                continue;
                            }
                            // Exactly two parts, as in "tag(1,2,3)", means dataSrc names a single
                            // cell. The cell text is stripped of brackets, '|' and ';' before it
                            // is split by commas.
                            string[] tagAndCellId = dataSrc.Split('(');
                            //选择数据或文字计算赋值
                            if (tagAndCellId.Length == 2)
                            {

                                string cellStr = tagAndCellId[1].Replace("(", "").Replace(")", "").Replace("|", "").Replace(";", "");
                                string[] cellId = cellStr.Split(',');
                                if (cellId.Length == 3)
                                {
                                    string RelRid = cellId[0] == null ? "" : cellId[0];
                                    string RowId = cellId[1] == null ? "" : cellId[1];
                                    string ColId = cellId[2] == null ? "" : cellId[2];
                                    if (dtPostil.Select(string.Format("Uid='{0}' and Tid = '{1}' and RelRid = {2} and RowId = {3} and ColId ={4}", Uid, TID, RelRid, RowId, ColId)).Length < 1)
                                    {
                                        DataRow drTemp = dtPostil.NewRow();
                                        drTemp["Uid"] = Uid;
                                        drTemp["Tid"] = TID;
                                        drTemp["RelRid"] = RelRid;
                                        drTemp["RowId"] = RowId;
                                        drTemp["ColId"] = ColId;
                                        // The single cell receives the whole val.
                                        drTemp["val"] = val.Replace("#：", "#");
                                        if (string.IsNullOrEmpty(valTitle))
                                        {
                                            drTemp["valTitle"] = DBNull.Value;
                                        }
                                        else
                                        {
                                            drTemp["valTitle"] = valTitle;
                                        }
                                        dtPostil.Rows.Add(drTemp);
                                        DataSource.ExecuteNonQuery(string.Format(" Delete from [Stat_RptPostil{0}] where uid = '{1}' and tid = '{2}' and RelRid = {3} and RowId = {4} and ColId = {5}", CID, Uid, TID, RelRid, RowId, ColId));
                                    }
                                }
                                continue;
                            }
                            else
                            {
                                //文字求和匹配
                                if (htCpt.ContainsKey(TID.Trim().ToUpper() + "_" + OrderId.Trim()))
                                {
                                    // For this pair only the first cell is used. Example:
                                    // "x(1,2,3)|(1,2,4)" splits into "x", "1,2,3)|" and "1,2,4)",
                                    // and part 1 stripped gives 1,2,3, which receives the whole
                                    // val.
                                    if ("1369CEBA-51F1-4BC6-A5F3-8CC08BE08DA2" == TID.Trim().ToUpper() && OrderId.Trim() == "6")
                                    {
                                        string cellStr = tagAndCellId[1].Replace("(", "").Replace(")", "").Replace("|", "").Replace(";", "");
                                        string[] cellId = cellStr.Split(',');
                                        if (cellId.Length == 3)
                                        {
                                            string RelRid = cellId[0] == null ? "" : cellId[0];
                                            string RowId = cellId[1] == null ? "" : cellId[1];
                                            string ColId = cellId[2] == null ? "" : cellId[2];
                                            if (dtPostil.Select(string.Format("Uid='{0}' and Tid = '{1}' and RelRid = {2} and RowId = {3} and ColId ={4}", Uid, TID, RelRid, RowId, ColId)).Length < 1)
                                            {
                                                DataRow drTemp = dtPostil.NewRow();
                                                drTemp["Uid"] = Uid;
                                                drTemp["Tid"] = TID;
                                                drTemp["RelRid"] = RelRid;
                                                drTemp["RowId"] = RowId;
                                                drTemp["ColId"] = ColId;
                                                drTemp["val"] = val.Replace("#：", "#");
                                                // Unlike the branches above, an empty valTitle is
                                                // stored here as an empty string rather than DBNull.
                                                drTemp["valTitle"] = valTitle;
                                                dtPostil.Rows.Add(drTemp);
                                                DataSource.ExecuteNonQuery(string.Format(" Delete from [Stat_RptPostil{0}] where uid = '{1}' and tid = '{2}' and RelRid = {3} and RowId = {4} and ColId = {5}", CID, Uid, TID, RelRid, RowId, ColId));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The other three pairs need exactly one group of exactly
                                        // three cells. Their val lines are sorted into three texts
                                        // by the date held in each line.
                                        if (dataSrcs.Length == 1)
                                        {
                                            string[] cellTemp = dataSrcs[0].Split('|');
                                            if (cellTemp.Length == 3)
                                            {
                                                // Lines are split on CRLF, with 'Ж' used as a
                                                // one-character separator for Split.
                                                string[] valTemp = val.Replace("\r\n", "Ж").Split('Ж');
                                                string strToday = "";
                                                string strWarPost = "";
                                                string strWarBefore = "";
                                                for (int i = 0; i < valTemp.Length; i++)
                                                {
                                                    string strTemp = valTemp[i];
                                                    // A line needs at least eight '§' fields to carry a
                                                    // date in field index 6. Shorter lines go to
                                                    // strToday.
                                                    if (strTemp.Split('§').Length > 7)
                                                    {
                                                        string strTime = strTemp.Split('§')[6];
                                                        string strTimeY = "";
                                                        string strTimeM = "";
                                                        string strTimeD = "";
                                                        // An 8-character date splits 4+2+2 into year, month
                                                        // and day. A 6-character date splits 4+1+1. Any
                                                        // other length sends the line to strToday.
                                                        if (strTime.Length == 8)
                                                        {
                                                            strTimeY = strTime.Substring(0, 4);
                                                            strTimeM = strTime.Substring(4, 2);
                                                            strTimeD = strTime.Substring(6, 2);
                                                        }
                                                        else if (strTime.Length == 6)
                                                        {
                                                            strTimeY = strTime.Substring(0, 4);
                                                            strTimeM = strTime.Substring(4, 1);
                                                            strTimeD = strTime.Substring(5, 1);
                                                        }
                                                        else
                                                        {
                                                            strToday += "\r\n" + strTemp;
                                                            continue;
                                                        }
                                                        int TimeY;
                                                        int TimeM;
                                                        int TimeD;
                                                        // Parsing and the range checks, including
                                                        // DaysInMonth, make sure new DateTime below cannot
                                                        // throw. Invalid dates go to strToday.
                                                        if (int.TryParse(strTimeY, out TimeY) && int.TryParse(strTimeM, out TimeM) && int.TryParse(strTimeD, out TimeD)
                                                            && TimeY >= 1 && TimeM >= 1 && TimeM <= 12 && TimeD >= 1 && TimeD <= DateTime.DaysInMonth(TimeY, TimeM))
                                                        {
                                                            DateTime TimeMer = new DateTime(TimeY, TimeM, TimeD);
                                                            //抗战时间
                                                            if (DateTime.Compare(TimeMer, Convert.ToDateTime("1937-07-07")) >= 0 && (DateTime.Compare(TimeMer, Convert.ToDateTime("1945-09-02")) <= 0))
                                                            {
                                                                strWarPost += "\r\n" + strTemp;
                                                            }
                                                            //解放战争时间
                                                            else if ((DateTime.Compare(TimeMer, Convert.ToDateTime("1945-09-03")) >= 0 && DateTime.Compare(TimeMer, Convert.ToDateTime("1949-09-30")) <= 0))
                                                            {
                                                                strWarBefore += "\r\n" + strTemp;
                                                            }
                                                            //其他时间
                                                            else
                                                            {
                                                                strToday += "\r\n" + strTemp;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            strToday += "\r\n" + strTemp;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        strToday += "\r\n" + strTemp;
                                                    }
                                                }
                                                // Each text was built with a leading CRLF, which is
                                                // removed when more text follows it. A text that is
                                                // only the separator keeps it.
                                                int intTemp = ("\r\n").Length;
                                                if (strToday.IndexOf("\r\n") == 0 && strToday.Length > intTemp)
                                                    strToday = strToday.Substring(intTemp);
                                                if (strWarPost.IndexOf("\r\n") == 0 && strWarPost.Length > intTemp)
                                                    strWarPost = strWarPost.Substring(intTemp);
                                                if (strWarBefore.IndexOf("\r\n") == 0 && strWarBefore.Length > intTemp)
                                                    strWarBefore = strWarBefore.Substring(intTemp);
                                                // Cells map by position: the first cell gets
                                                // strToday, the second strWarPost and the third
                                                // strWarBefore, which is why exactly three cells
                                                // were required.
                                                for (int j = 0; j < cellTemp.Length; j++)
                                                {
                                                    string cellStr = cellTemp[j].Replace("(", "").Replace(")", "");
                                                    string[] cellId = cellStr.Split(',');
                                                    string[] strAll = new string[3] { strToday, strWarPost, strWarBefore };
                                                    if (cellId.Length == 3)
                                                    {
                                                        string RelRid = cellId[0] == null ? "" : cellId[0];
                                                        string RowId = cellId[1] == null ? "" : cellId[1];
                                                        string ColId = cellId[2] == null ? "" : cellId[2];
                                                        if (dtPostil.Select(string.Format("Uid='{0}' and Tid = '{1}' and RelRid = {2} and RowId = {3} and ColId ={4}", Uid, TID, RelRid, RowId, ColId)).Length < 1)
                                                        {
                                                            DataRow drTemp = dtPostil.NewRow();
                                                            drTemp["Uid"] = Uid;
                                                            drTemp["Tid"] = TID;
                                                            drTemp["RelRid"] = RelRid;
                                                            drTemp["RowId"] = RowId;
                                                            drTemp["ColId"] = ColId;
                                                            drTemp["val"] = strAll[j].Replace("#：", "#");
                                                            drTemp["valTitle"] = valTitle;
                                                            dtPostil.Rows.Add(drTemp);
                                                            DataSource.ExecuteNonQuery(string.Format(" Delete from [Stat_RptPostil{0}] where uid = '{1}' and tid = '{2}' and RelRid = {3} and RowId = {4} and ColId = {5}", CID, Uid, TID, RelRid, RowId, ColId));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            // Returns the same table that was passed in, with the new rows added. The caller
            // replaces its reference with it anyway.
            return dtPostil;
        }

        /// <summary>
        /// Replaces all four tables with fresh empty ones. No column mappings are set on the bulk
        /// copies, so the column order and types defined here are what they send. This runs once
        /// before the file loop and again after every file, including after a SqlException, so each
        /// file's rows are copied only once.
        /// </summary>
        private static void CreateRptDtAndCommentDt(ref DataTable dtData, ref DataTable dtComment, ref DataTable dtSmData, ref DataTable dtPostil)
        {
            dtData = new DataTable();
            dtComment = new DataTable();
            dtSmData = new DataTable();
            dtPostil = new DataTable();

            dtData.Columns.Add("Uid", Type.GetType("System.Guid"));
            dtData.Columns.Add("Tid", Type.GetType("System.Guid"));
            dtData.Columns.Add("RelRid", Type.GetType("System.Int32"));
            dtData.Columns.Add("RowId", Type.GetType("System.Int32"));
            dtData.Columns.Add("ColId", Type.GetType("System.Int32"));
            dtData.Columns.Add("Val", Type.GetType("System.Int32"));
            dtData.Columns.Add("v_Type", Type.GetType("System.Int32"));

            dtComment.Columns.Add("Uid", Type.GetType("System.Guid"));
            dtComment.Columns.Add("Tid", Type.GetType("System.Guid"));
            dtComment.Columns.Add("RelRid", Type.GetType("System.Int32"));
            dtComment.Columns.Add("RowId", Type.GetType("System.Int32"));
            dtComment.Columns.Add("Comment");

            dtSmData.Columns.Add("Uid", Type.GetType("System.Guid"));
            dtSmData.Columns.Add("Tid", Type.GetType("System.Guid"));
            dtSmData.Columns.Add("OrderId", Type.GetType("System.Int32"));
            dtSmData.Columns.Add("val");
            dtSmData.Columns.Add("valTitle");

            dtPostil.Columns.Add("Uid", Type.GetType("System.Guid"));
            dtPostil.Columns.Add("Tid", Type.GetType("System.Guid"));
            dtPostil.Columns.Add("RelRid", Type.GetType("System.Int32"));
            dtPostil.Columns.Add("RowId", Type.GetType("System.Int32"));
            dtPostil.Columns.Add("ColId", Type.GetType("System.Int32"));
            dtPostil.Columns.Add("val");
            dtPostil.Columns.Add("valTitle");
        }
        /// <summary>
        /// 两张表相加
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public DataTable DataTableAdd(DataTable dt1, DataTable dt2)
        {
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                DataRow nrow = dt1.NewRow();
                nrow.ItemArray = dt2.Rows[i].ItemArray;
                dt1.Rows.Add(nrow);
            }
            return dt1;
        }

        /// <summary>
        /// Unpacks filePath, then either recurses into inner zips or imports the XML tables for one
        /// unit. Returns an empty string on success or a message for the user. Exceptions raised
        /// before the XML try block, such as in unzipping or catalog lookup, reach the caller.
        /// </summary>
        private string ZENVEREXDataToDB(SqlConnection conn, HttpPostedFile postFile, LeadOutTemplateInfoAction lti, string filePath, string fileName, string CID, string curentUid, string Pid, string NodeId)
        {
            // The Replace is case-sensitive, so "A.ZIP" keeps its extension in the folder name.
            string fileFloder = fileName.Replace(".zip", "");
            // A timestamp to the second keeps repeated uploads with the same name apart.
            string floder = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\AcceptData\\" + fileFloder+System.DateTime.Now.ToString("yyyyMMddHHmmss");
            if (!System.IO.Directory.Exists(floder))
            {
                SolraDex.BAP.Util.FileUtil.CreateDirectory(floder); // 如果位置不存在，创建到指定文件夹下
            }
            lti.UnZipFile(filePath, floder);
            string[] files = System.IO.Directory.GetFiles(floder);
            if (files == null || files.Length == 0)
            {
                return "检测到空数据包，请检查确认！";
            }
            // Only the first listed file decides the mode. If its name ends in "zip" in any case,
            // every file in the folder is treated as an inner package and recursed into.
            string fileCheck = files[0];
            string last3str = fileCheck.Substring(fileCheck.Length - 3, 3);
            if (last3str.ToUpper() == "ZIP")
            {
                // The list is created only here, so only inner calls made in nested mode record
                // their unit uid.
                uidList = new List<string>();
                for (int i = 0; i < files.Length; i++)
                {
                    // The file name passed on is the last segment after '\' or '/'. The first
                    // inner failure stops the rest: packages already imported stay in the database
                    // and the sync batch is not run.
                    string returnError = ZENVEREXDataToDB(conn, postFile, lti, files[i], files[i].Split('\\', '/')[files[i].Split('\\', '/').Length - 1], CID, curentUid, Pid, NodeId);
                    if (!string.IsNullOrEmpty(returnError))
                    {
                        return returnError;
                    }
                }
                string[] uids = new string[uidList.Count];
                for (int i = 0; i < uidList.Count; i++)
                {
                    uids[i] = uidList[i];
                }
                // Example: uids a and b join to "a','b", and the quotes added below give 'a','b'
                // for the IN list.
                string strUidS = string.Join("','", uids);
                // Rebuilds the global temp table ##ZZBDWTemp with the imported units that have a
                // DmCod, ordered by DmCod length, then runs the two stored procedures in the same
                // batch.
                string strSyncSql = @"
                    IF OBJECT_ID('tempdb..[##ZZBDWTemp]') IS NOT NULL
	                    DROP TABLE ##ZZBDWTemp
                    SELECT ru.Uid,rudr.DmCod INTO ##ZZBDWTemp FROM dbo.Stat_RptUnits ru 
                    LEFT JOIN dbo.Stat_RptUnits_DmCod_R rudr ON rudr.UID = ru.Uid 
                    WHERE ru.Uid IN ({0})
                    AND rudr.DmCod IS NOT NULL ORDER BY LEN(rudr.DmCod)

                    EXEC [dbo].[proc_SyncZZBDWData] NULL,NULL
                    EXEC [dbo].[proc_SyncStat_RptUnits_Hiber]";
                strSyncSql = string.Format(strSyncSql, "'" + strUidS + "'");
                DataSource.ExecuteNonQuery(strSyncSql);
                return "";
            }
            else
            {
                // Plain package: each file in the folder is an XML table, and rpt000 names the
                // catalog.
                System.Collections.ArrayList xmlfiles = new System.Collections.ArrayList();
                string pCid = "";
                for (int i = 0; i < files.Length; i++)
                {
                    string[] strTemps = files[i].Split('\\', '/');
                    int j = strTemps.Length - 1;
                    // The lower-case file name without ".xml" identifies each table throughout the
                    // rest of the method.
                    string dwuid = strTemps[j].ToLower().Replace(".xml", "");
                    //*******判断报表入口************************************************
                    if (dwuid == "rpt000")
                    {
                        DataSet ds = new DataSet();
                        // rpt000 is read with its schema. The first four characters of row 1's Val
                        // are matched against catalog names, and row 2's Val decides whether the
                        // half-year ("半年") catalogs or the others are searched.
                        ds.ReadXml(files[i], XmlReadMode.ReadSchema);
                        DataTable temp = ds.Tables[0];
                        string ncid = temp.Rows[1]["Val"] + "";
                        ncid = ncid.Substring(0, 4);
                        string ntime = temp.Rows[2]["Val"] + "";
                        string sql = "";
                        if (ntime.IndexOf("半年") > -1)
                        {
                            sql = " where name like '%{0}%半年%'";
                        }
                        else
                        {
                            sql = " where name like '%{0}%' and name not like '%半年%'";
                        }
                        string strsqlne = "select Cid from stat_rptcatalog ";
                        strsqlne += sql;
                        strsqlne = string.Format(strsqlne, ncid.Replace("'", "''"));
                        // When several catalogs match, ExecuteScalar returns the first Cid found.
                        pCid = DataSource.ExecuteScalar(strsqlne) + "";
                    }
                    //*****************************************************************
                    xmlfiles.Add(files[i]);
                }
                // The package's catalog must equal the Cid the request asked for. This is checked
                // before the connection is opened.
                if (pCid != CID)
                {
                    return "接收数据的年度错误，接收失败！";
                }
                // Opened only here. The finally block closes it on every exit from this branch,
                // including the version failure.
                conn.Open();
                SqlCommand myCmd = conn.CreateCommand();
                try
                {
                    //添加版本判断
                    if (xmlfiles.Count > 0)
                    {
                        // 入口.xml is read from the same folder as the first file. Its
                        // /NewDataSet/Interface text, lower-cased, must be "v1.0", so a missing
                        // node fails the check. A missing file throws, and the catch below returns
                        // the exception's message.
                        string xmlRuKouPath = xmlfiles[0].ToString().Substring(0, xmlfiles[0].ToString().LastIndexOfAny(new[] { '\\', '/' }) + 1) + "入口.xml";
                        XmlDocument xmlptt = new XmlDocument();
                        xmlptt.Load(xmlRuKouPath);
                        XmlNode root = xmlptt.SelectSingleNode("/NewDataSet");
                        string bb = "";
                        if (root.SelectSingleNode("Interface") != null)
                        {
                            bb = root.SelectSingleNode("Interface").InnerText.ToLower();
                        }
                        if (bb != "v1.0")
                        {
                            return "数据包版本不对应，请重新导出数据包！";
                        }
                    }
                    DataTable dtData = new DataTable();
                    DataTable dtComment = new DataTable();
                    DataTable dtSmData = new DataTable();
                    DataTable dtPostil = new DataTable();

                    CreateRptDtAndCommentDt(ref dtData, ref dtComment, ref dtSmData, ref dtPostil);
                    string curentUid_ZENVEREX = "";
                    // lti.UpdateDBZZBDW writes the unit information from rpt000 and returns the
                    // unit uid under which all the data rows below are keyed.
                    for (int i = 0; i < xmlfiles.Count; i++)
                    {
                        string[] strTemps1 = xmlfiles[i].ToString().Split('\\', '/');
                        int j1 = strTemps1.Length - 1;
                        string dwuid = strTemps1[j1].ToLower().Replace(".xml", "");
                        if (dwuid == "rpt000")
                        {
                            curentUid_ZENVEREX = lti.UpdateDBZZBDW(conn, myCmd, dwuid, xmlfiles[i] + "", curentUid, Pid, NodeId, CID);
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(curentUid_ZENVEREX))
                    {
                        // Recorded only in nested mode, where the outer call has created the list.
                        if (uidList != null)
                        {
                            uidList.Add(curentUid_ZENVEREX);
                        }
                    }
                    // Clears the unit's existing data, expression data and postils in the
                    // catalog's tables, so the import replaces them instead of adding to them.
                    string strSqlDel = @"
                DELETE FROM dbo.[Stat_RptData{0}] WHERE UID = '{1}'
                DELETE FROM dbo.[Stat_RptTemplatesExpData{0}] WHERE UID = '{1}'
                DELETE FROM dbo.[Stat_RptPostil{0}] WHERE UID = '{1}'";
                    DataSource.ExecuteNonQuery(string.Format(strSqlDel, CID, curentUid_ZENVEREX));
                    // Each file is converted and bulk copied on its own. A SqlException in one
                    // file is logged and the loop goes on to the next, so a package can load only
                    // in part.
                    for (int i = 0; i < xmlfiles.Count; i++)
                    {
                        string currentDWID = "";
                        try
                        {
                            string[] strTemps = xmlfiles[i].ToString().Split('\\', '/');
                            int j = strTemps.Length - 1;
                            currentDWID = strTemps[j].ToLower().Replace(".xml", "");
                            log4.Error("    " + strTemps[j]);
                            // Routing by file name: names without 入口, rpt000 or sm are cell
                            // tables, going to dtData when they have no "_" and to dtComment when
                            // they do. Names containing "sm" anywhere go to dtSmData.
                            if (currentDWID.IndexOf("入口") == -1 && currentDWID.ToLower().IndexOf("rpt000") == -1 && currentDWID.ToLower().IndexOf("sm") == -1)
                            {
                                if (currentDWID.IndexOf("_") == -1)
                                {
                                    dtData = DataTableAdd(dtData, lti.UpdateDBZZB(conn, myCmd, currentDWID, xmlfiles[i] + "", curentUid, Pid, NodeId, CID, curentUid_ZENVEREX));
                                }
                                else
                                {
                                    dtComment = DataTableAdd(dtComment, lti.UpdateDBZZB(conn, myCmd, currentDWID, xmlfiles[i] + "", curentUid, Pid, NodeId, CID, curentUid_ZENVEREX));
                                }
                            }
                            //添加Sm
                            if (currentDWID.IndexOf("入口") == -1 && currentDWID.ToLower().IndexOf("rpt000") == -1 && currentDWID.ToLower().IndexOf("sm") != -1)
                            {
                                dtSmData = DataTableAdd(dtSmData, lti.UpdateDBZZB(conn, myCmd, currentDWID, xmlfiles[i] + "", curentUid, Pid, NodeId, CID, curentUid_ZENVEREX));
                            }
                            // One SqlBulkCopy is reused by switching DestinationTableName, and
                            // each table is written only when it has rows. The table names end
                            // with CID, so each catalog has its own set of tables.
                            SqlBulkCopy sqlbulkcopy = new SqlBulkCopy(conn);
                            sqlbulkcopy.DestinationTableName = "[stat_rptdata" + CID + "]";
                            if (dtData != null && dtData.Rows.Count > 0)
                            {
                                sqlbulkcopy.WriteToServer(dtData);
                            }
                            sqlbulkcopy.DestinationTableName = "[stat_rptComment" + CID + "]";
                            if (dtComment != null && dtComment.Rows.Count > 0)
                            {
                                sqlbulkcopy.WriteToServer(dtComment);
                            }
                            sqlbulkcopy.DestinationTableName = "[Stat_RptTemplatesExpData" + CID + "]";
                            if (dtSmData != null && dtSmData.Rows.Count > 0)
                            {
                                sqlbulkcopy.WriteToServer(dtSmData);
                                // Postils are derived from this file's explanation rows after
                                // those rows are copied. GetCptPostil also deletes the stored
                                // postils it is about to replace.
                                dtPostil = GetCptPostil(dtPostil, dtSmData, CID);
                                sqlbulkcopy.DestinationTableName = "[Stat_RptPostil" + CID + "]";
                                if (dtPostil != null && dtPostil.Rows.Count > 0)
                                {
                                    //导入批注表
                                    sqlbulkcopy.WriteToServer(dtPostil);
                                }
                            }
                            sqlbulkcopy.Close();
                            // Resets the tables so the next file starts empty. Without this,
                            // earlier rows would be copied again.
                            CreateRptDtAndCommentDt(ref dtData, ref dtComment, ref dtSmData, ref dtPostil);
                        }
                        catch (SqlException ex)
                        {
                            // Logs the failing file and every pending row of the four tables. The
                            // reset below then lets the next file start clean.
                            log4.Error("在导入" + currentDWID + "表时出错");
                            log4.Error("dtData:Uid,Tid,RelRid,RowId, ColId");
                            foreach (DataRow row1 in dtData.Rows)
                            {
                                log4.Error(string.Format("[{0}], [{1}], [{2}], [{3}], [{4}]", row1["Uid"],
                                    row1["Tid"], row1["RelRid"], row1["RowId"], row1["ColId"]));
                            }

                            log4.Error("dtComment:Uid,Tid,RelRid,RowId, Comment");
                            foreach (DataRow row1 in dtComment.Rows)
                            {
                                log4.Error(string.Format("[{0}], [{1}], [{2}], [{3}], [{4}]", row1["Uid"],
                                    row1["Tid"], row1["RelRid"], row1["RowId"], row1["Comment"]));
                            }
                            log4.Error("dtSmData:Uid,Tid,OrderId,val, valTitle");
                            foreach (DataRow row1 in dtSmData.Rows)
                            {
                                log4.Error(string.Format("[{0}], [{1}], [{2}], [{3}], [{4}]", row1["Uid"],
                                    row1["Tid"], row1["OrderId"], row1["val"], row1["valTitle"]));
                            }
                            log4.Error("dtPostil:Uid,Tid,RelRid,RowID,ColID,val, valTitle");
                            foreach (DataRow row1 in dtPostil.Rows)
                            {
                                log4.Error(string.Format("[{0}], [{1}], [{2}], [{3}], [{4}], [{5}], [{6}]", row1["Uid"],
                                    row1["Tid"], row1["RelRid"], row1["RowID"], row1["ColID"], row1["val"], row1["valTitle"]));
                            }
                            log4.Error(ex.Message);
                            CreateRptDtAndCommentDt(ref dtData, ref dtComment, ref dtSmData, ref dtPostil);
                        }
                    }
                    return "";
                }
                catch (Exception exp)
                {
                    // Any other exception ends the import with its message. Rows already copied
                    // stay in the database.
                    return exp.Message;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
