/*
 * Builds ordered lists of SQL statements that copy selected people from an import package into the
 * database, and records what changed in a SendParaObj. A package is a folder holding one XML file
 * per table code: A01.xml for the main person rows, one file for each other code in tblName, and
 * A01_Agent.xml for extra per-person codes. The Excel variants read the same tables from a DataSet
 * and take their rules from the session. For each table, the people's rows are picked with
 * DataTable.Select, a rule object supplies an SQL template and an ordered column list, and
 * ImportRule.ReplaceSql fills the template column by column. Callers must run each returned list
 * in order, because deletes, trigger toggles and the a01_node_r link rows depend on the statements
 * before them.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Web;
using NHibernate;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
namespace SolraDex.DataMove.Data
{
	/// <summary>
	/// Holds the state of one import job: two comma-separated A00 id lists (Persons for people to
	/// update, InsertPersons for people to add), the package folder, the table list and the rule
	/// tables. Each Get* method reads that state and returns SQL strings without running them. The
	/// exception is NormalizePicName, which executes its own statements through DataSource. Some
	/// methods also rewrite Persons, RuleHash or ruleSort, so the order of calls on one instance
	/// changes what later calls see.
	/// </summary>
	public class ImportPerson
	{
		/// <summary>
		/// Comma-separated A00 ids of people being updated. Every method splits it on ',' and only
		/// some loops skip blank entries with a Trim check. GetPersonJB01JB03Sql and its variants
		/// overwrite it with the merged update-plus-insert list.
		/// </summary>
		private string Persons = "";

		/// <summary>
		/// Comma-separated A00 ids of people being inserted, read by the GetPersonsInsertSql
		/// family. GetPersonDeleteThenUpdate passes Persons to the string overload instead, so it
		/// does not use this list.
		/// </summary>
		private string InsertPersons = "";

		/// <summary>
		/// Package folder. File names are appended after a literal backslash, so the value is
		/// expected without a trailing separator; for example "pkg" plus table A12 gives
		/// "pkg\A12.xml".
		/// </summary>
		private string forderPath = "";

		/// <summary>
		/// Starts as an empty table. The first constructor replaces it with the caller's table, or,
		/// when the caller passes null, with a table of the four string columns tblcod, fldcod,
		/// flag and defined.
		/// </summary>
		private DataTable rule = new DataTable();

		/// <summary>
		/// Receives progress messages and every generated statement. The one- and two-argument
		/// constructors leave it null, and the SQL-building methods write to it on their first
		/// line, so those methods need one of the longer constructors.
		/// </summary>
		private WriteLog log;
		/// <summary>
		/// Per-table column order used by ImportNewRule when GetPersonsInsertSqlForBeforeDelete
		/// runs with ruleflag false. That method later replaces the table with its own entries of
		/// the form column=type joined by commas.
		/// </summary>
		public Hashtable RuleSort
		{
			get
			{
				return this.ruleSort;
			}
			set
			{
				this.ruleSort = value;
			}
		}

		/// <summary>
		/// Exposes the RuleHash field. After GetPersonsInsertSqlForBeforeDelete runs, it maps each
		/// processed table code to the insert template that was actually used, so a caller can pass
		/// it back through the hashtable constructors for a later run with ruleflag false.
		/// </summary>
		public Hashtable RRuleHash
		{
			get
			{
				return this.RuleHash;
			}
			set
			{
				this.RuleHash = value;
			}
		}

		/// <summary>
		/// Passed with RuleHash and RuleSort to ImportNewRule when ruleflag is false. Unlike those
		/// two, no method in the class replaces it.
		/// </summary>
		public Hashtable TypeHash
		{
			get
			{
				return this.typeHash;
			}
			set
			{
				this.typeHash = value;
			}
		}

		private Hashtable ruleSort = new Hashtable();

		private Hashtable RuleHash = new Hashtable();

		private Hashtable typeHash = new Hashtable();

		/// <summary>
		/// Compared only with fixed codes to pick the bjxa0198 value. In GetPersonUpdateSql(ref
		/// spo) "2000" gives '2' and any other value gives '1'. In GetPersonsInsertSql(ref spo)
		/// "1011" gives '1' and any other value gives '2'.
		/// </summary>
		public string SystemID
		{
			get
			{
				return this.systemID;
			}
			set
			{
				this.systemID = value;
			}
		}

		private string systemID = "";
		/// <summary>
		/// 是否是共享着的个人信息包
		/// </summary>
		public bool FlagShare
		{
			get
			{
				return this.flagShare;
			}
			set
			{
				this.flagShare = value;
			}
		}
		/// <summary>
		/// 先删后增的条件 如 a12.a1237 a11.
		/// </summary>
		public string A12_A1237
		{
			get
			{
				return this.a12_A1237;
			}
			set
			{
				this.a12_A1237 = value;
			}
		}
		/// <summary>
		/// When true, GetPersonsInsertSqlForBeforeDelete(ruleflag, ref spo) skips A01 and
		/// a01_node_r entirely. It then handles only tables whose InfsetDefine GrpCod is "C",
		/// deleting those tables' rows for all ids before inserting.
		/// </summary>
		private bool flagShare = false;
		/// <summary>
		/// Read only by GetPersonUpdateSql(ref spo) when no agent table list is present. A
		/// non-empty value narrows the A12 delete to one year-and-month key, and a value containing
		/// '=' suppresses the deletes for A11 and BJJA62.
		/// </summary>
		private string a12_A1237="";
		/// <summary>
		/// Comma-separated table codes to process. Each entry is upper-cased before building its
		/// file name, so the package files must be named like "A12.xml"; an "A01" entry is skipped
		/// by the per-table insert and update steps.
		/// </summary>
		private string tblName = "";
		/// <summary>
		/// Runs for every constructor, so an instance can only be built inside a request whose
		/// session holds NODE_ID; otherwise construction throws. The value is written into every
		/// a01_node_r, A01_JB01_R and A01_JB03_R row, which ties the generated links to the current
		/// node.
		/// </summary>
		private string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
		private string _isHouBeiLinXuanPerson = "";
		/// <summary>
		/// Leaves log null and both id lists empty, so only members that neither log nor read the
		/// package can be used on such an instance.
		/// </summary>
		public ImportPerson()
		{

		}

        /// <summary>
        /// Stores the inputs as given. RuleHash, RuleSort and typeHash keep their empty tables, so
        /// this instance is meant for the methods that load rules from the package folder.
        /// </summary>
        public ImportPerson(string ForderPath, DataTable Rule, string TblName, string Persons, string InsertPersons, WriteLog log)
        {
            this.Persons = Persons;
            this.InsertPersons = InsertPersons;
            this.forderPath = ForderPath;
            this.rule = Rule;
            // A null Rule is replaced with an empty table of the four expected string columns, so
            // rule is never null after this constructor.
            if (rule == null)
            {
                DataTable dataTable = new DataTable("Rule");
                DataColumn column = new DataColumn("tblcod", typeof(string));
                dataTable.Columns.Add(column);
                column = new DataColumn("fldcod", typeof(string));
                dataTable.Columns.Add(column);
                column = new DataColumn("flag", typeof(string));
                dataTable.Columns.Add(column);
                column = new DataColumn("defined", typeof(string));
                dataTable.Columns.Add(column);
                rule = dataTable;
            }
            this.log = log;
            this.tblName = TblName;
        }

		/// <summary>
		/// Stores the three hashtables by reference, so the instance and the caller share them
		/// until GetPersonsInsertSqlForBeforeDelete assigns fresh tables to RuleHash and ruleSort.
		/// </summary>
		public ImportPerson(string ForderPath, string TblName, string Persons, string InsertPersons, WriteLog log, Hashtable Rule, Hashtable RuleSort, Hashtable type)
		{
			this.Persons = Persons;
			this.InsertPersons = InsertPersons;
			this.forderPath = ForderPath;
			this.RuleHash = Rule;
			this.RuleSort = RuleSort;
			this.typeHash = type;
			if (this.rule == null)
			{
				DataTable dataTable = new DataTable("Rule");
				DataColumn column = new DataColumn("tblcod", typeof(string));
				dataTable.Columns.Add(column);
				column = new DataColumn("fldcod", typeof(string));
				dataTable.Columns.Add(column);
				column = new DataColumn("flag", typeof(string));
				dataTable.Columns.Add(column);
				column = new DataColumn("defined", typeof(string));
				dataTable.Columns.Add(column);
				this.rule = dataTable;
			}
			this.log = log;
			this.tblName = TblName;
		}
		/// <summary>
		/// Same as the previous constructor, plus the share flag that
		/// GetPersonsInsertSqlForBeforeDelete(ruleflag, ref spo) checks.
		/// </summary>
		public ImportPerson(string ForderPath, string TblName, string Persons, string InsertPersons, WriteLog log, Hashtable Rule, Hashtable RuleSort, Hashtable type,bool flagShare)
		{
			this.Persons = Persons;
			this.InsertPersons = InsertPersons;
			this.forderPath = ForderPath;
			this.RuleHash = Rule;
			this.RuleSort = RuleSort;
			this.typeHash = type;
			this.flagShare = flagShare;
			if (this.rule == null)
			{
				DataTable dataTable = new DataTable("Rule");
				DataColumn column = new DataColumn("tblcod", typeof(string));
				dataTable.Columns.Add(column);
				column = new DataColumn("fldcod", typeof(string));
				dataTable.Columns.Add(column);
				column = new DataColumn("flag", typeof(string));
				dataTable.Columns.Add(column);
				column = new DataColumn("defined", typeof(string));
				dataTable.Columns.Add(column);
				this.rule = dataTable;
			}
			this.log = log;
			this.tblName = TblName;
		}
		/// <summary>
		/// Sets only the folder, and leaves log null.
		/// </summary>
		public ImportPerson(string ForderPath)
		{
			this.forderPath = ForderPath;
		}
		/// <summary>
		/// Sets the folder and the system code. The code is used by PicOptions-style callers and by
		/// the bjxa0198 choices, but log stays null.
		/// </summary>
		public ImportPerson(string ForderPath, string SystemID)
		{
			this.forderPath = ForderPath;
			this.systemID = SystemID;
		}
		/// <summary>
		/// 先删后增的操作类型
		/// </summary>
		/// <returns></returns>
		public ArrayList GetPersonDeleteThenUpdate()
		{
			// Each non-blank id in Persons gets a delete from a01 first, and then the insert
			// statements from GetPersonsInsertSql(Persons) are appended, so the deletes always
			// come before the inserts in the list. For example, "x,,y" yields two deletes, because
			// the blank middle entry is skipped. The string overload throws when A01.xml is
			// missing, and that exception reaches the caller.
			string[] PersonIDs = Persons.Split(',');
			ArrayList sqlarray = new ArrayList();
			for (int i = 0; i < PersonIDs.Length; i++)
			{
				if (PersonIDs[i].Trim().Length > 0)
				{
					sqlarray.Add("delete from a01 where a00 = '" + PersonIDs[i].ToString() + "'");
				}
			}
			sqlarray.AddRange(GetPersonsInsertSql(Persons));
			return sqlarray;
		}
		/// <summary>
		/// 得到人员更新的SQL语句
		/// </summary>
		/// <returns></returns>
		public ArrayList GetPersonUpdateSql(ref SendParaObj spo)
		{
			// Output order: for each person, the A01 update and a bjxa0198 update; then, for each
			// table in tblName, deletes followed by the rows from the file (or deletes alone when
			// the file has no rows); finally the guarded a01_node_r links. spo receives A01 修改 and
			// a01_node_r 增加 here, plus a second a01_node_r 增加 near the end.
			log.WriteLoge(@"GetPersonUpdateSql方法开始:");
			// An empty or whitespace-only Persons returns an empty list and leaves spo untouched.
			if (this.Persons.Trim().Length == 0)
			{
				log.WriteLoge(@"GetPersonUpdateSql方法得不到需要更新的人员，方法结束");
				return new ArrayList();
			}
			ArrayList sqlList = new ArrayList();
			DataSet dataSet = null;
			DataTable dataTable = null;
            // A missing A01.xml is only logged here, unlike the insert methods, which throw. The
            // per-table loop below still runs, so a package with only sub-tables still updates
            // those tables.
            if (System.IO.File.Exists(this.forderPath + "\\A01.xml"))
            {
                dataSet = new DataSet();
                // ReadSchema applies the file's inline schema, so A00 keeps its declared column
                // type; the Select below compares that column with Guid values.
                dataSet.ReadXml(this.forderPath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);
                dataTable = dataSet.Tables[0];
                // Builds an IN list for DataTable.Select. For example, Persons "a,b" gives
                // "Convert('a', 'System.Guid'),Convert('b', 'System.Guid')", and the final
                // Substring strips the trailing comma.
                string[] personIds = Persons.Split(',');
                string personGuids = "";
                if (Persons != null && Persons != "")
                {
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                    }
                    if (personGuids.IndexOf(',') > -1)
                    {
                        personGuids = personGuids.Substring(0, personGuids.Length - 1);
                    }
                }
                // Records A01 as 修改 and a01_node_r as 增加 for the whole id list before any row is
                // read, so these entries are present even when no row matches.
                tableSendObj sendTable = new tableSendObj(Persons, "A01", EnumCommon.HandleTypes.修改);
                spo.Addtable(sendTable);
                sendTable = new tableSendObj(Persons, "a01_node_r", EnumCommon.HandleTypes.增加);
                spo.Addtable(sendTable);
                // Only rows whose A00 is in the list are turned into statements; ids missing from
                // A01.xml produce no A01 update but still get a bjxa0198-free pass and a node link
                // below.
                DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                // The rule is loaded from the package folder for A01. Its UpdateRule template is
                // copied fresh for each row, because ReplaceSql rewrites the copy in place.
                ImportRule importRuleInfo = new ImportRule(this.forderPath, "A01");
                ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, "A01");
                log.WriteLoge("更新语句规则:A01 ； SQL:" + importNewRuleInfo.UpdateRule);
                string updateSql = "";
                for (int j = 0; j < personRows.Length; j++)
                {
                    updateSql = importNewRuleInfo.UpdateRule;
                    for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                    {
                        if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0106")
                        {
                            if (personRows[j][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString().Trim().Length != 0)
                            {
                                // Only the file name is kept. For example, "pics\sub/p1.jpg"
                                // becomes "sub/p1.jpg" after the backslash cut and "p1.jpg" after
                                // the slash cut.
                                string photoFileName = personRows[j][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString().Trim();
                                if (photoFileName.IndexOf("\\") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("\\") + 1);
                                }
                                if (photoFileName.IndexOf("/") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("/") + 1);
                                }
                                // The value is quoted with its single quotes doubled by EscapeSql.
                                // When the column is blank, the token is left for ReplaceSql to
                                // fill like any other column.
                                updateSql = updateSql.Replace("{BJXA0106}", "'" + EscapeSql(photoFileName) + "'");
                            }
                        }
                        // ReplaceSql receives the template by ref, together with the row's value,
                        // that column's type entry from SortType and the upper-cased column name.
                        // The column name is used both as the row index and as the SortType key,
                        // so both must match in upper case.
                        ImportRule.ReplaceSql(ref updateSql, personRows[j][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());
                    }
                    sqlList.Add(updateSql);
                    // The extra bjxa0198 update is emitted right after each person's A01 update;
                    // its value depends only on systemID.
                    if (systemID == "2000")
                    {
                        sqlList.Add("update a01 set bjxa0198='2' where a00 ='" + personRows[j]["A00"].ToString() + "'");
                    }
                    else
                    {
                        sqlList.Add("update a01 set bjxa0198='1' where a00 ='" + personRows[j]["A00"].ToString() + "'");
                    }
                    log.WriteLoge("SQL=:" + updateSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)对应的文件");
            }
            // A01.xml is read above; the loop below walks tblName in order, and the order of the
            // output statements follows it.
            string[] tableNames = tblName.Split(',');
            Hashtable personImportTables = new Hashtable();
            DataSet agentDataSet = new DataSet();
            // Forward slashes in the folder are turned into backslashes for this path only.
            string acFile = this.forderPath.Replace("/", "\\") + "\\A01_Agent.xml";
            if (System.IO.File.Exists(acFile))
            {
                agentDataSet.ReadXml(acFile);
            }
            // The per-person table lists are used only when the agent file exists and has an
            // importTables column. When they are used, they replace the file-based delete rule
            // below for every checkMoreTable table.
            if (agentDataSet.Tables.Count > 0 && agentDataSet.Tables[0].Columns.Contains("importTables"))
            {
                foreach (DataRow drAc in agentDataSet.Tables[0].Rows)
                {
                    string importTables = drAc["importTables"] + "";
                    importTables = importTables.ToUpper();
                    if (importTables.Length > 0)
                    {
                        string acCode = drAc["编码"] + "";
                        // The key is the upper-cased 编码 value and the value is the upper-cased
                        // list. Hashtable.Add throws on a duplicate key, so two agent rows with
                        // the same 编码 abort the whole method.
                        personImportTables.Add(acCode.ToUpper(), importTables);
                        log.WriteLoge("人员待处理的表信息，" + acCode + ":" + importTables);
                    }
                }
            }
            for (int j = 0; j < tableNames.Length; j++)
            {
                // The same check decides whether a spo 清除 entry is added and whether a person's
                // existing rows in this table are deleted before new ones are written.
                bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                string[] personIds = Persons.Split(',');
                dataSet = new DataSet();
                dataTable = new DataTable();
                // When the file is missing or has no tables, dataTable stays an empty table. That
                // sends the table to the no-rows branch further down, which may emit plain
                // deletes.
                if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                {
                    dataSet = new DataSet();
                    dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                    if (dataSet.Tables.Count > 0)
                        dataTable = dataSet.Tables[0];
                }
                log.WriteLoge("产生消息");
                if (iscc)
                {
                    // A 清除 entry is added only when spo.getRecordID reports existing records for
                    // these ids in this table.
                    string hRecordIDsInDataBase = spo.getRecordID("a00", this.Persons, tableNames[j].ToString());
                    if (hRecordIDsInDataBase != "")
                    {
                        spo.Addtable(new tableSendObj(Persons, tableNames[j].ToString(), EnumCommon.HandleTypes.清除));
                    }
                }
                log.WriteLoge("产生消息完");
                for (int i = 0; i < personIds.Length; i++)
                {
                    if (personIds[i].ToString().Trim().Length > 0)
                    {
                        if (iscc)
                        {
                            // With agent data present, the delete depends only on the agent list,
                            // not on the package file. For example, importTables "A02,A12" gives
                            // infsets "A02,A12,"; infset "A12" matches "A12,", while "A1" would
                            // search for "A1," and not match.
                            if (personImportTables.Count > 0)
                            {
                                string peopleId = toString(personIds[i]).ToUpper();
                                string infsetCode = toString(tableNames[j]).ToUpper();
                                string infsets = toString(personImportTables[peopleId]).ToUpper() + ",";
                                if (infsets != "" && infsets.IndexOf(infsetCode + ",") >= 0)
                                {
                                    string sql = "delete from " + infsetCode + " where a00 = '" + peopleId + "'";
                                    log.WriteLoge("(数据比对)处理多记录信息集，先做删除操作:" + peopleId + " SQL:" + sql);
                                    sqlList.Add(sql);
                                }
                            }
                            else {
                                // Without agent data, a person's rows are deleted only if the
                                // package file has at least one row for that person, so a person
                                // absent from the file keeps their database rows.
                                if (dataTable.Rows.Count > 0)
                                {
                                    DataRow[] dr = dataTable.Select("A00='" + personIds[i].ToString() + "'");
                                    if (dr.Length > 0)
                                    {
                                        string sql = "";
                                        // For A12 with a key set, only rows whose year and month
                                        // of a1237 concatenate to the key are deleted. The month
                                        // is not zero-padded, so month 3 gives the year followed
                                        // by "3".
                                        if (a12_A1237 != "" && tableNames[j].ToString().ToUpper() == "A12")
                                        {
                                            sql = " delete from " + tableNames[j].ToString().ToUpper() + " where a00 ='" + personIds[i].ToString() + "' and cast(DATEPART(year,a1237) as varchar(10))+cast(DATEPART(month,a1237) as varchar(10))='" + a12_A1237 + "'";
                                            sqlList.Add(sql);
                                        }
                                        else
                                        {
                                            // For A11 and BJJA62, a key containing '=' emits no
                                            // delete at all, so the rows from the file are added
                                            // on top of the existing ones.
                                            if (a12_A1237.IndexOf('=') > 0 && (tableNames[j].ToString().ToUpper() == "A11" || tableNames[j].ToString().ToUpper() == "BJJA62"))
                                            {

                                            }
                                            else
                                            {
                                                sql = " delete from " + tableNames[j].ToString().ToUpper() + " where a00 ='" + personIds[i].ToString() + "'";
                                                sqlList.Add(sql);
                                            }
                                        }
                                        log.WriteLoge("处理多记录信息集的规则为先删后增:" + tableNames[j].ToUpper() + " SQL:" + sql);
                                    }
                                }
                            }
                        }
                    }
                }
                // A01 was handled above, so only the other tables are read here, and inside a try
                // so that one bad table does not stop the rest.
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    try
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            string personGuids = "";
                            if (Persons != null && Persons != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            // The Guid IN list is rebuilt for each table from the full id list,
                            // including blank entries.
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                            ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            log.WriteLoge("更新语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.UpdateRule);
                            string updateSql = "";
                            string sPersons = "";
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                // A new Guid is drawn for every row, but it is used only when the
                                // table is a checkMoreTable table.
                                Guid id = Guid.NewGuid();
                                updateSql = importNewRuleInfo.UpdateRule;
                                bool iscc2 = importNewRuleInfo.checkMoreTable(tableNames[j].ToString().ToUpper());
                                for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                                {
                                    ImportRule.ReplaceSql(ref updateSql, personRows[j2][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());
                                }
                                log.WriteLoge("SQL=:" + updateSql);
                                // For A02 each statement is wrapped as DISABLE TRIGGER A02_Insert,
                                // the statement, ENABLE TRIGGER, so the trigger is off only while
                                // that one row is written. The pair is emitted per row, so the
                                // list must run in order for the trigger to end up enabled.
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                if (iscc2)
                                {
                                    // Replacing newid() with a fixed Guid makes the new record id
                                    // known in advance. The doubled quotes become a single quoted
                                    // value only where newid() sits inside an SQL string literal
                                    // of the template. The same id is collected in sPersons.
                                    updateSql = updateSql.Replace("newid()", "''" + id + "''");
                                    sPersons = sPersons + id + ",";
                                }
                                else
                                {
                                    sPersons = sPersons + personRows[j2]["a00"] + ",";
                                }

                                sqlList.Add(updateSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                            }
                            // spo receives the collected ids, each followed by a comma. These are
                            // record Guids for checkMoreTable tables and the rows' a00 values
                            // otherwise.
                            spo.Addtable(new tableSendObj(sPersons, tableNames[j].ToString(), EnumCommon.HandleTypes.增加));
                        }
                        else
                        {
                            // When no rows were found for this table, the session's reviewID
                            // decides: with a non-empty reviewID nothing is emitted; otherwise a
                            // delete is emitted for every entry of the id list, blanks included.
                            if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session["reviewID"] != null && System.Web.HttpContext.Current.Session["reviewID"].ToString() != "") { }
                            else
                            {
                                string[] PersonIDs = Persons.Split(',');
                                for (int i = 0; i < PersonIDs.Length; i++)
                                {
                                    string sql = "delete from " + tableNames[j].ToUpper() + " where a00 = '" + personIds[i].ToString() + "'";
                                    log.WriteLoge("更新语句规则:" + tableNames[j].ToUpper() + " SQL:" + sql);
                                    sqlList.Add(sql);
                                }
                                log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                            }
                        }


                    }
                    catch
                    {
                        // Any exception while handling this table, such as a missing rule or a bad
                        // Select, is logged with the table code and the loop moves on. Statements
                        // already added for that table stay in the list.
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }
                }
            }
            // A second a01_node_r 增加 entry is added to spo, so spo now holds two such entries for
            // the same ids.
            log.WriteLoge("A01_node_r数据插入开始");
            tableSendObj tbl_a01 = new tableSendObj(Persons, "a01_node_r", EnumCommon.HandleTypes.增加);
            spo.Addtable(tbl_a01);
            string[] personIdList = Persons.Split(',');
            string a01_node_r_sql = "";
            for (int j = 0; j < personIdList.Length; j++)
            {
                //防止根据主键重复的情况发生（主要出现在数据导入）
                a01_node_r_sql = "if exists(select a00 from a01 where a00='{0}')\r\n                                       begin\r\n                                           if not EXISTS (select * from a01_node_r where a00 ='{0}' and nodeid='{1}' ) \r\n                                           begin\r\n                                            insert into a01_node_r(a00,nodeid,pk) values ('{0}','{1}',1);\r\n                                           end \r\n                                       end";
                // The template inserts a link only when the person exists in a01 and has no link
                // to this node yet, so running the list twice adds no duplicate link. {0} is the
                // id and {1} is nodeid.
                a01_node_r_sql = string.Format(a01_node_r_sql, personIdList[j].ToString(), this.nodeid);
                log.WriteLoge("A01_node_r_sql:" + a01_node_r_sql);
                sqlList.Add(a01_node_r_sql);
            }
            log.WriteLoge("A01_node_r_sql数据插入结束");
            log.WriteLoge(@"GetPersonsUpdateSql方法结束:");
            return sqlList;
		}
        /// <summary>
        /// 得到人员更新的SQL语句
        /// </summary>
        /// <returns></returns>
        public ArrayList GetPersonUpdateSqlForShare(ref SendParaObj spo)
        {
            // Share variant: A01.xml is never read, only tables whose InfsetDefine GrpCod is "C"
            // are processed, and no a01_node_r links are built.
            log.WriteLoge(@"GetPersonUpdateSql方法开始:");
            if (this.Persons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonUpdateSql方法得不到需要更新的人员，方法结束");
                return new ArrayList();
            }
            ArrayList sqlList = new ArrayList();
            DataSet dataSet = null;
            DataTable dataTable = null;
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                // A table whose GrpCod is not "C" is skipped entirely, including its deletes and
                // its spo entries.
                InfsetDefine dTable = new InfsetDefine(tableNames[j].ToString().ToUpper());
                if (dTable.GrpCod != "C")
                    continue;

                bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                string[] personIds = Persons.Split(',');

                // For checkMoreTable tables, spo gets 清除 when records exist, and every non-blank
                // id gets a delete before the inserts. Unlike the non-share method, this does not
                // check whether the file has rows.
                if (iscc)
                {
                    string hRecordIDsInDataBase = spo.getRecordID("a00", this.Persons, tableNames[j].ToString());
                    if (hRecordIDsInDataBase != "")
                    {
                        spo.Addtable(new tableSendObj(Persons, tableNames[j].ToString(), EnumCommon.HandleTypes.清除));
                    }
                }
                for (int i = 0; i < personIds.Length; i++)
                {
                    if (personIds[i].ToString().Trim().Length > 0)
                    {
                        if (iscc)
                        {
                            sqlList.Add(" delete from " + tableNames[j].ToString().ToUpper() + " where a00 ='" + personIds[i].ToString() + "'");
                        }
                    }
                }
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    try
                    {
                        if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                        {
                            dataSet = new DataSet();
                            dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            // A file with no tables makes Tables[0] throw; the catch below logs
                            // this and the table is skipped, with its deletes already in the list.
                            dataTable = dataSet.Tables[0];
                            string personGuids = "";
                            if (Persons != null && Persons != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                            ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            log.WriteLoge("更新语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.UpdateRule);
                            string updateSql = "";
                            string sPersons = "";
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                Guid id = Guid.NewGuid();
                                updateSql = importNewRuleInfo.UpdateRule;
                                bool iscc2 = importNewRuleInfo.checkMoreTable(tableNames[j].ToString().ToUpper());
                                for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                                {
                                    ImportRule.ReplaceSql(ref updateSql, personRows[j2][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());
                                }
                                log.WriteLoge("SQL=:" + updateSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                if (iscc2)
                                {
                                    updateSql = updateSql.Replace("newid()", "''" + id + "''");
                                    sPersons = sPersons + id + ",";
                                }
                                else
                                {
                                    sPersons = sPersons + personRows[j2]["a00"] + ",";
                                }

                                sqlList.Add(updateSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                            }
                            // spo receives 增加 for the collected ids even when personRows was
                            // empty, in which case the id string is empty.
                            spo.Addtable(new tableSendObj(sPersons, tableNames[j].ToString(), EnumCommon.HandleTypes.增加));
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }

                    }
                    catch
                    {
                        // Failures are logged with the table code and the next table is processed.
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }
                }
            }
            log.WriteLoge(@"GetPersonsUpdateSql方法结束:");
            return sqlList;
        }
		/// <summary>
		/// 得到人员更新的SQL语句
		/// </summary>
		/// <returns></returns>
		public ArrayList GetPersonUpdateSql()
		{
			// Variant without spo. A missing A01.xml throws, A01 updates get no bjxa0198
			// statement, and no a01_node_r links are built. Deletes for checkMoreTable tables are
			// always emitted, whether or not the file has rows.
			log.WriteLoge(@"GetPersonUpdateSql方法开始:");
			if (this.Persons.Trim().Length == 0)
			{
				log.WriteLoge(@"GetPersonUpdateSql方法得不到需要更新的人员，方法结束");
				return new ArrayList();
			}
			ArrayList sqlList = new ArrayList();
			DataSet dataSet = null;
			DataTable dataTable = null;
            if (System.IO.File.Exists(this.forderPath + "\\A01.xml"))
            {
                dataSet = new DataSet();
                dataSet.ReadXml(this.forderPath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);
                dataTable = dataSet.Tables[0];
                string[] personIds = Persons.Split(',');
                string personGuids = "";
                if (Persons != null && Persons != "")
                {
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                    }
                    if (personGuids.IndexOf(',') > -1)
                    {
                        personGuids = personGuids.Substring(0, personGuids.Length - 1);
                    }
                }
                DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                ImportRule importRuleInfo = new ImportRule(this.forderPath, "A01");
                ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, "A01");
                log.WriteLoge("更新语句规则:A01 ； SQL:" + importNewRuleInfo.UpdateRule);
                string updateSql = "";
                for (int j = 0; j < personRows.Length; j++)
                {
                    updateSql = importNewRuleInfo.UpdateRule;
                    for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                    {
                        if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0106")
                        {
                            if (personRows[j][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString().Trim().Length != 0)
                            {
                                string photoFileName = personRows[j][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString().Trim();
                                if (photoFileName.IndexOf("\\") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("\\") + 1);
                                }
                                if (photoFileName.IndexOf("/") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("/") + 1);
                                }
                                updateSql = updateSql.Replace("{BJXA0106}", "'" + EscapeSql(photoFileName) + "'");
                            }
                        }
                        ImportRule.ReplaceSql(ref updateSql, personRows[j][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());
                    }
                    sqlList.Add(updateSql);
                    log.WriteLoge("SQL=:" + updateSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)对应的文件");
                // Throwing here means the caller gets no list, so the A01 statements built so far
                // are dropped along with it.
                throw new Exception("没有找到信息集A01对应的文件");
            }
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                string[] personIds = Persons.Split(',');
                for (int i = 0; i < personIds.Length; i++)
                {
                    if (personIds[i].ToString().Trim().Length > 0)
                    {
                        if (iscc)
                        {
                            // The table is deleted for each non-blank id before its file is read.
                            // If the file is missing, those rows are removed and nothing replaces
                            // them.
                            sqlList.Add(" delete from " + tableNames[j].ToString().ToUpper() + " where a00 ='" + personIds[i].ToString() + "'");
                        }
                    }
                }
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    try
                    {
                        if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                        {
                            dataSet = new DataSet();
                            dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            dataTable = dataSet.Tables[0];
                            string personGuids = "";
                            if (Persons != null && Persons != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                            ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            log.WriteLoge("更新语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.UpdateRule);
                            string updateSql = "";
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                updateSql = importNewRuleInfo.UpdateRule;
                                for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                                {
                                    ImportRule.ReplaceSql(ref updateSql, personRows[j2][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());
                                }
                                log.WriteLoge("SQL=:" + updateSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                // Rows from the file are written with UpdateRule here, not
                                // InsertRule; whether that inserts or updates depends on the
                                // template.
                                sqlList.Add(updateSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                            }
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }
                    }
                    catch
                    {
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }
                }
            }
            log.WriteLoge(@"GetPersonsUpdateSql方法结束:");
            return sqlList;
		}
		/// <summary>
		/// 得到人员插入的SQL语句
		/// </summary>
		/// <returns></returns>
		public ArrayList GetPersonsInsertSql(ref SendParaObj spo)
		{
			// Insert counterpart of GetPersonUpdateSql(ref spo). It uses InsertRule and
			// InsertSort, works on InsertPersons, throws when A01.xml is missing, and ends with
			// node links plus a bjxa0198 update for each id.
			log.WriteLoge(@"GetPersonsInsertSql方法开始:");
			if (this.InsertPersons.Trim().Length == 0)
			{
				log.WriteLoge(@"GetPersonsInsertSql方法得不到需要插入的人员，方法结束:");
				return new ArrayList();
			}
			ArrayList sqlList = new ArrayList();
			DataSet dataSet = null;
			DataTable dataTable = null;
            if (System.IO.File.Exists(this.forderPath + "\\A01.xml"))
            {
                dataSet = new DataSet();
                dataSet.ReadXml(this.forderPath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);
                dataTable = dataSet.Tables[0];
                string[] personIds = InsertPersons.Split(',');
                string personGuids = "";
                if (InsertPersons != null && InsertPersons != "")
                {
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                    }
                    if (personGuids.IndexOf(',') > -1)
                    {
                        personGuids = personGuids.Substring(0, personGuids.Length - 1);
                    }
                }
                // A01 is reported to spo as 修改 even though the statements are inserts.
                spo.Addtable(new tableSendObj(InsertPersons, "A01", EnumCommon.HandleTypes.修改));

                // Only ids present in A01.xml produce an A01 insert. Every id still gets a node
                // link and a bjxa0198 update below.
                DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                ImportRule importRuleInfo = new ImportRule(this.forderPath, "A01");
                ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, "A01");
                string insertSql = "";
                log.WriteLoge("插入语句规则:A01 ； SQL:" + importNewRuleInfo.InsertRule);
                for (int j = 0; j < personRows.Length; j++)
                {
                    insertSql = importNewRuleInfo.InsertRule;
                    for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                    {
                        if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0106")
                        {
                            if (personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim().Length != 0)
                            {
                                string photoFileName = personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim();
                                if (photoFileName.IndexOf("\\") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("\\") + 1);
                                }
                                if (photoFileName.IndexOf("/") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("/") + 1);
                                }
                                insertSql = insertSql.Replace("{BJXA0106}", "'" + EscapeSql(photoFileName) + "'");
                            }
                        }
                        ImportRule.ReplaceSql(ref insertSql, personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                    }
                    sqlList.Add(insertSql);
                    log.WriteLoge("SQL=:" + insertSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)对应的文件");
                throw new Exception("没有找到信息集A01对应的文件");
            }
            // A01 entries in tblName are skipped here because A01 was handled above.
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                    string[] personIds = InsertPersons.Split(',');
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        if (personIds[i].ToString().Trim().Length > 0)
                        {
                            if (iscc)
                            {
                                // The delete runs through sp_executesql with @p1 typed as
                                // uniqueidentifier, so the server converts the id text. An id that
                                // is not a valid Guid makes that statement fail when the list is
                                // executed.
                                sqlList.Add(" exec sp_executesql N' delete from " + tableNames[j].ToString().ToUpper() + " where a00 =@p1',N'@p1  uniqueidentifier',@p1='" + personIds[i].ToString() + "'");
                              
                            }
                        }
                    }
                    try
                    {
                        // A missing file is only logged, and the delete above has already been
                        // emitted for that table.
                        if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                        {
                            dataSet = new DataSet();
                            dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            dataTable = dataSet.Tables[0];
                            string personGuids = "";
                            if (InsertPersons != null && InsertPersons != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                            ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            string insertSql = "";
                            log.WriteLoge("插入语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.InsertRule);
                            string recordIds = "";
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                Guid id = Guid.NewGuid();
                                insertSql = importNewRuleInfo.InsertRule;
                                for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                                {
                                    ImportRule.ReplaceSql(ref insertSql, personRows[j2][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                                }
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                // The checkMoreTable result that chose the deletes also decides
                                // whether newid() is pinned to the pre-drawn Guid.
                                if (iscc)
                                {
                                    insertSql = insertSql.Replace("newid()", "''" + id + "''");
                                    recordIds = recordIds + id + ",";
                                }
                                else
                                {
                                    recordIds = personRows[j2]["a00"] + ",";
                                }
                                sqlList.Add(insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                                log.WriteLoge("SQL=:" + insertSql);
                            }
                            // spo gets 更新 for checkMoreTable tables and 增加 otherwise, each time
                            // for InsertPersons with single quotes stripped, not for the collected
                            // record ids.
                            if (iscc)
                            {
                                spo.Addtable(new tableSendObj(this.InsertPersons.Replace("'", ""), tableNames[j].ToString(), EnumCommon.HandleTypes.更新));
                            }
                            else
                            {
                                spo.Addtable(new tableSendObj(this.InsertPersons.Replace("'", ""), tableNames[j].ToString(), EnumCommon.HandleTypes.增加));
                            }
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }
                    }
                    catch
                    {
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }

                }
            }
            log.WriteLoge("A01_node_r数据插入开始");
            // Node links are reported for the raw InsertPersons list.
            tableSendObj tbl_a01 = new tableSendObj(InsertPersons, "a01_node_r", EnumCommon.HandleTypes.增加);
            spo.Addtable(tbl_a01);
            string[] personIdList = InsertPersons.Split(',');
            string a01_node_r_sql = "";
            for (int j = 0; j < personIdList.Length; j++)
            {
                //防止根据主键重复的情况发生（主要出现在数据导入）
                a01_node_r_sql = "if exists(select a00 from a01 where a00='{0}')\r\n                                       begin\r\n                                           if not EXISTS (select * from a01_node_r where a00 ='{0}' and nodeid='{1}' ) \r\n                                           begin\r\n                                            insert into a01_node_r(a00,nodeid,pk) values ('{0}','{1}',1);\r\n                                           end \r\n                                       end";
                // The template is the same as in the update method: a link is added only when the
                // person is in a01 and not yet linked to this node.
                a01_node_r_sql = string.Format(a01_node_r_sql, personIdList[j].ToString(), this.nodeid);
                log.WriteLoge("A01_node_r_sql:" + a01_node_r_sql);
                sqlList.Add(a01_node_r_sql);
                // The bjxa0198 update follows each link statement, so every inserted id gets one
                // whether or not its A01 row came from the file.
                if (systemID == "1011")
                {
                    sqlList.Add("update a01 set bjxa0198='1' where a00 ='" + personIdList[j].ToString() + "'");
                }
                else
                {
                    sqlList.Add("update a01 set bjxa0198='2' where a00 ='" + personIdList[j].ToString() + "'");
                }
            }
            log.WriteLoge("A01_node_r_sql数据插入结束");
            log.WriteLoge(@"GetPersonsInsertSql方法结束:");
            return sqlList;
		}
		/// <summary>
		/// 得到人员插入的SQL语句
		/// </summary>
		/// <returns></returns>
		public ArrayList GetPersonsInsertSql()
		{

			// Variant without spo, built like the ref overload but with a simpler node link and no
			// bjxa0198 updates.
			log.WriteLoge(@"GetPersonsInsertSql方法开始:");
			if (this.InsertPersons.Trim().Length == 0)
			{
				log.WriteLoge(@"GetPersonsInsertSql方法得不到需要插入的人员，方法结束:");
				return new ArrayList();
			}
			ArrayList sqlList = new ArrayList();
			DataSet dataSet = null;
			DataTable dataTable = null;
            if (System.IO.File.Exists(this.forderPath + "\\A01.xml"))
            {
                dataSet = new DataSet();
                dataSet.ReadXml(this.forderPath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);
                dataTable = dataSet.Tables[0];
                string[] personIds = InsertPersons.Split(',');
                string personGuids = "";
                if (InsertPersons != null && InsertPersons != "")
                {
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                    }
                    if (personGuids.IndexOf(',') > -1)
                    {
                        personGuids = personGuids.Substring(0, personGuids.Length - 1);
                    }
                }
                DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                ImportRule importRuleInfo = new ImportRule(this.forderPath, "A01");
                ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, "A01");
                string insertSql = "";
                log.WriteLoge("插入语句规则:A01 ； SQL:" + importNewRuleInfo.InsertRule);
                for (int j = 0; j < personRows.Length; j++)
                {
                    insertSql = importNewRuleInfo.InsertRule;
                    for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                    {
                        if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0106")
                        {
                            if (personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim().Length != 0)
                            {
                                string photoFileName = personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim();
                                if (photoFileName.IndexOf("\\") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("\\") + 1);
                                }
                                if (photoFileName.IndexOf("/") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("/") + 1);
                                }
                                insertSql = insertSql.Replace("{BJXA0106}", "'" + EscapeSql(photoFileName) + "'");
                            }
                        }

                        ImportRule.ReplaceSql(ref insertSql, personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                    }
                    sqlList.Add(insertSql);
                    log.WriteLoge("SQL=:" + insertSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)对应的文件");
                // A missing A01.xml throws before any sub-table is read.
                throw new Exception("没有找到信息集A01对应的文件");
            }
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    // Deletes for checkMoreTable tables come first, through sp_executesql with a
                    // uniqueidentifier parameter; a non-Guid id fails when the list is executed.
                    bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                    string[] personIds = InsertPersons.Split(',');
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        if (personIds[i].ToString().Trim().Length > 0)
                        {
                            if (iscc)
                            {
                                sqlList.Add(" exec sp_executesql N' delete from " + tableNames[j].ToString().ToUpper() + " where a00 =@p1',N'@p1  uniqueidentifier',@p1='" + personIds[i].ToString() + "'");
                            }
                        }
                    }
                    try
                    {
                        if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                        {
                            dataSet = new DataSet();
                            dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            dataTable = dataSet.Tables[0];
                            string personGuids = "";
                            if (InsertPersons != null && InsertPersons != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                            ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            string insertSql = "";
                            log.WriteLoge("插入语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.InsertRule);
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                insertSql = importNewRuleInfo.InsertRule;
                                for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                                {

                                    ImportRule.ReplaceSql(ref insertSql, personRows[j2][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                                }
                                // A02 rows are wrapped in the DISABLE and ENABLE pair for each
                                // row, as in the other builders.
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                sqlList.Add(insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                                log.WriteLoge("SQL=:" + insertSql);
                            }
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }
                    }
                    catch
                    {
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }

                }
            }
            log.WriteLoge("A01_node_r数据插入开始");
            string[] personIdList = InsertPersons.Split(',');
            string a01_node_r_sql = "";
            for (int j = 0; j < personIdList.Length; j++)
            {
                // This link check looks only at a00 and ignores nodeid, so a person already linked
                // to any node gets no link to the current one. The guarded variants above check
                // both columns.
                a01_node_r_sql = "if not EXISTS (select * from a01_node_r where a00 ='" + personIdList[j].ToString() + "'  )  insert into a01_node_r(a00,nodeid,pk) values ('" + personIdList[j].ToString() + "' ,'" + this.nodeid + "',1)";
                log.WriteLoge("A01_node_r_sql:" + a01_node_r_sql);
                sqlList.Add(a01_node_r_sql);
            }

            log.WriteLoge("A01_node_r_sql数据插入结束");
            log.WriteLoge(@"GetPersonsInsertSql方法结束:");
            return sqlList;
		}
        /// <summary>
        /// 得到人员插入的SQL语句(先删后增)
        /// </summary>
        /// <returns></returns>
        public ArrayList GetPersonsInsertSqlForBeforeDelete(bool ruleflag, ref SendParaObj spo)
        {
            // rulehash and rulesort collect the rules actually used, per table code, and replace
            // RuleHash and ruleSort at the end. A later run with ruleflag false therefore reuses
            // this run's rules.
            Hashtable rulehash = new Hashtable();
            Hashtable rulesort = new Hashtable();
            log.WriteLoge(@"GetPersonsInsertSql方法开始:");
            if (this.InsertPersons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonsInsertSql方法得不到需要插入的人员，方法结束:");
                return new ArrayList();
            }
            // Two id forms are built from InsertPersons. For example, "a,b" gives pids
            // "Convert('a', 'System.Guid'),Convert('b', 'System.Guid')" for DataTable.Select, and
            // sids "a,b" for spo and the share delete.
            string[] Persons=InsertPersons.Split(',');
            string pids = "";
            string sids = "";
            if (InsertPersons != null && InsertPersons != "")
            {
                for (int i = 0; i < Persons.Length; i++)
                {
                    pids = pids + "Convert('" + Persons[i].ToString() + "', 'System.Guid'),";
                    sids = sids + Persons[i].ToString() + ",";
                }
                if (pids.IndexOf(',') > -1)
                {
                    pids = pids.Substring(0, pids.Length - 1);
                }
                if(sids.IndexOf(',')>-1)
                    sids=sids.Substring(0,sids.Length-1);
            }
			ArrayList sqlList = new ArrayList();
            // Shared packages skip A01 entirely, so neither the missing-file check nor the A01
            // inserts apply to them.
            if (!flagShare)
            {
                if (System.IO.File.Exists(this.forderPath + "\\A01.xml"))
                {
                    DataSet dataSet = new DataSet();
                    dataSet.ReadXml(this.forderPath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);
                    DataTable dataTable = dataSet.Tables[0];
                    // Non-share inserts report a01 as 增加 for sids.
                    spo.Addtable(new tableSendObj(sids, "a01", EnumCommon.HandleTypes.增加));
                    DataRow[] personRows = dataTable.Select("A00 in (" + pids + ")");
                    ImportNewRule importNewRuleInfo;
                    // ruleflag true loads the A01 rule from the package folder, using the
                    // three-argument ImportNewRule that also takes the folder. False builds it
                    // from the hashtables stored on the instance.
                    if (ruleflag)
                    {
                        ImportRule importRuleInfo = new ImportRule(this.forderPath, "A01");
                        importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, "A01", this.forderPath);
                    }
                    else
                    {
                        importNewRuleInfo = new ImportNewRule(this.RuleHash, this.RuleSort, this.typeHash, "A01");
                    }
                    // Hashtable.Add throws on a duplicate key. This A01 entry is added once,
                    // outside any try, before the per-table loop adds its own keys.
                    rulehash.Add("A01", importNewRuleInfo.InsertRule);
                    rulesort.Add("A01", GetArraySerialization(importNewRuleInfo.InsertSort, importNewRuleInfo.SortType));
                    string insertSql = "";
                    log.WriteLoge("插入语句规则:A01 ； SQL:" + importNewRuleInfo.InsertRule);
                    for (int j = 0; j < personRows.Length; j++)
                    {
                        insertSql = importNewRuleInfo.InsertRule;
                        for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                        {
                            if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0106")
                            {
                                if (personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim().Length != 0)
                                {
                                    string photoFileName = personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim();
                                    if (photoFileName.IndexOf("\\") != -1)
                                    {
                                        photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("\\") + 1);
                                    }
                                    if (photoFileName.IndexOf("/") != -1)
                                    {
                                        photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("/") + 1);
                                    }
                                    insertSql = insertSql.Replace("{BJXA0106}", "'" + EscapeSql(photoFileName) + "'");
                                }
                            }
                            // The bjxa0198 token is set to 2 before ReplaceSql handles that
                            // column, so rows inserted here always carry 2 whatever the file says.
                            if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0198")
                            {
                                insertSql = insertSql.Replace("{BJXA0198}", "2");
                            }
                            ImportRule.ReplaceSql(ref insertSql, personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                        }
                        sqlList.Add(insertSql);
                        log.WriteLoge("SQL=:" + insertSql);
                    }
                }
                else
                {
                    log.WriteLoge("没有找到信息集(A01)对应的文件");
                    throw new Exception("没有找到信息集A01对应的文件");
                }
            }
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                // A01 is skipped here in both modes, because it was handled above or deliberately
                // left out for shares.
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    //热点人员不需要处理
                    if (flagShare)
                    {
                        // For shares, only GrpCod "C" tables are processed; others get no delete,
                        // insert or spo entry.
                        InfsetDefine dTable = new InfsetDefine(tableNames[j].ToString());
                        if (dTable.GrpCod != "C")
                            continue;
                        //集中需要删除先删后增的
                        if (sids.Trim().Length > 0)
                        {
                            // A single delete covers every id. For example, sids "a,b" becomes
                            // "where a00 in ('a','b')".
                            sqlList.Add("delete from " + tableNames[j].ToString() + " where a00  in ('" + sids.Replace(",", "','") + "')");
                        }
                    }
                    // iscc is computed here but the spo choice below asks a new ImportNewRule
                    // instead.
                    bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                    try
                    {
                        if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                        {
                            DataSet dataSet = new DataSet();
                            dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            DataTable dataTable = dataSet.Tables[0];
                            // pids must be non-empty here; the early return above guarantees that
                            // InsertPersons is not blank.
                            DataRow[] personRows = dataTable.Select("A00 in (" + pids + ")");
                            ImportNewRule importNewRuleInfo;
                            if (ruleflag)
                            {
                                ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                                importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            }
                            else
                            {
                                importNewRuleInfo = new ImportNewRule(this.RuleHash, this.RuleSort, this.typeHash, tableNames[j].ToUpper());
                            }
                            // A table listed twice in tblName makes this Add throw inside the try,
                            // so the second occurrence is logged and skipped.
                            rulehash.Add(tableNames[j].ToUpper(), importNewRuleInfo.InsertRule);
                            rulesort.Add(tableNames[j].ToUpper(), GetArraySerialization(importNewRuleInfo.InsertSort, importNewRuleInfo.SortType));
                            string insertSql = "";
                            log.WriteLoge("插入语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.InsertRule);

                            // Tables that the new ImportNewRule reports through checkMoreTable get
                            // one 更新 entry. Others get a 删除 entry followed by a 修改 entry, in that
                            // order.
                            if (new ImportNewRule().checkMoreTable(tableNames[j].ToUpper()))
                            {
                                spo.Addtable(new tableSendObj(sids, tableNames[j].ToString(), EnumCommon.HandleTypes.更新));
                            }
                            else
                            {
                                tableSendObj sendTable = new tableSendObj(sids, tableNames[j].ToString(), EnumCommon.HandleTypes.删除);
                                spo.Addtable(sendTable);
                                sendTable = new tableSendObj(sids, tableNames[j].ToString(), EnumCommon.HandleTypes.修改);
                                spo.Addtable(sendTable);
                            }

                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                insertSql = importNewRuleInfo.InsertRule;
                                for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                                {
                                    ImportRule.ReplaceSql(ref insertSql, personRows[j2][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                                }
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }

                                sqlList.Add(insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                                log.WriteLoge("SQL=:" + insertSql);
                            }
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }
                    }
                    catch
                    {
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }
                }
            }
            // These assignments replace the instance's tables with the ones built in this call,
            // dropping any rules the caller passed in.
            this.RuleHash = rulehash;
            this.ruleSort = rulesort;
            log.WriteLoge("A01_node_r数据插入开始");
            // Non-share imports report A01_node_r 增加 and add a node link for each id, checked only
            // by a00 as in the other simple variants.
            if (!flagShare)
            {
                tableSendObj tbl_a01 = new tableSendObj(sids, "A01_node_r", EnumCommon.HandleTypes.增加);
                spo.Addtable(tbl_a01);
                string[] personIdList = InsertPersons.Split(',');
                string a01_node_r_sql = "";
                for (int j = 0; j < personIdList.Length; j++)
                {
                    a01_node_r_sql = "if not EXISTS (select * from a01_node_r where a00 ='" + personIdList[j].ToString() + "'  )  insert into a01_node_r(a00,nodeid,pk) values ('" + personIdList[j].ToString() + "' ,'" + this.nodeid + "',1)";
                    log.WriteLoge("A01_node_r_sql:" + a01_node_r_sql);
                    sqlList.Add(a01_node_r_sql);
                }
            }
            else
            {
                log.WriteLoge("共享人员不更新a01_node_r");
            }
            log.WriteLoge("A01_node_r_sql数据插入结束");
            log.WriteLoge(@"GetPersonsInsertSql方法结束:");
            return sqlList;
        }
        /// <summary>
        /// 得到人员插入的SQL语句(先删后增)
        /// </summary>
        /// <returns></returns>
        public ArrayList GetPersonsInsertSqlForBeforeDelete(bool ruleflag)
        {
            // Variant without spo. It emits no deletes and ignores flagShare, so A01 and every
            // listed table are inserted on top of existing rows. RuleHash and ruleSort are still
            // replaced at the end.
            Hashtable rulehash = new Hashtable();
            Hashtable rulesort = new Hashtable();
            log.WriteLoge(@"GetPersonsInsertSql方法开始:");
            if (this.InsertPersons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonsInsertSql方法得不到需要插入的人员，方法结束:");
                return new ArrayList();
            }
            // allPersons holds the ids without the Convert wrapping, with its trailing comma
            // removed.
            string allPersons = "";
            ArrayList sqlList = new ArrayList();
            // A missing A01.xml throws here, before any rule is recorded.
            if (System.IO.File.Exists(this.forderPath + "\\A01.xml"))
            {
                DataSet dataSet = new DataSet();
                dataSet.ReadXml(this.forderPath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);
                System.Data.DataTable d01Table = dataSet.Tables[0];
                string[] Persons = InsertPersons.Split(',');
                string pids = "";
                if (InsertPersons != null && InsertPersons != "")
                {
                    for (int i1 = 0; i1 < Persons.Length; i1++)
                    {
                        pids = pids + "Convert('" + Persons[i1].ToString() + "', 'System.Guid'),";
                        allPersons = allPersons + Persons[i1].ToString() + ",";
                    }
                    if (pids.IndexOf(',') > -1)
                    {
                        pids = pids.Substring(0, pids.Length - 1);
                    }
                    if (allPersons.IndexOf(',') > -1)
                        allPersons = allPersons.Substring(0, allPersons.Length - 1);
                }
                tableSendObj sendTable = new tableSendObj(allPersons, "a01", EnumCommon.HandleTypes.增加);
                System.Data.DataRow[] personRows = d01Table.Select("A00 in (" + pids + ")");
                ImportNewRule importNewRuleInfo;
                // ruleflag chooses between package-folder rules and the stored hashtables, as in
                // the spo overload.
                if (ruleflag)
                {
                    ImportRule importRuleInfo = new ImportRule(this.forderPath, "A01");
                    importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, "A01", this.forderPath);
                }
                else
                {
                    importNewRuleInfo = new ImportNewRule(this.RuleHash, this.RuleSort, this.typeHash, "A01");
                }
                rulehash.Add("A01", importNewRuleInfo.InsertRule);
                rulesort.Add("A01", GetArraySerialization(importNewRuleInfo.InsertSort, importNewRuleInfo.SortType));
                string insertSql = "";
                log.WriteLoge("插入语句规则:A01 ； SQL:" + importNewRuleInfo.InsertRule);
                for (int j = 0; j < personRows.Length; j++)
                {
                    insertSql = importNewRuleInfo.InsertRule;
                    for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                    {
                        if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0106")
                        {
                            if (personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim().Length != 0)
                            {
                                string photoFileName = personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim();
                                if (photoFileName.IndexOf("\\") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("\\") + 1);
                                }
                                if (photoFileName.IndexOf("/") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("/") + 1);
                                }
                                insertSql = insertSql.Replace("{BJXA0106}", "'" + EscapeSql(photoFileName) + "'");
                            }
                        }
                        if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0198")
                        {
                            insertSql = insertSql.Replace("{BJXA0198}", "2");
                        }
                        ImportRule.ReplaceSql(ref insertSql, personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                    }
                    sqlList.Add(insertSql);
                    log.WriteLoge("SQL=:" + insertSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)对应的文件");
                throw new Exception("没有找到信息集A01对应的文件");
            }

            // Each listed table other than A01 is read from its own file. Rows go in with no prior
            // delete, whatever checkMoreTable reports.
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                    string[] personIds = InsertPersons.Split(',');
                    try
                    {
                        if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                        {
                            DataSet dataSet = new DataSet();
                            dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            DataTable dataTable = dataSet.Tables[0];
                            string personGuids = "";
                            if (InsertPersons != null && InsertPersons != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            ImportNewRule importNewRuleInfo;
                            if (ruleflag)
                            {
                                ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                                importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            }
                            else
                            {
                                importNewRuleInfo = new ImportNewRule(this.RuleHash, this.RuleSort, this.typeHash, tableNames[j].ToUpper());
                            }
                            // A duplicate table code throws inside the try and is logged; the rule
                            // recorded first is kept.
                            rulehash.Add(tableNames[j].ToUpper(), importNewRuleInfo.InsertRule);
                            rulesort.Add(tableNames[j].ToUpper(), GetArraySerialization(importNewRuleInfo.InsertSort, importNewRuleInfo.SortType));
                            string insertSql = "";
                            log.WriteLoge("插入语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.InsertRule);

                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                insertSql = importNewRuleInfo.InsertRule;
                                for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                                {

                                    ImportRule.ReplaceSql(ref insertSql, personRows[j2][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                                }
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }

                                sqlList.Add(insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }

                                log.WriteLoge("SQL=:" + insertSql);
                            }

                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }
                    }
                    catch
                    {
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }
                }
            }
            // Only rules that were actually loaded appear in the new tables. A table whose file
            // was missing is absent from them.
            this.RuleHash = rulehash;
            this.ruleSort = rulesort;
            log.WriteLoge("A01_node_r数据插入开始");
            tableSendObj tbl_a01 = new tableSendObj(allPersons, "A01_node_r", EnumCommon.HandleTypes.增加);
            string[] personIdList = InsertPersons.Split(',');
            string a01_node_r_sql = "";
            for (int j = 0; j < personIdList.Length; j++)
            {
                // The node link check ignores nodeid, so an existing link to any node suppresses
                // the insert.
                a01_node_r_sql = "if not EXISTS (select * from a01_node_r where a00 ='" + personIdList[j].ToString() + "'  )  insert into a01_node_r(a00,nodeid,pk) values ('" + personIdList[j].ToString() + "' ,'" + this.nodeid + "',1)";
                log.WriteLoge("A01_node_r_sql:" + a01_node_r_sql);
                sqlList.Add(a01_node_r_sql);
            }
            log.WriteLoge("A01_node_r_sql数据插入结束");
            log.WriteLoge(@"GetPersonsInsertSql方法结束:");
            return sqlList;
        }
        /// <summary>
		/// 得到人员插入的SQL语句
		/// </summary>
		/// <returns></returns>
		public ArrayList GetPersonsInsertSql(string InsertPerson)
		{
			// Works on the id list passed in rather than InsertPersons, and emits no deletes and
			// no spo entries. GetPersonDeleteThenUpdate supplies the a01 deletes before calling
			// it.
			log.WriteLoge(@"GetPersonsInsertSql方法开始:");
			if (InsertPerson.Trim().Length == 0)
			{
				log.WriteLoge(@"GetPersonsInsertSql方法得不到需要插入的人员，方法结束:");
				return new ArrayList();
			}
			ArrayList sqlList = new ArrayList();
			DataSet dataSet = null;
			DataTable dataTable = null;
            // A missing A01.xml throws, and that exception also reaches
            // GetPersonDeleteThenUpdate's caller.
            if (System.IO.File.Exists(this.forderPath + "\\A01.xml"))
            {
                dataSet = new DataSet();
                dataSet.ReadXml(this.forderPath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);
                dataTable = dataSet.Tables[0];
                string[] personIds = InsertPerson.Split(',');
                string personGuids = "";
                if (InsertPerson != null && InsertPerson != "")
                {
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                    }
                    if (personGuids.IndexOf(',') > -1)
                    {
                        personGuids = personGuids.Substring(0, personGuids.Length - 1);
                    }
                }
                DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                ImportRule importRuleInfo = new ImportRule(this.forderPath, "A01");
                ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, "A01");
                string insertSql = "";
                log.WriteLoge("插入语句规则:A01 ； SQL:" + importNewRuleInfo.InsertRule);
                for (int j = 0; j < personRows.Length; j++)
                {
                    insertSql = importNewRuleInfo.InsertRule;
                    for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                    {
                        if (importNewRuleInfo.InsertSort[k].ToString().ToUpper() == "BJXA0106")
                        {
                            if (personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim().Length != 0)
                            {
                                string photoFileName = personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString().Trim();
                                if (photoFileName.IndexOf("\\") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("\\") + 1);
                                }
                                if (photoFileName.IndexOf("/") != -1)
                                {
                                    photoFileName = photoFileName.Substring(photoFileName.LastIndexOf("/") + 1);
                                }
                                insertSql = insertSql.Replace("{BJXA0106}", "'" + EscapeSql(photoFileName) + "'");
                            }
                        }
                        ImportRule.ReplaceSql(ref insertSql, personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                    }
                    sqlList.Add(insertSql);
                    log.WriteLoge("SQL=:" + insertSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)对应的文件");
                throw new Exception("没有找到信息集A01对应的文件");
            }
            // Other tables are appended in tblName order and filled with InsertRule, with A02
            // wrapped in the trigger pair.
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                    string[] personIds = InsertPerson.Split(',');
                    try
                    {
                        if (File.Exists(forderPath + "\\" + tableNames[j].ToUpper() + ".xml"))
                        {
                            dataSet = new DataSet();
                            dataSet.ReadXml(forderPath + "\\" + tableNames[j].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            dataTable = dataSet.Tables[0];
                            string personGuids = "";
                            if (InsertPerson != null && InsertPerson != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            ImportRule importRuleInfo = new ImportRule(this.forderPath, tableNames[j].ToUpper());
                            ImportNewRule importNewRuleInfo = new ImportNewRule(importRuleInfo.RuleTable, tableNames[j].ToUpper());
                            string insertSql = "";
                            log.WriteLoge("插入语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.InsertRule);
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                insertSql = importNewRuleInfo.InsertRule;
                                for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                                {

                                    ImportRule.ReplaceSql(ref insertSql, personRows[j2][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                                }
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                sqlList.Add(insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    sqlList.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                                log.WriteLoge("SQL=:" + insertSql);
                            }
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }
                    }
                    catch
                    {
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }

                }
            }
            log.WriteLoge("A01_node_r数据插入开始");
            string[] personIdList = InsertPerson.Split(',');
            string a01_node_r_sql = "";
            for (int j = 0; j < personIdList.Length; j++)
            {
                // Each id in the argument, blank entries included, gets a link checked only by
                // a00.
                a01_node_r_sql = "if not EXISTS (select * from a01_node_r where a00 ='" + personIdList[j].ToString() + "'  )  insert into a01_node_r(a00,nodeid,pk) values ('" + personIdList[j].ToString() + "' ,'" + this.nodeid + "',1)";
                log.WriteLoge("A01_node_r_sql:" + a01_node_r_sql);
                sqlList.Add(a01_node_r_sql);
            }
            log.WriteLoge("A01_node_r_sql数据插入结束");
            log.WriteLoge(@"GetPersonsInsertSql方法结束:");
            return sqlList;
		}
		/// <summary>
		/// 处理授权人员干部身份信息
		/// </summary>
		/// <returns></returns>
        public ArrayList GetPersonJB01JB03Sql(string haveglcs, string havegbsf, ref SendParaObj spo)
        {
            // Builds the A01_JB01_R and A01_JB03_R code rows from A01_Agent.xml for everyone in
            // Persons plus InsertPersons. The flags must be exactly "true" to emit inserts and spo
            // entries, while the deletes and the bjxa0110 update are always emitted.
            log.WriteLoge(@"GetPersonJB01JB03Sql方法开始:");
            // Null lists are normalised to empty strings so the Trim checks below cannot throw.
            if (Persons == null) Persons = "";
            if (InsertPersons == null) InsertPersons = "";
            if (Persons.Trim().Length == 0 && InsertPersons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonJB01JB03Sql方法得不到需要更新的人员，方法结束");
                return new ArrayList();
            }
            ArrayList sqlList = new ArrayList();
            if (System.IO.File.Exists(this.forderPath + "\\A01_Agent.xml"))
            {
                DataSet dataSet = new DataSet();
                dataSet.ReadXml(this.forderPath + "\\A01_Agent.xml", System.Data.XmlReadMode.ReadSchema);
                DataTable dataTable = dataSet.Tables[0];
                // Persons is rewritten on the instance, so later calls see the merged list. For
                // example, "a" and "b" give "a,b", and "a" with an empty InsertPersons gives "a,"
                // which the next step trims to "a".
                Persons = Persons == "" ? InsertPersons : Persons + "," + InsertPersons;
                // Only one trailing comma is removed; a list that was already empty stays empty.
                if (Persons.IndexOf(",") > -1 && Persons.EndsWith(","))
                {
                    Persons = Persons.Substring(0, Persons.Length - 1);
                }
                {
                    string[] personIds = Persons.Split(',');
                    string personGuids = "";
                    if (Persons != null && Persons != "")
                    {
                        for (int l = 0; l < personIds.Length; l++)
                        {
                            personGuids = personGuids + "Convert('" + personIds[l].ToString() + "', 'System.Guid'),";
                        }
                        if (personGuids.IndexOf(',') > -1)
                        {
                            personGuids = personGuids.Substring(0, personGuids.Length - 1);
                        }
                    }
                    // Agent rows are matched by their 编码 column, not by A00. Ids missing from the
                    // agent file produce nothing.
                    DataRow[] personRows = dataTable.Select("[编码] in (" + personGuids + ")");
                    int personCount = personRows.Length;
                    log.WriteLoge("A01_JB01_R数据插入开始");
                    string sql = "";
                    string sql3 = "";
                    for (int i = 0; i < personCount; i++)
                    {
                        // The office codes are separated by '|'. An empty field splits into one
                        // empty string, so that person gets one row with an empty dmcod when
                        // haveglcs is "true".
                        string[] arr = personRows[i]["人员所属管理处室代码"].ToString().Split('|');
                        // The delete for this person and node is emitted even when haveglcs is not
                        // "true", in which case the person's existing JB01 rows for this node are
                        // removed and none are inserted.
                        sql3 = "delete from A01_JB01_R where a00 ='" + personRows[i]["编码"].ToString() + "' and nodeid='" + nodeid + "'";
                        log.WriteLoge("A01_jb01_r_delete_sql:" + sql3);
                        sqlList.Add(sql3);
                        for (int j = 0; j < arr.Length; j++)
                        {
                            // The EXISTS guard keeps an identical person, code and node row from
                            // being inserted twice within one list.
                            sql = "if Not EXISTS (select * from A01_JB01_R where dmcod='" + EscapeSql(arr[j]) + "' and a00 ='" + personRows[i]["编码"].ToString() + "' and nodeid='" + nodeid + "')  begin insert into A01_JB01_R(RID,a00,dmcod,nodeid) values (newid(),'" + personRows[i]["编码"].ToString() + "','" + EscapeSql(arr[j]) + "'  ,'" + nodeid + "') end";
                            if (haveglcs == "true")
                            {
                                log.WriteLoge("A01_jb01_r_sql:" + sql);
                                sqlList.Add(sql);
                            }
                        }
                    }
                    // spo hears about A01_JB01_R only when the office codes were actually written.
                    if (haveglcs == "true")
                    {
                        tableSendObj tblA01JB01R = new tableSendObj(Persons, "A01_JB01_R", EnumCommon.HandleTypes.修改);
                        spo.Addtable(tblA01JB01R);
                    }
                    log.WriteLoge("A01_JB01_R数据插入结束");
                    log.WriteLoge("A01_JB03_R数据插入开始");
                    string sqa12 = "";
                    string sqa03 = "";
                    for (int i = 0; i < personCount; i++)
                    {
                        // The JB03 delete is also unconditional, so havegbsf other than "true"
                        // leaves this node's JB03 rows empty for these people.
                        sqa12 = "delete from A01_JB03_R where a00 ='" + personRows[i]["编码"].ToString() + "' and nodeid='" + nodeid + "'";
                        log.WriteLoge("A01_jb03_r_delete_sql:" + sqa12);
                        sqlList.Add(sqa12);
                        // The category codes are separated by '|'. For example, "01|03" gives two
                        // A01_JB03_R rows here and the bjxa0110 value "01,03" below.
                        string dm = personRows[i]["人员管理分类代码"] + "";
                        string[] arr = dm.Split('|');
                        for (int j = 0; j < arr.Length; j++)
                        {
                            sqa03 = "insert into A01_JB03_R(RID,a00,dmcod,nodeid) values (newid(),'" + personRows[i]["编码"].ToString() + "','" + EscapeSql(arr[j]) + "' ,'" + nodeid + "')";
                            if (havegbsf == "true")
                            {
                                log.WriteLoge("A01_jb03_r_insert_sql:" + sqa03);
                                sqlList.Add(sqa03);
                            }
                        }
                        //新增需要同步更新a01_jb03_r后更新a01的bjxa0110
                        dm = dm.Replace("|", ",");
                        // bjxa0110 is always updated to the comma form of the codes, whatever
                        // havegbsf says, so A01 can list codes that A01_JB03_R no longer holds.
                        sqa03 = "update a01 set bjxa0110='" + EscapeSql(dm) + "' where a00 ='" + personRows[i]["编码"].ToString() + "'";
                        log.WriteLoge("A01_jb03_r_delete_sql:" + sqa12);
                        sqlList.Add(sqa03);
                    }
                    log.WriteLoge("A01_JB03_R数据插入结束");

                    // spo gets a 删除 entry then an 增加 entry for A01_JB03_R, both for the merged
                    // Persons list.
                    if (havegbsf == "true")
                    {
                        tableSendObj tblA01JB01R = new tableSendObj(Persons, "A01_JB03_R", EnumCommon.HandleTypes.删除);
                        spo.Addtable(tblA01JB01R);
                        tableSendObj tblA01JB031 = new tableSendObj(Persons, "A01_JB03_R", EnumCommon.HandleTypes.增加);
                        spo.Addtable(tblA01JB031);
                    }
                }
            }
            log.WriteLoge(@"GetPersonJB01JB03Sql方法结束:");
            return sqlList;
        }
        public ArrayList GetPersonJB01JB03Sql(string haveglcs, string havegbsf)
        {
            // Same as the spo overload without the spo entries. The JB01 insert is logged even
            // when haveglcs keeps it out of the list.
            log.WriteLoge(@"GetPersonJB01JB03Sql方法开始:");
            if (Persons == null) Persons = "";
            if (InsertPersons == null) InsertPersons = "";
            if (Persons.Trim().Length == 0 && InsertPersons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonJB01JB03Sql方法得不到需要更新的人员，方法结束");
                return new ArrayList();
            }
            ArrayList sqlList = new ArrayList();
            if (System.IO.File.Exists(this.forderPath + "\\A01_Agent.xml"))
            {
                DataSet dataSet = new DataSet();
                dataSet.ReadXml(this.forderPath + "\\A01_Agent.xml", System.Data.XmlReadMode.ReadSchema);
                DataTable dataTable = dataSet.Tables[0];
                Persons = Persons == "" ? InsertPersons : Persons + "," + InsertPersons;
                if (Persons.IndexOf(",") > -1 && Persons.EndsWith(","))
                {
                    Persons = Persons.Substring(0, Persons.Length - 1);
                }
                {
                    string[] personIds = Persons.Split(',');
                    string personGuids = "";
                    if (Persons != null && Persons != "")
                    {
                        for (int l = 0; l < personIds.Length; l++)
                        {
                            personGuids = personGuids + "Convert('" + personIds[l].ToString() + "', 'System.Guid'),";
                        }
                        if (personGuids.IndexOf(',') > -1)
                        {
                            personGuids = personGuids.Substring(0, personGuids.Length - 1);
                        }
                    }
                    DataRow[] personRows = dataTable.Select("[编码] in (" + personGuids + ")");
                    int personCount = personRows.Length;
                    log.WriteLoge("A01_JB01_R数据插入开始");
                    string sql = "";
                    string sql3 = "";
                    for (int i = 0; i < personCount; i++)
                    {
                        string[] arr = personRows[i]["人员所属管理处室代码"].ToString().Split('|');
                        sql3 = "delete from A01_JB01_R where a00 ='" + personRows[i]["编码"].ToString() + "' and nodeid='" + nodeid + "'";
                        log.WriteLoge("A01_jb01_r_delete_sql:" + sql3);
                        sqlList.Add(sql3);
                        for (int j = 0; j < arr.Length; j++)
                        {
                            string wei_ge = EscapeSql(arr[j]);//机构岗位代码
                            string a00 = personRows[i]["编码"] + "";//人员编码
                            // Apart from its guard, the statement matches the spo overload's JB01
                            // insert: an existing row for the same code, person and node
                            // suppresses the insert.
                            sql = "if Not EXISTS (select * from A01_JB01_R where dmcod='" + wei_ge + "' and a00 ='" + a00 + "' and nodeid='" + nodeid + "') " +
                                " begin " +
                                " insert into A01_JB01_R(RID,a00,dmcod,nodeid) values (newid(),'" + personRows[i]["编码"].ToString() +"','"+ wei_ge + "'  ,'" + nodeid + "')"+
                                " end ";
                            log.WriteLoge("A01_jb01_r_sql:" + sql);
                            if (haveglcs == "true")
                            {
                                sqlList.Add(sql);
                            }
                        }
                    }
                    log.WriteLoge("A01_JB01_R数据插入结束");
                    log.WriteLoge("A01_JB03_R数据插入开始");
                    string sqa12 = "";
                    string sqa03 = "";
                    for (int i = 0; i < personCount; i++)
                    {
                        // Deletes and the bjxa0110 update are emitted for every matched person
                        // regardless of havegbsf.
                        sqa12 = "delete from A01_JB03_R where a00 ='" + personRows[i]["编码"].ToString() + "' and nodeid='" + nodeid + "'";
                        log.WriteLoge("A01_jb03_r_delete_sql:" + sqa12);
                        sqlList.Add(sqa12);
                        string dm = personRows[i]["人员管理分类代码"] + "";
                        string[] arr = dm.Split('|');
                        for (int j = 0; j < arr.Length; j++)
                        {
                            sqa03 = "insert into A01_JB03_R(RID,a00,dmcod,nodeid) values (newid(),'" + personRows[i]["编码"].ToString() + "','" + EscapeSql(arr[j]) + "' ,'" + nodeid + "')";
                            if (havegbsf == "true")
                            {
                                log.WriteLoge("A01_jb03_r_insert_sql:" + sqa03);
                                sqlList.Add(sqa03);
                            }
                        }
                        //新增需要同步更新a01_jb03_r后更新a01的bjxa0110
                        dm = dm.Replace("|", ",");
                        sqa03 = "update a01 set bjxa0110='" + EscapeSql(dm) + "' where a00 ='" + personRows[i]["编码"].ToString() + "'";
                        log.WriteLoge("A01_jb03_r_delete_sql:" + sqa12);
                        sqlList.Add(sqa03);
                    }
                    log.WriteLoge("A01_JB03_R数据插入结束");
                }
            }
            log.WriteLoge(@"GetPersonJB01JB03Sql方法结束:");
            return sqlList;
        }
        
        /// <summary>
        /// 拼接数组中内容
        /// </summary>
        /// <param name="insertarr">插入数组，键 列名  值 列名对应的类型</param>
        /// <param name="typesort">类型数组 键 列名 值 列名对应插入时需要使用的类型</param>
        /// <returns></returns>
        private string GetArraySerialization(ArrayList insertarr, Hashtable typesort)
        {
            // Produces "column=type" pairs in the column order of insertarr. For example, columns
            // a01 and a0101 with types T1 and T2 give "a01=T1,a0101=T2,", which is then handed to
            // CommonsMethod.GetLastSignDelete with ",".
            string serialized = "";
            for (int i = 0; i < insertarr.Count; i++)
            {
                // The type is looked up with the upper-cased column name. A column with no entry
                // makes ToString throw, and inside GetPersonsInsertSqlForBeforeDelete that ends
                // the table's processing.
                serialized = serialized + insertarr[i].ToString() + "=" + typesort[insertarr[i].ToString().ToUpper()].ToString() + ",";
            }
            serialized = CommonsMethod.GetLastSignDelete(serialized, ",");
            return serialized;
        }
		/// <summary>
		/// 照片导入
		/// </summary>
		/// <returns></returns>
		public bool PicOptions(string persons, WriteLog log)
		{
			// Any non-null reviewID in the session skips photo import entirely and reports
			// success. The similar check in GetPersonUpdateSql also requires the value to be
			// non-empty.
			if (HttpContext.Current != null && HttpContext.Current.Session["reviewID"] != null)
			{
				log.WriteLoge("数据比对，不更照片");
				return true;
			}
			log.WriteLoge("照片导入开始");
			ArrayList copiedPicPaths = new ArrayList();
			try
			{
				// A blank list returns true with nothing copied. A null list throws here and is
				// handled by the outer catch, which also returns true.
				if (persons.Trim().Length == 0)
				{
					return true;
				}
                //存放登记照片的相对路径
                string picPath = SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
				//导入包的目录
				string forderPathTemp = this.forderPath + "\\";

                // The pack counts as the official kind when ConfigFile.xml's first row has a
                // SystemID equal to either listed code. Any error reading the file, or a missing
                // file, gives false.
                string[] systemIDS = { "2000", "1011" };
                bool IsOfficialPack = false;
                try
                {
                    if (System.IO.File.Exists(forderPathTemp + "ConfigFile.xml"))
                    {
                        DataSet ds = new DataSet();
                        ds.ReadXml(forderPathTemp + "ConfigFile.xml");
                        for (int i = 0; i < systemIDS.Length; i++)
                        {
                            if (ds.Tables[0].Rows[0]["SystemID"].ToString() == systemIDS[i].ToString())
                            {
                                IsOfficialPack = true;
                            }
                        }
                    }
                    else
                    {
                        IsOfficialPack = false;
                    }
                }
                catch
                {
                    IsOfficialPack = false;
                }
                log.WriteLoge("判断是否是本公司的包:" + IsOfficialPack.ToString());
				//存放登记照片的绝对路径
                string allPicPath = Constant.AppPath + picPath;
                // Official packs copy every file from the pic subfolder, overwriting same-named
                // files, and then call NormalizePicName to rename them. Copy errors are logged;
                // these copies are not recorded in copiedPicPaths, so the outer rollback never
                // removes them.
                if (IsOfficialPack)
                {
                    forderPathTemp += "pic\\";
                    DirectoryInfo infoTemp = new DirectoryInfo(forderPathTemp);
                    // GetFiles throws when the pic folder is missing, and the outer catch then
                    // returns true.
                    FileInfo[] files = infoTemp.GetFiles();
                    try
                    {
                        for (int i = 0; i < files.Length; i++)
                        {
                            files[i].CopyTo(allPicPath + "\\" + files[i].Name, true);
                        }
                        //导入之后需要规范化命名
                        NormalizePicName(persons, log);
                    }
                    catch (Exception exc)
                    {
                        log.WriteLoge("照片导入出错:" + exc.Message);
                    }
                }
                else
                {
                    // Other packs take the photo path from each person's BJXA0106 column in
                    // A01.xml, relative to the package folder.
                    DirectoryInfo info = new DirectoryInfo(forderPathTemp);
                    string A01FilePath = this.forderPath + "\\A01.xml";
                    DataSet ds = new DataSet();

                    ds.ReadXml(A01FilePath, XmlReadMode.ReadSchema);
                    System.Data.DataTable a01 = ds.Tables[0];

                    string[] personIDs = persons.Split(',');
                    string personsTemp = "";
                    if (persons != null && persons != "")
                    {
                        for (int i = 0; i < personIDs.Length; i++)
                        {
                            if (personIDs[i].ToString().Trim().Length != 0)
                            {
                                personsTemp = personsTemp + "Convert('" + personIDs[i].ToString() + "', 'System.Guid'),";
                            }
                        }
                        if (personsTemp.IndexOf(',') > -1)
                        {
                            personsTemp = personsTemp.Substring(0, personsTemp.Length - 1);
                        }
                    }
                    //数据比对的照片导入
                    if (System.Web.HttpContext.Current.Session["dsXMLData"] != null)
                    {
                        personsTemp = string.Empty;
                        DataSet reviewResultDS = (DataSet)System.Web.HttpContext.Current.Session["dsXMLData"];
                        DataTable reviewResultTable = reviewResultDS.Tables["CompareResultTable"];
                        if (persons != null && persons != "")
                        {
                            for (int i = 0; i < personIDs.Length; i++)
                            {
                                if (personIDs[i].ToString().Trim().Length != 0)
                                {
                                    DataRow[] drArr = reviewResultTable.Select("NewA00 in ('" + personIDs[i] + "')");
                                    // drArr[0] throws when an id has no comparison row; the outer
                                    // catch then deletes the photos copied so far and still
                                    // returns true.
                                    personsTemp = personsTemp + "Convert('" + drArr[0]["OldA00"].ToString() + "', 'System.Guid'),";
                                }
                            }
                            if (personsTemp.IndexOf(',') > -1)
                            {
                                personsTemp = personsTemp.Substring(0, personsTemp.Length - 1);
                            }
                        }
                    }
                    // Blank ids were left out of the IN list above, so a list of only blanks makes
                    // personsTemp empty.
                    DataRow[] personRows = a01.Select("A00 in (" + personsTemp + ")");
                    for (int i = 0; i < personRows.Length; i++)
                    {
                        if (personRows[i]["BJXA0106"].ToString().Trim().Length > 0)
                        {
                            // A name that resolves outside the package folder, such as one
                            // starting with "..\", is skipped, as is a name whose file does not
                            // exist.
                            if (Path.GetFullPath(forderPathTemp + personRows[i]["BJXA0106"].ToString()).StartsWith(Path.GetFullPath(forderPathTemp), StringComparison.OrdinalIgnoreCase) && File.Exists(forderPathTemp + personRows[i]["BJXA0106"].ToString()))
                            {
                                log.WriteLoge("正在导入照片：" + forderPathTemp + personRows[i]["BJXA0106"].ToString());
                                FileInfo infoTemp = new FileInfo(forderPathTemp + personRows[i]["BJXA0106"].ToString());

                                File.Copy(forderPathTemp + personRows[i]["BJXA0106"].ToString(), allPicPath + "\\" + infoTemp.Name, true);
                                // Each copied target is recorded so the catch below can delete it
                                // if a later step fails.
                                copiedPicPaths.Add(allPicPath + "\\" + infoTemp.Name);
                            }
                        }
                    }
                }
				return true;
			}
			catch (Exception exc)
			{
				// The copied photos are deleted and true is returned anyway, so callers cannot
				// tell a failed import from a successful one by the result.
				log.WriteLoge("照片导入出错:" + exc.Message);
				for (int i = 0; i < copiedPicPaths.Count; i++)
				{
					File.Delete(copiedPicPaths[i].ToString());
				}
				return true;
			}
		}
		/// <summary>
		/// 照片文件名规范化
		/// </summary>
		/// <param name="persons"></param>
		/// <returns></returns>
		public bool NormalizePicName(string persons,WriteLog log)
		{
			// Gives each person's photo the name "{ID}.jpg" with the id upper-cased; for example,
			// id "ab12" becomes "{AB12}.jpg". It moves files from the package's pic folder and
			// runs its UPDATE statements at once, per person. Any exception stops the loop and
			// returns false, and persons already handled stay changed.
			try
			{
				//存放登记照片的相对路径
				string picPath = Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
				//存放登记照片的绝对路径
                string allPicPath = Constant.AppPath + picPath;
				//导入包的目录
				string forderPathTemp = this.forderPath+"\\pic";
				// Each entry is used twice: raw (upper-cased) for file names, and quote-doubled
				// for the SQL.
				string[] personIDList = persons.Split(',');
				string strSQL = "";
				string strBjxa0106 = "";
				foreach (string persontemp in personIDList)
				{
					// Quotes are doubled so the id can be placed in the quoted A00 literals below.
					string personKey = persontemp.Replace("'", "''");
					strSQL = "SELECT BJXA0106 FROM dbo.A01 WHERE A00='" + personKey + "'";
					// Reads the stored photo name from A01 before any file is touched, so it must
					// run after the A01 rows have been written.
					strBjxa0106 = DataSource.ExecuteScalar(strSQL).ToString();
					// A stored name that resolves outside the pic folder is replaced by an empty
					// string. Path.Combine then yields the folder itself, which File.Exists
					// reports as false, so the person falls into one of the no-package-file cases.
					if (!Path.GetFullPath(Path.Combine(forderPathTemp, strBjxa0106)).StartsWith(Path.GetFullPath(forderPathTemp + "\\"), StringComparison.OrdinalIgnoreCase))
						strBjxa0106 = "";
					// The four branches cover every combination of package file present or absent
					// and target "{ID}.jpg" present or absent, so exactly one of them runs for
					// each person.
					if (File.Exists(Path.Combine(forderPathTemp, strBjxa0106)) &&
						!File.Exists(Path.Combine(allPicPath, "{" + persontemp.ToUpper() + "}.jpg")))
					{
						strSQL = @"UPDATE dbo.A01 SET BJXA0106='{" + personKey.ToUpper() + @"}.jpg' WHERE A00='" + personKey + "'";
						DataSource.ExecuteNonQuery(strSQL);
                        File.Move(Path.Combine(forderPathTemp, strBjxa0106), Path.Combine(allPicPath, "{" + persontemp.ToUpper() + "}.jpg"));
					}
					else if (File.Exists(Path.Combine(forderPathTemp, strBjxa0106))
						&& File.Exists(Path.Combine(allPicPath, "{" + persontemp.ToUpper() + "}.jpg")))
					{
                        if (!File.Exists(allPicPath+"\\OldPic"))
                            Directory.CreateDirectory(allPicPath+"\\OldPic");
						// The tick count makes the archive name unique, so repeated imports for
						// one person never collide in OldPic.
						string ticks= System.DateTime.Now.Ticks.ToString();
                        log.WriteLoge("将本地文件：" + persontemp.ToUpper() + "}.jpg重命名为{" + persontemp.ToUpper() + "}_" + ticks + ".jpg");
                        // The existing photo is moved aside first, because File.Move fails when
                        // the target exists; only then can the package file take the "{ID}.jpg"
                        // name.
                        File.Move(Path.Combine(allPicPath, "{" + persontemp.ToUpper() + "}.jpg"), Path.Combine(allPicPath + "\\OldPic", "{" + persontemp.ToUpper() + "}_" + ticks + ".jpg"));
                        log.WriteLoge("将数据包文件：" + strBjxa0106 + "移动到本地文件");
                        File.Move(Path.Combine(forderPathTemp, strBjxa0106), Path.Combine(allPicPath, "{" + persontemp.ToUpper() + "}.jpg"));
						strSQL = @"UPDATE dbo.A01 SET BJXA0106='{" + personKey.ToUpper() + @"}.jpg' WHERE A00='" + personKey + "'";
						DataSource.ExecuteNonQuery(strSQL);
					}
					else if (!File.Exists(Path.Combine(forderPathTemp, strBjxa0106))
						&& File.Exists(Path.Combine(allPicPath, "{" + persontemp.ToUpper() + "}.jpg")))
					{
						// No package file, but a photo with the standard name already exists, so
						// only the A01 column is pointed at it.
						strSQL = @"UPDATE dbo.A01 SET BJXA0106='{" + personKey.ToUpper() + @"}.jpg' WHERE A00='" + personKey + "'";
						DataSource.ExecuteNonQuery(strSQL);
					}
					else if (!File.Exists(Path.Combine(forderPathTemp, strBjxa0106))
						&& !File.Exists(Path.Combine(allPicPath, "{" + persontemp.ToUpper() + "}.jpg")))
					{
						// With neither file present, BJXA0106 is cleared so A01 does not name a
						// missing photo.
						strSQL = @"UPDATE dbo.A01 SET BJXA0106='' WHERE A00='" + personKey + "'";
						DataSource.ExecuteNonQuery(strSQL);
					}
				}
			}
			catch (Exception ee)
			{
				// The message is logged and false is returned. The caller PicOptions ignores this
				// result.
				log.WriteLoge(ee.Message);
                log.WriteLoge("照片导入结束");
				return false;
			}
            log.WriteLoge("照片导入结束");
			return true;
		}
		/// <summary>
		/// 检查流动人员个数
		/// </summary>
		/// <param name="A01FilePath">人员文件路径</param>
		/// <returns></returns>
		public static int CheckLiuDong(string A01FilePath)
		{
			// Static, so it needs no instance or session. It reads the file with its schema and
			// counts rows in the first table.
			DataSet ds = new DataSet();
			ds.ReadXml(A01FilePath, XmlReadMode.ReadSchema);
			if (ds.Tables.Count > 0)
			{
				// Counts rows whose BJXA0111 equals 'P4'; a file without tables gives 0.
				return ds.Tables[0].Select("BJXA0111 = 'P4'").Length;
			}
			else return 0;
		}

        public string IsHouBeiLinXuanPerson
        {
            get { return _isHouBeiLinXuanPerson; }
            set { _isHouBeiLinXuanPerson = value; } 
        }
        #region Excel导入

        public ArrayList GetPersonUpdateSql4Excel(DataSet ds, ref SendParaObj spo)
        {
            // Excel counterpart of GetPersonUpdateSql(ref spo). Data comes from ds tables named by
            // table code, rules from the ImportNewRule objects in the session's htSQLRule keyed by
            // upper-cased code, and the other tables go through DealTableMethodByDeleteInsert.
            log.WriteLoge(@"得到更新人员的SQL语句，GetPersonUpdateSql4Excel方法开始:");
            if (this.Persons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonUpdateSql4Excel方法得不到需要更新的人员，方法结束");
                return new ArrayList();
            }
            ArrayList sqlList = new ArrayList();
            // The rules must already be in the session. Without them, htRule is null and reading
            // the A01 rule throws out of this method.
            Hashtable htRule = (Hashtable)HttpContext.Current.Session["htSQLRule"];

            if (ds.Tables["A01"] != null)
            {
                System.Data.DataTable a01Table = ds.Tables["A01"];
                string[] personIds = Persons.Split(',');

                string personGuids = "";
                if (Persons != null && Persons != "")
                {
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                    }
                    if (personGuids.IndexOf(',') > -1)
                    {
                        personGuids = personGuids.Substring(0, personGuids.Length - 1);
                    }
                }
                // spo gets A01 修改 and a01_node_r 增加, although this method emits no a01_node_r
                // statements.
                tableSendObj sendTable = new tableSendObj(Persons, "A01", EnumCommon.HandleTypes.修改);
                spo.Addtable(sendTable);
                sendTable = new tableSendObj(Persons, "a01_node_r", EnumCommon.HandleTypes.增加);
                spo.Addtable(sendTable);
                DataRow[] personRows = a01Table.Select("A00 in (" + personGuids + ")");
                // The A01 rule is used as stored, with no BJXA0106 handling, so photo names pass
                // through unchanged.
                ImportNewRule importNewRuleInfo = (ImportNewRule)htRule["A01"];
                log.WriteLoge("更新语句规则:A01 ； SQL:" + importNewRuleInfo.UpdateRule);
                string updateSql = "";
                for (int j = 0; j < personRows.Length; j++)
                {
                    updateSql = importNewRuleInfo.UpdateRule;
                    for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                    {

                        ImportRule.ReplaceSql(ref updateSql, personRows[j][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());

                    }
                    sqlList.Add(updateSql);
                    // bjxa0198 is always set to '1' here, regardless of systemID.
                    sqlList.Add("update a01 set bjxa0198='1' where a00 ='" + personRows[j]["A00"].ToString() + "'");
                    log.WriteLoge("SQL=:" + updateSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)");
            }

            // The other tables get their deletes, upserts and spo entries from the shared helper,
            // in tblName order.
            DealTableMethodByDeleteInsert(ds, Persons, ref spo, ref sqlList);

            log.WriteLoge(@"GetPersonsUpdateSql方法结束:");
            return sqlList;
        }
        /// <summary>
        /// 得到人员插入的SQL语句
        /// </summary>
        /// <returns></returns>
        public ArrayList GetPersonsInsertSql4Excel(DataSet ds, ref SendParaObj spo)
        {
            // Excel counterpart of the insert builder: A01 inserts from ds, the other tables
            // through DealTableMethodByDeleteInsert, then node links with bjxa0198 '1'.
            log.WriteLoge(@"得到新增人员的SQL语句，GetPersonsInsertSql4Excel方法开始:");
            if (this.InsertPersons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonsInsertSql4Excel方法得不到需要插入的人员，方法结束:");
                return new ArrayList();
            }
            ArrayList sqlList = new ArrayList();
            Hashtable htRule = (Hashtable)HttpContext.Current.Session["htSQLRule"];

            if (ds.Tables["A01"] != null)
            {
                System.Data.DataTable a01Table = ds.Tables["A01"];
                string[] personIds = InsertPersons.Split(',');
                string personGuids = "";
                if (InsertPersons != null && InsertPersons != "")
                {
                    for (int i = 0; i < personIds.Length; i++)
                    {
                        personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                    }
                    if (personGuids.IndexOf(',') > -1)
                    {
                        personGuids = personGuids.Substring(0, personGuids.Length - 1);
                    }
                }
                // A01 is reported to spo as 修改 for the insert list.
                spo.Addtable(new tableSendObj(InsertPersons, "A01", EnumCommon.HandleTypes.修改));

                DataRow[] personRows = a01Table.Select("A00 in (" + personGuids + ")");
                ImportNewRule importNewRuleInfo = (ImportNewRule)htRule["A01"];
                string insertSql = "";
                log.WriteLoge("插入语句规则:A01 ； SQL:" + importNewRuleInfo.InsertRule);
                for (int j = 0; j < personRows.Length; j++)
                {
                    insertSql = importNewRuleInfo.InsertRule;
                    for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                    {
                        ImportRule.ReplaceSql(ref insertSql, personRows[j][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                    }
                    sqlList.Add(insertSql);
                    log.WriteLoge("SQL=:" + insertSql);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(A01)");
                // A missing A01 table throws before any other table is handled.
                throw new Exception("没有找到信息集A01");
            }

            // Other tables are processed with InsertPersons, so checkMoreTable tables are cleared
            // and refilled and the others are upserted.
            DealTableMethodByDeleteInsert(ds, InsertPersons, ref spo, ref sqlList);

            log.WriteLoge("A01_node_r数据插入开始");
            tableSendObj tbl_a01 = new tableSendObj(InsertPersons, "a01_node_r", EnumCommon.HandleTypes.增加);
            spo.Addtable(tbl_a01);
            string[] personIdList = InsertPersons.Split(',');
            string a01_node_r_sql = "";
            for (int j = 0; j < personIdList.Length; j++)
            {
                // The link check uses only a00, and the bjxa0198 update is emitted after each
                // link.
                a01_node_r_sql = "if not EXISTS (select * from a01_node_r where a00 ='" + personIdList[j].ToString() + "'  )  insert into a01_node_r(a00,nodeid,pk) values ('" + personIdList[j].ToString() + "' ,'" + this.nodeid + "',1)";
                log.WriteLoge("A01_node_r_sql:" + a01_node_r_sql);
                sqlList.Add(a01_node_r_sql);
                sqlList.Add("update a01 set bjxa0198='1' where a00 ='" + personIdList[j].ToString() + "'");
            }
            log.WriteLoge("A01_node_r_sql数据插入结束");
            log.WriteLoge(@"GetPersonsInsertSql方法结束:");
            return sqlList;
        }
        public ArrayList GetPersonJB01JB03Sql4Excel(DataSet dsFromExcel, string havegbsf, string haveglcs, ref SendParaObj spo)
        {
            // Excel version of the code-row builder. Its parameters are ordered (havegbsf,
            // haveglcs), the reverse of the other overloads. The flags accept "true" or "1" for
            // the statements, but spo entries need exactly "true".
            log.WriteLoge(@"更新人员的干部身份，GetPersonJB01JB03Sql4Excel方法开始:");
            if (Persons == null) Persons = "";
            if (InsertPersons == null) InsertPersons = "";
            if (Persons.Trim().Length == 0 && InsertPersons.Trim().Length == 0)
            {
                log.WriteLoge(@"GetPersonJB01JB03Sql4Excel方法得不到需要更新的人员，方法结束");
                return new ArrayList();
            }
            ArrayList sqlList = new ArrayList();
            if (dsFromExcel.Tables["A01"] != null)
            {
                DataTable a01Table = dsFromExcel.Tables["A01"];
                // Persons is rewritten to the merged list on the instance, as in the other
                // overloads.
                Persons = Persons == "" ? InsertPersons : Persons + "," + InsertPersons;
                if (Persons.IndexOf(",") > -1 && Persons.EndsWith(","))
                {
                    Persons = Persons.Substring(0, Persons.Length - 1);
                }
                {
                    string[] personIds = Persons.Split(',');
                    string personGuids = "";
                    if (Persons != null && Persons != "")
                    {
                        for (int l = 0; l < personIds.Length; l++)
                        {
                            personGuids = personGuids + "Convert('" + personIds[l].ToString() + "', 'System.Guid'),";
                        }
                        if (personGuids.IndexOf(',') > -1)
                        {
                            personGuids = personGuids.Substring(0, personGuids.Length - 1);
                        }
                    }
                    // People are matched by A00 in the Excel A01 table, not by an agent file.
                    DataRow[] personRows = a01Table.Select("[A00] in (" + personGuids + ")");
                    int personCount = personRows.Length;
                    log.WriteLoge("A01_JB01_R数据插入开始");

                    string sql = "";
                    for (int i = 0; i < personCount; i++)
                    {
                        // BJXA0118 is treated as a unit UID. A DBNull value becomes an empty
                        // string, which matches no unit, so nothing is inserted.
                        string rzb00 = EscapeSql(personRows[i]["BJXA0118"]);
                        if (haveglcs == "true" || haveglcs == "1")
                        {
                            // A01_JB01_R rows are copied from the unit's B01_JB01_R codes for this
                            // node, but only if the person has none of those codes for the node
                            // yet. No delete is emitted first, so existing codes are kept. {0} is
                            // A00, {1} the unit UID, {2} nodeid.
                            sql = @"IF NOT EXISTS(SELECT * FROM dbo.A01_JB01_R WHERE A00 ='{0}' AND Dmcod IN 
                                                    (   SELECT a.Dmcod FROM dbo.B01_JB01_R a 
                                                        INNER JOIN dbo.HBGBUNIT_B01_R b ON a.B00 = b.B00 
                                                        WHERE b.UID='{1}') 
                                                    AND dbo.A01_JB01_R.NodeID='{2}')
                                                    INSERT INTO dbo.A01_JB01_R( RID, A00, Dmcod, NodeID ) 
                                                    SELECT NEWID(),'{0}',Dmcod,NodeID FROM dbo.B01_JB01_R
                                                    INNER JOIN dbo.HBGBUNIT_B01_R ON dbo.B01_JB01_R.B00 = dbo.HBGBUNIT_B01_R.B00
                                                    WHERE UID='{1}' AND NodeID='{2}'
                                                    ";
                            sql = string.Format(sql, personRows[i]["A00"].ToString(), rzb00, this.nodeid);
                            log.WriteLoge("A01_jb01_r_insert_sql:" + sql);
                            sqlList.Add(sql);
                        }
                    }
                    log.WriteLoge("A01_JB01_R数据插入结束");
                    log.WriteLoge("A01_JB03_R数据插入开始");
                    string sqa12 = "";
                    string sqa03 = "";
                    for (int i = 0; i < personCount; i++)
                    {
                        // The JB03 delete is unconditional, so flags other than "true" or "1"
                        // leave the person with no JB03 rows for this node.
                        sqa12 = "delete from A01_JB03_R where a00 ='" + personRows[i]["A00"].ToString() + "' and nodeid='" + nodeid + "'";
                        log.WriteLoge("A01_jb03_r_delete_sql:" + sqa12);
                        sqlList.Add(sqa12);
                        // The Excel column is already comma-separated, unlike the '|' separator in
                        // the agent file. An empty value gives one empty code.
                        string[] arr = personRows[i]["BJXA0110"].ToString().Split(',');
                        for (int j = 0; j < arr.Length; j++)
                        {
                            sqa03 = "insert into A01_JB03_R(RID,a00,dmcod,nodeid) values (newid(),'" + EscapeSql(personRows[i]["A00"]) + "','" + EscapeSql(arr[j]) + "' ,'" + nodeid + "')";
                            // This check accepts "1", but the spo check below accepts only "true",
                            // so "1" writes the rows without reporting them.
                            if (havegbsf == "true" || havegbsf == "1")
                            {
                                log.WriteLoge("A01_jb03_r_insert_sql:" + sqa03);
                                sqlList.Add(sqa03);
                            }
                        }
                    }
                    log.WriteLoge("A01_JB03_R数据插入结束");
                    if (havegbsf == "true")
                    {
                        tableSendObj tblA01JB01R = new tableSendObj(Persons, "A01_JB03_R", EnumCommon.HandleTypes.删除);
                        spo.Addtable(tblA01JB01R);
                        tableSendObj tblA01JB031 = new tableSendObj(Persons, "A01_JB03_R", EnumCommon.HandleTypes.增加);
                        spo.Addtable(tblA01JB031);
                    }
                }
            }

            log.WriteLoge(@"GetPersonJB01JB03Sql方法结束:");
            return sqlList;
        }
        public void DealTableMethodByDeleteInsert(DataSet ds, string strPersonIDs, ref SendParaObj spo, ref ArrayList al)
        {
            // Shared by the Excel builders. For each listed table other than A01, checkMoreTable
            // tables get a delete for each id followed by inserts with fixed record ids. Other
            // tables get one upsert per row. Each table's statements are appended to al in tblName
            // order.
            Hashtable htRule = (Hashtable)HttpContext.Current.Session["htSQLRule"];
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    string tblname = tableNames[j].ToUpper();
                    // This flag decides both the per-id delete and the insert-or-upsert choice
                    // below.
                    bool iscc = new ImportRule().checkMoreTable(tblname);
                    string[] personIds = strPersonIDs.Split(',');
                    if (iscc)
                    {
                        for (int i = 0; i < personIds.Length; i++)
                        {
                            if (personIds[i].ToString().Trim().Length > 0)
                            {
                                // The delete runs through sp_executesql with @p1 typed
                                // uniqueidentifier; a non-Guid id fails when the list runs.
                                al.Add(" exec sp_executesql N' delete from " + tblname + " where a00 =@p1',N'@p1  uniqueidentifier',@p1='" + personIds[i].ToString() + "'");
                                
                            }
                        }
                    }
                    try
                    {
                        // A table missing from ds is only logged. Its deletes were already added,
                        // so a checkMoreTable table missing from the workbook ends up empty for
                        // these people.
                        if (ds.Tables[tblname] != null)
                        {
                            DataTable dataTable = ds.Tables[tblname];
                            string personGuids = "";
                            if (strPersonIDs != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            // A table with no rule in htRule gives null here; the next line then
                            // throws, and the catch logs it as a missing file.
                            ImportNewRule importNewRuleInfo = (ImportNewRule)htRule[tblname];
                            string insertSql = "";
                            log.WriteLoge("插入语句规则:" + tableNames[j].ToUpper() + " SQL:" + importNewRuleInfo.InsertRule);
                            string recordIds = "";
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                Guid id = Guid.NewGuid();
                                insertSql = importNewRuleInfo.InsertRule;
                                for (int k = 0; k < importNewRuleInfo.InsertSort.Count; k++)
                                {
                                    ImportRule.ReplaceSql(ref insertSql, personRows[j2][importNewRuleInfo.InsertSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.InsertSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.InsertSort[k].ToString().ToUpper());
                                }
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    al.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                if (iscc)
                                {
                                    // The record id is pinned to the pre-drawn Guid, so the id
                                    // reported to spo matches the inserted row.
                                    insertSql = insertSql.Replace("newid()", "''" + id + "''");
                                    recordIds = recordIds + id + ",";
                                }
                                else
                                {
                                    //存在则更新，不存在则插入
                                    string upsertSql = "if exists(select a00 from {1} where a00='{0}')\r\n                                                     begin\r\n                                                        {2}\r\n                                                     end\r\n                                                     else\r\n                                                     begin\r\n                                                        {3}\r\n                                                     end;";
                                    // The update copy is filled from UpdateSort while insertSql
                                    // was filled from InsertSort, so each side uses its own column
                                    // order.
                                    string updateSql = importNewRuleInfo.UpdateRule;
                                    for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                                    {
                                        ImportRule.ReplaceSql(ref updateSql, personRows[j2][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());
                                    }
                                    // Placeholders: {0} is the row's a00, {1} the table code, {2}
                                    // the update, {3} the insert. The update runs when the person
                                    // already has a row in the table, the insert otherwise.
                                    upsertSql = string.Format(upsertSql, personRows[j2]["a00"].ToString(), tblname, updateSql, insertSql);
                                    recordIds = personRows[j2]["a00"] + ",";
                                    insertSql = upsertSql;
                                }
                                al.Add(insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    al.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                                log.WriteLoge("SQL=:" + insertSql);
                            }
                            // spo gets 更新 for checkMoreTable tables and 增加 otherwise, both for the
                            // id list with single quotes stripped.
                            if (iscc)
                            {
                                spo.Addtable(new tableSendObj(strPersonIDs.Replace("'", ""), tableNames[j].ToString(), EnumCommon.HandleTypes.更新));
                                
                            }
                            else
                            {
                                spo.Addtable(new tableSendObj(strPersonIDs.Replace("'", ""), tableNames[j].ToString(), EnumCommon.HandleTypes.增加));
                            }
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")对应的文件");
                        }
                    }
                    catch
                    {
                        // Any failure, including a missing rule, is logged under the missing-file
                        // message and processing moves to the next table.
                        log.WriteLoge("not find file-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }

                }
            }
        }
        public void DealTableMethodByUpdate(DataSet ds, string strPersonIDs, ref SendParaObj spo, ref ArrayList al)
        {
            // Excel helper that writes each listed non-A01 table's rows with no deletes of its
            // own. spo gets a 清除 entry when existing records are reported, and an 增加 entry per
            // table.
            Hashtable htRule = (Hashtable)HttpContext.Current.Session["htSQLRule"];
            string[] tableNames = tblName.Split(',');
            for (int j = 0; j < tableNames.Length; j++)
            {
                bool iscc = new ImportRule().checkMoreTable(tableNames[j].ToString().ToUpper());
                string[] personIds = strPersonIDs.Split(',');
                log.WriteLoge("产生消息");
                // Like GetPersonUpdateSql, a 清除 entry is added only when spo.getRecordID reports
                // existing records, and this also applies to an A01 entry in tblName.
                if (iscc)
                {
                    string hRecordIDsInDataBase = spo.getRecordID("a00", strPersonIDs, tableNames[j].ToString());
                    if (hRecordIDsInDataBase != "")
                    {
                        spo.Addtable(new tableSendObj(strPersonIDs, tableNames[j].ToString(), EnumCommon.HandleTypes.清除));
                    }
                }
                log.WriteLoge("产生消息完");
                if (tableNames[j].ToString().ToUpper() != "A01")
                {
                    try
                    {
                        string tblname = tableNames[j].ToString().ToUpper();
                        // A table absent from ds is logged and skipped, with no statements and no
                        // 增加 entry.
                        if (ds.Tables[tblname] != null)
                        {
                            DataTable dataTable = ds.Tables[tblname];
                            string personGuids = "";
                            if (strPersonIDs != "")
                            {
                                for (int i = 0; i < personIds.Length; i++)
                                {
                                    personGuids = personGuids + "Convert('" + personIds[i].ToString() + "', 'System.Guid'),";
                                }
                                if (personGuids.IndexOf(',') > -1)
                                {
                                    personGuids = personGuids.Substring(0, personGuids.Length - 1);
                                }
                            }
                            DataRow[] personRows = dataTable.Select("A00 in (" + personGuids + ")");
                            // The rule must be in the session's htSQLRule under the upper-cased
                            // code; a missing one throws into the catch below.
                            ImportNewRule importNewRuleInfo = (ImportNewRule)htRule[tblname];
                            log.WriteLoge("更新语句规则:" + tblname + " SQL:" + importNewRuleInfo.UpdateRule);
                            string insertSql = "";
                            string sPersons = "";
                            for (int j2 = 0; j2 < personRows.Length; j2++)
                            {
                                Guid id = Guid.NewGuid();
                                insertSql = importNewRuleInfo.InsertRule;
                                bool isCm = importNewRuleInfo.checkMoreTable(tableNames[j].ToString().ToUpper());
                                for (int k = 0; k < importNewRuleInfo.UpdateSort.Count; k++)
                                {
                                    ImportRule.ReplaceSql(ref insertSql, personRows[j2][importNewRuleInfo.UpdateSort[k].ToString().ToUpper()], importNewRuleInfo.SortType[importNewRuleInfo.UpdateSort[k].ToString().ToUpper()].ToString(), importNewRuleInfo.UpdateSort[k].ToString().ToUpper());
                                }
                                log.WriteLoge("SQL=:" + insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    al.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert ");
                                }
                                // checkMoreTable rows get the pre-drawn Guid in place of newid(),
                                // and that Guid is collected for spo.
                                if (isCm)
                                {
                                    insertSql = insertSql.Replace("newid()", "''" + id + "''");
                                    sPersons = sPersons + id + ",";
                                }
                                else
                                {
                                    sPersons = personRows[j2]["a00"] + ",";
                                }
                                al.Add(insertSql);
                                if (tableNames[j].ToUpper() == "A02")
                                {
                                    al.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                }
                            }
                            // spo receives the collected ids for this table even when no rows
                            // matched, in which case the string is empty.
                            spo.Addtable(new tableSendObj(sPersons, tableNames[j].ToString(), EnumCommon.HandleTypes.增加));
                        }
                        else
                        {
                            log.WriteLoge("没有找到信息集(" + tableNames[j] + ")");
                        }

                    }
                    catch
                    {
                        log.WriteLoge("没有找到信息集-------------------------------------------------------------" + tableNames[j].ToString().ToUpper());
                    }
                }
            }
        }
        /// <summary>
        /// 照片导入
        /// </summary>
        /// <returns></returns>
        public bool PicOptions4Excel(string persons, WriteLog log)
        {
            // Excel photo import. Each matched A01 row's picPath names a source file, which is
            // copied as "{A00}.jpg" into the photo folder. The A00 is used as stored, without
            // upper-casing, and existing files are overwritten.
            log.WriteLoge("照片导入开始");
            // The workbook DataSet comes from the session. If it is missing, ds is null and the
            // access inside the try throws, which the catch turns into a true result.
            DataSet ds = (DataSet)System.Web.HttpContext.Current.Session["DsFromExcel"];
            ArrayList copiedPicPaths = new ArrayList();
            try
            {
                if (persons.Trim().Length == 0)
                {
                    return true;
                }
                //存放登记照片的相对路径
                string picPath = System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
                //存放登记照片的绝对路径
                string allPicPath = Constant.AppPath + picPath;

                // A workbook without an A01 table copies nothing and returns true.
                DataTable dtA01 = ds.Tables["A01"];
                if (dtA01 != null)
                {
                    string[] personIDs = persons.Split(',');
                    string personsTemp = "";
                    if (persons != null && persons != "")
                    {
                        for (int i = 0; i < personIDs.Length; i++)
                        {
                            if (personIDs[i].ToString().Trim().Length != 0)
                            {
                                personsTemp = personsTemp + "Convert('" + personIDs[i].ToString() + "', 'System.Guid'),";
                            }
                        }
                        if (personsTemp.IndexOf(',') > -1)
                        {
                            personsTemp = personsTemp.Substring(0, personsTemp.Length - 1);
                        }
                    }

                    DataRow[] personRows = dtA01.Select("A00 in (" + personsTemp + ")");

                    for (int i = 0; i < personRows.Length; i++)
                    {
                        // The check sits inside the loop, so a table without a picPath column
                        // copies nothing for anyone.
                        if (dtA01.Columns.Contains("picPath"))
                        {
                            string strPicPath = personRows[i]["picPath"].ToString();
                            if (strPicPath.Trim().Length > 0)
                            {
                                if (File.Exists(strPicPath))
                                {
                                    log.WriteLoge("正在导入照片：" + strPicPath);
                                    FileInfo infoTemp = new FileInfo(strPicPath);
                                    // The target name comes from the row's A00 in braces, not from
                                    // the source file's name.
                                    string strPic = "{" + personRows[i]["A00"].ToString() + "}.jpg";
                                    File.Copy(strPicPath, allPicPath + "\\" + strPic, true);
                                    copiedPicPaths.Add(allPicPath + "\\" + strPic);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Photos already copied are deleted and true is still returned, so the result
                // never signals failure.
                for (int i = 0; i < copiedPicPaths.Count; i++)
                {
                    File.Delete(copiedPicPaths[i].ToString());
                }
                return true;
            }
        }
        #endregion
        public ArrayList DealHBLinXuanInfo(string A00s, string OpPersons)
        {
            // For each id in A00s, builds two statements from the BJJA99_LINXUAN row in the
            // session workbook. Any exception, such as an id with no row, ends the loop, and the
            // statements built so far are returned.
            ArrayList resultArr = new ArrayList();
            string p00s = string.Empty;
            try
            {
                // This initial value is replaced inside the loop by a single quoted, quote-doubled
                // id, so {0} always holds one literal such as "'x'". That lets it sit both in IN
                // ({0}) and in a00={0}.
                p00s = "'" + A00s.Replace(",", "','") + "'";
                DataSet dsTemp = (DataSet)HttpContext.Current.Session["DsFromExcel"];
                DataTable tmLinXuan = dsTemp.Tables["BJJA99_LINXUAN"];
                for (int i = 0; i < A00s.Split(',').Length; i++)
                {
                    string p00 = A00s.Split(',')[i];
                    // Only the first matching row is used; an id with none makes [0] throw into
                    // the catch.
                    DataRow _dr = tmLinXuan.Select("A00='" + p00 + "'")[0];
                    p00s = "'" + EscapeSql(p00) + "'";

                    // Removes the person's rows for the same BJJA2387 whose State is not '6'.
                    string sql1 = @"delete from BJJA99_linXuan where A00 IN ({0}) and BJJA2387='{10}' and State<>'6';";
                    // The delete is kept only when OpPersons contains the id. IndexOf is a
                    // substring test, so an id that is part of a longer listed id also matches.
                    if (OpPersons.IndexOf(p00) < 0) sql1 = string.Empty;

                    // The whole block runs only when table BJJA99_LinXuan exists and the person is
                    // in a01; the optional delete is placed inside that guard.
                    sql1 = @" if   exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[BJJA99_LinXuan]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                                            begin
                                                if exists(select a00 from a01 where a00={0})
                                                begin
                                                    " + sql1;
                    // When the person has no row for this BJJA2387, every existing row of theirs
                    // gets BJJA2399 0 and a new row is added with BJJA2399 '1' and State '5'. The
                    // new ID is one more than the person's highest, for example 3 after IDs 1 and
                    // 2, or 1 when they have none. BJJA2301B is then mapped from a UID to a b00
                    // through HBGBUNIT_B01_R rows with pk 1.
                    sql1 += @"               if not exists(select recordid from BJJA99_LinXuan where A00 IN ({0}) and BJJA2387='{10}')
                                                    begin
                                                        update BJJA99_LinXuan set BJJA2399=0 where A00 IN ({0});

                                                        INSERT INTO dbo.BJJA99_LinXuan( ID ,A00 ,RecordID ,BJJA2399 ,
                                                        BJJA2301B,BJJA2302B,BJJA2302C,BJJA2302D,BJJA2302E,
                                                        BJJA2303,BJJA2304,BJJA2305,
                                                        BJJA2387 ,State ,
                                                        BJJA2391A,BJJA2391B,BJJA2391C,BJJA2391D,
                                                        BJJA2392,BJJA2397,BJJA2394)
                                                        select isnull(max(ID),0)+1,{0},'{1}','1',
                                                        '{2}','{3}','{4}','{5}','{6}',
                                                        '{7}','{8}','{9}',
                                                        '{10}','5',
                                                        '{11}','{12}','{13}','{14}','0','{15}','{16}' from BJJA99_LinXuan where A00 IN ({0});

                                                        update BJJA99_LinXuan set BJJA2301B=hb.b00 from BJJA99_LinXuan
                                                        inner join HBGBUNIT_B01_R hb on hb.uid=BJJA99_LinXuan.BJJA2301B and hb.pk=1
                                                        where A00 IN ({0}) and BJJA2387='{10}';
                                                    end
                                                end
                                            end";
                    // Placeholders {1} to {16} take the row's columns with quotes doubled; {10} is
                    // BJJA2387, used by both the delete and the existence test.
                    sql1 = string.Format(sql1, p00s, EscapeSql(_dr["RecordID"]), EscapeSql(_dr["BJJA2301B"]), EscapeSql(_dr["BJJA2302B"])
                        , EscapeSql(_dr["BJJA2302C"]), EscapeSql(_dr["BJJA2302D"]), EscapeSql(_dr["BJJA2302E"]),
                        EscapeSql(_dr["BJJA2303"]), EscapeSql(_dr["BJJA2304"]), EscapeSql(_dr["BJJA2305"]), EscapeSql(_dr["BJJA2387"]),
                        EscapeSql(_dr["BJJA2391A"]), EscapeSql(_dr["BJJA2391B"]), EscapeSql(_dr["BJJA2391C"]), EscapeSql(_dr["BJJA2391D"]), EscapeSql(_dr["BJJA2397"]), EscapeSql(_dr["BJJA2394"]));
                    resultArr.Add(sql1);
                    //更新A02_FROMQY
                    string sql2 = @"if   exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[a02_fromqy]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                                        BEGIN
                                                if exists(select a00 from a01 where a00={0})
                                                begin
                                                    declare @SGb00 uniqueidentifier 
                                                    select @SGb00=b00 from HBGBUNIT_B01_R where UID='{1}' and PK=1
                                                    update a01 set BJXA0118=@SGb00 where a00 in ({0});
	                                                DELETE FROM a02_fromqy where a00 in ({0});
                                                    INSERT INTO dbo.a02_fromqy ( recordid, a00, a0201b, a0299, a0255 )
	                                                values(newid(), {0}, @SGb00,1,'1')
                                                end
                                        END";
                    // The a02_fromqy step points a01.BJXA0118 at the unit found by UID and
                    // replaces the person's a02_fromqy rows with one row. When no unit matches,
                    // @SGb00 stays NULL, so BJXA0118 and a0201b are written as NULL.
                    sql2 = string.Format(sql2, p00s, EscapeSql(_dr["BJJA2301B"]));
                    resultArr.Add(sql2);
                }
            }
            catch (Exception ex)
            {

                // The message is only stored locally, so the caller cannot tell a partial result
                // from a complete one.
                string excetion = ex.Message;
            }
            return resultArr;
        }
        /// <summary>
        /// Turns null into an empty string, so the agent-list lookups can call ToUpper without a
        /// null check.
        /// </summary>
        private string toString(object o)
        {
            return o == null ? "" : o.ToString();
        }
        /// <summary>
        /// Turns null into "" and doubles single quotes for use inside quoted SQL literals; for
        /// example "a'b" becomes "a''b". A DBNull value also yields "", because its ToString is
        /// empty.
        /// </summary>
        private static string EscapeSql(object o)
        {
            return o == null ? "" : o.ToString().Replace("'", "''");
        }
    }
}
