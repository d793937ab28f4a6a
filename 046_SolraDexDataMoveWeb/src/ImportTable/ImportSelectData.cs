/*
 * Imports training and related records from XML files unpacked into a session folder into tables
 * of the same name. Each row becomes an insert or an update, depending on whether its RecordID
 * already exists in the database. Execute reads the chosen info sets, hands each DataSet to
 * TableImportDataFromXML, then zips the run log and puts the counters on the form context for the
 * result page. For each table the order matters: InitKeys loads key metadata, initA00 uses it to
 * decide for each distinct A00 whether its foreign keys resolve, and only then are rows written,
 * counted and, for A11, listed in a result workbook built by ExportA11msg. Instance fields carry
 * the counters, the log writer and the A00 map between these steps, while the static persent and
 * the persent response cookie report progress to the client.
 */
using System;
using System.Collections;
using System.Linq;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.IO;
using SolraDex.DataMove.Data;
using SolraDex.BAP.Util;
using System.Xml;
using Aspose.Cells;

namespace SolraDex.DataMove.Web.ImportTable
{
    /// <summary>
    /// Handles one import request. Counters and the result buffers are instance fields, so their
    /// values accumulate over a single Execute call. persent is static and is therefore shared by
    /// every instance.
    /// </summary>
    class ImportSelectData : SolraDex.ezWeb.Controller.Action
    {
        //处理时间过长 begin
        public static int persent = 0;//全局进度
        //处理时间过长 end
        string primaryKey = "";
        string UQKey = "";
        /// <summary>
        /// Parallel arrays filled by GetTableFK. Entry i holds the referenced table, the referenced
        /// column and the local column of foreign key i. All three are null when the current table
        /// has no foreign key.
        /// </summary>
        string[] foreignTargetTables;
        string[] foreignTargetKeys;
        string[] foreignParentKeys;
        /// <summary>
        /// Read from log.config in InitLog. The value 1 lets the WriteLogDebug overloads write; any
        /// other value silences them.
        /// </summary>
        int logWeight = 0;
        /// <summary>
        /// Number of A11 rows written successfully, reported as successCount.
        /// </summary>
        int countNum = 0;
        /// <summary>
        /// Rows processed in all tables so far. It is the numerator of the progress percentage.
        /// </summary>
        int count = 0;
        /// <summary>
        /// Row count of the A11 XML set and the progress denominator. It stays 0 until A11 is
        /// loaded, and while it is 0 no progress is computed.
        /// </summary>
        int totalNum = 0;
        /// <summary>
        /// A11 rows rejected as duplicates, or failing with an error other than truncation.
        /// </summary>
        int premaryCount = 0;
        /// <summary>
        /// A11 rows skipped because their A00 failed the foreign key check.
        /// </summary>
        int refrensCount = 0;
        /// <summary>
        /// Number of distinct A00 values in the A11 set, taken from htA00.
        /// </summary>
        int personCount = 0;
        /// <summary>
        /// Log writer opened by InitLog. Every WriteLog call needs it, so InitLog must run first;
        /// Execute closes it before zipping the log folder.
        /// </summary>
        StreamWriter sw = null;
        /// <summary>
        /// Maps each distinct A00 of the current table to whether CheckRowFK passed for it. initA00
        /// rebuilds it for each table; it is read to skip rows and to drive execProcPerRow and
        /// DeleteAll.
        /// </summary>
        Hashtable htA00 = new Hashtable();
        /// <summary>
        /// Folder of the unzipped import files, taken from the session. The XML files, the log
        /// folder and log.zip all live under it.
        /// </summary>
        string path;
        string allRecordID = "";
        /// <summary>
        /// Request flag. When it equals true in any letter case, the existing rows of each A00 are
        /// deleted before importing.
        /// </summary>
        string moshi;
        /// <summary>
        /// Response of the current request, kept so that any method can write progress to its
        /// persent cookie.
        /// </summary>
        HttpResponse hr;
        /// <summary>
        /// Comma-separated A00 values that have at least one A11 row written.
        /// </summary>
        string allA00 = "";
        string noPassRecordID = "";
        /// <summary>
        /// BJJA11_GB rows written successfully.
        /// </summary>
        int otherNum = 0;
        /// <summary>
        /// Rows that checkDiff added to the difference sheet.
        /// </summary>
        int DiffPxbCnt = 0;
        /// <summary>
        /// A11 rows whose error message contains 截断.
        /// </summary>
        int LongColValueCnt = 0;
        /// <summary>
        /// Folder where ExportA11msg saves the result workbook.
        /// </summary>
        string xlsPath = SolraDex.ezWeb.Constant.AppPath + "modules\\Report\\doc\\Temp";//培训统计
        string RecordIDs = "";//执行成功的记录的RecordID集合
        string ImportType = "";//当前操作的市新增还是修改
        string ImportResult = "";//保存该条数据的导入是否成功

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //处理时间过长 begin
            //设置进度初始值
            
            hr = response;
            // The session copy of progress starts at 0 and is overwritten after every row in
            // TableImportDataFromXML.
            HttpContext.Current.Session.Add("importTable_persent", 0);
            //处理时间过长 end


            string ip = request.UserHostAddress;
            // userid holds the selected info sets separated by commas. The part of each entry
            // before a colon names both the XML file and the target table.
            string jihe = request["userid"];
            string[] ss = jihe.Split(',');
            // moshi and the session value unZipFilePath are required, because both are
            // dereferenced without a check.
            moshi = request["moshi"].ToLower();
            path = HttpContext.Current.Session["unZipFilePath"].ToString();
            string time = DateTime.Now.ToString().Replace("/", "-");

            // The log is opened before the try block because both the catch and the code after it
            // write to or close sw.
            InitLog();
            try
            {
                WriteLog("开始导入：" + time, 2);
                foreach (string s in ss)
                {
                    // Each info set gets its own DataSet, so tables from earlier sets are not
                    // imported again.
                    DataSet ds = new DataSet();
                    string infoSetName = s.Split(':')[0] ?? "";
                    string xmlFile = path + "\\" + infoSetName + @".xml";

                    WriteLogDebug("", 4);
                    WriteLog("开始加载信息集：" + s, 2);
                    // ReadXml infers the schema. The first table is then renamed to the info set
                    // name because that name is used as the target table in every statement.
                    ds.ReadXml(xmlFile);
                    WriteLogDebug("成功把XML文件转换为DATASET", 1);
                    ds.Tables[0].TableName = infoSetName;
                    //初始总记录数
                    if (infoSetName == "A11")
                    {
                        // Only the A11 row count feeds progress. For example, with 200 rows the
                        // percentage rises by 1 after every second processed row.
                        totalNum = ds.Tables[0].Rows.Count;
                    }
                    TableImportDataFromXML(ds);
                    if (infoSetName == "A11")
                    {
                        // countNum and otherNum are cumulative over the request, so these totals
                        // include rows from earlier sets.
                        WriteLog("************************共执行数据：" + countNum + "条数据", 2);
                        WriteLog("************************执行成功：" + s, 2);
                    }
                    else
                    {
                        WriteLog("************************共执行数据：" + otherNum + "条数据", 2);
                        WriteLog("************************执行成功：" + s, 2);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole loop, so later info sets are not imported. The
                // cookie is reset to 0 so the client stops showing progress.
                WriteLogDebug("", 4);
                hr.Cookies["persent"].Value = "0";
                WriteLog("！！！！！！！！！！！！！！！！！！！！！！！！执行过程中出现错误", 2);
                WriteLog(ex.Message, 1);
            }
            // The writer is closed before zipping so that Result.log is flushed and complete in
            // the archive.
            sw.Close();
            ZipUtil.ServerDir = path + "\\log";
            // Packs the log folder into log.zip next to it.
            ZipUtil.ZipFolder(path + "\\log", path + "\\log.zip");
            
            form.Ctx.Put("logPath", path.Substring(path.IndexOf("modules"), path.Length - path.IndexOf("modules")).Replace("\\","\\\\") + "\\\\log.zip");
            // These counters are handed to the view that the success forward renders.
            form.Ctx.Put("successCount",countNum);
            form.Ctx.Put("refrensCount",refrensCount);
            form.Ctx.Put("premaryCount", premaryCount);
            form.Ctx.Put("people", personCount);
            form.Ctx.Put("count", totalNum);
            form.Ctx.Put("diffCnt", DiffPxbCnt);
            form.Ctx.Put("LongColValueCnt", LongColValueCnt);
            ////处理时间过长 begin
            hr.Cookies["persent"].Value = "0";
            ////处理时间过长 end

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Imports each table of the DataSet row by row. After each valid table it builds the
        /// result workbook; after A11 it runs the per-person procedure and sets progress to 100.
        /// </summary>
        public void TableImportDataFromXML(DataSet ds)
        {
            foreach (DataTable dt in ds.Tables)
            {
                // A table that fails CheckTable is skipped, result workbook included. The A11
                // follow-up further down sits outside this block, so it still runs.
                if (CheckTable(dt))
                {
                    // Keys must be loaded first because initA00 calls CheckRowFK, which reads the
                    // foreign key arrays.
                    InitKeys(dt);
                    initA00(dt);//不存在的人员剔除在数组外
                    if (dt.TableName == "A11")
                    {
                        personCount = htA00.Count;
                    }
                    if (moshi.ToLower() == "true")
                    {
                        // This runs before any row is written, so with moshi true the rows of
                        // every A00 in the file are replaced rather than merged.
                        DeleteAll(dt.TableName);//处理遗留数据，这些数据是在导入时没有自定义表结构时有的
                    }
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        WriteLogDebug("…………一行语句执行开始…………………………………………", 1);
                        // GetSqlFromRow queries the table, so the insert or update choice reflects
                        // the database at this moment, including rows written earlier in this
                        // loop.
                        string sql = GetSqlFromRow(dt, i);

                        // An insert statement starts with a space, which puts insert at index 1,
                        // while an update starts at index 0. The test > 0 tells them apart.
                        if (sql.IndexOf("insert") > 0)
                        {
                            ImportType = "Insert";
                        }
                        else
                        {
                            ImportType = "Edit";
                        }
                        count++;
                        //处理时间过长 begin
                        //设置进度是当前执行sql所在行的行号与总记录数的比值。
                        //Cookies保存的是给客户端的进度值                       
                        if (totalNum != 0)
                            if (persent != count * 100 / totalNum || persent == 98)
                            {
                                // Integer division: for example, count 37 with totalNum 150 gives
                                // 3700 / 150 = 24. The cookie is rewritten only when the value
                                // changes or when it stands at 98.
                                persent = count * 100 / totalNum;
                                hr.Cookies["persent"].Value = persent.ToString();
                            }
                        //更新全局进度
                        HttpContext.Current.Session.Add("importTable_persent", persent);
                        //处理时间过长 end

                        if ((bool)htA00[dt.Rows[i]["A00"]])
                        {
                            try
                            {
                                #region

                                #region 针对不同的表名分流处理

                                #region 表名为A11的数据

                                if (dt.TableName == "A11")
                                {
                                    // An insert runs only when checkA11Repect finds no earlier
                                    // imported row with the same person, course name, hours and
                                    // start. Updates always run.
                                    if (
                                        (sql.IndexOf("insert") > -1 && !checkA11Repect(dt, i))
                                        ||
                                        sql.IndexOf("update") > -1
                                    )
                                    {
                                        DataSource.ExecuteNonQuery(sql);
                                        countNum++;
                                        // The operation log entry is written only after the
                                        // statement itself has succeeded.
                                        insert_OP_LOG(dt, i);
                                        // Entries have the form RecordID_type_y| for a success and
                                        // RecordID_type_n_reason| for a failure. They are parsed
                                        // after the row loop.
                                        RecordIDs = RecordIDs + dt.Rows[i]["RecordID"].ToString() + "_" + ImportType + "_y|";
                                        //保存执行成功的A11的RecordID
                                        string A00 = dt.Rows[i]["A00"].ToString();
                                        // The A00 is appended only when a substring search does
                                        // not already find it in the list.
                                        if (allA00.IndexOf(A00) == -1)
                                        {
                                            allA00 = allA00 + A00 + ",";
                                        }
                                        WriteLogDebug("下面的语句："+sql+"--执行成功", 1);
                                    }
                                    else
                                    {
                                        WriteLog("*************由于人员ID、培训班名称、培训学时项重复，下面的语句没有执行。" + sql, 1);
                                        premaryCount++;
                                        string recordId = dt.Rows[i]["RecordID"].ToString();
                                        RecordIDs = RecordIDs + recordId + "_" + ImportType + "_n_" + "由于人员ID、培训班名称、培训学时项重复" + "|";
                                    }
                                }

                                #endregion

                                #region 表名为非A11的数据

                                else
                                {
                                    #region 如果是BJJA11_GB的数据

                                    if (dt.TableName == "BJJA11_GB")
                                    {
                                        if (
                                            (sql.IndexOf("insert") > -1 && !checkBJJA11_GBRepect(dt, i))
                                            ||
                                            sql.IndexOf("update") > -1
                                        )
                                        {
                                            // Errors in this branch are logged and swallowed here,
                                            // so they never reach the outer catch and add to no
                                            // counter.
                                            try
                                            {
                                                DataSource.ExecuteNonQuery(sql);
                                                otherNum++;
                                                WriteLogDebug("下面的语句："+sql+"--执行成功", 1);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog("*************执行语句:" + sql + "时报错:" + ex.Message, 1);
                                            }
                                        }
                                        else
                                        {
                                            WriteLog("*************由于人员ID、计算时间重复，下面的语句没有执行。" + sql, 1);
                                        }
                                    }

                                    #endregion 如果是BJJA11_GB的数据
                                }

                                #endregion 针对不同的类型分流处理

                                #endregion

                                #endregion
                            }
                            catch (Exception ex)
                            {
                                WriteLog("*************执行语句:" + sql + "时报错:" + ex.Message, 1);
                                // For A11, a message containing 截断 counts toward LongColValueCnt
                                // and any other error toward premaryCount.
                                if (dt.TableName == "A11")
                                {
                                    if (ex.Message.IndexOf("截断") > -1){
                                        LongColValueCnt++;
                                    }
                                    else{
                                        premaryCount++;
                                    }
                                    string recordId = dt.Rows[i]["RecordID"].ToString();
                                    // Underscores are stripped from the message because the entry
                                    // is split on underscores later, and the reason must stay in
                                    // one field.
                                    RecordIDs = RecordIDs + recordId + "_" + ImportType + "_n_" + ex.Message.Replace("_", "") + "|";
                                }
                            }
                        }
                        else
                        {
                            WriteLog("*************下面的语句：" + sql + "--由于外键约束，执行失败************", 1);
                            if (dt.TableName == "A11")
                            {
                                // The failure reason is fixed text, because no statement was run
                                // for this row.
                                RecordIDs = RecordIDs + dt.Rows[i]["RecordID"].ToString() + "_" + ImportType + "_n_" + "数据库中不包含此人员" + "|";
                                refrensCount++;
                            }
                        }
                        WriteLogDebug("…………一行语句执行结束…………………………………………", 1);
                    }

                    //保存导入失败信息
                    DataSet ds2 = new DataSet();
                    if (RecordIDs != "")
                    {
                        DataTable dtTemp2 = new DataTable();
                        dtTemp2.TableName = "培训数据导入结果";
                        dtTemp2.Columns.Add(new DataColumn("姓 名", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("职 务", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("培训班名称", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("培训班类型", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("培训起始时间", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("培训结束时间", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("天数", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("学时", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("导入是否成功", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("导入类别", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("A00", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("RecordID", typeof(string)));
                        dtTemp2.Columns.Add(new DataColumn("导入失败原因", typeof(string)));

                        // The trailing bar is removed so that Split yields no empty last entry.
                        RecordIDs = RecordIDs.TrimEnd('|');
                        string[] recs = RecordIDs.Split('|');
                        for (int j = 0; j < recs.Length; j++)
                        {
                            string reson = "";
                            // Parsing assumes the RecordID contains no underscore, since the first
                            // field ends at the first underscore.
                            string recordId = recs[j].Split('_')[0];
                            string importType = recs[j].Split('_')[1];
                            string importResult = recs[j].Split('_')[2];
                            // Success entries have three fields and failures have four, the fourth
                            // being the reason.
                            if (recs[j].Split('_').Length > 3)
                            {
                                reson = recs[j].Split('_')[3];
                            }
                            if (importType == "Insert")
                            {
                                importType = "新增";
                            }
                            else
                            {
                                importType = "修改";
                            }
                            if (importResult == "y")
                            {
                                importResult = "成功";
                            }
                            else
                            {
                                importResult = "失败";
                            }
                            // Every entry came from a row of dt, so Select finds it. ImportRow
                            // copies the values of columns whose names match, here A00 and
                            // RecordID. Because one row is imported per entry, the new row sits at
                            // index j.
                            DataRow dr = dt.Select("RecordID = '" + recordId + "'")[0];
                            dtTemp2.ImportRow(dr);
                            string personName = getPersonName(dr["A00"].ToString());
                            string pxbType = getPxbType(dr["A1102"].ToString());
                            string zw = getZWbyA00(dr["A00"].ToString());
                            // An empty or unparsable date makes Convert.ToDateTime throw, and the
                            // catch in Execute then ends the import.
                            string begTime = Convert.ToDateTime(dr["A1107"].ToString()).ToString("yyyy-MM-dd");
                            string endTime = Convert.ToDateTime(dr["A1111"].ToString()).ToString("yyyy-MM-dd");
                            dtTemp2.Rows[j]["姓 名"] = personName;
                            dtTemp2.Rows[j]["职 务"] = zw;
                            dtTemp2.Rows[j]["培训班名称"] = dr["A1131"].ToString();
                            dtTemp2.Rows[j]["培训班类型"] = pxbType;
                            dtTemp2.Rows[j]["培训起始时间"] = begTime;
                            dtTemp2.Rows[j]["培训结束时间"] = endTime;
                            dtTemp2.Rows[j]["天数"] = dr["BJXA1111"].ToString();
                            dtTemp2.Rows[j]["学时"] = dr["BJXA1103"].ToString();
                            dtTemp2.Rows[j]["导入是否成功"] = importResult;
                            dtTemp2.Rows[j]["导入类别"] = importType;
                            dtTemp2.Rows[j]["导入失败原因"] = reson;
                        }
                        // Cleared so that the next table starts with an empty result list.
                        RecordIDs = "";
                        ds2.Tables.Add(dtTemp2);
                    }

                    if (allRecordID != "")
                    {
                        // This sheet copies the captions of dt as string columns, so checkDiff
                        // result rows can be imported by column name.
                        DataTable notImportSuccRecord = new DataTable("导入之后数据不同的培训记录");
                        foreach (DataColumn col in dt.Columns)
                        {
                            notImportSuccRecord.Columns.Add(new DataColumn(col.Caption, typeof(string)));
                        }
                        allRecordID = allRecordID.TrimEnd(',');
                        //去校验
                        string[] allrs = allRecordID.Split(',');
                        WriteLogDebug("…………………………………………以下为导入A11成功的培训数据…………………………………………", 1);
                        for (int i = 0; i < allrs.Length; i++)
                        {
                            string result = "";
                            DataRow allrow = dt.Select("RecordID = '" + allrs[i] + "'")[0];
                            string personName = getPersonName(allrow["A00"].ToString());
                            string pxType = getPxType(allrow["A1101"].ToString());
                            string begTime = allrow["A1107"].ToString();
                            string endTime = allrow["A1111"].ToString();
                            string pxbName = allrow["A1131"].ToString();
                            DataRow resultRow = checkDiff(allrs[i], allrow);
                            if (resultRow != null)
                            {
                                DiffPxbCnt++;
                                notImportSuccRecord.ImportRow(resultRow);
                            }
                        }
                        // Cleared so that the next table starts without RecordIDs to check.
                        allRecordID = "";
                        if (notImportSuccRecord.Rows.Count > 0)
                        {
                            ds2.Tables.Add(notImportSuccRecord);
                        }
                    }

                    //导入失败信息
                    if (ds2.Tables.Count > 0)
                    {
                        // The file name is fixed, so every table that produces results writes to
                        // the same workbook path.
                        ExportA11msg(ds2, "A11培训数据导入信息.xls", xlsPath);
                    }
                }
                if (dt.TableName == "A11")
                {
                    //处理时间过长 begin
                    //导入A11完毕，设置进度为99
                    hr.Cookies["persent"].Value = "99";
                    // Runs after the whole A11 table is written and receives the A00 values
                    // accepted by initA00.
                    execProcPerRow(dt.TableName);
                    //处理时间过长 end

                    //处理时间过长 begin
                    hr.Cookies["persent"].Value = "100";
                    //处理时间过长 end
                }
            }
        }

        /// <summary>
        /// Runs every procedure registered for the table in DataMove_ImportTableProc, in the order
        /// the query returns them.
        /// </summary>
        public void execProc(string tableName)
        {
            DataTable dt = DataSource.ExecuteQuery("select * from DataMove_ImportTableProc where tablename = '" + EscapeSqlValue(tableName) + "'");
            foreach (DataRow dr in dt.Rows)
            {
                DataSource.ExecuteNonQuery("exec " + dr["ProcName"]);
            }
        }

        /// <summary>
        /// Looks up the procedure name for the table in s_ProduceList and executes it for the A00
        /// entries of htA00 marked true, passing the A00 as a quoted argument.
        /// </summary>
        public void execProcPerRow(string tableName)
        {

            string all = DataSource.ExecuteScalar("select pname from s_ProduceList where produceid = '" + EscapeSqlValue(tableName) + "'").ToString();
            string sql = "";
            foreach (DictionaryEntry de in htA00)
            {
                if ((bool)de.Value)
                {
                    sql = " exec " + all + " '" + EscapeSqlValue(de.Key) + "'";
                }
                if (sql != "")
                {
                    DataSource.ExecuteNonQuery(sql);
                }
            }
        }

        /// <summary>
        /// Clears and refills htA00 with one entry per distinct A00, so the foreign key queries run
        /// once per person rather than once per row.
        /// </summary>
        public void initA00(DataTable dt)
        {
            htA00.Clear();
            foreach (DataRow dr in dt.Rows)
            {
                if (!htA00.Contains(dr["A00"]))
                {
                    htA00.Add(dr["A00"], CheckRowFK(dr));//外键约束
                }
            }
        }
        #region 外键处理
        /// <summary>
        /// True，在主表中有相关记录
        /// False，在主表中无相关记录
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public bool CheckRowFK(DataRow dr)
        {
            // With no foreign keys, every row passes.
            if (foreignTargetTables == null)
            {
                return true;
            }
            // Every foreign key must resolve. The first key with no matching row in its target
            // table makes the row fail.
            for (int i = 0; i < foreignTargetKeys.Length; i++)
            {
                if (DataSource.ExecuteQuery("select * from " + foreignTargetTables[i] + " where " + foreignTargetKeys[i] + " = '" + EscapeSqlValue(dr[foreignParentKeys[i]]) + "'").Rows.Count == 0)
                    return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Builds one batch with a delete statement per A00 in htA00 and sends it as a single
        /// command. A00 values that failed the foreign key check are included too.
        /// </summary>
        public void DeleteAll(string table)
        {
            string sql = "";
            foreach (DictionaryEntry de in htA00)
            {
                sql = sql + " delete " + QuoteSqlName(table) + " where a00 = '" + EscapeSqlValue(de.Key) + "'";
            }
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Runs the checks in order and stops at the first one that fails.
        /// </summary>
        public bool CheckTable(DataTable dt)
        {
            //1、tablename
            if (!CheckTable(dt.TableName))
                return false;
            //2、建模和xml中的列名称不一致
            if (!CheckColumnDifferent(dt))
                return false;
            //2、datatype
            if (!CheckColumnField(dt))
                return false;
            //3、长度、精度、标度、是否允许为空、是否主键
            if (!CheckColumnProperty(dt))
                return false;
            //4、主外键
            if (!CheckTableKeys(dt))
                return false;

            return true;
        }

        /// <summary>
        /// Must run before initA00, because the foreign key arrays it fills are read there.
        /// </summary>
        public void InitKeys(DataTable dt){
            GetTablePK(dt.TableName);
            GetTableFK(dt.TableName);
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal. null becomes an
        /// empty string.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Brackets a table or column name and doubles any closing bracket inside it.
        /// </summary>
        private static string QuoteSqlName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Renders one value as a SQL literal followed by a comma. Values ending in +08:00 keep
        /// only their first ten characters, the date part of an XML datetime; an empty string
        /// becomes NULL; anything else is escaped and quoted.
        /// </summary>
        public string columnCheck(string value){
            //由于编码告知表内的结构映射不是100%，得出以下处理
            if (value.EndsWith("+08:00"))
            {
                value = value.Substring(0,10);
            }
            else if (value == "")
            {
                return "NULL,";
            }
            return "'"+EscapeSqlValue(value)+"',";
        }

        /// <summary>
        /// Builds the statement for row k. Every value goes through columnCheck and every name
        /// through QuoteSqlName.
        /// </summary>
        public string GetSqlFromRow(DataTable dt, int k)
        {
            string tableName = dt.TableName;
            string recordId = dt.Rows[k]["RecordID"].ToString();
            string selectSql = "select RecordID from " + QuoteSqlName(tableName) + " where RecordID = '" + EscapeSqlValue(recordId) + "'";
            string option = "insert";
            string sql = "";
            //判断是插入动作还是更新动作
            if (DataSource.ExecuteQuery(selectSql).Rows.Count > 0)
            {
                option = "update";
            }

            //开始拼sql
            if (option == "insert")
            {
                sql = " insert into " + QuoteSqlName(dt.TableName) + " (";
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sql = sql + QuoteSqlName(dt.Columns[i].ColumnName) + ",";
                }
                //增加的额外列，对导入记录进行标记
                if (tableName.ToUpper() == "A11")
                {
                    // For A11 the RecordID is also written to BJXA1120. checkA11Repect relies on
                    // this column being non-null to recognise rows imported earlier.
                    sql += "BJXA1120";
                }
                sql += ") values ( ";
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sql += columnCheck(dt.Rows[k][i].ToString());
                }
                //增加的额外列，对导入记录进行标记
                if (tableName.ToUpper() == "A11")
                {
                    sql += columnCheck(dt.Rows[k]["RecordID"].ToString());
                }
                sql += ") ";
                // Each column and each value ends with a comma, so the comma before a closing
                // bracket is dropped here. For A11 the column list ends with BJXA1120 instead, so
                // only the values list needs this.
                sql = sql.Replace(",)", ")");
            }
            else
            {
                sql = "update " + QuoteSqlName(tableName) + " set ";
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    //update的时候，主键字段不需要插入
                    if (dt.Columns[i].ColumnName != "RecordID")
                    {
                        sql = sql + QuoteSqlName(dt.Columns[i].ColumnName) + "=" + columnCheck(dt.Rows[k][i].ToString());
                    }
                }
                // Removes the comma that columnCheck left after the last assignment.
                sql = sql.TrimEnd(',');
                sql = sql + " where RecordID = '" + EscapeSqlValue(recordId) + "'";
            }
            return sql;
        }

        public bool CheckTable(string table) { return true; }
        public bool CheckColumnDifferent(DataTable dt) { return true; }
        public bool CheckColumnProperty(DataTable dt) { return true; }
        public bool CheckColumnField(DataTable dt) { return true; }
        public bool CheckTableKeys(DataTable dt) { return true; }

        /// <summary>
        /// Stores the primary key name returned by sys_getPrimaryKeyByTableName. On failure the
        /// previous value stays and a note is logged.
        /// </summary>
        public void GetTablePK(string table)
        {
            try
            {
                primaryKey = DataSource.ExecuteScalar("exec sys_getPrimaryKeyByTableName @TableName = '" + EscapeSqlValue(table) + "'").ToString();
            }
            catch (Exception ex)
            {
                WriteLog("当前表没有找到主键", 1);
            }
        }

        public void GetTableFK(string table)
        {
            // Each result row describes one foreign key of the table.
            DataTable dt = DataSource.ExecuteQuery("EXEC sys_getForeignKeyByTableName @TableName = '" + EscapeSqlValue(table) + "'");
            if (dt.Rows.Count > 0)
            {
                foreignParentKeys = new string[dt.Rows.Count];
                foreignTargetKeys = new string[dt.Rows.Count];
                foreignTargetTables = new string[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    // The result columns are read by their names as they stand. A DBNull value
                    // makes the string cast throw.
                    foreignTargetTables[i] = (string)dr["外键继承于"];
                    foreignTargetKeys[i] = (string)dr["外键继承于表的列"];
                    foreignParentKeys[i] = (string)dr["外键列名"];
                }
            }
            else
            {
                // Reset to null so that CheckRowFK does not reuse the keys of a previous table.
                foreignParentKeys = null;
                foreignTargetKeys = null;
                foreignTargetTables = null;
                WriteLog("当前表没有找到外键", 1);
            }
        }

        /// <summary>
        /// Returns the key attribute of the node that cnode selects under the document element. It
        /// returns an empty string when the file does not exist and rethrows any failure as an
        /// ApplicationException with the same message.
        /// </summary>
        public static string GetAppValue(string cnode, string path)
        {
            XmlDocument doc = new XmlDocument();
            string connStr = "";
            try
            {
                if (File.Exists(path))
                {
                    doc.Load(path);
                    XmlNode xNode = doc.DocumentElement.SelectSingleNode(cnode);
                    connStr = xNode.Attributes["key"].Value;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
            return connStr;
        }

        #region 日志相关的函数
        public void InitLog()
        {
            // The log lives in a log subfolder of the upload folder, which is created when it is
            // absent.
            string file = path + "\\log\\Result.log";
            if (!Directory.Exists(path + "\\log"))
            {
                Directory.CreateDirectory(path + "\\log");
            }
            if (File.Exists(file))
            {
                // Deleting the old Result.log means each run starts with a fresh log.
                File.Delete(file);
            }
            sw = new StreamWriter(file);
            // log.config is located three folders above the upload folder, under View\ImportTable.
            // int.Parse needs its value to be numeric.
            logWeight = int.Parse(GetAppValue("logWeight", Path.Combine(path, @"..\..\..\View\ImportTable\log.config")));
        }
        public void WriteLog(string text)
        {
            sw.WriteLine(text);
        }
        public void WriteLogDebug(string text)
        {
            if (logWeight == 1)
                sw.WriteLine(text);
        }
        /// <summary>
        /// Level 0 writes the text; levels 1 and 2 write the text plus a blank line; levels 3 and 4
        /// write only a blank line; any other level writes nothing.
        /// </summary>
        public void WriteLog(string text, int i)
        {
            if (i == 0)
            {
                sw.WriteLine(text);
            }
            else if (i == 1)
            {
                sw.WriteLine(text);
                sw.WriteLine();
            }
            else if (i == 2)
            {
                sw.WriteLine(text);
                sw.WriteLine();
            }
            else if (i == 3)
            {
                sw.WriteLine();
            }
            else if (i == 4)
            {
                sw.WriteLine();
            }
        }
        /// <summary>
        /// Uses the same levels as WriteLog but writes only when logWeight is 1.
        /// </summary>
        public void WriteLogDebug(string text, int i)
        {
            if (logWeight == 1)
            {
                if (i == 0)
                {
                    sw.WriteLine(text);
                }
                else if (i == 1)
                {
                    sw.WriteLine(text);
                    sw.WriteLine();
                }
                else if (i == 2)
                {
                    sw.WriteLine(text);
                    sw.WriteLine();
                }
                else if (i == 3)
                {
                    sw.WriteLine();
                }
                else if (i == 4)
                {
                    sw.WriteLine();
                }
            }
        }
        #endregion


        private string nowTable = "";
        /// <summary>
        /// Falls back to the A00 itself when no A01 row matches.
        /// </summary>
        public string getPersonName(string A00)
        {
            string personName = A00;
            string sql = "select A0101 from A01 where A00 = '" + EscapeSqlValue(A00) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                personName = dt.Rows[0][0].ToString();
            }
            return personName;
        }

        /// <summary>
        /// Returns an empty string when A01_function has no row for the A00.
        /// </summary>
        public string getZWbyA00(string A00)
        {
            string name = "";
            string sql = "select A02_A0215_All from A01_function where A00 = '" + EscapeSqlValue(A00) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                name = dt.Rows[0][0].ToString();
            }
            return name;
        }

        /// <summary>
        /// Translates a code through BJZB29 and returns the code itself when nothing matches.
        /// </summary>
        public string getPxType(string dmcod)
        {
            string name = dmcod;
            string sql = "select dmcpt from BJZB29 where dmcod = '" + EscapeSqlValue(dmcod) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                name = dt.Rows[0][0].ToString();
            }
            return name;
        }

        /// <summary>
        /// The same lookup, done against BJ069.
        /// </summary>
        public string getPxbType(string dmcod)
        {
            string name = dmcod;
            string sql = "select dmcpt from BJ069 where dmcod = '" + EscapeSqlValue(dmcod) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                name = dt.Rows[0][0].ToString();
            }
            return name;
        }


        /// <summary>
        /// Records a successful A11 write in BAP_OP_LOG. OP_NEW stores
        /// Table=A11&amp;PK=key&amp;PKValue=RecordID followed by &amp;column=value for each column.
        /// The session must hold User_ID, System_ID and Node_ID.
        /// </summary>
        public void insert_OP_LOG(DataTable dt, int i)
        {
            string RecordID = dt.Rows[i]["RecordID"].ToString();
            string user_id = HttpContext.Current.Session["User_ID"].ToString();
            string systemId = HttpContext.Current.Session["System_ID"].ToString();
            string nodeId = HttpContext.Current.Session["Node_ID"].ToString();
            string str = "Table=A11&PK=" + DataSource.ExecuteScalar("exec sys_getPrimaryKeyByTableName @TableName = 'A11'").ToString() + "&PKValue=" + RecordID;
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                string colName = "&" + dt.Columns[j].ColumnName + "=";
                string colValue = dt.Rows[i][j].ToString();
                str += colName + colValue;
            }
            string sql = @"insert into BAP_OP_LOG(LOG_ID ,LOG_DATE ,LOG_TYPE ,OP_NAME ,OP_TYPE ,OP_TABLE ,OP_PK_VALUE ,OP_USER_ID ,OP_USER_NAME ,OP_OLD ,OP_NEW ,OP_DIFF ,OP_CLASS ,SYSTEMID ,USERIP ,NODEID) values (newID(),GETDATE(),'database','insert','data','A11','{0}','{1}','','','{2}',null,null,'{3}','','{4}')";
            // Every value is escaped because string.Format places them inside quoted literals.
            sql = string.Format(sql, EscapeSqlValue(RecordID), EscapeSqlValue(user_id), EscapeSqlValue(str), EscapeSqlValue(systemId), EscapeSqlValue(nodeId));
            DataSource.ExecuteNonQuery(sql);
        }


        /// <summary>
        /// 检查导入行是否重复
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public bool checkA11Repect(DataTable dt, int i)
        {
            // A row counts as a duplicate when A11 already holds a row with the same A00, A1131,
            // BJXA1103 and A1107 and with BJXA1120 set, the marker that GetSqlFromRow writes on
            // insert.
            DataRow dr = dt.Rows[i];
            string A00 = dr["A00"].ToString();
            string A1131 = dr["A1131"].ToString();
            string A1103 = dr["BJXA1103"].ToString();
            string A1107 = dr["A1107"].ToString();
            string sql = "select * from A11 where a00 = '{0}' and A1131 = '{1}' and BJXA1103 = '{2}' and A1107 = '{3}' and BJXA1120 is not null ";
            sql = string.Format(sql, EscapeSqlValue(A00), EscapeSqlValue(A1131), EscapeSqlValue(A1103), EscapeSqlValue(A1107));

            int flag = DataSource.ExecuteQuery(sql).Rows.Count;
            if (flag == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 检查非A11中BJJA11_GB是否重复
        /// 暂时未考虑如何比较的事情
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public bool checkBJJA11_GBRepect(DataTable dt, int i)
        {
            // A row counts as a duplicate when BJJA11_GB already has a row with the same A00 and
            // UpdateTime.
            DataRow dr = dt.Rows[i];
            string A00 = dr["A00"].ToString();
            string UpdateTime = dr["UpdateTime"].ToString();
            string sql = "select * from BJJA11_GB where a00 = '{0}' and UpdateTime = '{1}'";
            sql = string.Format(sql, EscapeSqlValue(A00), EscapeSqlValue(UpdateTime));
            int flag = DataSource.ExecuteQuery(sql).Rows.Count;
            if (flag == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 导出效果不够理想，但可以实际操作--保留
        /// 用于导出数据导入的结果
        /// </summary>
        /// <param name="dsExcel">多个表在dataset中，其中第一个表必须是成功导入数据的信息，第二个表是失效的</param>
        /// <param name="saveName">保存的文件名</param>
        /// <param name="savePath">保存文件路径</param>
        public void ExportA11msg(DataSet dsExcel,string saveName,string savePath)
        {
            //导入Aspose.cells
            string licpath = HttpContext.Current.Server.MapPath("//bin//cellLic.lic");
            // The Aspose.Cells license file is loaded from the bin folder before the workbook is
            // built.
            Aspose.Cells.License licence = new License();
            licence.SetLicense(licpath);

            Worksheet sheet = null;
            Workbook excel = new Workbook();
            // The default sheets are removed so that sheet k matches table k.
            excel.Worksheets.Clear();
            for (int k = 0; k < dsExcel.Tables.Count; k++)
            {
                DataTable dt = dsExcel.Tables[k];
                excel.Worksheets.Add();
                sheet = excel.Worksheets[k];
                sheet.Name = dt.TableName;
                WriteLog("开始生成" + sheet.Name, 1);
                //获取单元格样式
                Cells cells = sheet.Cells;
                // Two styles per sheet: style1 is left-aligned for long text, style2 is centred
                // for everything else, and both get thin borders.
                Style style1 = excel.Styles[excel.Styles.Add()];
                Style style2 = excel.Styles[excel.Styles.Add()];
                style2.HorizontalAlignment = TextAlignmentType.Center;
                style2.VerticalAlignment = TextAlignmentType.Center;
                style1.HorizontalAlignment = TextAlignmentType.Left;
                style1.VerticalAlignment = TextAlignmentType.Center;
                // The difference sheet holds cells with two lines, the original and the current
                // value, so it gets wrapped text and taller rows.
                if (sheet.Name == "导入之后数据不同的培训记录")
                {
                    style1.IsTextWrapped = true;
                    style2.IsTextWrapped = true;
                }
                //设置单元格的边框
                style1.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
                style1.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
                style1.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
                style1.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
                style2.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
                style2.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
                style2.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
                style2.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;


                //将DataTable的行名生成表头
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        string cel = dt.Columns[j].ColumnName.ToString().Trim();
                        // Automatically named columns such as Column1 get a blank header.
                        if (cel.Contains("Column"))
                        {
                            cel = "";
                        }
                        // The header is written while handling the first data row, so a table
                        // without rows produces a sheet with no header.
                        if (i == 0)
                        {
                            sheet.Cells[0, j].PutValue(cel);
                            cells[0, j].Style = style2;
                        }
                        sheet.Cells[i + 1, j].PutValue((dt.Rows[i][j]).ToString().Trim());
                        // These long-text columns are left-aligned; all others are centred.
                        if (cel == "A1131" || cel == "BJXA1114C" || cel == "职 务" || cel == "培训班名称")
                        {
                            cells[i + 1, j].Style = style1;
                        }
                        else
                        {
                            cells[i + 1, j].Style = style2;
                        }
                    }
                    if (sheet.Name == "导入之后数据不同的培训记录")
                    {
                        cells.SetRowHeight(i + 1, 25.5);
                    }
                }
                //让所有单元格自动适应
                setColumnWithAuto(sheet);
            }
            //写入文件
            excel.Save(savePath + "\\" + saveName, Aspose.Cells.FileFormatType.Excel97To2003);
            sheet = null;
            excel = null;
        }

        /// <summary>
        /// Autofits each column over all used rows, then widens it by 30 pixels so the text is not
        /// flush with the borders.
        /// </summary>
        public void setColumnWithAuto(Worksheet sheet)
        {
            Cells cells = sheet.Cells;
            int iMaxCol = cells.MaxColumn;
            int iMaxRow = cells.MaxRow;

            //自适应调整
            for (int i = 0; i <= iMaxCol; i++) //iMaxCol全局的Cell的最大列数
            {

                sheet.AutoFitColumn(i, 0, iMaxRow);
            }

            //自适应调整以后多显示点
            for (int i = 0; i <= iMaxCol; i++)
            {
                //i列宽度加30
                cells.SetColumnWidthPixel(i, cells.GetColumnWidthPixel(i) + 30);
            }
        }
        /// <summary>
        /// 校验导入成功的数据和数据库中更新的数据有哪些区别，如：文字的插入、数值的改变等。
        /// </summary>
        /// <param name="RecordID">导入成功的培训数据的RecordID</param>
        /// <param name="dr">导入数据库的数据行</param>
        /// <returns></returns>
        public DataRow checkDiff(string RecordID, DataRow dr)
        {
            string sql = "select * from A11 where RecordID = '" + EscapeSqlValue(RecordID) + "'";
            //根据RecordID取出数据库刚插入的培训数据
            DataRow rightFrom = DataSource.ExecuteQuery(sql).Rows[0];
            //判断导入成功的数据和数据库中更新的数据是否有出入
            bool flag = false;
            foreach (DataColumn dc in dr.Table.Columns)
            {
                string colName = dc.Caption;
                // Both sides are normalised the same way. TrimEnd also strips zeros from whole
                // numbers, so 10 becomes 1 on each side.
                string sourceValue = dr[colName].ToString().Replace(".00", "").TrimEnd('0');
                string value = rightFrom[colName].ToString().Replace(".00", "").TrimEnd('0');
                if (sourceValue != value)
                {
                    //出错数据
                    rightFrom[colName] = "原值：" + sourceValue + " \n现值：" + value;
                    flag = true;
                }
            }
            if (!flag)
            {
                rightFrom = null;
            }
            return rightFrom;
        }
    }
}
