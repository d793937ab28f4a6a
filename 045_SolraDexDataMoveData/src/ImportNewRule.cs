/*
 * Turns field metadata read from s_InfsetDefine and s_fieldsdefine into sp_executesql statement
 * templates for importing rows into a table. It also builds the ordered field lists and the
 * field-to-type-code maps needed to fill those templates. Each constructor queries the database
 * and uses checkMoreTable to decide whether the table holds many records per owner; it then builds
 * either an append-only insert or an update-and-insert pair, leaving out fields matched in a rule
 * table. Every template gives each field a @P parameter, declared by GetColumnDataType and
 * assigned by GetcolumnInsert from a {FIELD} placeholder, which ReplaceSql-style substitution
 * later turns into a literal chosen by the field's type code. The ImportRule-based constructor
 * handles a list of tables at once, stores the results in DtImprtSql and DtSortType, and records
 * any exception message in Error instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Globalization;
using System.IO;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// The constructors fill the public state. The parameterless constructor leaves every template,
    /// list and table null and Error empty.
    /// </summary>
    public class ImportNewRule
    {
        #region 属性定义

        protected string rule;
        protected string path;
        protected string tblcod;
        protected string importSql;
        /// <summary>
        /// Rows name the fields to exclude by tblcod and fldcod. The constructors force the first
        /// four column names to tblcod, fldcod, flag and defined so that the Select filters below
        /// can use them.
        /// </summary>
        protected DataTable ruleTable;
        /// <summary>
        /// sp_executesql text whose trailing assignment list holds {FIELD} placeholders. It cannot
        /// be run as is until every placeholder has been replaced with a literal.
        /// </summary>
        protected string insertRule;
        /// <summary>
        /// For multi-record tables the constructors set this to the same insert text as insertRule.
        /// For single-record tables it is an update keyed on the table's number column.
        /// </summary>
        protected string updateRule;
        /// <summary>
        /// Upper-cased, trimmed field codes in the order they were added to the SET list.
        /// </summary>
        protected ArrayList updateSort;
        /// <summary>
        /// Upper-cased, trimmed field codes that receive placeholders, in parameter order. In
        /// multi-record tables the computed columns (ID, RECORDID, an int A02_ORDER) are left out.
        /// </summary>
        protected ArrayList insertSort;
        /// <summary>
        /// Maps each field code to its upper-cased fldtyp code. The constructors add entries with
        /// Hashtable.Add, so a repeated field code throws ArgumentException.
        /// </summary>
        protected Hashtable sortType;
        /// <summary>
        /// One row per table, built by the ImportRule constructor: tblcod, update text, insert
        /// text, then the comma-joined update and insert field codes. It stays null if that
        /// constructor fails.
        /// </summary>
        private DataTable _dtImportSql;
        /// <summary>
        /// Rows of tblcod, fldcod and fldtype collected by the ImportRule constructor. Unlike
        /// SortType, it can hold the same field code for several tables.
        /// </summary>
        private DataTable _dtsortType;
        /// <summary>
        /// Empty unless the ImportRule constructor caught an exception, in which case it holds that
        /// exception's message.
        /// </summary>
        private string _error = "";
        public string Rule
        {
            get { return rule; }
            set { rule = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string Tblcod
        {
            get { return tblcod; }
            set { tblcod = value; }
        }

        public string ImportSql
        {
            get { return importSql; }
            set { importSql = value; }
        }

        public DataTable RuleTable
        {
            get { return ruleTable; }
            set { ruleTable = value; }
        }

        public string InsertRule
        {
            get { return insertRule; }
            set { insertRule = value; }
        }

        public string UpdateRule
        {
            get { return updateRule; }
            set { updateRule = value; }
        }

        /// <summary>
        /// 更新的排序字段
        /// </summary>
        public ArrayList UpdateSort
        {
            get { return updateSort; }
            set { updateSort = value; }
        }

        /// <summary>
        /// 插入的排序字段
        /// </summary>
        public ArrayList InsertSort
        {
            get { return insertSort; }
            set { insertSort = value; }
        }

        /// <summary>
        /// 字段和类型对应
        /// </summary>
        public Hashtable SortType
        {
            get { return sortType; }
            set { sortType = value; }
        }

        public DataTable DtImprtSql
        {
            get { return _dtImportSql; }
            set { _dtImportSql = value; }
        }

        public DataTable DtSortType
        {
            get { return _dtsortType; }
            set { _dtsortType = value; }
        }

        public String Error
        {
            get {return _error; }
            set {_error = value; }
        }

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ImportNewRule()
        {
        }

        #endregion

        #region 方法名称：checkMoreTable()
        /// <summary>
        /// 判断是否是复杂表
        /// </summary>
        /// <param name="tblcod"></param>
        /// <returns></returns>
        public bool checkMoreTable(string tblcod)
        {
            // Single quotes in tblcod are doubled so the value stays inside the SQL string
            // literal.
            string select = "select  issinglerecord from s_InfsetDefine where tblcod='" + tblcod.Replace("'", "''") + "'";
            object flag = DataSource.ExecuteScalar(select);
            // A NULL issinglerecord, or 0, marks a table holding many records per owner and
            // returns true; any nonzero value returns false. A C# null result also gives true,
            // because Convert.ToInt16 of null is 0.
            if (flag == DBNull.Value || Convert.ToInt16(flag) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 方法名称：GetX00()
        /// <summary>
        /// 取得表的编号列
        /// </summary>
        protected string GetX00(string tblcod)
        {
            // grpcod is matched case-insensitively: 'a' or 'A' gives A00, B gives B00, D gives
            // D00, and any other code falls through to A00. The returned name is the column that
            // the generated WHERE clauses use to key records to their owner.
            string col = DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + tblcod.Replace("'", "''") + "'").ToString();
            switch (col.ToUpper())
            {
                case "A":
                    return "A00";
                case "B":
                    return "B00";
                case "D":
                    return "D00";
            }
            return "A00";
        }
        #endregion

        #region 方法名称：ImportNewRule()
        /// <summary>
        /// 主要是针对多级制度，拼接的sql已经有了，求出参数位置就行了
        /// </summary>
        /// <param name="ruleTable"></param>
        /// <param name="ruleSort"></param>
        public ImportNewRule(Hashtable ruleTable, Hashtable ruleSort,Hashtable typesort, string tblcod)
        {
            // Both lookups use the upper-cased tblcod as the key. A table code missing from
            // ruleTable or ruleSort makes the Hashtable return null, and the ToString call then
            // throws NullReferenceException.
            insertRule = ruleTable[tblcod.ToUpper()].ToString();
            // The ruleSort entry is a comma list of FIELD=TYPE pairs, parsed into insertSort and
            // sortType. updateRule and updateSort stay null in this constructor.
            InsertAndSortStruct(ruleSort[tblcod.ToUpper()].ToString(), ref insertSort, ref sortType);
        }

        /// <summary>
        /// 把参数，字段类型由字符串转化为对象存储
        /// </summary>
        /// <param name="outStr"></param>
        /// <param name="insertStr"></param>
        public void InsertAndSortStruct(string outStr, ref ArrayList insertSort, ref Hashtable sortType)
        {
            // Both ref targets are replaced with fresh collections, so their earlier contents are
            // discarded. Example: "NAME=C,AGE=I" gives insertSort [NAME, AGE] and sortType {NAME:
            // C, AGE: I}.
            insertSort = new ArrayList();
            sortType = new Hashtable();
            // An empty outStr still yields one empty entry; it has no '=', so indexing [1] throws
            // IndexOutOfRangeException.
            foreach (string i in outStr.Split(','))
            {
                insertSort.Add(i.Split('=')[0].ToString());
                // Keys and types are not trimmed or upper-cased here, so "NAME = C" stores the key
                // "NAME ". A repeated key makes Hashtable.Add throw, and a pair without '=' throws
                // on [1].
                sortType.Add(i.Split('=')[0].ToString(), i.Split('=')[1].ToString());

            }
        }

        /// <summary>
        /// 无参（无对照规则）构造函数
        /// </summary>
        /// <param name="newpath"></param>
        /// <param name="tblcod"></param>
        public ImportNewRule(DataTable ruleTable, string tblcod)
        {

            #region 初始化字段或者指标对照规则表结构
            // A null rule table is replaced by an empty four-column table, so every field passes
            // the exclusion check.
            if (ruleTable == null)
            {
                DataTable dt = new DataTable("Rule");
                DataColumn column = new DataColumn("tblcod", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("fldcod", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("flag", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("defined", typeof(string));
                dt.Columns.Add(column);
                ruleTable = dt;
            }
            // A supplied table needs at least four columns, because its first four are renamed in
            // place; the renaming also changes the caller's own table object.
            this.ruleTable = ruleTable;
            this.ruleTable.Columns[0].ColumnName = "tblcod";
            this.ruleTable.Columns[1].ColumnName = "fldcod";
            this.ruleTable.Columns[2].ColumnName = "flag";
            this.ruleTable.Columns[3].ColumnName = "defined";
            #endregion

            // Field metadata for the table. Each row's position in this result becomes its @P
            // parameter number, so row 0 is @P0 and row 3 is @P3.
            DataTable objdtLeft = DataSource.ExecuteQuery("select * from s_fieldsdefine where tblcod='"
                 + tblcod.Replace("'", "''") + "' ");

            string x00 = GetX00(tblcod);

            // Multi-record tables get an append-only insert; single-record tables get an update
            // keyed on x00 plus an insert.
            if (checkMoreTable(tblcod))
            {
                #region  判断要更新的字段的Sql

                string updatesql = "update " + tblcod + " set ";
                string insertsql0 = " if exists (select * from " + tblcod;
                string insertsql1 = " insert into " + tblcod;
                string insertsql2 = " ";
                string insertsql4 = "";
                string insertsql3 = "";
                string insertsql5 = "    ";
                updateSort = new ArrayList();
                insertSort = new ArrayList();
                sortType = new Hashtable();
                System.Guid dataID = System.Guid.NewGuid();

                // paramIndexId is the parameter of the x00 column and serves as the owner key in
                // the insert's WHERE. If the table has no such field, Select returns nothing and
                // findrow[0] throws IndexOutOfRangeException.
                DataRow[] findrow = objdtLeft.Select("fldcod='" + x00 + "'");
                string paramIndexId = "@P" + objdtLeft.Rows.IndexOf(findrow[0]).ToString();

                foreach (DataRow dr in objdtLeft.Rows)
                {
                    //序号，在数据库中应该是参数的索引
                    string paramIndex = "@P" + objdtLeft.Rows.IndexOf(dr).ToString();
                    //判断是否更新
                    DataRow[] drflag = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");
                    // Any rule row for this field, whatever its flag, drops the field from every
                    // generated list. Its @P number is still used up, so numbers can have gaps.
                    // Example: with fields ID, A00, NAME and NAME excluded, only @P1 is declared.
                    if (drflag.Length > 0)
                    {
                        continue;
                    }
                    // Only fields that passed the exclusion are added. Hashtable.Add throws
                    // ArgumentException if two metadata rows share an upper-cased field code.
                    sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(),
                      dr["fldtyp"].ToString().Trim().ToUpper());
                    if (dr["fldcod"].ToString().ToUpper() != "ID")
                    {
                        if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                        {
                            // RECORDID gets a server-generated GUID and an int A02_ORDER is pinned
                            // to 9999, so neither takes a parameter in the SET list. Both are
                            // still recorded in updateSort.
                            updatesql += "RECORDID=newid(),";
                            updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        }
                        else if (dr["fldcod"].ToString().ToUpper() == "A02_ORDER" && dr["fldtyp"].ToString().Trim().ToUpper() == "I")
                        {
                            updatesql += "A02_ORDER=9999,";
                            updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        }
                        else
                        {
                            updatesql = updatesql + " " + GetcolumnUpdate(paramIndex, dr) + ",";
                            updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        }
                    }
                    // In the insert, ID is computed as one more than the largest existing Id (1
                    // when none is positive), RECORDID comes from newid(), and an int A02_ORDER is
                    // the constant 9999. Only the remaining fields get a declaration, a column, a
                    // @P value and a {FIELD} assignment.
                    if (dr["fldcod"].ToString().ToUpper() == "ID")
                    {
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql5 = insertsql5 +" case  when max (Id) >0  then max (Id)+1  else  1  end  as id ,";
                    }
                    else if (dr["fldcod"].ToString().ToUpper() == "A02_ORDER" && dr["fldtyp"].ToString().Trim().ToUpper() == "I")
                    {
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql5 = insertsql5 + "9999,";
                    }
                    else if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                    {
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql5 = insertsql5 + "newid(),";
                    }
                    else
                    {
                        // The four lists grow in step: insertsql4 declares the parameter,
                        // insertsql2 names the column, insertsql5 supplies @Pn as the value, and
                        // insertsql3 assigns @Pn from the {FIELD} placeholder.
                        insertsql4 = insertsql4 + GetColumnDataType(paramIndex, dr);
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql5 = insertsql5 + paramIndex + ",";
                        insertsql3 = insertsql3 + " " + GetcolumnInsert(paramIndex, dr) + ",";
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }
                }

                // Every list was built with a trailing comma and is passed to
                // CommonsMethod.GetLastSignDelete with ',' before the pieces are assembled.
                updatesql = CommonsMethod.GetLastSignDelete(updatesql, ",");
                insertsql2 = CommonsMethod.GetLastSignDelete(insertsql2, ",");
                insertsql5 = CommonsMethod.GetLastSignDelete(insertsql5, ",");
                insertsql3 = CommonsMethod.GetLastSignDelete(insertsql3, ",");
                insertsql4 = CommonsMethod.GetLastSignDelete(insertsql4, ",");

                string redsql7 = "   where  RECORDID =newid() ";

                // With no Id row for the owner, the aggregate SELECT still yields one row: MAX(Id)
                // is NULL, the CASE gives 1, and exactly one row is inserted. If the owner has Ids
                // 3 and 7, the new Id is 8.
                if (objdtLeft.Select("fldcod='ID'").Length > 0)
                {
                    insertsql1 = insertsql1 + "(" + insertsql2 + ") select " + insertsql5 +
                        "   from " + tblcod + " where " + x00.ToString() + "=" + paramIndexId + " ";
                }
                else
                {
                    insertsql1 = insertsql1 + "(" + insertsql2 + ") select " + insertsql5;
                }

                // The result is roughly: exec sp_executesql N'insert into T( A00, NAME) select
                // @P1,@P2',N'@P1 int ,@P2 nvarchar(50)', @P1={A00} , @P2={NAME}. The {FIELD}
                // placeholders must be replaced before the text is run.
                string sql = " exec sp_executesql N'" + insertsql1 + "',N'" + insertsql4 + "'," + insertsql3;

                // Both rules hold the same insert, so running UpdateRule for a multi-record table
                // adds a new row rather than changing one.
                updateRule = sql;
                insertRule = sql;
                #endregion
            }
            else
            {
                #region  判断要更新的字段的Sql
                string updatesql = "update " + tblcod + " set ";
                string insertsql0 = " if exists (select * from " + tblcod;
                string insertsql1 = " insert into " + tblcod;
                string insertsql2 = " ";
                string insertsql3 = "";
                string insertsql4 = "";
                string insertsql5 = " ";
                updateSort = new ArrayList();
                insertSort = new ArrayList();
                sortType = new Hashtable();
                DataRow[] findrow = objdtLeft.Select("fldcod='" + x00 + "'");
                // As in the other branch, the x00 field must appear in the metadata, or findrow[0]
                // throws.
                string paramIndexId = "@P" + objdtLeft.Rows.IndexOf(findrow[0]).ToString();
                foreach (DataRow dr in objdtLeft.Rows)
                {
                    //序号，在数据库中应该是参数的索引
                    string paramIndex = "@P" + objdtLeft.Rows.IndexOf(dr).ToString();
                    //判断是否更新
                    DataRow[] drflag = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");
                    // Here sortType receives every field, including ones the rule table excludes,
                    // because the Add runs before the exclusion check. ID, RECORDID and A02_ORDER
                    // get no special handling and are filled from placeholders like any other
                    // field.
                    sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(),
                      dr["fldtyp"].ToString().Trim().ToUpper());
                    if (drflag.Length > 0)
                    {
                        continue;
                    }
                    else
                    {
                        // Each kept field appears once in the SET list, the column list, the
                        // declarations, the VALUES list and the assignments, always with the same
                        // @Pn. updateSort and insertSort therefore list the same fields in the
                        // same order.
                        updatesql = updatesql + " " + GetcolumnUpdate(paramIndex, dr) + ",";
                        updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql4 = insertsql4 + GetColumnDataType(paramIndex, dr);
                        insertsql3 = insertsql3 + " " + GetcolumnInsert(paramIndex, dr) + ",";
                        insertsql5 = insertsql5 + paramIndex + ",";
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }
                }
                string redsql7 = "   where   " + x00 + "={" + x00 + "}";

                updatesql = CommonsMethod.GetLastSignDelete(updatesql, ",");
                insertsql2 = CommonsMethod.GetLastSignDelete(insertsql2, ",");
                insertsql5 = CommonsMethod.GetLastSignDelete(insertsql5, ",");
                insertsql4 = CommonsMethod.GetLastSignDelete(insertsql4, ",");
                insertsql3 = CommonsMethod.GetLastSignDelete(insertsql3, ",");
                // The update is keyed on x00 through paramIndexId, e.g. update T set A00=@P0 ,
                // NAME=@P1 where A00=@P0. It shares the declaration and assignment lists with the
                // insert, so both statements take the same placeholders.
                string sql = " exec sp_executesql N'" + updatesql + " where " + x00 + "=" + paramIndexId + "',N'" + insertsql4 + "'," + insertsql3;
                updateRule = sql;
                // Example insert: insert into T( A00, NAME) values ( @P0,@P1).
                string insertsqlq = insertsql1 + "(" + insertsql2 + ") values (" + insertsql5 + ")";
                string sqlq = " exec sp_executesql N'" + insertsqlq + "',N'" + insertsql4 + "'," + insertsql3;
                insertRule = sqlq;
                // For every table except A01, the update is wrapped as: if exists (select * from T
                // where A00={A00}) update ... else insert ..., which makes it an upsert.
                // Substitution with string.Replace replaces every occurrence, so this {A00} is
                // filled together with the one in the assignment list.
                if (tblcod.ToUpper() != "A01")
                {
                    updateRule = insertsql0 + redsql7 + ")  " + updateRule + " else " + insertRule;
                }
                #endregion
            }


        }

        /// <summary>
        /// 带对照规则的构造函数
        /// </summary>
        /// <param name="newpath"></param>
        /// <param name="tblcod"></param>
        public ImportNewRule(DataTable ruleTable, string tblcod, string path)
        {
            #region 初始化字段或者指标对照规则表结构
            // The normalisation matches the two-argument constructor, but RuleTable is then
            // replaced by the table ImportRule loads from path.
            if (ruleTable == null)
            {
                DataTable dt = new DataTable("Rule");
                DataColumn column = new DataColumn("tblcod", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("fldcod", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("flag", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("defined", typeof(string));
                dt.Columns.Add(column);
                ruleTable = dt;
            }
            this.ruleTable = ruleTable;
            this.ruleTable.Columns[0].ColumnName = "tblcod";
            this.ruleTable.Columns[1].ColumnName = "fldcod";
            this.ruleTable.Columns[2].ColumnName = "flag";
            this.ruleTable.Columns[3].ColumnName = "defined";
            #endregion


            DataTable objdtLeft = DataSource.ExecuteQuery("select * from s_fieldsdefine where tblcod='"
                 + tblcod.Replace("'", "''") + "' ");
            string x00 = GetX00(tblcod);

            string newpath = path;
            // The exclusion rules come from ImportRule(path, tblcod) and overwrite the table just
            // normalised. The Select calls below need that table to have tblcod, fldcod and flag
            // columns.
            ImportRule objRule = new ImportRule(newpath, tblcod);
            RuleTable = objRule.RuleTable;
            if (checkMoreTable(tblcod))
            {
                #region  判断要更新的字段的Sql
                string updatesql = "update " + tblcod + " set ";
                string insertsql0 = " if exists (select * from " + tblcod;
                string insertsql1 = " insert into " + tblcod;
                string insertsql2 = " ";
                string insertsql4 = "";
                string insertsql3 = "";
                string insertsql5 = "    ";
                updateSort = new ArrayList();
                insertSort = new ArrayList();
                sortType = new Hashtable();
                System.Guid dataID = System.Guid.NewGuid();

                DataRow[] findrow = objdtLeft.Select("fldcod='" + x00 + "'");
                string paramIndexId = "@P" + objdtLeft.Rows.IndexOf(findrow[0]).ToString();
                foreach (DataRow dr in objdtLeft.Rows)
                {
                    //序号，在数据库中应该是参数的索引
                    string paramIndex = "@P" + objdtLeft.Rows.IndexOf(dr).ToString();
                    //判断是否更新
                    DataRow[] drflag = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "' and flag='false'");
                    // Only rule rows whose flag column is the text 'false' exclude a field here; a
                    // rule with any other flag leaves the field in.
                    if (drflag.Length > 0)
                    {
                        continue;
                    }
                    sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(),
                        dr["fldtyp"].ToString().Trim().ToUpper());

                    // Unlike the two-argument constructor, A02_ORDER has no fixed value here. In
                    // the insert, RECORDID is taken from a placeholder like an ordinary field, and
                    // only ID is computed.
                    if (dr["fldcod"].ToString().ToUpper() != "ID")
                    {
                        if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                        {
                            updatesql += "RECORDID=newid(),";
                            updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        }
                        else
                        {
                            updatesql = updatesql + " " + GetcolumnUpdate(paramIndex, dr) + ",";
                            updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        }
                    }

                    if (dr["fldcod"].ToString().ToUpper() == "ID")
                    {
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql5 = insertsql5 + " case  when max (Id) >0  then max (Id)+1  else  1  end  as id ,";
                    }
                    else
                    {
                        insertsql4 = insertsql4 + GetColumnDataType(paramIndex, dr);
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql5 = insertsql5 + paramIndex + ",";
                        insertsql3 = insertsql3 + " " + GetcolumnInsert(paramIndex, dr) + ",";
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }
                }

                updatesql = CommonsMethod.GetLastSignDelete(updatesql, ",");
                insertsql2 = CommonsMethod.GetLastSignDelete(insertsql2, ",");
                insertsql5 = CommonsMethod.GetLastSignDelete(insertsql5, ",");
                insertsql3 = CommonsMethod.GetLastSignDelete(insertsql3, ",");
                insertsql4 = CommonsMethod.GetLastSignDelete(insertsql4, ",");
                string redsql7 = "   where  RECORDID =newid() ";

                // The FROM ... WHERE form is used only when the table has an ID column, so MAX(Id)
                // is computed over the owner's existing rows; otherwise one row of values is
                // selected.
                if (objdtLeft.Select("fldcod='ID'").Length > 0)
                {
                    insertsql1 = insertsql1 + "(" + insertsql2 + ") select " + insertsql5 +
                        "   from " + tblcod + " where " + x00.ToString() + "=" + paramIndexId + " ";
                }
                else
                {
                    insertsql1 = insertsql1 + "(" + insertsql2 + ") select " + insertsql5;
                }
                string sql = " exec sp_executesql N'" + insertsql1 + "',N'" + insertsql4 + "'," + insertsql3;

                updateRule = sql;
                insertRule = sql;
                #endregion
            }
            else
            {
                #region  判断要更新的字段的Sql
                string updatesql = "update " + tblcod + " set ";
                string insertsql0 = " if exists (select * from " + tblcod;
                string insertsql1 = " insert into " + tblcod;
                string insertsql2 = " ";
                string insertsql3 = "";
                string insertsql4 = "";
                string insertsql5 = " ";
                updateSort = new ArrayList();
                insertSort = new ArrayList();
                sortType = new Hashtable();
                DataRow[] findrow = objdtLeft.Select("fldcod='" + x00 + "'");
                string paramIndexId = "@P" + objdtLeft.Rows.IndexOf(findrow[0]).ToString();
                foreach (DataRow dr in objdtLeft.Rows)
                {
                    //序号，在数据库中应该是参数的索引
                    string paramIndex = "@P" + objdtLeft.Rows.IndexOf(dr).ToString();
                    //判断是否更新
                    DataRow[] drflag = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "' and flag='false'");
                    // sortType again gets every field, including those with a 'false' flag rule,
                    // because the Add comes before the check.
                    sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(),
                        dr["fldtyp"].ToString().Trim().ToUpper());
                    if (drflag.Length > 0)
                    {
                        continue;
                    }
                    else
                    {
                        updatesql = updatesql + " " + GetcolumnUpdate(paramIndex, dr) + ",";
                        updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                        insertsql4 = insertsql4 + GetColumnDataType(paramIndex, dr);
                        insertsql3 = insertsql3 + " " + GetcolumnInsert(paramIndex, dr) + ",";
                        insertsql5 = insertsql5 + paramIndex + ",";
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }
                }
                string redsql7 = "   where   " + x00 + "=" + paramIndexId;

                updatesql = CommonsMethod.GetLastSignDelete(updatesql, ",");
                insertsql2 = CommonsMethod.GetLastSignDelete(insertsql2, ",");
                insertsql5 = CommonsMethod.GetLastSignDelete(insertsql5, ",");
                insertsql4 = CommonsMethod.GetLastSignDelete(insertsql4, ",");
                insertsql3 = CommonsMethod.GetLastSignDelete(insertsql3, ",");
                // This constructor adds no if exists wrapper, so UpdateRule is a plain keyed
                // update for every table, A01 included. It matches no row when the key is new.
                string sql = " exec sp_executesql N'" + updatesql + " where " + x00 + "=" + paramIndexId + "',N'" + insertsql4 + "'," + insertsql3;
                updateRule = sql;
                string insertsqlq = insertsql1 + "(" + insertsql2 + ") values (" + insertsql5 + ")";
                string sqlq = " exec sp_executesql N'" + insertsqlq + "',N'" + insertsql4 + "'," + insertsql3;
                insertRule = sqlq;
                #endregion
            }
        }

        /// <summary>
        /// 带对照规则的构造函数
        /// </summary>
        /// <param name="newpath"></param>
        /// <param name="tblcod"></param>
        public ImportNewRule(ImportRule objRule)
        {

            // TblCods is a comma list of table codes; each non-empty code gets one row in
            // DtImprtSql.
            DataTable rTable = objRule.RuleTable;
            string tbls = objRule.TblCods;
            #region 初始化字段或者指标对照规则表结构
            if (rTable == null)
            {
                DataTable dt = new DataTable("Rule");
                DataColumn column = new DataColumn("tblcod", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("fldcod", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("flag", typeof(string));
                dt.Columns.Add(column);
                column = new DataColumn("defined", typeof(string));
                dt.Columns.Add(column);
                rTable = dt;
            }
            ruleTable = rTable;
            ruleTable.Columns[0].ColumnName = "tblcod";
            ruleTable.Columns[1].ColumnName = "fldcod";
            ruleTable.Columns[2].ColumnName = "flag";
            ruleTable.Columns[3].ColumnName = "defined";
            #endregion
            // Columns of the per-table result: tblcod, the update text, the insert text, and the
            // comma-joined field codes for each.
            DataTable dtImprt = new DataTable("DtImprt");
            DataColumn dtc = new DataColumn("tblcod", typeof(string));
            dtImprt.Columns.Add(dtc);
            dtc = new DataColumn("updatesql", typeof(string));
            dtImprt.Columns.Add(dtc);
            dtc = new DataColumn("insertsql", typeof(string));
            dtImprt.Columns.Add(dtc);
            dtc = new DataColumn("updatesort", typeof(string));
            dtImprt.Columns.Add(dtc);
            dtc = new DataColumn("insertsort", typeof(string));
            dtImprt.Columns.Add(dtc);

            // Each row pairs a table and a field code with its type code, so the same field code
            // can appear for several tables.
            DataTable dtSortType = new DataTable("DtSortType");
            DataColumn stc = new DataColumn("tblcod", typeof(string));
            dtSortType.Columns.Add(stc);
            stc = new DataColumn("fldcod", typeof(string));
            dtSortType.Columns.Add(stc);
            stc = new DataColumn("fldtype", typeof(string));
            dtSortType.Columns.Add(stc);


            // Example: "A01,A02" becomes 'A01','A02' for the IN list, letting one query fetch the
            // metadata for every table.
            tbls = CommonsMethod.GetLastSignDelete(tbls, ",");
            string ParamsIndex = "'" + tbls.Replace("'", "''").Replace(",", "','") + "'";

            // Any exception in the loop, database errors included, is caught below. DtImprtSql and
            // DtSortType are only assigned after every table succeeds, so a failure leaves them as
            // they were and records the message in Error.
            try
            {


                DataTable dtCols = DataSource.ExecuteQuery("select * from s_fieldsdefine where tblcod in (" + ParamsIndex + ") ");


                string[] arrTbls = tbls.Split(',');
                for (int u = 0; u < arrTbls.Length; u++)
                {
                    string tblcod = arrTbls[u];
                    // Empty entries, e.g. from "A01,,A02", are skipped.
                    if (tblcod != "")
                    {


                        string updatesql = "";
                        string insertsql = "";
                        string updatesqlWhere = "";
                        string insertsqlWhere = "";


                        #region
                        // GetX00 and checkMoreTable still query the database once each per table.
                        string x00 = GetX00(tblcod);
                        if (checkMoreTable(tblcod))
                        {
                            #region  判断要更新的字段的Sql

                            updatesql = "update " + tblcod + " set ";
                            string insertsql0 = " if exists (select * from " + tblcod;
                            string insertsql1 = " insert into " + tblcod;
                            string insertsql2 = " ";
                            string insertsql4 = "";
                            string insertsql3 = "";
                            string insertsql5 = "    ";
                            System.Guid dataID = System.Guid.NewGuid();

                            // Only this table's rows are used. Unlike the earlier constructors,
                            // the parameter number is the row's position within this subset, so
                            // each table's parameters start at @P0.
                            DataRow[] findrow = dtCols.Select("tblcod='" + tblcod + "'");
                            string paramIndexId = "";

                            bool isExistId = false;
                            for (int i = 0; i < findrow.Length; i++)
                            {
                                DataRow dr = findrow[i];
                                string paramIndex = "@P" + i.ToString();
                                // x00 is upper case and the field code is upper-cased, so the
                                // match ignores case. If no field matches, paramIndexId stays
                                // empty.
                                if (dr["fldcod"].ToString().ToUpper() == x00)
                                {

                                    paramIndexId = paramIndex;
                                }
                                // isExistId becomes true whenever the table has an ID field at
                                // all; the check does not depend on the current row.
                                if (dtCols.Select("tblcod='" + tblcod + "' and fldcod='ID'").Length > 0)
                                {
                                    isExistId = true;
                                }
                                DataRow[] drflag = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");
                                // Any rule row for the field excludes it, whatever its flag, and
                                // the excluded field is also left out of DtSortType.
                                if (drflag.Length > 0)
                                {
                                    continue;
                                }

                                DataRow r = dtSortType.NewRow();
                                r.ItemArray = new object[] { dr["tblcod"].ToString(), dr["fldcod"].ToString().Trim().ToUpper(), dr["fldtyp"].ToString().Trim().ToUpper() };
                                dtSortType.Rows.Add(r);


                                if (dr["fldcod"].ToString().ToUpper() != "ID")
                                {
                                    if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                                    {
                                        updatesql += "RECORDID=newid(),";
                                        // updatesqlWhere collects the same field codes that SET
                                        // receives, RECORDID included, and becomes the updatesort
                                        // column.
                                        updatesqlWhere = updatesqlWhere + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                                    }
                                    else
                                    {
                                        updatesql = updatesql + " " + GetcolumnUpdate(paramIndex, dr) + ",";
                                        updatesqlWhere = updatesqlWhere + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                                    }
                                }
                                // As in the two-argument constructor, ID is computed and RECORDID
                                // is newid(); there is no A02_ORDER case here.
                                if (dr["fldcod"].ToString().ToUpper() == "ID")
                                {

                                    insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                                    insertsql5 = insertsql5 + " case  when max (Id) >0  then max (Id)+1  else  1  end  as id ,";
                                }
                                else if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                                {
                                    insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                                    insertsql5 = insertsql5 + "newid(),";
                                }
                                else
                                {
                                    insertsql4 = insertsql4 + GetColumnDataType(paramIndex, dr);
                                    insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                                    insertsql5 = insertsql5 + paramIndex + ",";
                                    insertsql3 = insertsql3 + " " + GetcolumnInsert(paramIndex, dr) + ",";
                                    // insertsqlWhere lists only the fields filled from
                                    // placeholders and becomes the insertsort column.
                                    insertsqlWhere = insertsqlWhere + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                                }
                            }

                            updatesql = CommonsMethod.GetLastSignDelete(updatesql, ",");
                            insertsql2 = CommonsMethod.GetLastSignDelete(insertsql2, ",");
                            insertsql5 = CommonsMethod.GetLastSignDelete(insertsql5, ",");
                            insertsql3 = CommonsMethod.GetLastSignDelete(insertsql3, ",");
                            insertsql4 = CommonsMethod.GetLastSignDelete(insertsql4, ",");

                            string redsql7 = "   where  RECORDID =newid() ";

                            if (isExistId)
                            {
                                insertsql1 = insertsql1 + "(" + insertsql2 + ") select " + insertsql5 +
                                    "   from " + tblcod + " where " + x00.ToString() + "=" + paramIndexId + " ";
                            }
                            else
                            {
                                insertsql1 = insertsql1 + "(" + insertsql2 + ") select " + insertsql5;
                            }


                            string sql = " exec sp_executesql N'" + insertsql1 + "',N'" + insertsql4 + "'," + insertsql3;

                            // For a multi-record table, both text columns of the row get the same
                            // insert.
                            updatesql = sql;
                            insertsql = sql;
                            #endregion
                        }
                        else
                        {
                            #region  判断要更新的字段的Sql
                            updatesql = "update " + tblcod + " set ";
                            string insertsql0 = " if exists (select * from " + tblcod;
                            string insertsql1 = " insert into " + tblcod;
                            string insertsql2 = " ";
                            string insertsql3 = "";
                            string insertsql4 = "";
                            string insertsql5 = " ";

                            // Parameter numbers restart at @P0 per table here too, and excluded
                            // fields still use one up. Example: A00, NAME, AGE with NAME excluded
                            // gives @P0 and @P2.
                            DataRow[] findrow = dtCols.Select("tblcod='" + tblcod + "'"); ;
                            string paramIndexId = "";

                            for (int i = 0; i < findrow.Length; i++)
                            {
                                DataRow dr = findrow[i];
                                string paramIndex = "@P" + i.ToString();
                                if (dr["fldcod"].ToString().ToUpper() == x00)
                                {

                                    paramIndexId = paramIndex;
                                }
                                DataRow[] drflag = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");


                                // Type rows are added before the exclusion check, so fields with a
                                // rule row still appear in DtSortType for single-record tables.
                                DataRow r = dtSortType.NewRow();
                                r.ItemArray = new object[] { dr["tblcod"].ToString(), dr["fldcod"].ToString().Trim().ToUpper(), dr["fldtyp"].ToString().Trim().ToUpper() };
                                dtSortType.Rows.Add(r);


                                if (drflag.Length > 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    updatesql = updatesql + " " + GetcolumnUpdate(paramIndex, dr) + ",";

                                    updatesqlWhere = updatesqlWhere + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                                    insertsql2 = insertsql2 + " " + (dr["fldcod"].ToString().Trim().ToUpper()) + ",";
                                    insertsql4 = insertsql4 + GetColumnDataType(paramIndex, dr);
                                    insertsql3 = insertsql3 + " " + GetcolumnInsert(paramIndex, dr) + ",";
                                    insertsql5 = insertsql5 + paramIndex + ",";
                                    insertsqlWhere = insertsqlWhere + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                                }
                            }
                            string redsql7 = "   where   " + x00 + "=" + paramIndexId;

                            updatesql = CommonsMethod.GetLastSignDelete(updatesql, ",");
                            insertsql2 = CommonsMethod.GetLastSignDelete(insertsql2, ",");
                            insertsql5 = CommonsMethod.GetLastSignDelete(insertsql5, ",");
                            insertsql4 = CommonsMethod.GetLastSignDelete(insertsql4, ",");
                            insertsql3 = CommonsMethod.GetLastSignDelete(insertsql3, ",");

                            // Single-record tables get a plain keyed update with no if exists
                            // wrapper, plus a separate VALUES insert that shares the same
                            // declarations and assignments.
                            updatesql = " exec sp_executesql N'" + updatesql + " where " + x00 + "=" + paramIndexId + "',N'" + insertsql4 + "'," + insertsql3;

                            string insertsqlq = insertsql1 + "(" + insertsql2 + ") values (" + insertsql5 + ")";

                            string sqlq = " exec sp_executesql N'" + insertsqlq + "',N'" + insertsql4 + "'," + insertsql3;

                            insertsql = sqlq;

                            #endregion

                          

                        }

                        #endregion

                        DataRow row = dtImprt.NewRow();
                        // The row stores the field lists as comma-joined text rather than
                        // ArrayLists, so callers must split updatesort and insertsort to get the
                        // placeholder order.
                        updatesqlWhere = CommonsMethod.GetLastSignDelete(updatesqlWhere, ",");
                        insertsqlWhere = CommonsMethod.GetLastSignDelete(insertsqlWhere, ",");
                        row.ItemArray = new object[] { tblcod, updatesql, insertsql, updatesqlWhere, insertsqlWhere };
                        dtImprt.Rows.Add(row);
                    }

                }

                DtImprtSql = dtImprt;

                DtSortType = dtSortType;
            }
            catch (Exception ex)
            {
                // Only the message is kept; the exception type and stack are lost, and the
                // constructor returns normally.
                Error = ex.Message;
            }
        }


        #endregion

        public string GetcolumnUpdate(string paramterIndex, DataRow dr)
        {

            string result = "  ";
            result = result + "" + (dr["fldcod"].ToString().ToUpper()) + "" + "" + "=" + "" + paramterIndex + " ";
            return result;
        }

        public string GetColumnDataType(string Columns, DataRow dr)
        {
            string result = "";
            result = result + Columns + " ";
            switch (dr["Fldtyp"].ToString().ToUpper())
            {
                case "G":
                    result = result + " " + "uniqueidentifier ,";
                    break;
                case "B":
                    result = result + " " + "bit ,";
                    break;
                case "I":
                    result = result + " " + "int ,";
                    break;
                case "C":
                    result = result + " " + "nvarchar(" + dr["fieldLength"].ToString() + ") ,";
                    break;
                case "D":
                    result = result + " " + "numeric(25,2) ,";
                    break;
                case "R":
                    result = result + " " + "money ,";
                    break;
                case "T":
                    result = result + " " + "datetime ,";
                    break;
                case "M":
                    result = result + " " + "ntext ,";
                    break;
                case "L":
                    result = result + " " + "bigint ,";
                    break;
                default:
                    result = result + " " + "nvarchar(" + dr["fieldLength"].ToString() + ") ,";
                    break;
            }

            return result;
        }

        public string GetcolumnInsert(string Columns, DataRow dr)
        {
            string result = " ";
            result = result + "" + Columns + "" + "" + "=" + "{" + dr["fldcod"].ToString().ToUpper() + "} ";
            return result;
        }


        #region 动态获取实体的某个属性的某个值

        /// <summary>
        /// Text that parses as a plain decimal in the invariant culture (optional sign, decimal
        /// point, surrounding spaces) is returned unchanged as a bare SQL number. Anything else is
        /// quoted, with single quotes doubled. Example: " -12.5" stays as is, while "1,000" and
        /// "1e3" become '1,000' and '1e3'.
        /// </summary>
        private static string ToNumericLiteral(string value)
        {
            decimal parsed;
            NumberStyles styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint
                | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;
            if (decimal.TryParse(value, styles, CultureInfo.InvariantCulture, out parsed))
            {
                return value;
            }
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Replaces every {ReplaceColumnName} in sql with a literal chosen by DataType. The name
        /// must match the placeholder's case exactly, because string.Replace is case-sensitive, and
        /// a DataType outside the listed codes leaves sql unchanged.
        /// </summary>
        public static void ReplaceSql(ref string sql, string ReplaceColumnData, string DataType, string ReplaceColumnName)
        {
            switch (DataType)
            {
                // Empty or whitespace-only GUID text becomes SQL null; any other text is quoted as
                // given.
                case "G":
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.Replace("'", "''") + "'");
                    }
                    break;
                case "B"://布尔型，空值为假
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        // Non-empty text such as 1 or 0 stays a bare number, while non-numeric
                        // text such as true is written quoted as 'true'.
                        sql = sql.Replace("{" + ReplaceColumnName + "}", ToNumericLiteral(ReplaceColumnData));
                    }
                    break;
                // Integer fields map blank text to '' rather than null, and numeric text to a bare
                // number.
                case "I":
                    if (ReplaceColumnData.GetType().Name == "DBNull")
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        if (ReplaceColumnData.ToString().Trim().Length == 0)
                        {
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                        }
                        else
                        {
                            sql = sql.Replace("{" + ReplaceColumnName + "}", ToNumericLiteral(ReplaceColumnData.ToString()));
                        }
                    }
                    break;
                case "C"://字符型
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");//nvarchar
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + CommonsMethod.GetSqlsData(ReplaceColumnData) + "'");//nvarchar
                    }
                    break;
                // D and R follow the same rule: blank becomes null, numeric text stays bare, and
                // other text is quoted.
                case "D":
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", ToNumericLiteral(ReplaceColumnData));
                    }
                    break;
                case "R":
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", ToNumericLiteral(ReplaceColumnData));
                    }
                    break;
                case "T":
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        // The date text is only validated with Convert.ToDateTime under the
                        // current culture. The original text, not the parsed value, is written
                        // quoted, and text that fails to parse becomes null instead of raising an
                        // error.
                        try
                        {
                            DateTime dater = Convert.ToDateTime(ReplaceColumnData);
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.Replace("'", "''") + "'");
                        }
                        catch
                        {
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                        }
                    }
                    break;
                // Long text (M) follows the same rule as C.
                case "M":
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + CommonsMethod.GetSqlsData(ReplaceColumnData) + "'");
                    }
                    break;

                // L, like I, maps blank text to '' and numeric text to a bare number.
                case "L":
                    if (ReplaceColumnData.Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", ToNumericLiteral(ReplaceColumnData));
                    }
                    break;
            }
        }

        /// <summary>
        /// For each column code in htcolumns, upper-cased, reads the row's value and the type code
        /// from httype and passes them, with sql by reference, to ImportRule.ReplaceSql. The result
        /// becomes CommandText, and no connection, transaction or parameters are attached. httype
        /// must hold every upper-cased code, or ToString on the missing entry throws
        /// NullReferenceException.
        /// </summary>
        public virtual SqlCommand GetCommand(DataRow dr, string sql, ArrayList htcolumns, Hashtable httype)
        {
            SqlCommand command = new SqlCommand();
            for (int j = 0; j < htcolumns.Count; j++)
            {
                ImportRule.ReplaceSql(ref sql, dr[htcolumns[j].ToString().ToUpper()], httype[(htcolumns[j].ToString().ToUpper())].ToString(), htcolumns[j].ToString().ToUpper());
            }
            command.CommandText = sql;
            return command;
        }
        #endregion
    }
}
