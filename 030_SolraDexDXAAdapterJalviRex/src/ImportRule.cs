/*
 * Builds the field-level rules that turn incoming records into SQL for one table. The DataSet
 * constructor compares an incoming structure with the table's entries in s_fieldsdefine and
 * records each field to leave out. The DataTable constructor takes such an exclusion table and
 * writes SQL templates with {FIELD} placeholders, plus the field orders (UpdateSort, InsertSort)
 * and type codes (SortType) needed to fill them. ReplaceSql then fills one placeholder at a time
 * with a literal shaped by the field's type code. The template's form depends on whether
 * s_InfsetDefine marks the table as single-record.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using SolraDex.DXA.Adapter.Common;
using SolraDex.DXA.Adapter.JalviRex;
using System.IO;
using System.Globalization;

namespace SolraDex.DXA.Adapter.JalviRex
{
    ///<summary>
    /// 信息集规则转化对象
    ///</summary>
    public class ImportRule
    {
        string path;
        /// <summary>
        /// 补充文件路径
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }


        string tblcod;
        /// <summary>
        /// 表名
        /// </summary>
        public string Tblcod
        {
            get { return tblcod; }
            set { tblcod = value; }
        }

        string importSql;
        /// <summary>
        /// 插入sql
        /// </summary>
        public string ImportSql
        {
            get { return importSql; }
            set { importSql = value; }
        }

        string rule;
        /// <summary>
        /// 规则
        /// </summary>
        public string Rule
        {
            get { return rule; }
            set { rule = value; }
        }
        /// <summary>
        /// Columns tblcod, fldcod, flag and defined. Each row names a field that the
        /// template-building constructor leaves out of the generated SQL.
        /// </summary>
        DataTable ruleTable;
        /// <summary>
        /// 规则表
        /// </summary>
        public DataTable RuleTable
        {
            get { return ruleTable; }
            set { ruleTable = value; }
        }


        string insertRule;
        /// <summary>
        /// 插入规则
        /// </summary>
        public string InsertRule
        {
            get { return insertRule; }
            set { insertRule = value; }
        }



        string updateRule;
        /// <summary>
        /// 更新规则
        /// </summary>
        public string UpdateRule
        {
            get { return updateRule; }
            set { updateRule = value; }
        }

        /// <summary>
        /// Uppercased field names whose placeholders the update template may contain. Callers fill
        /// a template by walking this list.
        /// </summary>
        ArrayList updateSort;
        /// <summary>
        /// 更新排序
        /// </summary>
        public ArrayList UpdateSort
        {
            get { return updateSort; }
            set { updateSort = value; }
        }

        ArrayList insertSort;
        /// <summary>
        /// 插入排序
        /// </summary>
        public ArrayList InsertSort
        {
            get { return insertSort; }
            set { insertSort = value; }
        }

        /// <summary>
        /// Maps each uppercased field name to its uppercased fldtyp code, which is the DataType
        /// argument ReplaceSql expects.
        /// </summary>
        Hashtable sortType;
        /// <summary>
        /// 排序类型
        /// </summary>
        public Hashtable SortType
        {
            get { return sortType; }
            set { sortType = value; }
        }

        /// <summary>
        /// 构造规则
        /// </summary>
        public ImportRule()
        {

        }

        /// <summary>
        /// 检查是否为非单表
        /// </summary>
        /// <param name="tblcod">表名</param>
        /// <returns>是否非单表</returns>
        public bool checkMoreTable(string tblcod)
        {
            // A missing table or a NULL flag reads as empty text, so the table is treated as
            // multi-record.
            string sql = "select  issinglerecord from s_InfsetDefine where tblcod='" + (tblcod ?? "").Replace("'", "''") + "'";
            string flag = DataSource.ExecuteScalar(sql);
            // Convert.ToBoolean accepts only true or false text in any case, so a stored value
            // such as 1 throws FormatException. A stored false also means multi-record.
            if (flag == "" || !Convert.ToBoolean(flag))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取表的主键
        /// </summary>
        /// <param name="tblcod">表名</param>
        /// <returns>表的主键</returns>
        public string GetX00(string tblcod)
        {
            string grpcod = new BSMsgCommon().GetGrpByTbl(tblcod);
            // The group code is uppercased before matching. Any code other than A, B or D,
            // including C, falls back to A00.
            switch (grpcod.ToUpper())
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

        /// <summary>
        /// 根据结构对象构造规则
        /// </summary>
        /// <param name="infoStruct">结构dataset</param>
        /// <param name="tblcod">表名</param>
        public ImportRule(DataSet infoStruct, string tblcod)
        {
            // The rule table built here holds only exclusions: every row added gets flag false and
            // an empty defined value.
            DataTable dt = new DataTable("Rule");
            DataColumn colTblcod = new DataColumn("tblcod", typeof(System.String));
            dt.Columns.Add(colTblcod);
            colTblcod = new DataColumn("fldcod", typeof(System.String));
            dt.Columns.Add(colTblcod);
            colTblcod = new DataColumn("flag", typeof(System.String));
            dt.Columns.Add(colTblcod);
            colTblcod = new DataColumn("defined", typeof(System.String));
            dt.Columns.Add(colTblcod);
            ruleTable = dt;
            // Matched rows are removed from this copy during the loop, so the rows left afterwards
            // are table fields that the incoming structure lacks.
            DataTable fieldsFormSys = DataSource.ExecuteQuery("select * from s_fieldsdefine where  tblcod='" + (tblcod ?? "").Replace("'", "''") + "'");

            DataTable structure = infoStruct.Tables[0];
            // Only rows of the incoming structure's first table that belong to this table are
            // compared.
            DataRow[] drs = structure.Select("tblcod='" + tblcod + "'");
            for (int i = 0; i < drs.Length; i++)
            {

                DataRow[] drs1 = fieldsFormSys.Select("fldcod='" + drs[i]["fldcod"].ToString() + "'");
                if (drs1.Length > 0)
                {
                    // A matched field is excluded only when both sides type it as C and the
                    // incoming length is larger. For example, incoming 50 against stored 30 adds a
                    // row, 20 against 30 adds none, and differing types add nothing.
                    if (drs1[0]["Fldtyp"].ToString().ToUpper() == drs[i]["Fldtyp"].ToString().ToUpper())
                    {
                        if (drs[i]["Fldtyp"].ToString().ToUpper() == "C")
                        {
                            // Convert.ToInt16 throws OverflowException for a length above 32767.
                            if (Convert.ToInt16(drs[i]["fieldlength"]) > Convert.ToInt16(drs1[0]["fieldlength"]))
                            {
                                DataRow dr = dt.NewRow();
                                dr["fldcod"] = drs[i]["fldcod"].ToString();
                                dr["tblcod"] = tblcod;
                                dr["flag"] = "false";
                                dr["defined"] = "";
                                ruleTable.Rows.Add(dr);

                            }
                        }
                    }
                    // The match is removed whether or not it was excluded, so the trailing loop
                    // cannot add that field a second time.
                    for (int j = 0; j < drs1.Length; j++)
                    {
                        fieldsFormSys.Rows.Remove(drs1[j]);
                    }
                }
                else
                {
                    // An incoming field that s_fieldsdefine does not define for this table is
                    // excluded.
                    DataRow dr = dt.NewRow();
                    dr["fldcod"] = drs[i]["fldcod"].ToString();
                    dr["tblcod"] = tblcod;
                    dr["flag"] = "false";
                    dr["defined"] = "";
                    ruleTable.Rows.Add(dr);
                }


            }

            // Defined fields absent from the incoming structure are excluded as well.
            for (int i = 0; i < fieldsFormSys.Rows.Count; i++)
            {
                DataRow dr = dt.NewRow();
                dr["fldcod"] = fieldsFormSys.Rows[i]["fldcod"].ToString();
                dr["tblcod"] = tblcod;
                dr["flag"] = "false";
                dr["defined"] = "";
                ruleTable.Rows.Add(dr);
            }

        }

        /// <summary>
        /// 根据结构规则表构造规则
        /// </summary>
        /// <param name="ruleTable">规则表</param>
        /// <param name="tblcod">表名</param>
        public ImportRule(DataTable ruleTable, string tblcod)
        {

            // The caller's table is renamed in place, so it needs at least four columns in the
            // order tblcod, fldcod, flag, defined. The Select filters below rely on these names.
            this.ruleTable = ruleTable;
            ruleTable.Columns[0].ColumnName = "tblcod";
            ruleTable.Columns[1].ColumnName = "fldcod";
            ruleTable.Columns[2].ColumnName = "flag";
            ruleTable.Columns[3].ColumnName = "defined";
            DataTable fieldsFormSys = DataSource.ExecuteQuery("select * from s_fieldsdefine where tblcod='" + (tblcod ?? "").Replace("'", "''") + "' ");
            // The group key (A00, B00 or D00) keys the single-record update and filters the
            // multi-record ID lookup.
            string x00 = GetX00(tblcod);

            string updateTem = "update " + tblcod + " set ";
            string ifTem = " if exists (select * from " + tblcod;
            string whereTem = "";

            string insertTem = " insert into " + tblcod;

            string firstPart = " ";
            string lastPart = " ";
            // Multi-record tables get an insert with generated RECORDID and ID values.
            // Single-record tables get an update-or-insert keyed on the group key.
            if (checkMoreTable(tblcod))
            {
                updateTem = "update " + tblcod + " set ";
                ifTem = " if exists (select * from " + tblcod;
                 insertTem = " insert into " + tblcod;

                 firstPart = " ";
                 lastPart = " ";
                 updateSort = new ArrayList();
                 insertSort = new ArrayList();
                 sortType = new Hashtable();
                foreach (DataRow dr in fieldsFormSys.Rows)
                {
                    // Fields listed in the rule table are skipped, so they get no template part,
                    // sort entry or type entry.
                    DataRow[] drs = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");

                    if (drs.Length > 0)
                    {
                    }
                    else
                    {
                        // Hashtable.Add throws ArgumentException if two definitions give the same
                        // field name after trimming and uppercasing.
                        sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(), dr["fldtyp"].ToString().Trim().ToUpper());
                        // ID is never updated. RECORDID is set to a new GUID in the update part
                        // rather than taking the incoming value, so UpdateSort holds RECORDID with
                        // no matching placeholder, and ReplaceSql changes nothing for it.
                        if (dr["fldcod"].ToString().ToUpper() != "ID")
                        {
                            if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                            {
                                updateTem += "RECORDID=newid()" + ",";
                                updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());

                            }
                            else
                            {
                                updateTem = updateTem + " " + GetcolumnUpdate(dr) + ",";
                                updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                            }
                        }
                        // On insert, ID becomes one more than the largest Id stored under the same
                        // group key, so stored Ids 3 and 7 give 8. max over no rows is NULL, so
                        // the case yields 1.
                        if (dr["fldcod"].ToString().ToUpper() == "ID")//20061221新增加判断
                        {
                            firstPart = firstPart + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                            lastPart += " case  when max (Id) >0  then max (Id)+1  else  1  end  as id ,";
                        }
                        else if(dr["fldcod"].ToString().ToUpper() == "RECORDID") 
                        {
                            // The inserted RECORDID is a fresh GUID, not the incoming value.
                            firstPart = firstPart + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                            lastPart += "newid()" + ",";
                        }
                        else
                        {
                            firstPart = firstPart + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                            lastPart = lastPart + " " + GetcolumnInsert(dr) + ",";
                        }
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }

                }
                // Each loop step appends a trailing comma, and GetLastSignDelete is applied to all
                // three parts before they are joined.
                updateTem = CommonsMethod.GetLastSignDelete(updateTem, ",");
                firstPart = CommonsMethod.GetLastSignDelete(firstPart, ",");
                lastPart = CommonsMethod.GetLastSignDelete(lastPart, ",");
                // When the table has an ID field, the insert selects max(Id) from the table
                // itself, filtered by the group key, which yields exactly one row. Otherwise it
                // selects the values alone. The row is produced with fresh RECORDID and ID values.
                insertTem = insertTem + "(" + firstPart + ") select " + lastPart + (lastPart.Contains("max (Id)") ? "   from " + tblcod + " where " + x00.ToString() + "={" + x00.ToUpper() + "}" : "");
                this.importSql = insertTem;
                // newid() produces a new GUID each time it is evaluated, so the exists test
                // compares against a value that stored rows do not hold, and the else branch, the
                // insert, is the one that runs.
                whereTem = "   where  RECORDID =newid() ";
                // For multi-record tables, UpdateRule and InsertRule receive the same combined
                // statement.
                this.updateRule = ifTem + whereTem + ")  " + updateTem + " " + whereTem + " else " + insertTem;
                this.insertRule = ifTem + whereTem + ")  " + updateTem + " " + whereTem + " else " + insertTem;

            } 
            else
            {
                updateTem = "update " + tblcod + " set ";
                ifTem = " if exists (select * from " + tblcod;
                 insertTem = " insert into " + tblcod;

                 firstPart = " ";
                 lastPart = " ";
                 updateSort = new ArrayList();
                 insertSort = new ArrayList();
                 sortType = new Hashtable();
                foreach (DataRow dr in fieldsFormSys.Rows)
                {
                    DataRow[] drs = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");
                    // Unlike the multi-record branch, every defined field gets a type entry here,
                    // including skipped ones.
                    sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(), dr["fldtyp"].ToString().Trim().ToUpper());//20061130修改到统一的大写
                    if (drs.Length > 0)
                    {
                    }
                    else
                    {
                        updateTem = updateTem + " " + GetcolumnUpdate(dr) + ",";
                        updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        firstPart = firstPart + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                        lastPart = lastPart + " " + GetcolumnInsert(dr) + ",";
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }

                }
                whereTem = "   where   " + x00 + "={" + x00.ToUpper() + "}";
                updateTem = CommonsMethod.GetLastSignDelete(updateTem, ",");
                firstPart = CommonsMethod.GetLastSignDelete(firstPart, ",");
                lastPart = CommonsMethod.GetLastSignDelete(lastPart, ",");
                // UpdateRule keeps the plain update statement, while InsertRule receives the
                // combined update-or-insert below.
                updateRule = updateTem + " where " + x00 + "={" + x00 + "}";
                insertRule = insertTem + "(" + firstPart + ") values (" + lastPart + ")";
                // For a table T keyed A00 this reads: if exists (select * from T where A00={A00})
                // update T set ... where A00={A00} else insert into T(...) values (...). {A00}
                // appears more than once, and ReplaceSql replaces every occurrence.
                this.insertRule = ifTem + whereTem + ")  " + updateRule + " else " + insertRule;
            }
           
        }

        /// <summary>
        /// 生成规则中的更新部分
        /// </summary>
        public string GetcolumnUpdate(DataRow dr)
        {
            // A field named name yields NAME={NAME} with surrounding spaces. The uppercased
            // placeholder matches the uppercased names kept in UpdateSort.
            string rule = "  ";
            return rule +=dr["fldcod"].ToString().ToUpper() + "={" + dr["fldcod"].ToString().ToUpper() + "} ";
        }
        /// <summary>
        /// 生成规则中的插入部分
        /// </summary>
        public string GetcolumnInsert(DataRow dr)
        {
            // A field named name yields {NAME} with surrounding spaces, matching the uppercased
            // names in InsertSort.
            string rule = " ";
            rule += "{" + dr["fldcod"].ToString().ToUpper() + "} ";
            return rule;
        }


        /// <summary>
        /// 校验数值字段内容
        /// </summary>
        private static string GetNumericData(string value, string columnName)
        {
            // The text is only checked by invariant-culture double parsing, which allows a sign,
            // decimal point, exponent and surrounding spaces but no group separators. The original
            // text is then returned unchanged and goes into the SQL as written.
            double parsed;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                throw new FormatException("数值字段格式不正确: " + columnName);
            }
            return value;
        }

        /// <summary>
        /// 替换Sql
        /// </summary>
        public static void ReplaceSql(ref string sql, object ReplaceColumnData, string DataType, string ReplaceColumnName)
        {
            switch (DataType)
            {
                case "G"://图片字段
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.ToString().Replace("'", "''") + "'");
                    }
                    break;

                case "B"://布尔字段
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
                            // true or false in any case becomes 1 or 0. Any other text must parse
                            // as a 16-bit integer, so 5 becomes 5 while yes makes Convert.ToInt16
                            // throw.
                            if (ReplaceColumnData.ToString().ToUpper() == "FALSE" || ReplaceColumnData.ToString().ToUpper() == "TRUE")
                            {
                                sql = sql.Replace("{" + ReplaceColumnName + "}", Convert.ToBoolean(ReplaceColumnData.ToString()) ? "1" : "0");

                            }
                            else
                            {
                                sql = sql.Replace("{" + ReplaceColumnName + "}", Convert.ToInt16(ReplaceColumnData.ToString()).ToString());
                            }
                        }
                    }
                    break;
                case "I"://整数字段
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
                            // Non-numeric text throws FormatException naming the column.
                            sql = sql.Replace("{" + ReplaceColumnName + "}", GetNumericData(ReplaceColumnData.ToString(), ReplaceColumnName));
                        }
                    }
                    break;
                case "C"://字符型
                     if (ReplaceColumnData.GetType().Name == "DBNull")//20061221少判断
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
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + CommonsMethod.GetSqlsData(ReplaceColumnData.ToString()) + "'");
                    }
                    }
                    break;
                case "D"://浮点型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", GetNumericData(ReplaceColumnData.ToString(), ReplaceColumnName));
                    }
                    break;
                case "R"://大型编辑文本框（数据类型数字型）
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", GetNumericData(ReplaceColumnData.ToString(), ReplaceColumnName));
                    }
                    break;
                case "T"://日期型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        try
                        {
                            // Convert.ToDateTime only checks the date under the current culture.
                            // The original text is written quoted, and text that fails to parse
                            // becomes null instead of raising an error.
                            DateTime tempt = Convert.ToDateTime(ReplaceColumnData.ToString());
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.ToString().Replace("'", "''") + "'");

                        }
                        catch
                        {
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                        }

                    }
                    break;
                case "M"://大型编辑文本框（数据类型文本型）
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + CommonsMethod.GetSqlsData(ReplaceColumnData.ToString()) + "'");
                    }
                    break;
                case "L": //长整型字段
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", GetNumericData(ReplaceColumnData.ToString(), ReplaceColumnName));
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
