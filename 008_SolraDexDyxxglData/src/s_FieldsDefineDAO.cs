/*
 * Reads field definitions from s_FieldsDefine, joined with s_infsetdefine, to check set and field
 * codes. It then builds and runs raw SQL through DataSource to insert per-person records, log
 * changes, run each table's sync procedures and assemble display queries that join code tables.
 * InsertValue drives the write path: for each person it calls CreateInsertSql, which checks fields
 * through GetDefinedFields and takes the next ID from Get_IDValue. It then writes an add log, runs
 * the insert and calls SynPerson. The public fields strProcName and strNewRecordID hold results
 * that build up across these calls on one instance.
 */
using System;
using System.Collections;
using NHibernate;
using System.Data;
using SolraDex.ezWeb.Log;

namespace SolraDex.Dyxxgl.Data
{
    public class s_FieldsDefineDao
    {
        private ISessionFactory factory;
        private ISession session;
        /// <summary>
        /// Shared SELECT prefix. Each row carries the set's tabledsc as TblCpt plus every
        /// s_FieldsDefine column. Callers append their own where and order by clauses, so the
        /// prefix ends in a space and holds no where clause.
        /// </summary>
        String Sql = "SELECT b.tabledsc as TblCpt , a.*  FROM s_FieldsDefine a inner join s_infsetdefine b on a.tblcod =b.tblcod ";

        public s_FieldsDefineDao()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// SynPerson appends one "PName  'personId'," entry per procedure, or a lone comma when the
        /// table has none. InsertValue clears it first, so it covers only the latest insert batch.
        /// </summary>
        public string strProcName="";//调用存储过程的语句集合
        /// <summary>
        /// Each CreateInsertSql call appends its Guid and a comma. Nothing in this class clears it,
        /// so it grows across inserts on one instance.
        /// </summary>
        public string strNewRecordID = "";//增加信息项时生成的recordID集合

        /// <summary>转义SQL字符串值中的单引号
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles single quotes so the value can sit inside a '...' literal, e.g. O'Brien
            // becomes O''Brien; null comes back as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>获取信息集在 s_FieldsDefine 中定义的信息项编码，信息集未定义时为空
        /// </summary>
        private Hashtable GetDefinedFields(string tblCod)
        {
            // Keys compare case-insensitively, so A0101 and a0101 count as the same field.
            Hashtable fields = new Hashtable(StringComparer.OrdinalIgnoreCase);
            // A null or empty set code yields an empty table, which callers read as an undefined
            // set.
            if (string.IsNullOrEmpty(tblCod))
            {
                return fields;
            }
            DataTable dt = Gets_FieldsDefineTable(tblCod);
            foreach (DataRow dr in dt.Rows)
            {
                // The row's code is trimmed before comparing, so padded values stored in tblcod
                // still match the requested set.
                if (string.Equals(dr["tblcod"].ToString().Trim(), tblCod, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the key's presence is checked; the stored value is never read.
                    fields[dr["fldcod"].ToString().Trim()] = true;
                }
            }
            return fields;
        }

        /// <summary>Insert信息项
        /// </summary>
        /// <param name="personId">人员ID </param>
        /// <param name="insertValue">String 新纪录</param>
        /// <param name="tableId">集合名称 </param>
        public void InsertValue(string personId, string insertValue, string tableId)
        {
            // Ids are joined by '|', e.g. "p1|p1|p2|" gives p1, p1, p2 and an empty trailing entry
            // that is skipped.
            string[] personIds = personId.Split('|');
            string oldId = "";
            string sql = "";
            strProcName = "";
            // Built once per call and handed to SynPerson for every person.
            Hashtable Syndt = Get_SynaTable();//获得所有存储过程的集合
            for (int i = 0; i < personIds.Length; i++)
            {
                // Reset per person so CreateInsertSql appends only this person's field list.
                string writeLog="";
                if (personIds[i] != "")
                {
                    // Skips an id equal to the one just handled, so adjacent duplicates insert
                    // once. For example, p1|p1|p2 inserts for p1 and p2, while p1|p2|p1 inserts
                    // for p1 twice.
                    if ((oldId == "") || (oldId != personIds[i]))
                    {
                        sql = CreateInsertSql(insertValue, tableId, personIds[i],ref writeLog);
                        // The add log is written before the insert runs, so it is recorded even if
                        // the insert then fails.
                        WriteToLog(personIds[i], tableId, "", writeLog, "add","");

                        DataSource.ExecuteNonQuery(sql);

                        // Runs after the insert so the sync procedures see the new row.
                        SynPerson(tableId, personIds[i], ref Syndt);
                    }
                    oldId = personIds[i];
                }
            }
        }
        /// <summary>同步某个人的干部数据到统一人员
        /// </summary>
        /// <param name="tableId">信息集表名</param>
        /// <param name="personId">人员ID</param>
        public void SynPerson(string tableId, string personId, ref Hashtable Syndt)
        {
            string synSql = string.Empty;
            // The lookup uses the upper-case name, e.g. tableId a02 is looked up as A02.
            string newUpTable = tableId.ToUpper();
            string sql = "select * from s_ProduceList where TblName='" + SqlValue(newUpTable) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each procedure becomes "exec PName  'id'". Entries are joined by ";" and
                    // newlines so all of them run in one batch.
                    string newSql = "exec " + dr["PName"] + "  '" + SqlValue(personId) + "'";
                    synSql = synSql + newSql + " \n;\n";
                    strProcName = strProcName + dr["PName"] + "  '" + SqlValue(personId) + "',";
                }
            }
            else
            {
                strProcName += ",";
            }
            // All sync procedures for this person go to the database in this single
            // ExecuteNonQuery.
            DataSource.ExecuteNonQuery(synSql);
        }

        /// <summary>写入修改日志
        /// </summary>
        /// <param name="A00">人员ID</param>
        /// <param name="tblCod">信息集</param>
        /// <param name="fldCod">子集</param>
        /// <param name="newValue">新值</param>
        /// <param name="opType">操作方式 add/update/delete</param>
        public void WriteToLog(string A00,string tblCod, string fldCod, string newValue, string opType,string recordID)
        {
            // Only "update" reads and logs the old value. Any other opType, including "delete", is
            // logged as an Add of newValue.
            if (opType == "update")
            {
                string oldDmCpt = "";
                string newDmCpt = "";
                // fldCod goes straight into the select list, so it must be defined for tblCod. An
                // unknown set yields no defined fields, so every field fails and ArgumentException
                // is thrown.
                if (fldCod == null || !GetDefinedFields(tblCod).ContainsKey(fldCod))
                {
                    throw new ArgumentException("未定义的信息项: " + tblCod + "." + fldCod);
                }
                string sqloldValue = "select "+fldCod+" from "+tblCod+" where a00='" + SqlValue(A00) + "'";
                string sqlDmGrp = "select DmGrp from s_fieldsdefine where tblcod = '" + SqlValue(tblCod) + "' and fldcod = '" + SqlValue(fldCod) + "'";
                // For multi-record sets, recordID narrows the old-value read to one row. Without
                // it, ExecuteScalar returns the first matching row's value.
                if (recordID != "")
                {
                    sqloldValue = sqloldValue + " and recordid ='" + SqlValue(recordID) + "'";
                }
                // Appending "" turns a null or DBNull result into "", which the emptiness checks
                // below rely on.
                string OldValue = DataSource.ExecuteScalar(sqloldValue) + "";
                string FldGrp = DataSource.ExecuteScalar(sqlDmGrp) + "";
                // When the field has a code group, the old and new codes are looked up by dmcod in
                // that group's table and logged by their dmcpt captions; an empty code logs as "".
                if (FldGrp != "")
                {
                    if (OldValue != "")
                    {
                        oldDmCpt = DataSource.ExecuteScalar("select dmcpt from " + FldGrp + " where dmcod = '" + SqlValue(OldValue) + "'") + "";
                    }
                    else
                    {
                        oldDmCpt = "";
                    }
                    if (newValue != "")
                    {
                        newDmCpt = DataSource.ExecuteScalar("select dmcpt from " + FldGrp + " where dmcod = '" + SqlValue(newValue) + "'") + "";
                    }
                    else
                    {
                        newDmCpt = "";
                    }
                }
                else
                {
                    // Without a code group, the raw values are logged as they are.
                    oldDmCpt = OldValue;
                    newDmCpt = newValue;
                }

                // Log entries take the form "fldCod,value;", matching what CreateInsertSql writes
                // for adds.
                string newLogValue = fldCod + "," + newDmCpt + ";";
                string logValue = fldCod + "," + oldDmCpt + ";";
                //修改记录，参数稍显复杂。
                //第一个，是具体修改日志的内容，一般是修改后的新内容
                //第二个，修改前的内容
                //第三个，被作用的信息集
                //第四个，一个枚举类型，操作类型。
                //第五个，人员编号
                ezlogger.DataModify(newLogValue, logValue , tblCod, DataOpType.Modify, A00);
            }
            else
            {
                //添加
                ezlogger.DataModify(newValue,"", tblCod, DataOpType.Add, A00);
            }
        }
        /// <summary>创建新增的SQL
        /// </summary>
        private string CreateInsertSql(string _value, string _tableId, string personId, ref string newLogValue)
        {
            // Field entries are separated by ':' and each is split on '|'. The third part must
            // exist, and the fourth part too when the third is non-empty, or indexing throws
            // IndexOutOfRangeException.
            string[] value = _value.Split(':');
            string sql = "";
            string _fld = "A00,";
            // A00 is always the first column and holds the person id.
            string _val = "'" + SqlValue(personId) + "',";
            string value1 = "";
            int maxID;
            Hashtable definedFields = GetDefinedFields(_tableId);
            // An undefined set throws before any SQL is built.
            if (definedFields.Count == 0)
            {
                throw new ArgumentException("未定义的信息集: " + _tableId);
            }
            //写新的字段与值
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] != "")
                {
                    //判断字段为纯码值还是已转换的码值
                    string[] valueTemp = value[i].Split('|');
                    // Every field code is checked against the set's definitions before it enters
                    // the column list.
                    if (!definedFields.ContainsKey(valueTemp[0]))
                    {
                        throw new ArgumentException("未定义的信息项: " + _tableId + "." + valueTemp[0]);
                    }
                    _fld = _fld + valueTemp[0] + ","; //指字段属性
                    // A non-empty third part marks a code-table field, so the code in the fourth
                    // part is stored; otherwise the plain value in the second part is stored.
                    if (valueTemp[2] != "")  //不为空即为有关联表
                    {
                        _val = _val + " '" + SqlValue(valueTemp[3]) + "',"; //代码值     {1|00|A02|C287|县处级副职,2|01|1|2008-8-18|}
                    }
                    else
                    {
                        _val = _val + " '" + SqlValue(valueTemp[1]) + "',"; //数据值     
                    }
                    // The log always records the second part, even for coded fields whose stored
                    // value is the fourth part.
                    newLogValue = newLogValue + valueTemp[0] + "," + valueTemp[1] + ";";
                }
            }
            //获取id，不能够enternal的话自己设置id
            maxID = Get_IDValue(_tableId, personId);
            value1 = Guid.NewGuid().ToString();
            //写A00与id
            _fld += "ID,RecordID";
            // Example: _value "A0201|x|:" with person p1 and ID 3 yields INSERT INTO A02
            // (A00,A0201,ID,RecordID ) VALUES ('p1', 'x', 3 ,'guid').
            _val = _val + " " + maxID + " ,'" + value1 + "'";
            newLogValue = newLogValue + "ID," + maxID + ";RecordID,"+value1+";";
            //写SQL
            sql = "INSERT INTO " + _tableId + " (" + _fld + " ) VALUES (" + _val + ")";
            // The new RecordID is also kept in strNewRecordID so it remains available after the
            // insert.
            strNewRecordID = strNewRecordID + value1 + ",";
            return sql;
        }
        /// <summary>
        /// 获取最大ID号加一
        /// </summary>
        /// <param name="tableName">信息集ID</param>
        /// <param name="personId">人员ID</param>
        private int Get_IDValue(string tableName, string personId)
        {
            // isnull(...,0)+1 gives 1 for a person with no rows. Numbering is per person, not per
            // table.
            string sql = "select isnull(max([ID]),0)+1 as Id from " + tableName + " where a00 = '" + SqlValue(personId) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            string maxId = dt.Rows[0]["Id"].ToString();
            int id = int.Parse(maxId);
            return id;
        }
        /// <summary>获得需要同步的信息集集合
        /// </summary>
        public Hashtable Get_SynaTable()
        {
            // Maps set codes to sync procedure names. A new table is built on every call, so
            // callers may change it freely.
            Hashtable stNew = new Hashtable();
            stNew.Add("A01", "SynA01");
            stNew.Add("A02", "SYNA02");
            stNew.Add("A05", "SYNA05");
            stNew.Add("A06", "SYNA06");
            stNew.Add("BJJA08", "SYNA08");
            stNew.Add("A14Z2", "SYNA14Z2");
            stNew.Add("A14Z3", "SYNA14Z3");
            stNew.Add("A23Z3", "SYNA23Z3");
            stNew.Add("BJJA23", "SYNBJJA23");
            stNew.Add("BJJA47", "SYNBJJA47");
            return stNew;
        }
        /// <summary>获取 s_FieldsDefine 表格      
        /// <para>结合:tblcod的inner join表 </para>      
        /// <para>将tblcod对应的tabledsc 替换成 tblcpt</para>     
        /// </summary>     
        /// <returns>DataTable</returns> 
        public DataTable Gets_FieldsDefineTable()
        {
            // All definitions, ordered by set and then field.
            return DataSource.ExecuteQuery(Sql + " order by a.tblcod,a.fldcod asc");
        }

        /// <summary>获取 s_FieldsDefine 表格      
        /// <para>结合:tblcod的inner join表 </para>      
        /// <para>将tblcod对应的tabledsc 替换成 tblcpt</para>     
        /// </summary>     
        /// <returns>DataTable</returns> 
        public DataTable Gets_FieldsDefineTablebyGrpCod(string GrpCod)
        {
            // Limited to one group and to a fixed list of set codes.
            return DataSource.ExecuteQuery(Sql + " where b.grpcod = '"+SqlValue(GrpCod)+"' and a.tblcod in ('a01','b01','c01','d01','bjja01','bjjb01','bjjc01','bjjd01') order by a.tblcod,a.fldcod asc");
        }

        /// <summary>获取 s_FieldsDefine 表格      
        /// <para>tblcod指定</para>     
        /// <para>结合:tblcod的inner join表 </para>      
        /// <para>将tblcod对应的tabledsc 替换成 tblcpt</para>     
        /// </summary>     
        /// <returns>DataTable</returns>    
        public DataTable Gets_FieldsDefineTable(string TblCod)
        {
            // Definitions of one set only, ordered by field.
            return DataSource.ExecuteQuery(Sql + " where a.tblcod = '" + SqlValue(TblCod) + "' order by a.tblcod,a.fldcod asc");
        }
        /// <summary>
        /// 获取信息字段定义表的字段类型
        /// </summary>
        /// <param name="TblCod">信息集编码</param>
        /// <param name="FldCod">信息字段编码</param>
        /// <returns>字段类型</returns>
        public string GetFieldType(string TblCod, string FldCod)
        {
            string fldtyp = "C";
            s_FieldsDefine sfd = new s_FieldsDefine();
            // Gets_FieldsDefine returns an instance even when no row matches. In that case FldTyp
            // keeps whatever an unfilled s_FieldsDefine holds.
            sfd = Gets_FieldsDefine(TblCod, FldCod);
            if (sfd != null)
            {
                fldtyp = sfd.FldTyp;
            }
            return fldtyp;
        }

        /// <summary>获取指定的 s_FieldsDefine 实体
        /// </summary>
        /// <param name="TblCod">信息集编码 参数必须使用小写否则程序报错</param>
        /// <param name="FldCod">信息项编码 参数必须使用小写否则程序报错</param>
        /// <returns>实体类对象</returns>
        public s_FieldsDefine Gets_FieldsDefine(string TblCod, string FldCod)
        {
            // A new entity is returned unfilled, not null, when no row matches.
            s_FieldsDefine sfd = new s_FieldsDefine();
            DataTable dt = DataSource.ExecuteQuery(Sql + " where a.tblcod = '" + SqlValue(TblCod) + "' and a.fldcod = '" + SqlValue(FldCod) + "' order by a.tblcod,a.fldcod asc");
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];

                sfd.TblCod = dr["tblcod"].ToString();
                sfd.FldCod = dr["FldCod"].ToString();
                sfd.FldCpt = dr["FldCpt"].ToString();
                sfd.DmGrp = dr["DmGrp"].ToString();
                sfd.FldTyp = dr["FldTyp"].ToString();
                sfd.FieldDsc = dr["FieldDsc"].ToString();

                // Numeric properties are set only when the column is non-empty. A NULL column
                // becomes "" through the concatenation, so the property keeps its default.
                if ((dr["FieldLength"] + "") != "")
                {
                    sfd.FieldLength = int.Parse(dr["FieldLength"] + "");
                }
                if ((dr["DisplayWidth"] + "") != "")
                {
                    sfd.DisplayWidth = int.Parse(dr["DisplayWidth"] + "");
                }
                if ((dr["QryEnable"] + "") != "")
                {
                    // Convert.ToInt32 turns a boolean column value into 1 or 0. IsMust, IsPass,
                    // FieldLength and DisplayWidth are parsed straight from text, so they must
                    // hold integer text.
                    sfd.QryEnable = int.Parse(Convert.ToInt32(dr["QryEnable"]) + "");
                }
                if ((dr["ReadOnly"] + "") != "")
                {
                    sfd.ReadOnly = int.Parse(Convert.ToInt32(dr["ReadOnly"]) + "");
                }
                if ((dr["IsCanDel"] + "") != "")
                {
                    sfd.IsCanDel = int.Parse(Convert.ToInt32(dr["IsCanDel"]) + "");
                }
                if ((dr["IsHaveCode"] + "") != "")
                {
                    sfd.IsHaveCode = int.Parse(Convert.ToInt32(dr["IsHaveCode"]) + "");
                }
                if ((dr["IsMust"] + "") != "")
                {
                    sfd.IsMust = int.Parse(dr["IsMust"] + "");
                }
                if ((dr["IsPass"] + "") != "")
                {
                    sfd.IsPass = int.Parse(dr["IsPass"] + "");
                }
                if ((dr["IsPrim"] + "") != "")
                {
                    sfd.IsPrim = int.Parse(Convert.ToInt32(dr["IsPrim"]) + "");
                }
                if ((dr["EditEnable"] + "") != "")
                {
                    sfd.EditEnable = int.Parse(Convert.ToInt32(dr["EditEnable"]) + "");
                }
            }

            return sfd;
        }

        /// <summary>获取 s_FieldsDefine 列表      
        /// </summary>
        /// <returns>IList 列表类型的s_FieldsDefine 不带有tblcod</returns>     
        public IList Gets_FieldsDefine()
        {
            IList li = new ArrayList();
            DataTable dt = Gets_FieldsDefineTable();
            s_FieldsDefine sfd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
                // Each row is re-read by its codes, so N definitions cost N+1 queries.
                sfd = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());
                li.Add(sfd);
            }
            return li;
        }

        /// <summary>
        /// Returns raw DataRows from s_fieldsdefine alone, without the TblCpt join column.
        /// </summary>
        public IList Gets_FieldsDefineByTblcod(String tblcod)
        {
            IList li = new ArrayList();
            string sql = "select * from s_fieldsdefine where tblcod = '" + SqlValue(tblcod) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            s_FieldsDefine sfd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
                li.Add(dr);
            }
            return li;
        }

        public IList Gets_FieldsDefineCanBatchEdit(string tblcod, string urSql)
        {
            IList li = new ArrayList();
            // urSql is inlined as a subquery and must return an sfdid column. Only definitions
            // flagged IsBatchEdit for this system id and admitted by urSql are returned.
            string sql = "select s_fieldsdefine.* from s_fieldsdefine inner join S_FieldDefine_SysID sfs on sfs.S_FieldDefineID = s_fieldsdefine.id and sfs.IsBatchEdit = 1 and systemid = '2000' inner join (" + urSql + ") ur on ur.sfdid = s_fieldsdefine.id where tblcod = '" + SqlValue(tblcod) + "' order by fldcod ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            foreach (DataRow dr in dt.Rows)
            {
                li.Add(dr);
            }
            return li;
        }
        public IList Gets_FieldsDefineCanBatchEdit(string tblcod, string urSql,string type,string systemID)
        {
            IList li = new ArrayList();
            // type names the flag column in S_FieldDefine_SysID and is placed into the SQL as an
            // identifier.
            string sql = "select s_fieldsdefine.* from s_fieldsdefine inner join S_FieldDefine_SysID sfs on sfs.S_FieldDefineID = s_fieldsdefine.id and sfs."+type+"=1 and systemid ='" + SqlValue(systemID) + "' inner join (" + urSql + ") ur on ur.sfdid =s_fieldsdefine.id where tblcod='" + SqlValue(tblcod) + "'order by fldcod ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            s_FieldsDefine sfd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
               li.Add(dr);
            }
            return li;
        }
        /// <summary>
        /// 会议管理调动
        /// </summary>
        /// <param name="tableid">集合编码</param>
        /// <param name="selSql">集合的子集集合</param>
        /// <param name="personid">人员ID</param>
        /// <returns>返回查询的结果集</returns>
        public DataTable Get_ConveneTable(string tableid, ref IList selSql, ref string[] personid)
        {
            string sql = "";
            string wherecource = "";
            string joinSql = "";
            string tableJoinSql = "";
            string source = "";
            // Builds a quoted, comma-separated list of the non-empty ids for the IN clause.
            for (int i = 0; i < personid.Length; i++)
            {
                if (personid[i] != "")
                {
                    wherecource = wherecource + "'" + SqlValue(personid[i]) + "',";
                }
            }
            // Drops the trailing comma. If every id is empty, the string is "" and Substring
            // throws ArgumentOutOfRangeException.
            wherecource = wherecource.Substring(0, wherecource.Length - 1);

            // EditSelectSql fills joinSql and returns the select list with a trailing comma, which
            // is cut off next.
            source = EditSelectSql(ref selSql,ref joinSql);
            if (source != "")
            {
                source = source.Substring(0, source.Length - 1);
            }
            //判断主动表是不是A01
            if ((tableid != "a01") && (tableid != "A01"))
            {
                if (GetDefinedFields(tableid).Count == 0)
                {
                    throw new ArgumentException("未定义的信息集: " + tableid);
                }
                tableJoinSql = " left outer join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
            }
            sql = "select a01.a00 as a00, a01.a0101 as name," + source + " from A01 " + tableJoinSql + joinSql + " where a01.a00  in (" + wherecource + " ) Order by a01.a00";
            // Newlines are stripped from the assembled SQL.
            sql = sql.Replace(Environment.NewLine, string.Empty);
            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;

        }

        /// <summary>
        /// 用户调用的查询
        /// </summary>
        /// <param name="tableid">集合编码</param>
        /// <param name="isM">父表是否左连接</param>
        /// <param name="selSql">集合的子集集合</param>
        /// <param name="personid">人员ID</param>
        /// <returns>返回查询的结果集</returns>
        public DataTable Get_ConveneTable(string tableid, string isM, ref IList selSql, ref string[] personid)
        {
            string sql = "";
            string wherecource = "";
            string joinSql = "";
            string tableJoinSql = "";
            string ordersql = "";
            // For A15, bjxa1502 becomes a second sort key after a00.
            if(tableid.ToUpper()=="A15")
                ordersql = ",bjxa1502";
            string source = "";

            for (int i = 0; i < personid.Length; i++)
            {
                if (personid[i] != "")
                {
                    wherecource = wherecource + "'" + SqlValue(personid[i]) + "',";
                }
            }

            wherecource = wherecource.Substring(0, wherecource.Length - 1);


            source = EditSelectSql(ref selSql, ref joinSql);
            if (source != "")
            {
                source = source.Substring(0, source.Length - 1);
            }

            //判断主动表是不是A01
            if ((tableid != "a01") && (tableid != "A01"))
            {
                if (GetDefinedFields(tableid).Count == 0)
                {
                    throw new ArgumentException("未定义的信息集: " + tableid);
                }
                // Any non-empty isM keeps persons without rows through a left join; an empty isM
                // uses an inner join and drops them.
                if (isM != "")
                {

                    tableJoinSql = " left outer join " + tableid + " on a01.a00 = " + tableid + ".a00 ";

                 
                }
                else
                {
                    tableJoinSql = "inner join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
                }
            }

            // Only the exact value "true" adds the recordid column, so isM "1" left-joins but
            // returns no recordid.
            if (isM == "true")
            {
                sql = "select " + tableid + ".recordid as recordid,a01.a00 as a00, a01.a0101 as name," + source + " from A01 " + tableJoinSql + joinSql + " where a01.a00  in (" + wherecource + " ) Order by  a01.a00" + ordersql;
            }
            else
            {
                if (tableid.ToUpper() == "A01")
                {
                    sql = "select a01.a00 as a00,a01.a0101 as name," + source + " from A01 " + tableJoinSql + joinSql + " where a01.a00  in (" + wherecource + " ) Order by  a01.a00" + ordersql;
                }
                else
                {
                    sql = "select a01.a00 as a00, a01.a0101 as name," + source + " from A01 " + tableJoinSql + joinSql + " where a01.a00  in (" + wherecource + " ) Order by  a01.a00" + ordersql;
                }
            }
            sql = sql.Replace(Environment.NewLine, string.Empty);
            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;

        }

        /// <summary>
        /// 生成查询字段与代码表关联语句
        /// </summary>
        /// <param name="sqlList">信息项列表</param>
        /// <param name="joinSql">代码表关联语句</param>
        /// <returns>查询字段</returns>
        public string EditSelectSql(ref IList sqlList, ref string joinSql)
        {
            string fldCod = "";
            // Each item must be a DataRow with DmGrp and FldCod columns, such as the rows returned
            // by Gets_FieldsDefineCanBatchEdit.
            foreach (DataRow dr in sqlList)
            {
                string DmGrp = dr["DmGrp"].ToString();
                string FldCod = dr["FldCod"].ToString();
                ArrayList list = new ArrayList();
                if (DmGrp != "")
                {
                    // The alias is DmGrp plus FldCod, so two fields sharing one code table get
                    // separate joins. For example, group GB joined for field A0101 gets the alias
                    // GBA0101.
                    string DmGrpTemp = DmGrp + FldCod;
                    if (!list.Contains(DmGrpTemp))
                    {
                        joinSql = joinSql + " left join " + DmGrp + " as " + DmGrpTemp + " on " + FldCod + " = " + DmGrpTemp + ".Dmcod ";
                        // Selects the caption under the field's own name, so the result column
                        // still reads as the field code.
                        fldCod = fldCod + DmGrpTemp + ".dmcpt as " + FldCod + " ,";
                        list.Add(DmGrpTemp);
                    }
                }
                else
                {
                    // A00 is left out because the callers' select already includes a01.a00.
                    if(FldCod != "A00" && FldCod != "a00")
                        fldCod = fldCod + FldCod + ",";
                }
            }

            // The returned list ends with a comma, or is "" when no rows are given.
            return fldCod;
        }

        public IList Gets_FieldsDefinebyGrpCod(string GrpCod)
        {
            IList li = new ArrayList();
            DataTable dt = Gets_FieldsDefineTablebyGrpCod(GrpCod);
            s_FieldsDefine sfd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
                // One entity per row, each loaded by a separate query.
                sfd = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());
                li.Add(sfd);
            }
            return li;
        }


        /// <summary>获取 s_FieldsDefine 列表      
        /// <para>tblcod指定</para>     
        /// </summary>
        /// <param name="TblCod">信息集编码</param>
        /// <returns>IList 列表类型的s_FieldsDefine 不带有tblcod</returns>     
        public IList Gets_FieldsDefine(string TblCod)
        {
            IList li = new ArrayList();
            DataTable dt = Gets_FieldsDefineTable(TblCod);
            s_FieldsDefine sfd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
                // Same per-row load as the overload without arguments, limited to one set.
                sfd = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());
                li.Add(sfd);
            }
            return li;
        }

        /// <summary>
        /// 按信息项编码获取 s_FieldsDefine 表格，按给定顺序排序
        /// </summary>
        /// <param name="ids">信息项编码</param>
        /// <returns>DataTable 结果集，没有编码时返回null</returns>
        public DataTable Gets_s_FieldsDefineTableByID(string[] ids)
        {
            string strSqlWhere = "";
            string strTemp = "";
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i].Trim() != null)
                {
                    // strSqlWhere holds quoted ids for the IN clause; strTemp holds the bare ids
                    // for ordering.
                    strSqlWhere = strSqlWhere + "'" + SqlValue(ids[i].ToString()) + "',";
                    strTemp = strTemp + SqlValue(ids[i].ToString()) + ",";
                }
            }
            if (strSqlWhere.Length != 0)
            {
                // Drops the trailing comma from each list.
                if (strSqlWhere.LastIndexOf(',') == strSqlWhere.Length - 1)
                {
                    strSqlWhere = strSqlWhere.Substring(0, strSqlWhere.Length - 1);
                }
            }
            if (strTemp.Length != 0)
            {
                if (strTemp.LastIndexOf(',') == strTemp.Length - 1)
                {
                    strTemp = strTemp.Substring(0, strTemp.Length - 1);
                }
            }
            // An empty ids array returns null instead of running a query.
            if (strSqlWhere.Trim() == "" || strSqlWhere.Trim() == null)
            {
                return null;
            }
            // charindex finds ",fldcod," inside ",ids,", so rows follow the input order. For
            // example, ids B,A give ",B,A,": B is found at 1 and A at 3, so B comes first.
            string strSql = "SELECT * FROM s_FieldsDefine where fldcod in (" + strSqlWhere + ")  order by charindex(','+ltrim(rtrim(fldcod))+',','," + strTemp + ",')";
            return DataSource.ExecuteQuery(strSql);
        }

        /// <summary>
        /// A single static logger is shared by every instance.
        /// </summary>
        private static IevLog ezlogger = LogManage.getLogger(typeof(s_FieldsDefineDao));
    }
}
