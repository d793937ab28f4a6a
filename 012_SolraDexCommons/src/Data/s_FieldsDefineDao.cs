/*
 * Reads field definitions from s_FieldsDefine joined to s_infsetdefine, and runs batch writes
 * against per-person tables keyed by a00 and ID. The read methods build DataTables from the shared
 * Sql prefix and map rows into s_FieldsDefine objects, and the list methods re-query each row by
 * tblcod and fldcod. Get_ConveneTable and EditSelectSql build one joined select from
 * field-definition DataRows. The write methods parse colon- and comma-delimited value strings into
 * INSERT and UPDATE text, bracketing names with QuoteName and quoting values with QuoteLiteral.
 * New row IDs come from Get_IDValue.
 */
using System;
using System.Collections;
using System.Data;
using NHibernate;
using SolraDex.BAP.Domain;
using NHibernate.Expression;

namespace SolraDex.Commons.Data
{
    /// <summary>
    /// s_FieldsDefineDao 的摘要说明。
    /// </summary>
    public class s_FieldsDefineDao
    {

        private ISessionFactory factory;
        private ISession session;

        /// <summary>
        /// Shared select prefix. Each query built on it appends its own where and order by, and
        /// TblCpt carries tabledsc from the joined set table.
        /// </summary>
        private string Sql = "SELECT b.tabledsc as TblCpt , a.* " +
            "FROM s_FieldsDefine a " +
            " inner join s_infsetdefine b on a.tblcod =b.tblcod ";

        public s_FieldsDefineDao()
        {
            this.factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// 获得数据显示表格 类型;DataTable
        /// </summary>
        public DataTable Gets_FieldsDefineTable()
        {
            return DataSource.ExecuteQuery(this.Sql + " order by a.tblcod,a.fldcod asc");
        }

        /// <summary>
        /// 据信息组设置表获得数据表格 类型;DataTable
        /// </summary>
        public DataTable Gets_FieldsDefineTablebyGrpCod(string GrpCod)
        {
            // Only fields of tables a01 and b01 in the given group are returned, ordered by table
            // code and then field code.
            return DataSource.ExecuteQuery(this.Sql + " where b.grpcod =" + QuoteLiteral(GrpCod) + " and a.tblcod in ('a01','b01') order by a.tblcod,a.fldcod asc");
        }

        /// <summary>
        /// 获得数据显示表格 类型;DataTable
        /// </summary>
        public DataTable Gets_FieldsDefineTable(string TblCod)
        {
            return DataSource.ExecuteQuery(this.Sql + " where a.tblcod =" + QuoteLiteral(TblCod) + " order by a.tblcod,a.fldcod asc");
        }

        /// <summary>
        /// 根据标识对象，获得指定对象
        /// </summary>
        public s_FieldsDefine Gets_FieldsDefine(string TblCod, string FldCod)
        {
            s_FieldsDefine FieldsDefine = new s_FieldsDefine();
            DataTable InfSet = DataSource.ExecuteQuery(this.Sql + " where a.tblcod =" + QuoteLiteral(TblCod) + " and a.fldcod =" + QuoteLiteral(FldCod) + " order by a.tblcod,a.fldcod asc");
            // With no matching row, a new s_FieldsDefine with nothing assigned is returned, never
            // null.
            if (InfSet.Rows.Count > 0)
            {
                DataRow row = InfSet.Rows[0];

                FieldsDefine.TblCod = row["tblcod"].ToString();
                FieldsDefine.FldCod = row["FldCod"].ToString();
                FieldsDefine.FldCpt = row["FldCpt"].ToString();
                FieldsDefine.DmGrp = row["DmGrp"].ToString();
                FieldsDefine.FldTyp = row["FldTyp"].ToString();
                // Numeric columns are set only when their text is non-empty, so a database null,
                // which concatenates to "", leaves the property at its default. Flag columns go
                // through Convert.ToInt32 first, which also turns a boolean true into 1.
                if (row["FieldLength"] + "" != "") FieldsDefine.FieldLength = int.Parse(row["FieldLength"] + "");
                FieldsDefine.FieldDsc = row["FieldDsc"].ToString();
                if (row["DisplayWidth"] + "" != "") FieldsDefine.DisplayWidth = int.Parse(row["DisplayWidth"] + "");
                if (row["QryEnable"] + "" != "") FieldsDefine.QryEnable = int.Parse(Convert.ToInt32(row["QryEnable"]) + "");
                if (row["ReadOnly"] + "" != "") FieldsDefine.ReadOnly = int.Parse(Convert.ToInt32(row["ReadOnly"]) + "");
                if (row["IsCanDel"] + "" != "") FieldsDefine.IsCanDel = int.Parse(Convert.ToInt32(row["IsCanDel"]) + "");
                if (row["IsHaveCode"] + "" != "") FieldsDefine.IsHaveCode = int.Parse(Convert.ToInt32(row["IsHaveCode"]) + "");
                if (row["IsMust"] + "" != "") FieldsDefine.IsMust = int.Parse(row["IsMust"] + "");
                if (row["IsPass"] + "" != "") FieldsDefine.IsPass = int.Parse(row["IsPass"] + "");
                if (row["IsPrim"] + "" != "") FieldsDefine.IsPrim = int.Parse(Convert.ToInt32(row["IsPrim"]) + "");
                if (row["EditEnable"] + "" != "") FieldsDefine.EditEnable = int.Parse(Convert.ToInt32(row["EditEnable"]) + "");
            }
            return FieldsDefine;
        }

        /// <summary>
        /// 获得全部表数据对象 类型;List
        /// </summary>
        /// <returns></returns>
        public IList Gets_FieldsDefine()
        {
            IList fieldsB = new ArrayList();
            DataTable row = Gets_FieldsDefineTable();
            s_FieldsDefine fields = new s_FieldsDefine();
            foreach (DataRow r in row.Rows)
            {
                // Each listed row triggers a second query through Gets_FieldsDefine(tblcod,
                // fldcod), so n rows cost n+1 queries, and duplicate pairs all map to the first
                // matching row.
                fields = Gets_FieldsDefine(r["tblcod"].ToString(), r["fldcod"].ToString());
                fieldsB.Add(fields);
            }
            return fieldsB;
        }

        /// <summary>
        /// 根据表名获得该表全部字段定义行
        /// </summary>
        public IList Gets_FieldsDefineByTblcod(string tblcod)
        {
            IList list = new ArrayList();
            string sql = "select * from s_fieldsdefine where tblcod=" + QuoteLiteral(tblcod);
            DataTable dt = DataSource.ExecuteQuery(sql);
            s_FieldsDefine field = new s_FieldsDefine();
            foreach (DataRow r in dt.Rows)
            {
                // Raw DataRows are returned, not s_FieldsDefine objects; EditSelectSql expects its
                // list in this shape.
                list.Add(r);
            }
            return list;
        }

        /// <summary>
        /// 获得数据显示表格 类型;DataTable
        /// </summary>
        public DataTable Get_ConveneTable(string tableid, ref IList selSql, ref string[] personid)
        {
            string SQL = "";
            string personstr = "";
            string ljSQL = "";

            // personid becomes a comma list of quoted literals, so {"1","2"} gives "'1','2'"; an
            // empty array leaves the IN list empty.
            for (int i2 = 0; i2 < personid.Length; i2++)
            {
                if (i2 != personid.Length - 1)
                {
                    personstr = personstr + QuoteLiteral(personid[i2]) + ",";
                }
                else
                {
                    personstr = personstr + QuoteLiteral(personid[i2]);
                }
            }
            string strSql = EditSelectSql(ref selSql, ref ljSQL);
            // Removes the trailing comma EditSelectSql leaves. If no field produced a column, the
            // string is empty and Substring throws ArgumentOutOfRangeException.
            strSql = strSql.Substring(0, strSql.Length - 1);
            // A01 is queried directly. Any other table is left-joined to A01 on a00, so people
            // without rows still appear, with name and a00 taken from A01. The comparison is
            // case-sensitive, so "a01" takes the join branch.
            if (tableid == "A01")
            {
                SQL = "select " + strSql + " from A01 " + ljSQL + " where a00 in (" + personstr + ") order by a00";
            }
            else
            {
                SQL = "select a01.a0101 as name,a01.a00 as a00," + strSql + " from A01 left outer join " + QuoteName(tableid) +
                    " on a01.a00 = " + QuoteName(tableid) + ".a00 " + ljSQL + " where a01.a00  in (" + personstr + " ) Order by  a01.a00";
            }
            DataTable dataTable = DataSource.ExecuteQuery(SQL);
            return dataTable;
        }

        /// <summary>
        /// Builds the select list and appends to joinSql from field-definition DataRows. A field
        /// with a DmGrp is joined to that table under the alias DmGrp+FldCod, and its dmcpt is
        /// selected under the field code. A plain field is selected by name, and A00 is left out.
        /// Every column ends with a comma.
        /// </summary>
        public string EditSelectSql(ref IList sqlList, ref string joinSql)
        {
            string strSql = "";
            foreach (DataRow dr in sqlList)
            {
                string dmgrp = dr["DmGrp"].ToString();
                string FldCod = dr["FldCod"].ToString();
                ArrayList arrDmtype = new ArrayList();

                if (dmgrp != "")
                {
                    string dmtype = dmgrp + FldCod;
                    if (!arrDmtype.Contains(dmtype))
                    {
                        // DmGrp gb_property with FldCod A0105 gives "left join gb_property as
                        // gb_propertyA0105 on A0105 =gb_propertyA0105.Dmcod " plus
                        // "gb_propertyA0105.dmcpt as A0105 ,".
                        joinSql = joinSql + "left join " + dmgrp + " as " + dmtype + " on " + FldCod + " =" + dmtype + ".Dmcod ";
                        strSql = strSql + dmtype + ".dmcpt as " + FldCod + " ,";
                        arrDmtype.Add(dmtype);
                    }
                }
                else
                {
                    if (FldCod != "A00" && FldCod != "a00")
                        strSql = strSql + FldCod + ",";
                }
            }
            return strSql;
        }

        /// <summary>
        /// 据信息组设置表获得数据对象 类型;List
        /// </summary>
        public IList Gets_FieldsDefinebyGrpCod(string GrpCod)
        {
            IList fieldsB = new ArrayList();
            // The same per-row reload as Gets_FieldsDefine, limited to the group's a01 and b01
            // fields.
            DataTable row = Gets_FieldsDefineTablebyGrpCod(GrpCod);
            s_FieldsDefine fields = new s_FieldsDefine();
            foreach (DataRow r in row.Rows)
            {
                fields = Gets_FieldsDefine(r["tblcod"].ToString(), r["fldcod"].ToString());
                fieldsB.Add(fields);
            }
            return fieldsB;
        }

        /// <summary>
        /// 根据表id获得表的数据对象
        /// </summary>
        public IList Gets_FieldsDefine(string TblCod)
        {
            IList fieldsB = new ArrayList();
            DataTable row = Gets_FieldsDefineTable(TblCod);
            s_FieldsDefine fields = new s_FieldsDefine();
            foreach (DataRow r in row.Rows)
            {
                fields = Gets_FieldsDefine(r["tblcod"].ToString(), r["fldcod"].ToString());
                fieldsB.Add(fields);
            }
            return fieldsB;
        }

        /// <summary>
        /// 为每行新增加数据
        /// </summary>
        public void InsertValue(string personId, string insertValue, string tableId)
        {
            string fileCod = "";
            // One INSERT runs per person id. Empty entries are skipped, as is an id equal to the
            // one just before it, so "5,5,6" inserts once each for 5 and 6, while "5,6,5" inserts
            // for 5 twice.
            string[] personIds = personId.Split(',');

            // 插入数据
            string upSql = "";

            for (int i = 0; i < personIds.Length; i++)
            {
                if (personIds[i] != "")
                {
                    if (fileCod == "" || fileCod != personIds[i])
                    {
                        upSql = CreateInsertSql(insertValue, tableId, personIds[i]);

                        DataSource.ExecuteNonQuery(upSql);
                    }
                    fileCod = personIds[i];
                }
            }
        }

        /// <summary>
        /// 创建新增sql
        /// </summary>
        private string CreateInsertSql(string _value, string _tableId, string personId)
        {
            string sql = "";

            // _value is a colon list of entries, each split on commas into column, value, third
            // and fourth parts. The fourth part is stored when the third is non-empty, and the
            // second otherwise. So "A0102,x,,:A0105,01,1,02" inserts A0102='x' and A0105='02'.
            // Each entry needs at least three parts, and four when the third is set, or indexing
            // throws.
            string[] insertValue = _value.Split(':');
            string insertFld = "A00,";
            string insertValues = QuoteLiteral(personId) + ",";

            for (int k = 0; k < insertValue.Length; k++)
            {
                if (insertValue[k] != "")
                {
                    string[] fldValue = insertValue[k].Split(',');
                    //构造列
                    insertFld = insertFld + QuoteName(fldValue[0]) + ",";
                    //构造值
                    if (fldValue[2] != "")
                    {
                        insertValues = insertValues + " " + QuoteLiteral(fldValue[3]) + ",";
                    }
                    else
                    {
                        insertValues = insertValues + " " + QuoteLiteral(fldValue[1]) + ",";
                    }
                }
            }
            //获得本表的ID值
            int ID = Get_IDValue(_tableId, personId);
            // ID is the person's next ID from Get_IDValue, and RecordID is a new GUID generated by
            // newid() on the server.
            insertFld = insertFld + "ID,RecordID";
            insertValues = insertValues + " " + ID + " ,newid()";
            sql = "INSERT INTO " + QuoteName(_tableId) + " (" + insertFld + " ) VALUES (" + insertValues + ")";
            return sql;
        }

        /// <summary>
        /// 将表名或列名转换为带方括号的标识符
        /// </summary>
        private static string QuoteName(string name)
        {
            // Brackets each dot-separated part after trimming existing brackets and doubling inner
            // closing brackets, so "dbo.[A01]" becomes "[dbo].[A01]".
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "[" + parts[i].Trim('[', ']').Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// 将值转换为sql字符串常量
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            // Null becomes ''; inner quotes are doubled, so o'k becomes 'o''k'.
            return "'" + (value == null ? "" : value.Replace("'", "''")) + "'";
        }

        /// <summary>
        /// 获得本表ID值
        /// </summary>
        private int Get_IDValue(string tableName, string personId)
        {
            // The next ID is the person's highest ID plus one, or 1 when they have no rows, so
            // existing IDs 1 and 3 give 4. The aggregate always yields one row, so Rows[0] exists.
            string queryColumns = "select isnull(max([ID]),0)+1 as Id from " + QuoteName(tableName) + " where a00 = " + QuoteLiteral(personId);
            DataTable dt = DataSource.ExecuteQuery(queryColumns);
            string arrIDValue = dt.Rows[0]["Id"].ToString();
            int idValue = int.Parse(arrIDValue);
            return idValue;
        }

        /// <summary>
        /// update之前先初始化
        /// </summary>
        public Hashtable initAdd(string p_id, string tableId)
        {
            // Makes sure each listed person has a row in tableId. A person with none gets a row
            // holding only A00, the next ID and a new RecordID, and the returned table maps that
            // person id to the ID used; people who already had rows are left out of it. A person
            // listed twice is inserted once, because the second lookup finds the new row.
            string[] pids = p_id.Split(',');
            Hashtable ht = new Hashtable();
            for (int i = 0; i < pids.Length; i++)
            {
                if (pids[i] != "")
                {
                    DataTable dt = DataSource.ExecuteQuery("select * from " + QuoteName(tableId) + " where a00=" + QuoteLiteral(pids[i]));
                    if (dt.Rows.Count == 0)
                    {
                        int idValue = Get_IDValue(tableId, pids[i]);
                        string insertSql = "INSERT INTO " + QuoteName(tableId) + " (A00,ID,RecordID) VALUES (" + QuoteLiteral(pids[i]) + "," + idValue + ",newid())";
                        ht.Add(pids[i], idValue);
                        DataSource.ExecuteNonQuery(insertSql);
                    }
                }
            }
            return ht;
        }

        /// <summary>
        /// 为每条不存在的数据进行更新
        /// </summary>
        public void UpdaterNoExistPerson(string personId, string updaterValue, string tableId,string idValue)
        {
            string[] personIds = personId.Split(',');
            // Runs one UPDATE per person per non-empty entry, using CreateInsertSql's column,
            // value, third, fourth layout. idValue is aligned by position with personId, so the
            // i-th person's row is matched by the i-th ID, and idValue needs at least that many
            // entries.
            string[] updaterValues = updaterValue.Split(':');
            string[] idValues = idValue.Split(',');
            string sql = "";
            for (int i = 0; i < personIds.Length; i++)
            {
                if (personIds[i] != "")
                {
                    for (int j = 0; j < updaterValues.Length; j++)
                    {
                        if (updaterValues[j] != "")
                        {
                            string[] sqlValues = updaterValues[j].Split(',');

                            if (sqlValues[2] != "")
                            {
                                sql = "update " + QuoteName(tableId) + " set " + QuoteName(sqlValues[0]) + " =" + QuoteLiteral(sqlValues[3]) +
                                    " where a00 =" + QuoteLiteral(personIds[i]) + " AND ID = " + QuoteLiteral(idValues[i]);
                            }
                            else
                            {
                                sql = "update " + QuoteName(tableId) + " set " + QuoteName(sqlValues[0]) + " =" + QuoteLiteral(sqlValues[1]) +
                                    " where a00 = " + QuoteLiteral(personIds[i]) + " AND ID = " + QuoteLiteral(idValues[i]);
                            }
                            DataSource.ExecuteNonQuery(sql);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 批量修改personid
        /// </summary>
        public void BatchUpdater(string personId, string tableId, string codeId, string changeValue, string ID)
        {

            string[] personIds = personId.Split(',');

            // changeValue and ID are aligned by position with personId, so person i gets
            // changeValues[i]. When ID is non-empty, only the row with idValues[i] changes; with
            // ID empty, every row of that person is updated.
            string[] changeValues = changeValue.Split(',');
            string sql = "";
            string[] idValues = ID.Split(',');

            for (int i = 0; i < personIds.Length; i++)
            {
                if (personIds[i] != "")
                {
                    if (ID != "")
                    {
                        sql = "update " + QuoteName(tableId) + " set " + QuoteName(codeId) + " = " + QuoteLiteral(changeValues[i]) +
                                " where a00 = " + QuoteLiteral(personIds[i]) + " AND ID = " + QuoteLiteral(idValues[i]);
                    }
                    else
                    {
                        sql = "update " + QuoteName(tableId) + " set " + QuoteName(codeId) + " = " + QuoteLiteral(changeValues[i]) +
                            " where a00 = " + QuoteLiteral(personIds[i]);
                    }
                    DataSource.ExecuteNonQuery(sql);
                }
            }
        }
    }
}
