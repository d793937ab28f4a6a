/*
 * Restores one year of statistical report data from an Access .mdb backup, opened through the Jet
 * OLE DB provider, into the SQL Server database named by the DBConStr app setting, for one node
 * and one system. The constructor runs the whole job. It marks the node busy, opens both
 * connections, reads the year from RptYears and checks that the backup's group belongs to the same
 * system id. It then runs AutoExecute, which clears the node's units for that year, resets the
 * old-to-new code table, and copies unit, view, data, comment and postil tables. Each INSERT is
 * built column by column in the shared SQLFieldSection and SQLValueSection fields. On failure the
 * constructor deletes units already linked to the year's catalog and rethrows; in every case it
 * closes the connections and releases the node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data; 
using System.Data.OleDb;
using System.Globalization;
using SolraDex.BAP.Util;
using System.Web;
using System.Linq;
using log4net;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// Not thread-safe per instance: all row loops share the SQLFieldSection, SQLValueSection and
    /// checked* fields, so one instance must run one restore at a time.
    /// </summary>
    class MoveData
    {
        /// <summary>
        /// Path of the .mdb file; GetOldConn puts it after "Data source=" in the Jet connection
        /// string.
        /// </summary>
        public string strDBName;
        /// <summary>
        /// Node being restored. It filters the DELETE statements, is written into
        /// Stat_RptNodePeriods and Stat_RptUnits_Periods_R, and appears in every logerr message.
        /// </summary>
        private string NodeId; 
        /// <summary>
        /// Yid from the first RptYears row of the backup, or -1 when that table is empty;
        /// AutoExecute copies nothing unless it is positive, and GetYidStr builds every source
        /// table suffix from it.
        /// </summary>
        public int Year;
        /// <summary>
        /// Jet connection to the backup; GetOldConn returns null when it cannot open, and each
        /// ExecuteQuery call reopens and then closes it.
        /// </summary>
        private OleDbConnection Conn_Old;
        /// <summary>
        /// Connection to the target database; ExecuteSql and ExecuteQuery open it on demand and
        /// close it after each successful statement.
        /// </summary>
        private System.Data.SqlClient.SqlConnection Conn_New;
        /// <summary>
        /// Holds the constructor's SystemId; 2015 selects the *_Party convert tables and 5010 the
        /// plain ones in every lookup below, and no other value gets a statement.
        /// </summary>
        private int strSystemId;

        /// <summary>
        /// Field initializers run before the constructor body and read HttpContext.Current.Session,
        /// so the class can only be constructed while a request with session state is being
        /// handled.
        /// </summary>
        string SystemID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
        string NodeID = System.Web.HttpContext.Current.Session["NODE_ID"] + ""; 

        /// <summary>
        /// Comma-separated column list and value list of the INSERT being built for the current
        /// row; EncapInsertSql appends to them and each row loop resets both to "".
        /// </summary>
        private string SQLFieldSection = "";
        private string SQLValueSection = "";
        /// <summary>
        /// Output of checkFieldPrecision: the possibly truncated value and a description that is
        /// non-empty only when truncation happened.
        /// </summary>
        private object checkedFieldValue = null;
        private string checkedErrDes = "";

        /// <summary>
        /// Names of the convert tables; only strConvertCatalogTbl is read, in DafaultWriteDesDB,
        /// which switches it to Stat_RptYears_ConvertTable when the session system id is "5010".
        /// </summary>
        private string strConvertGrpTbl = "Stat_RptGroups_ConvertTable_party";
        private string strConvertCatalogTbl = "Stat_RptYears_ConvertTable_party";
        private string strConvertTemplateTbl = "Stat_RptTemplates_ConvertTable_party";

        /// <summary>
        /// Target table that maps each old uid or vid (with key type and year suffix) to a new
        /// GUID; AutoExecute empties or creates it at the start of every restore.
        /// </summary>
        public static string RptConverttable = "Stat_Uid_Vid_ConvertTable";

        //清理改数据库中本年本系统的数据
        #region 构造函数
        public MoveData(string strDBName, string NodeId, int SystemId)
        {
            // Everything inside this try is one restore; any exception reaches the cleanup catch
            // below and is rethrown to the caller.
            try
            {                   

                // The fields must be set before GetOldConn, which reads strDBName, and before
                // logerr, which reads NodeId.
                this.strDBName = strDBName;
                this.NodeId = NodeId;
                strSystemId = SystemId;

                // NodeInOperating is a shared list that marks this node as being restored; the
                // finally block removes it whether the restore succeeds or fails.
                if (!StatWebConstant.Instance.NodeInOperating.Contains(NodeId))
                {
                    StatWebConstant.Instance.NodeInOperating.Add(NodeId);
                }

                // Both connections are opened before CheckYear because CheckYear already queries
                // RptYears through Conn_Old.
                Conn_Old = GetOldConn();
                Conn_New = GetNewConn();

                // Year must be known before AutoExecute, since every source table name
                // (RptUnitsY.., RptDataY..) is built from it by GetYidStr.
                Year = CheckYear();

                //判断选择的mdb文件对应的SystemId
                try
                {
                    string strSql = string.Empty;
                    strSql = "select name from RptGroups";
                    // Only the first RptGroups name is used; an empty RptGroups table makes
                    // Rows[0] throw, which the inner catch tags with a CustomError text.
                    string gname = this.ExecuteQuery(strSql, Conn_Old).Rows[0][0].ToString();                 

                    // Follows group name to gid, gid to cid through stat_rptgroupscatalog_r, and
                    // cid to systemid in stat_rptcatalog in the target database, to find which
                    // system the backup belongs to.
                    strSql = "select distinct systemid from stat_rptcatalog where cid in (select cid from stat_rptgroupscatalog_r where gid in (select gid from stat_rptgroups where name='{0}'))";
                    strSql = string.Format(strSql, gname.Replace("'", "''"));

                    // Rows[0] throws when the group name is unknown in the target database, and
                    // that failure also ends in the inner catch.
                    int oldSystemID = Convert.ToInt32(this.ExecuteQuery(strSql, Conn_New).Rows[0][0].ToString());

                    // A backup from another system stops the restore before any data is deleted or
                    // written.
                    if (oldSystemID != SystemId)
                    {
                        Exception ex = new Exception();
                        ex.Data["CustomError"] = "您还原的系统与当前系统不一致，请检查备份包";
                        throw ex;
                    }
                }
                catch (Exception ex)
                {
                    // Keeps a CustomError already set by the mismatch check and only adds the
                    // generic text for other failures, then passes the exception on to the outer
                    // catch.
                    if ((ex.Data["CustomError"] + "") == "")
                    {
                        ex.Data["CustomError"] = "执行查找mdb文件中对应系统号时出现错误";
                    }
                    throw ex;
                }

                // All deleting and copying happens here; the constructor returns only after the
                // whole restore has finished.
                AutoExecute();
            }
            catch (Exception exp)
            {
                // Cleanup path: removes units that the failed run may already have linked to this
                // year's catalog for this node, then rethrows the original exception.
                logerr(exp.Message.ToString() + "**movedata1**");
                string convertTable = "";

                // Uses the SystemId parameter, not strSystemId, to pick the year convert table;
                // 5010 uses the plain table and every other value the _party one.
                if (SystemId.ToString() == "5010")
                {
                    convertTable = "Stat_RptYears_ConvertTable";
                }
                else
                {
                    convertTable = "Stat_RptYears_ConvertTable_party";
                }
                        
                // Two forms of the same query: the first quotes Yid as text and the second leaves
                // it numeric, so the lookup works whichever type the Yid column has.
                string sqlstr = "select newCid from " + convertTable + " where Yid='" + getYear() + "'";
                string sqlstr2 = "select newCid from " + convertTable + " where Yid=" + getYear() + "";


                DataTable dt = null;
                string cid = "";
                try
                {
                    // If the quoted form throws, the unquoted form is tried; an exception from
                    // that second attempt leaves this catch block and replaces the original
                    // exception.
                    dt = DataSource.ExecuteQuery(sqlstr);
                }
                catch
                {
                    dt = DataSource.ExecuteQuery(sqlstr2);
                }                

                // Cleanup runs only when the year maps to a new catalog id; otherwise the original
                // exception is rethrown without deleting anything.
                if (dt != null && dt.Rows.Count > 0)
                {
                    cid = dt.Rows[0][0].ToString();

                    #region 判断是否存在相应的纪要信息

                    // Checks whether any unit is linked to the catalog through
                    // stat_RptUnits_Periods_R and stat_RptPeriodsCatalog_R.
                    string strSql = "select * from stat_RptUnits where uid in " +
                                    "(select uid from stat_RptUnits_Periods_R where pid in " +
                                    "(select pid from stat_RptPeriodsCatalog_R where cid in " +
                                    "(select cid from stat_RptCatalog where cid='" + cid + "')))";

                    if (DataSource.ExecuteQuery(strSql).Rows.Count > 0)
                    {
                        // The delete adds nodeid to the filter, so units of other nodes in the
                        // same catalog are kept.
                        strSql = "delete from stat_RptUnits where uid in " +
                                    "(select uid from stat_RptUnits_Periods_R where nodeid='" + NodeId + "' and pid in " +
                                    "(select pid from stat_RptPeriodsCatalog_R where cid in " +
                                    "(select cid from stat_RptCatalog where cid='" + cid + "')))";

                        DataSource.ExecuteNonQuery(strSql);
                    }
                    #endregion
                }

                // The original exception, with any CustomError text in its Data, reaches the
                // caller after the cleanup.
                throw exp;
            }
            finally
            {

                // Compares the state text with "open" in lower case; a connection that a failed
                // statement left open is closed here.
                if (Conn_Old != null && Conn_Old.State.ToString().ToLower().Equals("open"))
                {
                    Conn_Old.Close();
                }

                if (Conn_New != null && Conn_New.State.ToString().ToLower().Equals("open"))
                {
                    Conn_New.Close();
                }

                // Releases the node taken at the start of the constructor, also when the restore
                // failed.
                if (StatWebConstant.Instance.NodeInOperating.Contains(NodeId))
                {
                    StatWebConstant.Instance.NodeInOperating.Remove(NodeId);
                }
            }
        }
        #endregion

        #region 系统基本信息的相关方法
        //获取年份
        public int getYear()
        {
            // Re-reads RptYears on every call; it returns the Yid of the first row, or -1 when the
            // table has no rows.
            int year = -1;
            string strSql = "select * from RptYears";
            DataTable tempdt = this.ExecuteQuery(strSql, this.Conn_Old);
            if (tempdt.Rows.Count > 0)
            {
                // DataTable column lookup ignores case when there is no exact match, so "Yid" here
                // and "yid" in CheckYear read the same column.
                year = int.Parse(tempdt.Rows[0]["Yid"].ToString());
            }
            tempdt.Clear();
            return year;
        }

        //获取年份说明
        public string getYearDesc()
        {
            // Joins Caption and Description of the first RptYears row with no separator, for
            // example "A" and "B" give "AB"; returns "" when the table is empty.
            string yearDesc = "";
            string strSql = "select * from RptYears";
            DataTable tempdt = this.ExecuteQuery(strSql, this.Conn_Old) ;
            if (tempdt.Rows.Count > 0)
            {
                yearDesc = tempdt.Rows[0]["Caption"].ToString() + tempdt.Rows[0]["Description"].ToString();
            }
            tempdt.Clear();
            return yearDesc;
        }

        //检验MDB中的年份
        public int CheckYear()
        {
            // Same query as getYear; the constructor uses its result to set the Year field.
            int Year = -1;
            string strSql = "select * from RptYears"; 
            DataTable tempdt = this.ExecuteQuery(strSql, this.Conn_Old);
            if (tempdt.Rows.Count > 0)
            {
                Year = int.Parse(tempdt.Rows[0]["yid"].ToString());
            }
            tempdt.Clear();
            return Year;
        }
        #endregion
        //自动执行
        public void AutoExecute()
        {
            // The local copy shadows the field; both hold the same value for the whole method.
            int Year = this.Year;
            // getYear queries the backup again just for the log text.
            log("节点" + NodeId + "恢复" + getYear() + "年党内统计数据中......");

            // A Year of -1 (empty RptYears) skips all deleting and copying; only the completion
            // message is logged.
            if (Year > 0)
            {
                int i;

                //首先将本年的内容在新数据库中删除
                string sqlStr = "";

                //清除目标数据库中该单位在某年的历史数据
                if (strSystemId == 2015)
                {
                    // Removes the node's units whose report relation points at the catalog that
                    // the year maps to in the party catalog convert table, so a repeated restore
                    // does not duplicate units.
                    sqlStr = @"delete from Stat_RptUnits where uid in"
                           + "(select distinct a.uid  from stat_rptunits a inner join Stat_RptUnits_Periods_R b on a.uid=b.uid"
                           + "  inner join Stat_RptUnitRptRelate c on c.uid=a.uid inner join Stat_RptYears_ConvertTable_party d on d.newcid=c.cid"
                           + " where d.yid=" + Year.ToString() + " and b.nodeid='" + NodeId + "')";
                }
                else if (strSystemId == 5010)
                {
                    // Same delete for system 5010, using the plain catalog convert table.
                    sqlStr = @"delete from Stat_RptUnits where uid in"
                           + "(select distinct a.uid  from stat_rptunits a inner join Stat_RptUnits_Periods_R b on a.uid=b.uid"
                           + "  inner join Stat_RptUnitRptRelate c on c.uid=a.uid inner join Stat_RptYears_ConvertTable d on d.newcid=c.cid"
                           + " where d.yid=" + Year.ToString() + " and b.nodeid='" + NodeId + "')";
                }

                // A failed delete is logged and rethrown, which aborts the restore through the
                // constructor's cleanup catch.
                try
                {
                    this.ExecuteSql(sqlStr, Conn_New);
                }
                catch (Exception exp)
                {
                    logerr(sqlStr + exp.Message.ToString() + "**删除数据库中相同信息时**");
                    throw exp;
                }

                // The mapping table is emptied completely, not only for this node or year, so
                // GetUidVid builds new GUIDs for every code read in this run.
                if (this.IsTableExist(MoveData.RptConverttable, Conn_New))
                {

                    // Runs through ExecuteSql, which commits each statement on its own.
                    sqlStr = "delete from " + MoveData.RptConverttable;
                    try
                      {
                        this.ExecuteSql(sqlStr, Conn_New);
                    }
                    catch (Exception exp)
                    {
                        logerr(sqlStr + exp.Message.ToString() + "**删除数据库中相同信息时**");
                        throw exp;
                    }
                }
                else
                {
                    // Creates the mapping table when it is missing; the Year column is three
                    // characters wide, enough for a suffix such as "Y09" from GetYidStr.
                    sqlStr = "CREATE TABLE [dbo].[Stat_Uid_Vid_ConvertTable] ([KeyType] [nvarchar] (3) COLLATE Chinese_PRC_CI_AS NOT NULL ,";
                    sqlStr += "[oldcode] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NOT NULL ,[Year] [nvarchar] (3) COLLATE Chinese_PRC_CI_AS NOT NULL ,";
                    sqlStr += "[newcode]  [uniqueidentifier] NOT NULL) ON [PRIMARY]";

                    try
                    {
                        this.ExecuteSql(sqlStr, Conn_New);
                    }
                    catch (Exception exp)
                    {
                        logerr(sqlStr + exp.Message.ToString() + "**删除数据库中相同信息时**");
                        throw exp;
                    }
                }

                // Names of the per-group data tables, two per RptGroups row: RptData and
                // RptViewData followed by the year suffix and a three-digit gid.
                String[] strOldDataTableName = getOldDataTableName();
                // The four comment and postil tables of the year, for unit and view records.
                String[] strNewDataTableName = G_GetSysTblAry(Year, 1);

                // Units are copied before views, and both before all data tables;
                // DafaultWriteDesDB also fills the hierarchy and report relations for these two
                // tables, and the codes GetUidVid assigns here are reused by the data, comment and
                // postil tables.
                execute("RptUnits" + GetYidStr(), "Stat_RptUnits");
                execute("RptViews" + GetYidStr(), "Stat_RptUnits");

                // The array is empty when RptGroups has no rows or its count could not be read.
                if (strOldDataTableName.Length != 0)
                {
                    for (i = 0; i < strOldDataTableName.Length; i++)
                    {
                        // getNewTableName returns "" when the group convert lookup does not give
                        // exactly one row, and execute then skips the table because no table named
                        // "" exists.
                        string strNewTable = getNewTableName(strOldDataTableName.GetValue(i).ToString());
                        execute(strOldDataTableName.GetValue(i).ToString(), strNewTable);
                    }
                }

                // Comment and postil tables are copied last, after all unit and view codes have
                // been mapped.
                for (i = 0; i < strNewDataTableName.Length; i++)
                {
                    string strNewTable = getNewTableName(strNewDataTableName.GetValue(i).ToString());
                    execute(strNewDataTableName.GetValue(i).ToString(), strNewTable);
                }
            }
            this.log("完成恢复数据库操作！");
        }

        #region execute
        /// <summary>
        /// Copies one source table into one target table, choosing the processor by a substring of
        /// the source name.
        /// </summary>
        private void execute(string strOldTableName, string strNewTableName)
        {
            // A target table that does not exist is skipped without a log entry.
            if (this.IsTableExist(strNewTableName, this.Conn_New))
            {
                string sqlOld = "";
                sqlOld = "select * from " + strOldTableName;

                // The whole source table is loaded into memory before any row is written.
                DataTable rsold = this.ExecuteQuery(sqlOld, this.Conn_Old);

                if (rsold.Rows.Count > 0)
                {
                    // IndexOf must be greater than 0, so a match at the very start of the name
                    // does not count; the source names all start with "Rpt". Comment is tested
                    // before Data, so "RptComment..." never reaches the data branch.
                    if (strOldTableName.ToLower().IndexOf("Comment".ToLower()) > 0)
                    {
                        log("正在进行特殊处理" + strOldTableName + "---->" + strNewTableName + "......");
                        SpecialProcessComment(strOldTableName, strNewTableName, rsold);
                        log(strOldTableName + "---->" + strNewTableName + "处理成功");
                    }
                    else if (strOldTableName.ToLower().IndexOf("Data".ToLower()) > 0)
                    {
                        // Covers RptData and RptViewData tables, which both contain "data".
                        log("正在进行特殊处理" + strOldTableName + "---->" + strNewTableName + "......");
                        SpecialProcessData(strOldTableName, strNewTableName, rsold);
                        log(strOldTableName + "---->" + strNewTableName + "处理成功");
                    }
                    else if (strOldTableName.ToLower().IndexOf("Postil".ToLower()) > 0)
                    {
                        log("正在进行特殊处理" + strOldTableName + "---->" + strNewTableName + "......");
                        SpecialProcessPostil(strOldTableName, strNewTableName, rsold);
                        log(strOldTableName + "---->" + strNewTableName + "处理成功");
                    }
                    else
                    {
                        // Everything else, in practice RptUnits and RptViews, goes through the
                        // column-by-column copy.
                        log("正在进行" + strOldTableName + "---->" + strNewTableName + "......");
                        DafaultWriteDesDB(strOldTableName, strNewTableName, rsold);
                        log(strOldTableName + "---->" + strNewTableName + "处理成功");
                    }
                    // Clearing only empties the in-memory rows of the DataTable.
                    rsold.Clear();
                }
                else
                {
                    rsold.Clear();
                    log(strOldTableName + "表中无数据！");
                }
            }
        }
        #endregion

        #region 处理Comment
        /// <summary>
        /// 将oldComment规范到新system所允许的格式
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string DealWithComment(string obj)
        {
            //去空格
            obj = obj.Replace(" ", "");
            //把\r替换掉
            obj = System.Text.RegularExpressions.Regex.Replace(obj, "\r", ";");
            // Removes every space and turns each carriage return into ";", so "a b\r\nc" becomes
            // "ab;\nc", with the line feed kept.
            return obj;
        }
        /// <summary>
        /// 处理给comment前添加计数位问题，如果该comment已经添加过计数位则进入修改状态
        /// </summary>
        /// <param name="obj">原comment值</param>
        /// <param name="num">要添加的计数位</param>
        /// <returns></returns>
        public string AddNumber2Comment(string obj, int num)
        {
            // Prefixes a comment with a row counter followed by ";", or replaces a counter that is
            // already there.
            string strNum = num.ToString();


            // A comment that starts with digits and ";" already has a counter; it is replaced only
            // when num is above 1, so "3;x" with num 5 becomes "5;x" but with num 1 stays "3;x".
            if (System.Text.RegularExpressions.Regex.IsMatch(obj, @"^\d+\;"))
            {
                if (num > 1)
                {
                    obj = strNum + obj.Substring(obj.IndexOf(";"));
                }
            }
            else
            {
                // A comment that starts with ";" has an empty counter slot, so ";x" with num 5
                // becomes "5;x".
                if (System.Text.RegularExpressions.Regex.IsMatch(obj, @"^\;"))
                {
                    obj = strNum + obj;
                }
                else
                {
                    // Any other text gets a new slot, so "x" with num 5 becomes "5;x".
                    obj = strNum + ";" + obj;
                }
            }
            return obj;
        }
        /// <summary>
        /// Copies comment rows into the target table. Uid or Vid is mapped to the new code and Tid
        /// through the template convert table, the comment text is normalized, and each row gets a
        /// RowID unique within its unit, template and RelRid.
        /// </summary>
        private void SpecialProcessComment(string strOldTBName, string strNewTBName, DataTable odr)
        {
            // Counts rows within a run of consecutive rows that share Uid (or Vid), Gid, Tid and
            // Rid; only the previous row is compared, so the counter is right only when the source
            // rows arrive grouped by these keys.
            int rowid;
            string sqlNew;
            string newUid;
            // A source name containing "view" after its first character (RptViewComment...) holds
            // view records keyed by Vid.
            bool isView = false;
            string oldUid = "";
            string oldGid = "";
            string oldTid = "";
            string oldRid = "";

            string newGid = "";
            string newTid = "";
            string newRid = "";
            string tempStr = "";
            string oldTableName = strOldTBName;
            string newTableName = strNewTBName;
            if (oldTableName.ToLower().IndexOf("view".ToLower()) > 0)
            {
                isView = true;
            }

            // The counter starts at 1 and is reset to 1 whenever the key changes.
            rowid = 1;
            tempStr = GetYidStr();

            // Rows whose template cannot be mapped are skipped but still advance rowid.
            foreach (DataRow myrow in odr.Rows)
            {
                // Both INSERT sections are reset because EncapInsertSql appends to whatever the
                // fields already hold.
                SQLFieldSection = "";
                SQLValueSection = "";

                // For unit tables the key is Uid; view tables use Vid but write the new code into
                // the Uid column too.
                if (!isView)
                {
                    //判断这次读到的记录的uid与新uid的关系

                    if (myrow["Uid"].ToString().Equals(oldUid) && ((myrow["Gid"].ToString().Equals(oldGid)) && ((myrow["Tid"].ToString().Equals(oldTid)) && (myrow["Rid"].ToString().Equals(oldRid)))))
                    {

                    }
                    else
                    {
                        // A new key starts a new counter run at 1.
                        rowid = 1;
                    }
                    oldUid = myrow["Uid"].ToString();
                    oldTid = myrow["Tid"].ToString();
                    oldRid = myrow["Rid"].ToString();
                    oldGid = myrow["Gid"].ToString();


                    // Looks up the new GUID for the old uid and creates one in
                    // Stat_Uid_Vid_ConvertTable when none exists.
                    newUid = GetUidVid(myrow["Uid"].ToString().Trim(), "Uid", tempStr);
                    if (!newUid.Equals(""))
                    {
                        EncapInsertSql("uniqueidentifier", "Uid", newUid, SQLFieldSection, SQLValueSection);
                    }
                }
                else
                {
                    //判断这次读到的记录的uid与新uid的关系

                    if (myrow["Vid"].ToString().Equals(oldUid) && ((myrow["Gid"].ToString().Equals(oldGid)) && ((myrow["Tid"].ToString().Equals(oldTid)) && (myrow["Rid"].ToString().Equals(oldRid)))))
                    {

                    }
                    else
                    {
                        rowid = 1;
                    }
                    oldUid = myrow["Vid"].ToString();
                    oldTid = myrow["Tid"].ToString();
                    oldRid = myrow["Rid"].ToString();
                    oldGid = myrow["Gid"].ToString();


                    // View codes are mapped with key type "Vid" and stored in the target's Uid
                    // column, so units and views share one column in the target.
                    newUid = GetUidVid(myrow["Vid"].ToString().Trim(), "Vid", tempStr);
                    if (!newUid.Equals(""))
                    {
                        EncapInsertSql("uniqueidentifier", "Uid", newUid, SQLFieldSection, SQLValueSection);
                    }
                }

                //将旧表中的DTID和RID数据根据表Stat_RptTemplates_ConvertTable转换成新的DTID和RID值
                newTid = getTid(myrow["Tid"].ToString(), myrow["Gid"].ToString(), Year.ToString());
                // A row whose template has no single mapping is not written at all.
                if (!newTid.Equals(""))
                {
                    //只有有效的tid时才生成数据

                    //对comment字段进行特殊处理，当是它自己添加的记录时需要加上自己的逻辑；如果是由原来的而系统添加的记录时除了应做格式化处理外其余部分可不加其逻辑
                    string strNewComment = myrow["Comment"].ToString();
                    // Normalizing runs before the column count below, so carriage returns already
                    // count as ";" separators.
                    strNewComment = DealWithComment(strNewComment);
                    DataTable tempdr = null;
                    string sqlstr = "";
                    // ColNum of the template area tells how many columns a comment spans, and so
                    // whether the text already carries a counter slot.
                    sqlstr = "select ColNum from [Stat_RptAreaDfn] where tid='" + newTid + "' and RelRid='" + oldRid.Replace("'", "''") + "'";
                    tempdr = DataSource.ExecuteQuery(sqlstr);
                    bool isAddN = true;
                    string IDCriteria;
                    string tempCriteria;
                    string tempTbname;
                    // Without an area definition the counter is always added.
                    if (tempdr.Rows.Count > 0)
                    {
                        int colNum = Convert.ToInt32(tempdr.Rows[0][0]);
                        // Splitting on ";" gives one more part than the number of separators, so
                        // "1;a;b;c" gives 4.
                        int commentlenth = System.Text.RegularExpressions.Regex.Split(strNewComment, ";").Length;
                        // With ColNum 3, "1;a;b;c" (4 parts) already has its counter and is kept,
                        // while "a;b;c" (3 parts) gets a prefix.
                        if (commentlenth == colNum + 1)
                        {
                            isAddN = false;
                        }
                        else
                        {
                            isAddN = true;
                        }
                    }
                    else
                    {
                        isAddN = true;
                    }



                    // Looks for a target row with the same unit, template, RelRid and the current
                    // rowid, so rows already in the target are not overwritten.
                    IDCriteria = " where uid='" + newUid + "' and tid='" + newTid + "' and Relrid='" + oldRid.Replace("'", "''") + "' AND ROWID='" + rowid + "'";
                    tempCriteria = " where uid='" + newUid + "' and tid='" + newTid + "' and Relrid='" + oldRid.Replace("'", "''") + "'";

                    // Brackets let table names with unusual characters be used in the statement.
                    tempTbname = "[" + newTableName + "]";

                    // Runs through DataSource rather than Conn_New, like the area lookup above.
                    sqlstr = "select * from " + tempTbname + IDCriteria;
                    tempdr = DataSource.ExecuteQuery(sqlstr);
                    // When the rowid is taken, the new row goes after the highest existing RowID;
                    // with rows 1 and 2 present m_RowID is 3 and the comment gets the prefix "3;"
                    // when isAddN is true.
                    if (tempdr.Rows.Count > 0)
                    {
                        sqlstr = "select max(rowid) from " + tempTbname + tempCriteria;
                        // ExecuteScalar gives the current maximum for this unit, template and
                        // RelRid; adding 1 gives the next free RowID.
                        int m_RowID = Convert.ToInt32(DataSource.ExecuteScalar(sqlstr)) + 1;
                        string tempComment = tempdr.Rows[0]["Comment"].ToString();
                        if (isAddN)
                        {
                            // The counter written into the text equals the RowID stored with it.
                            strNewComment = AddNumber2Comment(strNewComment, m_RowID);
                        }
                        EncapInsertSql("uniqueidentifier", "Tid", newTid, SQLFieldSection, SQLValueSection);
                        EncapInsertSql("varchar", "Comment", strNewComment, SQLFieldSection, SQLValueSection);
                        EncapInsertSql("int", "RowID", m_RowID.ToString(), SQLFieldSection, SQLValueSection);

                        // The source Rid is stored as RelRid unchanged; only Uid and Tid are
                        // mapped to new values.
                        EncapInsertSql("int", "RelRid", oldRid, SQLFieldSection, SQLValueSection);
                        sqlNew = "Insert into [" + newTableName + "] (" + SQLFieldSection + ") values(" + SQLValueSection + ")";
                    }
                    else
                    {
                        // Free rowid: the counter from the grouping run is used as both the prefix
                        // and the RowID.
                        if (isAddN)
                        {
                            strNewComment = AddNumber2Comment(strNewComment, rowid);
                        }
                        EncapInsertSql("uniqueidentifier", "Tid", newTid, SQLFieldSection, SQLValueSection);
                        EncapInsertSql("varchar", "Comment", strNewComment, SQLFieldSection, SQLValueSection);
                        EncapInsertSql("int", "RowID", rowid.ToString(), SQLFieldSection, SQLValueSection);

                        EncapInsertSql("int", "RelRid", oldRid, SQLFieldSection, SQLValueSection);
                        sqlNew = "Insert into [" + newTableName + "] (" + SQLFieldSection + ") values(" + SQLValueSection + ")";
                    }

                    // A failed insert is only logged, so one bad comment row does not stop the
                    // table.
                    try
                    {
                        this.ExecuteSql(sqlNew, this.Conn_New);
                    }
                    catch (Exception exp)
                    {
                        // The log entry holds the whole statement and the error text.
                        logerr(sqlNew + exp.Message.ToString() + "**特殊处理comment时**");
                    }
                }
                // Advances for every row, including rows skipped because of an unmapped template.
                rowid += 1;
            }
        }
        #endregion
        #region 处理Data
        /// <summary>
        /// 处理Data
        /// </summary>
        /// <param name="strOldTBName"></param>
        /// <param name="strNewTBName"></param>
        /// <param name="odr"></param>
        private void SpecialProcessData(string strOldTBName, string strNewTBName, DataTable odr)
        {
            // Tracks runs of rows with the same Uid (or Vid) and Tid; RowId itself is copied from
            // the source, so this counter does not reach the output.
            long rowid;
            string sqlNew;
            string newUid;
            bool isView = false;
            string oldUid = "";
            string oldTid = "";

            string newTid = "";
            string newRid = "";
            string newVal = "";
            string tempStr = "";
            string oldTableName = strOldTBName;
            string newTableName = strNewTBName;
            // Data table names such as RptViewDataY09007 mark view records by "view" after the
            // first character.
            if (oldTableName.ToLower().IndexOf("view".ToLower()) > 0)
            {
                isView = true;
            }

            // The counter starts at 1 here and is reset to 1 when the key changes.
            rowid = 1;
            tempStr = GetYidStr();

            // Every source row produces at most one insert.
            foreach (DataRow myrow in odr.Rows)
            {
                SQLFieldSection = "";
                SQLValueSection = "";

                if (!isView)
                {
                    //判断这次读到的记录的uid与新uid的关系

                    if (myrow["Uid"].ToString().Equals(oldUid) && myrow["Tid"].ToString().Equals(oldTid))
                    {

                    }
                    else
                    {
                        // The key changed, so a new run starts at 1.
                        rowid = 1;
                    }
                    oldUid = myrow["Uid"].ToString();
                    oldTid = myrow["Tid"].ToString();


                    // GetUidVid creates a mapping when none exists, so newUid is empty only when
                    // the mapping cannot be read back.
                    newUid = GetUidVid(myrow["Uid"].ToString().Trim(), "Uid", tempStr);
                    if (!newUid.Equals(""))
                    {
                        EncapInsertSql("uniqueidentifier", "Uid", newUid, SQLFieldSection, SQLValueSection);
                    }
                }
                else
                {
                    //判断这次读到的记录的uid与新uid的关系

                    if (myrow["Vid"].ToString().Equals(oldUid) && myrow["Tid"].ToString().Equals(oldTid))
                    {

                    }
                    else
                    {
                        rowid = 1;
                    }
                    oldUid = myrow["Vid"].ToString();
                    oldTid = myrow["Tid"].ToString();


                    // View rows are mapped with key type "Vid" and written into the target's Uid
                    // column.
                    newUid = GetUidVid(myrow["Vid"].ToString().Trim(), "Vid", tempStr);
                    if (!newUid.Equals(""))
                    {
                        EncapInsertSql("uniqueidentifier", "Uid", newUid, SQLFieldSection, SQLValueSection);
                    }
                }

                //将旧表中的DTID和RID数据根据表Stat_RptTemplates_ConvertTable转换成新的DTID和RID值
                if (!newUid.Equals(""))
                {
                    // The gid comes from the last three characters of the source table name, so
                    // "RptDataY09007" gives "007", which ToSqlNumber turns into 7 in the lookup.
                    newTid = getTid(myrow["Tid"].ToString(), strOldTBName.Substring(strOldTBName.Length - 3, 3).ToString(), Year.ToString());
                    if (!newTid.Equals(""))
                    {
                        //只有有效的tid时才生成数据

                        EncapInsertSql("uniqueidentifier", "Tid", newTid, SQLFieldSection, SQLValueSection);

                        // RelRid, RowId, ColId and Val are copied as given; the "int" type makes
                        // EncapInsertSql write numeric text unquoted and anything else quoted.
                        EncapInsertSql("int", "RelRid", myrow["RelRid"].ToString(), SQLFieldSection, SQLValueSection);
                        EncapInsertSql("int", "RowId", myrow["RowId"].ToString(), SQLFieldSection, SQLValueSection);
                        EncapInsertSql("int", "ColId", myrow["ColId"].ToString(), SQLFieldSection, SQLValueSection);
                        // A blank Val becomes NULL through the "int" branch of EncapInsertSql.
                        EncapInsertSql("int", "Val", myrow["Val"].ToString(), SQLFieldSection, SQLValueSection);
                        EncapInsertSql("int", "v_Type", myrow["v_Type"].ToString(), SQLFieldSection, SQLValueSection);

                        // Column order in the INSERT follows the EncapInsertSql calls: Uid, Tid,
                        // RelRid, RowId, ColId, Val, v_Type.
                        sqlNew = "Insert into [" + newTableName + "] (" + SQLFieldSection + ") values(" + SQLValueSection + ")";

                        try
                        {
                            this.ExecuteSql(sqlNew, this.Conn_New);
                        }
                        catch (Exception exp)
                        {
                            // Failed rows are logged and skipped; the rest of the table is still
                            // copied.
                            logerr(sqlNew + exp.Message.ToString() + "**特殊处理data时**");
                        }
                    }

                    // Advances only for rows that got a new uid.
                    rowid = rowid + 1;
                }
            }
        }
        #endregion
        #region 处理Old DB中的Postil
        /// <summary>
        /// Copies postil rows. Uid or Vid and Tid are mapped, RelRid, RowID, ColId and Val are
        /// copied, and rows whose template has no single mapping are dropped.
        /// </summary>
        private void SpecialProcessPostil(string strOldTBName, string strNewTBName, DataTable odr)
        {
            long rowid;
            string sqlNew;
            string newUid;
            bool isView = false;
            string oldUid = "";
            string oldGid = "";
            string oldTid = "";

            string newGid = "";
            string newTid = "";
            string newRid = "";
            string newVal = "";
            string tempStr = "";
            string oldTableName = strOldTBName;
            string newTableName = strNewTBName;
            if (oldTableName.ToLower().IndexOf("view".ToLower()) > 0)
            {
                isView = true;
            }

            rowid = 1;
            tempStr = GetYidStr();

            foreach (DataRow myrow in odr.Rows)
            {
                SQLFieldSection = "";
                SQLValueSection = "";

                if (!isView)
                {
                    //判断这次读到的记录的uid与新uid的关系

                    if (myrow["Uid"].ToString().Equals(oldUid) && ((myrow["Gid"].ToString().Equals(oldGid)) && (myrow["Tid"].ToString().Equals(oldTid))))
                    {

                    }
                    else
                    {
                        // Same grouping as the comment copy, keyed by Uid (or Vid), Gid and Tid;
                        // RowID is copied from the source, so the counter does not reach the
                        // output.
                        rowid = 1;
                    }
                    oldUid = myrow["Uid"].ToString();
                    oldTid = myrow["Tid"].ToString();

                    oldGid = myrow["Gid"].ToString();


                    // Creates the mapping when the old uid has not been seen yet.
                    newUid = GetUidVid(myrow["Uid"].ToString().Trim(), "Uid", tempStr);
                    if (!newUid.Equals(""))
                    {
                        EncapInsertSql("uniqueidentifier", "Uid", newUid, SQLFieldSection, SQLValueSection);
                    }
                }
                else
                {
                    //判断这次读到的记录的uid与新uid的关系

                    if (myrow["Vid"].ToString().Equals(oldUid) && ((myrow["Gid"].ToString().Equals(oldGid)) && (myrow["Tid"].ToString().Equals(oldTid))))
                    {

                    }
                    else
                    {
                        rowid = 1;
                    }
                    oldUid = myrow["Vid"].ToString();
                    oldTid = myrow["Tid"].ToString();

                    oldGid = myrow["Gid"].ToString();


                    newUid = GetUidVid(myrow["Vid"].ToString().Trim(), "Vid", tempStr);
                    if (!newUid.Equals(""))
                    {
                        EncapInsertSql("uniqueidentifier", "Uid", newUid, SQLFieldSection, SQLValueSection);
                    }
                }

                //将旧表中的DTID和RID数据根据表Stat_RptTemplates_ConvertTable转换成新的DTID和RID值
                newTid = getTid(myrow["Tid"].ToString(), myrow["Gid"].ToString(), Year.ToString());
                // Tid is appended before the empty check, but an empty newTid means the statement
                // is never run, because sqlNew is built only inside the branch.
                EncapInsertSql("uniqueidentifier", "Tid", newTid, SQLFieldSection, SQLValueSection);
                if (!newTid.Equals(""))
                {
                    //只有有效的tid时才生成数据

                    EncapInsertSql("int", "RelRid", myrow["RelRid"].ToString(), SQLFieldSection, SQLValueSection);
                    // RowID comes from the source row, not from the local counter.
                    EncapInsertSql("int", "RowID", myrow["RowID"].ToString(), SQLFieldSection, SQLValueSection);
                    EncapInsertSql("int", "ColId", myrow["ColId"].ToString(), SQLFieldSection, SQLValueSection);
                    // Unlike the data copy, Val is written as quoted text, so non-numeric postil
                    // values keep their text.
                    EncapInsertSql("varchar", "Val", myrow["Val"].ToString(), SQLFieldSection, SQLValueSection);

                    sqlNew = "Insert into [" + newTableName + "] (" + SQLFieldSection + ") values(" + SQLValueSection + ")";

                    try
                    {
                        this.ExecuteSql(sqlNew, this.Conn_New);
                    }
                    catch (Exception exp)
                    {
                        // Insert errors are logged and the loop goes on.
                        logerr(sqlNew + exp.Message.ToString() + "**特殊处理postil时**");
                    }
                }
                // Advances for every source row.
                rowid += 1;
            }
        }
        #endregion

        #region 默认写目标数据库
        /// <summary>
        /// Copies RptUnits or RptViews rows column by column, driven by the target table's column
        /// list. Uid or Vid is mapped to a new GUID, strings are truncated to the target size, and
        /// each Stat_RptUnits row is tied to a node period. Afterwards the hierarchy and the report
        /// relations are built.
        /// </summary>
        private void DafaultWriteDesDB(string strOldTable, string strTable, DataTable rsold)
        {
            //表之间的关系由内置的函数得出
            string strCN = "", strGN = "", strDT = "", strGZ = "";
            string sqlOld;
            string sqlNew;

            string strFieldName;
            // Keyed by target column name; SortedList compares keys with case, so
            // IndexOfKey("Uid") needs a target column spelled exactly "Uid".
            SortedList htFieldType = new SortedList();
            SortedList htFieldPrec = new SortedList();

            string strErrDes = "";//错误描述

            DataTable sdr;


            // Reads name and type from syscolumns and systypes for the target table; source
            // columns missing from the target are never copied.
            sdr = this.getAllFieldByTableName(strTable);
            //增加检查字段的数据类型和长度
            if (sdr.Rows.Count > 0)
            {
                // Loops over the target columns once to fill the type and precision lists before
                // any row is read.
                foreach (DataRow row in sdr.Rows)
                {
                    // The DataTable column lookup ignores case, so "FieldName" reads the fieldName
                    // column of getAllFieldByTableName.
                    strFieldName = row["FieldName"].ToString();
                    htFieldType.Add(strFieldName, row["Fieldtype"].ToString());
                    // Precision is 0 when sp_columns does not return exactly one row, and
                    // checkFieldPrecision would then cut every string value to "".
                    htFieldPrec.Add(strFieldName, GetFieldPrecFromDb(strTable, strFieldName));
                }

            }
            else
            {
                // No target columns means nothing is written and no hierarchy or relations are
                // built for this table.
                logerr(strOldTable + "中没有字段！**dafaultwritedesdb1**");
                return;
            }

            // Year suffix computed once for all GetUidVid calls below.
            string tempYid = this.GetYidStr();

            // One INSERT is built per source row.
            foreach (DataRow drow in rsold.Rows)
            {
                // Sections reset per row because EncapInsertSql appends to them.
                SQLFieldSection = "";
                SQLValueSection = "";

                foreach (DataRow row in sdr.Rows)
                //逐一处理表结构中的每一个字段
                {
                    strFieldName = row["FieldName"].ToString();
                    // RptViews stores its key as vid, so the target column uid is read from the
                    // source column vid and handled by the vid case.
                    if (strOldTable.ToLower() == ("RptViews" + this.GetYidStr()).ToLower() && strFieldName.ToLower() == "uid")
                    {
                        strFieldName = "vid";
                    }
                    #region
                    // Columns missing from the source fall to the else branch, which only fills
                    // USpell and Unittype.
                    if (this.isFiledExistInRst(strFieldName, rsold) == true)
                    {
                        // The DataRow indexer returns DBNull.Value for missing values, and DBNull
                        // converts to "", which EncapInsertSql turns into NULL or '' depending on
                        // the column type.
                        if (drow[strFieldName] != null)
                        {
                            // Column names are compared in lower case, so source spelling does not
                            // decide the case taken.
                            switch (strFieldName.ToLower())
                            {
                                case "uid":
                                    // strCN is read again after this loop to write
                                    // Stat_RptUnits_Periods_R; at that point it holds the value
                                    // last assigned by any of the uid, vid, d00, isflow or
                                    // isfinishdata cases.
                                    strCN = GetUidVid(drow[strFieldName].ToString(), "uid", tempYid);
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey("Uid")).ToString(), strFieldName, strCN, this.SQLFieldSection, this.SQLValueSection);
                                    break;
                                case "vid":
                                    // The mapped view code is written into the target column
                                    // "Uid", with the type of that column.
                                    strCN = GetUidVid(drow[strFieldName].ToString(), "vid", tempYid);
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey("Uid")).ToString(), "Uid", strCN, this.SQLFieldSection, this.SQLValueSection);
                                    break;
                                case "d00":
                                    // d00 is written as text without truncation or mapping.
                                    strCN = drow[strFieldName].ToString();
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), strFieldName, strCN, this.SQLFieldSection, this.SQLValueSection);
                                    break;
                                //将字段名都改成小写，以避免大小写引起的错误
                                case "isflow":
                                    // The value is written as its text form and converted by the
                                    // target column's type branch; for bit, "True" becomes 1 and
                                    // "False" 0.
                                    strCN = drow[strFieldName].ToString();
                                    if (drow.GetType().ToString() == "Boolean")
                                    {
                                        if (drow[strFieldName].ToString().Equals(""))
                                        {
                                            strCN = "0";
                                        }
                                        else
                                        {
                                            strCN = "1";
                                        }
                                    }
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), strFieldName, strCN, this.SQLFieldSection, this.SQLValueSection);
                                    break;
                                case "isfinishdata":
                                    strCN = drow[strFieldName].ToString();
                                    if (drow.GetType().ToString() == "Boolean")
                                    {
                                        if (drow[strFieldName].ToString().Equals(""))
                                        {
                                            strCN = "0";
                                        }
                                        else
                                        {
                                            strCN = "1";
                                        }
                                    }
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), strFieldName, strCN, this.SQLFieldSection, this.SQLValueSection);
                                    break;
                                // All other columns go through truncation and are then written
                                // according to the target type.
                                default:
                                    strErrDes = "";
                                    //在截取字段的值之前判断目标字段的长度是否比赋值字段的长度要小，如果不小，则截取
                                    object objToUpdate = drow[strFieldName];
                                    // The result comes back through checkedFieldValue and
                                    // checkedErrDes, not through the ErrDes argument.
                                    checkFieldPrecision(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), strFieldName, objToUpdate, long.Parse(htFieldPrec.GetByIndex(htFieldPrec.IndexOfKey(strFieldName)).ToString()), strErrDes);
                                    objToUpdate = checkedFieldValue;
                                    strErrDes = checkedErrDes;
                                    // Byte arrays become a hex literal, so bytes 0x0A and 0xFF
                                    // give "0x0AFF", which the binary and image branches insert
                                    // unquoted.
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), strFieldName, objToUpdate is byte[] ? "0x" + BitConverter.ToString((byte[])objToUpdate).Replace("-", "") : objToUpdate.ToString(), this.SQLFieldSection, this.SQLValueSection);
                                    // Truncation is logged but the shortened value is still
                                    // inserted.
                                    if (!strErrDes.Equals(""))
                                    {
                                        logerr("字段的值被截断!**dafaultwritedesdb2**" + "\r\n" + "新库中信息集:" + strTable + "信息项:" + htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString());
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            switch (strFieldName.ToLower())
                            {
                                case "uspell":
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), "USpell", "", this.SQLFieldSection, this.SQLValueSection);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Columns the source lacks get defaults: USpell is '' and Unittype is 1
                        // for unit tables and 2 when the source name contains "rptview".
                        switch (strFieldName.ToLower())
                        {
                            case "uspell":
                                this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), "USpell", "", this.SQLFieldSection, this.SQLValueSection);
                                break;
                            case "unittype":
                                // The test is on the lower-cased name, so RptViews tables get 2.
                                if (strOldTable.ToLower().IndexOf("rptview") == -1)
                                {
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), "Unittype", "1", this.SQLFieldSection, this.SQLValueSection);
                                }
                                else
                                {
                                    this.EncapInsertSql(htFieldType.GetByIndex(htFieldType.IndexOfKey(strFieldName)).ToString(), "Unittype", "2", this.SQLFieldSection, this.SQLValueSection);
                                }
                                break;

                        }
                    }
                    #endregion
                }

                //把所有的字段和数据插入目标表中
                if (this.SQLFieldSection != "")
                {
                    // A row is written only when at least one column was built.
                    sqlNew = "Insert into [" + strTable + "](" + this.SQLFieldSection + ") values(" + this.SQLValueSection + ")";
                    try
                    {
                        // Unlike the special processors, a failed unit or view insert is rethrown
                        // and aborts the restore.
                        this.ExecuteSql(sqlNew, this.Conn_New);
                    }
                    catch (Exception exp)
                    {
                        logerr(sqlNew + exp.Message.ToString() + "**dafalutwritedesdb**");
                        // Rethrowing reaches the constructor's cleanup catch.
                        throw exp;
                    }

                    // Only rows of Stat_RptUnits get period links; the name test is exact and
                    // case-sensitive.
                    if (strTable.Equals("Stat_RptUnits"))
                    {

                        // Uses the session system id, not strSystemId; the switch is kept in the
                        // field for all later rows.
                        if (this.SystemID.ToString() == "5010")
                        {
                            this.strConvertCatalogTbl = "Stat_RptYears_ConvertTable";
                        }

                        // Rows[0] needs the backup's year row; its Caption is used as the period
                        // description.
                        DataTable dy = ExecuteQuery("select * from rptYears where yid = " + this.Year + "", Conn_Old);
                        string strYearName = dy.Rows[0]["Caption"].ToString();
                        // Looks for this node's existing period that belongs to the catalog the
                        // year maps to, so all units restored for the year share one period.
                        sqlOld = "select pid from stat_rptNodePeriods where nodeid='" + NodeId + "'" +
                                 " and pid in (select pid from stat_rptPeriodsCatalog_R where cid=(select newcid from " +
                                 this.strConvertCatalogTbl + " where yid='" + this.Year + "'  ))";
                        DataTable dr = DataSource.ExecuteQuery(sqlOld);
                        bool isNewPeriod = false;
                        // An existing period is reused and no catalog relation is added for it
                        // later.
                        if (dr.Rows.Count > 0)
                        {
                            strDT = dr.Rows[0][0].ToString();
                            isNewPeriod = false;
                        }
                        else
                        {
                            // With no period yet, a new pid is created and stored in
                            // Stat_RptNodePeriods with strSystemId, the node and the year caption.
                            isNewPeriod = true;
                            strDT = Guid.NewGuid().ToString();
                            // Quotes in the caption are doubled so the literal stays one string.
                            sqlOld = "insert into Stat_RptNodePeriods(pid,systemid,Nodeid,Description) values('" + strDT + "'," + strSystemId + ",'" + NodeId + "','" + strYearName.Replace("'", "''") + "')";
                            try
                            {
                                this.ExecuteSql(sqlOld, this.Conn_New);
                            }
                            catch(Exception exp)
                            {
                                logerr(sqlOld + exp.Message.ToString() + "**Stat_RptNodePeriods**");
                                throw exp;
                            }
                        }

                        // Every restored unit is linked to the reused or new period of its node.
                        sqlNew = "insert into Stat_RptUnits_Periods_R(uid,pid,nodeid) values('" + strCN + "','" + strDT + "','" + NodeId + "')"; //DT值换成strDT,应该是为每次插入RptUnits时都在Stat_RptUnits_Periods_R表中新创建一个对应的纪要号

                        try
                        {
                            this.ExecuteSql(sqlNew, this.Conn_New);
                        }
                        catch (Exception exp)
                        {
                            logerr(sqlNew + exp.Message.ToString() + "**Stat_RptUnits_Periods_R**");
                            throw exp;
                        }
                        //创建一个新的单位与纪要在Stat_RptPeriodsCatalog_R中的关系
                        if (this.strSystemId == 2015)
                        {
                            // The year's catalog id, taken from the group convert table for the
                            // system.
                            sqlOld = "select distinct newcid from [Stat_RptGroups_ConvertTable_Party] where yid = " + this.Year;
                        }
                        else if (this.strSystemId == 5010)
                        {
                            sqlOld = "select distinct newcid from [Stat_RptGroups_ConvertTable] where yid = " + this.Year;
                        }


                        // Exactly one distinct catalog is expected; with any other count strGN is
                        // not updated, and because it is declared outside the row loop it keeps
                        // its value from an earlier row.
                        DataTable cdr = this.ExecuteQuery(sqlOld, this.Conn_New);
                        if (cdr.Rows.Count != 1)
                        {
                            logerr(sqlOld + " 应该查出单记录，现在有**defaultwrite**:" + cdr.Rows.Count);
                        }
                        else
                        {
                            // newcid is read by name, and column lookup ignores case.
                            strGN = cdr.Rows[0]["newcid"].ToString();
                        }

                        // strGN is empty only when no earlier row found a single catalog either.
                        if (strGN == "")
                        {
                            logerr("select newcid from [Stat_RptGroups_ConvertTable_Party] where yid = " + tempYid + "查出的newcid不应该为空defaultwrit");
                        }
                        else
                        {
                            // The catalog row supplies description and time range for the period
                            // relation.
                            sqlOld = "select * from Stat_RptCatalog where cid = '" + strGN + "'";
                            DataTable dgold = this.ExecuteQuery(sqlOld, this.Conn_New);
                            if (dgold.Rows.Count != 1)
                            {
                                logerr(sqlOld + "**dafault**查出的记录只能为单行，现在有：" + dgold.Rows.Count + "");
                            }
                            else
                            {
                                // The catalog relation is inserted only for a period created
                                // above, so a reused period does not get a second relation.
                                if (isNewPeriod == true)
                                {
                                    string cidDesc = dgold.Rows[0]["description"].ToString();
                                    string starttime = dgold.Rows[0]["StartTime"].ToString();
                                    string endtime = dgold.Rows[0]["EndTime"].ToString();
                                    // starttime and endtime are inserted as the text of the values
                                    // read, without conversion.
                                    sqlOld = "insert into Stat_RptPeriodsCatalog_R(pid,cid,cidDesc,starttime,endtime) values('" + strDT + "','" + strGN + "','" + cidDesc.Replace("'", "''") + "','" + starttime + "','" + endtime + "')";
                                    try
                                    {
                                        this.ExecuteSql(sqlOld, this.Conn_New);
                                    }
                                    catch (Exception exp)
                                    {
                                        logerr(sqlOld + exp.Message.ToString() + "**Stat_RptPeriodsCatalog_R**");
                                        throw exp;
                                    }
                                }
                            }
                        }

                    }

                }
            }

            //特殊处理视图中的统一的部分 为Stat_RptUnits_Hiber和Stat_RptUnitRptRelate
            if (strOldTable == ("RptViews" + tempYid) || strOldTable == ("RptUnits" + tempYid))
            {
                // Runs once per table after all rows are inserted: first the hierarchy rows, then
                // the report relations, both read again from the source table.
                SpecialHiberProcess(strOldTable);
                SpecialRptReLate(strOldTable);
            }
        }

        /// <summary>
        /// Cuts string values longer than FieldPrec characters and reports the original and cut
        /// values through checkedFieldValue and checkedErrDes; other types pass through unchanged.
        /// </summary>
        private void checkFieldPrecision(string fieldtype, string fieldName, Object fieldValue, long FieldPrec, string ErrDes)
        {
            //检查插入目标数据库后的字段的数据值是否和原字段的值相同
            checkedFieldValue = fieldValue;
            // Starting from the inputs means types not listed here, and strings within the limit,
            // come back unchanged with the caller's ErrDes.
            checkedErrDes = ErrDes;

            // Only the four character types are length-checked.
            switch (fieldtype.ToLower())
            {
                // GUID values are never checked.
                case "uniqueidentifier":
                    return;

                // With FieldPrec 5, "abcdefg" becomes "abcde" and the description holds both
                // values.
                case "nvarchar":
                    // The length compared is the character count of the value's text form.
                    if (fieldValue.ToString().Length > FieldPrec)
                    {
                        ErrDes = "原值为:" + fieldValue;
                        // FieldPrec is at most the value's length here, so Substring stays in
                        // range.
                        fieldValue = fieldValue.ToString().Substring(0, int.Parse(FieldPrec.ToString()));
                        ErrDes += ";截断后的值为:" + fieldValue;
                        checkedFieldValue = fieldValue;
                        checkedErrDes = ErrDes;
                    }
                    return;

                case "varchar":
                    if (fieldValue.ToString().Length > FieldPrec)
                    {
                        ErrDes = "原值为:" + fieldValue;
                        fieldValue = fieldValue.ToString().Substring(0, int.Parse(FieldPrec.ToString()));
                        ErrDes += ";截断后的值为:" + fieldValue;
                        checkedFieldValue = fieldValue;
                        checkedErrDes = ErrDes;
                    }
                    return;

                case "char":
                    if (fieldValue.ToString().Length > FieldPrec)
                    {
                        ErrDes = "原值为:" + fieldValue;
                        fieldValue = fieldValue.ToString().Substring(0, int.Parse(FieldPrec.ToString()));
                        ErrDes += ";截断后的值为:" + fieldValue;
                        checkedFieldValue = fieldValue;
                        checkedErrDes = ErrDes;
                    }
                    return;

                case "nchar":
                    if (fieldValue.ToString().Length > FieldPrec)
                    {
                        ErrDes = "原值为:" + fieldValue;
                        fieldValue = fieldValue.ToString().Substring(0, int.Parse(FieldPrec.ToString()));
                        ErrDes += ";截断后的值为:" + fieldValue;
                        checkedFieldValue = fieldValue;
                        checkedErrDes = ErrDes;
                    }
                    return;

            }
        }

        #region 处理Stat_RptUnits_Hiber
        /// <summary>
        /// Fills Stat_RptUnits_Hiber with one row per ancestor of each unit or view: dmcod is the
        /// new code, dmparentcod the ancestor and dmparentlev the ancestor's level. The root view
        /// gets a single row with the zero GUID as parent and level 0.
        /// </summary>
        private void SpecialHiberProcess(string tablename)
        {
            string m_ParentCN = "";
            string szSQL;
            DataTable tempRS;

            string newCN = "";
            string newParentCN = "";
            string NDAField = "";
            int m_Lev = 0;
            string szTemp = "";
            string StrViewUID = "";
            DataTable m_rsVIEW = null;

            string szSQL1;
            string szSQL2;
            string szSQL3;
            string szSQL4;
            string szSQL5;

            // For the unit table this gives the matching view table name in lower case, so
            // "RptUnitsY09" becomes "rptviewsy09"; a view table name stays the same apart from
            // case.
            string oldViewName = tablename.ToLower().Replace("unit", "view");//视图名称

            //首先获得旧数据库视图对应上级的值

            //不同版本的数据库中定义vid的类型是不同的，所以在mdb视图中先查询'000000000000000'，如果没找到再找'0'
            //还是没找到再找'00000000-0000-0000-0000-000000000000'
            szSQL1 = "select * from " + oldViewName + " where vid=000000000000000";
            // The root view row is looked up with several spellings of a zero vid, since the
            // column may be numeric, text or GUID; StrViewUID records the spelling that matched.
            szSQL2 = "select * from " + oldViewName + " where vid='000000000000000'";
            szSQL3 = "select * from " + oldViewName + " where vid=0";
            szSQL4 = "select * from " + oldViewName + " where vid='0'";
            szSQL5 = "select * from " + oldViewName + " where vid={00000000-0000-0000-0000-000000000000}";

            // First attempt: the fifteen-zero form, unquoted and then quoted.
            try
            {
                // Set before the query so that it names the form that found the root.
                StrViewUID = "000000000000000";
                try
                {
                    // The unquoted form fails on text columns and the quoted form is tried.
                    m_rsVIEW = ExecuteQuery(szSQL1, Conn_Old);
                }
                catch
                {
                    // An exception here, like an empty result, moves on to the "0" forms.
                    m_rsVIEW = ExecuteQuery(szSQL2, Conn_Old);
                }

                //如果向数据库中存入vid为0时出错，则进入catch语句，去szSQL2中找
                if (m_rsVIEW.Rows.Count <= 0)
                {
                    // An empty result is turned into an exception to reach the next fallback.
                    throw new Exception();
                }
            }
            catch (Exception exp)
            {
                // Second attempt: a plain 0, unquoted and then quoted.
                try
                {
                    // Stays "0" when this attempt finds the root.
                    StrViewUID = "0";
                    try
                    {
                        m_rsVIEW = ExecuteQuery(szSQL3, Conn_Old);
                    }
                    catch
                    {
                        m_rsVIEW = ExecuteQuery(szSQL4, Conn_Old);
                    }

                    if (m_rsVIEW.Rows.Count <= 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    // Last attempt: the zero GUID in Jet's braced literal form.
                    try
                    {
                        // Stays in the braced form even if this query also fails.
                        StrViewUID = "{00000000-0000-0000-0000-000000000000}";
                        m_rsVIEW = ExecuteQuery(szSQL5, Conn_Old);
                    }
                    catch
                    {
                        // The message is put on the first exception but nothing is thrown, so the
                        // method goes on with the braced zero GUID as StrViewUID.
                        exp.Data["CustomError"] = "不同版本的数据库定义的VID的类型不同造成的错误";
                    }

                }

            }

            log("正在处理 Stat_RptUnits_Hiber ......");

            // Year suffix used for the table name checks and for every GetUidVid call below.
            string tempYidStr = this.GetYidStr();

            //把数据插到新数据表中，首先处理全部的上级单位，然后依次插入直接对应的那一个下级单位
            szSQL = "select * from " + tablename;
            // The source table is read again, independently of the rows copied by
            // DafaultWriteDesDB.
            tempRS = this.ExecuteQuery(szSQL, Conn_Old);

            // An empty source table adds nothing to the hierarchy.
            if (tempRS.Rows.Count > 0)
            {
                //首先处理rptunits中的全部数据

                foreach (DataRow dr in tempRS.Rows)
                {
                    // Chosen again for each row, because the else branch below changes NDAField to
                    // "vid" for the parent lookup.
                    if (tablename.ToLower() == "rptunits" + tempYidStr.ToLower())
                    {
                        NDAField = "uid";
                    }
                    else if (tablename.ToLower() == "rptviews" + tempYidStr.ToLower())
                    {
                        NDAField = "vid";
                    }
                    // Gives the same new code that DafaultWriteDesDB stored for this row, because
                    // the mapping table already holds it.
                    newCN = this.GetUidVid(dr[NDAField].ToString(), NDAField, tempYidStr);

                    //对特殊的节点进行处理，不将特殊的节点插入数据表，并且独立的节点必须是视图中的节点，而表rptunit中的节点将不予考虑

                    bool is00 = false;
                    // A row is the root when its key is the zero GUID or converts to the integer
                    // 0; keys that do not convert count as non-root.
                    if (dr[NDAField].GetType().Name == "Guid")
                    {
                        if (dr[NDAField].ToString() == "00000000-0000-0000-0000-000000000000")
                        {
                            is00 = true;
                        }
                    }
                    else
                    {
                        // Convert.ToInt32 throws for text such as "A1", which is treated as not
                        // zero.
                        try
                        {
                            if (Convert.ToInt32(dr[NDAField]) == 0)
                            {
                                is00 = true;
                            }
                        }
                        catch (Exception exp)
                        {
                            is00 = false;
                        }
                    }

                    // Only the view table can contribute the root; a unit with a zero uid is
                    // handled like any other unit.
                    if (tablename.ToLower() == "rptviews" + tempYidStr.ToLower() & (is00))
                    {
                        // The root's single row has the zero GUID as parent and level 0, so the
                        // parent-count query below never counts it.
                        szSQL = "insert into Stat_RptUnits_Hiber(dmcod,dmparentcod,dmparentlev) values('" + newCN + "','" + "00000000-0000-0000-0000-000000000000" + "',0)";
                        try
                        {
                            ExecuteSql(szSQL, Conn_New);
                        }
                        catch (Exception exp)
                        {
                            logerr(szSQL + exp.Message.ToString() + "**hiber1**");
                            throw exp;
                        }
                    }
                    else
                    {
                        // Both are reset for each row so a parent from the previous row is not
                        // carried over.
                        m_ParentCN = "";
                        szTemp = "";

                        // A unit's parent is a view: upuid when it is filled, otherwise the root
                        // view.
                        if (NDAField == "uid")
                        {
                            // Adding "" turns DBNull into "", so both DBNull and an empty upuid
                            // take the root path.
                            if ((dr["upuid"] + "") != "")
                            {

                                // upuid holds an old vid, so it is mapped with key type "vid".
                                m_ParentCN = dr["upuid"].ToString();
                                szTemp = dr["upuid"].ToString();
                                NDAField = "vid";
                            }
                            else
                            {
                                DataTable tempdt;
                                // Same unquoted-then-quoted pattern as above, using the spelling
                                // that found the root.
                                string szSQLVid = "select * from " + oldViewName + " where vid=" + StrViewUID;
                                string szSQLVidStr = "select * from " + oldViewName + " where vid='" + StrViewUID + "'";
                                try
                                {
                                    tempdt = ExecuteQuery(szSQLVid, Conn_Old);
                                }
                                catch
                                {
                                    try
                                    {
                                        tempdt = ExecuteQuery(szSQLVidStr, Conn_Old);
                                    }
                                    catch (Exception exp)
                                    {
                                        exp.Data["CustomError"] = "mdb中vid为0的出现了查询错误";
                                        throw exp;
                                    }
                                }

                                // Further fallback for text columns holding a longer zero string.
                                if (tempdt.Rows.Count <= 0)
                                {
                                    // Runs only when neither query found the root.
                                    tempdt = ExecuteQuery("select * from " + oldViewName + " where vid='000000000000000000000000000000000000000000000'", Conn_Old);
                                }


                                // When the view table has exactly one row, that row is taken as
                                // the root.
                                DataTable fordebugTemp = ExecuteQuery("select * from " + oldViewName + "", Conn_Old);

                                if (tempdt.Rows.Count == 0 && fordebugTemp.Rows.Count == 1)
                                {
                                    tempdt = fordebugTemp;
                                }

                                // The first matching row's vid becomes the parent of this unit.
                                if (tempdt.Rows.Count > 0)
                                {
                                    string root = tempdt.Rows[0]["vid"].ToString();
                                    m_ParentCN = root;
                                    szTemp = root;
                                    NDAField = "vid";
                                }
                                else
                                {
                                    // A unit with no reachable root stops the restore with a
                                    // CustomError message.
                                    Exception e = new Exception();
                                    e.Data["CustomError"] = "执行sql查询" + oldViewName + "时没有找到对应的上级单位";
                                    throw e;

                                }
                            }
                        }
                        else
                        {
                            // Every non-root view gets the root view as its direct parent.
                            m_ParentCN = StrViewUID;
                            szTemp = StrViewUID;
                            NDAField = "vid";
                        }
                        // Maps the parent to its new code, creating a mapping when the parent has
                        // not been seen yet, so parent codes stay the same across rows.
                        m_ParentCN = this.GetUidVid(m_ParentCN, NDAField, tempYidStr);
                        // Counts the parent's own rows except its link to the zero GUID, which
                        // gives the number of ancestors the parent already has; the result depends
                        // on which rows were inserted before this one.
                        szSQL = "select count(*) as dm from Stat_RptUnits_Hiber where dmcod='" + m_ParentCN + "' and dmparentcod <>('00000000-0000-0000-0000-000000000000')";

                        tempRS = this.ExecuteQuery(szSQL, Conn_New);
                        int m_dm;
                        // Reading Rows[0] is safe because count(*) always returns one row.
                        m_dm = int.Parse(tempRS.Rows[0][0].ToString());
                        tempRS.Clear();
                        // The direct parent is stored at level m_dm + 1; for a child of the root
                        // m_dm is 0, so the row is at level 1.
                        szSQL = "insert into Stat_RptUnits_Hiber(dmcod,dmparentcod,dmparentlev) values('" + newCN + "','" + m_ParentCN + "'," + Convert.ToInt32(m_dm + 1) + ")";

                        try
                        {
                            ExecuteSql(szSQL, Conn_New);

                        }
                        catch (Exception exp)
                        {
                            logerr(szSQL + exp.Message.ToString() + "**hiber2**");
                            throw exp;
                        }

                        // Walks up from level m_dm to 1 and copies the parent's ancestor at each
                        // level. For B under A under root R, A has (A,R,1), so m_dm is 1 and B
                        // gets (B,A,2) and then (B,R,1).
                        for (int i = m_dm; i > 0; i += -1)
                        {
                            // The parent's ancestor at level i is found by dmparentlev.
                            szSQL = "select * from Stat_RptUnits_Hiber where dmcod = '" + m_ParentCN + "' and dmparentlev= " + i;

                            tempRS = this.ExecuteQuery(szSQL, Conn_New);

                            if (tempRS.Rows.Count > 0)
                            {
                                // When no row has that level, m_ParentCN keeps its previous value
                                // and that value is inserted again at level i.
                                m_ParentCN = tempRS.Rows[0]["DmParentCod"].ToString();
                            }
                            tempRS.Clear();

                            // Each ancestor row keeps the level it has for the parent, so a level
                            // means the same depth for every unit.
                            szSQL = "insert into Stat_RptUnits_Hiber(dmcod,dmparentcod,dmparentlev) values('" + newCN + "','" + m_ParentCN + "'," + i + ")";

                            try
                            {
                                ExecuteSql(szSQL, Conn_New);
                            }
                            catch (Exception exp)
                            {
                                logerr(szSQL + exp.Message.ToString() + "**hiber3**");
                                throw exp;
                            }
                        }
                    }
                }

                log("Stat_RptUnits_Hiber处理成功");
            }
        }
        #endregion
        #region 处理Stat_RptUnitRptRelate
        /// <summary>
        /// Turns the RptRelate field of each unit or view into rows of Stat_RptUnitRptRelate. Each
        /// space-separated token gives a gid (first three characters) and a template number (last
        /// three), which are mapped to new gid and tid values under the year's catalog.
        /// </summary>
        private void SpecialRptReLate(string tablename)
        {
            //逻辑目前为：根据每条dr中的字段RptRelate来转换新的DTID和RID

            string strCN = "";

            string newTID;
            string strGName;
            string newGN = "";
            string newCT;
            string temp;
            string newCN = "";
            string NDAField = "";
            int intDuiying;
            int m_intrc;

            // Progress is logged before the source table is read again.
            log("正在处理 Stat_RptUnitRptRelate ......");
            temp = "select * from " + tablename;
            // Read through Conn_Old again, independently of the rows already copied.
            DataTable tempdt = ExecuteQuery(temp, Conn_Old);
            if (tempdt.Rows.Count > 0)
            {
                #region
                foreach (DataRow dr in tempdt.Rows)
                {
                    // Table names are compared in lower case; a name that matches neither keeps
                    // newCN from the previous row.
                    if (tablename.ToLower() == "rptunits" + GetYidStr().ToLower())
                    {
                        NDAField = "uid";
                        newCN = GetUidVid(dr["uid"].ToString(), "uid", this.GetYidStr());
                    }
                    else if (tablename.ToLower() == "rptviews" + GetYidStr().ToLower())
                    {
                        NDAField = "vid";
                        newCN = GetUidVid(dr["vid"].ToString(), "vid", this.GetYidStr());
                    }

                    // RptRelate is read as a string; a DBNull value gives "" and no relations.
                    strGName = dr["RptRelate"].ToString();
                    // Splitting on the space character; double spaces produce empty tokens, which
                    // the loop skips.
                    intDuiying = strGName.Split(" ".ToCharArray()[0]).Length;
                    string[] arr = new string[intDuiying];
                    arr = strGName.Split(" ".ToCharArray()[0]);
                    temp = "";
                    // Each token is handled alone, and its last three characters also give the
                    // orderid.
                    foreach (string str in arr)
                    {
                        // Empty tokens from repeated spaces add nothing.
                        if (!str.ToString().Equals(""))
                        {
                            // For "001005" this gives "005"; a token shorter than three characters
                            // makes Substring throw.
                            string str1 = str.Substring(str.Length - 3, 3);
                            // int.Parse of "005" gives 5, which becomes the orderid, so the
                            // template number also sets the order.
                            m_intrc = int.Parse(str1);
                            // For "001005" this gives gid "001".
                            strCN = str.Substring(0, 3);
                            // Both ids are mapped through the template convert table of the
                            // backup's year; either is "" when the lookup is not a single row.
                            newTID = this.getTid(str1, strCN, Year.ToString());
                            newGN = this.getGid(strCN, Year.ToString());
                            // The catalog id depends only on the year, so every token gets the
                            // same value.
                            newCT = this.getCid(tablename);
                            // orderid is written as a quoted literal and converted by the target
                            // column type.
                            temp = "insert into Stat_RptUnitRptRelate" +
                                    "(uid,tid,cid,gid,orderid) values('" + newCN + "','" + newTID + "','" + newCT + "','" + newGN + "','" + m_intrc + "')";

                            try
                            {
                                this.ExecuteSql(temp, this.Conn_New);
                            }
                            catch (Exception exp)
                            {
                                // Relation failures are rethrown, unlike comment and data rows.
                                logerr(temp + exp.Message.ToString() + "**relate**");
                                throw exp;
                            }
                        }
                    }
                }
                #endregion
                log(" Stat_RptUnitRptRelate 处理成功");
            }
        }
        #endregion

        #region 根据数据的源Gid取得目标的Gid
        /// <summary>
        /// Returns the single distinct newGid mapped to an old gid and year, or "" when the lookup
        /// gives zero or several rows.
        /// </summary>
        string getGid(string oldGid, string oldYear)
        {
            string m_NewID = "";
            string sqlOld = "";

            // ToSqlNumber turns "007" into 7, so padded gids match numeric columns.
            if (this.strSystemId == 2015)
            {
                sqlOld = "select distinct newGid from Stat_RptTemplates_ConvertTable_Party where gid =" + ToSqlNumber(oldGid) + " and yid =" + ToSqlNumber(oldYear);
            }
            else if (this.strSystemId == 5010)
            {
                sqlOld = "select distinct newGid from Stat_RptTemplates_ConvertTable where gid =" + ToSqlNumber(oldGid) + " and yid =" + ToSqlNumber(oldYear);
            }


            DataTable sdr = this.ExecuteQuery(sqlOld, this.Conn_New);
            // Ambiguous or missing mappings are logged and give "".
            if (sdr.Rows.Count != 1)
            {
                logerr(sqlOld + "**getgid**应该查出单记录，现在有：" + sdr.Rows.Count);
            }
            else
            {
                m_NewID = sdr.Rows[0]["newGid"].ToString();
            }
            return m_NewID;
        }
        #endregion

        #region 根据数据的源Tid取得目标的Tid
        /// <summary>
        /// Returns the single distinct newTid for an old tid, gid and year, or "" when zero or
        /// several rows match; the comment, data and postil copies drop rows whose result is "".
        /// </summary>
        string getTid(string oldTid, string oldGid, string oldYear)
        {
            string m_NewID = "";
            string sqlOld = "";
            // The system id decides between the party and plain template convert tables.
            if (this.strSystemId == 2015)
            {
                sqlOld = "select distinct newTid from Stat_RptTemplates_ConvertTable_Party where tid =" + ToSqlNumber(oldTid) + " and gid =" + ToSqlNumber(oldGid) + " and yid =" + ToSqlNumber(oldYear);
            }
            else if (this.strSystemId == 5010)
            {
                sqlOld = "select distinct newTid from Stat_RptTemplates_ConvertTable where tid =" + ToSqlNumber(oldTid) + " and gid =" + ToSqlNumber(oldGid) + " and yid =" + ToSqlNumber(oldYear);
            }


            DataTable sdr = this.ExecuteQuery(sqlOld, this.Conn_New);
            // Only one distinct mapping counts as success.
            if (sdr.Rows.Count != 1)
            {
                logerr(sqlOld + "**gettid**应该查出单记录，现在有：" + sdr.Rows.Count);
            }
            else
            {
                m_NewID = sdr.Rows[0]["newtid"].ToString();
            }
            return m_NewID;
        }
        #endregion

        #region 根据数据的源Cid取得目标的Cid
        /// <summary>
        /// Returns the newcid that the backup's year maps to; the table name argument plays no part
        /// in the lookup.
        /// </summary>
        string getCid(string m_oldTableName)
        {
            string m_NewID = "";
            string sqlOld = "";

            // Year is quoted here, unlike the numeric form used by getGid and getTid.
            if (this.strSystemId == 2015)
            {
                sqlOld = "select * from Stat_RptYears_ConvertTable_Party where yid='" + this.Year + "'";
            }
            else if (this.strSystemId == 5010)
            {
                sqlOld = "select * from Stat_RptYears_ConvertTable where yid='" + this.Year + "'";
            }


            DataTable sdr = this.ExecuteQuery(sqlOld, this.Conn_New);
            // Zero or several matching rows are logged and give "".
            if (sdr.Rows.Count != 1)
            {
                logerr(sqlOld + "**getcid**应该查出但记录，现在有：" + sdr.Rows.Count);
            }
            else
            {
                m_NewID = sdr.Rows[0]["newcid"].ToString();
            }

            return m_NewID;
        }
        #endregion

        #endregion
        #region 封装SQL语句
        /// <summary>
        /// 封装SQL语句
        /// </summary>
        /// <param name="fieldtype"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="FieldSection"></param>
        /// <param name="ValueSection"></param>
        private void EncapInsertSql(string fieldtype, string fieldName, string fieldValue, string FieldSection, string ValueSection)
        {
            // Appends fieldName and a SQL literal for fieldValue to the INSERT being built and
            // stores the results in SQLFieldSection and SQLValueSection. Callers pass those same
            // fields as FieldSection and ValueSection, so each call extends the statement; a type
            // not listed here adds nothing, so that column is left out.
            switch (fieldtype.ToLower())
            {
                // Empty GUIDs become NULL; others are quoted with quotes doubled.
                case "uniqueidentifier":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    // Equals("") means only the empty string is NULL here, while the numeric
                    // branches also treat blanks as NULL.
                    if (!fieldValue.Equals(""))
                    {
                        this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.Replace("'", "''") + "'");
                    }
                    else
                    {
                        this.SQLValueSection = appendValueList(ValueSection, "null");
                    }
                    break;
                // Character types are always quoted with quotes doubled, so an empty value becomes
                // '' rather than NULL.
                case "nvarchar":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString().Replace("'", "''") + "'");
                    break;
                case "varchar":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString().Replace("'", "''") + "'");
                    break;
                case "char":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString().Replace("'", "''") + "'");
                    break;
                case "nchar":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString().Replace("'", "''") + "'");
                    break;
                case "ntext":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString().Replace("'", "''") + "'");
                    break;
                case "text":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString().Replace("'", "''") + "'");
                    break;
                // Non-blank dates are quoted as given and parsed by the server; blank ones end as
                // Null.
                case "datetime":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    // Trim makes whitespace-only values count as blank.
                    if (!fieldValue.Trim().Equals(""))
                    {
                        this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString() + "'");
                    }
                    else
                    {
                        // SQLValueSection is overwritten just below from the ValueSection
                        // argument, so this assignment does not reach the statement.
                        SQLValueSection = fieldValue.ToString().TrimStart().TrimEnd();
                        if (fieldValue.GetType().ToString().ToLower().Equals("datetime"))
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString() + "'");
                        }
                        else
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    }
                    break;
                // Same handling as datetime.
                case "smalldatetime":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (!fieldValue.Trim().Equals(""))
                    {
                        this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString() + "'");
                    }
                    else
                    {
                        fieldValue = fieldValue.ToString().TrimStart().TrimEnd();
                        if (fieldValue.GetType().ToString().ToLower().Equals("smalldatetime"))
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "'" + fieldValue.ToString() + "'");
                        }
                        else
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    }
                    break;
                // Integer types: a blank value becomes Null, and anything else goes through
                // ToSqlNumber, which leaves numbers unquoted and quotes other text.
                case "smallint":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (fieldValue.Trim().Equals(""))
                    {
                        if (fieldValue.GetType().ToString().ToLower().Equals("int"))
                        {
                            this.SQLValueSection = appendValueList(ValueSection, fieldValue.TrimStart().TrimEnd());
                        }
                        else
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    }
                    else
                    {
                        // " 42 " is written as 42 and "abc" as 'abc'.
                        this.SQLValueSection = appendValueList(ValueSection, ToSqlNumber(fieldValue));
                    }
                    break;
                // The "int" branch also handles Val, RowId and the other integer columns written
                // by the special processors.
                case "int":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (fieldValue.Trim().Equals(""))
                    {
                        if (fieldValue.GetType().ToString().ToLower().Equals("int"))
                        {
                            this.SQLValueSection = appendValueList(ValueSection, fieldValue.TrimStart().TrimEnd());
                        }
                        else
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    }
                    else
                    {
                        this.SQLValueSection = appendValueList(ValueSection, ToSqlNumber(fieldValue));
                    }
                    break;
                case "tinyint":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (fieldValue.Trim().Equals(""))
                    {
                        if (fieldValue.GetType().ToString().ToLower().Equals("int"))
                        {
                            this.SQLValueSection = appendValueList(ValueSection, fieldValue.TrimStart().TrimEnd());
                        }
                        else
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    }
                    else
                    {
                        this.SQLValueSection = appendValueList(ValueSection, ToSqlNumber(fieldValue));
                    }
                    break;
                case "bigint":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (fieldValue.Trim().Equals(""))
                    {
                        if (fieldValue.GetType().ToString().ToLower().Equals("int"))
                        {
                            this.SQLValueSection = appendValueList(ValueSection, fieldValue.TrimStart().TrimEnd());
                        }
                        else
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    }
                    else
                    {
                        this.SQLValueSection = appendValueList(ValueSection, ToSqlNumber(fieldValue));
                    }
                    break;
                // Bit values: "true" gives 1 and "false" gives 0, ignoring case; any other
                // non-blank text gives 1, and blank gives Null.
                case "bit":
                        this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                        if (!fieldValue.Trim().Equals(""))
                        {
                            if (fieldValue.GetType().ToString().Equals("int"))
                            {
                                this.SQLValueSection = appendValueList(ValueSection, fieldValue.TrimStart().TrimEnd());
                            }
                            else if (fieldValue.ToLower().Equals("true"))
                                {
                                    // The match is on the text, so "True" from a Boolean's
                                    // ToString gives 1.
                                    this.SQLValueSection = appendValueList(ValueSection, "1");
                                }
                                else if (fieldValue.ToLower().Equals("false"))
                                {
                                    this.SQLValueSection = appendValueList(ValueSection, "0");
                                }
                                    else
                                    {
                                        // Non-boolean text such as "-1" or "yes" is stored as 1.
                                        this.SQLValueSection = appendValueList(ValueSection, "1");
                                    }
                        }
                        else
                        {
                            // Blank bit values become Null.
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    break;
                // Binary and image values are inserted unquoted, as the 0x hex literal built by
                // DafaultWriteDesDB.
                case "binary":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (!fieldValue.Trim().Equals(""))
                    {
                        this.SQLValueSection = appendValueList(ValueSection, fieldValue);
                    }
                    else
                    {
                        this.SQLValueSection = appendValueList(ValueSection, "Null");
                    }
                    break;
                case "image":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (!fieldValue.Trim().Equals(""))
                    {
                        this.SQLValueSection = appendValueList(ValueSection, fieldValue);
                    }
                    else
                    {
                        this.SQLValueSection = appendValueList(ValueSection, "Null");
                    }
                    break;
                // Money values go through ToSqlNumber like the integer types.
                case "money":
                    this.SQLFieldSection = appendFieldList(FieldSection, fieldName);
                    if (fieldValue.Trim().Equals(""))
                    {
                        if (fieldValue.GetType().ToString().Equals("int"))
                        {
                            this.SQLValueSection = appendValueList(ValueSection, fieldValue.TrimStart().TrimEnd());
                        }
                        else
                        {
                            this.SQLValueSection = appendValueList(ValueSection, "Null");
                        }
                    }
                    else
                    {
                        this.SQLValueSection = appendValueList(ValueSection, ToSqlNumber(fieldValue));

                    }
                    break;
            }

        }
        #endregion
        #region appendValueList
        /// <summary>
        /// Writes text that parses as an invariant-culture number without quotes, in normalized
        /// form; anything else is written as a quoted string with quotes doubled.
        /// </summary>
        private static string ToSqlNumber(string value)
        {
            decimal number;
            // NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
            // separator, so "1,5" does not parse.
            if (decimal.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            // "1,5" therefore becomes '1,5' and the server converts or rejects it.
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Adds one value literal to the comma-separated value list.
        /// </summary>
        private string appendValueList(string strValuesList, string strValue)
        {
            // Removes every CR LF pair from the literal, so multi-line text such as "a\r\nb" is
            // stored as "ab".
            strValue = System.Text.RegularExpressions.Regex.Replace(strValue, "\\r\\n", "");
            string temp;

            // The first value has no leading comma; later ones are joined with ",".
            if (strValuesList.Equals(""))
            {
                temp = strValue;
            }
            else
            {
                temp = strValuesList + "," + strValue;
            }

            return temp;
        }
        #endregion
        #region appendFieldList
        /// <summary>
        /// Joins column names with commas in call order, so the column list stays aligned with the
        /// value list of appendValueList.
        /// </summary>
        private string appendFieldList(string strFieldList, string strFieldName)
        {

            string temp;
            if (strFieldList.Equals(""))
            {
                temp = strFieldName;
            }
            else
            {
                temp = strFieldList + "," + strFieldName;
            }

            return temp;
        }
        #endregion
        #region 取旧UID,VID对应新UID,VID
        /// <summary>
        /// Returns the new GUID for an old code, key type and year suffix from
        /// Stat_Uid_Vid_ConvertTable, inserting a fresh GUID when no single mapping exists, so the
        /// same old code always gets the same new code within a restore.
        /// </summary>
        private string GetUidVid(string strValue, string keytype, string strYear)
        {
            string newcode = "";
            string strInsertSQL = "";
            //keytype指定执行的方式，如果是uid则需要判断转换表中该旧uid对应的新uid是否存在，如果不存在则新生成一个并存如转换表

            //   首先根据源字段的值在转换表中查找是否存在对应的记录，如果不存在则插入一个新的全局匿一编码，如果已经存在则返回已存在的编码
            newcode = getuidvidTemp(strValue, keytype, strYear);

            // "" means zero or several mappings were found; in both cases a new row is inserted.
            if (newcode.Equals(""))
            {
                // A new random GUID for this old code.
                string tx = Guid.NewGuid().ToString();
                try
                {
                    // Old codes are stored as text with quotes doubled; the key type and year are
                    // stored as given.
                    strInsertSQL = "insert into " + RptConverttable + "(newcode,oldcode,keyType,year) values('" + tx + "','" + strValue.Replace("'", "''") + "','" + keytype + "','" + strYear + "')";
                    this.ExecuteSql(strInsertSQL, this.Conn_New);
                }
                catch (Exception exp)
                {
                    logerr("getuidvid插入UID和VID转换表时出错：" + strInsertSQL + exp.Message.ToString() );
                    throw exp;
                }
                // Reads the mapping back, so the returned code comes from the table; when two or
                // more rows now match, the read gives "" and that is returned.
                newcode = getuidvidTemp(strValue, keytype, strYear);
            }
            return newcode;
        }
        #endregion

        #region getuidvidTemp
        /// <summary>
        /// Looks up the single mapping for an old code; returns "" unless exactly one row matches.
        /// </summary>
        private string getuidvidTemp(string strValue, string keytype, string strYear)
        {
            string uid = "";
            // When the table is created by AutoExecute its columns use a case-insensitive
            // collation, so key types "uid" and "Uid" find the same rows.
            string whereSQL3 = "select * from " + RptConverttable + " Where oldcode='" + strValue.Replace("'", "''") + "' and keytype= '" + keytype + "'and [year]='" + strYear + "'";
            DataTable tempRS = this.ExecuteQuery(whereSQL3, this.Conn_New);
            // Duplicate mappings are treated like a missing one.
            if (tempRS.Rows.Count == 1)
            {
                uid = tempRS.Rows[0]["newcode"].ToString();
            }
            tempRS.Clear();

            return uid;
        }
        #endregion

        #region isFiledExistInRst
        /// <summary>
        /// 辅助方法，在记录集中是否包含该字段
        /// </summary>
        /// <param name="strfield"></param>
        /// <param name="sdr"></param>
        /// <returns></returns>
        private bool isFiledExistInRst(string strfield, DataTable sdr)
        {
            int i;
            bool ret = false;
            // Scans every column and ignores case, so "UID" matches "uid".
            for (i = 0; i < sdr.Columns.Count; i++)
            {
                // Keeps scanning after a match; the result is the same.
                if (sdr.Columns[i].ColumnName.ToLower().Equals(strfield.ToLower()))
                {
                    ret = true;
                }
            }
            return ret;
        }
        #endregion
        #region IsTableExist
        private bool IsTableExist(string strtable, System.Data.SqlClient.SqlConnection sqlconn)
        {
            bool ret = false;
            // Type 'u' limits the search to user tables in sysobjects.
            string sqlstr = "select name from sysobjects where name='" + strtable + "' and type='u'";

            DataTable tempdr = this.ExecuteQuery(sqlstr, sqlconn);
            if (tempdr.Rows.Count > 0)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }
        #endregion

        #region 从数据库中获取字段长度
        /// <summary>
        /// 在实时库中取得对应的表和字段的Prec值
        /// </summary>
        /// <param name="strtable"></param>
        /// <param name="strFieldName"></param>
        /// <returns></returns>
        private long GetFieldPrecFromDb(string strtable, string strFieldName)
        {
            string sqlstr = "";
            // sp_columns returns one row per matching column, and PRECISION gives the character
            // length for string columns.
            sqlstr = "sp_columns @table_name=" + strtable + ",@column_name=" + strFieldName;
            long ret;
            DataTable tempdr = this.ExecuteQuery(sqlstr, Conn_New);
            // Exactly one row is required; otherwise the result is 0.
            if (tempdr.Rows.Count == 1)
            {
                ret = long.Parse(tempdr.Rows[0]["PRECISION"].ToString());
            }
            else
            {
                // A 0 here makes checkFieldPrecision cut every non-empty string value of this
                // column to "".
                ret = 0;
                logerr(sqlstr + "**getfieldprecfromdb**" + "在此处查到了0个或多个记录，应该只有一个");
            }
            return ret;
        }
        #endregion
        #region getAllFieldByTableName
        private DataTable getAllFieldByTableName(string strTable)
        {
            DataTable ret = null;
            string szSQL = "";

            // Returns name, type name and length of every column of the user table; the LEFT JOIN
            // keeps columns whose type has no systypes row, with a null type name.
            szSQL = @"select syscolumns.name as fieldName,systypes.name as fieldtype,syscolumns.length as fieldLen
            from syscolumns 
            inner join sysobjects on syscolumns.id = sysobjects.id and sysobjects.xtype = 'u'
            left join systypes on syscolumns.xtype=systypes.xusertype 
            where sysobjects.name='" + strTable + "'";
            ret = this.ExecuteQuery(szSQL, Conn_New);
            return ret;
        }
        #endregion
        #region getNewTableName
        /// <summary>
        /// 根据旧数据库中的表名获得新数据库中对应的表的表名
        /// </summary>
        /// <param name="stroldTableName"></param>
        /// <returns></returns>
        private string getNewTableName(string stroldTableName)
        {
            string NewTableName = "";
            string szSQL = "";

            // The group convert table gives the year's catalog id, which is part of every target
            // data table name.
            if (this.strSystemId == 2015)
            {
                szSQL = "select distinct(newcid) from Stat_RptGroups_ConvertTable_Party where ";
            }
            else if (this.strSystemId == 5010)
            {
                szSQL = "select distinct(newcid) from Stat_RptGroups_ConvertTable where ";
            }

            // Data table names end with the year suffix and a three-digit gid, so six characters
            // are removed; other names end with the suffix only, so three are removed.
            if (stroldTableName.ToLower().IndexOf("data") > 0)
            {
                //在新系统下的数据库中查找，yid为当年的值
                szSQL = szSQL + "yid =" + Year;
                // The same query is run in both branches; only the number of removed characters
                // differs.
                DataTable tempRS = this.ExecuteQuery(szSQL, Conn_New);
                // "RptDataY09007" becomes "RptData".
                stroldTableName = stroldTableName.Substring(0, stroldTableName.Length - 6);
                if (tempRS.Rows.Count != 1)
                {
                    logerr(szSQL + "**getnewtablename**查出的记录应该为单记录；现在为：" + tempRS.Rows.Count);
                }
                else
                {
                    // With newCid "abc" the name becomes "Stat_RptDataabc" before the lower-casing
                    // below.
                    NewTableName = "Stat_" + stroldTableName + tempRS.Rows[0]["newCid"].ToString();
                }
            }
            else
            {
                szSQL = szSQL + "yid =" + Year;
                DataTable tempRS = this.ExecuteQuery(szSQL, Conn_New);
                // "RptCommentY09" becomes "RptComment".
                stroldTableName = stroldTableName.Substring(0, stroldTableName.Length - 3);
                if (tempRS.Rows.Count != 1)
                {
                    logerr(szSQL + " **getnewtablename**查出的记录应该为单记录；现在为：" + tempRS.Rows.Count);
                }
                else
                {
                    NewTableName = "Stat_" + stroldTableName + tempRS.Rows[0]["newCid"].ToString();
                }
            }

            // Lower-casing and removing "view" send view tables into the unit tables, so
            // "Stat_RptViewPostil…" and "Stat_RptPostil…" give the same name.
            NewTableName = NewTableName.ToLower().Replace("view", "");
            return NewTableName;
        }
        #endregion
        #region getOldDataTableName
        /// <summary>
        /// Builds the names of the per-group data tables: for each RptGroups row one RptData and
        /// one RptViewData name with the year suffix and a zero-padded three-digit gid.
        /// </summary>
        private string[] getOldDataTableName()
        {
            string szSQL;
            int i = 0;
            int rc = 0;
            string sztemp = "";

            // The count sets the array size; when it cannot be read as one row, rc stays 0 and an
            // empty array is returned.
            szSQL = "select count(*) as cn from RptGroups";
            DataTable tempdt = this.ExecuteQuery(szSQL, Conn_Old);
            if (tempdt.Rows.Count != 1)
            {
               logerr(szSQL + "** getolddatatablename**查出的记录应该为单记录；现在为："+tempdt.Rows.Count);
            }
            else
            {
                rc = int.Parse(tempdt.Rows[0]["cn"].ToString());
            }

            // Two slots per group, for the unit table and the view table.
            string[] arr = new string[rc * 2];

            // No groups, no names.
            if (rc > 0)
            {
                szSQL = "select * from RptGroups";
                DataTable tempRS = this.ExecuteQuery(szSQL, Conn_Old);
                string YidStr = this.GetYidStr();
                foreach (DataRow dr in tempRS.Rows)
                {
                    // gid is parsed as an integer before padding.
                    int gid = int.Parse(dr["gid"].ToString());
                    // Pads to three digits: 7 gives "007" and 42 gives "042".
                    if (gid < 10)
                    {
                        sztemp = "00" + gid.ToString();
                    }
                    else if (gid < 100)
                    {
                        sztemp = "0" + gid.ToString();
                    }
                    else if (gid < 1000)
                    {
                        sztemp = gid.ToString();
                    }
                    // With suffix "Y09" and gid 7 the pair is "RptDataY09007" and
                    // "RptViewDataY09007".
                    arr.SetValue("RptData" + YidStr + sztemp, i);
                    arr.SetValue("RptViewData" + YidStr + sztemp, i + 1);
                    i = i + 2;
                }
            }
            return arr;
        }
        #endregion
        #region G_GetSysTblAry
        /// <summary>
        /// Returns the four comment and postil table names of the year when ParmTblTyp is 1; for
        /// any other type all four entries are null.
        /// </summary>
        private string[] G_GetSysTblAry(int ParmYid, int ParmTblTyp)
        {
            string[] G_GetSysTblAry = new string[4];
            string StrWhereYid;

            StrWhereYid = GetYidStr();
            int tempTablType = ParmTblTyp;
            // Only type 1 is defined.
            if (tempTablType == 1)
            {
                G_GetSysTblAry.SetValue("RptComment" + StrWhereYid, 0);
                G_GetSysTblAry.SetValue("RptPostil" + StrWhereYid, 1);
                G_GetSysTblAry.SetValue("RptViewComment" + StrWhereYid, 2);
                G_GetSysTblAry.SetValue("RptViewPostil" + StrWhereYid, 3);
            }
            // The order is unit comment, unit postil, view comment, view postil.
            return G_GetSysTblAry;
        }
        #endregion
        #region 取得特殊区域GetYidStr
        /// <summary>
        /// 取得特殊区域
        /// </summary>
        /// <returns></returns>
        public string GetYidStr()
        {
            //取得特殊区域
            string m_Yid = Year.ToString();

            // Pads single-digit years, so Year 9 gives "Y09" and 12 gives "Y12"; a negative year
            // is also padded, giving "Y0-1".
            if (Year < 10)
            {
                m_Yid = "0" + m_Yid;
            }
            m_Yid = "Y" + m_Yid;
            return m_Yid;
        }
        #endregion
        #region 获取新旧数据库连接字符串GetConn
        /// <summary>
        /// Opens the .mdb through the Jet 4.0 OLE DB provider; logs and returns null when opening
        /// fails.
        /// </summary>
        public OleDbConnection GetOldConn()
        {
            OleDbConnection sqlconn = null;
            try
            {
                sqlconn = new OleDbConnection();

                // The path goes into the connection string unquoted.
                string str = "Provider=Microsoft.Jet.OLEDB.4.0;Data source= " + strDBName;
                // A new connection is always closed, so the first branch runs.
                if (sqlconn.State.ToString().ToLower().Equals("closed"))
                {
                    sqlconn.ConnectionString = str;
                    sqlconn.Open();
                }
                else
                {
                    sqlconn.Close();
                    sqlconn.ConnectionString = str;
                    sqlconn.Open();
                }

            }
            catch
            {
                // Returning null lets the constructor go on until the first query on Conn_Old
                // fails.
                logerr("打开旧数据库链接出错！");
                return null;
            }

            return sqlconn;
        }

        /// <summary>
        /// Opens the target database from the DBConStr app setting; logs and returns null on
        /// failure.
        /// </summary>
        public System.Data.SqlClient.SqlConnection GetNewConn()
        {
            System.Data.SqlClient.SqlConnection sqlconn = null;
            try
            {
                sqlconn = new System.Data.SqlClient.SqlConnection();

                // A missing setting makes ToString throw, which the catch turns into a null
                // return.
                string str = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString();

                if (sqlconn.State.ToString().ToLower().Equals("closed"))
                {
                    sqlconn.ConnectionString = str;
                    sqlconn.Open();
                }
                else
                {
                    sqlconn.Close();
                    sqlconn.ConnectionString = str;
                    sqlconn.Open();
                }
            }
            catch
            {
                logerr("打开新数据库链接出错！");
                return null;
            }

            return sqlconn;
        }
        #endregion
        #region 执行相关的各种功能的SQL语句
        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="strsql"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        private bool ExecuteSql(string strsql, System.Data.SqlClient.SqlConnection conn)
        {
            bool ret = false;
            // Opens the connection if a previous call closed it.
            if (conn.State.ToString() != "Open")
            {
                conn.Open();
            }
            // Every statement runs in its own transaction and is committed at once, so a later
            // failure does not undo earlier statements; only the constructor's catch removes some
            // of them.
            System.Data.SqlClient.SqlTransaction trans = conn.BeginTransaction();
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strsql, conn, trans);
            try
            {
                cmd.ExecuteNonQuery();
                trans.Commit();
                ret = true;
                // The connection is closed after each successful statement and reopened by the
                // next call.
                conn.Close();
            }
            catch (Exception exp)
            {
                // The failed statement is rolled back and the exception goes to the caller; the
                // connection stays open until the next call or the constructor's finally.
                trans.Rollback();
                ret = false;
                throw exp;
            }
            return ret;
        }

        /// <summary>
        /// 执行查询语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns></returns>
        public DataTable ExecuteQuery(string sql, System.Data.SqlClient.SqlConnection sqlconn)
        {
            DataTable resultDT = null;
            try
            {
                // Reopens the connection closed by the previous call.
                if (sqlconn.State.ToString() != "Open")
                {
                    sqlconn.Open();
                }
                // Only the first result table of SqlHelper's dataset is returned; a statement that
                // returns no rows still gives an empty table with columns.
                resultDT = SqlHelper.ExecuteDataset(sqlconn, CommandType.Text, sql).Tables[0];
                sqlconn.Close();
            }
            catch (Exception ex)
            {
                logerr(sql + ex.Message.ToString() + "**ExecuteQuery**");
                throw ex;
            }
            return resultDT;
        }

        /// <summary>
        /// 执行查询语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns></returns>
        public DataTable ExecuteQuery(string sql, System.Data.OleDb.OleDbConnection sqlconn)
        {
            DataTable resultDT = null;
            try
            {
                // Same open-on-demand pattern for the Jet connection.
                if (sqlconn.State.ToString() != "Open")
                {
                    sqlconn.Open();
                }
                // The reader is turned into a DataTable before the connection is closed.
                OleDbCommand cmd = new OleDbCommand(sql, sqlconn);
                OleDbDataReader odr = cmd.ExecuteReader();
                // Reads all rows before closing.
                resultDT = this.GetDataTableFromDataReader(odr);

                // Closing the connection ends the reader as well.
                sqlconn.Close();
   
            }
            catch (Exception ex)
            {
                logerr(sql + ex.Message.ToString() + "**ExecuteQuery**");
                throw ex;
            }
            return resultDT;
        }
        #endregion 
        #region GetDataTableFromDataReader
        //特别的方法，因为access中oledbdatareader的读取与SQLSERVERDATAREADER读取方法不一样，故单独写一方法将两者分开
        private DataTable GetDataTableFromDataReader(System.Data.OleDb.OleDbDataReader reader)
        {
            // Builds an empty DataTable with the reader's schema, then copies every row.
            DataTable schemaTable = reader.GetSchemaTable();

            System.Data.DataColumn[] myDataColumn = new System.Data.DataColumn[schemaTable.Rows.Count];


            // One DataColumn per schema row, in column order.
            for (int i = 0; i < schemaTable.Rows.Count; i++)
            {
                System.Data.DataColumn myDataColumns = new System.Data.DataColumn();
                myDataColumns.AllowDBNull = (bool)schemaTable.Rows[i]["AllowDBNull"];
                myDataColumns.AutoIncrement = (bool)schemaTable.Rows[i]["IsAutoIncrement"];
                myDataColumns.ColumnName = (string)schemaTable.Rows[i]["ColumnName"];
                // Turns the schema's type name into a .NET type for the column.
                myDataColumns.DataType = System.Type.GetType(schemaTable.Rows[i]["DataType"].ToString());
                // Only string columns get a MaxLength, taken from ColumnSize.
                if (myDataColumns.DataType == System.Type.GetType("System.String"))
                {
                    myDataColumns.MaxLength = (int)schemaTable.Rows[i]["ColumnSize"];
                }
                myDataColumns.ReadOnly = (bool)schemaTable.Rows[i]["IsReadOnly"];
                // Copies the IsUnique flag, so duplicate values in such a column make Rows.Add
                // throw.
                myDataColumns.Unique = (bool)schemaTable.Rows[i]["IsUnique"];

                myDataColumn.SetValue(myDataColumns, i);
            }
            //把Dataeader中的数据插入到集合中
            System.Data.DataTable myDataTable = new System.Data.DataTable();
            myDataTable.Columns.AddRange(myDataColumn);
            // Copies values by position, relying on the column order built above.
            while (reader.Read())
            {
                System.Data.DataRow myDataRow1 = myDataTable.NewRow();
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    myDataRow1[i] = reader[i];
                }
                myDataTable.Rows.Add(myDataRow1);
            }

            return myDataTable;

        }
        #endregion
        #region 逻辑相关的方法

        #region log
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="logg"></param>
        public void log(string logg)
        {
            // Progress messages go to the log4net logger "log" at Error level, so they are written
            // whenever that logger records errors.
            ILog log = LogManager.GetLogger("log");

            // Error is the only level this class uses.
            log.Error(logg);
        }
        #endregion

        #region logerr
        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="err"></param>
        public void logerr(string err)
        {
            // Every error entry starts with the node id so restores of different nodes can be told
            // apart.
            string NDANODEID;

            NDANODEID = this.NodeId;
            // Fixed header, a CR LF and then the message passed in.
            string log2 = "节点" + NDANODEID + "上传历史数据导入新库发生错误" + "\r\n";
            log2 = log2 + "错误消息:" + err;
            ILog log = LogManager.GetLogger("log");

            log.Error(log2);
        }
        #endregion
        #endregion
    }
}
