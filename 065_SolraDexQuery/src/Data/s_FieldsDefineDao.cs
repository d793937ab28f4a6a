/*
 * Reads field definitions from s_FieldsDefine, usually inner-joined to s_infsetdefine for the
 * table caption, and turns rows into s_FieldsDefine objects. It also builds and runs raw SQL that
 * reads, inserts and updates per-person rows, keyed by A00, in a table named by the caller. Most
 * list methods fetch the matching table and field codes first, then call Gets_FieldsDefine(tblcod,
 * fldcod) for each row, which runs one more query and copies columns into a new object. Values
 * inside quoted literals pass through EscapeSql. The batch-edit methods take compact strings:
 * comma-separated person ids, and colon-separated field entries whose comma parts are read by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using NHibernate;
using log4net;
using System.Data;


namespace SolraDex.Query.Data
{
    /// <summary>
    /// 字段信息定义dao层
    /// </summary>
    public class s_FieldsDefineDao
    {
        /// <summary>
        /// Only Get_S_FieldsDefine_By_TblCod uses the NHibernate session; every other method goes
        /// through DataSource.
        /// </summary>
        private ISessionFactory factory;
        private ISession session;
        //sql语句前缀
        private string Sql = "SELECT b.tabledsc as TblCpt , a.* FROM s_FieldsDefine a " +
                    " inner join s_infsetdefine b on a.tblcod =b.tblcod "; 
        //构造方法
        public s_FieldsDefineDao()
        {
            factory = DataSource.GetSessionFactory();
        }

        //转义sql字符串中的单引号
        private static string EscapeSql(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted literal, so it's becomes
            // it''s; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 取得s_FieldsDefine表
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable Gets_FieldsDefineTable()
        {
            //查询语句
            DataTable dt = DataSource.ExecuteQuery(Sql + " order by a.tblcod,a.fldcod asc");

            return dt;
        }

        /// <summary>
        /// 获取s_FieldsDefine表(按信息组编码)
        /// </summary>
        /// <param name="GrpCod">信息集编码</param>
        /// <returns>DataTable</returns>
        public DataTable Gets_FieldsDefineTablebyGrpCod(string GrpCod)
        {
            //查询语句
            DataTable dt = DataSource.ExecuteQuery(Sql + " where b.grpcod ='" + EscapeSql(GrpCod) + "' " + "and a.tblcod in ('a01','b01') order by a.tblcod,a.fldcod asc");

            // The result holds only fields of the given group whose table code is a01 or b01,
            // ordered by table and then field.
            return dt;
        }

        /// <summary>
        /// 按表名获取字段集
        /// </summary>
        /// <param name="TblCod">表名</param>
        /// <returns>字段实体</returns>
        public DataTable Gets_FieldsDefineTable(string TblCod)
        {
            // Each row carries TblCpt from s_infsetdefine.tabledsc plus every s_FieldsDefine
            // column. The inner join drops fields whose table has no s_infsetdefine row.
            DataTable dt = DataSource.ExecuteQuery(Sql + " where a.tblcod ='" + EscapeSql(TblCod) + "' order by a.tblcod,a.fldcod asc");

            return dt;
        }


        /// <summary>
        /// 按表名和字段获取字段实体
        /// </summary>
        /// <param name="TblCod">表名</param>
        /// <param name="FldCod">字段</param>
        /// <returns>字段实体</returns>
        public s_FieldsDefine Gets_FieldsDefine(string TblCod, string FldCod)
        {
            //实体化
            s_FieldsDefine sFieldsDefine = new s_FieldsDefine();


            //查询语句
            DataTable dt = DataSource.ExecuteQuery(Sql + " where a.tblcod ='" + EscapeSql(TblCod) + "' " + "and a.fldcod ='" + EscapeSql(FldCod) + "' order by a.tblcod,a.fldcod asc");

            // With no matching row the fresh object is still returned with its defaults, never
            // null, and with several matches only the first row is read.
            if (dt.Rows.Count > 0)
            {
                //读取记录
                DataRow dr = dt.Rows[0];

                //表名
                sFieldsDefine.TblCod = dr["tblcod"].ToString();

                //字段名
                sFieldsDefine.FldCod = dr["FldCod"].ToString();

                //字段中文名
                sFieldsDefine.FldCpt = dr["FldCpt"].ToString();

                //DmGrp
                sFieldsDefine.DmGrp = dr["DmGrp"].ToString();

                //字段类型
                sFieldsDefine.FldTyp = dr["FldTyp"].ToString();

                //字段描述
                sFieldsDefine.FieldDsc = dr["FieldDsc"].ToString();

                //字段长度
                if (dr["FieldLength"] + "" != "")
                {
                    // Each numeric or flag column is read only when its text is non-empty, so a
                    // DBNull keeps the object's default. Text the parser cannot read, such as
                    // letters here, throws FormatException.
                    sFieldsDefine.FieldLength = int.Parse(dr["FieldLength"] + "");
                }

                //显示宽度
                if (dr["DisplayWidth"] + "" != "")
                {
                    sFieldsDefine.DisplayWidth = int.Parse(dr["DisplayWidth"] + "");
                }

                //查询字段
                if (dr["QryEnable"] + "" != "")
                {
                    // Convert.ToBoolean reads the text form. A bit column gives True or False and
                    // parses, but numeric text such as 1 throws FormatException.
                    sFieldsDefine.QryEnable = Convert.ToBoolean(dr["QryEnable"] +"");
                }

                //是否只读
                if (dr["ReadOnly"] + "" != "")
                {
                    // The column is converted to an int first, so a bit column gives 1 or 0, and
                    // that number is then turned back into text and parsed again.
                    sFieldsDefine.ReadOnly = int.Parse(Convert.ToInt32(dr["ReadOnly"]) +"");
                }

                //是否可删除
                if (dr["IsCanDel"] + "" != "")
                {
                    sFieldsDefine.IsCanDel = Convert.ToBoolean(dr["IsCanDel"] +"");
                }

                //是否带代码
                if (dr["IsHaveCode"] + "" != "")
                {
                    sFieldsDefine.IsHaveCode = Convert.ToBoolean(dr["IsHaveCode"] + "");
                }

                //是否必填
                if (dr["IsMust"] + "" != "")
                {
                    // IsMust and IsPass are parsed as integers, so a bit column whose text is True
                    // would throw here.
                    sFieldsDefine.IsMust = int.Parse(dr["IsMust"] +"");
                }

                //是否密码
                if (dr["IsPass"] + "" != "")
                {
                    sFieldsDefine.IsPass = int.Parse(dr["IsPass"] + "");
                }

                //是否主键
                if (dr["IsPrim"] + "" != "")
                {
                    sFieldsDefine.IsPrim = Convert.ToBoolean(dr["IsPrim"] + "");
                }

                //是否可编辑
                if (dr["EditEnable"] + "" != "")
                {
                    sFieldsDefine.EditEnable =Convert.ToBoolean(dr["EditEnable"]+"");
                }
            }
            // ID, Fdorder, the Cdt values, defaults, help text and user font settings are never
            // copied from the row, so they keep their initial values; ID is the random Guid
            // created with the object.
            return sFieldsDefine;
        }

        /// <summary>
        /// 获取s_FieldsDefine所有实例
        /// </summary>
        /// <returns>s_FieldsDefine</returns>
        public IList Gets_FieldsDefine()
        {
            IList list = new ArrayList();
            //获得DataTable
            DataTable dt = Gets_FieldsDefineTable();

            s_FieldsDefine sFieldsDefine = new s_FieldsDefine();

            foreach (DataRow dr in dt.Rows)
            {
                // One extra query runs per row, so N field definitions cost N+1 queries. The
                // object created before the loop is replaced on the first pass.
                sFieldsDefine = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());

                list.Add(sFieldsDefine);
            }

            return list;
        }
        /// <summary>
        /// 根据表名取得查询有权限的指标集
        /// </summary>
        /// <param name="tblcod"></param>
        /// <param name="retField"></param>
        /// <param name="sysid"></param>
        /// <param name="QryOrRctj"></param>
        /// <returns></returns>
        public IList GetRightFieldByTblcod(string tblcod,string retField,string sysid,string QryOrRctj)
        {
            string temp ="";            //判断表示
            IList list = new ArrayList();
            // "1" selects fields flagged IsQryField; any other value, null included, selects
            // fields flagged IsRCTJ.
            if (QryOrRctj == "1")       //判断是否为查询指标
                temp ="c.IsQryField='1'";
            else
                temp ="c.IsRCTJ='1'";                //判断是否是日程统计指标

            //根据权限来查询出有权限的指标，再查询出具体的指标集
            //经过上述做法，针对于以前就已经配置了查询指标的表，可以查出指标集，解决了普通指标在权限设置是不生效的问题
            string sql ="select distinct a.* from s_FieldsDefine a inner join ("+retField+") as b " +
                "on a.ID = b.sfdid inner join S_FieldDefine_SysID c on a.ID = c.S_FieldDefineID and "
                +temp +
                "where a.tblcod='"+EscapeSql(tblcod)+"' and c.SystemID='"+EscapeSql(sysid) +"'";
            // retField is inserted as a subquery aliased b that must expose an sfdid column. A
            // field is kept only if its ID is in that subquery, it is linked to the given system
            // in S_FieldDefine_SysID with the chosen flag set, and it belongs to tblcod.
            DataTable dt = DataSource.ExecuteQuery(sql);
            //实体化
            s_FieldsDefine sFieldsDefine = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)                 //遍历集合
            {
                // Rows here come straight from s_FieldsDefine, but the reload joins
                // s_infsetdefine, so a field whose table has no s_infsetdefine row comes back as
                // an object holding only defaults.
                sFieldsDefine = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());
                list.Add(sFieldsDefine);
            }
            return list;
        }
        /// <summary>
        /// 获得表名下的指标
        /// </summary>
        /// <param name="tblcod">表名</param>
        /// <returns></returns>
        public IList Gets_FieldsDefineByTblcod(string tblcod)
        {
            IList list = new ArrayList();
            string sql = "select * from s_fieldsdefine where tblcod='"+EscapeSql(tblcod)+"'";
            //查询

            DataTable dt = DataSource.ExecuteQuery(sql);
            //实体化
            s_FieldsDefine sFieldsDefine = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)                 //遍历集合
            {
                // The list holds raw DataRow objects, not s_FieldsDefine instances, so callers
                // read columns by name; EditSelectSql expects exactly this kind of list.
                list.Add(dr);
            }
            return list;
        }

        /// <summary>
        /// 按表名获取s_FieldsDefine实例，无记录时返回null
        /// </summary>
        /// <param name="tblcod">表名</param>
        /// <returns></returns>
        public IList Get_S_FieldsDefine_By_TblCod(string tblcod)
        {
            // The table code is bound as a parameter to the NHibernate query.
            session = factory.OpenSession();
            IList list = session.Find("from s_FieldsDefine where TblCod=?", tblcod, NHibernateUtil.String);
            session.Close();
            // Returns null rather than an empty list when the table has no fields.
            if (list.Count > 0) return list;
            return null;
        }

        #region 处理divConvene请求

        /// <summary>
        /// 通过表beClusterTableID得到本页面list show的数据集不做任何修改
        /// </summary>
        /// <param name="tableid">选择的表</param>
        /// <param name="selSql">选择sql语句（用于获得需要编辑的字段和显示的字段）</param>
        /// <param name="personid">人员ID</param>
        /// <returns>返回数据集合</returns>
        public DataTable Get_ConveneTable(String tableid, ref IList selSql, ref String[] personid)
        {
            string sql = "";
            string strID = "";
            string joinSql = "";

            //连接ID成'aa bb cc' 形式
            for (int i = 0; i < personid.Length; i++)
            {
                // Builds a quoted IN list: ids x and y become 'x','y'.
                if (i != personid.Length - 1)
                {
                    strID = strID + "'" + EscapeSql(personid[i]) + "',";
                }
                else
                {
                    strID = strID + "'" + EscapeSql(personid[i]) + "'";
                }
            }
            // EditSelectSql returns the select list with a trailing comma and appends any
            // code-table joins to joinSql through the ref parameter.
            string strSql = EditSelectSql(ref selSql, ref joinSql);

            // Drops the trailing comma. With an empty selSql the string is empty and Substring
            // throws ArgumentOutOfRangeException.
            strSql = strSql.Substring(0, strSql.Length - 1);

            // For A01 the columns are selected directly. For any other table, a01.a0101 is added
            // as name, rows are joined to A01 through a00, and the result is ordered by a00.
            if (tableid == "A01")
            {
                sql = "select " + strSql + " from A01 " + joinSql + " where a00 in (" + strID + ")";
            }
            else
            {
                // The table prefix goes only before the first column, and only when that column
                // has no dot: tableid T with strSql "a0405,a0410" selects T.a0405,a0410.
                sql = "select a01.a0101 as name," + (strSql.Split(',')[0].Contains(".") ? "" : tableid + ".") + strSql + " from " + tableid + " left outer join a01 on a01.a00 = " + tableid + ".a00 " + joinSql + " where " + tableid + ".a00  in (" + strID + " ) Order by  " + tableid + ".a00";
            }
            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;
        }

        /// <summary>
        /// 得到人员ID与姓名的数据
        /// </summary>
        /// <returns>返回数据集</returns>
        public DataTable Gets_EmptyTable(ref String[] personid)
        {
            string sql = "";
            string strID = "";

            //连接ID成'aa bb cc' 形式
            for (int i = 0; i < personid.Length; i++)
            {
                if (i != personid.Length - 1)
                {
                    strID = strID + "'" + EscapeSql(personid[i]) + "',";
                }
                else
                {
                    strID = strID + "'" + EscapeSql(personid[i]) + "'";
                }
            }

            // Returns A00 and A0101 for each listed person found in A01, ordered by A00; ids not
            // in A01 produce no row.
            sql = "select A00,A0101 from A01 where A00 in (" + strID + ") Order by a00";

            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;
        }

        /// <summary>
        /// 得到拼排好的select字符串组合
        /// </summary>
        /// <param name="sqlList">字符串数组</param>
        /// <param name="joinSql">join语句</param>
        /// <returns>返回select字符串</returns>
        public string EditSelectSql(ref IList sqlList, ref String joinSql)
        {
            string returnSql = "";

            // Each element must be a DataRow with DmGrp and FldCod columns; any other element type
            // makes the foreach cast throw InvalidCastException.
            foreach (DataRow dr in sqlList)
            {

                    String dmGrp = dr["DmGrp"].ToString();
                    String fldCod = dr["FldCod"].ToString();

                    ArrayList list = new ArrayList();


                    // A field with a code group is shown by its caption. With DmGrp "DM" and
                    // FldCod "F1", "left join DM as DMF1 on F1 =DMF1.Dmcod " is appended to
                    // joinSql and "DMF1.dmcpt," to the select list; a plain field adds only "F1,".
                    if (dmGrp != "")
                    {
                        string tableID = dmGrp +fldCod;
                        if (!list.Contains(tableID))
                        {
                            joinSql = joinSql + "left join " +dmGrp +" as "+tableID+
                                        " on "+fldCod+" ="+tableID+".Dmcod ";
                            returnSql=returnSql +tableID +".dmcpt,";
                            list.Add(tableID);
                        }
                    }
                    else
                    {
                        returnSql = returnSql + fldCod + ",";
                    }

            }

            // When sqlList is not empty the result always ends with a comma, and the caller
            // removes it.
            return returnSql;
        }


        /// <summary>
        /// 按信息集编码获取字段集
        /// </summary>
        /// <param name="GrpCod">信息集编码</param>
        /// <returns>字段实体</returns>
        public IList Gets_FieldsDefinebyGrpCod(string GrpCod)
        {
            IList list = new ArrayList();
            //获得DataTable
            DataTable dt = Gets_FieldsDefineTablebyGrpCod(GrpCod);

            s_FieldsDefine sFieldsDefine = new s_FieldsDefine();

            foreach (DataRow dr in dt.Rows)
            {
                // Each group field is reloaded by its codes through Gets_FieldsDefine, one query
                // per field.
                sFieldsDefine = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());

                list.Add(sFieldsDefine);
            }

            return list;

        }

        /// <summary>
        /// 按表名获取字段集
        /// </summary>
        /// <param name="TblCod">表名</param>
        /// <returns>字段实体</returns>
        public IList Gets_FieldsDefine(string TblCod)
        {
            IList list = new ArrayList();
            //获得DataTable
            DataTable dt = Gets_FieldsDefineTable(TblCod);

            s_FieldsDefine sFieldsDefine = new s_FieldsDefine();

            foreach (DataRow dr in dt.Rows)
            {
                // Each field of the table is reloaded by its codes, one query per field, so the
                // list follows the table query's field order.
                sFieldsDefine = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());

                list.Add(sFieldsDefine);
            }

            return list;

        }



        /// <summary>
        /// 人员基本信息维护修改，插入新值
        /// </summary>
        /// <param name="personId">人员ID</param>
        /// <param name="insertValue">插入字段:插入值</param>
        /// <param name="tableId">表名</param>
        public void InsertValue(String personId, String insertValue, String tableId)
        {
            // personId is a comma list; empty entries from doubled or trailing commas are skipped.
            String[] strId = personId.Split(',');                               //人员ID

            String oldValue = "";
            string sql = "";

            for (int i = 0; i < strId.Length; i++)
            {
                if (strId[i] != "")
                {
                    //判断插入的两条人员是否相同
                    if (oldValue == "" || oldValue != strId[i])
                    {
                        // Only an id equal to the one just before it is skipped: for "p1,p1,p2,p1"
                        // rows are inserted for p1, p2 and p1 again, so duplicates are caught only
                        // when they are adjacent.
                        sql = CreateInsertSql(insertValue, tableId, strId[i]);
                        
                        DataSource.ExecuteNonQuery(sql);
                    }
                    oldValue = strId[i];
                }
            }

        }

        /// <summary>
        /// 创建插入语句，过滤掉是空的值
        /// </summary>
        /// <param name="_value">插入值</param>
        /// <param name="_tableId">表名</param>
        /// <param name="personId">个人的Id</param>
        /// <returns>插入sql语句</returns>
        private string CreateInsertSql(String _value, String _tableId, string personId)
        {
            // Each colon-separated entry is a comma list read by position. Part 0 is the column,
            // and the inserted value is part 3 when part 2 is non-empty, otherwise part 1:
            // "a0107,v1,c,v2" inserts v2 and "a0101,v1,," inserts v1. An entry with fewer than
            // three parts throws IndexOutOfRangeException.
            string[] strSql = _value.Split(':');
            string strInsert = "";
            string strField = "A00,";
            // Every insert starts by setting A00 to the person id, so the target table must have
            // an A00 column.
            string strValue = "'" + EscapeSql(personId) + "',";
            int valueID;                    //ID主键的值
            for (int j = 0; j < strSql.Length; j++)
            {
                if (strSql[j] != "")
                {
                    String[] strValueTemp = strSql[j].Split(',');
                    strField = strField + strValueTemp[0] + ",";        //字段组合

                    if (strValueTemp[2] != "")
                    {
                        strValue = strValue + " '" + EscapeSql(strValueTemp[3]) + "',";
                    }
                    else
                    {
                        strValue = strValue + " '" + EscapeSql(strValueTemp[1]) + "',";
                    }
                }
            }

            // ID is the person's highest ID in the table plus one, so each person's IDs count up
            // from 1 on their own.
            valueID = Get_IDValue(_tableId, personId);              //得到主键ID的值

            strField += "ID,RecordID";
            // RecordID is filled by the database's newid(). The result looks like INSERT INTO T
            // (A00,a0101,ID,RecordID ) VALUES ('p1', 'v1', 3 ,newid()).
            strValue = strValue + " " + valueID + " ,newid()";
            strInsert = "INSERT INTO " + _tableId + " (" + strField + " ) VALUES (" + strValue + ")";

            return strInsert;

        }

        /// <summary>
        /// 创建的时候需要得到ID列的值，最大值+1
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="personId">人员ID</param>
        /// <returns>返回ID主键最大值+1</returns>
        private int Get_IDValue(string tableName, string personId)
        {
            // isnull(max([ID]),0)+1 gives 1 when the person has no rows yet, and 3 when the
            // person's IDs are 1 and 2.
            string sql = "select isnull(max([ID]),0)+1 as Id from " + tableName + " where a00 = '" + EscapeSql(personId) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            
            // An aggregate without GROUP BY always returns exactly one row, so Rows[0] exists even
            // for an unknown person.
            string maxId = dt.Rows[0]["Id"].ToString();
            int returnId = int.Parse(maxId);

            return returnId;

        }


        /// <summary>
        /// 初始化每张表的数据为批量修改做准备，有的表中对于的PERSON的ID
        /// </summary>
        /// <param name="p_id">人的ID</param>
        /// <param name="tableId">表名</param>
        public System.Collections.Hashtable initAdd(string p_id, string tableId)
        {
            // Makes sure every listed person has at least one row in tableId before batch editing;
            // empty entries are skipped.
            string[] pid = p_id.Split(',');
            System.Collections.Hashtable returnHashTable = new  System.Collections.Hashtable();
            for (int i = 0; i < pid.Length; i++)
            {
                if (pid[i] != "")
                {
                    DataTable dt = DataSource.ExecuteQuery("select * from " + tableId + " where a00='" + EscapeSql(pid[i]) + "'");
                    // Only persons with no row get a new row holding A00, ID 1 (the table has no
                    // rows for them yet) and a fresh RecordID. Persons who already have rows are
                    // left alone.
                    if (dt.Rows.Count == 0)
                    {
                        int intid = Get_IDValue(tableId,pid[i]);              //得到主键ID的值
                        String str = "INSERT INTO "+tableId+" (A00,ID,RecordID) VALUES ('" + EscapeSql(pid[i]) + "'," + intid + ",newid())";
                        // The returned map holds only newly inserted persons and their IDs. A
                        // repeated id finds the row inserted on its first pass, so Add never sees
                        // it twice.
                        returnHashTable.Add(pid[i], intid);
                        DataSource.ExecuteNonQuery(str);
                        
                    }
                }
            }

            return returnHashTable;
        }


        /// <summary>
        /// 修改信息，对于表中不存在对应人员信息的，//如果有表没有对应的人员ID，
        ///则将数据Insert进去，omg，这种情况应该非常少。
        /// </summary>
        /// <param name="personId">人员ID</param>
        /// <param name="updaterValue">修改字段：修改值</param>
        /// <param name="tableId">表名</param>
        /// <param name="idValue">ID组成的集合</param>
        public void UpdaterNoExistPerson(String personId, String updaterValue, String tableId,string idValue)
        {
            String[] strId = personId.Split(',');                               //人员ID
            String[] putValue = updaterValue.Split(':');                        //字段,值
            // idValue lines up with personId by position: the i-th person is updated only where ID
            // equals the i-th entry, so idList needs an entry for every position used or indexing
            // throws.
            String[] idList = idValue.Split(',');                               //ID组成的集合
            String sql = "";

            for (int i = 0; i < strId.Length; i++)
            {
                if (strId[i] != "")
                {
                    // Each colon entry becomes its own update statement, using the part layout of
                    // CreateInsertSql: part 3 when part 2 is non-empty, otherwise part 1.
                    for (int j = 0; j < putValue.Length; j++)
                    {
                        if (putValue[j] != "")
                        {
                            String[] strTemp = putValue[j].Split(',');
                            if (strTemp[2] != "")
                            {
                                sql = "update " + tableId + " set " + strTemp[0] + " ='" + EscapeSql(strTemp[3]) + "' where a00 ='" + EscapeSql(strId[i]) + "' AND ID = '" + EscapeSql(idList[i]) + "'";
                            }
                            else
                            {
                                sql = "update " + tableId + " set " + strTemp[0] + " ='" + EscapeSql(strTemp[1]) + "' where a00 = '" + EscapeSql(strId[i]) + "' AND ID = '" + EscapeSql(idList[i]) + "'";
                            }
                            DataSource.ExecuteNonQuery(sql);

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Sets the single column codeId for many persons. personId and changeValue are parallel
        /// comma lists, so the i-th person gets the i-th value, and a value that contains a comma
        /// shifts every later value by one position.
        /// </summary>
        public void BatchUpdater(String personId, String tableId, String codeId, String changeValue, String ID)
        {
            String[] strId = personId.Split(',');                               //人员ID
            String[] putValue = changeValue.Split(',');                        //字段,值
            String sql = "";

            //ID主键组成的数组
            String[] idValue = ID.Split(',');   

            for (int i = 0; i < strId.Length; i++)
                    {
                        if (strId[i] != "")
                        {
                            // With ID empty, the update changes every row the person has in the
                            // table; when ID is set, its list must line up with personId as well.
                            if (ID != "")
                            {
                                //防止人员打散，拥有0,1,2，三个人，但是操作的时候是2,1;需要加上ID控制
                                sql = "update " + tableId + " set " + codeId + " = '" + EscapeSql(putValue[i]) + "' where a00 = '" + EscapeSql(strId[i]) + "' AND ID = '"+EscapeSql(idValue[i])+"'";
                            }
                            else
                            {
                                sql = sql = "update " + tableId + " set " + codeId + " = '" + EscapeSql(putValue[i]) + "' where a00 = '" + EscapeSql(strId[i]) + "'";
                            }

                            DataSource.ExecuteNonQuery(sql);

                        }

                    }

            
        }
        #endregion
    }
}
