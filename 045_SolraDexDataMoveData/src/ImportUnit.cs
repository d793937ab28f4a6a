using System.Collections;
using System.Data;
using System.IO;
using SolraDex.DXA.Adapter.JalviRex;
using System;
using System.Globalization;
using System.Web;
namespace SolraDex.DataMove.Data
{
	/// <summary>
	/// 导入单位
	/// </summary>
	public class ImportUnit
	{
		/// <summary>
		/// Read from the session when the instance is created, including through the parameterless
		/// constructor, so construction needs a current HTTP request whose session holds NODE_ID.
		/// The value is later spliced into the B01_node_r, B01_JB01_R and B01_JB02_R statements as
		/// the node id.
		/// </summary>
		string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
		/// <summary>
		/// Set only by the two parameterised constructors. Every Get… method writes to it at its
		/// start, so those methods need an instance built by one of those constructors.
		/// </summary>
		WriteLog log;
		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="ForderPath">归档包路径</param>
		/// <param name="Rule">导入规则</param>
		/// <param name="TblName">信息集名称</param>
		/// <param name="Units">单位列表</param>
		/// <param name="InsertUnits">要插入的单位列表</param>
		/// <param name="log">日志</param>
		/// <param name="spo">分布报文对象(此方法用于分布导入)</param>
		public ImportUnit(string ForderPath,DataTable Rule,string TblName,string Units,string InsertUnits,WriteLog log,ref SendParaObj spo)
		{
			//如果要插入的单位列表长度不为0，从更新的单位列表中去掉要插入的单位,先去掉要插入单位下面的子单位
			if(InsertUnits.Trim().Length!=0)
			{
				// Each insert entry has the form id>parentId, and only the id part before '>' is
				// matched against the update list.
				string[] strUnits = InsertUnits.Split(',');
				// The extra comma lets every id, the last one included, be matched as "id,", so
				// Replace removes a whole entry together with its separator. Example: Units
				// "u1,u2,u3" and InsertUnits "u2>p" give "u1,u2,u3," and then "u1,u3,".
				Units+=",";
				for(int i=0;i<strUnits.Length;i++)
				{
					// This runs on the raw entries, before Local_ is stripped from InsertUnits
					// below, so the keys are compared with that prefix still on.
					Units=Units.Replace(strUnits[i].Split('>')[0].ToString()+",","");
				}
				// Drops the comma added above, so "u1,u3," becomes "u1,u3". When every id was
				// removed the string is already empty and is left alone. An empty Units starts as
				// "," and ends as "".
				if(Units.Trim().Length!=0)
				{
					Units=Units.Substring(0,Units.Length-1);
				}
			}
			//赋值：单位列表
			this.units = Units;
			// String.Replace removes every occurrence of Local_, in ids and parent ids alike, and
			// not only a leading one.
			this.InsertUnits = InsertUnits.Replace("Local_","");//去掉头上的Local_
			//赋值：归档包路径
			this.forderPath = ForderPath;
			// The rule table is kept as passed. A caller's table is not copied, so later changes
			// to it are seen through this field.
			this.rule = Rule;
			//不带导入规则(rule)的表的导入
			if(this.rule==null)
			{
				// With no rule table given, an empty table named Rule with four string columns
				// (tblcod, fldcod, flag, defined) stands in. This way the field is never null
				// after construction.
				DataTable dt = new DataTable("Rule");
				DataColumn colTableCode = new DataColumn("tblcod",System.Type.GetType("System.String"));
				dt.Columns.Add(colTableCode);
				DataColumn colFieldCode = new DataColumn("fldcod",System.Type.GetType("System.String"));
				dt.Columns.Add(colFieldCode);
				DataColumn colFlag = new DataColumn("flag",System.Type.GetType("System.String"));
				dt.Columns.Add(colFlag);
				DataColumn colDefined = new DataColumn("defined",System.Type.GetType("System.String"));
				dt.Columns.Add(colDefined);
				this.rule = dt;
			}
			//将log对象复制过来(用于记录日志)
			this.log = log;
			//赋值：信息集名
			this.tblName = TblName;
			
		}
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="ForderPath">归档包路径</param>
		/// <param name="Rule">导入规则</param>
		/// <param name="TblName">信息集名称</param>
		/// <param name="Units">单位列表</param>
		/// <param name="InsertUnits">要插入的单位列表</param>
		/// <param name="log">日志</param>
		public ImportUnit(string ForderPath,DataTable Rule,string TblName,string Units,string InsertUnits,WriteLog log)
		{
			//如果要插入的单位列表长度不为0，从更新的单位列表中去掉要插入的单位,先去掉要插入单位下面的子单位
			if(InsertUnits.Trim().Length!=0)
			{
				// Identical to the distributed constructor above: the same id-part matching
				// against Units, the same trailing-comma handling and the same Local_ stripping,
				// with no SendParaObj involved.
				string[] strUnits = InsertUnits.Split(',');
				Units+=",";
				for(int i=0;i<strUnits.Length;i++)
				{
					Units=Units.Replace(strUnits[i].Split('>')[0].ToString()+",","");
				}
				if(Units.Trim().Length!=0)
				{
					Units=Units.Substring(0,Units.Length-1);
				}
			}
			//赋值：单位列表
			this.units = Units;
			this.InsertUnits = InsertUnits.Replace("Local_","");//去掉头上的Local_
			//赋值：归档包路径
			this.forderPath = ForderPath;
			this.rule = Rule;
			//不带导入规则(rule)的表的导入
			if(this.rule==null)
			{
				DataTable dt = new DataTable("Rule");
				DataColumn colTableCode = new DataColumn("tblcod",System.Type.GetType("System.String"));
				dt.Columns.Add(colTableCode);
				DataColumn colFieldCode = new DataColumn("fldcod",System.Type.GetType("System.String"));
				dt.Columns.Add(colFieldCode);
				DataColumn colFlag = new DataColumn("flag",System.Type.GetType("System.String"));
				dt.Columns.Add(colFlag);
				DataColumn colDefined = new DataColumn("defined",System.Type.GetType("System.String"));
				dt.Columns.Add(colDefined);
				this.rule = dt;
			}
			//将log对象复制过来(用于记录日志)
			this.log = log;
			//赋值：信息集名
			this.tblName = TblName;
			
		}
		/// <summary>
		/// 构造函数
		/// </summary>
		public ImportUnit()
		{

		}
		#endregion
		#region 属性
		/// <summary>
		/// Comma-separated ids to update, with entries that are also being inserted already removed
		/// by the constructor. GetUnitsJB01JB02Sql later replaces this field with a merged list.
		/// </summary>
		private string units = "";
		/// <summary>
		/// Comma-separated id&gt;parentId entries with Local_ removed. Read by the insert and
		/// hierarchy methods, and merged into units by GetUnitsJB01JB02Sql.
		/// </summary>
		private string InsertUnits = "";
		/// <summary>
		/// Folder holding the package files. Paths are built by appending a backslash and a file
		/// name such as B01.xml, so the folder must not already end in a backslash for the names to
		/// match exactly as built.
		/// </summary>
		private string forderPath = "";
		/// <summary>
		/// The initializer runs before either constructor body, which then overwrites it with the
		/// caller's rule table or the empty Rule table.
		/// </summary>
		private DataTable rule = new DataTable();
		/// <summary>
		/// Comma-separated table names. Every method walks this list and skips B01, which each
		/// method handles first on its own.
		/// </summary>
		private string tblName = "";

		/// <summary>
		/// Only ever added to, by the B01 step of the update and insert methods. Calling several of
		/// them on one instance therefore sums the matched B01 rows; the setter is the only way to
		/// reset it.
		/// </summary>
		private int unitcount = 0;
		/// <summary>
		/// 返回更新单位的记录数
		/// </summary>
		public int Unitcount
		{
			get
			{
				return unitcount;
			}
			set
			{
				unitcount = value;
			}
		}
		#endregion
		/// <summary>
		/// 分布用的方法，得到更新单位的更新语句或修改语句
		/// </summary>
		/// <returns></returns>
		public ArrayList GetUnitsUpdateSql(ref SendParaObj spo)
		{
            // Builds the statements for updated units and registers on spo which tables and keys
            // change. B01 comes first, with one generated statement per matched row, each followed
            // by its zb02 update. Then, for every other table in tblName, the unit's rows are
            // deleted and regenerated from that table's XML file. A missing B01.xml or table file
            // aborts with an exception after logging.
            log.WriteLoge("GetUnitsUpdateSql方法开始:");
            //传入单位个数为空，返回空
            if (units.Trim().Length == 0)
            {
                // With no ids to update there is nothing to send, and spo is left untouched.
                return new ArrayList();
            }
            // Collects the statements in the order they are generated; the caller receives this
            // list as the result.
            ArrayList al = new ArrayList();
            //首先更新B01
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01.xml"))
            {
                //读数据集
                DataSet ds = new DataSet();
                // ReadSchema loads the inline schema together with the data, so the columns keep
                // the types the package declared. The first table of the DataSet is taken as B01.
                ds.ReadXml(this.forderPath + @"\" + "B01.xml", XmlReadMode.ReadSchema);
                //表
                DataTable dt = ds.Tables[0];
                //更新条件
                string strIn = units;
                // Builds a DataTable.Select IN list of GUID literals. Example: units "g1,g2" gives
                // "Convert('g1', 'System.Guid'),Convert('g2', 'System.Guid')", and the trailing
                // comma is cut off below.
                string[] arrUnits = strIn.Split(',');
                strIn = "";
                // units was already checked for emptiness at the top, so this loop always runs
                // here and produces at least one Convert term.
                if (units != null && units != "")
                {
                    for (int i = 0; i < arrUnits.Length; i++)
                    {
                        strIn = strIn + "Convert('" + arrUnits[i].ToString() + "', 'System.Guid'),";
                    }
                    if (strIn.IndexOf(',') > -1)
                    {
                        strIn = strIn.Substring(0, strIn.Length - 1);
                    }
                }
                //生成表的对象
                tableSendObj ts = new tableSendObj(units, "B01", EnumCommon.HandleTypes.Update);
                spo.Addtable(ts);
                ts = new tableSendObj(units, "B01_node_r", EnumCommon.HandleTypes.Insert);
                spo.Addtable(ts);
                ts = new tableSendObj(units, "ZB02", EnumCommon.HandleTypes.Update);
                spo.Addtable(ts);
                //取得更新的单位行
                DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                // Only ids present in B01.xml produce statements. Ids missing from the file are
                // passed over without notice, although they are still listed in the send objects
                // above.
                this.unitcount += rows.Length;
                //导入规则
                ImportRule r = new ImportRule(this.forderPath, "B01");
                //单位更新SQL
                r = new ImportRule(r.RuleTable, "B01");
                // The rule is built twice: first from the folder and table name, then from the
                // RuleTable that the first instance exposes. UpdateRule, UpdateSort and SortType
                // are all read from the second instance.
                log.WriteLoge("更新语句规则:B01 ； SQL:" + r.UpdateRule);
                string strUpdate = "";
                //取出ZB02_Agent.xml并对ZB02的信息集操作
                //解决输出包在原始表里找不到记录的问题
                DataTable dtZB02_Agent = new DataTable();
                DataSet dsZB02_Agent = new DataSet();
                // ZB02_Agent.xml is read without an existence check, so the package must contain
                // it whenever B01.xml is present; ReadXml throws otherwise.
                dsZB02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
                dtZB02_Agent = dsZB02_Agent.Tables[0];
                //更新所有、一级企业和其他企业表：先试用导入表的主键更新，如无则试用客户端保存的主键更新
                for (int i = 0; i < rows.Length; i++)
                {
                    // Each row starts from a fresh copy of the rule text, so substitutions made
                    // for one unit never carry over into the next.
                    strUpdate = r.UpdateRule;
                    for (int j = 0; j < r.UpdateSort.Count; j++)
                    {
                        // These two flag columns take their value from the session's SYSTEM_ID
                        // instead of the row. The placeholder is replaced with 1 or 0 before
                        // ReplaceSql handles that column. Example: SYSTEM_ID "2000" turns
                        // {BJXB0198} into 1 and {BJXB0199} into 0. Each replacement runs only when
                        // that column is listed in UpdateSort.
                        if (r.UpdateSort[j].ToString().ToUpper() == "BJXB0198")
                        {
                            //替换1或者0 0所有企业(bjxb0199) 1 工会（bjxb0198）
                            if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "2000")
                            {
                                strUpdate = strUpdate.Replace("{BJXB0198}", "1");
                            }
                            else
                            {
                                strUpdate = strUpdate.Replace("{BJXB0198}", "0");
                            }
                        }
                        if (r.UpdateSort[j].ToString().ToUpper() == "BJXB0199")
                        {
                            //替换1或者0 0所有企业(bjxb0199) 1 工会（bjxb0198）
                            if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011")
                            {
                                strUpdate = strUpdate.Replace("{BJXB0199}", "1");
                            }
                            else
                            {
                                strUpdate = strUpdate.Replace("{BJXB0199}", "0");
                            }
                        }
                        // ReplaceSql takes strUpdate by reference, so each column in UpdateSort
                        // edits the same statement in turn. Each call gets the row value, the
                        // SortType entry and the upper-cased column name. A column listed in
                        // UpdateSort but absent from the row makes the row indexer throw.
                        ImportRule.ReplaceSql(ref strUpdate, rows[i][r.UpdateSort[j].ToString().ToUpper()], r.SortType[r.UpdateSort[j].ToString().ToUpper()].ToString(), r.UpdateSort[j].ToString().ToUpper());
                    }
                    // The B01 statement is added before the unit's zb02 update, so each unit's
                    // statements stay next to each other in the list.
                    al.Add(strUpdate);
                    //每更新一条B01记录，如ZB02_Agent.xml中有相关记录，则更新ZB02表中的内容
                    if (dtZB02_Agent.Rows.Count > 0)
                    {
                        // ZB02Update throws unless ZB02_Agent.xml has exactly one row whose dmcod
                        // equals this b00. Once the agent table has any rows, every updated unit
                        // found in B01.xml needs its own code row there.
                        this.ZB02Update("zb02", dtZB02_Agent, rows[i]["b00"].ToString(), ref al);
                    }
                    // Logged after the zb02 statement is added, so a throw from ZB02Update leaves
                    // this unit's B01 statement unlogged.
                    log.WriteLoge("SQL=:" + strUpdate);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(B01)对应的文件");
                // The B01 registrations sit inside the file check, so spo is unchanged when this
                // exception is thrown.
                throw (new Exception("没有找到信息集B01对应的文件"));

            }
            //判断是否文件存在
            string[] strTblName = this.tblName.Split(',');
            //更新其他表，按照文件的存在与否来判断
            for (int i = 0; i < strTblName.Length; i++)
            {
                // The comparison is case-insensitive, so "b01" in tblName is skipped as well.
                if (strTblName[i].ToString().ToUpper() != "B01")
                {
                    //判断此表是否包含b00(不包含的话就不delete)
                    bool isHaveb00 = new ImportRule().checkMoreTable(strTblName[i].ToString().ToUpper());
                    //得到要更新的单位数组
                    string[] arrUnits = units.Split(',');
                    // Only tables that carry b00 ask getRecordID about the unit list. A
                    // Delete_Insert send object is added only when getRecordID returns a non-empty
                    // value.
                    if (isHaveb00)
                    {
                        string id_new = spo.getRecordID("b00", units, strTblName[i].ToString());
                        if (id_new != "")//可能要更新的单位，原库中根本没有 {增加单位时会提示这种错误}
                        {
                            //生成表的对象
                            tableSendObj ts = new tableSendObj(units, strTblName[i].ToString(), EnumCommon.HandleTypes.Delete_Insert);
                            spo.Addtable(ts);
                        }
                    }
                    //删除要更新的单位的信息
                    for (int k = 0; k < arrUnits.Length; k++)
                    {
                        // Blank entries, such as those left by a doubled comma, produce no delete.
                        if (arrUnits[k].ToString().Trim().Length > 0)
                        {
                            //只有包含b00的才删除，才称为当前单位的信息
                            if (isHaveb00)
                            {
                                // These deletes are added before the table file is checked. If the
                                // file is missing, the exception below means the list is never
                                // returned.
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + arrUnits[k].ToString() + "'");
                            }
                        }
                    }
                    // Every table named in tblName must have its XML file in the folder. A single
                    // missing file ends the whole method with an exception.
                    if (System.IO.File.Exists(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml"))
                    {
                        //读数据集
                        DataSet ds = new DataSet();
                        // File names are upper-cased, so on a case-sensitive store the package
                        // files must use upper-case table names.
                        ds.ReadXml(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                        DataTable dt = ds.Tables[0];
                        //更新条件
                        string strIn = "";
                        if (units != null && units != "")
                        {
                            for (int k = 0; k < arrUnits.Length; k++)
                            {
                                strIn = strIn + "Convert('" + arrUnits[k].ToString() + "', 'System.Guid'),";
                            }
                            if (strIn.IndexOf(',') > -1)
                            {
                                strIn = strIn.Substring(0, strIn.Length - 1);
                            }
                        }
                        //取得更新的单位行
                        DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                        //导入规则
                        ImportRule r = new ImportRule(this.forderPath, strTblName[i].ToUpper());
                        //单位更新SQL
                        r = new ImportRule(r.RuleTable, strTblName[i].ToUpper());
                        //判断此表是否包含b00(不包含的话就不delete)
                        bool isHaveb001 = r.checkMoreTable(strTblName[i].ToString().ToUpper());
                        //删除重新插入
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // Rows found in the file also get their own delete keyed on the row's
                            // b00, so a unit already deleted above appears again. Every delete for
                            // a table still comes before that table's generated statements.
                            if (isHaveb001)
                            {
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + rows[k]["b00"].ToString() + "'");
                            }
                        }
                        //更新所有、一级企业和其他企业表：先试用导入表的主键更新，如无则试用客户端保存的主键更新
                        string strUpdate = "";
                        // r here is the table's own rule, and UpdateRule may contain the literal
                        // newid(), which is handled per row below.
                        log.WriteLoge("更新语句规则:" + strTblName[i].ToUpper() + " SQL:" + r.UpdateRule);
                        //新的单位ID(因为update的时候没有考虑到unitsforold)
                        string unitsnew = "";
                        //按行操作
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // A fresh GUID is made for each row, but it only matters where the
                            // rule text contains the literal newid().
                            Guid newUnitid = Guid.NewGuid();
                            strUpdate = r.UpdateRule;
                            //按列操作
                            for (int j = 0; j < r.UpdateSort.Count; j++)
                            {
                                ImportRule.ReplaceSql(ref strUpdate, rows[k][r.UpdateSort[j].ToString().ToUpper()], r.SortType[r.UpdateSort[j].ToString().ToUpper()].ToString(), r.UpdateSort[j].ToString().ToUpper());
                            }
                            //替换掉验证唯一性的newid()字段
                            if (isHaveb001)
                            {
                                // Replacing newid() with a GUID made here means the new row's key
                                // is known before the SQL runs. The same key is collected in
                                // unitsnew for the send object. Every occurrence of newid() in one
                                // statement gets the same GUID.
                                strUpdate = strUpdate.Replace("newid()", "'" + newUnitid + "'");
                                unitsnew += (newUnitid + ",");
                            }
                            else//只用于更新zb18.xml
                            {
                                // Tables without b00 send their rows' b00 values instead. In both
                                // branches unitsnew ends with a trailing comma.
                                unitsnew += rows[k]["b00"] + ",";
                            }
                            log.WriteLoge("SQL=:" + strUpdate);
                            al.Add(strUpdate);
                        }
                        //生成表的对象
                        tableSendObj ts = new tableSendObj(unitsnew, strTblName[i].ToString(), EnumCommon.HandleTypes.Insert);
                        // Registered once per table, after its rows, with the collected keys and
                        // HandleTypes.Insert. A file with no matching rows registers an empty key
                        // list.
                        spo.Addtable(ts);
                    }
                    else
                    {
                        log.WriteLoge("没有找到信息集(" + strTblName[i] + ")对应的文件");
                        throw (new Exception("没有找到信息集" + strTblName[i] + "对应的文件"));
                    }
                }
            }
            // Reaching this line means B01.xml and every listed table file were found. The list
            // holds the B01 part first, then each table's deletes followed by its regenerated
            // rows, in tblName order.
            log.WriteLoge("GetUnitsUpdateSql方法结束:");
            return al;
        }
        /// <summary>
        /// 非分布导入调用的方法
        /// </summary>
        /// <returns></returns>
        public ArrayList GetUnitsUpdateSql()
        {
            // Non-distributed counterpart of the method above. It follows the same B01 step and
            // the same per-table delete-and-regenerate steps, but has no SendParaObj, no SYSTEM_ID
            // substitution for the flag columns and no newid() swap, so the rule text goes into
            // the list as ReplaceSql leaves it.
            log.WriteLoge("GetUnitsUpdateSql方法开始:");
            //传入单位个数为空，返回空
            if (units.Trim().Length == 0)
            {
                return new ArrayList();
            }
            // An empty units field returns before any file is opened, so a package without B01.xml
            // is not an error in that case.
            ArrayList al = new ArrayList();
            //首先更新B01
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01.xml"))
            {
                //读数据集
                DataSet ds = new DataSet();
                // Same B01.xml read as the distributed path. The first table of the DataSet is
                // used.
                ds.ReadXml(this.forderPath + @"\" + "B01.xml", XmlReadMode.ReadSchema);
                //表
                DataTable dt = ds.Tables[0];
                //更新条件
                string strIn = units;
                string[] arrUnits = strIn.Split(',');
                strIn = "";
                if (units != null && units != "")
                {
                    for (int i = 0; i < arrUnits.Length; i++)
                    {
                        strIn = strIn + "Convert('" + arrUnits[i].ToString() + "', 'System.Guid'),";
                    }
                    if (strIn.IndexOf(',') > -1)
                    {
                        strIn = strIn.Substring(0, strIn.Length - 1);
                    }
                }
                //生成表的对象
                tableSendObj ts = new tableSendObj(units, "B01", EnumCommon.HandleTypes.Update);
                //取得更新的单位行
                DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                // Matched rows count toward Unitcount exactly as in the distributed overload.
                this.unitcount += rows.Length;
                //导入规则
                ImportRule r = new ImportRule(this.forderPath, "B01");
                //单位更新SQL
                r = new ImportRule(r.RuleTable, "B01");
                log.WriteLoge("更新语句规则:B01 ； SQL:" + r.UpdateRule);
                string strUpdate = "";
                //取出ZB02_Agent.xml并对ZB02的信息集操作
                //解决输出包在原始表里找不到记录的问题
                DataTable dtZB02_Agent = new DataTable();
                DataSet dsZB02_Agent = new DataSet();
                // As in the distributed path, ZB02_Agent.xml must exist alongside B01.xml because
                // it is read without a check.
                dsZB02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
                dtZB02_Agent = dsZB02_Agent.Tables[0];
                //更新所有、一级企业和其他企业表：先试用导入表的主键更新，如无则试用客户端保存的主键更新
                for (int i = 0; i < rows.Length; i++)
                {
                    strUpdate = r.UpdateRule;
                    for (int j = 0; j < r.UpdateSort.Count; j++)
                    {
                        ImportRule.ReplaceSql(ref strUpdate, rows[i][r.UpdateSort[j].ToString().ToUpper()], r.SortType[r.UpdateSort[j].ToString().ToUpper()].ToString(), r.UpdateSort[j].ToString().ToUpper());
                    }
                    // The unit's zb02 update, when the agent table has rows, follows directly
                    // after this statement.
                    al.Add(strUpdate);
                    //每更新一条B01记录，如ZB02_Agent.xml中有相关记录，则更新ZB02表中的内容
                    if (dtZB02_Agent.Rows.Count > 0)
                    {
                        this.ZB02Update("zb02", dtZB02_Agent, rows[i]["b00"].ToString(), ref al);
                    }
                    log.WriteLoge("SQL=:" + strUpdate);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(B01)对应的文件");
                throw (new Exception("没有找到信息集B01对应的文件"));
            }
            //判断是否文件存在
            string[] strTblName = this.tblName.Split(',');
            //更新其他表，按照文件的存在与否来判断
            for (int i = 0; i < strTblName.Length; i++)
            {
                if (strTblName[i].ToString().ToUpper() != "B01")
                {
                    //判断此表是否包含b00(不包含的话就不delete)
                    bool isHaveb00 = new ImportRule().checkMoreTable(strTblName[i].ToString().ToUpper());
                    //得到要更新的单位数组
                    string[] arrUnits = units.Split(',');
                    //删除要更新的单位的信息
                    for (int k = 0; k < arrUnits.Length; k++)
                    {
                        // These deletes use the ids from units as given, while the deletes below
                        // use the b00 values read from the table file.
                        if (arrUnits[k].ToString().Trim().Length > 0)
                        {
                            //只有包含b00的才删除，才称为当前单位的信息
                            if (isHaveb00)
                            {
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + arrUnits[k].ToString() + "'");
                            }
                        }
                    }
                    // A missing table file throws after the deletes for that table have been
                    // added, so the partly built list is never returned.
                    if (System.IO.File.Exists(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml"))
                    {
                        //读数据集
                        DataSet ds = new DataSet();
                        ds.ReadXml(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                        DataTable dt = ds.Tables[0];
                        //更新条件
                        string strIn = "";
                        if (units != null && units != "")
                        {
                            for (int k = 0; k < arrUnits.Length; k++)
                            {
                                strIn = strIn + "Convert('" + arrUnits[k].ToString() + "', 'System.Guid'),";
                            }
                            if (strIn.IndexOf(',') > -1)
                            {
                                strIn = strIn.Substring(0, strIn.Length - 1);
                            }
                        }
                        //取得更新的单位行
                        DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                        //导入规则
                        ImportRule r = new ImportRule(this.forderPath, strTblName[i].ToUpper());
                        //单位更新SQL
                        r = new ImportRule(r.RuleTable, strTblName[i].ToUpper());
                        //判断此表是否包含b00(不包含的话就不delete)
                        bool isHaveb001 = r.checkMoreTable(strTblName[i].ToString().ToUpper());
                        //删除重新插入
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // Only tables whose rule reports b00 get the per-row delete before
                            // regeneration.
                            if (isHaveb001)
                            {
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + rows[k]["b00"].ToString() + "'");
                            }
                        }
                        //更新所有、一级企业和其他企业表：先试用导入表的主键更新，如无则试用客户端保存的主键更新
                        string strUpdate = "";
                        log.WriteLoge("更新语句规则:" + strTblName[i].ToUpper() + " SQL:" + r.UpdateRule);
                        //按行操作
                        for (int k = 0; k < rows.Length; k++)
                        {
                            Guid newUnitid = Guid.NewGuid();
                            strUpdate = r.UpdateRule;
                            //按列操作
                            for (int j = 0; j < r.UpdateSort.Count; j++)
                            {
                                // Without a newid() swap, any newid() in the rule stays in the
                                // text and is evaluated by the database when the statement runs.
                                ImportRule.ReplaceSql(ref strUpdate, rows[k][r.UpdateSort[j].ToString().ToUpper()], r.SortType[r.UpdateSort[j].ToString().ToUpper()].ToString(), r.UpdateSort[j].ToString().ToUpper());
                            }
                            log.WriteLoge("SQL=:" + strUpdate);
                            // Each regenerated statement follows all of its table's deletes,
                            // keeping the delete-then-insert order within a table.
                            al.Add(strUpdate);
                        }
                    }
                    else
                    {
                        log.WriteLoge("没有找到信息集(" + strTblName[i] + ")对应的文件");
                        throw (new Exception("没有找到信息集" + strTblName[i] + "对应的文件"));
                    }
                }
            }
            log.WriteLoge("GetUnitsUpdateSql方法结束:");
            return al;
        }
        /// <summary>
        /// 分布用的方法：得到插入单位的插入语句
        /// </summary>
        /// <returns></returns>
        public ArrayList GetUnitsInsertSql(ref SendParaObj spo)
        {
            //得到Agent中的单位唯一标识记录保存的值
            string InsertUnitsForOld = "";
            // Builds statements for new units in this order: B01 inserts, delete-and-insert for
            // every other table, B01_node_r rows, then zb02 code rows and zb02_hiber ancestry
            // taken from B01_Agent.xml. Every InsertUnits entry must contain '>', because the
            // hierarchy steps read the part after it.
            log.WriteLoge("GetUnitsInsertSql方法开始:");
            //传入插入单位个数为空，返回空
            if (this.InsertUnits.Trim().Length == 0)
            {
                // With nothing to insert, the method returns before touching spo.
                return new ArrayList();
            }
            ArrayList al = new ArrayList();
            //先插入B01
            log.WriteLoge("判断b01.xml是否存在");
            // B01.xml is required; without it the method throws before any send object is
            // registered.
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01.xml"))
            {
                //读数据集
                DataSet ds = new DataSet();
                ds.ReadXml(this.forderPath + @"\" + "B01.xml", XmlReadMode.ReadSchema);
                //表
                DataTable dt = ds.Tables[0];
                //插入条件
                string strIn = InsertUnits;
                string[] arrInsertUnits = strIn.Split(',');
                strIn = "";
                // This condition is already guaranteed by the check at the top, so both lists are
                // always built here.
                if (InsertUnits != null && InsertUnits != "")
                {
                    for (int i = 0; i < arrInsertUnits.Length; i++)
                    {
                        // InsertUnitsForOld collects the bare ids, so "g1>p1,g2>" becomes "g1,g2".
                        // It is the key list that the send objects carry.
                        strIn = strIn + "Convert('" + arrInsertUnits[i].Split('>')[0].ToString() + "', 'System.Guid'),";
                        InsertUnitsForOld += arrInsertUnits[i].Split('>')[0].ToString() + ",";
                    }
                    if (strIn.IndexOf(',') > -1)
                    {
                        strIn = strIn.Substring(0, strIn.Length - 1);
                    }
                    if (InsertUnitsForOld.IndexOf(',') > -1)
                    {
                        InsertUnitsForOld = InsertUnitsForOld.Substring(0, InsertUnitsForOld.Length - 1);
                    }
                }
                //生成表的对象
                tableSendObj ts = new tableSendObj(InsertUnitsForOld, "B01", EnumCommon.HandleTypes.Insert);
                // B01 is registered with every inserted id, whether or not B01.xml actually has a
                // row for it.
                spo.Addtable(ts);
                //取得单位更新行
                DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                //更新行数
                this.unitcount += rows.Length;
                // The count logged is the number of matched rows, which can be lower than the
                // number of inserted ids.
                log.WriteLoge("b00 的个数为" + rows.Length.ToString());
                //导入规则
                ImportRule r = new ImportRule(this.forderPath, "B01");

                // As in the update path, the rule is rebuilt from its own RuleTable. InsertRule
                // and InsertSort drive the statement here.
                r = new ImportRule(r.RuleTable, "B01");
                //单位插入SQL
                string strInsert = "";
                log.WriteLoge("插入语句规则:B01 ； SQL:" + r.InsertRule);
                //更新所有、一级企业和其他企业表：使用客户端保存的主键插入
                for (int i = 0; i < rows.Length; i++)
                {
                    //代替规则语句中相应字段
                    strInsert = r.InsertRule;
                    log.WriteLoge("开始生成第" + i.ToString() + "个b01插入sql");
                    for (int j = 0; j < r.InsertSort.Count; j++)
                    {
                        // No SYSTEM_ID substitution happens in this overload, so any {BJXB0198} or
                        // {BJXB0199} placeholder reaches ReplaceSql unchanged.
                        ImportRule.ReplaceSql(ref strInsert, rows[i][r.InsertSort[j].ToString().ToUpper()], r.SortType[r.InsertSort[j].ToString().ToUpper()].ToString(), r.InsertSort[j].ToString().ToUpper());
                    }
                    //将生成好的最终Sql加入列表
                    al.Add(strInsert);
                    // One insert per matched B01 row, added in the order Select returned the rows.
                    log.WriteLoge("SQL=:" + strInsert);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(B01)对应的文件");
                throw (new Exception("没有找到信息集B01对应的文件"));
            }
            //------------------插入其他表----------------
            log.WriteLoge("导入其他表开始");
            //判断文件是否存在
            string[] strTblName = this.tblName.Split(',');

            // The tables are processed in the order given in tblName, and each table's deletes and
            // inserts stay together.
            for (int i = 0; i < strTblName.Length; i++)
            {
                if (strTblName[i].ToString().ToUpper() != "B01")
                {
                    // This log line is written before the file check, so the last such line shows
                    // which table was missing when the method throws.
                    log.WriteLoge("开始导入" + strTblName[i].ToString());
                    //判断此表是否包含b00(不包含的话就不delete)
                    bool isHaveb00 = new ImportRule().checkMoreTable(strTblName[i].ToString().ToUpper());
                    //得到要插入的单位数组
                    string[] arrInsertUnits = InsertUnits.Split(',');
                    if (isHaveb00)
                    {
                        // Quotes are stripped from the id list before lookup and registration. A
                        // non-empty answer from getRecordID decides whether this table also gets a
                        // Delete_Insert send object.
                        string id_new = spo.getRecordID("b00", InsertUnitsForOld.Replace("'", ""), strTblName[i].ToString());
                        if (id_new != "")//可能要增加的单位，原库中根本没有 {增加单位时会提示这种错误}
                        {
                            //生成表的对象
                            tableSendObj ts = new tableSendObj(InsertUnitsForOld.Replace("'", ""), strTblName[i].ToString(), EnumCommon.HandleTypes.Delete_Insert);
                            spo.Addtable(ts);
                        }
                    }
                    //删除
                    for (int k = 0; k < arrInsertUnits.Length; k++)
                    {
                        if (arrInsertUnits[k].ToString().Trim().Length > 0)
                        {
                            //只有包含b00的才删除，才称为当前单位的信息
                            if (isHaveb00)
                            {
                                // Only the id before '>' goes into the delete.
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + arrInsertUnits[k].Split('>')[0].ToString() + "'");
                            }
                        }
                    }
                    // Each listed table needs its upper-cased file name in the folder, or the
                    // method throws here.
                    if (System.IO.File.Exists(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml"))
                    {
                        //读数据集
                        DataSet ds = new DataSet();
                        ds.ReadXml(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                        DataTable dt = ds.Tables[0];
                        //插入条件
                        string strIn = "";
                        if (InsertUnits != null && InsertUnits != "")
                        {
                            for (int k = 0; k < arrInsertUnits.Length; k++)
                            {
                                strIn = strIn + "Convert('" + arrInsertUnits[k].Split('>')[0].ToString() + "', 'System.Guid'),";
                            }
                            if (strIn.IndexOf(',') > -1)
                            {
                                strIn = strIn.Substring(0, strIn.Length - 1);
                            }
                        }
                        //取得更新的单位行
                        DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                        //导入规则
                        ImportRule r = new ImportRule(this.forderPath, strTblName[i].ToUpper());
                        //单位更新SQL
                        r = new ImportRule(r.RuleTable, strTblName[i].ToUpper());
                        //判断此表是否包含b00(不包含的话就不delete)
                        bool isHaveb001 = r.checkMoreTable(strTblName[i].ToString().ToUpper());
                        //删除单位的ID
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // The second b00 check comes from the table's own rule and decides
                            // whether each matched row is deleted by its b00 before reinsertion.
                            if (isHaveb001)
                            {
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + rows[k]["b00"].ToString() + "'");
                            }
                        }
                        //更新所有、一级企业和其他企业表：先试用导入表的主键更新，如无则试用客户端保存的主键更新
                        string strInsert = "";
                        log.WriteLoge("插入语句规则:" + strTblName[i].ToUpper() + " SQL:" + r.InsertRule);
                        //新的单位ID(因为update的时候没有考虑到unitsforold)
                        string unitsnew = "";
                        //按行操作
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // A fresh GUID is made for each row, used only if the insert rule
                            // contains newid().
                            Guid newUnitid = Guid.NewGuid();
                            strInsert = r.InsertRule;
                            //按列操作
                            for (int j = 0; j < r.InsertSort.Count; j++)
                            {
                                ImportRule.ReplaceSql(ref strInsert, rows[k][r.InsertSort[j].ToString().ToUpper()], r.SortType[r.InsertSort[j].ToString().ToUpper()].ToString(), r.InsertSort[j].ToString().ToUpper());
                            }
                            //替换掉验证唯一性的newid()字段
                            if (isHaveb001)
                            {
                                // Same newid() swap as in the update path. The GUIDs collected
                                // here become the keys of this table's Insert send object.
                                strInsert = strInsert.Replace("newid()", "'" + newUnitid + "'");
                                unitsnew += (newUnitid + ",");
                            }
                            // Each insert follows all deletes for its table, so reinserted rows
                            // are not removed by them.
                            al.Add(strInsert);
                            log.WriteLoge("SQL=:" + strInsert);
                        }
                        //判断一下该信息集是否含有单位的外键，如果没有。说明在ZB18.XML中等其他信息集合不用给外键的值（也就是不用改变新更新的信息集的外键的单位）
                        if (!isHaveb001)
                        {
                            unitsnew = InsertUnitsForOld;
                        }
                        //生成表的对象
                        tableSendObj ts = new tableSendObj(unitsnew, strTblName[i].ToString(), EnumCommon.HandleTypes.Insert);
                        // Registered per table after its rows. When the table has b00 and no rows
                        // matched, unitsnew is empty.
                        spo.Addtable(ts);
                    }
                    else
                    {
                        log.WriteLoge("没有找到信息集(" + strTblName[i] + ")对应的文件");
                        throw (new Exception("没有找到信息集" + strTblName[i] + "对应的文件"));
                    }
                }
            }
            // Reached only after every listed table had its file.
            log.WriteLoge("B01_node_r数据插入开始");
            //插入B01_node_r表
            tableSendObj ts2 = new tableSendObj(InsertUnitsForOld, "B01_node_r", EnumCommon.HandleTypes.Insert);
            // B01_node_r is registered once for all inserted ids, after the per-table work.
            spo.Addtable(ts2);

            // The split is taken from the field again, so each entry still carries '>parentId' and
            // the id is cut out below.
            string[] arrinsertunit = InsertUnits.Split(',');
            string sql = "";
            for (int i = 0; i < arrinsertunit.Length; i++)
            {
                // The EXISTS guard makes each statement add nothing for a B00 that is already
                // linked, so the list never adds a second B01_node_r row for the same B00. pk is
                // always 1 and nodeid comes from the session.
                sql = "if not  EXISTS (select * from B01_node_r where B00 ='" + arrinsertunit[i].Split('>')[0].ToString() + "' )  insert into B01_node_r(b00,pk,nodeid) values ('" + arrinsertunit[i].Split('>')[0].ToString() + "',1 ,'" + nodeid + "')";
                log.WriteLoge("B01_node_r_sql:" + sql);
                al.Add(sql);
            }
            log.WriteLoge("B01_node_r_sql数据插入结束");
            //取出ZB02_Agent.xml并对ZB02的信息集操作
            DataTable dtZB02_Agent = new DataTable();
            DataSet dsZB02_Agent = new DataSet();
            // Read without an existence check, so the package must hold ZB02_Agent.xml for the
            // insert to get past this point.
            dsZB02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
            dtZB02_Agent = dsZB02_Agent.Tables[0];
            //插入新的单位的数据,插入 Hiber层次数据

            ArrayList arratotherzb = new ArrayList();
            // Without B01_Agent.xml no zb02 or zb02_hiber statements are built and those tables
            // are not registered. The method still returns the B01, table and B01_node_r
            // statements.
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01_Agent.xml"))
            {
                string unitsForZB02 = "";
                //读数据集
                DataSet ds = new DataSet();
                ds.ReadXml(this.forderPath + @"\" + "B01_Agent.xml", XmlReadMode.ReadSchema);

                // The agent copy of B01 is the table whose rows are returned as children of a unit
                // and walked by TraverseLevel.
                DataTable dt = ds.Tables[0];
                //插入条件
                string[] arrInsertUnits = InsertUnits.Split(',');
                //取出zb02_Agent并与现有表比较，做出插入和更新的操作
                DataSet dsZb02_Agent = new DataSet();
                dsZb02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
                DataTable ZB02Table = dsZb02_Agent.Tables[0];
                // A second split of the same list, so the rewriting below changes only the strings
                // sent to spo, not the entries read by the statement loop further down.
                string[] arrUnitsForZB02 = InsertUnits.Split(',');
                string hiberUnits = "";
                //没有挂载父单位的单位，插入的外键变为全0
                if (InsertUnits != null && InsertUnits != "")
                {
                    for (int k = 0; k < arrUnitsForZB02.Length; k++)
                    {
                        // An entry with nothing after '>' gets the all-zero GUID as its parent in
                        // the send string only. Example: "g1>p1,g2>" gives unitsForZB02 "g1,g2"
                        // and hiberUnits "g1>p1,g2>00000000-0000-0000-0000-000000000000".
                        if (arrUnitsForZB02[k].ToString().Split('>')[1].ToString() == "")
                        {
                            arrUnitsForZB02[k] = arrUnitsForZB02[k].ToString().Split('>')[0].ToString() + ">00000000-0000-0000-0000-000000000000";
                        }
                        unitsForZB02 += arrUnitsForZB02[k].ToString().Split('>')[0].ToString() + ",";
                        // hiberUnits is joined without a leading comma by starting from the first
                        // entry and prefixing a comma only after that.
                        hiberUnits = hiberUnits == "" ? arrUnitsForZB02[k].ToString() : hiberUnits + "," + arrUnitsForZB02[k].ToString();
                    }

                    if (unitsForZB02.IndexOf(',') > -1)
                    {
                        unitsForZB02 = unitsForZB02.Substring(0, unitsForZB02.Length - 1);
                    }
                }
                // Registered only when at least one non-blank id remains. The zb02_hiber keys use
                // '=' in place of '>', for example "g1=p1".
                if (unitsForZB02.Replace(",", "").Replace(" ", "") != "")
                {
                    tableSendObj ts1 = new tableSendObj(unitsForZB02, "zb02", EnumCommon.HandleTypes.Insert);
                    spo.Addtable(ts1);
                    tableSendObj ts3 = new tableSendObj(hiberUnits.Replace(">", "="), "zb02_hiber", EnumCommon.HandleTypes.Insert);
                    spo.Addtable(ts3);
                }
                // The loop reads the original entries, so an empty parent still takes the branch
                // below rather than the all-zero GUID.
                for (int i = 0; i < arrInsertUnits.Length; i++)
                {
                    //如果ZB02.Xml 文件中没有记录则在ZB02中插入记录,其外键设为全0.
                    if (arrInsertUnits[i].Split('>')[1].Trim().Length == 0)
                    {
                        // With an empty parent, ZB02InsertOrUpdate puts in the all-zero GUID
                        // itself, and the unit gets a single zb02_hiber row at level 0.
                        this.ZB02InsertOrUpdate("zb02", ZB02Table, arrInsertUnits[i].Split('>')[0], arrInsertUnits[i].Split('>')[1], ref al);
                        al.Add(this.getZb02_hiber(arrInsertUnits[i].Split('>')[0], "00000000-0000-0000-0000-000000000000", 0));

                    }
                    //插入hiber表数据 因为应重视分布导入不是一下让往里导那么多的单位基本上是几十个左右，
                    //如果要考虑上w万个单位的话，就得从新写一个算法或者线程来实现，单位多了不太合理，所以暂不考虑用算法来弄。
                    else
                    {
                        // Loads the parent's own zb02_hiber rows, meaning its parent codes with
                        // their levels. This reads the database as it stands: the statements in al
                        // are only collected here, so a parent inserted earlier in the same list
                        // is not yet visible.
                        DataTable dtParentIDs = DataSource.ExecuteQuery("select * from zb02_hiber where dmcod='" + arrInsertUnits[i].Split('>')[1].Replace("'", "''") + "'");
                        this.ZB02InsertOrUpdate("zb02", ZB02Table, arrInsertUnits[i].Split('>')[0], arrInsertUnits[i].Split('>')[1], ref al);
                        //保存与挂载父类相关的记录。
                        foreach (DataRow r in dtParentIDs.Rows)
                        {
                            // Each parent row is rewritten in memory to describe the new unit, one
                            // level further away. Example: rows (p1,a1,1) and (p1,a2,2) become
                            // (g1,a1,2) and (g1,a2,3).
                            r["dmcod"] = arrInsertUnits[i].Split('>')[0].ToString();
                            // Rows at level 0 stay in the table with level 0 and produce no
                            // statement.
                            if (Convert.ToInt16(r["DmParentLev"]) != 0)
                            {
                                r["DmParentLev"] = Convert.ToInt16(r["DmParentLev"]) + 1;
                                al.Add(this.getZb02_hiber(arrInsertUnits[i].Split('>')[0].ToString(), r["DmParentCod"].ToString(), Convert.ToInt16(r["DmParentLev"])));
                            }
                        }
                        // The direct link to the parent is added at level 1, or at level 0 when
                        // the parent is the all-zero GUID. It is kept in dtParentIDs so that
                        // descendants can build their levels on it.
                        DataRow dr = dtParentIDs.NewRow();
                        if (arrInsertUnits[i].Split('>')[1].ToString() == "00000000-0000-0000-0000-000000000000")
                        {
                            dr["DmParentLev"] = 0;
                        }
                        else { dr["DmParentLev"] = 1; }
                        // The column is named dmparentcod here and DmParentCod elsewhere; DataRow
                        // column lookup falls back to a case-insensitive match, so both names
                        // reach the same column.
                        dr["dmparentcod"] = arrInsertUnits[i].Split('>')[1].ToString();
                        dr["dmcod"] = arrInsertUnits[i].Split('>')[0].ToString();
                        dtParentIDs.Rows.Add(dr);
                        // This statement for the direct parent is added after the inherited rows
                        // for the unit.
                        al.Add(getZb02_hiber(arrInsertUnits[i].Split('>')[0].ToString(), arrInsertUnits[i].Split('>')[1].ToString(), Convert.ToInt16(dr["DmParentLev"])));
                        //这里是按层次插入数据，就是说这里调用的方法可以一下把树状的数据结构按层次插入。
                        //比如说，插入b,B,C要插入的东东，是建在A的父类下面A层次下边，那么不但要插入B，还要顺带着把C也插入。
                        DataRow[] dcr = B01.GetByParentFromDataTable(arrInsertUnits[i].Split('>')[0].ToString(), dt);
                        // Each row returned for this id from B01_Agent.xml is passed on with its
                        // 单位ID and dmparentcod. TraverseLevel then recurses below it and extends
                        // dtParentIDs as it goes.
                        if (dcr.Length > 0)
                        {
                            foreach (DataRow dr1 in dcr)
                            {
                                this.TraverseLevel(dr1["单位ID"].ToString(), dr1["dmparentcod"].ToString(), ref al, dt, ref dtParentIDs, ZB02Table);

                            }
                        }
                        //暂不处理下级联动更新，分布下级控件你更新不了那么多的数据。
                    }
                }
            }
            log.WriteLoge("GetUnitsInsertSql方法结束:");
            return al;
        }
        /// <summary>
        /// 非分布导入调用的方法：得到插入单位的插入语句
        /// </summary>
        /// <returns></returns>
        public ArrayList GetUnitsInsertSql()
        {
            //得到Agent中的单位唯一标识记录保存的值
            string InsertUnitsForOld = "";
            // Non-distributed insert. It runs the same steps as the overload above without send
            // objects, adds an s_SystemID_B01_R row per unit, and its hierarchy pass has no
            // all-zero rewriting because nothing is sent.
            log.WriteLoge("GetUnitsInsertSql方法开始:");
            //传入插入单位个数为空，返回空
            if (this.InsertUnits.Trim().Length == 0)
            {
                return new ArrayList();
            }
            ArrayList al = new ArrayList();
            //先插入B01
            log.WriteLoge("判断b01.xml是否存在");
            // B01.xml is required here as well; its absence throws before any statement is built.
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01.xml"))
            {
                //读数据集
                DataSet ds = new DataSet();
                ds.ReadXml(this.forderPath + @"\" + "B01.xml", XmlReadMode.ReadSchema);
                //表
                DataTable dt = ds.Tables[0];
                //插入条件
                string strIn = InsertUnits;
                // The entries still carry '>parentId', and only the part before '>' becomes a
                // filter term or a key.
                string[] arrInsertUnits = strIn.Split(',');
                strIn = "";
                if (InsertUnits != null && InsertUnits != "")
                {
                    for (int i = 0; i < arrInsertUnits.Length; i++)
                    {
                        strIn = strIn + "Convert('" + arrInsertUnits[i].Split('>')[0].ToString() + "', 'System.Guid'),";
                        // The bare id list is collected as in the distributed overload, even
                        // though no send object is registered in this method.
                        InsertUnitsForOld = InsertUnitsForOld + arrInsertUnits[i].Split('>')[0].ToString() + ",";
                    }
                    if (strIn.IndexOf(',') > -1)
                    {
                        strIn = strIn.Substring(0, strIn.Length - 1);
                    }
                    if (InsertUnitsForOld.IndexOf(',') > -1)
                    {
                        InsertUnitsForOld = InsertUnitsForOld.Substring(0, InsertUnitsForOld.Length - 1);
                    }
                }
                //生成表的对象
                tableSendObj ts = new tableSendObj(InsertUnitsForOld, "B01", EnumCommon.HandleTypes.Insert);

                //取得单位更新行
                DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                //更新行数
                this.unitcount += rows.Length;
                // Logs how many of the requested ids were actually found in B01.xml.
                log.WriteLoge("b00 的个数为" + rows.Length.ToString());
                //导入规则
                ImportRule r = new ImportRule(this.forderPath, "B01");
                // The rule is rebuilt from its own RuleTable, and InsertRule supplies the
                // statement text for each row.
                r = new ImportRule(r.RuleTable, "B01");
                //单位插入SQL
                string strInsert = "";
                log.WriteLoge("插入语句规则:B01 ； SQL:" + r.InsertRule);
                //更新所有、一级企业和其他企业表：使用客户端保存的主键插入
                for (int i = 0; i < rows.Length; i++)
                {
                    //代替规则语句中相应字段
                    strInsert = r.InsertRule;
                    log.WriteLoge("开始生成第" + i.ToString() + "个b01插入sql");
                    for (int j = 0; j < r.InsertSort.Count; j++)
                    {
                        // No newid() swap and no flag substitution here, so each insert goes into
                        // the list as ReplaceSql leaves it.
                        ImportRule.ReplaceSql(ref strInsert, rows[i][r.InsertSort[j].ToString().ToUpper()], r.SortType[r.InsertSort[j].ToString().ToUpper()].ToString(), r.InsertSort[j].ToString().ToUpper());
                    }
                    //将生成好的最终Sql加入列表
                    al.Add(strInsert);
                    log.WriteLoge("SQL=:" + strInsert);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(B01)对应的文件");
                throw (new Exception("没有找到信息集B01对应的文件"));
            }
            //------------------插入其他表----------------
            log.WriteLoge("导入其他表开始");
            //判断文件是否存在
            string[] strTblName = this.tblName.Split(',');

            // Tables are processed in tblName order, each with its deletes ahead of its inserts.
            for (int i = 0; i < strTblName.Length; i++)
            {
                if (strTblName[i].ToString().ToUpper() != "B01")
                {
                    // Logged before the file check, so a missing file can be traced to the last
                    // table named in the log.
                    log.WriteLoge("开始导入" + strTblName[i].ToString());
                    //判断此表是否包含b00(不包含的话就不delete)
                    bool isHaveb00 = new ImportRule().checkMoreTable(strTblName[i].ToString().ToUpper());
                    //得到要插入的单位数组
                    string[] arrInsertUnits = InsertUnits.Split(',');
                    //删除
                    for (int k = 0; k < arrInsertUnits.Length; k++)
                    {
                        if (arrInsertUnits[k].ToString().Trim().Length > 0)
                        {
                            //只有包含b00的才删除，才称为当前单位的信息
                            if (isHaveb00)
                            {
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + arrInsertUnits[k].ToString() + "'");
                            }
                        }
                    }
                    if (System.IO.File.Exists(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml"))
                    {
                        //读数据集
                        DataSet ds = new DataSet();
                        ds.ReadXml(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                        DataTable dt = ds.Tables[0];
                        //插入条件
                        string strIn = "";
                        // The filter uses only the id before '>' of each entry.
                        if (InsertUnits != null && InsertUnits != "")
                        {
                            for (int k = 0; k < arrInsertUnits.Length; k++)
                            {
                                strIn = strIn + "Convert('" + arrInsertUnits[k].Split('>')[0].ToString() + "', 'System.Guid'),";
                            }
                            if (strIn.IndexOf(',') > -1)
                            {
                                strIn = strIn.Substring(0, strIn.Length - 1);
                            }
                        }
                        //取得更新的单位行
                        DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                        //导入规则
                        ImportRule r = new ImportRule(this.forderPath, strTblName[i].ToUpper());
                        //单位更新SQL
                        r = new ImportRule(r.RuleTable, strTblName[i].ToUpper());
                        //判断此表是否包含b00(不包含的话就不delete)
                        bool isHaveb001 = r.checkMoreTable(strTblName[i].ToString().ToUpper());
                        //删除单位的ID
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // Matched rows get a delete keyed on the b00 read from the file, ahead
                            // of the inserts below.
                            if (isHaveb001)
                            {
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + rows[k]["b00"].ToString() + "'");
                            }
                        }
                        //更新所有、一级企业和其他企业表：先试用导入表的主键更新，如无则试用客户端保存的主键更新
                        string strInsert = "";
                        log.WriteLoge("插入语句规则:" + strTblName[i].ToUpper() + " SQL:" + r.InsertRule);
                        //按行操作
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // Each row starts from a fresh copy of the insert rule.
                            strInsert = r.InsertRule;
                            //按列操作
                            for (int j = 0; j < r.InsertSort.Count; j++)
                            {
                                ImportRule.ReplaceSql(ref strInsert, rows[k][r.InsertSort[j].ToString().ToUpper()], r.SortType[r.InsertSort[j].ToString().ToUpper()].ToString(), r.InsertSort[j].ToString().ToUpper());
                            }
                            al.Add(strInsert);
                            log.WriteLoge("SQL=:" + strInsert);
                        }
                    }
                    else
                    {
                        log.WriteLoge("没有找到信息集(" + strTblName[i] + ")对应的文件");
                        throw (new Exception("没有找到信息集" + strTblName[i] + "对应的文件"));
                    }
                }
            }
            log.WriteLoge("B01_node_r数据插入开始");
            //得到插入单位的个数
            string[] arrinsertunit = InsertUnits.Split(',');
            string sql = "";
            // One pair of statements per entry, including blank entries, since this loop has no
            // blank check.
            for (int i = 0; i < arrinsertunit.Length; i++)
            {
                sql = "if not  EXISTS (select * from B01_node_r where B00 ='" + arrinsertunit[i].Split('>')[0].ToString() + "' )  insert into B01_node_r(b00,pk,nodeid) values ('" + arrinsertunit[i].Split('>')[0].ToString() + "',1 ,'" + nodeid + "')";
                log.WriteLoge("B01_node_r_sql:" + sql);
                // Each unit gets the guarded B01_node_r insert and an s_SystemID_B01_R row with a
                // new rid, systemid '2000' and the session node id. The second statement has no
                // EXISTS guard, so running the list twice adds another s_SystemID_B01_R row.
                al.Add(sql);
                //写入菜单关系表
                al.Add("insert into s_SystemID_B01_R(rid,systemid,b00,nodeid) values ('" + System.Guid.NewGuid().ToString() + "','2000','" + arrinsertunit[i].Split('>')[0].ToString() + "','" + nodeid + "')");
            }
            log.WriteLoge("B01_node_r_sql数据插入结束");
            //取出ZB02_Agent.xml并对ZB02的信息集操作
            DataTable dtZB02_Agent = new DataTable();
            DataSet dsZB02_Agent = new DataSet();
            // The package must contain ZB02_Agent.xml, because it is read here without a check.
            dsZB02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
            dtZB02_Agent = dsZB02_Agent.Tables[0];
            //插入新的单位的数据,插入 Hiber层次数据

            ArrayList arratotherzb = new ArrayList();
            // Same hierarchy pass as the distributed overload, minus the send objects.
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01_Agent.xml"))
            {
                //读数据集
                DataSet ds = new DataSet();
                ds.ReadXml(this.forderPath + @"\" + "B01_Agent.xml", XmlReadMode.ReadSchema);

                DataTable dt = ds.Tables[0];
                //插入条件
                string[] arrInsertUnits = InsertUnits.Split(',');
                //取出zb02_Agent并与现有表比较，做出插入和更新的操作
                DataSet dsZb02_Agent = new DataSet();
                dsZb02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
                // ZB02Table supplies the code row for each unit. ZB02InsertOrUpdate needs exactly
                // one agent row per dmcod.
                DataTable ZB02Table = dsZb02_Agent.Tables[0];
                for (int i = 0; i < arrInsertUnits.Length; i++)
                {
                    //如果ZB02.Xml 文件中没有记录则在ZB02中插入记录,其外键设为全0.
                    if (arrInsertUnits[i].Split('>')[1].Trim().Length == 0)
                    {
                        this.ZB02InsertOrUpdate("zb02", ZB02Table, arrInsertUnits[i].Split('>')[0], arrInsertUnits[i].Split('>')[1], ref al);
                        // A unit without a parent gets a level-0 link to the all-zero GUID.
                        al.Add(this.getZb02_hiber(arrInsertUnits[i].Split('>')[0], "00000000-0000-0000-0000-000000000000", 0));

                    }
                    //插入hiber表数据 因为应重视分布导入不是一下让往里导那么多的单位基本上是几十个左右，
                    //如果要考虑上w万个单位的话，就得从新写一个算法或者线程来实现，单位多了不太合理，所以暂不考虑用算法来弄。
                    else
                    {
                        // The parent id has its quotes doubled and is matched against dmcod in the
                        // live zb02_hiber table.
                        DataTable dtParentIDs = DataSource.ExecuteQuery("select * from zb02_hiber where dmcod='" + arrInsertUnits[i].Split('>')[1].Replace("'", "''") + "'");
                        this.ZB02InsertOrUpdate("zb02", ZB02Table, arrInsertUnits[i].Split('>')[0], arrInsertUnits[i].Split('>')[1], ref al);
                        //保存与挂载父类相关的记录。
                        foreach (DataRow r in dtParentIDs.Rows)
                        {
                            // Reassigning dmcod makes the fetched rows describe the new unit, so
                            // TraverseLevel can find them as the ancestry of its children.
                            r["dmcod"] = arrInsertUnits[i].Split('>')[0].ToString();
                            if (Convert.ToInt16(r["DmParentLev"]) != 0)
                            {
                                r["DmParentLev"] = Convert.ToInt16(r["DmParentLev"]) + 1;
                                al.Add(this.getZb02_hiber(arrInsertUnits[i].Split('>')[0].ToString(), r["DmParentCod"].ToString(), Convert.ToInt16(r["DmParentLev"])));
                            }
                        }
                        // The direct parent row is added to the same in-memory table, at level 1
                        // or at 0 for the all-zero GUID.
                        DataRow dr = dtParentIDs.NewRow();
                        if (arrInsertUnits[i].Split('>')[1].ToString() == "00000000-0000-0000-0000-000000000000")
                        {
                            dr["DmParentLev"] = 0;
                        }
                        else { dr["DmParentLev"] = 1; }
                        dr["dmparentcod"] = arrInsertUnits[i].Split('>')[1].ToString();
                        dr["dmcod"] = arrInsertUnits[i].Split('>')[0].ToString();
                        dtParentIDs.Rows.Add(dr);
                        // The level is read back from the new row, so the statement matches the
                        // row that descendants will inherit from.
                        al.Add(getZb02_hiber(arrInsertUnits[i].Split('>')[0].ToString(), arrInsertUnits[i].Split('>')[1].ToString(), Convert.ToInt16(dr["DmParentLev"])));
                        //这里是按层次插入数据，就是说这里调用的方法可以一下把树状的数据结构按层次插入。
                        //比如说，插入b,B,C要插入的东东，是建在A的父类下面A层次下边，那么不但要插入B，还要顺带着把C也插入。
                        DataRow[] dcr = B01.GetByParentFromDataTable(arrInsertUnits[i].Split('>')[0].ToString(), dt);
                        if (dcr.Length > 0)
                        {
                            foreach (DataRow dr1 in dcr)
                            {
                                // For each descendant, TraverseLevel also sets B0144B and replaces
                                // its zb02_hiber rows.
                                this.TraverseLevel(dr1["单位ID"].ToString(), dr1["dmparentcod"].ToString(), ref al, dt, ref dtParentIDs, ZB02Table);

                            }
                        }
                        //暂不处理下级联动更新，分布下级控件你更新不了那么多的数据。
                    }
                }
            }
            log.WriteLoge("GetUnitsInsertSql方法结束:");
            return al;
        }
        /// <summary>
        /// 分布用的方法：得到指定插入单位的插入语句
        /// </summary>
        /// <param name="InsertUnits1">要插入的单位列表</param>
        /// <param name="spo">分布报文对象</param>
        public ArrayList GetUnitsInsertSqlSingle(string InsertUnits1, ref SendParaObj spo)
        {
            // Distributed insert driven by the InsertUnits1 argument rather than the field. It
            // builds B01 rows, table rows, B01_node_r and s_SystemID_B01_R, with their send
            // objects. It does no zb02 or zb02_hiber work; GetUnitHiber builds those statements
            // from the InsertUnits field.
            log.WriteLoge("GetUnitsInsertSqlSingle方法开始:");
            log.WriteLoge("this.InsertUnits的值" + InsertUnits);
            //传入插入单位个数为空，返回空
            if (InsertUnits.Trim().Length == 0)
            {
                // The emptiness test is on the InsertUnits field, while everything after it reads
                // the InsertUnits1 argument.
                return new ArrayList();
            }
            ArrayList al = new ArrayList();
            //先插入B01
            string InsertUnitsForOld = "";
            // B01.xml is required; a missing file throws before any send object is registered.
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01.xml"))
            {
                //读数据集
                DataSet ds = new DataSet();
                ds.ReadXml(this.forderPath + @"\" + "B01.xml", XmlReadMode.ReadSchema);
                log.WriteLoge("找到B01.xml");
                //表
                DataTable dt = ds.Tables[0];
                //插入条件
                string strIn = InsertUnits1;
                string[] arrInsertUnits = strIn.Split(',');
                strIn = "";
                // An empty or null InsertUnits1 leaves strIn empty, and the Select below then gets
                // an empty IN list.
                if (InsertUnits1 != null && InsertUnits1 != "")
                {
                    //替换nodeID分布导入有的时候有的时候会自动添加添加单位的nodeid
                    for (int i = 0; i < arrInsertUnits.Length; i++)
                    {
                        strIn = strIn + "Convert('" + arrInsertUnits[i].Split('>')[0].ToString() + "', 'System.Guid'),";
                        InsertUnitsForOld = InsertUnitsForOld + arrInsertUnits[i].Split('>')[0].ToString() + ",";
                    }
                    if (strIn.IndexOf(',') > -1)
                    {
                        strIn = strIn.Substring(0, strIn.Length - 1);
                    }
                    if (InsertUnitsForOld.IndexOf(',') > -1)
                    {
                        InsertUnitsForOld = InsertUnitsForOld.Substring(0, InsertUnitsForOld.Length - 1);
                    }
                }
                //生成插入表的对象
                tableSendObj ts = new tableSendObj(InsertUnitsForOld, "B01", EnumCommon.HandleTypes.Insert);
                // B01 is registered with every id in InsertUnits1 before the rows are read.
                spo.Addtable(ts);
                DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                log.WriteLoge("b01的个数" + rows.Length);
                //更新行数
                this.unitcount += rows.Length;
                //导入规则
                ImportRule r = new ImportRule(this.forderPath, "B01");
                // As in the other paths, the rule is rebuilt from its own RuleTable before
                // InsertRule is used.
                r = new ImportRule(r.RuleTable, "B01");
                //单位插入SQL
                string strInsert = "";
                log.WriteLoge("插入语句规则:B01 ； SQL:" + r.InsertRule);
                //更新所有、一级企业和其他企业表：使用客户端保存的主键插入
                for (int i = 0; i < rows.Length; i++)
                {
                    //代替规则语句中相应字段
                    strInsert = r.InsertRule;
                    for (int j = 0; j < r.InsertSort.Count; j++)
                    {
                        // Same SYSTEM_ID-driven flag values as in GetUnitsUpdateSql(ref spo),
                        // applied here to the insert rule.
                        if (r.InsertSort[j].ToString().ToUpper() == "BJXB0198")
                        {
                            //替换1或者0 0所有企业(bjxb0199) 1 工会（bjxb0198）
                            if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "2000")
                            {
                                strInsert = strInsert.Replace("{BJXB0198}", "1");
                            }
                            else
                            {
                                strInsert = strInsert.Replace("{BJXB0198}", "0");
                            }
                        }
                        if (r.InsertSort[j].ToString().ToUpper() == "BJXB0199")
                        {
                            //替换1或者0 0所有企业(bjxb0199) 1 工会（bjxb0198）
                            if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011")
                            {
                                strInsert = strInsert.Replace("{BJXB0199}", "1");
                            }
                            else
                            {
                                strInsert = strInsert.Replace("{BJXB0199}", "0");
                            }
                        }
                        // ReplaceSql edits strInsert in place for each column in InsertSort, after
                        // any flag placeholder has been replaced.
                        ImportRule.ReplaceSql(ref strInsert, rows[i][r.InsertSort[j].ToString().ToUpper()], r.SortType[r.InsertSort[j].ToString().ToUpper()].ToString(), r.InsertSort[j].ToString().ToUpper());
                    }
                    //将生成好的最终Sql加入列表
                    al.Add(strInsert);
                    log.WriteLoge("SQL=:" + strInsert);
                }
            }
            else
            {
                log.WriteLoge("没有找到信息集(B01)对应的文件");
                throw (new Exception("没有找到信息集B01对应的文件"));
            }
            //判断文件是否存在
            string[] strTblName = this.tblName.Split(',');

            // Each listed table except B01 is handled in tblName order.
            for (int i = 0; i < strTblName.Length; i++)
            {
                if (strTblName[i].ToString().ToUpper() != "B01")
                {
                    //判断此表是否包含b00(不包含的话就不delete)
                    bool isHaveb00 = new ImportRule().checkMoreTable(strTblName[i].ToString().ToUpper());
                    //得到要插入的单位数组
                    string[] arrInsertUnits = InsertUnits1.Split(',');
                    if (isHaveb00)
                    {
                        // Here getRecordID's answer itself becomes the key list of a Delete send
                        // object, instead of the unit ids with Delete_Insert as in the other
                        // distributed paths.
                        string id_new = spo.getRecordID("b00", InsertUnitsForOld, strTblName[i].ToString());
                        if (id_new != "")//可能要增加的单位，原库中根本没有 {增加单位时会提示这种错误}
                        {
                            //生成表的对象
                            tableSendObj ts2 = new tableSendObj(id_new, strTblName[i].ToString(), EnumCommon.HandleTypes.Delete);
                            spo.Addtable(ts2);
                        }
                    }
                    //删除
                    for (int k = 0; k < arrInsertUnits.Length; k++)
                    {
                        if (arrInsertUnits[k].ToString().Trim().Length > 0)
                        {
                            //只有包含b00的才删除，才称为当前单位的信息
                            if (isHaveb00)
                            {
                                // The delete uses the bare id before '>'.
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + arrInsertUnits[k].Split('>')[0].ToString() + "'");
                            }
                        }
                    }
                    // Each listed table needs its file, or the method throws.
                    if (System.IO.File.Exists(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml"))
                    {
                        //读数据集
                        DataSet ds = new DataSet();
                        ds.ReadXml(this.forderPath + @"\" + strTblName[i].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                        DataTable dt = ds.Tables[0];
                        //插入条件
                        string strIn = "";
                        if (InsertUnits1 != null && InsertUnits1 != "")
                        {
                            for (int k = 0; k < arrInsertUnits.Length; k++)
                            {
                                strIn = strIn + "Convert('" + arrInsertUnits[k].Split('>')[0].ToString() + "', 'System.Guid'),";
                            }
                            if (strIn.IndexOf(',') > -1)
                            {
                                strIn = strIn.Substring(0, strIn.Length - 1);
                            }
                        }
                        //取得更新的单位行
                        DataRow[] rows = dt.Select("b00 in (" + strIn + ")");
                        //导入规则
                        ImportRule r = new ImportRule(this.forderPath, strTblName[i].ToUpper());
                        //单位更新SQL
                        r = new ImportRule(r.RuleTable, strTblName[i].ToUpper());
                        //判断此表是否包含b00(不包含的话就不delete)
                        bool isHaveb001 = r.checkMoreTable(strTblName[i].ToString().ToUpper());
                        //删除单位的ID
                        for (int k = 0; k < rows.Length; k++)
                        {
                            // Only tables whose own rule reports b00 get the per-row delete.
                            if (isHaveb001)
                            {
                                al.Add(" delete from " + strTblName[i].ToString().ToUpper() + " where b00 ='" + rows[k]["b00"].ToString() + "'");
                            }
                        }
                        //更新所有、一级企业和其他企业表：先试用导入表的主键更新，如无则试用客户端保存的主键更新
                        string strInsert = "";
                        log.WriteLoge("插入语句规则:" + strTblName[i].ToUpper() + " SQL:" + r.InsertRule);
                        // Collects the GUIDs swapped in for newid() below, each followed by a
                        // comma, as keys for this table's send object.
                        string unitsnew = "";
                        //按行操作
                        for (int k = 0; k < rows.Length; k++)
                        {
                            Guid newUnitid = Guid.NewGuid();
                            strInsert = r.InsertRule;
                            //按列操作
                            for (int j = 0; j < r.InsertSort.Count; j++)
                            {
                                ImportRule.ReplaceSql(ref strInsert, rows[k][r.InsertSort[j].ToString().ToUpper()], r.SortType[r.InsertSort[j].ToString().ToUpper()].ToString(), r.InsertSort[j].ToString().ToUpper());
                            }
                            //替换掉验证唯一性的newid()字段
                            if (isHaveb001)
                            {
                                strInsert = strInsert.Replace("newid()", "'" + newUnitid + "'");
                                unitsnew += (newUnitid + ",");
                            }
                            al.Add(strInsert);
                            log.WriteLoge("SQL=:" + strInsert);
                        }
                        //判断一下该信息集是否含有单位的外键，如果没有。说明在ZB18.XML中等其他信息集合不用给外键的值（也就是不用改变新更新的信息集的外键的单位）
                        if (!isHaveb001)
                        {
                            // For tables without b00, the send object gets the inserted unit ids
                            // instead.
                            unitsnew = InsertUnitsForOld;
                        }
                        //生成表的对象
                        tableSendObj ts = new tableSendObj(unitsnew, strTblName[i].ToString(), EnumCommon.HandleTypes.Insert);
                        // One Insert send object per table, added after its statements.
                        spo.Addtable(ts);
                    }
                    else
                    {
                        log.WriteLoge("没有找到信息集(" + strTblName[i] + ")对应的文件");
                        throw (new Exception("没有找到信息集" + strTblName[i] + "对应的文件"));
                    }
                }
            }
            // B01_node_r and s_SystemID_B01_R are handled only after every listed table's file was
            // found.
            log.WriteLoge("B01_node_r数据插入开始");
            //插入B01_node_r表
            tableSendObj ts3 = new tableSendObj(InsertUnitsForOld, "B01_node_r", EnumCommon.HandleTypes.Insert);
            spo.Addtable(ts3);
            // s_SystemID_B01_R is registered alongside B01_node_r because this path also builds
            // statements for it below.
            tableSendObj ts1 = new tableSendObj(InsertUnitsForOld, "s_SystemID_B01_R", EnumCommon.HandleTypes.Insert);
            spo.Addtable(ts1);

            // The entries come from the argument, so each still carries '>parentId' and the id is
            // cut out per statement.
            string[] arrinsertunit = InsertUnits1.Split(',');
            string sql = "";
            for (int i = 0; i < arrinsertunit.Length; i++)
            {
                // Guarded by EXISTS on B00, so an already linked unit gets no second row.
                sql = "if not  EXISTS (select * from B01_node_r where B00 ='" + arrinsertunit[i].Split('>')[0].ToString() + "' )  insert into B01_node_r(b00,pk,nodeid) values ('" + arrinsertunit[i].Split('>')[0].ToString() + "',1 ,'" + nodeid + "')";
                log.WriteLoge("B01_node_r_sql:" + sql);
                al.Add(sql);
                //写入菜单权限表
                al.Add("insert into s_SystemID_B01_R(rid,systemid,b00,nodeid) values ('" + System.Guid.NewGuid().ToString() + "','2000','" + arrinsertunit[i].Split('>')[0].ToString() + "','" + nodeid + "')");

            }
            log.WriteLoge("B01_node_r_sql数据插入结束");
            //取出ZB02_Agent.xml并对ZB02的信息集操作
            DataTable dtZB02_Agent = new DataTable();
            DataSet dsZB02_Agent = new DataSet();
            dsZB02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
            dtZB02_Agent = dsZB02_Agent.Tables[0];
            //分布时不刷新缓存。
            log.WriteLoge("GetUnitsInsertSql方法结束:");
            // The returned list has no zb02 or zb02_hiber statements; those come from
            // GetUnitHiber.
            return al;
        }
        /// <summary>
        /// Builds the zb02 and zb02_hiber statements for the InsertUnits field. For each non-blank
        /// entry it adds a zb02 upsert, sets B0144B to the parent for units that have one, adds the
        /// ancestor rows derived from the parent's stored ancestry, and then does the same for
        /// every descendant found in B01_Agent.xml. Without B01_Agent.xml it returns an empty list
        /// and registers nothing.
        /// </summary>
        public ArrayList GetUnitHiber(ref SendParaObj spo)
        {
            ArrayList al = new ArrayList();
            string unitsForZB02 = "";
            // unitsForZB02 is filled only inside this block, so the registration at the end also
            // depends on this file being present.
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01_Agent.xml"))
            {
                //读数据集
                DataSet ds = new DataSet();
                ds.ReadXml(this.forderPath + @"\" + "B01_Agent.xml", XmlReadMode.ReadSchema);

                DataTable dt = ds.Tables[0];
                //插入条件
                string[] arrInsertUnits = this.InsertUnits.Split(',');
                //取出zb02_Agent并与现有表比较，做出插入和更新的操作
                DataSet dsZb02_Agent = new DataSet();
                dsZb02_Agent.ReadXml(this.forderPath + @"\" + "ZB02_Agent.xml", XmlReadMode.ReadSchema);
                DataTable ZB02Table = dsZb02_Agent.Tables[0];
                // A separate split used only to collect the bare ids.
                string[] arrUnitsForZB02 = InsertUnits.Split(',');
                if (InsertUnits != null && InsertUnits != "")
                {
                    for (int m = 0; m < arrUnitsForZB02.Length; m++)
                    {
                        // Collects the bare ids, so "g1>p1,g2>" gives "g1,g2", for the zb02 send
                        // object at the end.
                        unitsForZB02 += arrUnitsForZB02[m].Split('>')[0].ToString() + ",";
                    }
                    if (unitsForZB02.IndexOf(',') > -1)
                    {
                        unitsForZB02 = unitsForZB02.Substring(0, unitsForZB02.Length - 1);
                    }
                }
                for (int i = 0; i < arrInsertUnits.Length; i++)
                {
                    // Blank entries, such as the single one an empty InsertUnits produces, are
                    // skipped. Every non-blank entry must contain '>' for the Split below.
                    if (arrInsertUnits[i].Trim().Length > 0)
                    {
                        //如果ZB02.Xml 文件中没有记录则在ZB02中插入记录,其外键设为全0.
                        if (arrInsertUnits[i].Split('>')[1].Trim().Length == 0)
                        {
                            // An empty parent reaches ZB02InsertOrUpdate as an empty string, which
                            // that method turns into the all-zero GUID for zb02.
                            this.ZB02InsertOrUpdate("zb02", ZB02Table, arrInsertUnits[i].Split('>')[0], arrInsertUnits[i].Split('>')[1], ref al);
                            al.Add(this.getZb02_hiber(arrInsertUnits[i].Split('>')[0], "00000000-0000-0000-0000-000000000000", 0));
                            //分布导入则加入给的tableobject
                            tableSendObj ts = new tableSendObj(arrInsertUnits[i].Split('>')[0], "zb02", EnumCommon.HandleTypes.Insert);
                            // Parentless units are registered here one by one, and then again with
                            // the whole list at the end of the method.
                            spo.Addtable(ts);
                            // The send key pairs the unit with the all-zero GUID using '='.
                            tableSendObj ts1 = new tableSendObj(arrInsertUnits[i].Split('>')[0] + "=00000000-0000-0000-0000-000000000000", "zb02_hiber", EnumCommon.HandleTypes.Insert);
                            spo.Addtable(ts1);
                        }
                        //插入hiber表数据 因为应重视分布导入不是一下让往里导那么多的单位基本上是几十个左右，
                        //如果要考虑上w万个单位的话，就得从新写一个算法或者线程来实现，单位多了不太合理，所以暂不考虑用算法来弄。
                        else
                        {
                            // The parent's ancestry is read from the database as it stands, not
                            // from statements collected in al.
                            DataTable dtParentIDs = DataSource.ExecuteQuery("select * from zb02_hiber where dmcod='" + arrInsertUnits[i].Split('>')[1].Replace("'", "''") + "'");
                            // After the zb02 upsert, the unit's B0144B is set to the parent id.
                            // This method sets it for the top unit itself, whereas the insert
                            // methods leave it to TraverseLevel, which sets it only for
                            // descendants.
                            this.ZB02InsertOrUpdate("zb02", ZB02Table, arrInsertUnits[i].Split('>')[0], arrInsertUnits[i].Split('>')[1], ref al);
                            //更新B01中的dmcod,这是第一：
                            al.Add("update b01 set B0144B ='" + SqlText(arrInsertUnits[i].Split('>')[1]) + "' where b00 ='" + SqlText(arrInsertUnits[i].Split('>')[0]) + "'");
                            //保存与挂载父类相关的记录。
                            foreach (DataRow r in dtParentIDs.Rows)
                            {
                                // The fetched rows are relabelled with the new unit's id so that
                                // TraverseLevel finds them as the ancestry of its children.
                                r["dmcod"] = arrInsertUnits[i].Split('>')[0].ToString();
                                if (Convert.ToInt16(r["DmParentLev"]) != 0)
                                {
                                    r["DmParentLev"] = Convert.ToInt16(r["DmParentLev"]) + 1;
                                    al.Add(this.getZb02_hiber(arrInsertUnits[i].Split('>')[0].ToString(), r["DmParentCod"].ToString(), Convert.ToInt16(r["DmParentLev"])));
                                }
                            }
                            // The direct parent link, at level 1 or at 0 for the all-zero GUID,
                            // completes the unit's ancestry in memory.
                            DataRow dr = dtParentIDs.NewRow();
                            if (arrInsertUnits[i].Split('>')[1].ToString() == "00000000-0000-0000-0000-000000000000")
                            {
                                dr["DmParentLev"] = 0;
                            }
                            else { dr["DmParentLev"] = 1; }
                            dr["dmparentcod"] = arrInsertUnits[i].Split('>')[1].ToString();
                            dr["dmcod"] = arrInsertUnits[i].Split('>')[0].ToString();
                            dtParentIDs.Rows.Add(dr);
                            // The direct parent statement comes after the inherited ones.
                            al.Add(getZb02_hiber(arrInsertUnits[i].Split('>')[0].ToString(), arrInsertUnits[i].Split('>')[1].ToString(), Convert.ToInt16(dr["DmParentLev"])));
                            //这里是按层次插入数据，就是说这里调用的方法可以一下把树状的数据结构按层次插入。
                            //比如说，插入b,B,C要插入的东东，是建在A的父类下面A层次下边，那么不但要插入B，还要顺带着把C也插入。
                            DataRow[] dcr = B01.GetByParentFromDataTable(arrInsertUnits[i].Split('>')[0].ToString(), dt);
                            // Descendants come from B01_Agent.xml, and each one is written
                            // depth-first by TraverseLevel.
                            if (dcr.Length > 0)
                            {
                                foreach (DataRow dr1 in dcr)
                                {
                                    this.TraverseLevel(dr1["单位ID"].ToString(), dr1["dmparentcod"].ToString(), ref al, dt, ref dtParentIDs, ZB02Table);

                                }
                            }
                        }
                    }
                }
            }
            if (unitsForZB02.Replace(",", "").Replace(" ", "") != "")
            {
                tableSendObj ts = new tableSendObj(unitsForZB02, "zb02", EnumCommon.HandleTypes.Insert);
                spo.Addtable(ts);
                // InsertUnits is sent unchanged apart from the '>' swap, so a parentless entry
                // goes out as "g2=" with nothing after '=', unlike the all-zero form used by
                // GetUnitsInsertSql.
                tableSendObj ts1 = new tableSendObj(InsertUnits.Replace(">", "="), "zb02_hiber", EnumCommon.HandleTypes.Insert);
                spo.Addtable(ts1);

            }
            // Statements for parentless units and for units with parents are interleaved in
            // InsertUnits order.
            return al;
        }
        /// <summary>
        /// Recursively writes one descendant's hierarchy. For unit dmcod under DmParent it sets
        /// B0144B, upserts its zb02 row from the agent table, deletes its existing zb02_hiber rows,
        /// then inserts one row per ancestor plus a level-1 row for the parent. Each of these is
        /// recorded in UnitLevel so that its own children can derive theirs. Example: if UnitLevel
        /// holds (u,p,1) and (u,a,2), child c gets (c,p,2), (c,a,3) and (c,u,1).
        /// </summary>
        private void TraverseLevel(string dmcod, string DmParent, ref ArrayList all, DataTable dt, ref DataTable UnitLevel, DataTable dtZB02_Agent)
        {

            // Points the unit's B01 row at its parent as given by the agent file.
            all.Add("update b01 set B0144B ='" + SqlText(DmParent) + "' where b00 ='" + SqlText(dmcod) + "'");
            //先实现层代码的操作。
            DataRow[] dr = B01.GetByParentFromDataTable(dmcod, dt);
            // The parent's ancestry is looked up in UnitLevel, the in-memory table, not in the
            // database. This works for parents whose rows exist only in this batch of statements.
            DataRow[] parents = UnitLevel.Select("dmcod='" + SqlText(DmParent) + "'");
            //插入到ZB02.Xml 中的记录中去。

            this.ZB02InsertOrUpdate("zb02", dtZB02_Agent, dmcod, DmParent, ref all);
            // The delete comes after the zb02 upsert and before any hiber insert, so the unit's
            // old ancestry is replaced rather than merged with the new one.
            all.Add("delete from zb02_hiber where dmcod ='" + SqlText(dmcod) + "'");
            foreach (DataRow p in parents)
            {
                // Ancestor rows at level 0 are not carried down to the child.
                if (Convert.ToInt16(p["DmParentLev"]) != 0)
                {
                    // The child sits one level further from each of its parent's ancestors, so
                    // their level is increased by 1.
                    all.Add(this.getZb02_hiber(dmcod, p["DmParentCod"].ToString(), Convert.ToInt16(p["DmParentLev"]) + 1));
                    DataRow parent = UnitLevel.NewRow();
                    parent["DmParentCod"] = p["DmParentCod"].ToString();
                    parent["DmParentLev"] = Convert.ToInt16(p["DmParentLev"]) + 1;
                    parent["dmcod"] = dmcod;//这里是一定要修改的，因为一个单位的父类可能会有很多，如果dmcod不修改，那么那个他代表的单位会始终不变。
                    UnitLevel.Rows.Add(parent);
                }
            }
            // Added after the ancestor rows, so grandchildren find this parent at level 1 and turn
            // it into level 2.
            DataRow newRow = UnitLevel.NewRow();
            newRow["DmParentCod"] = DmParent;
            newRow["DmParentLev"] = 1;
            newRow["dmcod"] = dmcod;
            UnitLevel.Rows.Add(newRow);
            // The direct parent statement is always written, even when the parent had no ancestry
            // rows.
            all.Add(this.getZb02_hiber(dmcod, DmParent, 1));
            if (dr.Length > 0)
            {
                foreach (DataRow d in dr)
                {
                    // Depth-first: each child is written in full, with its own descendants, before
                    // the next sibling. Recursion depth equals the depth of the subtree in dt,
                    // which must form a tree for the walk to end.
                    this.TraverseLevel(d["单位ID"].ToString(), d["dmparentcod"].ToString(), ref all, dt, ref UnitLevel, dtZB02_Agent);
                }
            }
            //暂时不实现分布时的下级联动
        }
        /// <summary>
        /// Appends one statement that updates the row for dmcod in zb02, or in the other named code
        /// table, from the agent table's matching row, or inserts that row when it is absent. The
        /// level code comes from the database function named for the table, given the parent id and
        /// the row's DmLevCod.
        /// </summary>
        public void ZB02InsertOrUpdate(string tablename, DataTable ZB02Table, string dmcod, string dmparentid, ref ArrayList al)
        {
            // Matches on dmcod with quotes doubled, so ids containing a quote still compare
            // correctly.
            DataRow[] rTmp = ZB02Table.Select("dmcod ='" + SqlText(dmcod) + "'");
            string sql = "";
            string pGuid = "";
            string dmconfig = "";
            if (tablename.ToUpper() == "ZB02")
            {
                // Null or empty parents become the all-zero GUID, but only for zb02; other tables
                // pass the parent through as given.
                if ((dmparentid ?? "") == "")
                {
                    dmparentid = "00000000-0000-0000-0000-000000000000";
                }
                // pGuid is SQL text calling the database function, so the level code is computed
                // when the statement runs, not here.
                pGuid = "dbo.GetLevelCodZB02('" + SqlText(dmparentid) + "','" + SqlText(rTmp[0]["DmLevCod"].ToString()) + "')";
            }
            else
            {
                pGuid = "dbo.GetLevelCodPartymana('" + SqlText(dmparentid) + "','" + SqlText(rTmp[0]["DmLevCod"].ToString()) + "')";
            }
            // rTmp must hold exactly one row: the level-code expression above already reads
            // rTmp[0], and the statement is only built when Length is 1.
            if (rTmp.Length == 1)
            {
                if (tablename.ToUpper() == "ZB02")
                {
                    // The update branch leaves DmLevCod and InpFrq alone. The insert branch
                    // computes DmLevCod through pGuid and sets InpFrq to one more than the current
                    // maximum, so 7 becomes 8 and an empty table gives isnull(null,0)+1 = 1.
                    // INSERT … SELECT with only aggregates always yields exactly one row, even
                    // from an empty table.
                    sql = " if exists (select * from " + tablename + " where dmcod='" + SqlText(dmcod) + "') " +
                        " update " + tablename + " set " +
                        "  DmGrp='" + SqlText(rTmp[0]["DmGrp"].ToString()) + "', " +
                        " DmCpt='" + SqlText(rTmp[0]["DmCpt"].ToString()) + "', " +
                        " DmAbr1='" + SqlText(rTmp[0]["DmAbr1"].ToString()) + "', " +
                        " DmAbr2='" + SqlText(rTmp[0]["DmAbr2"].ToString()) + "', " +
                        " InpAbr='" + SqlText(rTmp[0]["InpAbr"].ToString()) + "', " +
                        " DmHnd='" + SqlText(rTmp[0]["DmHnd"].ToString()) + "', " +
                        " YesPrv =" + SqlNumber(rTmp[0]["YesPrv"]) + " , Attribute= " + SqlNumber(rTmp[0]["Attribute"]) + "" +
                        ", IsCanUse=" + SqlNumber(rTmp[0]["IsCanUse"]) + " " +
                        " where dmcod='" + SqlText(dmcod) + "'" +
                        " else " +
                        " insert into " + tablename + " (DmCod,DmLevCod,DmGrp,DmCpt,DmAbr1, DmAbr2,InpAbr,DmHnd,InpFrq,YesPrv,Attribute,IsCanUse) select '"
                        + SqlText(dmcod) + "'," + pGuid + ",'" + SqlText(rTmp[0]["DmGrp"].ToString()) + "','" + SqlText(rTmp[0]["DmCpt"].ToString()) + "','" + SqlText(rTmp[0]["DmAbr1"].ToString()) + "','" + SqlText(rTmp[0]["DmAbr2"].ToString()) + "','" + SqlText(rTmp[0]["InpAbr"].ToString()) + "','" + SqlText(rTmp[0]["DmHnd"].ToString()) + "', isnull(max(inpfrq),0)+1 ," + SqlNumber(rTmp[0]["YesPrv"]) + " ," + SqlNumber(rTmp[0]["Attribute"]) + "," + SqlNumber(rTmp[0]["IsCanUse"]) + " " +
                        " from  zb02";
                }
                else
                {
                    // Same statement shape for other code tables, with flag included and the
                    // maximum InpFrq taken from partymana.
                    sql = " if exists (select * from " + tablename + " where dmcod='" + SqlText(dmcod) + "') " +
                        " update " + tablename + " set " +
                        "  DmGrp='" + SqlText(rTmp[0]["DmGrp"].ToString()) + "', " +
                        " DmCpt='" + SqlText(rTmp[0]["DmCpt"].ToString()) + "', " +
                        " DmAbr1='" + SqlText(rTmp[0]["DmAbr1"].ToString()) + "', " +
                        " DmAbr2='" + SqlText(rTmp[0]["DmAbr2"].ToString()) + "', " +
                        " InpAbr='" + SqlText(rTmp[0]["InpAbr"].ToString()) + "', " +
                        " DmHnd='" + SqlText(rTmp[0]["DmHnd"].ToString()) + "', " +
                        " YesPrv =" + SqlNumber(rTmp[0]["YesPrv"]) + " , Attribute= " + SqlNumber(rTmp[0]["Attribute"]) +
                        ", flag=" + SqlNumber(rTmp[0]["flag"]) + ", IsCanUse=" + SqlNumber(rTmp[0]["IsCanUse"]) + " " +
                        " where dmcod='" + SqlText(dmcod) + "'" +
                        " else " +
                        " insert into " + tablename + " (DmCod,DmLevCod,DmGrp,DmCpt,DmAbr1, DmAbr2,InpAbr,DmHnd,InpFrq,YesPrv,Attribute,flag,IsCanUse) select '"
                        + SqlText(dmcod) + "'," + pGuid + ",'" + SqlText(rTmp[0]["DmGrp"].ToString()) + "','" + SqlText(rTmp[0]["DmCpt"].ToString()) + "','" + SqlText(rTmp[0]["DmAbr1"].ToString()) + "','" + SqlText(rTmp[0]["DmAbr2"].ToString()) + "','" + SqlText(rTmp[0]["InpAbr"].ToString()) + "','" + SqlText(rTmp[0]["DmHnd"].ToString()) + "', isnull(max(inpfrq),0)+1 ," + SqlNumber(rTmp[0]["YesPrv"]) + " ," + SqlNumber(rTmp[0]["Attribute"]) + "," + SqlNumber(rTmp[0]["flag"]) + "," + SqlNumber(rTmp[0]["IsCanUse"]) + " " +
                        " from partymana ";
                }
                // Exactly one statement is appended per call, whichever branch ran.
                al.Add(sql);
            }
            else
            {
                throw (new Exception("数据包中ZB02中数据不符合！"));
            }
        }
        /// <summary>
        /// Appends a plain update that copies the agent row's descriptive columns, InpFrq included,
        /// onto the existing code row. If the database has no row for dmcod, the statement changes
        /// nothing. DmLevCod is never written, so the unit keeps its level code.
        /// </summary>
        public void ZB02Update(string tablename, DataTable ZB02Table, string dmcod, ref ArrayList al)
        {
            // The lookup uses the doubled-quote form of dmcod, as in ZB02InsertOrUpdate.
            DataRow[] rTmp = ZB02Table.Select("dmcod ='" + SqlText(dmcod) + "'");
            string sql = "";
            string pGuid = "";
            string dmconfig = "";
            // Exactly one agent row must match dmcod; none or several throw the package-data
            // exception.
            if (rTmp.Length == 1)
            {
                if (tablename.ToUpper() == "ZB02")
                {
                    // SqlNumber writes numeric values bare and anything else quoted, so an empty
                    // cell becomes '' rather than breaking the statement.
                    sql = "   update " + tablename + " set " +
                        "  DmGrp='" + SqlText(rTmp[0]["DmGrp"].ToString()) + "', " +
                        " DmCpt='" + SqlText(rTmp[0]["DmCpt"].ToString()) + "', " +
                        " DmAbr1='" + SqlText(rTmp[0]["DmAbr1"].ToString()) + "', " +
                        " DmAbr2='" + SqlText(rTmp[0]["DmAbr2"].ToString()) + "', " +
                        " InpAbr='" + SqlText(rTmp[0]["InpAbr"].ToString()) + "', " +
                        " DmHnd='" + SqlText(rTmp[0]["DmHnd"].ToString()) + "', " +
                        " InpFrq= " + SqlNumber(rTmp[0]["InpFrq"]) + "," +
                        " YesPrv =" + SqlNumber(rTmp[0]["YesPrv"]) + " , Attribute= " + SqlNumber(rTmp[0]["Attribute"]) +
                        ", IsCanUse=" + SqlNumber(rTmp[0]["IsCanUse"]) + " " +
                        " where dmcod='" + SqlText(dmcod) + "'";
                }
                else
                {
                    // Same update for other tables, with flag written as quoted text.
                    sql = "   update " + tablename + " set " +
                        "  DmGrp='" + SqlText(rTmp[0]["DmGrp"].ToString()) + "', " +
                        " DmCpt='" + SqlText(rTmp[0]["DmCpt"].ToString()) + "', " +
                        " DmAbr1='" + SqlText(rTmp[0]["DmAbr1"].ToString()) + "', " +
                        " DmAbr2='" + SqlText(rTmp[0]["DmAbr2"].ToString()) + "', " +
                        " InpAbr='" + SqlText(rTmp[0]["InpAbr"].ToString()) + "', " +
                        " DmHnd='" + SqlText(rTmp[0]["DmHnd"].ToString()) + "', " +
                        " InpFrq= " + SqlNumber(rTmp[0]["InpFrq"]) + "," +
                        " YesPrv =" + SqlNumber(rTmp[0]["YesPrv"]) + " , Attribute= " + SqlNumber(rTmp[0]["Attribute"]) +
                        ", flag='" + SqlText(rTmp[0]["flag"].ToString()) + "', IsCanUse=" + SqlNumber(rTmp[0]["IsCanUse"]) + " " +
                        " where dmcod='" + SqlText(dmcod) + "'";
                }
                al.Add(sql);
            }
            else
            {
                throw (new Exception("数据包中ZB02中数据不符合！"));
            }
        }
        /// <summary>
        /// Builds an upsert keyed on the pair dmcod and DmParentCod. An existing pair only has its
        /// level changed, so repeated calls for the same pair leave one row. The insert lists no
        /// columns, so it relies on the table's column order being dmcod, parent code, level.
        /// </summary>
        private string getZb02_hiber(string dmcod, string DmParentCod, int DmParentLev)
        {
            string strResult = "";
            // DmParentLev is an int and is written without quotes, for example "...
            // values('g1','p1',2)".
            strResult = "if exists (select * from zb02_hiber where dmcod='" + SqlText(dmcod) +
                "'   and DmParentCod='" + SqlText(DmParentCod) + "') " +
                " update zb02_hiber set DmParentLev=" + DmParentLev + "  where dmcod='" +
                SqlText(dmcod) + "'  and DmParentCod='" + SqlText(DmParentCod) +
                "'  else   " +
                " insert into zb02_hiber values('" + SqlText(dmcod) + "','" + SqlText(DmParentCod) + "'," + DmParentLev + ")";
            return strResult;
        }
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted literal, so a'b becomes
            // a''b. Null stays null, and concatenating null into a string adds nothing.
            return value == null ? null : value.Replace("'", "''");
        }
        private static DataRow FindUnitRow(DataRow[] rows, string id)
        {
            foreach (DataRow row in rows)
            {
                // Linear scan comparing the text of the 单位ID column without regard to case, so an
                // upper-case id in the list still finds its row. Returns the first match, or null
                // when there is none.
                if (string.Equals(row["单位ID"].ToString(), id, StringComparison.OrdinalIgnoreCase))
                {
                    return row;
                }
            }
            return null;
        }
        private static string SqlNumber(object value)
        {
            // The invariant culture keeps a decimal point instead of a culture's comma.
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            decimal number;
            // Text that parses as a decimal under NumberStyles.Float goes out bare, such as 3,
            // -1.5 or 1e3.
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return text;
            }
            // Anything else, including DBNull, whose text is empty, becomes a quoted, escaped
            // literal such as '' or 'True'.
            return "'" + SqlText(text) + "'";
        }
        /// <summary>
        /// 根据一个指定的单位ID来遍历出一个单位树，这个单位树会包括传入的ID和单位是在一个树上的其他单位，目的是操作zb02_hiber表。
        /// </summary>
        /// <param name="UnitRalation">要插入记录的挂载关系</param>
        /// <param name="UnitsTb">所有的单位的集合</param>
        private void GetZb02_hiberSql(ref ArrayList al, DataTable UnitsTb, string UnitRalation, WriteLog log)
        {


        }
        /// <summary>
        /// 递归调用函数来生成zb02_hiber 的SQL 语句这个方法现在基本上不再使用
        /// </summary>
        /// <param name="dtParentIDs">当前ID对应的父类集合</param>
        /// <param name="startHiber">从哪一级开始写hiber</param>
        /// <param name="dmcod">当前要插入层次表的Id</param>
        private void GetHiberSql(DataTable dtParentIDs, int startHiber, string dmcod, ref ArrayList al)
        {
            // Numbers the rows consecutively after startHiber: with startHiber 0 and two rows, the
            // inserts use levels 1 and 2, and each row's Dmcod column supplies the parent id. The
            // level is written inside quotes.
            if (dtParentIDs.Rows.Count > 0)
            {
                for (int i = 0; i < dtParentIDs.Rows.Count; i++)
                {
                    string parentId = dtParentIDs.Rows[i]["Dmcod"].ToString();
                    // startHiber is a value parameter, so the caller's value is not changed by the
                    // increments.
                    startHiber++;
                    al.Add(" insert into ZB02_Hiber(DmCod,DmParentCod,DmParentLev) values('" + SqlText(dmcod) + "','" + SqlText(parentId) + "','" + startHiber + "')");
                }
            }
        }
        /// <summary>
        /// 得到与之相关的insert语句 用于bug的解决 格式化zb02_hiber
        /// </summary>
        /// <param name="strDmCode"></param>
        /// <param name="strHiberTableName"></param>
        /// <param name="strCodeTableName"></param>
        /// <returns></returns>
        public static DataTable GetAllParentCodes(string strDmCode, string strHiberTableName, string strCodeTableName)
        {
            string strSql = "";
            // Joins the code table to the unit's ancestry rows whose level is not 0. It returns
            // each ancestor's code row plus DmParentCod and DmParentLev, ordered by level, so the
            // direct parent at level 1 comes first. Only strDmCode has its quotes doubled; the
            // table names go in as given.
            strSql = "select a.*,b.DmParentCod,b.DmParentLev from " + strCodeTableName +
                " as a,(select DmParentCod,DmParentLev from " + strHiberTableName +
                " where DmParentLev <> 0 and DmCod = '" + (strDmCode == null ? null : strDmCode.Replace("'", "''")) + "') as b where a.DmCod = b.DmParentCod order by b.DmParentLev";
            // The query runs immediately and its result table is returned as is.
            DataTable dt = DataSource.ExecuteQuery(strSql);
            return dt;
        }
        /// <summary>
        /// 根据单位列表得到更新数据库的SQL语句
        /// </summary>
        /// <param name="havegk">true 含有干管处室 false 没有</param>
        /// <returns></returns>
        public ArrayList GetUnitsJB01JB02Sql(string havegk, string haveglcs)
        {
            // Reads two classification codes per unit from B01_Agent.xml and writes them to
            // B01_JB01_R, B01_JB02_R and b01, gated by the string flags. Every matched unit also
            // gets BJXB0199 set to '1'. Without B01_Agent.xml it returns an empty list.
            log.WriteLoge("GetUnitsJB01JB02Sql方法开始:");
            //传入单位个数为空，返回空
            if (this.units.Trim().Length == 0 && InsertUnits.Trim().Length == 0)
            {
                // Both lists are checked, so a package with only inserts still gets its links.
                log.WriteLoge("GetUnitsJB01JB02Sql方法得不到需要更新的单位，方法结束");
                return new ArrayList();
            }
            ArrayList al = new ArrayList();
            //根据传进来的单位读文件，获取B01中的JB01和JB02代码
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01_Agent.xml"))
            {
                DataSet ds = new DataSet();
                // The agent copy of B01 supplies 单位ID and the two code columns read below.
                ds.ReadXml(this.forderPath + @"\" + "B01_Agent.xml", XmlReadMode.ReadSchema);
                DataTable dt = ds.Tables[0];
                //合并单位列表
                units = units == "" ? InsertUnits : units + "," + InsertUnits;
                // The units field itself is overwritten with the merged list, so later calls on
                // this instance, the update methods included, also see the inserted units.
                // Example: units "u1" and InsertUnits "" give "u1,", and the trailing comma is
                // dropped here.
                if ((units.IndexOf(",") > 0) && (units.EndsWith(",")))
                {
                    units = units.Substring(0, units.Length - 1);
                }

                //更新条件
                string[] arrUnits = units.Split(',');
                // The filter is built over the merged list, so each id appears once per entry it
                // came from.
                string strIn = "";
                if (units != null && units != "")
                {
                    for (int i = 0; i < arrUnits.Length; i++)
                    {
                        //去掉'>'后面的数据
                        if (arrUnits[i].IndexOf(">") > -1)
                        {
                            // Entries from InsertUnits carry '>parentId', so only the id goes into
                            // the filter, while update ids are used whole.
                            strIn = strIn + "Convert('" + arrUnits[i].Split('>')[0].ToString() + "', 'System.Guid'),";
                        }
                        else
                        {
                            strIn = strIn + "Convert('" + arrUnits[i].ToString() + "', 'System.Guid'),";
                        }
                    }
                    if (strIn.IndexOf(',') > -1)
                    {
                        strIn = strIn.Substring(0, strIn.Length - 1);
                    }
                }
                //取得更新的单位行
                DataRow[] rows = dt.Select("[单位ID] in (" + strIn + ")");

                //插入新用户B01_JB01_R
                log.WriteLoge("B01_JB01_R数据插入开始");
                string strUpdate = "";
                string strupdatejb = "";
                string deleteb0115 = "";
                //按行操作
                for (int k = 0; k < arrUnits.Length; k++)
                {
                    //去掉'>'后面的数据
                    string unitsnew = "";
                    // The same id extraction as for the filter, so the lookup below compares like
                    // with like.
                    if (arrUnits[k].IndexOf(">") > -1)
                    {
                        unitsnew = arrUnits[k].Split('>')[0].ToString();
                    }
                    else
                    {
                        unitsnew = arrUnits[k].ToString();
                    }
                    string id = unitsnew;
                    // Ids without a row in B01_Agent.xml are skipped, so such a unit gets none of
                    // the statements below.
                    DataRow unitRow = FindUnitRow(rows, id);
                    if (unitRow == null)
                    {
                        continue;
                    }
                    // Upsert keyed on B00 plus the session node id: an existing link for this node
                    // gets the new dmcod, otherwise a row with a database-generated RID is
                    // inserted.
                    strUpdate = "if EXISTS (select * from B01_JB01_R where B00 ='" + SqlText(id) + "' and nodeid='" + nodeid + "')  update B01_JB01_R set dmcod='" + SqlText(unitRow["单位所属管理处室代码"].ToString()) +
                        "'  where B00 ='" + SqlText(id) + "' and nodeid='" + nodeid + "' else " +
                        "\t insert into B01_JB01_R(RID,B00,dmcod,nodeid) values (" +
                        "newid(),'" + SqlText(id) + "','" + SqlText(unitRow["单位所属管理处室代码"].ToString()) +
                        "'  ,'" + nodeid + "')";
                    // The same code is copied onto b01.bjxb0115, so the link table and the unit
                    // row hold the same value.
                    strupdatejb = "update b01 set bjxb0115 = '" + SqlText(unitRow["单位所属管理处室代码"].ToString()) + "' where B00 ='" + SqlText(id) + "'";
                    // The flags are compared with the exact lowercase string "true"; anything
                    // else, "True" included, suppresses these statements.
                    if (haveglcs == "true")
                    {
                        log.WriteLoge("B01_jb01_r_sql:" + strUpdate);
                        al.Add(strUpdate);
                        al.Add(strupdatejb);
                    }

                }
                log.WriteLoge("B01_JB01_R数据插入结束");
                //插入新用户B01_JB02_R
                log.WriteLoge("B01_JB02_R数据插入开始");
                strUpdate = "";
                //按行操作
                for (int k = 0; k < arrUnits.Length; k++)
                {
                    //去掉'>'后面的数据
                    string unitsnew = "";
                    if (arrUnits[k].IndexOf(">") > -1)
                    {
                        unitsnew = arrUnits[k].Split('>')[0].ToString();
                    }
                    else
                    {
                        unitsnew = arrUnits[k].ToString();
                    }
                    string id = unitsnew;
                    DataRow unitRow = FindUnitRow(rows, id);
                    if (unitRow == null)
                    {
                        continue;
                    }
                    // Same upsert pattern for the second link table, using 单位所属归口代码.
                    strUpdate = "if EXISTS (select * from B01_JB02_R where B00 ='" + SqlText(id) + "' and nodeid='" + nodeid + "')" +
                        "  update B01_JB02_R set dmcod='" + SqlText(unitRow["单位所属归口代码"].ToString()) +
                        "'  where B00 ='" + SqlText(id) + "' and nodeid='" + nodeid + "' else " +
                        "\t insert into B01_JB02_R(RID,B00,dmcod,nodeid) values (" +
                        "newid(),'" + SqlText(id) + "','" + SqlText(unitRow["单位所属归口代码"].ToString()) +
                        "'  ,'" + nodeid + "')";
                    // Mirrors the code onto b01.bjxb0114.
                    strupdatejb = "update b01 set bjxb0114 = '" + SqlText(unitRow["单位所属归口代码"].ToString()) + "' where B00 ='" + SqlText(id) + "'";

                    // Gated by havegk, independent of haveglcs.
                    if (havegk == "true")
                    {
                        log.WriteLoge("B01_jb02_r_sql:" + strUpdate);
                        al.Add(strUpdate);
                        al.Add(strupdatejb);
                    }
                    // This update is added for every matched unit, whatever havegk holds.
                    string gganding = "update B01 set BJXB0199 = '1' where b00 = '" + SqlText(id) + "'";//更新干管单位标识
                    al.Add(gganding);
                    log.WriteLoge("更新干管单位标识:" + gganding);
                }
                log.WriteLoge("B01_JB02_R数据插入结束");
            }
            // The list has the JB01 statements for all units first, then the JB02 and flag
            // statements.
            log.WriteLoge("GetUnitsJB01JB02Sql方法结束:");
            return al;
        }
        /// <summary>
        /// 分布1更新数据库，B01_JB01_R，B01_JB02_R表
        /// </summary>
        /// <param name="havegk">true 含有干管处室 false 没有</param>
        /// <param name="spo"></param>
        /// <returns></returns>
        public ArrayList GetUnitsJB01JB02Sql(string havegk, string haveglcs, ref SendParaObj spo)
        {
            // Distributed form of the method above. It does the same merge of InsertUnits into
            // units and builds the same statements, but ids come from the agent row's 单位ID column,
            // the flag update also sets BJXB0198 to '0', and spo gets one Insert send object per
            // link table whose flag is "true".
            log.WriteLoge("GetUnitsJB01JB02Sql方法开始:");
            //传入单位个数为空，返回空
            if (this.units.Trim().Length == 0 && this.InsertUnits.Trim().Length == 0)
            {
                log.WriteLoge("GetUnitsJB01JB02Sql方法得不到需要更新的单位，方法结束");
                return new ArrayList();
            }
            ArrayList al = new ArrayList();
            //根据传进来的单位读文件，获取B01中的JB01和JB02代码
            if (System.IO.File.Exists(this.forderPath + @"\" + "B01_Agent.xml"))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(this.forderPath + @"\" + "B01_Agent.xml", XmlReadMode.ReadSchema);
                DataTable dt = ds.Tables[0];
                //合并单位列表
                units = units == "" ? InsertUnits : units + "," + InsertUnits;
                // Same trailing-comma trim as the non-distributed version; the field is
                // overwritten in the same way.
                if ((units.IndexOf(",") > 0) && (units.EndsWith(",")))
                {
                    units = units.Substring(0, units.Length - 1);
                }

                //更新条件
                string[] arrUnits = units.Split(',');
                string strIn = "";
                // fenbuUnits keeps the bare ids for the send objects. For entries without '>',
                // Split returns the whole entry, so both branches append the same kind of value.
                string fenbuUnits = "";
                if (units != null && units != "")
                {
                    for (int i = 0; i < arrUnits.Length; i++)
                    {
                        //去掉'>'后面的数据
                        if (arrUnits[i].IndexOf(">") > -1)
                        {
                            strIn = strIn + "Convert('" + arrUnits[i].Split('>')[0].ToString() + "', 'System.Guid'),";
                            fenbuUnits = fenbuUnits + arrUnits[i].Split('>')[0].ToString() + ",";
                        }
                        else
                        {
                            strIn = strIn + "Convert('" + arrUnits[i].ToString() + "', 'System.Guid'),";
                            fenbuUnits = fenbuUnits + arrUnits[i].Split('>')[0].ToString() + ",";
                        }
                    }
                    if (strIn.IndexOf(',') > -1)
                    {
                        strIn = strIn.Substring(0, strIn.Length - 1);
                    }
                    if (fenbuUnits.IndexOf(',') > -1)
                    {
                        fenbuUnits = fenbuUnits.Substring(0, fenbuUnits.Length - 1);
                    }
                }
                //取得更新的单位行
                DataRow[] rows = dt.Select("[单位ID] in (" + strIn + ")");

                //插入新用户B01_JB01_R
                log.WriteLoge("B01_JB01_R数据插入开始");
                string strUpdate = "";
                string strinsert = "";
                string deleteb0115 = "";
                //按行操作
                for (int k = 0; k < arrUnits.Length; k++)
                {
                    //去掉'>'后面的数据
                    string unitsnew = "";
                    if (arrUnits[k].IndexOf(">") > -1)
                    {
                        unitsnew = arrUnits[k].Split('>')[0].ToString();
                    }
                    else
                    {
                        unitsnew = arrUnits[k].ToString();
                    }
                    string id = unitsnew;
                    // Ids missing from the agent file are skipped for the statements, though they
                    // remain in fenbuUnits.
                    DataRow unitRow = FindUnitRow(rows, id);
                    if (unitRow == null)
                    {
                        continue;
                    }
                    // Using unitRow's 单位ID rather than the list entry means the statement carries
                    // the id as written in the agent file, whatever case the list used.
                    strUpdate = "if EXISTS (select * from B01_JB01_R where B00 ='" + SqlText(unitRow["单位ID"].ToString()) + "' and nodeid='" + nodeid + "')  update B01_JB01_R set dmcod='" + SqlText(unitRow["单位所属管理处室代码"].ToString()) +
                        "'  where B00 ='" + SqlText(unitRow["单位ID"].ToString()) + "' and nodeid='" + nodeid + "' else " +
                        "\t insert into B01_JB01_R(RID,B00,dmcod,nodeid) values (" +
                        "newid(),'" + SqlText(unitRow["单位ID"].ToString()) + "','" + SqlText(unitRow["单位所属管理处室代码"].ToString()) +
                        "'  ,'" + nodeid + "')";
                    // Copies the code onto b01.bjxb0115 for the same unit.
                    strinsert = "update b01 set bjxb0115 = '" + SqlText(unitRow["单位所属管理处室代码"].ToString()) + "' where B00 ='" + SqlText(unitRow["单位ID"].ToString()) + "'";
                    if (haveglcs == "true")
                    {
                        log.WriteLoge("B01_jb01_r_sql:" + strUpdate);
                        al.Add(strUpdate);
                        al.Add(strinsert);
                    }

                }
                log.WriteLoge("B01_JB01_R数据插入结束");
                // Registered with the whole id list, including ids skipped above for lacking an
                // agent row.
                if (haveglcs == "true")
                {
                    tableSendObj ts = new tableSendObj(fenbuUnits, "B01_JB01_R", EnumCommon.HandleTypes.Insert);
                    spo.Addtable(ts);
                }
                //插入新用户B01_JB02_R
                log.WriteLoge("B01_JB02_R数据插入开始");
                strUpdate = "";
                string strjb = "";
                //按行操作
                for (int k = 0; k < arrUnits.Length; k++)
                {
                    //去掉'>'后面的数据
                    string unitsnew = "";
                    if (arrUnits[k].IndexOf(">") > -1)
                    {
                        unitsnew = arrUnits[k].Split('>')[0].ToString();
                    }
                    else
                    {
                        unitsnew = arrUnits[k].ToString();
                    }
                    string id = unitsnew;
                    DataRow unitRow = FindUnitRow(rows, id);
                    if (unitRow == null)
                    {
                        continue;
                    }
                    // Second link table, keyed the same way on B00 and node id.
                    strUpdate = "if EXISTS (select * from B01_JB02_R where B00 ='" + SqlText(unitRow["单位ID"].ToString()) + "' and nodeid='" + nodeid + "')" +
                        "  update B01_JB02_R set dmcod='" + SqlText(unitRow["单位所属归口代码"].ToString()) +
                        "'  where B00 ='" + SqlText(unitRow["单位ID"].ToString()) + "' and nodeid='" + nodeid + "' else " +
                        "\t insert into B01_JB02_R(RID,B00,dmcod,nodeid) values (" +
                        "newid(),'" + SqlText(unitRow["单位ID"].ToString()) + "','" + SqlText(unitRow["单位所属归口代码"].ToString()) +
                        "'  ,'" + nodeid + "')";
                    strjb = "update b01 set bjxb0114 = '" + SqlText(unitRow["单位所属归口代码"].ToString()) + "' where B00 ='" + SqlText(unitRow["单位ID"].ToString()) + "'";

                    // Gated by havegk; the flag update below is added regardless.
                    if (havegk == "true")
                    {
                        log.WriteLoge("B01_jb02_r_sql:" + strUpdate);
                        al.Add(strUpdate);
                        al.Add(strjb);
                    }
                    // Sets both flag columns for every matched unit.
                    string gganding = "update B01 set BJXB0199 = '1',BJXB0198='0' where b00 = '" + SqlText(unitRow["单位ID"].ToString()) + "'";//更新干管单位标识
                    al.Add(gganding);
                    log.WriteLoge("更新干管单位标识:" + gganding);
                }
                log.WriteLoge("B01_JB02_R数据插入结束");
                // Registered after the loop, only when havegk is "true", even though the flag
                // update above is always built.
                if (havegk == "true")
                {
                    tableSendObj ts = new tableSendObj(fenbuUnits, "B01_JB02_R", EnumCommon.HandleTypes.Insert);
                    spo.Addtable(ts);
                }
            }
            // JB01 statements come first, then JB02 statements with their flag updates, matching
            // the order of the send objects.
            log.WriteLoge("GetUnitsJB01JB02Sql方法结束:");
            return al;
        }
    }
}
