/*
 * Restores statistical-report data from an uploaded zip archive of XML files into the SQL
 * database. UnZip extracts each XML entry into a folder named after the archive, loads it into a
 * DataTable and returns a Hashtable keyed by file name without ".xml". XML2DB validates that table
 * set, then rewrites units, unit hierarchy, submit relations, report relations, period links and
 * the Cid-suffixed data tables through getSql, insertRow and updateRow, which build SQL text from
 * DataRows. Statements are collected in StringBuilders and sent through the MyDataSource in
 * batches. Problems are reported by throwing an Exception whose Data["MyErr"] carries the user
 * message, sometimes with Data["MyErrType"].
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using SolraDex.Stat.Web;
using SolraDex.Stat.Web.Util;
using ICSharpCode.SharpZipLib.Zip;


///备份主模块
namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 2013备份模块:仅用于地市，不兼容其他
    /// </summary>
    public class DataBack
    {
        /// <summary>
        /// Holds the path returned by DataBak.MakeZipFile when XML2DB takes its pre-import copy of
        /// the current period. If that step fails, the value is left unchanged, so it can still
        /// hold the path from an earlier call.
        /// </summary>
        private string dataBakFilePath = string.Empty;
        public string DataBakFilePath
        {
            get { return dataBakFilePath; }
            set { dataBakFilePath = value; }
        }

        #region 文件有效性判定方法

        /// <summary>
        /// Extracts the archive and returns the cell at column index 1 of the first row of the
        /// Stat_RptPeriodsCatalog_R entry. That entry must exist and hold at least one row;
        /// otherwise Rows[0] throws.
        /// </summary>
        public string GetCidByXml(string FilePath)
        {
            // Created up front so each failure branch only has to fill Data["MyErr"] before
            // throwing; callers read that key for the message shown to the user.
            Exception se = new Exception();
            bool isReturnDataByYear = false;
            // The suffix test is case-sensitive, so a name ending in ".ZIP" is rejected here.
            if (!FilePath.EndsWith(".zip"))
            {
                //表示不是.zip文件;
                se.Data["MyErr"] = "解压文件失败,请检查文件是否正确！";
                throw se;
            }
            Hashtable sht = null;
            string tmpPath = FilePath.Replace(".zip", "");

            DBTable sdb;
            string Cid;
            try
            {
                sht = UnZip(FilePath, tmpPath);
            }
            catch (Exception se1)
            {
                // Only an exception that lacks its own MyErr text gets the generic unzip message;
                // one thrown by UnZip already has a message.
                string Err = se1.Data["MyErr"]+"";
                if (Err == "")
                {
                    se.Data["MyErr"] = "解压缩文件时产生错误,请检查UnZipFile方法";
                }
            }


            // UnZip keys entries by file name without ".xml", so a null here means the archive had
            // no Stat_RptPeriodsCatalog_R.xml.
            if (sht["Stat_RptPeriodsCatalog_R"] == null)
            {
                se.Data["MyErr"] = "解压文件失败,请检查文件[Stat_RptPeriodsCatalog_R]是否正确！";
                throw se;
            }
            sdb = (DBTable)sht["Stat_RptPeriodsCatalog_R"];
            Cid = sdb.dt.Rows[0][1].ToString();

            return Cid;
        }

        /// <summary>
        /// Returns the lower-cased first cell of Stat_TopUnit when that entry has a row. Otherwise
        /// it falls back to GetTopUidByDataRow over the Stat_RptUnits_Periods_R rows for NodeID and
        /// the Stat_RptUnits_Hiber rows with the all-zero DmParentCod. Every exception, including
        /// the "no top unit" one raised inside, is caught and not rethrown, so the caller receives
        /// an empty string on failure.
        /// </summary>
        public string GetTopUid(string FilePath, string NodeID)
        {
            string Uid = "";
            Hashtable sht = new Hashtable();
            string tmpPath = FilePath.Replace(".zip", "");
            Exception se = new Exception();
            try
            {
                sht = UnZip(FilePath, tmpPath);
                DBTable sdbTopUnit = (DBTable)sht["Stat_TopUnit"];
                if (sdbTopUnit == null)
                {
                    DBTable Stat_RptUnits_Periods_R = (DBTable)sht["Stat_RptUnits_Periods_R"];
                    DBTable Stat_RptUnits_Hiber = (DBTable)sht["Stat_RptUnits_Hiber"];
                    // NodeID is placed in the DataTable filter expression as given; with NodeID
                    // "n1" the expression is nodeid='n1'.
                    string fi2 = "nodeid='" + NodeID + "'";
                    string fi3 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                    DataRow[] drs1 = Stat_RptUnits_Periods_R.dt.Select(fi2);
                    DataRow[] drs2 = Stat_RptUnits_Hiber.dt.Select(fi3);
                    Uid = GetTopUidByDataRow(drs1, drs2);

                }
                else
                {
                    // An empty Stat_TopUnit table makes Rows[0] throw, and that exception sends
                    // control to the same fallback lookup used when the entry is missing.
                    try
                    {
                        // This path lower-cases the uid, while the fallback returns it in the case
                        // stored in the file, so the two paths can give differently cased strings
                        // for the same unit.
                        Uid = sdbTopUnit.dt.Rows[0].ItemArray[0].ToString().ToLower();
                    }
                    catch
                    {
                        DBTable Stat_RptUnits_Periods_R = (DBTable)sht["Stat_RptUnits_Periods_R"];
                        DBTable Stat_RptUnits_Hiber = (DBTable)sht["Stat_RptUnits_Hiber"];
                        string fi2 = "nodeid='" + NodeID + "'";
                        string fi3 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                        DataRow[] drs1 = Stat_RptUnits_Periods_R.dt.Select(fi2);
                        DataRow[] drs2 = Stat_RptUnits_Hiber.dt.Select(fi3);
                        Uid = GetTopUidByDataRow(drs1, drs2);
                    }
                }
                // An empty result from either path is treated as a missing top unit.
                if (Uid == "")
                {
                    se.Data["MyErr"] = "没有读取到备份文件中的最上级单位，请检查备份包！";
                    throw se;
                }

            }
            catch (Exception se1)
            {
                string Err = se1.Data["MyErr"] + "";
                if (Err == "")
                {
                    se.Data["MyErr"] = "解压缩文件时产生错误,请检查UnZipFile方法";
                }
            }

            return Uid;

        }

        /// <summary>
        /// 导入数据
        /// 此过程中会判定是否需要按年导入，根据标志为区分
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="SystemID"></param>
        /// <param name="Cid"></param>
        /// <param name="Pid"></param>
        /// <param name="FilePath"></param>
        public void XML2DB(string NodeID, string SystemID, string Cid, string Pid, string FilePath,
            bool egnoranceNode, bool isObbevik, MyDataSource ds, int fileLength)
        {
            // Runs the import in two modes chosen by whether the archive contains
            // Stat_isReturnDataByYear. The normal mode replaces the whole period for Pid. The
            // by-year mode replaces the units of Pid with the archive's units and their per-unit
            // data. On success nothing is returned; every validation failure throws with
            // Data["MyErr"] set.
            Exception se = new Exception();
            // Set to true only when the archive's nodes do not include NodeID and the caller
            // passed egnoranceNode. It then changes how submit relations and period links are
            // written.
            bool attachToCurrentNode = false;
            // A non-zip upload is deleted from disk before the error is raised, so the caller must
            // upload it again.
            if (!FilePath.EndsWith(".zip"))
            {
                //表示不是.zip文件;
                File.Delete(FilePath);
                se.Data["MyErr"] = "解压文件失败,请检查文件是否正确！";
                throw se;
            }
            Hashtable sht = null;
            string tmpPath = FilePath.Replace(".zip", "");

            try
            {
                // UnZipFile can substitute another file in the same folder whose size is within 10
                // bytes of fileLength when FilePath does not exist.
                sht = UnZipFile(FilePath, tmpPath, fileLength);
            }
            catch (Exception se1)
            {
                string Err = se1.Data["MyErr"] + "";
                if (Err == "")
                {
                    se.Data["MyErr"] = "解压缩文件时产生错误,请检查UnZipFile方法";
                }
                // The original exception is rethrown, so the caller sees the MyErr text that UnZip
                // or UnZipFile put on it.
                throw se1;
            }

            // Presence of the Stat_isReturnDataByYear entry selects the by-year branch further
            // down; this branch handles a full period archive.
            if (sht["Stat_isReturnDataByYear"] == null)//不是按年的数据
            {
                // An archive that contains an A01 entry is rejected as not being a report data
                // backup.
                if (sht["A01"] != null)
                {
                    se.Data["MyErr"] = "这不是统计报表数据备份文件！";
                    throw se;
                }

                if (sht["Stat_RptPeriodsCatalog_R"] == null)
                {
                    se.Data["MyErr"] = "解压文件失败,请检查文件[Stat_RptPeriodsCatalog_R]是否正确！";
                    throw se;
                }
                DBTable sdb = (DBTable)sht["Stat_RptPeriodsCatalog_R"];
                string cid = sdb.dt.Rows[0][1].ToString();
                // The Cid stored in the archive always wins over the argument, and Pid is then
                // looked up again from NodeID, SystemID and that Cid. Every later step therefore
                // works on the archive's own period.
                if (Cid != cid)
                {
                    Cid = cid;
                }
                Pid = SysUtil.GetPidByCid(NodeID, SystemID, Cid, ds);
                //首先备份该期数数据
                try
                {
                    string selSql = "select name from stat_rptcatalog where Cid='{0}'";
                    // SqlText doubles single quotes, so a Cid containing O'x is sent as 'O''x'.
                    selSql = string.Format(selSql, SqlText(Cid));
                    string rptName = Convert.ToString(DataSource.ExecuteScalar(selSql));
                    DataBakFilePath = DataBak.MakeZipFile(NodeID, SystemID, Pid, rptName);
                }
                catch (Exception)
                { 
                }

                if (sht["Stat_RptUnits_Periods_R"] == null)
                {
                    se.Data["MyErr"] = "解压文件失败,请检查文件[Stat_RptUnits_Periods_R]是否正确！";
                    throw se;
                }
                // Stat_Node is required because the node match below decides whether the data goes
                // under its own node or under the current one.
                DBTable dt = (DBTable)sht["Stat_Node"];
                if (dt == null)
                {
                    se.Data["MyErr"] = "没有备份节点表[Stat_Node]的数据，可能是旧版本的程序，请咨询客服人员升级程序！";
                    throw se;
                }
                DataTable nd = dt.dt;
                // If NodeID is not among the archive's nodes and egnoranceNode is false, the
                // exception is thrown with MyErrType "3". That lets the caller ask the user and
                // call again with egnoranceNode set to true, which makes attachToCurrentNode true.
                if (hasNodeFromXML(nd, NodeID))
                {
                    attachToCurrentNode = false;
                }
                else
                {
                    if (egnoranceNode)
                    {
                        attachToCurrentNode = true;
                    }
                    else
                    {
                        se.Data["MyErr"] = "当前节点与导入节点不一致！是否将导入结点挂到当前结点下？";
                        se.Data["MyErrType"] = "3";
                        throw se;
                    }
                }
                // oldTopUid is found the same way as in GetTopUid but without catching failures.
                // It is later used both to restore Uorder and to let the top unit keep its
                // all-zero parent in Stat_RptUnits_Hiber.
                string oldTopUid = "";
                DBTable TopUnit = (DBTable)sht["Stat_TopUnit"];
                if (TopUnit == null)
                {
                    DBTable Stat_RptUnits_Periods_R = (DBTable)sht["Stat_RptUnits_Periods_R"];
                    DBTable Stat_RptUnits_Hiber = (DBTable)sht["Stat_RptUnits_Hiber"];
                    string fi2 = "nodeid='" + NodeID + "'";
                    string fi3 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                    DataRow[] drs1 = Stat_RptUnits_Periods_R.dt.Select(fi2);
                    DataRow[] drs2 = Stat_RptUnits_Hiber.dt.Select(fi3);
                    oldTopUid = GetTopUidByDataRow(drs1, drs2);

                }
                else
                {
                    try
                    {
                        oldTopUid = TopUnit.dt.Rows[0].ItemArray[0].ToString().ToLower();
                    }
                    catch
                    {
                        DBTable Stat_RptUnits_Periods_R = (DBTable)sht["Stat_RptUnits_Periods_R"];
                        DBTable Stat_RptUnits_Hiber = (DBTable)sht["Stat_RptUnits_Hiber"];
                        string fi2 = "nodeid='" + NodeID + "'";
                        string fi3 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                        DataRow[] drs1 = Stat_RptUnits_Periods_R.dt.Select(fi2);
                        DataRow[] drs2 = Stat_RptUnits_Hiber.dt.Select(fi3);
                        oldTopUid = GetTopUidByDataRow(drs1, drs2);
                    }
                }
                if (oldTopUid == "")
                {
                    se.Data["MyErr"] = "没有读取到备份文件中的最上级单位，请检查备份包！";
                    throw se;
                }

                //获取stat_RptUnits的次序
                string Uorder = Convert.ToString(DataSource.ExecuteScalar(string.Format(@"
                SELECT Uorder FROM Stat_RptUnits 
                WHERE Uid IN ( SELECT Uid FROM Stat_RptUnits_Periods_R WHERE Pid='{0}' AND Uid IN ( SELECT DmCod FROM Stat_RptUnits_Hiber WHERE DmParentCod='00000000-0000-0000-0000-000000000000'))", Pid)));


                // Batch size for the upsert loops: with 120 rows, batches run after rows 50 and
                // 100, and the remaining 20 run after the loop.
                int count = 50;
                int index = 0;
                System.Text.StringBuilder sb = new StringBuilder();
                //首先更新Stat_RptUnits表
                DBTable StatRptUnits = (DBTable)sht["Stat_RptUnits"];
                ArrayList al = new ArrayList();
                string unlist = "";
                index = 0;

                // Each archive unit is turned into an UPDATE or INSERT by getSql, which checks the
                // database when the text is built, not when the batch runs. Every uid is also
                // collected in al, already quote-escaped, for the prune step.
                foreach (DataRow dr in StatRptUnits.dt.Rows)
                {
                    index++;
                    string uid = dr.ItemArray[0].ToString();
                    al.Add(SqlText(uid));
                    string where = " where uid = '" + SqlText(uid) + "'";
                    sb.AppendLine(getSql(StatRptUnits.dt, dr, StatRptUnits.tablename, where));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
                // insertAllUnitData empties all seven Cid-suffixed tables and reloads them from
                // the archive. A non-empty return is its exception message, raised here as MyErr.
                string err = insertAllUnitData(ds, sht, Cid);
                if (err != "")
                {
                    se.Data["MyErr"] = err;
                    throw se;
                }
                // With uids a and b, unlist is "a','b", and the surrounding quotes in the SQL make
                // it ('a','b'). An archive with no units gives ('').
                unlist = string.Join("','", (string[])al.ToArray(typeof(string)));
                // Units linked to Pid, and units that submit to them, are deleted unless they were
                // in the archive. This keeps the units just written and drops the ones the backup
                // no longer has.
                ds.ExecuteNonQuery(string.Format(@"
                DELETE FROM Stat_RptUnits WHERE Uid IN (
                    SELECT Uid FROM Stat_RptUnits_Periods_R WHERE Pid='{0}'
                    UNION
                    SELECT DISTINCT Uid FROM Stat_RptUnitSubmit
                    WHERE submitUid IN (SELECT Uid FROM Stat_RptUnits_Periods_R
                    WHERE Pid='{0}'))
                AND Uid NOT IN ('{1}')", Pid, unlist));

                //还原Uorder
                if (Uorder != "")
                    ds.ExecuteNonQuery(string.Format(@"UPDATE stat_RptUnits SET Uorder='{0}' WHERE Uid='{1}'  ", SqlText(Uorder), SqlText(oldTopUid)));

                // When the import is attached under the current node, no Stat_RptUnitSubmit rows
                // are written at all.
                if (attachToCurrentNode)
                {
                }else
                {
                if (!isObbevik)//当是自上级导入时，不需要导入Stat_RptUnitSubmit
                    {
                        StringBuilder sbUnitSubmit = new StringBuilder();
                        // Existing submit rows for the archive's units are removed first, so
                        // relations absent from the backup do not survive.
                        ds.ExecuteNonQuery("DELETE FROM Stat_RptUnitSubmit WHERE Uid IN ('" + unlist + "')");
                        DBTable StatRptUnitSubmit = (DBTable)sht["Stat_RptUnitSubmit"];
                        index = 0;
                        foreach (DataRow dr in StatRptUnitSubmit.dt.Rows)
                        {
                            index++;
                            // A submit row is matched on its columns 0, 1 and 5, as Uid, submitUid
                            // and Tid, before getSql decides whether to update or insert.
                            string where = " where Uid = '" + SqlText(dr.ItemArray[0]) + "' and submitUid = '" + SqlText(dr.ItemArray[1]) + "' and Tid = '" + SqlText(dr.ItemArray[5]) + "'";
                            sbUnitSubmit.AppendLine(getSql(StatRptUnitSubmit.dt, dr, StatRptUnitSubmit.tablename, where));
                            if (index % count == 0)
                            {
                                if (sbUnitSubmit.Length > 0)
                                {
                                    ds.ExecuteNonQuery(sbUnitSubmit.ToString());
                                    sbUnitSubmit = new StringBuilder();
                                }
                            }
                        }
                        if (sbUnitSubmit.Length > 0)
                        {
                            ds.ExecuteNonQuery(sbUnitSubmit.ToString());
                            sbUnitSubmit = new StringBuilder();
                        }
                    }

                }
                //Stat_RptUnitRptRelate
                StringBuilder Stat_RptUnitRptRelate = new StringBuilder();
                // Report relations are upserted in every mode, matched on columns 0 and 3 as uid
                // and Tid, in batches of 50.
                DBTable StatRptUnitRptRelate = (DBTable)sht["Stat_RptUnitRptRelate"];
                index = 0;
                foreach (DataRow dr in StatRptUnitRptRelate.dt.Rows)
                {
                    index++;
                    string where = " where uid = '" + SqlText(dr.ItemArray[0]) + "' and Tid = '" + SqlText(dr.ItemArray[3]) + "'";
                    Stat_RptUnitRptRelate.AppendLine(getSql(StatRptUnitRptRelate.dt, dr, StatRptUnitRptRelate.tablename, where));
                    if (index % count == 0)
                    {
                        if (Stat_RptUnitRptRelate.Length > 0)
                        {
                            ds.ExecuteNonQuery(Stat_RptUnitRptRelate.ToString());
                            Stat_RptUnitRptRelate = new StringBuilder();
                        }
                    }
                }
                if (Stat_RptUnitRptRelate.Length > 0)
                {
                    ds.ExecuteNonQuery(Stat_RptUnitRptRelate.ToString());
                    Stat_RptUnitRptRelate = new StringBuilder();
                }

                //更新Stat_RptUnits_Periods_R
                string need = "";
                string Uid = "";
                // In the attached case the period links are built from Stat_RptUnits_Periods_R
                // when both tables have the same row count, so each row's own Pid is also matched.
                // Otherwise they are built from Stat_RptUnits, with only the target Pid.
                if (attachToCurrentNode)
                {
                    DBTable Stat_RptUnits_Periods_R = (DBTable)sht["Stat_RptUnits_Periods_R"];
                    DBTable Stat_RptUnits = (DBTable)sht["Stat_RptUnits"];
                    StringBuilder UnitPeriodR = new StringBuilder();
                    if (Stat_RptUnits.dt.Rows.Count == Stat_RptUnits_Periods_R.dt.Rows.Count)
                    {
                        index = 0;
                        foreach (DataRow dr in Stat_RptUnits_Periods_R.dt.Rows)
                        {
                            index++;
                            Uid = SqlText(dr.ItemArray[0]);
                            // The COUNT guard wraps the whole IF/ELSE that follows, so a unit
                            // already linked to any Pid gets no statement at all, and a new one is
                            // inserted under Pid and NodeID.
                            UnitPeriodR.AppendLine("IF (SELECT COUNT(1) FROM Stat_RptUnits_Periods_R WHERE Uid='" + Uid + "') = 0 ");
                            // Format argument {3} is the Pid stored in the archive row, and {1} is
                            // the target Pid, so a link is found under either period.
                            UnitPeriodR.AppendLine(string.Format(@"
                            IF NOT EXISTS(SELECT 1 FROM [Stat_RptUnits_Periods_R] WHERE Uid = '{0}' AND Pid IN( '{3}','{1}'))
	                            INSERT INTO [Stat_RptUnits_Periods_R] (Uid, Pid, NodeId) VALUES ('{0}','{1}','{2}')
                            ELSE 
	                            UPDATE [Stat_RptUnits_Periods_R] SET Uid='{0}',Pid='{1}',NodeId='{2}' WHERE Uid = '{0}' AND Pid IN( '{3}','{1}') ", Uid, Pid, NodeID, SqlText(dr.ItemArray[1])));
                            if (index % count == 0)
                            {
                                if (UnitPeriodR.Length > 0)
                                {
                                    ds.ExecuteNonQuery(UnitPeriodR.ToString());
                                    UnitPeriodR = new StringBuilder();
                                }
                            }

                        }
                        if (UnitPeriodR.Length > 0)
                        {
                            ds.ExecuteNonQuery(UnitPeriodR.ToString());
                            UnitPeriodR = new StringBuilder();
                        }
                    }
                    else
                    {
                        index = 0;
                        foreach (DataRow dr in Stat_RptUnits.dt.Rows)
                        {
                            index++;
                            Uid = SqlText(dr.ItemArray[0]);
                            UnitPeriodR.AppendLine("IF (SELECT COUNT(1) FROM Stat_RptUnits_Periods_R WHERE Uid='" + Uid + "') = 0 ");
                            UnitPeriodR.AppendLine(string.Format(@"
                                    IF(NOT EXISTS(SELECT * FROM [Stat_RptUnits_Periods_R] WHERE Uid = '{0}' AND Pid IN( '{1}'))) 
	                                    INSERT INTO [Stat_RptUnits_Periods_R] (Uid, Pid, NodeId) VALUES('{0}','{1}','{2}')
                                    ELSE 
	                                    UPDATE [Stat_RptUnits_Periods_R] SET Uid='{0}',Pid='{1}',NodeId='{2}' WHERE Uid = '{0}' AND Pid IN( '{1}') ", Uid, Pid, NodeID));

                            if (index % count == 0)
                            {
                                if (UnitPeriodR.Length > 0)
                                {
                                    ds.ExecuteNonQuery(UnitPeriodR.ToString());
                                    UnitPeriodR = new StringBuilder();
                                }
                            }
                        }
                        if (UnitPeriodR.Length > 0)
                        {
                            ds.ExecuteNonQuery(UnitPeriodR.ToString());
                            UnitPeriodR = new StringBuilder();
                        }
                    }
                }
                else
                {
                    // In the non-attached case each archive link is sent as its own batch. It
                    // takes the Pid that Stat_RptNodePeriods gives for the row's node and Cid,
                    // falling back to the current NodeID, and inserts only if such a Pid exists
                    // and the unit has no link yet.
                    DBTable Stat_RptUnits_Periods_R = (DBTable)sht["Stat_RptUnits_Periods_R"];
                    StringBuilder UnitPeriodR = new StringBuilder();
                    foreach (DataRow dr in Stat_RptUnits_Periods_R.dt.Rows)
                    {
                        Uid = SqlText(dr.ItemArray[0]);
                        string nodeID = SqlText(dr.ItemArray[2]);
                        string bPid = dr.ItemArray[1].ToString();
                        // A fresh builder per row is needed because DECLARE @PID cannot appear
                        // twice in one batch.
                        UnitPeriodR = new StringBuilder();
                        UnitPeriodR.AppendLine("DECLARE @PID UNIQUEIDENTIFIER");
                        UnitPeriodR.AppendLine("IF NOT EXISTS (SELECT 1 FROM Stat_RptUnits_Periods_R WHERE Uid='" + Uid + "')");
                        UnitPeriodR.AppendLine("BEGIN");
                        UnitPeriodR.AppendLine("SET @PID = NULL");
                        UnitPeriodR.AppendLine(string.Format("SELECT @PID = Pid FROM Stat_RptNodePeriods WHERE NodeId='{0}' AND Pid IN  (SELECT Pid FROM Stat_RptPeriodsCatalog_R WHERE Cid='{1}')", nodeID, SqlText(Cid)));
                        UnitPeriodR.AppendLine("IF @PID IS NULL");
                        UnitPeriodR.AppendLine(string.Format(@"SELECT @PID = Pid FROM Stat_RptNodePeriods WHERE NodeId='{0}' AND Pid IN  (SELECT Pid FROM Stat_RptPeriodsCatalog_R WHERE Cid='{1}')", NodeID, SqlText(Cid)));
                        UnitPeriodR.AppendLine("IF @PID IS NOT NULL");
                        UnitPeriodR.AppendLine("IF EXISTS (SELECT 1 FROM Stat_RptNodePeriods WHERE Pid = @PID)");
                        // The inserted row keeps the node id from the archive row, even when @PID
                        // came from the current NodeID fallback.
                        UnitPeriodR.AppendLine(string.Format("Insert into Stat_RptUnits_Periods_R (Uid,Pid,NodeID) values ('{0}', @PID,'{1}')", Uid, nodeID));
                        UnitPeriodR.AppendLine("END");
                        ds.ExecuteNonQuery(UnitPeriodR.ToString());
                    }
                }

                //Stat_RptUnits_Hiber
                DataSource.ExecuteNonQuery(string.Format(@"
                DELETE FROM dbo.Stat_RptUnits_Hiber WHERE DmCod IN (
                    SELECT DISTINCT Uid FROM Stat_RptUnits_Periods_R WHERE Pid='{0}' UNION 
                    SELECT DISTINCT Uid FROM Stat_RptUnitSubmit WHERE submitUid IN (SELECT Uid FROM Stat_RptUnits_Periods_R WHERE Pid='{0}'))", Pid));

                DBTable unitsHiber = (DBTable)sht["Stat_RptUnits_Hiber"];
                foreach (DataRow dr in unitsHiber.dt.Rows)
                {

                    string DmCod = SqlText(dr.ItemArray[0]);
                    string DmParentCod = SqlText(dr.ItemArray[1]);
                    StringBuilder Stat_RptUnits_Hiber2 = new StringBuilder();
                    // A hierarchy row is written only if that DmCod and DmParentCod pair is
                    // absent. For the all-zero parent this is allowed when DmCod equals oldTopUid,
                    // or when the unit has no link under NodeID. For any other parent it is
                    // allowed only when parent and child differ. Example: DmCod u1 with parent u1
                    // is skipped. IF @canUpdate = 1 governs the single UPDATE or INSERT statement
                    // that getSql appends.
                    Stat_RptUnits_Hiber2.AppendLine(string.Format(@"
                    DECLARE @canUpdate BIT
                    SET @canUpdate = 0
                    IF NOT EXISTS (SELECT 1 FROM Stat_RptUnits_Hiber WHERE DmCod = '{0}' AND DmParentCod = '{1}')
                    BEGIN
	                    IF '{1}' = '00000000-0000-0000-0000-000000000000'
	                    BEGIN
		                    IF LOWER('{0}') = LOWER('{3}')
			                    SET @canUpdate = 1
		                    ELSE
			                    IF NOT EXISTS (SELECT 1 FROM Stat_RptUnits_Periods_R WHERE Uid = '{0}' AND NodeId='{2}')
				                    SET @canUpdate = 1
	                    END
	                    ELSE
	                    BEGIN
		                    IF LOWER('{1}') <> LOWER('{0}')
			                    SET @canUpdate = 1
	                    END
                    END
                    IF @canUpdate = 1", DmCod, DmParentCod, NodeID, SqlText(oldTopUid)));
                    string where = " where DmCod = '" + DmCod + "' and DmParentCod = '" + DmParentCod + "'";
                    Stat_RptUnits_Hiber2.AppendLine(getSql(unitsHiber.dt, dr, unitsHiber.tablename, where));
                    ds.ExecuteNonQuery(Stat_RptUnits_Hiber2.ToString());
                }

                //分组统计--分组单位挂节点
                string unit = "";
                // Group units are optional in the archive; if the entry is missing, group
                // hierarchy is left as it is.
                DBTable group = (DBTable)sht["Stat_RptGrpUnits_Hiber"];
                if (group != null)
                {
                    foreach (DataRow dr in group.dt.Rows)
                    {
                        StringBuilder sb3 = new StringBuilder();
                        string DmCod = SqlText(dr.ItemArray[0]);
                        // unit collects the quoted list "'a','b'," and its trailing comma is cut
                        // after the loop.
                        unit = unit + "'" + DmCod + "',";
                        string DmParentCod = SqlText(dr.ItemArray[1]);
                        // The NOT EXISTS guard makes existing group pairs untouched, so only new
                        // pairs are inserted.
                        sb3.AppendLine("IF NOT EXISTS (SELECT 1 FROM Stat_RptGrpUnits_Hiber WHERE DmCod='" + DmCod + "' AND DmParentCod='" + DmParentCod + "')");
                        string where = " where DmCod = '" + DmCod + "' and DmParentCod = '" + DmParentCod + "'";
                        sb3.AppendLine(getSql(group.dt, dr, group.tablename, where));
                        ds.ExecuteNonQuery(sb3.ToString());
                    }

                    if (unit != "")
                    {
                        unit = unit.Substring(0, unit.Length - 1);
                        // Group rows for the archive's units whose DmCod is not among the imported
                        // group codes are removed. The archive's groups are kept, and the others
                        // are dropped.
                        string sqld = "DELETE FROM Stat_RptGrpUnits_Hiber WHERE DmCod IN ('" + unlist + "') AND DmCod NOT IN (" + unit + ")";
                        DataSource.ExecuteNonQuery(sqld);//老结点的删掉，新结点的添加上
                    }
                }
            }
            else
            {
                // The by-year branch: the first cell of Stat_isReturnDataByYear names the unit
                // that becomes the parentless top of the imported hierarchy.
                DBTable sdb = (DBTable)sht["Stat_isReturnDataByYear"];
                string need = sdb.dt.Rows[0][0].ToString();//按年备份的数据中stat_RptUnits的Uid，该Uid很重要
                string sqlString = @"SELECT TOP 1 Uid FROM Stat_RptUnits_Periods_R WHERE Pid='{0}' AND Uid IN ( SELECT DmCod FROM Stat_RptUnits_Hiber WHERE DmParentCod='00000000-0000-0000-0000-000000000000')";
                sqlString = string.Format(sqlString, Pid);
                string oldTopUid = Convert.ToString(DataSource.ExecuteScalar(sqlString));
                //删除指定年份的设置单位下数据，相关stat_RptUnits_Hiber的数据
                sqlString = "DELETE FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R WHERE Pid='{0}' UNION SELECT DISTINCT Uid FROM Stat_RptUnitSubmit WHERE submitUid IN (SELECT Uid FROM Stat_RptUnits_Periods_R WHERE Pid='{0}'))";
                sqlString = string.Format(sqlString, Pid);
                ds.ExecuteNonQuery(sqlString);
                DBTable Stat_RptUnits = (DBTable)sht["Stat_RptUnits"];
                // For each unit, its row is upserted and then insertUnit replaces that unit's rows
                // in the Cid-suffixed tables. The first error message stops the import with that
                // text as MyErr.
                foreach (DataRow dr in Stat_RptUnits.dt.Rows)
                {
                    string uid = dr.ItemArray[0].ToString();
                    string where = " where uid = '" + SqlText(uid) + "'";
                    //插入新的数据;
                    string sql = getSql(Stat_RptUnits.dt, dr, Stat_RptUnits.tablename, where);
                    ds.ExecuteNonQuery(sql);
                    string err = insertUnit(sht, uid, Cid, ds);
                    if (err != "")
                    {
                        se.Data["MyErr"] = err;
                        throw se;
                    }
                }
                DBTable Stat_RptUnits_Hiber = (DBTable)sht["Stat_RptUnits_Hiber"];
                // Hierarchy rows from the archive are upserted one statement at a time, matched on
                // DmCod and DmParentCod.
                foreach (DataRow dr in Stat_RptUnits_Hiber.dt.Rows)
                {
                    string DmCod = dr.ItemArray[0].ToString();
                    string DmParentCod = dr.ItemArray[1].ToString();
                    string where = " where DmCod = '{0}' and DmParentCod='{1}'";
                    where = string.Format(where, SqlText(DmCod), SqlText(DmParentCod));
                    string sql = getSql(Stat_RptUnits_Hiber.dt, dr, Stat_RptUnits_Hiber.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
                //更新Stat_RptUnits_Hiber，上级单位
                sqlString = "delete from Stat_RptUnits_Hiber where DmCod='{0}' and DmParentCod='00000000-0000-0000-0000-000000000000' "
                + "insert into Stat_RptUnits_Hiber(DmCod,DmParentCod,DmParentLev) select '{0}','00000000-0000-0000-0000-000000000000',0";
                sqlString = string.Format(sqlString, SqlText(need));
                ds.ExecuteNonQuery(sqlString);

                //Stat_RptUnitRptRelate
                DBTable Stat_RptUnitRptRelate = (DBTable)sht["Stat_RptUnitRptRelate"];
                foreach (DataRow dr in Stat_RptUnitRptRelate.dt.Rows)
                {
                    string where = " where uid = '" + SqlText(dr.ItemArray[0]) + "' and Tid = '" + SqlText(dr.ItemArray[3]) + "'";
                    string sql = getSql(Stat_RptUnitRptRelate.dt, dr, Stat_RptUnitRptRelate.tablename, where);
                    ds.ExecuteNonQuery(sql);

                }
                //set PID
                sqlString = "delete from stat_RptUnits_Periods_R where pid='{0}' and nodeid='{1}'";
                sqlString = string.Format(sqlString, Pid, NodeID);
                ds.ExecuteNonQuery(sqlString);
                foreach (DataRow dr in Stat_RptUnits.dt.Rows)
                {
                    sqlString = "delete from stat_RptUnits_Periods_R where uid='{0}' "
                   + "insert into Stat_RptUnits_Periods_R(uid,pid,nodeid) select '{0}','{1}','{2}'";
                    string uid = dr.ItemArray[0].ToString();
                    sqlString = string.Format(sqlString, SqlText(uid), Pid, NodeID);
                    ds.ExecuteNonQuery(sqlString);
                }
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted SQL literal by doubling single quotes: O'k becomes
        /// O''k. Null and DBNull both convert to an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Brackets an identifier and doubles any closing bracket, so a]b becomes [a]]b].
        /// </summary>
        private static string SqlName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Queries the database immediately to see whether a row matching whereSql exists. It then
        /// returns an UPDATE of every column with whereSql appended, or an INSERT, in which case
        /// whereSql is not used. Only the SQL text is returned; the caller executes it.
        /// </summary>
        public string getSql(DataTable table, DataRow row, string tablename, string whereSql)
        {
            if (DataSource.ExecuteQuery("SELECT 1 FROM " + SqlName(tablename) + " " + whereSql).Rows.Count > 0)
            {
                return updateRow(table, row, tablename) + whereSql;
            }
            else
            {
                return insertRow(table, row, tablename);
            }
        }

        /// <summary>
        /// Unlike getSql, this makes no query: it always returns a DELETE for whereSql followed by
        /// an INSERT of the row.
        /// </summary>
        public string insertSql(DataTable table, DataRow row, string tablename, string whereSql)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("DELETE FROM " + SqlName(tablename) + " " + whereSql);
            sql.AppendLine(insertRow(table, row, tablename));
            return sql.ToString();
        }

        /// <summary>
        /// Lists the table's columns by Caption and writes each value as a quoted string or NULL.
        /// For example, values (1, DBNull, "O'k") become VALUES ('1',NULL,'O''k'). Type conversion
        /// is left to the database.
        /// </summary>
        public string insertRow(DataTable table, DataRow row, string tablename)
        {
            string sql = "INSERT INTO " + SqlName(tablename) + "(";
            for (int i = 0; i < table.Columns.Count; i++)
            {
                sql += SqlName(table.Columns[i].Caption) + ",";
            }
            sql = sql.TrimEnd(',');
            sql += ") VALUES (";
            for (int i = 0; i < row.ItemArray.Length; i++)
            {
                // DBNull is tested by type name here and with "is" in updateRow; both send SQL
                // NULL rather than an empty string.
                if (row.ItemArray[i].GetType().Name == "DBNull")
                {
                    sql += "NULL,";
                    continue;
                }
                // Empty and non-empty values both end up quoted; the branch only saves the escape
                // step for the empty case.
                if (row.ItemArray[i] + "" != "")
                {
                    sql += "'" + row.ItemArray[i].ToString().Replace("'", "''") + "',";
                }
                else
                {
                    sql += "'',";
                }
            }
            // The last character is always a trailing comma after the value loop, so cutting it
            // closes the list before the ") ".
            sql = sql.Substring(0, sql.Length - 1);
            sql += ") ";
            return sql;
        }

        /// <summary>
        /// Builds SET clauses for every column, key columns included, and ends without a WHERE;
        /// getSql appends the condition. A row (u1, NULL) gives UPDATE [t] SET [Uid] ='u1',[Name] =
        /// NULL.
        /// </summary>
        public string updateRow(DataTable table, DataRow row, string tablename)
        {
            string sql = "UPDATE " + SqlName(tablename) + " SET ";
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // The column count comes from the table and the values from the row; both come
                // from the same DataTable, so the indexes line up.
                if (row.ItemArray[i] is DBNull)
                {
                    sql += SqlName(table.Columns[i].Caption) + " = NULL ,";
                }
                else if (row.ItemArray[i] + "" == "" || (row.ItemArray[i] + "").Length == 0)
                {
                    sql += SqlName(table.Columns[i].Caption) + " = '' ,";
                }
                else
                {
                    sql += SqlName(table.Columns[i].Caption) + " ='" + row.ItemArray[i].ToString().Replace("'", "''") + "',";
                }
            }
            sql = sql.Substring(0, sql.Length - 1);
            return sql;
        }

        /// <summary>
        /// 插入单位的所有数据
        /// </summary>
        /// <param name="table"></param>
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public string insertUnit(Hashtable table, string uid, string cid, MyDataSource ds)
        {
            // Clears and reloads one unit's rows in the seven Cid-suffixed tables, then upserts
            // its Stat_RptCompareUnit rows. It returns "" on success or the first exception's
            // message. Statements already executed before a failure stay executed, because the
            // message is the only failure signal.
            int count = 200;
            int index = 0;
            StringBuilder sb = new StringBuilder();
            try
            {
                // The seven deletes run as one batch before any insert, so the archive's rows
                // never meet older copies for this uid.
                sb.AppendLine("DELETE FROM " + SqlName("stat_RptCheckInfo" + cid) + " WHERE uid='" + SqlText(uid) + "'");
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptCheckState" + cid) + " WHERE uid='" + SqlText(uid) + "'");
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptComment" + cid) + " WHERE uid='" + SqlText(uid) + "'");
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptData" + cid) + " WHERE uid='" + SqlText(uid) + "'");
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptPostil" + cid) + " WHERE uid='" + SqlText(uid) + "'");
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptFeedbackInfo" + cid) + " WHERE uid='" + SqlText(uid) + "'");
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptTemplatesExpData" + cid) + " WHERE uid='" + SqlText(uid) + "'");
                ds.ExecuteNonQuery(sb.ToString());
                sb = new StringBuilder();
                index = 0;
                // Table names are formed by appending Cid, so Cid "X" looks up
                // "Stat_RptCheckInfoX". A missing entry yields null, and the resulting exception
                // comes back as the returned message.
                DBTable CheckInfo = (DBTable)table["Stat_RptCheckInfo" + cid];
                // Only the rows of this uid are inserted, in batches of 200 via insertRow, without
                // an existence check, since the delete above already removed them.
                foreach (DataRow dr in CheckInfo.dt.Select("uid = '" + SqlText(uid) + "'"))
                {
                    index++;
                    sb.AppendLine(insertRow(CheckInfo.dt, dr, CheckInfo.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }

                index = 0;
                DBTable CheckState = (DBTable)table["Stat_RptCheckState" + cid];
                foreach (DataRow dr in CheckState.dt.Select("uid = '" + SqlText(uid) + "'"))
                {
                    index++;
                    sb.AppendLine(insertRow(CheckState.dt, dr, CheckState.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }

                index = 0;
                DBTable Comment = (DBTable)table["Stat_RptComment" + cid];
                foreach (DataRow dr in Comment.dt.Select("uid = '" + SqlText(uid) + "'"))
                {
                    index++;
                    sb.AppendLine(insertRow(Comment.dt, dr, Comment.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }

                index = 0;
                DBTable Data = (DBTable)table["Stat_RptData" + cid];
                foreach (DataRow dr in Data.dt.Select("uid = '" + SqlText(uid) + "'"))
                {
                    index++;
                    sb.AppendLine(insertRow(Data.dt, dr, Data.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }

                index = 0;
                DBTable Postil = (DBTable)table["Stat_RptPostil" + cid];
                foreach (DataRow dr in Postil.dt.Select("uid = '" + SqlText(uid) + "'"))
                {
                    index++;
                    sb.AppendLine(insertRow(Postil.dt, dr, Postil.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }

                index = 0;
                DBTable FeedbackInfo = (DBTable)table["Stat_RptFeedbackInfo" + cid];
                foreach (DataRow dr in FeedbackInfo.dt.Select("uid = '" + SqlText(uid) + "'"))
                {
                    index++;
                    sb.AppendLine(insertRow(FeedbackInfo.dt, dr, FeedbackInfo.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }


                index = 0;
                DBTable ExpData = (DBTable)table["Stat_RptTemplatesExpData" + cid];
                foreach (DataRow dr in ExpData.dt.Select("uid = '" + SqlText(uid) + "'"))
                {
                    index++;
                    sb.AppendLine(insertRow(ExpData.dt, dr, ExpData.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }

                // Compare-unit rows are matched on their first three columns as Pid, Cid and Uid.
                // Each is sent as its own getSql upsert, so no batching applies here.
                DBTable CompareUnit = (DBTable)table["Stat_RptCompareUnit"];
                foreach (DataRow dr in CompareUnit.dt.Select("Uid = '" + SqlText(uid) + "'"))
                {
                    string sqlwhere = string.Format("WHERE Pid = '{0}' AND Cid = '{1}' AND Uid = '{2}'",
                        SqlText(dr.ItemArray[0]), SqlText(dr.ItemArray[1]), SqlText(dr.ItemArray[2]));
                    ds.ExecuteNonQuery(getSql(CompareUnit.dt, dr, CompareUnit.tablename,sqlwhere));
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// Like insertUnit but for every unit at once. It empties each Cid-suffixed table entirely,
        /// inserts all archive rows in batches of 200, and returns "" or the exception message.
        /// </summary>
        public string insertAllUnitData(MyDataSource ds, Hashtable table, string cid)
        {
            int count = 200;
            int index = 0;
            StringBuilder sb = new StringBuilder();
            try
            {
                // These deletes have no WHERE clause, so any unit missing from the archive loses
                // its data in these tables.
                sb.AppendLine("DELETE FROM " + SqlName("stat_RptCheckInfo" + cid));
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptCheckState" + cid));
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptComment" + cid));
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptData" + cid));
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptPostil" + cid));
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptFeedbackInfo" + cid));
                sb.AppendLine("DELETE FROM " + SqlName("Stat_RptTemplatesExpData" + cid));
                ds.ExecuteNonQuery(sb.ToString());
                sb = new StringBuilder();
                index = 0;
                DBTable CheckInfo = (DBTable)table["Stat_RptCheckInfo" + cid];
                foreach (DataRow dr in CheckInfo.dt.Rows)
                {
                    index++;
                    sb.AppendLine(insertRow(CheckInfo.dt, dr, CheckInfo.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
                index = 0;
                DBTable CheckState = (DBTable)table["Stat_RptCheckState" + cid];
                foreach (DataRow dr in CheckState.dt.Rows)
                {
                    index++;
                    sb.AppendLine(insertRow(CheckState.dt, dr, CheckState.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
                index = 0;
                DBTable Comment = (DBTable)table["Stat_RptComment" + cid];
                foreach (DataRow dr in Comment.dt.Rows)
                {
                    index++;
                    sb.AppendLine(insertRow(Comment.dt, dr, Comment.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
                index = 0;
                DBTable Data = (DBTable)table["Stat_RptData" + cid];
                foreach (DataRow dr in Data.dt.Rows)
                {
                    index++;
                    sb.AppendLine(insertRow(Data.dt, dr, Data.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
                index = 0;
                DBTable Postil = (DBTable)table["Stat_RptPostil" + cid];
                foreach (DataRow dr in Postil.dt.Rows)
                {
                    index++;
                    sb.AppendLine(insertRow(Postil.dt, dr, Postil.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
                index = 0;
                DBTable FeedbackInfo = (DBTable)table["Stat_RptFeedbackInfo" + cid];
                foreach (DataRow dr in FeedbackInfo.dt.Rows)
                {
                    index++;
                    sb.AppendLine(insertRow(FeedbackInfo.dt, dr, FeedbackInfo.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }


                index = 0;
                DBTable ExpData = (DBTable)table["Stat_RptTemplatesExpData" + cid];
                foreach (DataRow dr in ExpData.dt.Rows)
                {
                    index++;
                    sb.AppendLine(insertRow(ExpData.dt, dr, ExpData.tablename));
                    if (index % count == 0)
                    {
                        if (sb.Length > 0)
                        {
                            ds.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }

                DBTable CompareUnit = (DBTable)table["Stat_RptCompareUnit"];
                foreach (DataRow dr in CompareUnit.dt.Rows)
                {
                    string sqlwhere = string.Format("WHERE Pid = '{0}' AND Cid = '{1}' AND Uid = '{2}'",
                        SqlText(dr.ItemArray[0]), SqlText(dr.ItemArray[1]), SqlText(dr.ItemArray[2]));
                    // Here compare-unit rows use insertSql, so each one is deleted and inserted
                    // again without a prior lookup.
                    ds.ExecuteNonQuery(insertSql(CompareUnit.dt, dr, CompareUnit.tablename, sqlwhere));
                }
                if (sb.Length > 0)
                {
                    ds.ExecuteNonQuery(sb.ToString());
                    sb = new StringBuilder();
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }
        /// <summary>
        /// 解压zip(一堆XML)
        /// </summary>
        /// <param name="ZipFile">要解压的文件名（全路径）</param>
        /// <param name="UnZipFilePath">解压到的文件夹(全路径)</param>
        /// <returns></returns>
        public Hashtable UnZip(string ZipFile, string UnZipFilePath)
        {
            // Writes every entry flattened to its file name into UnZipFilePath, reads each file as
            // XML with its inline schema, and stores the first table as a DBTable. The tables are
            // keyed by file name without ".xml". A later entry with the same file name replaces an
            // earlier one.
            if (File.Exists(ZipFile))
            {
                if (!Directory.Exists(UnZipFilePath))
                    SolraDex.BAP.Util.FileUtil.CreateDirectory(UnZipFilePath);
                // The zip stream is closed only after the loop finishes; every entry is read
                // through this single stream.
                ZipInputStream s = new ZipInputStream(File.OpenRead(ZipFile));
                ZipEntry theEntry;
                Hashtable sht = new Hashtable();
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Path.GetFileName drops folder parts, so "data/Stat_Node.xml" is stored as
                    // "Stat_Node.xml", and directory entries, which give an empty name, are
                    // skipped.
                    string directoryName = Path.GetFileName(theEntry.Name);
                    if (directoryName != string.Empty)
                    {
                        string fileNamePath = Path.Combine(UnZipFilePath, directoryName);
                        FileStream streamWriter = File.Create(fileNamePath);
                        // Copies in 2048-byte chunks until Read returns 0, which marks the end of
                        // the current entry.
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Close();
                        if (File.Exists(fileNamePath))
                        {
                            DataSet ds = new DataSet();
                            XmlReaderSettings settings = new XmlReaderSettings();
                            // DTD processing is prohibited and no resolver is set, so the XML
                            // cannot pull in external entities while it is loaded.
                            settings.DtdProcessing = DtdProcessing.Prohibit;
                            settings.XmlResolver = null;
                            using (XmlReader reader = XmlReader.Create(fileNamePath, settings))
                            {
                                // ReadSchema uses the schema embedded in each file, so column
                                // types and names come from the backup itself.
                                ds.ReadXml(reader, XmlReadMode.ReadSchema);
                            }
                            // Only the first table of each file is used; a file that yields no
                            // table makes Tables[0] throw.
                            DataTable dt = ds.Tables[0];
                            DBTable sdb = new DBTable();
                            sdb.dt = dt;
                            // Every ".xml" in the name is removed, so the key and tablename of
                            // "Stat_Node.xml" are both "Stat_Node".
                            sdb.tablename = directoryName.Replace(".xml", "");
                            sht[directoryName.Replace(".xml", "")] = sdb;
                        }
                    }
                }
                s.Close();
                return sht;
            }
            else
            {
                // A missing archive produces a MyErr message instead of a file exception, so
                // callers can show it directly.
                Exception se = new Exception();
                se.Data["MyErr"] = "虚拟目录下不存在该文件，请将想要还原的文件拷贝到虚拟目录下对应位置再进行恢复";
                throw se;
            }
        }

        public Hashtable UnZipFile(string ZipFile, string UnZipFilePath, int fileLength)
        {
            if (!File.Exists(ZipFile))
            {
                string dirpath = UnZipFilePath.Substring(0, UnZipFilePath.LastIndexOf("\\"));
                ZipFile = GetZipFile(dirpath, fileLength);
                if (ZipFile == "")
                {
                    Exception se = new Exception();
                    se.Data["MyErr"] = "解压缩文件时没有找到该文件";
                    throw se;
                }
            }
            Hashtable sht = UnZip(ZipFile, UnZipFilePath);
            return sht;

        }


        public string GetZipFile(string directoryPath, int fileLength)
        {
            string[] filepaths = Directory.GetFiles(directoryPath);
            foreach (string path in filepaths)
            {
                // Each file is read fully to get its size. A difference under 10 bytes counts as a
                // match, so 1009 bytes matches fileLength 1000 and 1010 does not. The first match
                // in GetFiles order wins.
                if (Math.Abs(File.ReadAllBytes(path).Length - fileLength) < 10)
                {
                    return path;
                }
            }
            return "";
        }

        /// <summary>
        /// 判断单位是否取到的是最上级单位
        /// </summary>
        /// <param name="drs1"></param>
        /// <param name="drs2"></param>
        /// <returns></returns>
        public string GetTopUidByDataRow(DataRow[] drs1, DataRow[] drs2)
        {
            // Returns the first uid in drs1 order that also appears as a DmCod in drs2, compared
            // in lower case. The uid is returned with its original casing, so "AB" in drs1 and
            // "ab" in drs2 give "AB". Empty arrays or no match give "".
            foreach (DataRow dr1 in drs1)
            {
                string nodeUid = dr1.ItemArray[0].ToString();
                foreach (DataRow dr2 in drs2)
                {
                    string DmCode = dr2.ItemArray[0].ToString();
                    if (nodeUid.ToLower() == DmCode.ToLower())
                        return nodeUid;
                }
            }
            return "";
        }

        /// <summary>
        /// 检测节点是否一致
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        public bool hasNodeFromXML(DataTable dt, string NodeID)
        {
            // Compares NodeID with each row's NodeID column in lower case, so "N1" matches "n1".
            // It stops at the first match and is false for an empty table.
            bool rsl = false;
            foreach (DataRow dr in dt.Rows)
            {
                if (NodeID.ToString().ToLower() == dr["NodeID"].ToString().ToLower())
                {
                    rsl = true;
                    break;
                }
            }
            return rsl;
        }

        public string MakeFileFullPath(HttpPostedFile file)
        {
            // Keeps only the last segment after any backslash or slash of the client-sent name, so
            // "C:\a\b.zip" becomes "b.zip". That name is then placed under TemplateZIPPath.
            string fileFullPath = "";
            string userFilePath = file.FileName;
            string[] fileStringArray = userFilePath.Split(new char[] { '\\', '/' });
            string fileNameString = fileStringArray[fileStringArray.Length - 1];
            fileFullPath = System.IO.Path.Combine(StatWebConstant.Instance.TemplateZIPPath, fileNameString);
            return fileFullPath;
        }

        #endregion
    }
}
