/*
 * Works out, for an import of table data, which fields differ between the incoming structure and
 * the database field definitions in s_fieldsdefine, and builds SQL templates that update or insert
 * a row through {FIELD} placeholders. The (path, tblcod) and (DataSet, tbls) constructors fill
 * ruleTable with one row per field that is missing on either side or whose type or character
 * length does not fit. The (DataTable, tblcod) constructor takes such a rule table and skips every
 * field listed in it. From the remaining fields it builds updateRule and insertRule, along with
 * updateSort, insertSort and sortType, which record placeholder order and field types. ReplaceSql
 * then replaces each placeholder with a literal formatted by the field's type code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Collections;
using System.Globalization;
namespace SolraDex.DataMove.Data
{
    #region 类名称：ImportRule
    /// <summary> 
    /// ImportRule 类名称：导入规则类文件。 
    /// </summary> 
    public class ImportRule
    {
        #region Methord
        /// <summary>
        /// ImportRule
        /// </summary>
        public ImportRule()
        {
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // A null value becomes an empty string, and each single quote is doubled, so it's
            // becomes it''s inside a quoted SQL literal.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 数值字面量：合法数字原样输出，否则作为字符串常量输出
        /// </summary>
        private static string NumericLiteral(string value)
        {
            // Parsing only decides whether the text can be a bare numeric literal; the parsed
            // double itself is discarded.
            double d;
            // NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding white
            // space, but not thousands separators. With the invariant culture, "12.5" and "1e3"
            // pass, while "1,000" and "12,5" fail.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                // The caller's original text is returned, not the parsed number, so "1e3" stays
                // "1e3" in the SQL.
                return value;
            }
            // Text that is not a number is still emitted, but as an escaped, quoted string
            // literal, so "abc" becomes 'abc'.
            return "'" + EscapeSql(value) + "'";
        }

        /// <summary>
        /// 检查表是否存在多条信息
        /// </summary>
        public bool checkMoreTable(string tblcod)
        {
            // Reads the issinglerecord setting of the given table code from s_InfsetDefine.
            string sql = "select  issinglerecord from s_InfsetDefine where tblcod='" + EscapeSql(tblcod) + "'";
            object flag = DataSource.ExecuteScalar(sql);
            // A NULL or 0 setting counts as a table that holds several records per key, so the
            // method returns true. Any other number, such as 1, gives false.
            if (flag == DBNull.Value || Convert.ToInt16(flag) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 获得主键
        /// </summary>
        private string GetX00(string tblcod)
        {
            // The group code of the table is read from s_InfsetDefine and turned into text before
            // it is matched.
            string  grpcod = DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + EscapeSql(tblcod) + "'").ToString();
                // The match ignores case, so "bjqf" maps to BJQF00; each known group code maps to
                // its own code followed by "00".
                switch (grpcod.ToUpper())
                {
                    case "A":
                        return "A00";
                    case "B":
                        return "B00";
                    case "D":
                        return "D00";
                    case "BJQF":
                        return "BJQF00";
                    case "BJQH":
                        return "BJQH00";
                }
            // An unlisted group code falls back to A00.
            return "A00";
        }
        /// <summary>
        /// ImportRule
        /// </summary>
        public ImportRule(string path, string tblcod)
        {
            //规则表的数据结构(DataTable)
            DataTable dt = new DataTable("Rule");
            // Builds the four-column shape (tblcod, fldcod, flag, defined) that the other
            // constructor reads back through RuleTable.Select.
            DataColumn dc = new DataColumn("tblcod", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("fldcod", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("flag", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("defined", typeof(string));
            dt.Columns.Add(dc);
            ruleTable = dt;

            //数据库的数据结构(DATATABLE)

            DataTable ddt1 = new DataTable();//增加备注字段筛选----2011-12-01
            // For table A01, when the web session holds a non-blank reviewID, field BJXA0106 is
            // dropped from the database definitions. It is then neither compared nor reported as
            // missing from the import.
            if (tblcod.ToUpper() == "A01" && HttpContext.Current != null && HttpContext.Current.Session["reviewID"] != null && HttpContext.Current.Session["reviewID"].ToString() != "")
            {
                ddt1 = DataSource.ExecuteQuery("select * from s_fieldsdefine where  tblcod='" + EscapeSql(tblcod) + "' and fldcod <>'BJXA0106' ");
            }
            else
            {
                ddt1 = DataSource.ExecuteQuery("select * from s_fieldsdefine where  tblcod='" + EscapeSql(tblcod) + "'");
            }

            //导入的数据结构
            DataSet ds = new DataSet();
            DataRow dr;
            // A combined infoStruct.xml in the folder takes priority, because it carries each
            // field's type and length. Otherwise a per-table <tblcod>.xml is used, and only its
            // column names can be compared.
            if (File.Exists(path + "\\infoStruct.xml"))
            {
                ds.ReadXml(path + "\\infoStruct.xml", XmlReadMode.ReadSchema);
                DataTable dt1 = ds.Tables[0];
                // Only the structure rows of the requested table are compared.
                DataRow[] drs = dt1.Select("tblcod='" + tblcod + "'");
                for (int i = 0; i < drs.Length;i++ )
                {
                    // Looks up the database definition of the same field code.
                    DataRow[] drs1 = ddt1.Select("fldcod='"+ drs[i]["fldcod"].ToString()+"'");
                    if(drs1.Length>0)
                    {
                        // When both sides have the same type, only character fields (type C) are
                        // checked further.
                        if(drs1[0]["Fldtyp"].ToString().ToUpper()==drs[i]["Fldtyp"].ToString().ToUpper())
                        {
                            if (drs[i]["Fldtyp"].ToString().ToUpper() == "C")
                            {
                                // A character field is reported only when the incoming length
                                // exceeds the database length. For example, an incoming length of
                                // 50 against a database length of 20 adds a rule row, while 20
                                // against 50 adds nothing.
                                if (System.Convert.ToInt16(drs[i]["fieldlength"]) > System.Convert.ToInt16(drs1[0]["fieldlength"]))
                                {
                                    dr = dt.NewRow();
                                    dr["fldcod"] = drs[i]["fldcod"].ToString();
                                    dr["tblcod"] = tblcod;
                                    dr["flag"] = "false";
                                    dr["defined"] = "";
                                    ruleTable.Rows.Add(dr);
                                }
                            }
                        }
                        else
                        {
                            // A type mismatch adds a rule row, except for field A02_ORDER, whose
                            // type difference is never reported.
                            dr = dt.NewRow();
                            dr["fldcod"] = drs[i]["fldcod"].ToString();
                            dr["tblcod"] = tblcod;
                            dr["flag"] = "false";
                            dr["defined"] = "";
                            if (drs[i]["fldcod"].ToString().ToUpper() != "A02_ORDER")
                            {
                                ruleTable.Rows.Add(dr);
                            }
                        }
                        // Matched database fields are removed from ddt1, so that after the loop
                        // ddt1 holds only fields the import does not contain.
                        for (int j = 0; j < drs1.Length; j++)
                        {
                            ddt1.Rows.Remove(drs1[j]);
                        }
                    }
                    else
                    {
                        // A field present in the import but unknown to the database is reported.
                        dr = dt.NewRow();
                        dr["fldcod"] = drs[i]["fldcod"].ToString();
                        dr["tblcod"] = tblcod;
                        dr["flag"] = "false";
                        dr["defined"] = "";
                        ruleTable.Rows.Add(dr);
                    }
                }
                // Every database field left in ddt1 is absent from the import and is reported too,
                // so the rule table lists differences in both directions. Every such row gets flag
                // "false" and an empty defined value.
                for (int i = 0; i < ddt1.Rows.Count; i++)
                {
                    dr = dt.NewRow();
                    dr["fldcod"] = ddt1.Rows[i]["fldcod"].ToString();
                    dr["tblcod"] = tblcod;
                    dr["flag"] = "false";
                    dr["defined"] = "";
                    ruleTable.Rows.Add(dr);
                }
            }
            else
            {
                // If neither file exists, the rule table keeps its columns but has no rows.
                if (File.Exists(path + "\\" + tblcod + ".xml"))
                {
                    ds.ReadXml(path + "\\" + tblcod + ".xml", XmlReadMode.ReadSchema);
                    DataTable dt1 = ds.Tables[0];
                    // In this branch each XML column name is treated as a field code, with no type
                    // or length check.
                    for (int i = 0; i < dt1.Columns.Count;i++ )
                    {  
                        DataRow[] drs1 = ddt1.Select("fldcod='" + dt1.Columns[i].ColumnName.ToString() + "'");
                        if (drs1.Length > 0)
                        {
                            for (int j = 0; j < drs1.Length; j++)
                            {
                                ddt1.Rows.Remove(drs1[j]);
                            }
                        }
                        else
                        {
                            dr = dt.NewRow();
                            dr["fldcod"] = dt1.Columns[i].ColumnName.ToString();
                            dr["tblcod"] = tblcod;
                            dr["flag"] = "false";
                            dr["defined"] = "";
                            ruleTable.Rows.Add(dr);
                        }
                    }
                    for (int i = 0; i < ddt1.Rows.Count; i++)
                    {
                        dr = dt.NewRow();
                        dr["fldcod"] = ddt1.Rows[i]["fldcod"].ToString();
                        dr["tblcod"] = tblcod;
                        dr["flag"] = "false";
                        dr["defined"] = "";
                        ruleTable.Rows.Add(dr);
                    }
                }
            }
            this.ruleTable = ruleTable;
        }

        /// <summary>
        /// ImportRule
        /// </summary>
        public ImportRule(DataTable ruleTable, string tblcod)
        {
            // Any of the four rule columns missing from the caller's table is added, so the Select
            // calls below can filter on tblcod and fldcod. The caller's own table is changed in
            // place and kept as ruleTable.
            if (!(ruleTable.Columns.Contains("tblcod")))
            {
                DataColumn dcuteTable = new DataColumn("tblcod", typeof(string));
                ruleTable.Columns.Add(dcuteTable);
            }
            if (!(ruleTable.Columns.Contains("fldcod")))
            {
                DataColumn dcruleTable = new DataColumn("fldcod", typeof(string));
                ruleTable.Columns.Add(dcruleTable);
            }
            if (!(ruleTable.Columns.Contains("flag")))
            {
                DataColumn dcruletTable = new DataColumn("flag", typeof(string));
                ruleTable.Columns.Add(dcruletTable);
            }
            if (!(ruleTable.Columns.Contains("defined")))
            {
                DataColumn dcruletTable = new DataColumn("defined", typeof(string));
                ruleTable.Columns.Add(dcruletTable);
            }
            this.ruleTable = ruleTable;
            // Gets every field definition of the table; each one either gets a placeholder or is
            // skipped because the rule table lists it.
            DataTable ddt = DataSource.ExecuteQuery("select * from s_fieldsdefine where tblcod='" + EscapeSql(tblcod) + "' ");
            // The key column, such as A00, used in the match condition of the generated SQL.
            string ad = GetX00(tblcod);
            // Tables holding several records per key get generated ID and RECORDID values;
            // single-record tables update or insert by key alone.
            if (checkMoreTable(tblcod))
            {

                string update_tab = "update " + tblcod + " set ";
                string valid = " if exists (select * from " + tblcod;
                string update_where = "";
                string insert_tab = " insert into " + tblcod;
                string insert_colm = " ";
                string insert_value = " ";
                // The order lists and the type map are rebuilt on every construction. updateSort
                // and insertSort record fields in the order their placeholders were appended.
                updateSort = new ArrayList();
                insertSort = new ArrayList();
                sortType = new Hashtable();
                foreach (DataRow dr in ddt.Rows)
                {

                    // A field listed in the rule table for this table is left out of both the
                    // update and the insert.
                    DataRow[] drs = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");
                    if (drs.Length > 0)
                    {
                    }
                    else
                    {
                        // Hashtable.Add throws ArgumentException on a duplicate key, so two
                        // definitions whose codes match after trimming and upper-casing stop the
                        // constructor.
                        sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(), dr["fldtyp"].ToString().Trim().ToUpper());
                        // ID is never written by the update, and RECORDID is given a fresh newid()
                        // instead of a placeholder. RECORDID is still listed in updateSort.
                        if (dr["fldcod"].ToString().ToUpper() != "ID")
                        {
                            if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                            {
                                update_tab += "RECORDID=newid(),";
                                updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                            }
                            else
                            {
                                update_tab = update_tab + " " + GetcolumnUpdate(dr) + ",";
                                updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                            }
                        }
                        if (dr["fldcod"].ToString().ToUpper() == "ID")
                        {
                            insert_colm = insert_colm + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                            // The new ID is computed from the same table within the key condition
                            // of the insert. If rows for the key have Id 1, 2 and 3, max is 3 and
                            // the insert uses 4. With no rows, max is NULL, the case falls to
                            // else, and 1 is used.
                            insert_value += " case  when max (Id) >0  then max (Id)+1  else  1  end  as id ,";
                        }
                        else if (dr["fldcod"].ToString().ToUpper() == "RECORDID")
                        {
                            insert_colm = insert_colm + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                            // Every inserted row gets a new GUID for RECORDID.
                            insert_value += "newid(),";
                        }
                        else
                        {
                            insert_colm = insert_colm + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                            insert_value = insert_value + " " + GetcolumnInsert(dr) + ",";
                        }
                        // insertSort lists ID and RECORDID too, even though neither has a
                        // placeholder.
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }
                }
                // Every item was appended with a trailing comma, so each list is passed through
                // CommonsMethod.GetLastSignDelete with "," before being joined.
                update_tab = CommonsMethod.GetLastSignDelete(update_tab, ",");
                insert_colm = CommonsMethod.GetLastSignDelete(insert_colm, ",");
                insert_value = CommonsMethod.GetLastSignDelete(insert_value, ",");
                // Because the insert reads its values with a select from the same table,
                // restricted to the key, the key placeholder appears here, for example A00={A00}.
                insert_tab = insert_tab + "(" + insert_colm + ") select " + insert_value + "   from " + tblcod + " where " + ad.ToString() + "={" + ad.ToUpper() + "}";
                update_where = "   where  RECORDID =newid() ";
               
                // updateRule and insertRule are built from identical pieces and hold the same
                // text: an "if exists (select ...) update ... else insert ..." batch.
                updateRule = valid + update_where + ")  " + update_tab + " " + update_where + " else " + insert_tab;
                insertRule = valid + update_where + ")  " + update_tab + " " + update_where + " else " + insert_tab;
            }
            else
            {
                string update_tab = "update " + tblcod + " set ";
                string valid = " if exists (select * from " + tblcod;
                string insert_tab = " insert into " + tblcod;
                string insert_colm = " ";
                string insert_value = " ";
                updateSort = new ArrayList();
                insertSort = new ArrayList();
                sortType = new Hashtable();
                foreach (DataRow dr in ddt.Rows)
                {

                    DataRow[] drs = RuleTable.Select("fldcod ='" + dr["fldcod"].ToString() + "' and tblcod='" + dr["tblcod"].ToString() + "'");
                    // Unlike the multi-record branch, every defined field gets a type entry,
                    // including fields skipped because of the rule table.
                    sortType.Add(dr["fldcod"].ToString().Trim().ToUpper(), dr["fldtyp"].ToString().Trim().ToUpper());
                    if (drs.Length > 0)
                    {
                    }
                    else
                    {
                        // Every field not in the rule table gets a placeholder in both statements;
                        // ID and RECORDID get no special handling here.
                        update_tab = update_tab + " " + GetcolumnUpdate(dr) + ",";
                        updateSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                        insert_colm = insert_colm + " " + dr["fldcod"].ToString().Trim().ToUpper() + ",";
                        insert_value = insert_value + " " + GetcolumnInsert(dr) + ",";
                        insertSort.Add(dr["fldcod"].ToString().Trim().ToUpper());
                    }
                }
                // The existence check matches the key column against its own placeholder, for
                // example where A00={A00}.
                string update_where = "   where   " + ad + "={" + ad.ToUpper() + "}";
                update_tab = CommonsMethod.GetLastSignDelete(update_tab, ",");
                insert_colm = CommonsMethod.GetLastSignDelete(insert_colm, ",");
                insert_value = CommonsMethod.GetLastSignDelete(insert_value, ",");
                // GetX00 only returns upper-case codes, so this condition matches the placeholder
                // used in update_where.
                updateRule = update_tab + " where " + ad + "={" + ad + "}";
                insertRule = insert_tab + "(" + insert_colm + ") values (" + insert_value + ")";
                // For fields A00 and A0101 on table A01, insertRule becomes roughly: if exists
                // (select * from A01 where A00={A00}) update A01 set A00={A00}, A0101={A0101}
                // where A00={A00} else insert into A01(A00, A0101) values ({A00}, {A0101}).
                insertRule = valid + update_where + ")  " + updateRule + " else " + insertRule;
            }
        }

        /// <summary>
        /// ImportRule
        /// </summary>
        public ImportRule(DataSet dsXml, string tbls)
        {
            //规则表的数据结构(DataTable)
            DataTable dt = new DataTable("Rule");
            // Same rule columns as the path-based constructor, plus a grpcod column.
            DataColumn dc = new DataColumn("tblcod", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("fldcod", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("flag", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("defined", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("grpcod", typeof(string));
            dt.Columns.Add(dc);
            ruleTable = dt;
            // Any exception is caught and only its message is kept in Error. Rows added before the
            // failure stay in ruleTable, and TblCods keeps its initial empty value.
            try
            {

                // tbls is a comma-separated list of table codes; its trailing comma is removed
                // first.
                tbls = CommonsMethod.GetLastSignDelete(tbls, ",");
                // Quotes are doubled and each code is wrapped in quotes for an IN list, so
                // "A01,B01" becomes 'A01','B01'.
                string sqlBegrup = "'" + tbls.Replace("'", "''").Replace(",", "','") + "'";
                // One query loads the field definitions of all requested tables, with their group
                // codes, so each lookup below must filter on tblcod as well as fldcod.
                DataTable ddt = DataSource.ExecuteQuery("select distinct t.grpcod,f.tblcod,f.fldcod,f.Fldtyp,f.fieldlength from s_fieldsdefine f left join s_InfsetDefine t on t.tblcod=f.tblcod where  f.tblcod in (" + sqlBegrup + ") order by f.tblcod");
                //导入的数据结构
                string[] tbs = tbls.Split(',');
                DataRow dr;
                // An empty DataSet leaves the rule table without rows, but TblCods is still set.
                if (dsXml.Tables.Count > 0)
                {
                    // A table named infoStruct carries field types and lengths for all tables.
                    // Without it, each table code must name its own DataTable in the set, and only
                    // column names are compared.
                    if (dsXml.Tables["infoStruct"] != null)
                    {
                        DataTable dt1 = dsXml.Tables["infoStruct"];
                        for (int i = 0; i < tbs.Length; i++)
                        {
                            string tblcod = tbs[i];
                            // Empty codes, such as those produced by ",," in the list, are
                            // skipped.
                            if (tblcod != "")
                            {
                                DataRow[] drs = dt1.Select("tblcod='" + tblcod + "'");
                                for (int j = 0; j < drs.Length; j++)
                                {
                                    DataRow[] drs1 = ddt.Select("tblcod='" + tblcod + "' and fldcod='" + drs[j]["fldcod"].ToString() + "'");
                                    if (drs1.Length > 0)
                                    {
                                        // Follows the same comparison as the path-based
                                        // constructor. Here, however, a type mismatch on A02_ORDER
                                        // is reported like any other field.
                                        if (drs1[0]["Fldtyp"].ToString().ToUpper() == drs[j]["Fldtyp"].ToString().ToUpper())
                                        {
                                            if (drs[j]["Fldtyp"].ToString().ToUpper() == "C")
                                            {
                                                if (System.Convert.ToInt16(drs[j]["fieldlength"]) > System.Convert.ToInt16(drs1[0]["fieldlength"]))
                                                {
                                                    dr = dt.NewRow();
                                                    dr["fldcod"] = drs[j]["fldcod"].ToString();
                                                    dr["tblcod"] = tblcod;
                                                    dr["flag"] = "false";
                                                    dr["defined"] = "";

                                                    ruleTable.Rows.Add(dr);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            dr = dt.NewRow();
                                            dr["fldcod"] = drs[j]["fldcod"].ToString();
                                            dr["tblcod"] = tblcod;
                                            dr["flag"] = "false";
                                            dr["defined"] = "";

                                            ruleTable.Rows.Add(dr);
                                        }
                                        // Matched definitions are removed from the shared ddt, so
                                        // the later Select for this table returns only database
                                        // fields missing from the import.
                                        for (long d = 0; d < drs1.Length; d++)
                                        {
                                            ddt.Rows.Remove(drs1[d]);
                                        }
                                    }
                                    else
                                    {
                                        dr = dt.NewRow();
                                        dr["fldcod"] = drs[j]["fldcod"].ToString();
                                        dr["tblcod"] = tblcod;
                                        dr["flag"] = "false";
                                        dr["defined"] = "";
                                        ruleTable.Rows.Add(dr);
                                    }
                                }
                                // Database fields of this table that the import lacks are
                                // reported.
                                DataRow[] drs2 = ddt.Select("tblcod='" + tblcod + "'");
                                for (int j = 0; j < drs2.Length; j++)
                                {
                                    dr = dt.NewRow();
                                    dr["fldcod"] = drs2[j]["fldcod"].ToString();
                                    dr["tblcod"] = tblcod;
                                    dr["flag"] = "false";
                                    dr["defined"] = "";
                                    ruleTable.Rows.Add(dr);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < tbs.Length; i++)
                        {
                            string tblcod = tbs[i];
                            // A code with no DataTable of that name in the set is skipped
                            // completely, so its database fields are not reported either.
                            if (tblcod != "" && dsXml.Tables[tblcod] != null)
                            {
                                DataTable dt2 = dsXml.Tables[tblcod];
                                for (int j = 0; j < dt2.Columns.Count; j++)
                                {
                                    DataRow[] drs1 = ddt.Select("tblcod='" + tblcod + "' and fldcod='" + dt2.Columns[j].ColumnName.ToString() + "'");
                                    if (drs1.Length > 0)
                                    {
                                        for (int d = 0; d < drs1.Length; d++)
                                        {
                                            ddt.Rows.Remove(drs1[d]);
                                        }
                                    }
                                    else
                                    {
                                        dr = dt.NewRow();
                                        dr["fldcod"] = dt2.Columns[j].ColumnName.ToString();
                                        dr["tblcod"] = tblcod;
                                        dr["flag"] = "false";
                                        dr["defined"] = "";
                                        ruleTable.Rows.Add(dr);
                                    }
                                }
                                // As in the branch above, leftover definitions for this table are
                                // fields missing from the import.
                                DataRow[] drs2 = ddt.Select("tblcod='" + tblcod + "'");
                                for (int j = 0; j < drs2.Length; j++)
                                {
                                    dr = dt.NewRow();
                                    dr["fldcod"] = drs2[j]["fldcod"].ToString();
                                    dr["tblcod"] = tblcod;
                                    dr["flag"] = "false";
                                    dr["defined"] = "";
                                    ruleTable.Rows.Add(dr);
                                }
                            }
                        }
                    }
                }
                // TblCods is set only when the whole loop finishes without an exception.
                this.ruleTable = ruleTable;
                this.TblCods = tbls;
            }
            catch (Exception ex)
            {
                this.Error = ex.Message;
            }

        }
        #endregion
        #region Prototype

        /// <summary>
        /// ImportRule
        /// </summary>
        string rule;
        /// <summary>
        /// Not set by any constructor; it only holds what callers assign.
        /// </summary>
        public string Rule
        {
            get { return rule; }
            set { rule = value; }
        }

        /// <summary>
        ///有转化规则的
        /// </summary>
        string path;
        /// <summary>
        /// Not set by any constructor; the path-based constructor uses its parameter, not this
        /// property.
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// tblcod
        /// </summary>
        string tblcod;
        /// <summary>
        /// Not set by any constructor; it only holds what callers assign.
        /// </summary>
        public string Tblcod
        {
            get { return tblcod; }
            set { tblcod = value; }
        }
        /// <summary>
        /// importSql
        /// </summary>
        string importSql;
        /// <summary>
        /// Not set by any constructor; it only holds what callers assign.
        /// </summary>
        public string ImportSql
        {
            get { return importSql; }
            set { importSql = value; }
        }
        /// <summary>
        /// ruleTable
        /// </summary>
        DataTable ruleTable;
        /// <summary>
        /// The table the constructors fill or adopt; the DataTable constructor reads it through
        /// this property when skipping fields.
        /// </summary>
        public DataTable RuleTable
        {
            get { return ruleTable; }
            set { ruleTable = value; }
        }
        /// <summary>
        /// insertRule
        /// </summary>
        string insertRule;
        /// <summary>
        /// A template still containing {FIELD} placeholders; it must pass through ReplaceSql for
        /// every field before it can run.
        /// </summary>
        public string InsertRule
        {
            get { return insertRule; }
            set { insertRule = value; }
        }
        /// <summary>
        /// updateRule
        /// </summary>
        string updateRule;
        /// <summary>
        /// Set only by the DataTable constructor. In the multi-record case it holds the same text
        /// as InsertRule.
        /// </summary>
        public string UpdateRule
        {
            get { return updateRule; }
            set { updateRule = value; }
        }
        /// <summary>
        /// updateSort
        /// </summary>
        ArrayList updateSort;
        /// <summary>
        /// Upper-case field codes in the order their update placeholders were built; RECORDID is
        /// included even though it has no placeholder.
        /// </summary>
        public ArrayList UpdateSort
        {
            get { return updateSort; }
            set { updateSort = value; }
        }
        /// <summary>
        /// insertSort
        /// </summary>
        ArrayList insertSort;
        /// <summary>
        /// Upper-case field codes in insert order, including ID and RECORDID in the multi-record
        /// case.
        /// </summary>
        public ArrayList InsertSort
        {
            get { return insertSort; }
            set { insertSort = value; }
        }
        /// <summary>
        /// sortType
        /// </summary>
        Hashtable sortType;
        /// <summary>
        /// Maps an upper-case field code to its upper-case type code, ready to pass as DataType to
        /// ReplaceSql.
        /// </summary>
        public Hashtable SortType
        {
            get { return sortType; }
            set { sortType = value; }
        }
        private string _tblcods="";
        /// <summary>
        /// Set by the DataSet constructor to the table list, with its trailing comma removed.
        /// </summary>
        public string TblCods
        {
            get { return _tblcods; }
            set { _tblcods = value; }
        }
        private string _error = "";
        /// <summary>
        /// Empty unless the DataSet constructor caught an exception.
        /// </summary>
        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }
        #endregion

        #region 获得修改的语句
        /// <summary>
        /// Builds one SET item with an upper-case placeholder; field a0101 gives "  A0101={A0101}
        /// ".
        /// </summary>
        public string GetcolumnUpdate(DataRow dr)
        {
            string arr = "  ";
            arr = arr + dr["fldcod"].ToString().ToUpper() + "={" + dr["fldcod"].ToString().ToUpper() + "} ";
            return arr;
        }
        #endregion

        #region 获得插入的语句
        /// <summary>
        /// Gives " {A0101} " for field a0101. The placeholder is upper-case, and string.Replace is
        /// case-sensitive, so ReplaceSql must be given the upper-case field name.
        /// </summary>
        public string GetcolumnInsert(DataRow dr)
        {
            string arr = " ";
            arr = arr + "{" + dr["fldcod"].ToString().ToUpper() + "} ";
            return arr;
        }
        #endregion

        # region Replace字段值(根据字段的数据类型)
        /// <summary>
        /// 根据字段的数据类型替换字段的值
        /// </summary>
        /// <param name="sql">需替换的SQL语句</param>
        /// <param name="ReplaceColumnData"> 需替换的字段值</param>
        /// <param name="DataType"> 需替换的字段的数据类型</param>
        /// <param name="ReplaceColumnName">命值字段名称</param>
        /// <date> 2006-9-9</date>
        public static void ReplaceSql(ref string sql, object ReplaceColumnData, string DataType, string ReplaceColumnName)
        {
            // The type code must match exactly, since the switch is case-sensitive. For an
            // unlisted code, sql is left unchanged and its placeholder stays in place. Every
            // occurrence of the placeholder is replaced, for example the key in both the exists
            // check and the update. ReplaceColumnData must not be null, because every branch calls
            // ToString on it.
            switch (DataType)
            {
                case "G":
                    // A blank value, or one equal to Guid.Empty's string form, becomes SQL null.
                    // Any other value is written as a quoted string with its quotes doubled.
                    if (ReplaceColumnData.ToString().Trim().Length != 0 && ReplaceColumnData.ToString().Trim() != Guid.Empty.ToString())
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.ToString().Replace("'", "''") + "'");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    break;
                case "B": //字节型
                    // DBNull's text is empty, so a DBNull value also takes this branch and becomes
                    // an empty string literal.
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", NumericLiteral(ReplaceColumnData.ToString()));
                    }
                    break;
                case "I": //数值型
                    // Only this type checks for DBNull before the blank test, so DBNull gives null
                    // while other blank text gives ''.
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
                            // "42" stays 42, but "4x" becomes '4x'.
                            sql = sql.Replace("{" + ReplaceColumnName + "}", NumericLiteral(ReplaceColumnData.ToString()));
                        }
                    }
                    break;
                case "C": //字符型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        // Non-blank text is passed through CommonsMethod.GetSqlsData and wrapped
                        // in single quotes.
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + CommonsMethod.GetSqlsData(ReplaceColumnData.ToString()) + "'");
                    }
                    break;
                case "D": //货币型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        // Blank currency and float values become null, while blank byte, integer
                        // and logical values become ''.
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", NumericLiteral(ReplaceColumnData.ToString()));
                    }
                    break;
                case "R": ///浮点型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", NumericLiteral(ReplaceColumnData.ToString()));
                    }
                    break;
                case "T": //日期型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    }
                    else
                    {
                        try
                        {
                            // The date is parsed with the current culture only to validate it. The
                            // original text, escaped and quoted, is what goes into the SQL.
                            System.DateTime dt = System.Convert.ToDateTime(ReplaceColumnData.ToString());
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + EscapeSql(ReplaceColumnData.ToString()) + "'");
                        }
                        catch
                        {
                            // Text that Convert.ToDateTime cannot parse becomes null instead of
                            // failing the statement.
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                        }
                    }
                    break;
                case "M": //备注型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        // Handled like type C: non-blank text goes through
                        // CommonsMethod.GetSqlsData and is quoted.
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + CommonsMethod.GetSqlsData(ReplaceColumnData.ToString()) + "'");
                    }
                    break;
                case "L": //逻辑型
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                    {
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    }
                    else
                    {
                        // A value such as "1" stays 1, while "true" becomes 'true'.
                        sql = sql.Replace("{" + ReplaceColumnName + "}", NumericLiteral(ReplaceColumnData.ToString()));
                    }
                    break;
            }
        }
        #endregion
    }
    #endregion
}
