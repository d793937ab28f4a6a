using System;
using System.Text;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using ICSharpCode.SharpZipLib.Zip;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;



namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// Action subclass whose Execute is called by the controller with the request, response, form
    /// and mapping; the other public methods take a connection or command from their caller and
    /// never read request state.
    /// </summary>
    class LeadOutTemplateInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Shared across all instances and requests; keys are a table id followed by a 1-based
        /// index (for example "abc1", "abc2") and values are column numbers as text. dealTSTidht
        /// fills it on every DealDataXml call and nothing removes entries, so it only grows or is
        /// rewritten with the same values.
        /// </summary>
        static Hashtable TSTidht = new Hashtable();
        /// <summary>
        /// log4net logger for this type; parse and data errors in the import paths are logged here
        /// instead of being thrown, except in getUnitInfo, which logs and rethrows.
        /// </summary>
        static log4net.ILog log4 = log4net.LogManager.GetLogger(typeof(LeadOutTemplateInfoAction));
        /// <summary>
        /// Runs a fixed export/import round trip: query templates, write them to
        /// Stat_RptTemplates1.xml, zip the XML folder to Template.zip, extract that zip to
        /// XML\UnZip, then append the XML rows to Stat_RptTemplates1. Each step reads files the
        /// previous one wrote, so the order cannot change. Always forwards to "success1"; any I/O
        /// or database exception propagates to the caller.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql = "select * from Stat_RptTemplates";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // WriteXml below serialises the whole DataSet that owns the returned table, so every
            // table in that set ends up in the file, with the DataSet's table names as element
            // names.
            DataSet ds = dt.DataSet;
            int abc = ds.Tables.Count;

            string xmlStr = ds.GetXml();

            // The file name carries the suffix "1" to match the Stat_RptTemplates1 table that
            // UpdateDB fills from it at the end of this method, so the two names must change
            // together.
            string filePath = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\XML\\Stat_RptTemplates1.xml";

            // Any copy left by an earlier request is removed first, so the folder holds only this
            // run's export.
            if (File.Exists(filePath))
                File.Delete(filePath);

            ds.WriteXml(filePath);


            // The archive lives one level above the XML folder it compresses, so it is never
            // packed into itself; an older archive is deleted first so ZipFolder starts with no
            // file at that path.
            string zipFilePath = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\Template.zip";

            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);

            // ServerDir is a static setting on ZipUtil and is assigned right before ZipFolder, so
            // it must stay ahead of that call; every request shares the same static value.
            SolraDex.BAP.Util.ZipUtil.ServerDir = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\XML\\";

            SolraDex.BAP.Util.ZipUtil.ZipFolder(SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\XML", zipFilePath);


            // Extracts the archive just built into XML\UnZip, with every entry flattened to its
            // bare file name (see UnZipFile).
            UnZipFile(SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\Template.zip", SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\XML\\UnZip");

            // The connection is passed closed; SqlDataAdapter.Fill and Update open and close a
            // closed connection themselves, so UpdateDB needs no Open call.
            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            string tablePath = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\XML\\Stat_RptTemplates1.xml";

            // UpdateDB only appends: every exported template row is inserted again on each run,
            // with columns matched by position.
            UpdateDB(conn, "Stat_RptTemplates1", tablePath);



            // Re-reads the target table after the insert; the result is not returned and the
            // request always goes to "success1".
            sql = "select * from Stat_RptTemplates1";
            dt = DataSource.ExecuteQuery(sql);
            DataSet ds1 = dt.DataSet;
            string xmlStr1 = ds1.GetXml();

            return mapping.FindForward("success1");
        }

        /// <summary>
        /// Extracts every file entry of ZipFile into UnZipFilePath; if the archive does not exist
        /// nothing happens. Folder structure inside the archive is discarded, so two entries with
        /// the same file name in different folders end with the later one overwriting the earlier.
        /// </summary>
        public void UnZipFile(string ZipFile, string UnZipFilePath)
        {
            if (File.Exists(ZipFile))
            {
                if (!Directory.Exists(UnZipFilePath))
                {
                    FileUtil.CreateDirectory(UnZipFilePath);
                }

                // ZipInputStream reads entries in order; after GetNextEntry, Read returns only
                // that entry's decompressed bytes and returns 0 at its end, which ends the inner
                // copy loop.
                ZipInputStream s = new ZipInputStream(File.OpenRead(ZipFile));
                ZipEntry theEntry;

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string fileName = Path.GetFileName(theEntry.Name);
                    // Directory entries have names ending in a separator, so GetFileName yields an
                    // empty string and they are skipped instead of being created as files.
                    if (fileName != String.Empty)
                    {
                        string UnZipFullName = UnZipFilePath + "\\" + fileName;
                        // An existing file of the same name is removed so File.Create starts from
                        // an empty file.
                        if (File.Exists(UnZipFullName))
                            File.Delete(UnZipFullName);

                        FileStream streamWriter = File.Create(UnZipFullName);
                        int size = 2048;
                        byte[] data = new byte[2048];

                        // Copies the entry in 2048-byte chunks; each Write uses the count actually
                        // read, so a final partial chunk of, say, 700 bytes writes 700 bytes, not
                        // 2048.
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
                        // Each output file is closed before the next entry is opened; the zip
                        // stream itself is closed after the last entry.
                        streamWriter.Close();
                    }
                }

                s.Close();
            }
        }

        /// <summary>
        /// Appends every row of the first table in the XML file at tablePath to tableName. Target
        /// rows are filled first so the adapter knows the table's columns; the XML values are then
        /// copied by column position into new rows and sent as INSERTs. The XML must have no more
        /// columns than the target, in the same order, or dr[j] throws for the extra index.
        /// </summary>
        public void UpdateDB(SqlConnection conn, string tableName, string tablePath)
        {
            string filePath = tablePath;
            DataSet myds = new DataSet();
            myds.ReadXml(filePath);
            SqlDataAdapter da;
            DataSet ds;
            da = new SqlDataAdapter("select * from " + tableName, conn);
            ds = new DataSet();

            da.Fill(ds, tableName);
            // Creating the SqlCommandBuilder attaches it to the adapter so Update can generate the
            // INSERT statement from the SELECT; it must exist before da.Update is called.
            SqlCommandBuilder cb = new SqlCommandBuilder(da);



            for (int i = 0; i < (myds.Tables[0].Rows.Count); i++)
            {
                DataRow r = myds.Tables[0].Rows[i];
                DataRow dr = ds.Tables[tableName].NewRow();

                for (int j = 0; j < r.Table.Columns.Count; j++)
                {
                    // Copy by ordinal only: the first XML column goes into the first table column
                    // whatever the names are, and the DataRow converts text to the column's type,
                    // so "12" lands as 12 in an int column while unconvertible text throws.
                    dr[j] = r[j];
                }
                ds.Tables[tableName].Rows.Add(dr);
            }


            int cnt1 = ds.Tables[tableName].Rows.Count;
            // Only rows in the Added state are sent, so the filled existing rows produce no
            // statements; Update returns the number of rows inserted.
            int result = da.Update(ds, tableName);
            // Marks the in-memory rows unchanged; the DataSet is local and discarded when the
            // method returns.
            ds.AcceptChanges();
        }

        /// <summary>
        /// Imports rows from the XML at tablePath into tableName inside the transaction already set
        /// on command. For each XML row, existing database rows with the same key are deleted
        /// through command in batches and a copy of the row is queued in updateds; da.Update then
        /// inserts the queued rows, and table-specific statements repair the unit hierarchy
        /// (stat_rptunits_hiber) or the period links and report times (stat_rptunits). curentUid is
        /// the importing unit, curPid and nodeId identify the period entry, and gkdmcod feeds an
        /// extra SET clause.
        /// </summary>
        public void UpdateDB2(SqlConnection conn, SqlCommand command, string tableName, string tablePath, string curentUid, string gkdmcod, string curPid, string nodeId)
        {
            string filePath = tablePath;
            DataSet myds = new DataSet();
            // ReadSchema applies the schema embedded in the file, so the file must carry an inline
            // schema for column types; myds.Tables[0] is the only table used.
            myds.ReadXml(filePath, XmlReadMode.ReadSchema);
            string oldValue = "";
            Hashtable oldValues = new Hashtable();

            SqlDataAdapter da;
            DataSet updateds;
            da = new SqlDataAdapter("select * from " + tableName, conn);
            // The adapter shares the command's transaction so its SELECT can run on a connection
            // that has an open local transaction.
            da.SelectCommand.Transaction = command.Transaction;
            updateds = new DataSet();
            //新上报单位
            ArrayList resultArr = new ArrayList();
            // resultArr collects every DmCod or Uid read from the file; reslut1Arr only collects
            // hierarchy codes whose row carried the literal 00000000-0000-0000-0000-000000000000
            // value. Deletes go out in IN lists of at most 300 keys, and multi-statement batches
            // hold up to 50 statements.
            ArrayList reslut1Arr = new ArrayList();
            //默认的最大表达式，数据库一个Command导出数据的最大条目数
            int iExpressionSQLMaxAmount = 50;
            //、分组每次删除时的Uid的最大个数
            int iUidArrayMaxAmount = 300;
            // A failed Fill is swallowed; updateds then has no table named tableName, and the
            // first access to updateds.Tables[tableName] below throws a NullReferenceException, so
            // the failure still surfaces.
            try
            {
                da.Fill(updateds, tableName);

            }
            catch (Exception ee)
            {
                string eestr = ee.Message;
            }
            SqlCommandBuilder cb = new SqlCommandBuilder(da);

            string increaseSql_expre = "";
            // gkdmcod is appended without quotes or escaping to the UPDATE Stat_RptUnits SET list
            // built for stat_rptunits, so the caller must pass a complete SQL value expression; an
            // empty string adds nothing.
            if (gkdmcod != "")
            {
                increaseSql_expre = ",GKDmcod=" + gkdmcod;
            }
            DataTable myDataTable = myds.Tables[0];

            // Table names are compared case-insensitively; stat_rptunits_hiber and
            // stat_rptcompareunit get their own key handling, and every other table is keyed on
            // Uid.
            if (tableName.ToLower() == "stat_rptunits_hiber")
            {
                #region 处理数据
                StringBuilder sbDelExpreDataHiber = new StringBuilder();
                ArrayList ArrDelExpreDataHiber = new ArrayList();
                for (int i = 0; i < (myDataTable.Rows.Count); i++)
                {

                    DataRow r = myDataTable.Rows[i];
                    DataRow dr = updateds.Tables[tableName].NewRow();
                    // The hierarchy table is keyed on DmCod: each code is escaped into the pending
                    // delete list and also remembered in resultArr for the parent-link pass after
                    // the insert.
                    string uada = r["DmCod"].ToString();

                    ArrDelExpreDataHiber.Add(EscapeSql(uada));

                    //生成填报的单位的Hiber数组
                    resultArr.Add(r["DmCod"]);

                    // When the list reaches 300 codes it is sent as one DELETE ... IN and cleared;
                    // with 650 rows this gives deletes of 300 and 300 here and a final 50 after
                    // the loop. The deletes hit the database at once, while the replacement rows
                    // exist only in updateds until da.Update.
                    if (ArrDelExpreDataHiber.Count % iUidArrayMaxAmount == 0)
                    {
                        if (ArrDelExpreDataHiber.Count > 0)
                        {
                            command.CommandText = string.Format("DELETE FROM stat_rptunits_hiber WHERE DmCod IN ('{0}')", string.Join("','", (string[])ArrDelExpreDataHiber.ToArray(typeof(string))));
                            command.ExecuteNonQuery();
                            ArrDelExpreDataHiber.Clear();
                        }
                    }




                    // Every column value is rewritten the same way, whatever its name: the literal
                    // 00000000-0000-0000-0000-000000000000 becomes curentUid and "0" becomes "1",
                    // except on the row whose DmCod equals curentUid, which keeps its values. With
                    // curentUid U, a row X, 00000000-0000-0000-0000-000000000000, 0 is queued as
                    // X, U, 1.
                    for (int j = 0; j < r.Table.Columns.Count; j++)//列数
                    {
                        string dd = r[j].ToString();
                        if ("00000000-0000-0000-0000-000000000000" == dd)
                        {
                            DataRow[] drs = myDataTable.Select("dmcod = '" + r["Dmcod"] + "'");

                            // A row is added to reslut1Arr once for each column holding that
                            // literal, so a row with two such columns appears twice; the repeat
                            // only duplicates a value in the IN list built later.
                            reslut1Arr.Add(r["Dmcod"]);

                            if (r["Dmcod"].ToString() != curentUid)
                            {
                                dr[j] = curentUid;

                            }
                            else
                            {
                                dr[j] = dd;
                            }
                        }
                        else if ("0" == dd)
                        {
                            //第一级
                            if (r["Dmcod"].ToString() != curentUid)
                            {
                                dr[j] = "1";
                            }
                            else
                            {
                                dr[j] = dd;
                            }
                        }
                        else
                        {
                            dr[j] = dd;
                        }
                    }
                    // NewRow rows are added in the Added state, which is what makes da.Update
                    // insert them.
                    updateds.Tables[tableName].Rows.Add(dr);
                }

                // Sends the remaining codes, fewer than 300, that did not fill a whole batch.
                if (ArrDelExpreDataHiber.Count > 0)
                {
                    command.CommandText = string.Format("DELETE FROM stat_rptunits_hiber WHERE DmCod IN ('{0}')", string.Join("','", (string[])ArrDelExpreDataHiber.ToArray(typeof(string))));
                    command.ExecuteNonQuery();
                    ArrDelExpreDataHiber.Clear();
                }
                #endregion

            }
            else if (tableName.ToLower() == "stat_rptcompareunit")
            {

                // Comparison rows are keyed on the Pid, Cid and Uid triple, so one DELETE
                // statement per XML row is built rather than an IN list.
                string strPid = "";
                string strCid = "";
                string strUid = "";

                StringBuilder sbDelExpre = new StringBuilder();
                for (int i = 0; i < (myDataTable.Rows.Count); i++)
                {

                    DataRow r = myDataTable.Rows[i];
                    DataRow dr = updateds.Tables[tableName].NewRow();
                    strPid = r["Pid"].ToString();
                    strCid = r["Cid"].ToString();
                    strUid = r["Uid"].ToString();

                    // With i starting at 0, i % 50 == 0 flushes after rows 0, 50, 100 and so on:
                    // the first batch holds one statement and each later batch 50; the builder is
                    // replaced after every flush.
                    sbDelExpre.AppendLine(string.Format("DELETE FROM dbo.Stat_RptCompareUnit WHERE Pid = '{0}' AND Cid = '{1}' AND Uid = '{2}'", EscapeSql(strPid), EscapeSql(strCid), EscapeSql(strUid)));
                    //测试是否到了默认的表达式数
                    if (i % iExpressionSQLMaxAmount == 0)
                    {
                        if (sbDelExpre.Length > 0)
                        {
                            command.CommandText = sbDelExpre.ToString();
                            command.ExecuteNonQuery();
                        }
                        //重新申明对象
                        sbDelExpre = new StringBuilder();
                    }



                    // Copies a value only when the target column at the same position has a name
                    // containing the source column's name, ignoring case: target "RptUid" takes
                    // source "uid", while a source "Pid" facing target "Cid" is left at the column
                    // default. Names at other positions are never compared.
                    for (int j = 0; j < r.Table.Columns.Count; j++)//列数

                        if (j < dr.Table.Columns.Count && j < r.Table.Columns.Count)
                        {
                            if (dr.Table.Columns[j].ColumnName.ToUpper().Contains(r.Table.Columns[j].ColumnName.ToUpper()))
                            {
                                dr[j] = r[j];
                            }
                        }
                    updateds.Tables[tableName].Rows.Add(dr);
                }


                // Flushes the statements collected since the last multiple of 50.
                if (sbDelExpre.Length > 0)
                {
                    command.CommandText = sbDelExpre.ToString();
                    command.ExecuteNonQuery();
                }


            }
            else
            {
                StringBuilder sbDelExpre = new StringBuilder();
                ArrayList ArrDelExpre = new ArrayList();
                for (int i = 0; i < (myDataTable.Rows.Count); i++)
                {

                    DataRow r = myDataTable.Rows[i];
                    DataRow dr = updateds.Tables[tableName].NewRow();


                    // Every other table must have a Uid column in the XML; the key is read before
                    // any delete so the old state can still be looked up.
                    string uid = r["Uid"].ToString();


                    // For stat_rptunits the unit's RptTime is captured from updateds, which was
                    // filled before any delete ran, so it still holds the pre-import value; an
                    // empty string is stored when the unit is new. These values later decide
                    // whether RptTime or updateRptTime receives the current time.
                    if (tableName.ToLower() == "stat_rptunits")
                    {

                        resultArr.Add(uid);
                        DataTable dtupdateBak = updateds.Tables[tableName];
                        DataRow[] drupdateBak = dtupdateBak.Select("uid='" + uid + "'");
                        if (drupdateBak.Length == 0)
                        {
                            oldValue = "";
                        }
                        else
                        {
                            oldValue = drupdateBak[0]["RptTime"].ToString();
                        }
                        oldValues[uid] = oldValue;

                    }
                    ArrDelExpre.Add(EscapeSql(uid));
                    // Same 300-key batching as the hierarchy branch, but with the table name
                    // placed into the statement.
                    if (ArrDelExpre.Count % iUidArrayMaxAmount == 0)
                    {
                        if (ArrDelExpre.Count > 0)
                        {
                            command.CommandText = string.Format("DELETE FROM {0} WHERE Uid IN ('{1}')", tableName, string.Join("','", (string[])ArrDelExpre.ToArray(typeof(string))));
                            command.ExecuteNonQuery();
                            ArrDelExpre.Clear();
                        }
                    }



                    for (int j = 0; j < r.Table.Columns.Count; j++)//列数

                        if (j < dr.Table.Columns.Count && j < r.Table.Columns.Count)
                        {
                            if (dr.Table.Columns[j].ColumnName.ToUpper().Contains(r.Table.Columns[j].ColumnName.ToUpper()))
                            {
                                dr[j] = r[j];
                            }
                        }
                    updateds.Tables[tableName].Rows.Add(dr);
                }


                // Sends the last partial batch of Uids.
                if (ArrDelExpre.Count > 0)
                {
                    command.CommandText = string.Format("DELETE FROM {0} WHERE Uid IN ('{1}')", tableName, string.Join("','", (string[])ArrDelExpre.ToArray(typeof(string))));
                    command.ExecuteNonQuery();
                    ArrDelExpre.Clear();
                }
            }


            int cnt1 = updateds.Tables[tableName].Rows.Count;
            // Inserts every row queued above through the builder's INSERT command; the deletes
            // already removed older rows with the same keys, so the net effect is a replacement
            // per key.
            int result = da.Update(updateds, tableName);
            updateds.AcceptChanges();


            // After the insert, each imported hierarchy code gets a link to curentUid if it has
            // none: the new row's level is one more than the deepest level the code already has
            // under any parent in reslut1Arr, or 1 when it has none there (ISNULL(MAX, 0) + 1). A
            // code A with an existing row A, P, 2 and P in the list gets A, curentUid, 3.
            if (tableName.ToLower() == "stat_rptunits_hiber")
            {
                string reslutuid = "";
                //（新上报）
                for (int i = 0; i < reslut1Arr.Count; i++)
                {
                    reslutuid = reslutuid + "'" + EscapeSql(reslut1Arr[i]) + "',";
                }
                // Trims the trailing comma; an empty list becomes '' so the IN clause stays valid
                // and matches nothing, which yields level 1.
                reslutuid = reslutuid.Length > 0 ? reslutuid.Substring(0, reslutuid.Length - 1) : "''";

                StringBuilder sbUpdate = new StringBuilder();
                for (int i = 0; i < resultArr.Count; i++)
                {
                    sbUpdate.AppendLine(string.Format(@"
                    IF NOT EXISTS(SELECT 1 FROM {0} WHERE DmCod = '{1}' AND DmParentCod = '{2}')
                        INSERT INTO Stat_RptUnits_Hiber SELECT '{1}','{2}', ISNULL(MAX(DmParentLev),0) + 1 FROM Stat_RptUnits_Hiber WHERE DmCod = '{1}' AND DmParentCod IN ({3})"
                        , tableName, EscapeSql(resultArr[i]), curentUid, reslutuid));

                    // Same flush rule as above: one statement in the first batch, then 50 per
                    // batch, then the remainder.
                    if (i % iExpressionSQLMaxAmount == 0)
                    {
                        if (sbUpdate.Length > 0)
                        {
                            command.CommandText = sbUpdate.ToString();
                            command.ExecuteNonQuery();
                        }
                        sbUpdate = new StringBuilder();
                    }

                }

                if (sbUpdate.Length > 0)
                {
                    command.CommandText = sbUpdate.ToString();
                    command.ExecuteNonQuery();
                }
            }
            // For each imported unit, a Stat_RptUnits_Periods_R row (Uid, curPid, nodeId) is added
            // if missing, and the report times are set. A unit with no earlier RptTime gets
            // RptTime = now and updateRptTime null; a unit that had one keeps it in RptTime and
            // gets updateRptTime = now.
            if (tableName.ToLower() == "stat_rptunits")
            {
                #region 单位注册对象 START 更改时间 RptTime updateRptTime
                string oldValueAndP = "";

                StringBuilder sbUpdate = new StringBuilder();
                DataTable dt1 = myds.Tables[0];
                for (int i = 0; i < (dt1.Rows.Count); i++)
                {

                    DataRow r = dt1.Rows[i];
                    // oldValues holds an entry for every uid of this file, filled in the loop
                    // above; + "" turns a missing entry into an empty string.
                    oldValue = oldValues[r["uid"].ToString()] + "";
                    if (oldValue == "" || oldValue == null)
                    {
                        // DateTime.Now is turned into text with the server's current culture and
                        // quoted, so SQL Server must be able to read that format.
                        oldValueAndP = "set RptTime = '" + System.DateTime.Now + "', updateRptTime=null ";
                    }
                    else
                    {
                        oldValueAndP = "set RptTime = '" + oldValue + "',updateRptTime = '" + System.DateTime.Now + "' ";

                    }


                    //更新父类表示状态，循环处理父类pid
                    sbUpdate.AppendLine(string.Format(@"
                    IF NOT EXISTS(SELECT * FROM Stat_RptUnits_Periods_R WHERE Uid = '{0}' AND NodeId = '{1}') 
                        INSERT INTO Stat_RptUnits_Periods_R VALUES('{0}','{2}','{1}')
                    UPDATE Stat_RptUnits {3} WHERE Uid = '{0}'", EscapeSql(r["uid"]), nodeId, curPid, oldValueAndP + increaseSql_expre));
                    // Statements are sent in the same 1-then-50 batches; the INSERT VALUES order
                    // is Uid, curPid, nodeId.
                    if (i % iExpressionSQLMaxAmount == 0)
                    {
                        if (sbUpdate.Length > 0)
                        {
                            command.CommandText = sbUpdate.ToString();
                            command.ExecuteNonQuery();
                        }
                        sbUpdate = new StringBuilder();
                    }

                }

                if (sbUpdate.Length > 0)
                {
                    command.CommandText = sbUpdate.ToString();
                    command.ExecuteNonQuery();
                }
                #endregion
            }
        }




        #region result
        /// <summary>
        /// Converts one sheet's XML into a DataTable without writing it anywhere: a table name
        /// containing "sm" anywhere, ignoring case, is treated as an expression sheet, and anything
        /// else as a data sheet. CID picks the catalog whose templates are searched, and Uid is
        /// stamped on every output row. Returns an empty table when no template matches.
        /// </summary>
        public DataTable UpdateDBZZB(SqlConnection conn, SqlCommand command, string tableName, string tablePath, string curentUid, string curPid, string nodeId, string CID, string Uid)
        {

            log4.Debug("        " + tablePath);
            string filePath = tablePath;
            DataSet myds = new DataSet();
            myds.ReadXml(filePath, XmlReadMode.ReadSchema);

            DataTable dt = null;

            // "sm" is matched anywhere in the name, so "RPT005_SM01" goes to the expression path,
            // while "RPT005" and "RPT005_03" go to the data path.
            if (tableName.ToLower().IndexOf("sm") == -1)
            {
                dt = getRptDataInfo(conn, command, tableName, myds, Uid, CID);
            }
            else
            {
                dt = getRptTemplatesExpDataInfo(conn, command, tableName, myds, Uid, CID);
            }

            return dt;
        }
        #region test
        /// <summary>
        /// Resolves the unit described by the XML at tablePath: a fresh GUID is generated, and
        /// getUnitInfo replaces it with an existing unit's id when the code or name matches, or
        /// else creates the unit under this GUID. Returns the resulting unit id.
        /// </summary>
        public string UpdateDBZZBDW(SqlConnection conn, SqlCommand command, string tableName, string tablePath, string curentUid, string curPid, string nodeId, string CID)
        {
            string filePath = tablePath;
            DataSet myds = new DataSet();
            myds.ReadXml(filePath, XmlReadMode.ReadSchema);

            string Uid = Guid.NewGuid().ToString();

            getUnitInfo(myds, curPid, curentUid, nodeId, ref Uid);

            return Uid;
        }


        /// <summary>
        /// 获取导入的 formExp数据
        /// </summary>
        private DataTable getRptTemplatesExpDataInfo(SqlConnection conn, SqlCommand command, string tableName, DataSet myds, string Uid, string CID)
        {
            // Rebuilds, for each template of the catalog and each of its expression definitions,
            // the sheet name that expression would have, and converts myds for the first name
            // equal to tableName, ignoring case. Names take the form RPT + three-character order +
            // optional _NN sub-table + _SMnn. Any exception is logged and an empty table returned,
            // the same result as no match.
            DataTable table = new DataTable();
            try
            {
                // Only groups with cmpodr 1 or 2 are searched; group 2 sheets get a "Z" prefix in
                // the rebuilt name. IsFB is 1 for orders containing '-', and Torderid turns "12-3"
                // into 1203.
                string sql = @"SELECT t.NAME AS Tname,t.Tid,g.cmpodr AS Gorder ,t.cmpodr as Torder,
                replace(replace(t.description,char(10),''),char(13),'') as [description],
                convert(int, REPLACE(t.cmpodr,'-','0') ) as [Torderid],
                CASE CHARINDEX('-',t.cmpodr) WHEN 0 THEN 0 ELSE 1 END AS IsFB
                FROM dbo.Stat_RptTemplates t 
                INNER JOIN Stat_RptGroups g ON g.Gid = t.Gid
                INNER JOIN Stat_RptGroupsCatalog_R r ON r.Gid = g.Gid
                WHERE r.cid='{0}' AND  g.cmpodr IN (1,2) 
                ORDER BY IsFB,g.cmpodr,Torderid,t.cmpodr ";
                sql = string.Format(sql, CID);
                DataTable dt = DataSource.ExecuteQuery(sql);

                // Expression definitions of every template in the catalog, later filtered per Tid
                // and sorted by orderid so the n-th definition gets suffix _SM0n.
                sql = "select p.tid,orderid,flag from stat_rpttemplatesexpdfn p\r\n" +
                    "inner join stat_rpttemplates t on p.tid=t.tid\r\n" +
                    "inner join stat_rptgroupscatalog_r r on r.gid=t.gid\r\n" +
                    "where r.cid='{0}'";
                sql = string.Format(sql, CID);
                DataTable dtExp = DataSource.ExecuteQuery(sql);
                string tableNameNew = "";
                string Tid = "";
                string orderid = "";
                string flag = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string Torder = dt.Rows[i]["Torder"].ToString();
                    Tid = dt.Rows[i]["Tid"].ToString();
                    string select = "Tid='" + Tid + "'";
                    string sort = "orderid";
                    DataRow[] dr = dtExp.Select(select, sort);
                    int leng = dr.Length;
                    if (leng > 0)
                    {
                        for (int j = 0; j < leng; j++)
                        {
                            DataRow r = dr[j];
                            string val = Torder;
                            string filterName = "";
                            // The definition's 1-based position is padded to two digits: 1 becomes
                            // _SM01, 10 becomes _SM10.
                            if ((j + 1).ToString().Length == 1)
                            {
                                filterName = "_SM0" + (j + 1).ToString();
                            }
                            else
                            {
                                filterName = "_SM" + (j + 1).ToString();
                            }
                            string suXing = "";
                            // An order like "12-3" splits into base "12" and sub-table "_03"; a
                            // dash at position 0 is not treated as a separator.
                            if (Torder.IndexOf("-") > 0)
                            {
                                suXing = Torder.Split('-')[1].ToString();
                                val = Torder.Split('-')[0].ToString();
                                if (suXing.Length == 1)
                                {
                                    suXing = "0" + suXing;
                                }
                                suXing = "_" + suXing;
                            }


                            // The base is left-padded to three characters with zeros for group 1,
                            // and with "Z" then zeros for other groups: "5" gives 005 or Z05, "12"
                            // gives 012 or Z12. Order 12-3 in group 2 with its second definition
                            // thus gives RPTZ12_03_SM02. A base longer than three characters makes
                            // Substring throw, which the catch turns into an empty result.
                            if (dt.Rows[i]["Gorder"].ToString() != "2")
                            {
                                val = ("000".Substring(0, 3 - val.Length) + val) + suXing;
                            }
                            else
                            {
                                val = ("Z00".Substring(0, 3 - val.Length) + val) + suXing;
                            }

                            tableNameNew = "RPT" + val + filterName;
                            orderid = r["orderid"].ToString();
                            flag = r["flag"].ToString();



                            #region table
                            if (tableNameNew.ToUpper() == tableName.ToUpper())
                            {
                                // The first match ends the search; later definitions with the same
                                // rebuilt name are never used.
                                table = DealDataXmlSM(myds, Tid, Uid, orderid, flag);
                                return table;
                            }
                            #endregion
                        }
                    }
                }

                return table;
            }
            catch (Exception ee)
            {
                log4.Error(ee.Message);
                return table;
            }
        }


        /// <summary>
        /// 获取导入数据
        /// </summary>
        private static DataTable getRptDataInfo(SqlConnection conn, SqlCommand command, string tableName, DataSet ds, string Uid, string CID)
        {
            // Works out which template a data sheet belongs to from its name, then builds cell
            // rows from the XML. The adapter on stat_rptdata{CID} is filled inside the caller's
            // transaction, and a Fill failure is swallowed.
            string ZBtable = "[stat_rptdata{0}]";
            ZBtable = string.Format(ZBtable, CID);
            SqlDataAdapter da;
            DataSet a;
            da = new SqlDataAdapter("select * from " + ZBtable, conn);
            da.SelectCommand.Transaction = command.Transaction;
            a = new DataSet();
            //新上报单位
            ArrayList reslut1Arr = new ArrayList();


            try
            {
                da.Fill(a, tableName);

            }
            catch (Exception er)
            {
                string err = er.Message;
            }


            SqlCommandBuilder updated = new SqlCommandBuilder(da);



            #region 处理标题
            // Lists every template of the catalog with its group order, IsFB flag and numeric
            // Torderid; the WHERE text built below closes the inner query and filters its result.
            string sql = @" select * from (SELECT  Stat_RptCatalog.NAME AS Cname,
                                    Stat_RptTemplates.NAME AS Tname,
                                    Stat_RptTemplates.Tid,
                                    Stat_RptGroups.cmpodr AS Gorder,
                                    orderid,
                                    dbo.Stat_RptTemplates.cmpodr AS Torder,
                                    REPLACE(REPLACE(Stat_RptTemplates.description, CHAR(10), ''), CHAR(13),
                                            '') AS [description],
                                    CONVERT(INT, REPLACE(Stat_RptTemplates.cmpodr, '-', '0')) AS [Torderid],
                                    CASE CHARINDEX('-', Stat_RptTemplates.cmpodr)
                                      WHEN 0 THEN 0
                                      ELSE 1
                                    END AS IsFB
                            FROM    dbo.Stat_RptCatalog
                                    INNER JOIN dbo.Stat_RptGroupsCatalog_R ON dbo.Stat_RptCatalog.Cid = dbo.Stat_RptGroupsCatalog_R.Cid
                                    INNER JOIN dbo.Stat_RptGroups ON dbo.Stat_RptGroupsCatalog_R.Gid = dbo.Stat_RptGroups.Gid
                                    INNER JOIN dbo.Stat_RptTemplates ON dbo.Stat_RptGroupsCatalog_R.Gid = dbo.Stat_RptTemplates.Gid
                            WHERE   Stat_RptCatalog.cid = '{0}' ";
            // Drops the first three characters, taken to be "RPT", leaving for example "Z05",
            // "005_03" or "012".
            tableName = tableName.Substring(3);
            string where = "";

            // Any "z" marks a group 2 sheet: the first character is dropped and then at most one
            // leading zero, so "Z05" gives "5" and "Z12" gives "12", which are matched against
            // Torderid.
            if (tableName.ToLower().IndexOf("z") > -1)
            {
                tableName = tableName.Substring(1);
                if (tableName.Substring(0, 1) == "0")
                {
                    tableName = tableName.Substring(1);
                }
                where = " AND Stat_RptGroups.cmpodr=2  ) t where 1=1  AND Torderid='" + EscapeSql(tableName) + "'";
            }
            else
            {
                where = " AND Stat_RptGroups.cmpodr=1  ) t where 1=1 ";
                #region 负表
                // A group 1 name with '_' is a sub-table: the part before it loses up to two
                // leading zeros and is joined to the part after it, so "005_03" gives "5" + "03" =
                // "503", which equals Torderid for order "5-3" (REPLACE makes "503"). Only
                // templates with IsFB = 1 are searched.
                if (tableName.IndexOf("_") > 0)
                {
                    string[] tiao = tableName.Split('_');
                    string tt = tiao[0].ToString();
                    string bb = tiao[1].ToString();
                    if (tt.Substring(0, 1) == "0")
                    {
                        tt = tt.Substring(1);
                        if (tt.Substring(0, 1) == "0")
                        {
                            tt = tt.Substring(1);
                        }
                    }
                    string ss = tt + bb;
                    where = where + " AND IsFB=1 AND Torderid='" + EscapeSql(ss) + "'";

                    #endregion

                }
                else
                {

                    // A plain group 1 name loses up to two leading zeros, so "012" gives "12" and
                    // "005" gives "5", and only templates without a dash (IsFB = 0) can match.
                    if (tableName.Substring(0, 1) == "0")
                    {
                        tableName = tableName.Substring(1);
                        if (tableName.Substring(0, 1) == "0")
                        {
                            tableName = tableName.Substring(1);
                        }
                    }

                    where = where + " AND IsFB=0 AND Torderid='" + EscapeSql(tableName) + "'";
                }
            }

            sql = sql + where;

            sql = string.Format(sql, CID);
            //获取类型标题ID
            DataTable dtTemp = DataSource.ExecuteQuery(sql);
            string templatesTid = "";
            // The first matching template wins; with no match templatesTid stays empty and an
            // empty DataTable is returned.
            if (dtTemp.Rows.Count > 0)
            {
                templatesTid = dtTemp.Rows[0]["Tid"] + "";
            }


            DataTable dt = new DataTable();
            if (templatesTid != "")
            {
                // After the trimming above, a remaining '_' marks a sub-table sheet, which becomes
                // comment rows; otherwise the sheet becomes numeric cells.
                if (tableName.IndexOf("_") > 0)
                {
                    dt = DealDataXmlFB(ds, templatesTid, Uid);
                }
                else
                {
                    dt = DealDataXml(ds, templatesTid, Uid);
                }
            }
            return dt;


            #endregion
        }


        /// <summary>
        /// 特殊单位的处理
        /// </summary>
        private static void dealTSTidht(string str)
        {
            // Parses entries of the form "key,n1,n2" separated by ';' into TSTidht[key + "1"] =
            // n1, TSTidht[key + "2"] = n2 and so on; "abc,8;def,3,9" gives abc1=8, def1=3, def2=9.
            // Empty entries are skipped and keys are stored exactly as written, while DealDataXml
            // looks them up with a lower-cased Tid.
            string[] strs = str.Split(';');
            for (int i = 0; i < strs.Length; i++)
            {
                if ((strs[i] ?? "") != "")
                {
                    string[] strss = strs[i].Split(',');
                    for (int j = 1; j < strss.Length; j++)
                    {
                        TSTidht[strss[0] + j] = strss[j];
                    }
                }
            }
        }



        /// <summary>
        /// 导入负表数据xml文件
        /// </summary>
        /// <param name="ds">Dataset</param>
        /// <param name="Tid">表id</param>
        /// <param name="Uid">单位id</param>
        /// <returns>指标数据datable</returns>
        private static DataTable DealDataXmlFB(DataSet ds, string Tid, string Uid)
        {
            // Builds comment rows for a sub-table sheet: every cell value is placed at its row and
            // column, then for rows 1 to 300 the values of columns 1 to 100 are joined with "\n"
            // into one Comment, and each non-empty row becomes one output row.
            DataTable result = new DataTable();
            result.Columns.Add("Uid");
            result.Columns.Add("Tid");
            result.Columns.Add("RelRid");
            result.Columns.Add("RowId");
            result.Columns.Add("Comment");


            string sql = "";

            sql = "SELECT * FROM dbo.Stat_RptAreaDfn WHERE tid='{0}' and relrid>200 ORDER BY absrow,abscol";


            sql = string.Format(sql, Tid);
            DataTable redtyAreaDfn = DataSource.ExecuteQuery(sql);
            // All rows share one RelRid: the first area definition above 200 in sheet order, or
            // 201 when the template has none.
            int Id = 201;
            if (redtyAreaDfn.Rows.Count > 0)
            {
                Id = int.Parse(redtyAreaDfn.Rows[0]["RelRid"].ToString());
            }

            Hashtable ht = new Hashtable();
            // 添加指标值

            for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
            {

                string tag = ds.Tables[0].Rows[i]["Tag"] + "";
                string val = ds.Tables[0].Rows[i]["Val"] + "";


                // Four-character tags starting with H or T carry no cell value here and are
                // ignored; every other tag is parsed as column letters followed by row digits.
                if (tag.Length == 4 && tag.Substring(0, 1) == "H")
                {
                    //标题
                }
                else if (tag.Length == 4 && tag.Substring(0, 1) == "T")//类别
                {
                    continue;
                }
                else
                {
                    int rowid = 0;
                    int colid = 0;
                    // The first character that parses as a digit splits the tag: "B12" gives row
                    // 12 and column 2. All-digit tags such as "12" get column 1
                    // (asciiEncodingByString of an empty string), tags without digits stay at 0
                    // and are dropped, and a tag whose tail is not all digits, like "A1B", makes
                    // int.Parse throw.
                    for (int z = 0; z < tag.Length; z++)
                    {
                        string r01 = tag.Substring(z, 1);
                        if (IsNaN(r01))
                        {
                            rowid = int.Parse(tag.Substring(z, tag.Length - z));
                            colid = asciiEncodingByString(tag.Substring(0, z));
                            break;
                        }
                    }
                    if (rowid != 0 && colid != 0)
                    {
                        // A later tag for the same cell overwrites the earlier value.
                        ht[rowid + "-" + colid] = val;
                    }

                }
            }

            ArrayList list = new ArrayList(ht.Keys);

            // Cells beyond row 300 or column 100 are never read. A row's text is column 1's value
            // followed by "\n" and each later value, so cells A3 = x and C3 = y give "x\ny"; if
            // column 1 is empty the text starts with "\n".
            for (int i = 1; i <= 300; i++)
            {
                string Column1WF = "";


                for (int j = 1; j <= 100; j++)
                {
                    if (list.Contains(i + "-" + j))
                    {
                        if (j == 1)
                        {
                            Column1WF = Column1WF + ht[i + "-" + j];
                        }
                        else
                        {
                            Column1WF = Column1WF + ("\n" + ht[i + "-" + j]);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(Column1WF))
                {
                    DataRow dr = result.NewRow();
                    dr["Uid"] = Uid;
                    dr["Tid"] = Tid;
                    dr["RelRid"] = Id;
                    dr["RowId"] = i;
                    dr["Comment"] = Column1WF;
                    result.Rows.Add(dr);
                }
            }




            return result;
        }


        /// <summary>
        /// 导入数据xml文件
        /// </summary>
        /// <param name="ds">Dataset</param>
        /// <param name="Tid">表id</param>
        /// <param name="Uid">单位id</param>
        /// <returns>指标数据datable</returns>
        private static DataTable DealDataXml(DataSet ds, string Tid, string Uid)
        {
            // Builds one output row per numeric cell of a data sheet, holding its RelRid, RowId,
            // ColId, the value with its decimal point removed, and v_Type, the number of decimal
            // places. For certain templates row or column numbers are shifted past merged cells,
            // and getRowidColid then maps display positions back to stored ones.
            DataTable result = new DataTable();
            result.Columns.Add("Uid");
            result.Columns.Add("Tid");
            result.Columns.Add("RelRid");
            result.Columns.Add("RowId");
            result.Columns.Add("ColId");
            result.Columns.Add("Val");
            result.Columns.Add("v_Type");
            // The constant is reparsed into the shared TSTidht on every call; its entries are read
            // in the column-shift step below.
            string strTSTid = "ed3f3820-c0e6-41ac-84f0-78b3ca7da979,8;abeea765-f1f3-4ea1-9d70-57ea94c10eaa,8";
            dealTSTidht(strTSTid);


            string sql = "";

            sql = "SELECT * FROM dbo.Stat_RptAreaDfn WHERE tid='{0}' ORDER BY absrow,abscol";


            sql = string.Format(sql, Tid);
            DataTable redtyAreaDfn = DataSource.ExecuteQuery(sql);

            // Rows and columns that hold merged cells in areas with RelRid from 1 to 99,
            // ascending, used by the shifts below.
            sql = "SELECT distinct RowID FROM dbo.Stat_CellMerge WHERE tid='{0}' and relrid>0 and relrid<100 ORDER BY RowID";

            sql = string.Format(sql, Tid);
            DataTable mergerTableRow = DataSource.ExecuteQuery(sql);

            sql = "SELECT distinct ColId FROM dbo.Stat_CellMerge WHERE tid='{0}' and relrid>0 and relrid<100 ORDER BY ColId";

            sql = string.Format(sql, Tid);
            DataTable mergerTableCol = DataSource.ExecuteQuery(sql);
            // 添加指标值

            for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
            {
                DataRow r = ds.Tables[0].Rows[i];


                // Tag and value are read by position, columns 0 and 1, whereas DealDataXmlFB reads
                // them by name.
                string tag = r[0] + "";
                string val = r[1] + "";
                int relrid = 1;
                int colid = 1;
                int rowid = 1;
                int v_Type = 0;
                // Blank or whitespace-only values produce no output row.
                if (string.IsNullOrEmpty(val.Trim()))
                {
                    continue;
                }
                // The decimal point is removed and its position kept in v_Type: "12.50" becomes
                // 1250 with v_Type 2, and "0.05" becomes 5 with v_Type 2. A value starting with
                // "." is not converted and then fails the integer check below.
                if (val.IndexOf(".") > 0)
                {
                    v_Type = val.Length - val.IndexOf(".") - 1;
                    val = decimal.Parse(val.Replace(".", "")).ToString();
                }

                if (tag.Length == 4 && tag.Substring(0, 1) == "H")
                {
                    //标题
                }
                else if (tag.Length == 4 && tag.Substring(0, 1) == "T")//类别
                {
                    // The value must parse as an int, so text, or a number beyond the int range
                    // such as 9999999999, is logged and skipped.
                    if (!IsNaN(val))
                    {
                        log4.Error(string.Format("  数据存在非数值，当前Tag:{0},Val:{1}", tag, val));
                        continue;
                    }
                    // A tag like "T003" selects the third area with a negative RelRid in AbsRow,
                    // AbsCol order, while row and column stay 1; an index past the end is logged
                    // and skipped.
                    int indexT = int.Parse(tag.Substring(1, 3));
                    DataRow[] drsWithdrawal = redtyAreaDfn.Select("RelRid<0", " AbsRow,AbsCol");
                    if (drsWithdrawal != null && (indexT - 1) < drsWithdrawal.Length)
                    {
                        relrid = toInt32(drsWithdrawal[indexT - 1]["RelRid"] + "");

                    }
                    else
                    {
                        log4.Error(string.Format("  数据超出索引或有误，当前Tag:{0},Val:{1}", tag, val));
                        continue;
                    }

                    DataRow dr1 = result.NewRow();
                    dr1["Uid"] = Uid;
                    dr1["Tid"] = Tid;
                    dr1["RelRid"] = relrid;
                    dr1["RowId"] = rowid;
                    dr1["ColId"] = colid;
                    dr1["Val"] = val;
                    dr1["v_Type"] = v_Type;
                    result.Rows.Add(dr1);
                }
                else
                {
                    if (!IsNaN(val))
                    {
                        log4.Error(string.Format("xml数据存在非数值，当前Tid:{0},Tag:{1},Val:{2}", Tid, tag, val));
                        continue;
                    }
                    // A single non-digit tag such as "C" is read as "C1".
                    if ((tag.Length == 1) && !IsNaN(tag))
                    {
                        tag = tag.Trim() + "1";
                    }
                    for (int z = 0; z < tag.Length; z++)
                    {
                        string r01 = tag.Substring(z, 1);
                        if (IsNaN(r01))
                        {
                            rowid = int.Parse(tag.Substring(z, tag.Length - z));
                            colid = asciiEncodingByString(tag.Substring(0, z));


                            #region 上移单元格
                            //小标
                            if (Tid.ToLower() == "2c5ceaaa-4d66-49e0-b10d-6105058a1e37")
                            {
                                // For this one template each merged row at or above the cell's row
                                // number pushes it down one row, compared against the already
                                // shifted value: merged rows 4 and 7 move row 6 to 7 and then to
                                // 8, while row 3 stays.
                                if (mergerTableRow.Rows.Count > 0)
                                {
                                    for (int h = 0; h < mergerTableRow.Rows.Count; h++)
                                    {
                                        if (rowid >= int.Parse(mergerTableRow.Rows[h][0].ToString()))
                                        {
                                            rowid = rowid + 1;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            //货金
                            if (Tid.ToLower() == "b4d40207-9511-4089-afb3-fcf6709df954")
                            {
                                // The same shift applied to columns, for another single template.
                                if (mergerTableCol.Rows.Count > 0)
                                {
                                    for (int h = 0; h < mergerTableCol.Rows.Count; h++)
                                    {
                                        if (colid >= int.Parse(mergerTableCol.Rows[h][0].ToString()))
                                        {
                                            colid = colid + 1;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            // Thresholds from TSTidht for this template are read in order h = 1 to
                            // 9 until one is missing; each threshold at or below the current
                            // column adds one, so with threshold 8 column 8 becomes 9 while column
                            // 7 stays.
                            if (TSTidht.Count > 0)
                            {
                                for (int h = 1; h < 10; h++)
                                {
                                    if ((TSTidht[Tid.ToLower() + h] + "") == "")
                                    {
                                        break;
                                    }

                                    if (colid >= int.Parse(TSTidht[Tid.ToLower() + h] + ""))
                                    {
                                        colid = colid + 1;
                                    }
                                }
                            }
                            #endregion




                            break;
                        }
                    }
                    // relrid is 1 for every plain cell, so the lookup always uses the template's
                    // area with RelRid 1.
                    getRowidColid(Uid, Tid, relrid, ref rowid, ref colid);
                    DataRow dr1 = result.NewRow();
                    dr1["Uid"] = Uid;
                    dr1["Tid"] = Tid;
                    dr1["RelRid"] = relrid;
                    dr1["RowId"] = rowid;
                    dr1["ColId"] = colid;
                    dr1["Val"] = val;
                    dr1["v_Type"] = v_Type;
                    result.Rows.Add(dr1);
                }
            }

            return result;
        }




        /// <summary>
        /// 导入数据xml文件
        /// </summary>
        /// <param name="ds">Dataset</param>
        /// <param name="Tid">表id</param>
        /// <param name="Uid">单位id</param>
        /// <returns>指标数据datable</returns>
        private DataTable DealDataXmlSM(DataSet ds, string Tid, string Uid, string orderid, string flag)
        { /*orderid:排序
flag:表达式类型
1:动态表达式
2:自由表达式
3:文本型表达式
4:分组自由表达式
5:自由动态式
7:表格型表达式*/
            DataTable result = new DataTable();
            // Builds one output row holding a whole expression sheet as a single delimited string
            // whose format depends on flag. The unit's name is looked up by Uid and written before
            // a "#" on each line. An empty or missing table, or an unknown flag, returns a table
            // with no rows.
            result.Columns.Add("Uid");
            result.Columns.Add("Tid");
            result.Columns.Add("OrderId");
            result.Columns.Add("val");
            result.Columns.Add("valTitle");
            string unitName = DataSource.ExecuteScalar(string.Format("SELECT name FROM dbo.Stat_RptUnits WHERE Uid = '{0}'", Uid)) + "";
            if (ds != null && ds.Tables.Count >= 1 && ds.Tables[0].Rows.Count >= 1)
            {
                DataRow dr = result.NewRow();
                dr["Uid"] = Uid;
                dr["Tid"] = Tid;
                dr["OrderId"] = orderid;
                string val = "";

                // T001 carries the row count and later T0 tags carry extra values in input order;
                // all other tags are cells. Each row becomes unitName#§ followed by its cells
                // joined by §, and rows are joined by CRLF: A1 = a and B1 = b give "§a§b", whose
                // first § is dropped, giving "Name#§a§b".
                if (flag == "1")//动态式
                {
                    Hashtable ht = new Hashtable();
                    int lenth = 0;
                    Dictionary<int, string> dici = new Dictionary<int, string>();

                    // 添加指标值
                    for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
                    {

                        string tag = ds.Tables[0].Rows[i]["Tag"] + "";
                        string v = ds.Tables[0].Rows[i]["Val"] + "";

                        if (tag.ToUpper() == "T001")
                        {
                            // An empty T001 counts as 0, which later means 100 rows; a non-numeric
                            // T001 throws, and the caller's catch returns an empty table.
                            lenth = int.Parse((v ?? "") == "" ? "0" : v);
                            continue;
                        }
                        else if (tag.ToUpper().IndexOf("T0") == 0)
                        {
                            dici.Add(dici.Count + 1, v);
                            continue;
                        }

                        int rowid = 0;
                        int colid = 0;
                        for (int z = 0; z < tag.Length; z++)
                        {
                            string r01 = tag.Substring(z, 1);
                            if (IsNaN(r01))
                            {
                                rowid = int.Parse(tag.Substring(z, tag.Length - z));
                                colid = asciiEncodingByString(tag.Substring(0, z));
                                break;
                            }
                        }

                        // An empty cell still contributes a lone "§" so column positions stay
                        // aligned: empty A1 and B1 = b give "Name#§§b".
                        ht[rowid + "-" + colid] = (string.IsNullOrEmpty(v) ? "§" : ("§" + v));

                    }

                    ArrayList list = new ArrayList(ht.Keys);
                    #region
                    // Rows 1 to lenth and columns 1 to 99 are scanned; cells outside that range
                    // are dropped.
                    lenth = lenth == 0 ? 100 : lenth;
                    for (int i = 1; i <= lenth; i++)
                    {
                        string strzfsj = "";


                        for (int j = 1; j < 100; j++)
                        {
                            if (list.Contains(i + "-" + j))
                            {
                                strzfsj = strzfsj + (ht[i + "-" + j]);
                            }
                        }

                        if (!string.IsNullOrEmpty(strzfsj))
                        {
                            if (i == 1)
                            {
                                val = val + unitName + "#" + "§" + strzfsj.Substring(1);
                            }
                            else
                            {
                                val = val + "\r\n" + unitName + "#" + "§" + strzfsj.Substring(1);
                            }
                        }
                    }
                    #endregion
                    #region 少数民族表达式导入 添加【TK特殊符号】
                    if (dici.Count > 0)
                    {
                        // TotalColId is split on '|'; each segment after the first consumes, in
                        // order, as many extra values as it has '@'-separated parts after its
                        // first. With "x|TK@p@q" and extra values v1, v2 the suffix is
                        // "※TKΨv1Ψv2". Every segment after the first is handled this way, whether
                        // or not it starts with TK.
                        string cmptkodr = DataSource.ExecuteScalar(string.Format("SELECT TotalColId FROM dbo.Stat_RptTemplatesExpDfn WHERE tid = '{0}' and orderid='{1}'", Tid, orderid)).ToString();

                        if (cmptkodr.IndexOf("|TK") > -1)
                        {
                            string[] tkid = cmptkodr.Split('|');
                            int aid = 0;
                            for (int q = 1; q < tkid.Length; q++)
                            {
                                string str = tkid[q];
                                string[] tkids = str.Split('@');
                                string strzfsj = "TK";
                                for (int i = 1; i < tkids.Length; i++)
                                {
                                    aid = aid + 1;
                                    if (dici.ContainsKey(aid))
                                    {
                                        strzfsj = strzfsj + "Ψ" + (dici[aid] == null ? "" : dici[aid]);
                                    }
                                }
                                val = val + "※" + strzfsj;
                            }
                        }

                    }
                    #endregion

                    // Every "null" substring, including inside cell text, gets a § in front.
                    // valTitle carries the row count, for example "§100§" when T001 was absent or
                    // 0.
                    dr["val"] = val.Replace("null", "§null");
                    dr["valTitle"] = "§" + lenth + "§";
                    result.Rows.Add(dr);

                }
                else if (flag == "2")//自由式
                {
                    // T001 and T002 are kept as two header values, and empty cells become "§null"
                    // instead of "§". Rows 1 to 100 are joined as for flag 1 and the headers
                    // appended as "§※first※second".
                    Hashtable ht = new Hashtable();
                    string flbs = "";
                    string zbs = "";
                    // 添加指标值
                    for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
                    {

                        string tag = ds.Tables[0].Rows[i]["Tag"] + "";
                        string val2 = ds.Tables[0].Rows[i]["Val"] + "";

                        if (tag.ToUpper() == "T001")
                        {
                            flbs = val2;
                            continue;
                        }
                        else if (tag.ToUpper() == "T002")
                        {
                            zbs = val2;
                            continue;
                        }
                        int rowid = 0;
                        int colid = 0;
                        for (int z = 0; z < tag.Length; z++)
                        {
                            string r01 = tag.Substring(z, 1);
                            if (IsNaN(r01))
                            {
                                rowid = int.Parse(tag.Substring(z, tag.Length - z));
                                colid = asciiEncodingByString(tag.Substring(0, z));
                                break;
                            }
                        }

                        ht[rowid + "-" + colid] = (string.IsNullOrEmpty(val2) ? "§null" : ("§" + val2));
                    }
                    ArrayList list = new ArrayList(ht.Keys);

                    for (int i = 1; i <= 100; i++)
                    {
                        string strzfsj = "";


                        for (int j = 1; j < 100; j++)
                        {
                            if (list.Contains(i + "-" + j))
                            {
                                strzfsj = strzfsj + (ht[i + "-" + j]);
                            }
                        }

                        if (!string.IsNullOrEmpty(strzfsj))
                        {
                            if (i == 1)
                            {
                                val = val + unitName + "#" + "§" + strzfsj.Substring(1);
                            }
                            else
                            {
                                val = val + "\r\n" + unitName + "#" + "§" + strzfsj.Substring(1);
                            }
                        }
                    }

                    // The Replace runs after empty cells were marked, so each "§null" becomes
                    // "§§null".
                    dr["val"] = val.Replace("null", "§null") + "§※" + flbs + "※" + zbs;

                    dr["valTitle"] = "§" + flbs + "§§" + zbs + "§";
                    result.Rows.Add(dr);
                }
                else if (flag == "3")//文本型表达式2012-10-19改
                {
                    // Only row 1 is read, columns 0 to 99, and its cells are joined by § into a
                    // single line, "Name#§" + cells; no T tags are set aside in this mode.
                    Hashtable ht = new Hashtable();

                    // 添加指标值

                    for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
                    {

                        string tag = ds.Tables[0].Rows[i]["Tag"] + "";
                        string val2 = ds.Tables[0].Rows[i]["Val"] + "";


                        int rowid = 0;
                        int colid = 0;
                        for (int z = 0; z < tag.Length; z++)
                        {
                            string r01 = tag.Substring(z, 1);
                            if (IsNaN(r01))
                            {
                                rowid = int.Parse(tag.Substring(z, tag.Length - z));
                                colid = asciiEncodingByString(tag.Substring(0, z));
                                break;
                            }
                        }

                        ht[rowid + "-" + colid] = (string.IsNullOrEmpty(val2) ? "§" : ("§" + val2));
                    }
                    ArrayList list = new ArrayList(ht.Keys);


                    for (int i = 1; i <= 1; i++)
                    {
                        string strzfsj = "";


                        for (int j = 0; j < 100; j++)
                        {
                            if (list.Contains(i + "-" + j))
                            {
                                strzfsj = strzfsj + (ht[i + "-" + j]);

                            }
                        }

                        if (!string.IsNullOrEmpty(strzfsj))
                        {
                            val = val + strzfsj.Substring(1);

                        }
                    }
                    dr["val"] = unitName + "#" + "§" + val;

                    dr["valTitle"] = "§" + "§";
                    result.Rows.Add(dr);
                }
                else if (flag == "4")//分组自由式
                {
                    // Only the first row's Val is used: line breaks become "∮" and the unit name
                    // gets "#" after it, so "Name: x\r\ny" becomes "Name#: x∮y". valTitle is not
                    // set.
                    dr["val"] = (string)ds.Tables[0].Rows[0]["Val"].ToString().Replace("\r\n", "∮").Replace(unitName.Trim(), unitName.Trim() + "#");
                    result.Rows.Add(dr);
                }
                else if (flag == "5")//自由动态式
                {
                    Dictionary<int, string> dics = new Dictionary<int, string>();
                    // StartRow is split on '|' and cot counts the segments before the first one
                    // starting with TK; with "a|b|TK@x@y" cot is 2.
                    string startRow = DataSource.ExecuteScalar(string.Format("SELECT StartRow FROM dbo.Stat_RptTemplatesExpDfn WHERE tid = '{0}' and orderid='{1}'", Tid, orderid)).ToString();
                    string[] strs = startRow.Split('|');
                    int cot = 0;

                    foreach (string str in strs)
                    {
                        if (str.IndexOf("TK") == 0)
                        {
                            break;
                        }
                        cot = cot + 1;
                    }


                    Hashtable ht = new Hashtable();

                    // 添加指标值

                    for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
                    {

                        string tag = ds.Tables[0].Rows[i]["Tag"] + "";
                        string val2 = ds.Tables[0].Rows[i]["Val"] + "";

                        int rowid = 0;
                        int colid = 0;
                        for (int z = 0; z < tag.Length; z++)
                        {
                            string r01 = tag.Substring(z, 1);
                            if (IsNaN(r01))
                            {
                                rowid = int.Parse(tag.Substring(z, tag.Length - z));
                                colid = asciiEncodingByString(tag.Substring(0, z));
                                break;
                            }
                        }
                        // In column 1, rows up to cot are normal lines and rows after cot are the
                        // extra TK values, in input order. Cells in other columns are stored but
                        // never read, since only column 1 is assembled.
                        if (colid == 1)
                        {
                            if (rowid > cot)
                            {
                                dics.Add(dics.Count + 1, string.IsNullOrEmpty(val2) ? "" : val2);
                                continue;
                            }
                            else
                            {
                                // Line breaks inside a cell become "∮" and empty cells "$null", so
                                // every line stays present.
                                ht[rowid + "-" + colid] = (string.IsNullOrEmpty(val2) ? "$null" : ("$" + val2.Replace("\r\n", "∮")));
                                continue;
                            }
                        }


                        ht[rowid + "-" + colid] = (string.IsNullOrEmpty(val2) ? "$null" : ("$" + val2.Replace("\r\n", "∮")));

                    }
                    ArrayList list = new ArrayList(ht.Keys);
                    // Lines are joined with "$" after every "$" inside a cell is removed, so a "$"
                    // in the data disappears. With cot 2, A1 = p and A2 = q give "p$q".
                    for (int i = 1; i <= 100; i++)
                    {
                        string strzfsj = "";


                        for (int j = 1; j <= 1; j++)
                        {
                            if (list.Contains(i + "-" + j))
                            {
                                strzfsj = strzfsj + (ht[i + "-" + j]);
                            }
                        }

                        if (!string.IsNullOrEmpty(strzfsj))
                        {
                            if (i == 1)
                            {
                                val = val + strzfsj.Substring(1).Replace("$", "");
                            }
                            else
                            {
                                val = val + "$" + strzfsj.Substring(1).Replace("$", "");
                            }
                        }
                    }
                    // Marks the unit name before a full-width colon: "Name：" becomes "Name#：".
                    val = val.Replace(unitName + "：", unitName + "#：");
                    #region 少数民族表达式导入 添加【TK特殊符号】
                    if (dics.Count > 0)
                    {
                        if (startRow.IndexOf("|TK") > -1)
                        {
                            string[] tkid = startRow.Split('|');
                            int aid = 0;
                            // Starting at segment cot - 1, each segment beginning with TK appends
                            // "$TK" and one "Ψ"-prefixed extra value per '@' part after its first;
                            // with "a|b|TK@x@y" and extra values v1, v2 the result ends in
                            // "$TKΨv1Ψv2".
                            for (int a = cot - 1; a < tkid.Length; a++)
                            {
                                string str = tkid[a];
                                if (str.IndexOf("TK") == 0)
                                {
                                    string strzfsj = "TK";
                                    string[] tkids = str.Split('@');
                                    for (int i = 1; i < tkids.Length; i++)
                                    {
                                        aid = aid + 1;
                                        if (dics.ContainsKey(aid))
                                        {
                                            strzfsj = strzfsj + "Ψ" + (dics[aid] == null ? "" : dics[aid]);
                                        }
                                    }
                                    val = val + "$" + strzfsj;
                                }
                            }
                        }

                    }
                    #endregion
                    dr["val"] = val;
                    result.Rows.Add(dr);

                }
                else if (flag == "7")//表格型
                {
                    // Like flag 2 but without header tags; each line starts with "Name#§§", and
                    // the final Replace turns every "§null" empty marker into "§§".
                    Hashtable ht = new Hashtable();

                    // 添加指标值
                    for (int i = 0; i < (ds.Tables[0].Rows.Count); i++)
                    {

                        string tag = ds.Tables[0].Rows[i]["Tag"] + "";
                        string val2 = ds.Tables[0].Rows[i]["Val"] + "";

                        int rowid = 0;
                        int colid = 0;
                        for (int z = 0; z < tag.Length; z++)
                        {
                            string r01 = tag.Substring(z, 1);
                            if (IsNaN(r01))
                            {
                                rowid = int.Parse(tag.Substring(z, tag.Length - z));
                                colid = asciiEncodingByString(tag.Substring(0, z));
                                break;
                            }
                        }

                        ht[rowid + "-" + colid] = (string.IsNullOrEmpty(val2) ? "§null" : ("§" + val2));
                    }
                    ArrayList list = new ArrayList(ht.Keys);

                    for (int i = 1; i <= 100; i++)
                    {
                        string strzfsj = "";


                        for (int j = 1; j < 100; j++)
                        {
                            if (list.Contains(i + "-" + j))
                            {
                                strzfsj = strzfsj + (ht[i + "-" + j]);
                            }
                        }

                        if (!string.IsNullOrEmpty(strzfsj))
                        {
                            if (i == 1)
                            {
                                val = val + unitName + "#" + "§§" + strzfsj.Substring(1);
                            }
                            else
                            {
                                val = val + "\r\n" + unitName + "#" + "§§" + strzfsj.Substring(1);
                            }
                        }
                    }

                    dr["val"] = val.Replace("null", "§");
                    dr["valTitle"] = "§§";
                    result.Rows.Add(dr);
                }
                return result;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// 取得ColId RowId
        /// </summary>
        private static void getRowidColid(string Uid, string Tid, int relrid, ref int rowid, ref int colid)
        {

            // Maps a display position (rowid, colid) in area relrid back to its stored RelRow,
            // RelCol. Only templates with merged cells in that area are searched: every cell of
            // every area rectangle, minus the merged ones, is converted with getDisplayNum, and
            // the first whose display column and row both match replaces the inputs. With no
            // merges or no match the inputs stay as they are.
            string strAreaColRow = string.Format("SELECT * FROM dbo.Stat_RptAreaDfn WHERE Tid = '{0}' AND RelRid = '{1}'", Tid, relrid);
            DataTable dtAreaDfn = DataSource.ExecuteQuery(strAreaColRow);

            string strCellMerge = string.Format("SELECT * FROM dbo.Stat_CellMerge WHERE Tid = '{0}' AND RelRid = '{1}'", Tid, relrid);
            DataTable dtCellMegre = DataSource.ExecuteQuery(strCellMerge);
            if (dtCellMegre != null && dtCellMegre.Rows.Count > 0)
            {
                if (dtAreaDfn != null && dtAreaDfn.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtAreaDfn.Rows)
                    {
                        int relroww = int.Parse(dr["RelRow"] + "");
                        int relcoll = int.Parse(dr["RelCol"] + "");
                        int rowNum = int.Parse(dr["RowNum"] + "");
                        int colNum = int.Parse(dr["ColNum"] + "");
                        // Rectangles run from RelRow for RowNum rows and from RelCol for ColNum
                        // columns, with exclusive upper bounds.
                        int maxRow = relroww + rowNum;
                        int maxCol = relcoll + colNum;

                        for (int i = relroww; i < maxRow; i++)
                        {
                            for (int t = relcoll; t < maxCol; t++)
                            {
                                string wh = " Tid='{0}' and RelRid='{1}' and ColId='{2}' and RowId='{3}' ";
                                wh = string.Format(wh, Tid, relrid, t.ToString(), i.ToString());
                                DataRow[] datr = dtCellMegre.Select(wh);
                                if (datr.Length > 0)
                                {
                                    continue;
                                }


                                string where = "SELECT * FROM dbo.Stat_RptAreaDfnDisplay where tid ='{0}'";
                                where = string.Format(where, Tid);
                                DataTable dtAreaDfnDisplay = DataSource.ExecuteQuery(where);
                                #region
                                where = "SELECT * FROM dbo.Stat_RptAreaDfn where tid ='{0}'";
                                where = string.Format(where, Tid);
                                DataTable dtAreaDfn1 = DataSource.ExecuteQuery(where);
                                #endregion
                                // The column is converted as if on row 1 and the row as if on
                                // column 1, so only merges on row 1 and on column 1 affect the two
                                // numbers.
                                int newColId = getDisplayNum(relrid, t, 1, dtAreaDfn1, dtAreaDfnDisplay, dtCellMegre, "C");
                                int newRowId = getDisplayNum(relrid, 1, i, dtAreaDfn1, dtAreaDfnDisplay, dtCellMegre, "R");
                                if (newColId == colid && newRowId == rowid)
                                {
                                    rowid = i;
                                    colid = t;
                                    // The first matching cell in row-then-column order wins.
                                    return;
                                }

                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// 根据nolid 和 rowid 计算出displayColId 、displayRowId
        /// </summary>
        private static int getDisplayNum(int relrid, int colid, int rowid, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge, string type)
        {
            // Converts a stored column (type "C") or row (type "R") to its display number. For the
            // area of relrid containing the cell, the result is the area's display start plus the
            // offset from RelCol or RelRow, minus the merged cells passed on the way. If no area
            // contains the cell, or the area has no display row, the input number is returned
            // unchanged.
            string where = "";
            int retnum = 0;
            if (type == "R")
            {
                retnum = rowid;
            }
            if (type == "C")
            {
                retnum = colid;
            }

            if (dtAreaDfn.Rows.Count > 0)
            {
                where = "relrid='" + relrid + "'";
                DataRow[] curAreaDfn = dtAreaDfn.Select(where);
                if (curAreaDfn.Length != 0)
                {
                    foreach (DataRow dr in curAreaDfn)
                    {

                        string sCol = dr["RelCol"].ToString();
                        int iCol = int.Parse(sCol);
                        sCol = dr["RelRow"].ToString();
                        int iRel = int.Parse(sCol);
                        sCol = dr["RowNum"].ToString();
                        int iRowNum = int.Parse(sCol);
                        sCol = dr["ColNum"].ToString();
                        int iColNum = int.Parse(sCol);
                        // The cell must lie inside the rectangle, whose end is exclusive: RelCol 2
                        // with ColNum 4 covers columns 2 to 5.
                        if (rowid >= iRel && rowid < iRel + iRowNum && colid >= iCol && colid < iCol + iColNum)
                        {
                            where = "relrid='" + relrid + "' AND RelRow='" + iRel + "' AND RelCol='" + iCol + "'";
                            if (dtAreaDfnDisplay.Select(where).Length != 0)
                            {
                                DataRow drDisplay = dtAreaDfnDisplay.Select(where)[0];

                                sCol = drDisplay["displayColNum"].ToString();
                                int iDisColNum = int.Parse(sCol);
                                sCol = drDisplay["displayRowNum"].ToString();
                                int iDisRowNum = int.Parse(sCol);
                                if (type == "C")
                                {
                                    where = "relrid='" + relrid + "' AND colid>='" + iCol + "' AND rowid='" + rowid + "'  AND colid<='" + colid + "'";
                                    // Counts merged cells on this row from the area's first column
                                    // up to this column, inclusive. With displayColNum 1, RelCol
                                    // 2, column 5 and merges at columns 3 and 4: 1 + 5 - 2 - 2 =
                                    // 2.
                                    int iCellMergeCount = dtCellMerge.Select(where).Length;
                                    retnum = iDisColNum + colid - iCol - iCellMergeCount;
                                }
                                if (type == "R")
                                {
                                    where = "relrid='" + relrid + "' AND colid='" + colid + "' AND rowid>='" + iRel + "' AND rowid<='" + rowid + "'";
                                    // The row case counts merged cells down this column from
                                    // RelRow to rowid: displayRowNum 10, RelRow 1, row 4 and one
                                    // merge give 10 + 4 - 1 - 1 = 12.
                                    int iCellMergeCount = dtCellMerge.Select(where).Length;
                                    retnum = iDisRowNum + rowid - iRel - iCellMergeCount;

                                }
                            }
                        }
                    }
                }
            }
            return retnum;
        }

        /// <summary>
        /// Returns true when the string parses as an int: "7" and "-3" give true, "B" and "" give
        /// false. Tag splitting and value checks rely on this meaning.
        /// </summary>
        private static bool IsNaN(string str)
        {
            try
            {
                int a = int.Parse(str);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns column letters into a 1-based number from their ASCII codes minus 64: "A" is 1,
        /// "Z" is 26, and "AB" is 1 × 26 + 2 = 28. Lower-case letters are not folded ("a" gives
        /// 33), and empty or three-letter input returns 1.
        /// </summary>
        private static int asciiEncodingByString(string str)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            if (str.Length == 1)
            {

                byte[] byteArray = ascii.GetBytes(str);
                return byteArray[0] - 64;
            }
            else if (str.Length == 2)
            {
                byte[] byteArray = ascii.GetBytes(str.Substring(0, 1));
                byte[] byteArray2 = ascii.GetBytes(str.Substring(1, 1));

                return (byteArray[0] - 64) * 26 + (byteArray2[0] - 64);
            }
            return 1;
        }
        #endregion
        /// <summary>
        /// 获取 Uid
        /// </summary>
        private static void getUnitInfo(DataSet ds, string curPid, string curentUid, string nodeId, ref string Uid)
        {
            // Reads the unit from fixed rows of the XML: row 0 is its code, row 3 its name and
            // rows 4 to 9 contact fields, so a short file throws an index error. It tries, in
            // order, the dotted code and the undotted code among units of the current period, then
            // an exact name; the first hit is updated and its id returned through Uid. Otherwise a
            // new unit is created under the incoming Uid. Errors are logged and rethrown.
            try
            {
                string uid = "";
                string GKDmCod = "";
                DataTable dt = ds.Tables[0];
                string dmcod = EscapeSql(dt.Rows[0]["Val"]);
                string name = EscapeSql(dt.Rows[3]["Val"]);
                // An undotted code whose length is a multiple of 3 is regrouped in threes, so
                // "001002" becomes "001.002"; any other undotted length leaves GKDmCod empty, and
                // a dotted code is used as given.
                if (dmcod.IndexOf(".") == -1)
                {
                    if (dmcod.Length % 3 == 0)
                    {
                        for (int i = 0; i < dmcod.Length / 3; i++)
                            GKDmCod = GKDmCod + "." + dmcod.Substring(i * 3, 3);

                        GKDmCod = GKDmCod.Substring(1);
                    }

                }
                else
                {
                    GKDmCod = dmcod;
                }

                #region 判断
                // Only units linked to curPid through Stat_RptUnits_Periods_R are considered.
                uid = DataSource.ExecuteScalar(string.Format("SELECT TOP 1 UID from dbo.Stat_RptUnits_DmCod_R WHERE UID IN ( select Uid from dbo.Stat_RptUnits_Periods_R WHERE Pid = '{0}') AND DmCod = '{1}'", curPid, GKDmCod)) + "";

                if (!string.IsNullOrEmpty(uid))
                {
                    updateUnitInfoByRpt000Xml(ds, curPid, curentUid, nodeId, uid);
                    Uid = uid;
                    return;
                }




                // Second try with the dots removed, matching units whose stored code has no dots.
                uid = DataSource.ExecuteScalar(string.Format("SELECT TOP 1 UID from dbo.Stat_RptUnits_DmCod_R WHERE UID IN ( select Uid from dbo.Stat_RptUnits_Periods_R WHERE Pid = '{0}') AND DmCod = '{1}'", curPid, GKDmCod.Replace(".", ""))) + "";
                if (!string.IsNullOrEmpty(uid))
                {
                    updateUnitInfoByRpt000Xml(ds, curPid, curentUid, nodeId, uid);
                    Uid = uid;
                    return;
                }



                // Last try: an exact name match across all units, regardless of period.
                uid = DataSource.ExecuteScalar(string.Format("select uid from stat_rptunits where name = '{0}'", name)) + "";
                if (!string.IsNullOrEmpty(uid))
                {
                    updateUnitInfoByRpt000Xml(ds, curPid, curentUid, nodeId, uid);
                    Uid = uid;
                    return;
                }
                #endregion

                int uOrder = 1;
                #region warn
                // Display order comes from the highest inpfrq for the undotted code in PartyMana,
                // defaulting to 1.
                string sql = "SELECT TOP 1 inpfrq FROM PartyMana WHERE DmLevCod='{0}' ORDER BY inpfrq desc";
                sql = string.Format(sql, dmcod.Replace(".", ""));
                DataTable dt1 = DataSource.ExecuteQuery(sql);
                if (dt1.Rows.Count > 0)
                {
                    uOrder = Convert.ToInt32(dt1.Rows[0][0]);
                }
                #endregion

                // The spelling column is computed by the database function dbo.GetPy from the
                // name.
                sql = "select dbo.GetPy('{0}')";
                sql = string.Format(sql, name);

                string pinyin = EscapeSql(DataSource.ExecuteScalar(sql));//拼音

                string RelMan = EscapeSql(dt.Rows[4]["Val"]);//填报人

                string RelLeader = EscapeSql(dt.Rows[5]["Val"]);//主管领导

                string PSN7 = EscapeSql(dt.Rows[6]["Val"]);//负责人

                string dep = EscapeSql(dt.Rows[7]["Val"]);//负责人

                string dut = EscapeSql(dt.Rows[8]["Val"]);//负责人

                string PSM7 = PSN7 + "-" + dep + "-" + dut;

                string telephone = EscapeSql(dt.Rows[9]["Val"]);//电话


                // LIKE uses the name as its pattern, so '%' or '_' in a name act as wildcards.
                // Every unit found is deleted, with its hierarchy links, before the new unit is
                // inserted.
                sql = "select uid from stat_rptunits where name like '{0}'";
                sql = string.Format(sql, name);

                DataTable dt2 = DataSource.ExecuteQuery(sql);
                string curCID = DataSource.ExecuteScalar(string.Format("SELECT Cid FROM dbo.Stat_RptPeriodsCatalog_R WHERE Pid ='{0}'", curPid)) + "";
                string delExpreStr = "";
                string delExpreStrWithCurUnitId = "";
                string updatePostilExpreWithNewUid = "";

                #region 判断是否有为PID以外的其他统计年、季、月（Pid）设置初始单位情况的，若有则删除

                if (dt2.Rows.Count > 0)
                {

                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        string uidDel = dt2.Rows[i][0] + "";
                        //对于其他统计年、季、月（Pid）设置初始单位情况的，先保存再删除
                        if (!string.IsNullOrEmpty(curCID))
                        {
                            // When the period has a catalog, the deleted unit's comment rows in
                            // stat_rptpostil{Cid} are copied into stat_rptpostil_Cid_NewUid_temp
                            // tagged with the new Uid (the temp table is created empty from that
                            // table if missing) and restored under the new Uid after the insert.
                            // The string is reassigned on each loop pass, so only the last deleted
                            // unit's rows are carried over.
                            delExpreStrWithCurUnitId = @" IF NOT EXISTS ( SELECT  id  FROM    sysobjects  WHERE   [name] = 'stat_rptpostil_Cid_NewUid_temp'   AND xtype = 'U' )  
                                                    IF EXISTS ( SELECT  id  FROM    sysobjects  WHERE   [name] = 'stat_rptpostil{0}'   AND xtype = 'U' )
                                                           SELECT a.*,NEWID() AS NewUid INTO stat_rptpostil_Cid_NewUid_temp  FROM [stat_rptpostil{0}] a WHERE 1=0
                                           insert INTO stat_rptpostil_Cid_NewUid_temp SELECT a.*,'{2}' AS NewUid  FROM [stat_rptpostil{0}] a WHERE Uid = '{1}'  ";
                            delExpreStrWithCurUnitId = string.Format(delExpreStrWithCurUnitId, curCID, uidDel, Uid);

                            updatePostilExpreWithNewUid = string.Format("IF EXISTS ( SELECT  id  FROM    sysobjects  WHERE   [name] = 'stat_rptpostil_Cid_NewUid_temp'   AND xtype = 'U' ) INSERT INTO  [stat_rptpostil{0}] SELECT [NewUid] ,[Tid],[RelRid],[RowId] ,[ColId] ,[val] ,[valTitle] FROM stat_rptpostil_Cid_NewUid_temp where NewUid = '{1}';delete  FROM stat_rptpostil_Cid_NewUid_temp where NewUid = '{1}';", curCID, Uid);
                        }

                        // Appended once per deleted unit: its hierarchy rows as child or parent,
                        // then its unit row.
                        delExpreStr += @" delete from stat_rptunits_hiber where dmcod='{0}' or dmparentcod='{0}' 
                                 delete from stat_rptunits where uid='{0}' ";
                        delExpreStr = string.Format(delExpreStr, uidDel);
                    }
                }

                #endregion

                // Creates the unit, sets rpttime (style 20 matches the yyyy-MM-dd HH:mm:ss text),
                // links it under curentUid at level 1, and links it to the period as (Uid, curPid,
                // nodeId).
                string replaceExpreStr = @" insert into stat_rptunits(uid,uorder,name,rptname,tel,uspell,relman,relleader) 
                                    select '{0}','{1}','{2}','{2}','{3}','{4}','{5}','{6}'
                                    UPDATE stat_rptunits SET  rpttime=CONVERT(DATETIME,'{7}',20) where uid='{0}'
                                    insert into stat_rptunits_hiber
                                    select '{0}','{8}',1
                                    insert into stat_rptUnits_Periods_R
                                    select '{0}','{9}','{10}'";

                replaceExpreStr = string.Format(replaceExpreStr, Uid, uOrder, name, telephone, pinyin, RelMan, RelLeader, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), curentUid, curPid, nodeId);

                // Relates the new unit to every template of every group in the period's catalog,
                // all with orderId 1.
                string addlAllRepTemplateExpre = @"
	                 INSERT INTO dbo.Stat_RptUnitRptRelate (Uid,Cid,Gid,Tid,orderId)
	                 SELECT '{0}',Stat_RptGroupsCatalog_R.Cid,Stat_RptGroupsCatalog_R.Gid,Stat_RptTemplates.Tid,'1' FROM  
	                  dbo.Stat_RptPeriodsCatalog_R 
	                INNER JOIN dbo.Stat_RptGroupsCatalog_R ON dbo.Stat_RptPeriodsCatalog_R.Cid = dbo.Stat_RptGroupsCatalog_R.Cid 
	                INNER JOIN dbo.Stat_RptTemplates ON dbo.Stat_RptGroupsCatalog_R.Gid = dbo.Stat_RptTemplates.Gid 
	                WHERE Stat_RptPeriodsCatalog_R.pid='{1}'     ";
                addlAllRepTemplateExpre = string.Format(addlAllRepTemplateExpre, Uid, curPid);

                // Copy comments, delete old units, insert the new one, restore comments, relate
                // templates: the pieces run as one batch in this order, which the restore step
                // depends on.
                string sqlexpre = delExpreStrWithCurUnitId + delExpreStr + replaceExpreStr + updatePostilExpreWithNewUid + addlAllRepTemplateExpre;
                DataSource.ExecuteNonQuery(sqlexpre);

                // Inserts or updates the code link with dmcod exactly as read from the file,
                // dotted or not.
                DataSource.ExecuteNonQuery(string.Format(@"IF NOT EXISTS (SELECT UID from dbo.Stat_RptUnits_DmCod_R WHERE UID ='{0}') INSERT INTO Stat_RptUnits_DmCod_R SELECT NEWID(),'{0}','{1}'  ELSE    UPDATE Stat_RptUnits_DmCod_R SET DmCod = '{1}' WHERE UID = '{0}'", Uid, dmcod));
            }
            catch (Exception ee)
            {
                log4.Error("使用rpt000.xml中的数据更新统计单位信息（先删后增）时出错，错误信息：");
                log4.Error(ee.Message);
                throw;

            }

        }


        /// <summary>
        /// Refreshes an existing unit from the same fixed XML rows: its fields and rpttime are
        /// overwritten, a level-1 link under curentUid is added if curentUid exists and the link is
        /// missing, and a period link is added if missing. The unit's rows in the catalog's
        /// Stat_RptData, Stat_RptComment and Stat_RptTemplatesExpData tables are then deleted so
        /// the import can refill them. Errors are logged but not rethrown, so getUnitInfo still
        /// returns the matched id.
        /// </summary>
        private static void updateUnitInfoByRpt000Xml(DataSet ds, string curPid, string curentUid, string nodeId, string Uid)
        {
            try
            {
                DataTable dt = ds.Tables[0];
                string dmcod = EscapeSql(dt.Rows[0]["Val"]);

                int uOrder = 1;
                #region warn
                string sql = "SELECT TOP 1 inpfrq FROM PartyMana WHERE DmLevCod='{0}' ORDER BY inpfrq desc";
                // Unlike getUnitInfo, the code is used here as read, so a dotted code only matches
                // PartyMana rows stored with dots.
                sql = string.Format(sql, dmcod);
                DataTable dt1 = DataSource.ExecuteQuery(sql);
                if (dt1.Rows.Count > 0)
                {
                    uOrder = Convert.ToInt32(dt1.Rows[0][0]);
                }
                #endregion

                string name = EscapeSql(dt.Rows[3]["Val"]);

                sql = "select dbo.GetPy('{0}')";
                sql = string.Format(sql, name);

                string pinyin = EscapeSql(DataSource.ExecuteScalar(sql));//拼音

                string RelMan = EscapeSql(dt.Rows[4]["Val"]);//填报人

                string RelLeader = EscapeSql(dt.Rows[5]["Val"]);//主管领导

                string PSN7 = EscapeSql(dt.Rows[6]["Val"]);//负责人

                string dep = EscapeSql(dt.Rows[7]["Val"]);//负责人

                string dut = EscapeSql(dt.Rows[8]["Val"]);//负责人

                string PSM7 = PSN7 + "-" + dep + "-" + dut;

                string telephone = EscapeSql(dt.Rows[9]["Val"]);//电话

                #region warn
                string curCID = DataSource.ExecuteScalar(string.Format("SELECT Cid FROM dbo.Stat_RptPeriodsCatalog_R WHERE Pid ='{0}'", curPid)) + "";
                #endregion

                string sqlexpre = " update stat_rptunits set uorder='{1}',name='{2}',rptname='{2}',tel='{3}',uspell='{4}',relman='{5}',relleader='{6}' where uid = '{0}'\r\n                                    UPDATE stat_rptunits SET  rpttime=CONVERT(DATETIME,'{7}',20) where uid='{0}'\r\n                                  if exists(select name from Stat_RptUnits where uid = '{8}')  if not exists ( select * from stat_rptunits_hiber where dmcod = '{0}' and dmparentcod = '{8}' and dmparentLev = 1)  insert into stat_rptunits_hiber  select '{0}','{8}',1\r\n                                    if not exists (select * from Stat_RptUnits_Periods_R where uid = '{0}' and pid = '{9}' and nodeid = '{10}')  insert into stat_rptUnits_Periods_R  select '{0}','{9}','{10}'";

                #region
                sqlexpre = string.Format(sqlexpre, Uid, uOrder, name, telephone, pinyin, RelMan, RelLeader, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), curentUid, curPid, nodeId);
                #endregion


                DataSource.ExecuteNonQuery(sqlexpre);




                #region 清空表内容
                string cid = DataSource.ExecuteScalar("SELECT Cid FROM dbo.Stat_RptPeriodsCatalog_R WHERE Pid = '" + curPid + "'") + "";
                sql = @"delete FROM dbo.[Stat_RptData{0}] WHERE uid='{1}'";
                sql = string.Format(sql, cid, Uid);
                DataSource.ExecuteNonQuery(sql);

                sql = @"delete FROM dbo.[Stat_RptComment{0}] WHERE uid ='{1}' ";
                sql = string.Format(sql, cid, Uid);
                DataSource.ExecuteNonQuery(sql);

                sql = "delete FROM dbo.[Stat_RptTemplatesExpData{0}] WHERE uid='{1}'";
                sql = string.Format(sql, cid, Uid);
                DataSource.ExecuteNonQuery(sql);

                DataSource.ExecuteNonQuery(string.Format(@"IF NOT EXISTS (SELECT UID from dbo.Stat_RptUnits_DmCod_R WHERE UID ='{0}') INSERT INTO Stat_RptUnits_DmCod_R SELECT NEWID(),'{0}','{1}'  ELSE    UPDATE Stat_RptUnits_DmCod_R SET DmCod = '{1}' WHERE UID = '{0}'", Uid, dmcod));


                #endregion
            }
            catch (Exception ee)
            {
                log4.Error("使用rpt000.xml中的数据更新统计单位信息（使用组织编码DmCod匹配单位）时出错，错误信息：");
                log4.Error(ee.Message);
            }

        }

        #region 转换实体object为int
        /// <summary>
        /// 转换实体object为int
        /// </summary>
        /// <param name="obj">实体</param>
        /// <returns>int</returns>
        private static int toInt32(object obj)
        {
            // Returns the int value of obj's text, or logs and returns 0 when it does not parse;
            // null and "" both give 0.
            try
            {
                return int.Parse(obj + "");
            }
            catch (Exception ee)
            {
                log4.Error(ee.Message);
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles each single quote so a value can sit inside a '...' SQL literal: "it's"
            // becomes "it''s", and null becomes an empty string.
            return (value + "").Replace("'", "''");
        }


        #endregion
    }
}
