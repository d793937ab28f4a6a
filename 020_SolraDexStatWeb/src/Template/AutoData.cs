/*
 * Fills a report's stored data for one unit and template. It runs the template's stored procedure
 * to compute ordinary cells, then hands off to ComUtil for formula computation. For some systems
 * it also builds annotation (postil) text listing the records behind each annotated cell. Every
 * generator first calls Init, or sets statData directly, so the shared StatData supplies the unit,
 * template, CID and period that the SQL helpers and both InsertData overloads read. Postil select
 * definitions are cached per instance in postilSqlHt. GenCommonCellData1 and GenCommonCellData2
 * are alternative fills that build cell values from per-cell SQL or from join and condition
 * fragments and write them through InsertData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolraDex.Stat.Data;
using System.Data;
using System.Text.RegularExpressions;
using SolraDex.Stat.Web.Template.Formula;
using SolraDex.Stat.Web.StringExtend;
using SolraDex.Stat.Web.Util;
using SolraDex.Stat.Web.MeldaLin;
using System.Collections;
using log4net;

namespace SolraDex.Stat.Web.Template
{
	/// <summary>
	/// 自动提数类
	/// </summary>	
	public class AutoData
	{
        /// <summary>
        /// When true, GenCommonCellData2 prints the failing template, row, column and trimmed error
        /// message to the console; the error is swallowed either way.
        /// </summary>
        private bool Debug = true;
        /// <summary>
        /// When true, GenCommonCellData2 prints every cell value it writes through DebugData.
        /// </summary>
        private bool DebugAll = true;
        private bool DebugJoinStr = false;
        /// <summary>
        /// Logger used by GenByUidTidNew and GetPostilCellDataNew for phase timings, parameters and
        /// per-cell annotation errors.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(AutoData));

	    public AutoData()
	    {
	        // The annotation select cache starts empty for each instance; GetPostilSelectSql fills
	        // it, so its entries last only as long as this object.
	        postilSqlHt=new Hashtable();
	    }
        private String TrimTableName(String input)
        {
            // Strips every identifier that is followed by a dot, so "A01.Name" becomes "Name" and
            // "dbo.A01.Name" also becomes "Name".
            var regex = new Regex(@"\w+\.");
            return regex.Replace(input, string.Empty);
        }
        
        private IList<Compt> GetCompt(string strCompt)
        {
            // Each non-empty line becomes one Compt built against the current statData, so Init
            // must have run first; the split uses Environment.NewLine, so only that exact line
            // ending separates entries.
            var compts = strCompt.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            IList<Compt> iFormulaList = new List<Compt>();
            for (var i = 0; i < compts.Length; i++)
            {
                var f = new Compt(compts[i],statData);
                iFormulaList.Add(f);
            }
            return iFormulaList;
        }

        /// <summary>
        /// Shared identity and period context (UID, TID, CID, StartTime, EndTime) read by
        /// InsertData, DeleteData, GetAllData and the parameter replacements; it is replaced by
        /// every Init call and by GenSQL5, so it always reflects the latest call.
        /// </summary>
        private StatData statData;
	    /// <summary>
	    /// Keyed by "SystemID-browsetype-flag" with PostilSelectModel values; it is public, so
	    /// callers that share it across instances also share the cache.
	    /// </summary>
	    public Hashtable postilSqlHt;

        private void DebugData(int x, int y, object v)
        {
            // Prints a cell as "row,col:value", for example "3,5:12".
            Console.WriteLine("{0},{1}:{2}", x.ToString(), y.ToString(), v.ToString());
        }

        /// <summary>
        /// 获取模板的区域定义
        /// </summary>
        /// <param name="tID"></param>
        /// <returns></returns>
        private IList<Stat_RptAreaDfn> GetAreaByTid(string tID)
        {
            // Leaves out areas whose RelRid lies in 100..200 inclusive; for example 150 is skipped
            // while 99 and 201 are returned.
            var sql = "select * from Stat_RptAreaDfn where Tid='{0}' AND (RELRID>200 OR RELRID<100)";
            sql = string.Format(sql, EscapeSql(tID));
            var dt = DataSource.ExecuteQuery(sql);
            IList<Stat_RptAreaDfn> areaList = new List<Stat_RptAreaDfn>();
            foreach (DataRow row in dt.Rows)
            {
                var area = new Stat_RptAreaDfn();
                // int.Parse throws on a DBNull or non-numeric value, which aborts building the
                // whole list.
                area.RelRid = int.Parse(row["RelRid"].ToString());
                // The Guid is parsed from the caller's tID, so a tID that is not in GUID form
                // throws here after the query has already run.
                area.Tid = new Guid(tID);
                area.AbsRow = int.Parse(row["AbsRow"].ToString());
                area.AbsCol = int.Parse(row["AbsCol"].ToString());
                area.RowNum = int.Parse(row["RowNum"].ToString());
                area.ColNum = int.Parse(row["ColNum"].ToString());
                areaList.Add(area);
            }
            return areaList;
        }

        /// <summary>
        /// 写入普通单元格数据
        /// </summary>
        private void InsertData(string relRid, string rowID, string colID, string val, int valType)
        {
            // Delete and conditional insert run in one batch. The old cell value is always
            // removed, and a new row is written only when the value is greater than zero, so 0 or
            // a negative value leaves the cell absent. The value goes in unquoted, so it must be
            // numeric SQL text; for example val "12" with valType 0 inserts (uid, tid, relrid,
            // rowid, colid, 12, 0).
            var sql = "\r\ndelete from [Stat_RptData{0}] where uid='{1}' and tid='{2}' and relrid='{3}' and rowid='{4}' and colid='{5}' ;" +
                      "\r\nif {6}>0" +
                      "\r\ninsert into [Stat_RptData{0}] values('{1}','{2}',{3},{4},{5},{6},{7})";
            // The CID text is appended to Stat_RptData to form the per-client table name; Init
            // must have set statData before this runs.
            sql = string.Format(sql, EscapeIdentifier(Convert.ToString(statData.CID)), EscapeSql(Convert.ToString(statData.UID)), EscapeSql(Convert.ToString(statData.TID)), relRid, rowID, colID, val, valType);
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 写入面域数据
        /// </summary>
        private void InsertData(string relRid, string rowID, string comment)
        {
            // Area rows are stored as one comment string per row index; the existing row for the
            // same uid, tid, relrid and rowid is deleted first, so running again replaces it
            // rather than adding a duplicate.
            var sql = "\r\ndelete from [Stat_RptComment{0}] where uid='{1}' and tid='{2}' and relrid='{3}' and rowid='{4}';" +
                      "\r\ninsert into [Stat_RptComment{0}] values('{1}','{2}','{3}','{4}','{5}')";
            // Single quotes are doubled because the comment sits inside a quoted literal; for
            // example "it's" becomes "it''s".
            comment = comment.Replace("'", "''");
            sql = string.Format(sql, EscapeIdentifier(Convert.ToString(statData.CID)), EscapeSql(Convert.ToString(statData.UID)), EscapeSql(Convert.ToString(statData.TID)), relRid, rowID, comment);
            DataSource.ExecuteNonQuery(sql);
        }

        private void DeleteData()
        {
            // Removes every stored cell of the current unit and template from the CID-suffixed
            // data table; it relies on statData having been set by Init.
            var sql = "delete from [Stat_RptData{0}] where Uid='{1}' and Tid='{2}'";
            sql = string.Format(sql, EscapeIdentifier(Convert.ToString(statData.CID)), EscapeSql(Convert.ToString(statData.UID)), EscapeSql(Convert.ToString(statData.TID)));
            DataSource.ExecuteNonQuery(sql);
        }

        private DataTable GetAllData()
        {
            // Reads back all stored cells of the current unit and template; the returned DataTable
            // belongs to the caller.
            var sql = "select * from [Stat_RptData{0}] where Uid='{1}' and Tid='{2}'";
            sql = string.Format(sql, EscapeIdentifier(Convert.ToString(statData.CID)), EscapeSql(Convert.ToString(statData.UID)), EscapeSql(Convert.ToString(statData.TID)));
            return DataSource.ExecuteQuery(sql);
        }

        #region 自动生成
        public string GenByUidTid(string uID, string cID, string tID, string pID, string gID)
        {
            // Returns a status string instead of throwing: "CanNotAutoGen" when generation is
            // disabled, the exception message on failure, or "OK" on success.
            if (!StatWebConstant.Instance.IsCanAutoGen)
                return "CanNotAutoGen";
            try
            {
                // OnlineNumber counts generations in progress; the finally block decrements it on
                // every path after this increment, failures included.
                ++StatWebConstant.Instance.OnlineNumber;

                // The steps run in this order: the stored procedure fills ordinary cells first,
                // ComUtil.Compute runs after it, and annotations come last.
                GenCommonCellData(uID, cID, tID, pID);
                var comutil = new ComUtil();
                comutil.Compute("save", uID, cID, gID, tID);
                
                // The system id comes from the current HTTP session, so this overload needs a
                // request with a session; Convert.ToString turns a missing key into an empty
                // string, which skips annotations.
                var SystemID = Convert.ToString(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);
                if (SystemID == "5010")
                {
                    GetPostilCellData(uID, cID, tID, pID, SystemID);
                }
            }
            catch (Exception err)
            {
                return err.Message;
            }
            finally
            {
                StatWebConstant.Instance.OnlineNumber--;
            }
            return "OK";
        }

        /// <summary>
        /// Here the system and node ids are passed in and each phase is timed in seconds.
        /// Annotations are built only for system "2015", and the data update time is stamped after
        /// all phases. Any exception is logged and its message is returned instead of "OK".
        /// </summary>
        public string GenByUidTidNew(string uID, string cID, string tID, string pID, string gID, string systemId, string nodeId)
        {
            try
            {
                // One timestamp variable is reset before each measured call, so each cost covers
                // only that phase.
                var genCommonStartTime = DateTime.Now;
                GenCommonCellData(uID, cID, tID, pID);
                var genCommonCost = (DateTime.Now - genCommonStartTime).TotalSeconds;

                var comutil = new ComUtil();
                genCommonStartTime = DateTime.Now;
                comutil.ComputeNew("save", uID, cID, gID, tID, systemId, nodeId);
                var genComputeCost = (DateTime.Now - genCommonStartTime).TotalSeconds;

                // Stays 0 when annotations are skipped, so the logged total is then the sum of the
                // other two phases.
                var genPosilCost = 0D;
                //批注处理
                if (systemId == "2015")
                {
                    genCommonStartTime = DateTime.Now;
                    GetPostilCellDataNew(uID, cID, tID, pID, systemId);
                    genPosilCost = (DateTime.Now - genCommonStartTime).TotalSeconds;
                }
                //更新数据数据时间
                var commonDao = new CommonDAO();
                // Runs only when every earlier phase succeeded, because any exception jumps
                // straight to the catch block.
                commonDao.UpdateStat_RptDataUpdateTime(uID, tID);

                // The same timing numbers are logged in two forms; for example costs 1.2, 3.5 and
                // 0 give a total of 4.7.
                log.Info(string.Format("自动生成耗时：{0}，其中普通单元格耗时：{1}，计算耗时：{2}，批注生成耗时：{3}", genCommonCost + genComputeCost + genPosilCost, genCommonCost, genComputeCost, genPosilCost));
                log.Info(string.Format("select {0} totalTimes，{1} genCommonTimes，{2} computeTimes，{3} genPostilTimes", genCommonCost + genComputeCost + genPosilCost, genCommonCost, genComputeCost, genPosilCost));

                log.Info(string.Format("参数：uID:{0}, cID:{1}, tID:{2}, pID:{3}, gID:{4}", uID, cID, tID, pID, gID));
            }
            catch (Exception err)
            {
                log.Error(err);
                return err.Message;
            }
            finally
            {
            }
            return "OK";
        }

	    /// <summary>
	    /// Takes the system and node ids as arguments. Unlike the session-based overload it neither
	    /// checks IsCanAutoGen nor changes OnlineNumber, and annotations still use
	    /// GetPostilCellData for system "5010".
	    /// </summary>
	    public string GenByUidTid(string SystemID, string NodeID, string uID, string cID, string tID, string pID, string gID)
        {
            try
            {
                //计算过程
                GenCommonCellData(uID, cID, tID, pID);
                var comutil = new ComUtil();
                comutil.Compute(SystemID, NodeID, uID, cID, gID, tID, "");

                //批注处理
                if (SystemID == "5010")
                {
                    GetPostilCellData(uID, cID, tID, pID, SystemID);
                }
            }

            catch (Exception err)
            {
                return err.Message;
            }
            return "OK";
        }
        #endregion


		/// <summary>
		/// 
		/// </summary>
		/// <param name="uID"></param>
		/// <param name="cID"></param>
		/// <param name="tID"></param>
		/// <param name="pID"></param>
		private void Init(string uID, string cID, string tID, string pID)
		{
			// Replaces the shared context, so every method that reads statData sees the values
			// from the latest Init.
			statData = new StatData(uID, cID, tID, pID);
		}

        
		/// <summary>
		/// 生成临时的TEMPTABLE
		/// </summary>
		/// <param name="tID"></param>
		public void GenTempTable(string tID)
		{
			var dao = new Stat_RptTemplatesDAO();
			var rpt = dao.GetStat_RptTemplates(tID);

			// A space and {0} are placed before every exact, case-sensitive "From", and the two
			// Format calls turn that into an INTO clause carrying the template id. For example
			// "select a From T" becomes "select a  into [stat_rptTempDataTable<Tid>] From T", so
			// running it creates the table from the view query.
			var sql = rpt.SqlView.Replace("From", " {0} From"); //模板表SQL View性信息
			sql = string.Format(sql, @"into [stat_rptTempDataTable{0}]");
			sql = string.Format(sql, rpt.Tid);
			DataSource.ExecuteNonQuery(sql); //生成临时表
		}

		/// <summary>
		/// Computes ordinary cells by executing the template's stored procedure (SpName) with the
		/// unit's node id, the unit id and the period bounds as quoted strings; nothing is written
		/// by this method itself.
		/// </summary>
		public bool GenCommonCellData(string uID, string cID, string tID, string pID) //生成公式
		{
            Init(uID, cID, tID, pID);

            var templateDao = new Stat_RptTemplatesDAO();
            Stat_RptTemplates template = templateDao.GetStat_RptTemplates(tID);

            // The node id is whatever single row TOP 1 returns for the unit; with no row,
            // ExecuteScalar gives null and Convert.ToString gives an empty string, which is passed
            // to the procedure as ''.
            string sql = "SELECT TOP 1 NodeId FROM Stat_RptUnits_Periods_R WHERE Uid='{0}'";
            sql = string.Format(sql, EscapeSql(uID));
            string nodeId = Convert.ToString(DataSource.ExecuteScalar(sql));
            sql = @"execute [dbo].[{0}] '{1}', '{2}', '{3}', '{4}'";
            // The dates are formatted with DateTime.ToString, so their text follows the current
            // culture of the thread.
            sql = string.Format(sql, template.SpName, nodeId, statData.UID, statData.StartTime.ToString(), statData.EndTime.ToString());
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch (Exception err)
            {
                // The failing SQL text is put before the message, so the caller's returned error
                // shows the exact procedure call.
                throw new Exception(sql + Environment.NewLine + err.Message);
            }
            return true;
        }

        /// <summary>
        /// 生成批注信息
        /// </summary>
        /// <returns></returns>
        public bool GetPostilCellData(string uID, string cID, string tID, string pID, string SystemID) //生成批注
        {
            Init(uID, cID, tID, pID);
            var templateDao = new Stat_RptTemplatesDAO();
            Stat_RptTemplates template = templateDao.GetStat_RptTemplates(tID);
            // CrtDataTyp decides whether the source lookup below matches on the cell's column
            // (value "1") or on its row (any other value).
            var dbType = Convert.ToString(template.CrtDataTyp);
            try
            {
                //填报单位名称
                var strUnitName = DataSource.ExecuteScalar("select name from stat_RptUnits where uid='" + EscapeSql(uID) + "'") + "#";

                // Entries whose row or column is 0 are excluded, so only real cell coordinates are
                // processed.
                var strsql = "select distinct relrid,rowid,colid,title from stat_rptcellpostil where tid='{0}' and rowid<>0 and colid<>0";
                strsql = string.Format(strsql, EscapeSql(tID));

                var tempDataTable = DataSource.ExecuteQuery(strsql);
                if (tempDataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in tempDataTable.Rows)
                    {
                        var relRid = row["relRid"] + string.Empty;
                        var rowID = row["rowid"] + string.Empty;
                        var colID = row["colid"] + string.Empty;
                        var strTitle = row["title"] + string.Empty;

                        // An empty title falls back to the default header, whose "§"-separated
                        // fields start with the unit, like the content lines built below.
                        if (strTitle == "")
                        {
                            //批注表头
                            strTitle = "填报单位§姓名§性别§民族§出生年月§政治面貌§学历§学位§单位及职务§备注";
                        }

                        //取该批注是从哪个库进行查询的：1经常库，2贫困人口库，3计生
                        var strsql2 = @"select top 1 isnull(sqltyp,'') from stat_rptrcdfn where tid='{0}' and relrid='{1}' and sqltyp<>4 and sqltyp<>100 ";
                        if (dbType == "1")
                        {
                            strsql2 = strsql2 + " and colid='{2}' order by rowid,colid ";
                            strsql2 = string.Format(strsql2, EscapeSql(tID), relRid, colID);
                        }
                        else
                        {
                            strsql2 = strsql2 + " and rowid='{2}' order by rowid,colid ";
                            strsql2 = string.Format(strsql2, EscapeSql(tID), relRid, rowID);
                        }
                        // Adding string.Empty turns a null scalar into ""; empty, "1" or any
                        // unknown type falls through to the A01/A00 branch.
                        var vSqlTyp = DataSource.ExecuteScalar(strsql2) + string.Empty;
                        if (vSqlTyp == "")
                        {
                            vSqlTyp = "1";
                        }
                        var strPreTableName = "";
                        var strPreTableID = "";
                        var strTempTableSuffix = "";
                        // Type 2 maps to B01 keyed by B00, type 3 to D01 keyed by D00, and
                        // anything else to A01 keyed by A00; the suffix letter selects the
                        // Stat_RptReSqlSelect row.
                        if (vSqlTyp == "2")
                        {
                            //贫困人口库
                            strPreTableName = "B01";
                            strPreTableID = "B00";
                            strTempTableSuffix = "B";
                        }
                        else if (vSqlTyp == "3")
                        {
                            //计生库
                            strPreTableName = "D01";
                            strPreTableID = "D00";
                            strTempTableSuffix = "D";
                        }
                        else
                        {
                            //自然人库
                            strPreTableName = "A01";
                            strPreTableID = "A00";
                            strTempTableSuffix = "A";
                        }
                        // GenSQL5 rebuilds statData for the same ids, replacing the context that
                        // Init set above.
                        var sql = GenSQL5(uID, cID, tID, pID, relRid, rowID, colID);
                        if (sql == "") //批注可为空
                        {
                            // When the cell has no SQL5, this placeholder statement still creates
                            // [#Stat_TemplateTable], so the IN subquery below has a table to read.
                            sql = @"select '00000000-0000-0000-0000-000000000000' as ID into [#Stat_TemplateTable]";
                        }
                        strsql2 = "select top 1 selectstr,jointbl from Stat_RptReSqlSelect where systemid='{0}' and browsetype='{1}'";
                        strsql2 = string.Format(strsql2, EscapeSql(SystemID), strTempTableSuffix);
                        var templateDataTable = DataSource.ExecuteQuery(strsql2);
                        var selectStr = "";
                        var jointbl = "";
                        var strSql5 = ""; //存储的执行语句
                        // If no select is configured for this system and source letter, the cell
                        // is skipped and its existing annotation stays as it was.
                        if (templateDataTable.Rows.Count > 0)
                        {
                            // TOP 1 returns at most one row, so the loop just copies that row's
                            // select and join text.
                            foreach (DataRow row2 in templateDataTable.Rows)
                            {
                                selectStr = row2["selectstr"].ToString();
                                jointbl = row2["jointbl"].ToString();
                            }
                            var strSqlS = "select * from [#Stat_TemplateTable]";
                            var strCreateTable = @" if object_id('tempdb..[#Stat_TemplateTempTable{0} {1}]') is not null begin drop table [#Stat_TemplateTempTable{0} {1}] end ";
                            strCreateTable = string.Format(strCreateTable, EscapeSql(tID), strPreTableName);
                            var strCreateTable2 = @" if object_id('tempdb..#Stat_TemplateTable') is not null begin drop table [#Stat_TemplateTable] end ";
                            // One batch is sent: drop leftover temp tables, run the cell SQL or
                            // placeholder, then the configured select and join filtered by the
                            // source key, for example "... where A01.A00 in (select * from
                            // [#Stat_TemplateTable])".
                            strSql5 = strCreateTable + " " + strCreateTable2 + " " + sql + " " + selectStr + " " + jointbl + " where " + strPreTableName + "." + strPreTableID + " in (" + strSqlS + ")";
                            var dt2 = DataSource.ExecuteQuery(strSql5);
                            if (dt2.Rows.Count > 0)
                            {
                                var strContent = "";
                                for (var i = 0; i < dt2.Rows.Count; i++)
                                {
                                    var strtmp = "";
                                    // Column 0 is skipped and every other value is followed by
                                    // "§"; for example columns (key, x, y) give "x§y§".
                                    for (var j = 1; j < dt2.Columns.Count; j++)
                                    {
                                        strtmp = strtmp + dt2.Rows[i][j] + "§";
                                    }
                                    // Each line becomes the unit name, "#", "§" and then the
                                    // values, for example "Unit#§x§y§"; lines are joined with
                                    // CRLF.
                                    strtmp = strUnitName + "§" + strtmp;
                                    if (strContent == "")
                                    {
                                        strContent = strtmp;
                                    }
                                    else
                                    {
                                        strContent = strContent + "\r\n" + strtmp;
                                    }
                                }
                                // Delete and insert run in one batch, so each cell keeps exactly
                                // one annotation row; the content and title are escaped because
                                // they sit inside quoted literals.
                                var strSql3 = @"delete from [dbo].[stat_rptpostil{0}] where uid='{1}' and tid='{2}' and relrid='{3}' and rowid='{4}' and colid='{5}' insert into [dbo].[stat_rptpostil{0}] select '{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                                strSql3 = string.Format(strSql3, EscapeIdentifier(cID), EscapeSql(uID), EscapeSql(tID), relRid, rowID, colID, EscapeSql(strContent), EscapeSql(strTitle));
                                DataSource.ExecuteNonQuery(strSql3);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Rewraps the error with only its message, which GenByUidTid then returns as its
                // status text.
                throw new Exception(err.Message);
            }
            return true;
        }

        /// <summary>
        /// 生成批注信息
        /// </summary>
        /// <returns></returns>
        public bool GetPostilCellDataNew(string uID, string cID, string tID, string pID, string SystemID) //生成批注
        {
            Init(uID, cID, tID, pID);
            var templateDao = new Stat_RptTemplatesDAO();
            Stat_RptTemplates template = templateDao.GetStat_RptTemplates(tID);
            var dbType = Convert.ToString(template.CrtDataTyp);
            try
            {
                //填报单位名称
                var strUnitName = DataSource.ExecuteScalar("select name from stat_RptUnits where uid='" + EscapeSql(uID) + "'") + "#";

                // Deleting everything up front is what allows the per-cell statement below to be a
                // plain insert; a cell that now yields no rows ends up with no annotation.
                var deleteSql = string.Format(@"delete from [dbo].[stat_rptpostil{0}] where uid='{1}' and tid='{2}'", EscapeIdentifier(cID), EscapeSql(uID), EscapeSql(tID));
                DataSource.ExecuteNonQuery(deleteSql);

                // Built once per call and then filtered in memory for each annotated cell.
                var cellDefTable = GetCellDefTable(tID);

                var strsql = string.Format("select distinct relrid,rowid,colid,title,flag from stat_rptcellpostil where tid='{0}' and rowid<>0 and colid<>0 ", EscapeSql(tID));
                var tempDataTable = DataSource.ExecuteQuery(strsql);
                if (tempDataTable.Rows.Count > 0)
                {
                    // The node id and the unit's stored data are read once before the loop instead
                    // of once per cell.
                    var dbNodeId = Convert.ToString(DataSource.ExecuteScalar(string.Format("SELECT TOP 1 NodeId FROM Stat_RptUnits_Periods_R WHERE Uid='{0}'", EscapeSql(uID))));
                    var synchronizeProc = new GetSQL5BySynProc();
                    var statRptDataTable = DataSource.ExecuteQuery(string.Format("SELECT * FROM [Stat_RptData{0}] where uid = '{1}' and tid = '{2}'", EscapeIdentifier(cID), EscapeSql(uID), EscapeSql(tID)));
                    //可能需要加入item的处理，目前系统中item = 0
                    foreach (DataRow row in tempDataTable.Rows)
                    {
                        var relRid = row["relRid"] + string.Empty;
                        var rowID = row["rowid"] + string.Empty;
                        var colID = row["colid"] + string.Empty;
                        var strTitle = row["title"] + string.Empty;
                        var strFlg = row["flag"] + string.Empty;
                        //可以不处理
                        if (strFlg == "11" || strFlg == "2" || strFlg == "5")
                        {
                            continue;
                        }
                        //如果主表中值为0，可以不处理
                        var dataRow = statRptDataTable.Select(" relrid='" + relRid + "' and rowid='" + rowID + "' and colid='" + colID + "'");
                        if (dataRow.Length == 0 || Convert.ToString(dataRow[0]["Val"]) == "0")
                        {
                            continue;
                        }
                        //获取批注定义
                        DataRow[] defRows = null;
                        // Only cells that GetCellDefTable listed for RelRid 1 pass this filter, so
                        // annotated cells of other areas are skipped.
                        defRows = cellDefTable.Select("Tid='" + tID + "' and relrid='" + relRid + "' and rowid='" + rowID + "' and colid='" + colID + "'");
                        if (defRows.Length == 0)
                        {
                            continue;
                        }
                        if (strTitle == "")
                        {
                            //批注表头
                            switch (strFlg)
                            {
                                case "3": //死亡人口
                                    strTitle = "填报单位§姓名§性别§出生年月§死亡前单位及职务§去世原因§备注";
                                    break;
                                case "4": //纳入保障
                                    strTitle = "填报单位§姓名§性别§民族§出生年月§政治面貌§学历§学位§省市县乡村§备注";
                                    break;
                                default:
                                    strTitle = "填报单位§姓名§性别§民族§出生年月§政治面貌§学历§学位§单位及职务§备注";
                                    break;
                            }
                        }

                        //取该批注是从哪个库进行查询的：1经常库，2贫困人口库，3计生
                        var strsql2 = @"select top 1 isnull(sqltyp,'') from stat_rptrcdfn where tid='{0}' and relrid='{1}' and sqltyp<>4 and sqltyp<>100 ";
                        if (dbType == "1")
                        {
                            strsql2 = strsql2 + " and colid='{2}' order by rowid,colid ";
                            strsql2 = string.Format(strsql2, EscapeSql(tID), relRid, colID);
                        }
                        else
                        {
                            strsql2 = strsql2 + " and rowid='{2}' order by rowid,colid ";
                            strsql2 = string.Format(strsql2, EscapeSql(tID), relRid, rowID);
                        }
                        var vSqlTyp = DataSource.ExecuteScalar(strsql2) + string.Empty;
                        if (vSqlTyp == "")
                        {
                            vSqlTyp = "1";
                        }
                        var strPreTableName = "";
                        var strPreTableID = "";
                        var strTempTableSuffix = "";
                        if (vSqlTyp == "2")
                        {
                            //贫困人口库
                            strPreTableName = "B01";
                            strPreTableID = "B00";
                            strTempTableSuffix = "B";
                        }
                        else if (vSqlTyp == "3")
                        {
                            //计生库
                            strPreTableName = "D01";
                            strPreTableID = "D00";
                            strTempTableSuffix = "D";
                        }
                        else
                        {
                            //自然人库
                            strPreTableName = "A01";
                            strPreTableID = "A00";
                            strTempTableSuffix = "A";
                        }

                        // Looks up the select by system, source letter and flag, falling back to
                        // the letter alone; a model whose selectstr is empty means nothing is
                        // configured, and the cell is skipped.
                        var postilSqlData = GetPostilSelectSql(SystemID, postilSqlHt, strFlg, strTempTableSuffix);
                        if (postilSqlData != null && !string.IsNullOrEmpty(postilSqlData.selectstr))
                        {
                            try
                            {
                                // SQL2 becomes the IN subquery below; a missing row gives an empty
                                // string, and the cell is then skipped.
                                strsql2 = string.Format("select SQL2 from Stat_RptCellSQL where Tid = '{0}' and RelRid = {1} and RowId={2} and ColId={3}", EscapeSql(tID), relRid, rowID, colID);
                                var sql2 = Convert.ToString(DataSource.ExecuteScalar(strsql2));
                                // Replaces @UID, @NODEID, @StartDate and @EndDate with quoted
                                // values before the query is built.
                                sql2 = ReplaceCellSqlPara(sql2, uID, dbNodeId, statData.StartTime, statData.EndTime);
                                if (!string.IsNullOrEmpty(sql2))
                                {
                                    log.Info("批注查询SQL：" + postilSqlData.selectstr + " " + postilSqlData.jointbl + " where " + strPreTableName + "." + strPreTableID + " in (" + sql2 + ") order by " + postilSqlData.OrderFld);
                                    // The final statement is the configured select and join,
                                    // filtered by the source key being in SQL2 and ordered by
                                    // OrderFld, for example "... where B01.B00 in (<SQL2>) order
                                    // by <OrderFld>".
                                    var dt2 = DataSource.ExecuteQuery(postilSqlData.selectstr + " " + postilSqlData.jointbl + " where " + strPreTableName + "." + strPreTableID + " in (" + sql2 + ") order by " + postilSqlData.OrderFld);
                                    if (dt2.Rows.Count > 0)
                                    {
                                        var strContent = "";
                                        for (var i = 0; i < dt2.Rows.Count; i++)
                                        {
                                            var strtmp = "";
                                            // Both the first and the last column are left out;
                                            // with four columns only indexes 1 and 2 are joined,
                                            // giving for example "x§y§".
                                            for (var j = 1; j < dt2.Columns.Count-1; j++)
                                            {
                                                strtmp = strtmp + dt2.Rows[i][j] + "§";
                                            }
                                            strtmp = strUnitName + "§" + strtmp;
                                            if (string.IsNullOrEmpty(strContent))
                                            {
                                                strContent = strtmp;
                                            }
                                            else
                                            {
                                                strContent = strContent + "\r\n" + strtmp;
                                            }
                                        }
                                        // A plain insert, which relies on the delete at the start
                                        // of the method to avoid duplicates.
                                        var strSql3 =
                                            @"insert into [dbo].[stat_rptpostil{0}] select '{1}','{2}','{3}','{4}','{5}','{6}','{7}' ";
                                        strSql3 = string.Format(strSql3, EscapeIdentifier(cID), EscapeSql(uID), EscapeSql(tID), relRid, rowID, colID, EscapeSql(strContent), EscapeSql(strTitle));
                                        DataSource.ExecuteNonQuery(strSql3);
                                    }
                                }
                            }
                            catch (Exception err)
                            {
                                // A failing cell is logged with its coordinates, and the loop
                                // continues with the next cell.
                                log.Error(string.Format("生成批注时报错，tid:{0},relrid:{1},rowid:{2},colid:{3}", tID, relRid, rowID, colID));
                                log.Error(err.Message);
                                log.Error(err);
                            }
                        }
                    }
                    tempDataTable.Dispose();
                }
            }
            catch (Exception err)
            {
                // Failures outside the per-cell block, such as the delete or the definition
                // queries, are only logged, and the caller still receives true.
                log.Error("批注生成时出现异常：");
                log.Error(err);
            }
            return true;
        }
        /// <summary>
        /// Builds an in-memory list of the RelRid 1 cells defined with sqltyp 0 or 1, held in
        /// string columns Tid, RelRid, RowId and ColId. Explicit cells come from rows with both ids
        /// non-zero. In addition, every row-only definition (ColId 0) is paired with every
        /// column-only definition (RowId 0), so rows {2,3} and columns {4,5} add (2,4), (2,5),
        /// (3,4) and (3,5). A pair that is also explicit appears twice, which does not affect
        /// Select lookups.
        /// </summary>
        private static DataTable GetCellDefTable(string tID)
        {
            var cellTable = new DataTable();
            var tidColumn = new DataColumn("Tid");
            cellTable.Columns.Add(tidColumn);
            tidColumn = new DataColumn("RelRid");
            cellTable.Columns.Add(tidColumn);
            tidColumn = new DataColumn("RowId");
            cellTable.Columns.Add(tidColumn);
            tidColumn = new DataColumn("ColId");
            cellTable.Columns.Add(tidColumn);


            var strsql = @"select distinct RowId,ColId from Stat_RptRCDfn 
                                    where Tid='{0}' and RelRid='1' and ColId<>0 and RowId<>0 and (sqltyp=1 or sqltyp=0)";
            strsql = string.Format(strsql, EscapeSql(tID));
            var cell = DataSource.ExecuteQuery(strsql);
            var strsql2 = @"select distinct RowId from Stat_RptRCDfn 
                                    where Tid='{0}' and RelRid='1' and ColId=0 and (sqltyp=1 or sqltyp=0)";
            strsql2 = string.Format(strsql2, EscapeSql(tID));
            var rowCell = DataSource.ExecuteQuery(strsql2);
            var strsql3 = @"select distinct ColId from Stat_RptRCDfn 
                                    where Tid='{0}' and RelRid='1' and RowId=0 and (sqltyp=1 or sqltyp=0)";
            strsql3 = string.Format(strsql3, EscapeSql(tID));
            var colCell = DataSource.ExecuteQuery(strsql3);
            //可能需要加入item的处理，目前系统中item = 0
            if (cell.Rows.Count > 0)
            {
                for (var i = 0; i < cell.Rows.Count; i++)
                {
                    var rowId = cell.Rows[i][0] + string.Empty;
                    var colId = cell.Rows[i][1] + string.Empty;
                    var row = cellTable.NewRow();
                    // RelRid is always "1" because all three queries filter on it.
                    row.ItemArray = new object[] { tID, "1", rowId, colId };
                    cellTable.Rows.Add(row);
                }
            }
            if (rowCell.Rows.Count > 0)
            {
                // The cross product is added only when both row-only and column-only definitions
                // exist.
                if (colCell.Rows.Count > 0)
                {
                    for (var j = 0; j < rowCell.Rows.Count; j++)
                    {
                        for (var k = 0; k < colCell.Rows.Count; k++)
                        {
                            var rowId = rowCell.Rows[j][0] + string.Empty;
                            var colId = colCell.Rows[k][0] + string.Empty;
                            var row = cellTable.NewRow();
                            row.ItemArray = new object[] { tID, "1", rowId, colId };
                            cellTable.Rows.Add(row);
                        }
                    }
                }
            }
            // The source tables are disposed; only the built table is returned, and it belongs to
            // the caller.
            cell.Dispose();
            rowCell.Dispose();
            colCell.Dispose();
            return cellTable;
        }

        /// <summary>
        /// Returns the select, join and order text for a system, source letter and flag. The cache
        /// key joins them with dashes, so SystemID 2015, letter "A" and flag "3" give "2015-A-3".
        /// On a miss it first queries browsetype "A3" and then falls back to plain "A". Only a
        /// found row is cached, so a missing configuration returns an empty model and is queried
        /// again next time.
        /// </summary>
        private static PostilSelectModel GetPostilSelectSql(string SystemID, Hashtable postilSqlHt, string flag,
            string browsetype)
        {
            var postilModel = new PostilSelectModel();
            var systemTypeFlag = string.Format("{0}-{1}", SystemID, browsetype);
            var systemTypeFlagModel = string.Format("{0}-{1}", systemTypeFlag, flag);
            if (!postilSqlHt.ContainsKey(systemTypeFlagModel))
            {
                var strsql2 = "select top 1 selectstr,jointbl,OrderFld from Stat_RptReSqlSelect where systemid='{0}' and browsetype='{1}'";
                strsql2 = string.Format(strsql2, EscapeSql(SystemID), browsetype +flag );
                var templateDataTable = DataSource.ExecuteQuery(strsql2);
                if (templateDataTable.Rows.Count == 0)
                {
                    strsql2 =
                        "select top 1 selectstr,jointbl,OrderFld from Stat_RptReSqlSelect where systemid='{0}' and browsetype='{1}'";
                    strsql2 = string.Format(strsql2, EscapeSql(SystemID), browsetype);
                    templateDataTable = DataSource.ExecuteQuery(strsql2);
                }
                if (templateDataTable.Rows.Count > 0)
                {
                    foreach (DataRow row2 in templateDataTable.Rows)
                    {
                        postilModel.selectstr = row2["selectstr"].ToString();
                        postilModel.jointbl = row2["jointbl"].ToString();
                        postilModel.OrderFld = row2["OrderFld"].ToString();
                    }
                    // Checked again before Add because Hashtable.Add throws on a duplicate key.
                    if (!postilSqlHt.ContainsKey(systemTypeFlagModel))
                    {
                        postilSqlHt.Add(systemTypeFlagModel, postilModel);
                    }
                }
            }
            else
            {
                // A cache hit returns the stored instance itself, so changing it would change
                // every later lookup.
                postilModel = postilSqlHt[systemTypeFlagModel] as PostilSelectModel;
            }
            return postilModel;
        }
        /// <summary>
        /// 重写主表的SQL代码
        /// </summary>
        /// <param name="uID"></param>
        /// <param name="cID"></param>
        /// <param name="tID"></param>
        /// <param name="pID"></param>
        /// <param name="relRid"></param>
        /// <param name="rowID"></param>
        /// <param name="colID"></param>
        /// <returns></returns>
        public string GenSQL5(string uID, string cID, string tID, string pID, string relRid, string rowID,
            string colID)
        {
            // Sets the shared statData directly instead of through Init, with the same effect.
            statData = new StatData(uID, cID, tID, pID);
            var sql =
                "select * from stat_rptcellsql where tid='{0}' and relRid='{1}' and rowid='{2}' and colid='{3}'";
            sql = string.Format(sql, EscapeSql(tID), EscapeSql(relRid), EscapeSql(rowID), EscapeSql(colID));
            var dt = DataSource.ExecuteQuery(sql);
            // With no SQL row for the cell, an empty string is returned, which GetPostilCellData
            // replaces with its placeholder.
            if (dt.Rows.Count == 0)
            {
                return string.Empty;
            }

            //预览的时候，值替换不合理，改成从数据库中获取初值
            var strsql2 = "SELECT TOP 1 NodeId FROM Stat_RptUnits_Periods_R WHERE Uid='{0}'";
            strsql2 = string.Format(strsql2, EscapeSql(uID));
            // Empty when the unit has no node mapping, which puts '' into the SQL.
            var nodeId = Convert.ToString(DataSource.ExecuteScalar(strsql2));

            sql = dt.Rows[0]["SQL5"].ToString();
            //替换参数
            sql = sql.ReplaceCaseInsensitive("@UID", "'" + EscapeSql(uID) + "'");
            sql = sql.ReplaceCaseInsensitive("@NODEID", "'" + nodeId + "'");
            sql = sql.ReplaceCaseInsensitive("@StartDate", "'" + statData.StartTime.ToString() + "'");
            sql = sql.ReplaceCaseInsensitive("@EndDate", "'" + statData.EndTime.ToString() + "'");
            return sql;
        }
        /// <summary>
        /// Shorter overload that takes the uid first and uses the current statData period, so Init
        /// must have run.
        /// </summary>
        private string ReplaceCellSqlPara(string uid, string sql,string nodeId)
        {
            return ReplaceCellSqlPara(sql, uid, nodeId, statData.StartTime, statData.EndTime);
        }

        /// <summary>
        /// Makes the same replacements as GenSQL5 but with explicit period bounds; concatenation
        /// formats each DateTime the same way ToString() does.
        /// </summary>
        private string ReplaceCellSqlPara(string sql,string uid,string nodeId, DateTime startTime, DateTime endTime) {
            sql = sql.ReplaceCaseInsensitive("@UID", "'" + EscapeSql(uid) + "'");
            sql = sql.ReplaceCaseInsensitive("@NODEID", "'" + nodeId + "'");
            
            sql = sql.ReplaceCaseInsensitive("@StartDate", "'" + startTime + "'");
            sql = sql.ReplaceCaseInsensitive("@EndDate", "'" + endTime + "'");
            return sql;
        }

        /// <summary>
        /// 将值中的单引号转义后再写入SQL语句
        /// </summary>
        private static string EscapeSql(string value)
        {
            // A null stays null, which string.Format then writes as nothing; for example "it's"
            // becomes "it''s".
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将方括号标识符中的右方括号转义后再写入SQL语句
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            // Doubling "]" keeps the value inside a bracketed name; for example "a]b" becomes
            // "a]]b" inside [Stat_RptData...].
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Runs each cell's SQL4 directly. Area rows (RelRid above 200) are stored as ";"-joined
        /// row text through the comment InsertData, and other cells as a scalar through the cell
        /// InsertData. An empty scalar skips the cell, and a failing query throws with the cell
        /// coordinates and the SQL.
        /// </summary>
        public bool GenCommonCellData1(string uID, string cID, string tID, string pID) //生成公式
        {
            Init(uID, cID, tID, pID);
            
			var sql = string.Format("select * from stat_rptcellsql where tid='{0}'", EscapeSql(tID));
			var dt = DataSource.ExecuteQuery(sql);
		    foreach (DataRow row in dt.Rows)
			{
				sql = row["SQL4"] + string.Empty;
                // Cells without SQL4 are skipped, so their stored values stay untouched.
                if (string.IsNullOrEmpty(sql))
                {
                    continue;
                }
				// This path replaces only @UID and the two dates; @NODEID is left as it is.
				sql = sql.ReplaceCaseInsensitive("@UID", "'" + EscapeSql(uID) + "'");
				sql = sql.ReplaceCaseInsensitive("@StartDate", "'" + statData.StartTime.ToString() + "'");
				sql = sql.ReplaceCaseInsensitive("@EndDate", "'" + statData.EndTime.ToString() + "'");
                if (Convert.ToInt32(row["RelRid"]) > 200) //面域
                {
                    var dtd = DataSource.ExecuteQuery(sql);
                    // The row index j starts at 0 and becomes the stored rowid; each value is
                    // followed by ";", so (x, 3) gives "x;3;".
                    for (var j = 0; j < dtd.Rows.Count; j++)
                    {
                        var rowd = dtd.Rows[j];
                        var sbd = new StringBuilder();
                        foreach (DataColumn col in dtd.Columns)
                        {
                            sbd.Append(rowd[col]);
                            sbd.Append(";");
                        }
                        InsertData(row["RelRid"].ToString(), j.ToString(), sbd.ToString());
                    }
                }
                else //处理普通单元格内容
                {
                    var relRId = row["RelRid"] + string.Empty;
                    var rId = row["Rowid"] + string.Empty;
                    var cId = row["Colid"] + string.Empty;
                    var val = string.Empty;
                    try
                    {
                        val = DataSource.ExecuteScalar(sql) + string.Empty;
                        // A null or empty scalar leaves the old stored value untouched, because
                        // InsertData is never called to delete it.
                        if (string.IsNullOrEmpty(val))
                            continue;
                    }
                    catch (Exception err)
                    {
                        throw new Exception(relRId + "," + rId + "," + cId + Environment.NewLine + sql +
                                            Environment.NewLine + err.Message);
                    }
                    // valType is always 0 here, and InsertData stores nothing for values of 0 or
                    // below.
                    InsertData(relRId, rId, cId, val, 0);
                }                
			}
            return true;
        }

        /// <summary>
        /// 整合了A01B01D01很多表，首先要关联关系rela，然后是条件公式表，最后在统计表中利用这些关系和条件公式来统计
        /// 1、 根据填空id，唯一确定一条Stat_RptUnitRelDAO，进而得到B00；
        /// 2、获取更细部分的Stat_RptAreaDfn，如果relrid>200，则就按公式进行拼装；
        ///   否则，就是普通的表体部分，其实可以和公式放在一起处理
        /// 3、单元格公式的选择语句，join 语句和条件表达式都要组装，就会形成初步的可执行语句；
        /// </summary>
        /// <param name="uID"></param>
        /// <param name="cID"></param>
        /// <param name="tID"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public bool GenCommonCellData2(string uID, string cID, string tID, string pID)
        {
            // Returns false without touching data when the unit, client or template id is missing,
            // or further below when the template is not found; pID may be empty.
            if (string.IsNullOrEmpty(uID) || string.IsNullOrEmpty(cID) || string.IsNullOrEmpty(tID)) return false;

            var templateDao = new Stat_RptTemplatesDAO();

            Init(uID, cID, tID, pID);

            //第1步：获取主表信息
            var rpt = templateDao.GetStat_RptTemplates(tID);
            if (rpt == null) return false;

            var sql = string.Empty;
            // tableNames and conditions hold the template-wide FROM tables and WHERE terms; each
            // cell later works on copies of them.
            var tableNames = new List<string>();
            tableNames.Add(rpt.MainTable);

            var conditions = new List<string>(); //存放join条件
            // Subquery text that replaces the "( ? ))" placeholder in area SQL.
            var relB00Sql = string.Format("SELECT RelB00 FROM STAT_RPTUNITREL WHERE UID='{0}'", EscapeSql(uID));

            // JoinId + string.Empty treats a null id as absent.
            if (!string.IsNullOrEmpty(rpt.JoinId + string.Empty))
            {
                sql = string.Format("SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID='{0}'", rpt.JoinId);
                var s = DataSource.ExecuteScalar(sql) + string.Empty;
                SplitJoinstrIntoTablenameListAndConditionList(s, tableNames, conditions);
            }


            //第2步，提取单元格及其条件信息
            sql = string.Format("SELECT * FROM STAT_RPTRCDFN WHERE TID='{0}'", EscapeSql(tID));
            var dtrc = DataSource.ExecuteQuery(sql);
            //获取rowid=0 and colid=0的条件信息
            var drrc = dtrc.Select("RowId=0 and ColId=0");
            for (var i = 0; i < drrc.Length; i++)
            {
                var row = drrc[i];
                var s = row["CdtStr"] + string.Empty;
                if (string.IsNullOrEmpty(s.Trim())) continue;
                s = s.Replace("`StartDate()`", "'" + statData.StartTime.ToString() + "'");
                s = s.Replace("`EndDate()`", "'" + statData.EndTime.ToString() + "'");
                conditions.Add(s);
                var joinstr = row["JoinStr"] + string.Empty;
                SplitJoinstrIntoTablenameListAndConditionList(joinstr, tableNames, conditions);
            }


            //第3步，提取普通单元格cell信息unit为公式操作，refer为自动取数
            var dtra = new Stat_RptAreaDfnDAO();
            var listra = GetAreaByTid(tID);
            foreach (var ra in listra)
            {
                // For areas above 200, the first matching definition's CdtStr is run as a complete
                // query, and each result row is stored as ";"-joined text.
                if (ra.RelRid > 200)
                {
                    //如果是面域
                    var s = "RelRid='{0}'";
                    s = string.Format(s, ra.RelRid);
                    var drrc2 = dtrc.Select(s);
                    if (drrc2.Length == 0) continue;
                    var row = drrc2[0];
                    sql = row["CdtStr"] + string.Empty;
                    // Only the exact text "( ? ))" is replaced; for example "... in ( ? ))"
                    // becomes "... in ( SELECT RelB00 ... ))".
                    if (sql.Contains("( ? ))"))
                        sql = sql.Replace("( ? ))", string.Format("( {0} ))", relB00Sql));
                    var dtsql = DataSource.ExecuteQuery(sql);
                    for (var j = 0; j < dtsql.Rows.Count; j++)
                    {
                        var rowsql = dtsql.Rows[j];
                        var sb = new StringBuilder();
                        foreach (DataColumn col in dtsql.Columns)
                        {
                            sb.Append(rowsql[col]);
                            sb.Append(";");
                        }
                        InsertData(ra.RelRid.ToString(), j.ToString(), sb.ToString());
                    }
                }
                else
                {
                    // Within an area, cells are numbered from 1 up to RowNum and ColNum.
                    for (var rowid = 1; rowid <= ra.RowNum;rowid++)
                    for (var colid = 1; colid <= ra.ColNum;colid++)
                        {
                            //获取单元格条件信息
                            var s = "(RowId='{0}' AND ColId='{1}') OR (RowId='{0}' AND ColId='0') OR (RowId='0' AND ColId='{1}')";
                            s = string.Format(s, rowid, colid);
                            var drrc2 = dtrc.Select(s);
                            if (drrc2.Length == 0) continue;
                            //获取最终的join信息   字段，函数内需要重新拷贝而不是引用，因为进行了操作。
                            var cellTableNames = new List<string>();
                            Concat(cellTableNames, tableNames);
                            //获取最终的条件信息
                            var cellConditions = new List<string>();
                            Concat(cellConditions, conditions);
                            // The default value counts distinct main-table keys cast to
                            // varchar(36).
                            var strSelectFld =
                                string.Format("SELECT COUNT(distinct cast({0}.{1} as varchar(36))) FROM ",
                                    rpt.MainTable, rpt.MainColumn);
                            foreach (var row in drrc2)
                            {
                                var s2 = row["CdtStr"] + string.Empty;
                                // A definition with an empty CdtStr is skipped entirely, so its
                                // JoinStr, JoinID and FldTjFnt are not used.
                                if (string.IsNullOrEmpty(s2.Trim())) continue;
                                s2 = s2.Replace("`StartDate()`", "'" + statData.StartTime.ToString() + "'");
                                s2 = s2.Replace("`EndDate()`", "'" + statData.EndTime.ToString() + "'");
                                cellConditions.Add(s2);
                                var joinstr = row["JoinStr"] + string.Empty;
                                SplitJoinstrIntoTablenameListAndConditionList(joinstr, cellTableNames, cellConditions);

                                var joinid = row["JoinID"] + string.Empty;
                                if (!string.IsNullOrEmpty(joinid))
                                {
                                    sql = string.Format("SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID='{0}'", joinid);
                                    joinstr = DataSource.ExecuteScalar(sql) + string.Empty;
                                    SplitJoinstrIntoTablenameListAndConditionList(joinstr, cellTableNames, cellConditions);
                                }

                                // A non-empty FldTjFnt replaces the select with its text before
                                // the first "Ж"; when several definitions have one, the last one
                                // wins.
                                var sqlTj = row["FldTjFnt"] + string.Empty;
                                if (!string.IsNullOrEmpty(sqlTj))
                                {
                                    strSelectFld = sqlTj.Split(new[] {'Ж'})[0];
                                }
                            }
                            //第四步：单元格取数的真正数据操作
                            var sb = new StringBuilder();
                            sb.Append(strSelectFld);
                            sb.Append(Join(cellTableNames, ","));
                            sb.Append(" WHERE ");
                            sb.Append(JoinWithAnd(cellConditions));
                            sql = sb.ToString();
                            try
                            {
                                Console.WriteLine(sql);
                                // The scalar text is written with valType 0, so a count of 0
                                // leaves the cell absent.
                                var val = DataSource.ExecuteScalar(sql).ToString();
                                InsertData(ra.RelRid.ToString(), rowid.ToString(), colid.ToString(), val.ToString(), 0);
                                if (DebugAll) DebugData(rowid, colid, val);
                            }
                            catch (Exception err)
                            {
                                if (Debug)
                                {
                                    Console.WriteLine("error begin");
                                    Console.WriteLine(tID + ":" + rowid + "," + colid);
                                    // Cuts the message from the first "在 " to its end before
                                    // printing it.
                                    var s3 = Regex.Replace(err.Message, "在 .+$", string.Empty, RegexOptions.Singleline);
                                    Console.WriteLine(s3);
                                    Console.WriteLine("error end");
                                }
                            }
                        }
                }
            }
            return true;
        }


        /// <summary>
        /// Copies the elements, so per-cell additions do not change the template-wide lists.
        /// </summary>
        private void Concat(List<string> listStringTarget, List<string> listStringSource)
        {
            listStringTarget.AddRange(listStringSource.ToArray());
        }

        /// <summary>
        /// 用spliter连接list中所有的string
        /// </summary>
        /// <param name="listString"></param>
        /// <param name="spliter"></param>
        /// <returns></returns>
        private string Join(List<string> listString, string spliter)
        {
            var sb = new StringBuilder();
            int c = listString.Count, l = c - 1;
            for (var i = 0; i < c; i++)
            {
                sb.Append(listString[i]);
                if (i < l)
                    sb.Append(spliter);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The first term is left bare and later terms are wrapped in parentheses, so
        /// ["x=1","y=2","z=3"] gives "x=1 AND (y=2) AND (z=3)".
        /// </summary>
        private string JoinWithAnd(List<string> listString)
        {
            var sb = new StringBuilder();
            for (int i = 0, c = listString.Count; i < c; i++)
            {
                if (i == 0) sb.Append(listString[i]);
                else
                    sb.Append(string.Format(" AND ({0})", listString[i]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 将jointstr分拆成表明和条件
        /// </summary>
        /// <param name="joinStr"></param>
        /// <param name="listTableName"></param>
        /// <param name="listCondition"></param>
        private void SplitJoinstrIntoTablenameListAndConditionList(string joinStr, List<string> listTableName,
            List<string> listCondition)
        {
            if (string.IsNullOrEmpty(joinStr.Trim())) return;
            // Removes the schema qualifier regardless of case, so the same table compares equal
            // across join strings.
            joinStr = Regex.Replace(joinStr, "dbo.", string.Empty, RegexOptions.IgnoreCase); //去掉不必要的dbo
            var patternJoin =
                @"inner join +(\w+) +on +(\w+\.\w+ *= *\w+\.\w+) ( +and(\w+\.\w+ *= *\w+\.\w+))?";

            var mcJoin = Regex.Matches(joinStr, patternJoin, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            foreach (Match match in mcJoin)
            {
                // Upper-casing makes the duplicate checks case-insensitive, since List.Contains
                // compares exactly.
                var s = match.Value.ToUpper();
                var tableName = Regex.Replace(s, patternJoin, "$1", RegexOptions.IgnoreCase);
                var condition = Regex.Replace(s, patternJoin, "$2", RegexOptions.IgnoreCase);
                if (!listTableName.Contains(tableName)) listTableName.Add(tableName);
                if (!listCondition.Contains(condition)) listCondition.Add(condition);

                // Every qualifier in the condition is added as a table because the caller lists
                // tables with commas rather than JOIN syntax, so each one must appear in FROM.
                var patternIn = @"(\w+)\.";
                var mcIn = Regex.Matches(condition, patternIn, RegexOptions.IgnoreCase);
                foreach (Match match2 in mcIn)
                {
                    tableName = Regex.Replace(match2.Value, patternIn, "$1");
                    if (!listTableName.Contains(tableName)) listTableName.Add(tableName);
                }
            }
        }
    }
}
