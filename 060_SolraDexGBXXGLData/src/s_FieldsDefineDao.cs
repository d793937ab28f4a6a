/*
 * Reads the field-definition metadata in s_FieldsDefine and uses it to build dynamic SQL over
 * person tables keyed by A00. Every statement is concatenated text run through the static
 * DataSource helpers. SqlText doubles single quotes in values placed inside literals, while table
 * and column names are inserted as given. The Get_ConveneTable family turns a list of definition
 * rows into a select list plus code-table joins via EditSelectSql or EditSelectSqlForPL. Write
 * paths insert or update per person, log each change through WriteToLog before executing it, then
 * run the table's sync procedures through SynPerson. strProcName, strNewRecordID and NewRecordID
 * carry state between calls on one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using System.Data;
using SolraDex.ezWeb.Log;
using System.Collections;

namespace SolraDex.GBXXGL.Data
{
    public class s_FieldsDefineDao
    {
        ISessionFactory factory;
        private ISession session;
        /// <summary>
        /// Base query for the read methods: every field definition joined to its table definition,
        /// exposing b.tabledsc as TblCpt ahead of all s_FieldsDefine columns. Callers append their
        /// own where and order by text. The inner join drops fields whose tblcod has no
        /// s_infsetdefine row.
        /// </summary>
        private string Sql = "SELECT b.tabledsc as TblCpt , a.* FROM s_FieldsDefine a  inner join s_infsetdefine b on a.tblcod =b.tblcod ";
        public s_FieldsDefineDao()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// Shared logger whose DataModify calls store the before and after values that WriteToLog
        /// assembles.
        /// </summary>
        private static IevLog ezlogger = LogManage.getLogger(typeof(s_FieldsDefineDao));

        /// <summary>
        /// Doubles every single quote, so a'b becomes a''b and stays inside the surrounding quoted
        /// literal. Null is returned as null and concatenates as an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// All definitions with their table captions, sorted by table code then field code.
        /// </summary>
        public DataTable Gets_FieldsDefineTable()
        {
            return DataSource.ExecuteQuery(Sql + " order by a.tblcod,a.fldcod asc");
        }
        /// <summary>
        /// Keeps only fields of tables a01 and b01 whose table definition has the given grpcod.
        /// </summary>
        public System.Data.DataTable Gets_FieldsDefineTablebyGrpCod(string GrpCod)
        {
            return DataSource.ExecuteQuery(Sql + " where b.grpcod ='" + SqlText(GrpCod) + "' and a.tblcod in ('a01','b01') order by a.tblcod,a.fldcod asc");
        }
        public DataTable Gets_FieldsDefineTable(string TblCod)
        {
            return DataSource.ExecuteQuery(Sql + " where a.tblcod ='" + SqlText(TblCod) + "' order by a.tblcod,a.fldcod asc");
        }
        /// <summary>
        /// Never returns null. When no row matches, it returns a fresh object with the constructor
        /// defaults, and only the first matching row is copied.
        /// </summary>
        public s_FieldsDefine Gets_FieldsDefine(string TblCod, string FldCod)
        {
            s_FieldsDefine s_FieldsDefine = new s_FieldsDefine();
            DataTable dt = DataSource.ExecuteQuery(Sql + " where a.tblcod ='" + SqlText(TblCod) + "' and a.fldcod ='" + SqlText(FldCod) + "' order by a.tblcod,a.fldcod asc");
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                s_FieldsDefine.TblCod = dr["tblcod"].ToString();
                s_FieldsDefine.FldCod = dr["FldCod"].ToString();
                s_FieldsDefine.FldCpt = dr["FldCpt"].ToString();
                s_FieldsDefine.DmGrp = dr["DmGrp"].ToString();
                s_FieldsDefine.FldTyp = dr["FldTyp"].ToString();
                s_FieldsDefine.FieldDsc = dr["FieldDsc"].ToString();
                // Concatenating with "" turns DBNull into an empty string, so a null column is
                // skipped and keeps 0 instead of making Int32.Parse throw. FieldLength,
                // DisplayWidth, IsMust and IsPass are parsed straight from their text, so they
                // must hold integer text.
                if (dr["FieldLength"] + "" != "")
                {
                    s_FieldsDefine.FieldLength = Int32.Parse(dr["FieldLength"] + "");
                }
                if (dr["DisplayWidth"] + "" != "")
                {
                    s_FieldsDefine.DisplayWidth = Int32.Parse(dr["DisplayWidth"] + "");
                }
                if (dr["QryEnable"] + "" != "")
                {
                    // QryEnable, ReadOnly, IsCanDel, IsHaveCode, IsPrim and EditEnable pass
                    // through Convert.ToInt32 first. A boolean column value of true therefore
                    // becomes 1, and false becomes 0, before parsing.
                    s_FieldsDefine.QryEnable = Int32.Parse(Convert.ToInt32(dr["QryEnable"]) + "");
                }
                if (dr["ReadOnly"] + "" != "")
                {
                    s_FieldsDefine.ReadOnly = Int32.Parse(Convert.ToInt32(dr["ReadOnly"]) + "");
                }
                if (dr["IsCanDel"] + "" != "")
                {
                    s_FieldsDefine.IsCanDel = Int32.Parse(Convert.ToInt32(dr["IsCanDel"]) + "");
                }
                if (dr["IsHaveCode"] + "" != "") {
                    s_FieldsDefine.IsHaveCode = Int32.Parse(Convert.ToInt32(dr["IsHaveCode"]) + "");
                }
                if (dr["IsMust"] + "" != "")
                {
                    s_FieldsDefine.IsMust = Int32.Parse(dr["IsMust"] + "");
                }
                if (dr["IsPass"] + "" != "")
                {
                    s_FieldsDefine.IsPass = Int32.Parse(dr["IsPass"] + "");
                }
                if (dr["IsPrim"] + "" != "")
                {
                    s_FieldsDefine.IsPrim = Int32.Parse(Convert.ToInt32(dr["IsPrim"]) + "");
                }
                if (dr["EditEnable"] + "" != "")
                {
                    s_FieldsDefine.EditEnable = Int32.Parse(Convert.ToInt32(dr["EditEnable"]) + "");
                }
            }
            return s_FieldsDefine;
        }
        /// <summary>
        /// Runs the full base query, then issues one more query per row through
        /// Gets_FieldsDefine(tblcod, fldcod) to build each object. n definitions cost n + 1
        /// queries, and the list keeps the tblcod, fldcod order.
        /// </summary>
        public IList Gets_FieldsDefine()
        {
            IList List = new ArrayList();
            DataTable dt = Gets_FieldsDefineTable();
            s_FieldsDefine sd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
                sd = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());
                List.Add(sd);
            }
            return List;
        }

        /// <summary>
        /// Returns raw DataRow objects from s_fieldsdefine alone, without the TblCpt join. These
        /// rows carry the DmGrp, FldCod and IsHaveCode columns that EditSelectSql and
        /// EditSelectSqlForPL read.
        /// </summary>
        public IList Gets_FieldsDefineByTblcod(string tblcod)
        {
            IList List = new ArrayList();
            string Sql = "select * from s_fieldsdefine where tblcod='" + SqlText(tblcod) + "'";
            DataTable dt = DataSource.ExecuteQuery(Sql);
            foreach (DataRow dr in dt.Rows)
            {
                List.Add(dr);
            }
            return List;
        }

        /// <summary>
        /// type names a flag column of S_FieldDefine_SysID and is placed in the SQL as is; only
        /// fields with that flag equal to 1 for systemID are kept. urSql is embedded as a subquery
        /// and must yield an sfdid column matching s_fieldsdefine.id, which acts as a further
        /// filter. The per-system ismust comes back as must.
        /// </summary>
        public IList Gets_FieldsDefineCanBatchEdit(string tblcod, string urSql, string type, string systemID)
        {
            IList List = new ArrayList();
            string Sql = "select s_fieldsdefine.*,sfs.ismust AS must from s_fieldsdefine inner join S_FieldDefine_SysID sfs on sfs.S_FieldDefineID = s_fieldsdefine.id and sfs."
                       + type + "=1 and systemid ='" + SqlText(systemID) + "' inner join (" + urSql + ") ur on ur.sfdid =s_fieldsdefine.id where tblcod='" + SqlText(tblcod) + "'order by fldcod ";
            DataTable dt = DataSource.ExecuteQuery(Sql);
            foreach (DataRow dr in dt.Rows)
            {
                List.Add(dr);
            }
            return List;
        }

        /// <summary>
        /// 根据编辑传来的SQL获取数据
        /// </summary>
        public DataTable Get_ConveneTable(string tableid, string isM, ref IList selSql, ref string[] personid)
        {
            string sql = "";
            string sql_personId = "";
            string joinSql = "";
            string tableJoinSql = "";
            string orderStr = "";
            // Sort suffix appended after a01_function.a01_order. A15 sorts further by A0101 and
            // bjxa1502, and any other table sorts by ID only when isM is "true". In every other
            // case there is no suffix.
            if (tableid.ToUpper() == "A15")
            {
                orderStr = ",A0101,bjxa1502";
            }
            else if (tableid.ToUpper() != "A15" && isM == "true") {
                orderStr = ",ID";
            }
            // Builds a quoted, comma-separated IN list and skips empty ids: {"p1","","p2"} gives
            // 'p1','p2' once the trailing comma is cut. At least one non-empty id is required,
            // otherwise Substring(0, -1) throws ArgumentOutOfRangeException.
            for (int i = 0; i < personid.Length; i++)
            {
                if (personid[i] != "")
                {
                    sql_personId = sql_personId + "'" + SqlText(personid[i]) + "',";
                }
            }
            sql_personId = sql_personId.Substring(0, sql_personId.Length - 1);
            // EditSelectSql returns columns that each end in a comma and appends code-table joins
            // to joinSql. The last comma is cut so the list can close the select clause.
            string sqlStr = EditSelectSql(ref selSql, ref joinSql);
            if (sqlStr != "") {
                sqlStr = sqlStr.Substring(0, sqlStr.Length - 1);
            }
            // 显示左联表数据
            if (tableid != "a01" && tableid != "A01")
            {
                // For a table other than A01, a non-empty isM (any value, not only "true") keeps
                // every listed person through a left outer join. An empty isM uses an inner join,
                // so only persons with rows in tableid appear. A01 itself needs no extra join.
                if (isM != "")
                {
                    tableJoinSql = " left outer join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
                }
                else {
                    tableJoinSql = "inner join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
                }
            }
            // With isM "true", tableid.recordid is added as the first column, giving one result
            // row per record of the joined table. Both other branches build the same statement,
            // with a00 and name ahead of the edited columns.
            if (isM == "true")
            {
                sql = "select " + tableid + ".recordid as recordid,a01.a00 as a00, a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where a01.a00  in (" + sql_personId + " ) Order by a01_function.a01_order" + orderStr;
            }
            else
            {
                //根据表名不同 执行不同的处理
                if (tableid.ToUpper() == "A01")
                {
                    sql = "select a01.a00 as a00,a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where a01.a00  in (" + sql_personId + " ) Order by  a01_function.a01_order" + orderStr;
                }
                else
                {
                    sql = "select a01.a00 as a00,a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where a01.a00  in (" + sql_personId + " ) Order by  a01_function.a01_order" + orderStr;
                }
            }
            sql = sql.Replace(Environment.NewLine, string.Empty); ;
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }

        /// <summary>
        /// 批量谈话更新table
        /// </summary>
        public DataTable Get_ConveneTable(string tableid, string isM, ref IList selSql, ref string[] personid, string personidAndRecord)
        {
            string sql = "";
            string sql_personId = "";
            string joinSql = "";
            string tableJoinSql = "";
            string orderStr = "";
            // Same flow as the overload above, except that A15 sorts by bjxa1502 alone, and pairs
            // from personidAndRecord can replace the IN list.
            if (tableid.ToUpper() == "A15")
            {
                orderStr = ",bjxa1502";
            }
            else if (tableid.ToUpper() != "A15" && isM == "true") {
                orderStr = ",ID";
            }
            for (int i = 0; i < personid.Length; i++)
            {
                if (personid[i] != "")
                {
                    sql_personId = sql_personId + "'" + SqlText(personid[i]) + "',";
                }
            }
            string extendStr = "";
            sql_personId = sql_personId.Substring(0, sql_personId.Length - 1);
            string sqlStr = EditSelectSql(ref selSql, ref joinSql);
            if (sqlStr != "")
            {
                sqlStr = sqlStr.Substring(0, sqlStr.Length - 1);
            }

            // 显示左联数据
            if (tableid != "a01" && tableid != "A01") {
                if (isM != "") {
                    tableJoinSql = " left outer join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
                    // personidAndRecord is a ';'-separated list of id:recordid pairs, and every
                    // entry needs a ':' or Split(':')[1] throws IndexOutOfRangeException. For
                    // table A15 and "p1:r1;p2:r2" this builds ( A01.a00 = 'p1' and  A15.recordid =
                    // 'r1' )  OR ( A01.a00 = 'p2' and  A15.recordid = 'r2' ), which selects exact
                    // records rather than every record of each person.
                    string[] arr = personidAndRecord.Split(';');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        string tempId = arr[i].Split(':')[0];
                        string temprecordId = arr[i].Split(':')[1];
                        if (extendStr != "")
                        {
                            extendStr = extendStr + "  OR ( A01.a00 = '" + SqlText(tempId) + "' and  " + tableid + ".recordid = '" + SqlText(temprecordId) + "'  )";
                        }
                        else {
                            extendStr = "( A01.a00 = '" + SqlText(tempId) + "' and  " + tableid + ".recordid = '" + SqlText(temprecordId) + "' )";
                        }
                    }
                }
                else {
                    tableJoinSql = "inner join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
                }
            }
            if (isM == "true")
            {
                // When pairs were built, the where clause uses them instead of the IN list. The IN
                // list is still built earlier, so personid must contain a non-empty id in either
                // case.
                sql = "select " + tableid + ".recordid as recordid,a01.a00 as a00, a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where  " + (extendStr != "" ? extendStr : "a01.a00  in (" + sql_personId + " ) ") + "Order by  a01_function.a01_order" + orderStr;

            }
            else
            {
                //根据表名不同 执行不同的处理
                if (tableid.ToUpper() == "A01")
                {
                    sql = "select a01.a00 as a00,a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where a01.a00  in (" + sql_personId + " ) Order by a01_function.a01_order" + orderStr;
                }
                else
                {
                    sql = "select a01.a00 as a00," + " a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where a01.a00  in (" + sql_personId + " ) Order by a01_function.a01_order" + orderStr;
                }
            }
            sql = sql.Replace(Environment.NewLine, string.Empty); ;
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }



        /// <summary>
        /// Matches the pair-aware Get_ConveneTable but builds its columns with EditSelectSqlForPL,
        /// which also returns raw codes as FldCod_cod columns. Non-A15 tables get no ID sort
        /// suffix, even when isM is "true".
        /// </summary>
        public DataTable Get_ConveneTableForPL(string tableid, string isM, ref IList selSql, ref string[] personid, string personidAndRecord)
        {
            string sql = "";
            string sql_personId = "";
            string joinSql = "";
            string tableJoinSql = "";
            string orderStr = "";
            if (tableid.ToUpper() == "A15") {
                orderStr = ",bjxa1502";
            }
            for (int i = 0; i < personid.Length; i++)
            {
                if (personid[i] != "")
                {
                    sql_personId = sql_personId + "'" + SqlText(personid[i]) + "',";
                }
            }
            string extendStr = "";
            sql_personId = sql_personId.Substring(0, sql_personId.Length - 1);
            string sqlStr = EditSelectSqlForPL(ref selSql, ref joinSql);
            if (sqlStr != "")
            {
                sqlStr = sqlStr.Substring(0, sqlStr.Length - 1);
            }

            if (tableid != "a01" && tableid != "A01") {
                if (isM != "") {
                    tableJoinSql = " left outer join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
                    string[] arr = personidAndRecord.Split(';');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        string tempId = arr[i].Split(':')[0];
                        string temprecordId = arr[i].Split(':')[1];
                        if (extendStr != "")
                        {
                            extendStr = extendStr + "  OR ( A01.a00 = '" + SqlText(tempId) + "' and  " + tableid + ".recordid = '" + SqlText(temprecordId) + "'  )";
                        }
                        else {
                            extendStr = "( A01.a00 = '" + SqlText(tempId) + "' and  " + tableid + ".recordid = '" + SqlText(temprecordId) + "' )";
                        }
                    }
                }
                else {
                    tableJoinSql = "inner join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
                }
            }
            if (isM == "true")
            {
                sql = "select " + tableid + ".recordid as recordid,a01.a00 as a00, a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where  " + (extendStr != "" ? extendStr : "a01.a00  in (" + sql_personId + " ) ") + "Order by a01_function.a01_order" + orderStr;

            }
            else
            {
                //根据表名不同 执行不同的处理
                if (tableid.ToUpper() == "A01")
                {
                    sql = "select a01.a00 as a00,a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where a01.a00  in (" + sql_personId + " ) Order by a01_function.a01_order" + orderStr;
                }
                else
                {
                    sql = "select a01.a00 as a00," + " a01.a0101 as name," + sqlStr + " from A01 left join A01_Function on A01.A00=A01_Function.A00 " + tableJoinSql + joinSql + " where a01.a00  in (" + sql_personId + " ) Order by a01_function.a01_order" + orderStr;
                }
            }
            sql = sql.Replace(Environment.NewLine, string.Empty); ;

            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// Searches a0101 or a0102 for personInfo as a substring, since the value is wrapped in %
        /// wildcards. Gender, party and job codes are turned into dmcpt captions through left joins
        /// on gb22611, zb02 and zb08. A person with several a02 rows appears once per row.
        /// </summary>
        public DataTable Get_TFQueryResult(string personInfo)
        {
            string sql = "select a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex "
             + ",zb02.dmcpt as party,zb08.dmcpt as job from a01 left join a02 on a01.a00 = a02.a00 "
             + "left join gb22611 on a01.a0104 = gb22611.DmCod "
             + "left join zb02 on a02.a0201B = zb02.DmCod "
             + "left join zb08 on a02.a0215b = zb08.DmCod where "
             + "a0101 like '%" + SqlText(personInfo) + "%' or a0102 like '%" + SqlText(personInfo) + "%'";
            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// Turns definition rows into select-list text, and every item in sqlList must be a
        /// DataRow. A coded field (non-empty DmGrp with IsHaveCode set) has its code table joined
        /// under the alias DmGrp+FldCod, and the caption replaces the code under the field's own
        /// name. Example: DmGrp gb22611 and FldCod A0104 append left join gb22611 as gb22611A0104
        /// on A0104 =gb22611A0104.Dmcod to joinSql and gb22611A0104.dmcpt as A0104 , to the result.
        /// Other fields are listed by name, except A00, which callers select themselves.
        /// </summary>
        public string EditSelectSql(ref IList sqlList, ref string joinSql)
        {
            string sql = "";
            foreach (DataRow dr in sqlList) {
                string grp = dr["DmGrp"].ToString();
                string cod = dr["FldCod"].ToString();
                ArrayList arr = new ArrayList();
                // IsHaveCode may arrive as a bit column, whose text is True, or as an integer,
                // whose text is 1; both count as coded.
                if (grp != "" && (dr["IsHaveCode"].ToString().ToLower() == "true" || dr["IsHaveCode"].ToString() == "1")) {
                    string grpCod = grp + cod;
                    if (!arr.Contains(grpCod)) {
                        // The join condition names the field without a table prefix, so the field
                        // name must be unambiguous among all tables joined in the final statement.
                        joinSql = joinSql + "left join " + grp + " as " + grpCod + " on " + cod + " =" + grpCod + ".Dmcod ";
                        sql = sql + grpCod + ".dmcpt as " + cod + " ," ;
                        arr.Add(grpCod);
                    }
                } else {
                   if( cod !="A00" && cod !="a00")
                    sql = sql + cod + ",";
                }
                
            }
            return sql;
        }

        /// <summary>
        /// Same as EditSelectSql, but each coded field also returns its stored code under
        /// FldCod_cod, for example gb22611A0104.dmcpt as A0104 ,A0104 as  A0104_cod,. The uncoded
        /// fields BJXA1109 and BJXA0110 are likewise duplicated as BJXA1109_cod and BJXA0110_cod,
        /// so callers get both the shown and the stored value.
        /// </summary>
        public string EditSelectSqlForPL(ref IList sqlList, ref string joinSql)
        {
            string sql = "";
            foreach (DataRow dr in sqlList)
            {
                string grp = dr["DmGrp"].ToString();
                string cod = dr["FldCod"].ToString();
                ArrayList arr = new ArrayList();
                if (grp != "" && (dr["IsHaveCode"].ToString().ToLower() == "true" || dr["IsHaveCode"].ToString() == "1"))
                {
                    string grpCod = grp + cod;
                    if (!arr.Contains(grpCod))
                    {
                        joinSql = joinSql + "left join " + grp + " as " + grpCod + " on " + cod + " =" + grpCod + ".Dmcod ";
                        sql = sql + grpCod + ".dmcpt as " + cod + " ," + cod + " as  " + cod + "_cod,";
                        arr.Add(grpCod);
                    }
                }
                else
                {
                    if (cod != "A00" && cod != "a00") {
                        if (cod == "BJXA1109" || cod == "BJXA0110")
                        {
                            sql = sql + cod + "," + cod + " as  " + cod + "_cod,";
                        }
                        else {
                            sql = sql + cod + ",";
                        }
                    }
                }

            }
            return sql;
        }

        /// <summary>
        /// Same per-row lookup as Gets_FieldsDefine(), limited to the a01 and b01 fields of one
        /// group, so it costs one extra query per field.
        /// </summary>
        public IList Gets_FieldsDefinebyGrpCod(string GrpCod)
        {
            IList List = new ArrayList();
            DataTable dt = Gets_FieldsDefineTablebyGrpCod(GrpCod);
            s_FieldsDefine sd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
                sd = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());
                List.Add(sd);
            }
            return List;
        }

        /// <summary>
        /// Per-row lookup over one table's fields. A TblCod with no definitions yields an empty
        /// list.
        /// </summary>
        public IList Gets_FieldsDefine(string TblCod)
        {
            IList List = new ArrayList();
            DataTable dt = Gets_FieldsDefineTable(TblCod);
            s_FieldsDefine sd = new s_FieldsDefine();
            foreach (DataRow dr in dt.Rows)
            {
                sd = Gets_FieldsDefine(dr["tblcod"].ToString(), dr["fldcod"].ToString());
                List.Add(sd);
            }
            return List;
        }

        #region 修改修改方法
        /// <summary>
        /// Inserts the same field values as a new record for each person in the '|'-separated
        /// personId. Only adjacent repeats are skipped: "p1|p1|p2" inserts once each for p1 and p2,
        /// while "p1|p2|p1" inserts for p1 twice. For each person, CreateInsertSql sets NewRecordID
        /// before WriteToLog reads it. The log is written before the INSERT runs, and the table's
        /// sync procedures run after it.
        /// </summary>
        public void InsertValue(string personId, string insertValue, string tableId)
        {
            //批量插入信息
            string[] gp_personId = personId.Split('|'); //把ID号放入数组中 
            string currentId = "";
            string sql = "";
            // Clears the sync text so strProcName reports only this batch. strNewRecordID is not
            // cleared here and keeps growing across calls.
            strProcName = "";
            Hashtable gh_SynaTable = Get_SynaTable();
            for (int i = 0; i < gp_personId.Length; i++)
            {
                string NewValue = "";
                if (gp_personId[i] != "")
                {
                    if (currentId == "" || currentId != gp_personId[i])
                    {
                        sql = CreateInsertSql(insertValue, tableId, gp_personId[i], ref NewValue);
                        WriteToLog(gp_personId[i], tableId, "", NewValue, "add", this.NewRecordID);
                        DataSource.ExecuteNonQuery(sql);
                        SynPerson(tableId, gp_personId[i], ref gh_SynaTable);//调用同步表的程序
                    }
                    currentId = gp_personId[i];
                }
            }
        }
        /// <summary>
        /// SynPerson adds one entry per executed procedure, or a lone comma when the table has
        /// none.
        /// </summary>
        public string strProcName = ""; //插入数据时 调用 同步处理程序 用于批量处理完后到上一层显示
        /// <summary>
        /// Holds every record id created by CreateInsertSql on this instance, each followed by a
        /// comma; nothing in this class clears it.
        /// </summary>
        public string strNewRecordID = "";
        /// <summary>
        /// Record id of the most recent insert. InsertValue passes it to WriteToLog so the add log
        /// is keyed by record rather than by person.
        /// </summary>
        public string NewRecordID = "";

        /// <summary>
        /// 创建新窗口插入SQL
        /// </summary>
        private string CreateInsertSql(string _value, string _tableId, string personId, ref string newLogValue)
        {
            // _value is a ':'-separated list of items, each split on '|' as
            // column|value|flag|code. Column [0] gets [3] when [2] is non-empty and [1] otherwise,
            // and the log always records [1]. Items need at least three parts, or four when [2] is
            // set. For person p and "F1|x||:F2|y|c|z" the result is INSERT INTO T
            // (A00,F1,F2,ID,RecordID ) VALUES ('p', 'x', 'z', n ,'guid').
            string[] gStr_Temp = _value.Split(':');
            string sql = "";
            string gStr_Field_Info = "A00,";
            string gStr_Value_Info = "'" + SqlText(personId) + "',";
            for (int i = 0; i < gStr_Temp.Length; i++)
            {
                if (gStr_Temp[i] != "")
                {
                    string[] gStr_Temp_Temp = gStr_Temp[i].Split('|');
                    gStr_Field_Info = gStr_Field_Info + gStr_Temp_Temp[0] + ",";
                    if (gStr_Temp_Temp[2] != "")
                    {
                        gStr_Value_Info = gStr_Value_Info + " '" + SqlText(gStr_Temp_Temp[3]) + "',";

                    }
                    else
                    {
                        gStr_Value_Info = gStr_Value_Info + " '" + SqlText(gStr_Temp_Temp[1]) + "',";
                    }
                    newLogValue = newLogValue + gStr_Temp_Temp[0] + "," + gStr_Temp_Temp[1] + ";";
                }
            }
            // ID continues this person's own sequence in the target table. RecordID is a fresh
            // GUID that is also stored in NewRecordID and strNewRecordID.
            int id = Get_IDValue(_tableId, personId);
            string recordID = Guid.NewGuid().ToString();
            gStr_Field_Info = gStr_Field_Info + "ID" + "," + "RecordID";
            gStr_Value_Info = gStr_Value_Info + " " + id + " ," + "'" + recordID + "'";
            newLogValue = newLogValue + "ID" + "," + id + ";" + "RecordID" + "," + recordID + ";";
            sql = "INSERT INTO " + _tableId + " (" + gStr_Field_Info + " ) VALUES (" + gStr_Value_Info + ")";
            this.NewRecordID = recordID;
            this.strNewRecordID = this.strNewRecordID + recordID + ",";
            return sql;
        }

        /// <summary>
        /// Next per-person ID in tableName: the existing maximum ID + 1, or 1 when the person has
        /// no rows, because isnull turns the null maximum into 0. A person whose rows have IDs 1
        /// and 3 gets 4.
        /// </summary>
        private int Get_IDValue(string tableName, string personId)
        {
            string sql = "select isnull(max([ID]),0)+1 as Id from " + tableName +
                          " where a00 = '" + SqlText(personId) + "'";
            DataTable gDT_Max = DataSource.ExecuteQuery(sql);
            string gStr_Id = gDT_Max.Rows[0]["Id"].ToString();
            int id = int.Parse(gStr_Id);
            return id;
        }

        /// <summary>
        /// Makes sure each ','-separated person has at least one row in tableId by inserting a
        /// record holding only A00, the next ID and a new RecordID. Returns a map from person id to
        /// the inserted ID for the persons that had no rows. A person listed twice is inserted only
        /// once, because the second check finds the first insert.
        /// </summary>
        public Hashtable initAdd(string p_id, string tableId) //初始化批量修改
        {
            string[] gp_personId = p_id.Split(',');
            Hashtable gh_ninitAdd = new Hashtable();
            for (int i = 0; i < gp_personId.Length; i++)
            {
                if (gp_personId[i] != "")
                {

                    DataTable gDT_Exist = DataSource.ExecuteQuery("select * from " + tableId + " where a00='" + SqlText(gp_personId[i]) + "'");
                    if (gDT_Exist.Rows.Count == 0)
                    {
                        int id = Get_IDValue(tableId, gp_personId[i]);
                        string gStr_NewExpSql = "INSERT INTO " + tableId +
                                              " (A00,ID,RecordID) VALUES ('" + SqlText(gp_personId[i]) + "'," + id + ",newid())";
                        gh_ninitAdd.Add(gp_personId[i], id);
                        DataSource.ExecuteNonQuery(gStr_NewExpSql);
                    }
                }
            }
            return gh_ninitAdd;
        }

        /// <summary>
        /// Applies every field change to each ','-separated person's row whose ID sits at the same
        /// position in idValue, so idValue needs an entry for every position of personId. Items of
        /// updaterValue are ':'-separated and split on ',' as column,value,flag,code, using [3]
        /// when [2] is set and [1] otherwise. One UPDATE runs per person per field, with no log or
        /// sync.
        /// </summary>
        public void UpdaterNoExistPerson(string personId, string updaterValue, string tableId, string idValue)
        {
            string[] gp_personId = personId.Split(',');
            string[] gp_updaterValue = updaterValue.Split(':');
            string[] gp_idValue = idValue.Split(',');
            string sql = "";
            for (int i = 0; i < gp_personId.Length; i++)
            {
                if (gp_personId[i] != "")
                {
                    for (int j = 0; j < gp_updaterValue.Length; j++)
                    {
                        if (gp_updaterValue[j] != "")
                        {
                            string[] tmp_Value = gp_updaterValue[j].Split(',');
                            if (tmp_Value[2] != "")
                            {
                                sql = "update " + tableId + " set " + tmp_Value[0] +
                                          " ='"
                                          + SqlText(tmp_Value[3]) + "' where a00 ='" + SqlText(gp_personId[i]) + "' AND ID = '" + SqlText(gp_idValue[i]) + "'";
                            }
                            else
                            {
                                sql = "update " + tableId + " set " + tmp_Value[0] + " ='" + SqlText(tmp_Value[1]) + "' where a00 = '" + SqlText(gp_personId[i]) + "' AND ID = '" + SqlText(gp_idValue[i]) + "'";
                            }
                            DataSource.ExecuteNonQuery(sql);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 记录业务数据变化
        /// </summary>
        public void WriteToLog(string A00, string tblCod, string fldCod, string newValue, string opType, string recordID)
        {
            // For "update", this must run before the UPDATE executes, because it reads the current
            // value from the table to log as the old value. That value is read by a00 and narrowed
            // to recordID when one is given. Without recordID, ExecuteScalar returns the first
            // matching row's value.
            if (opType == "update")
            {
                string oldSqlValue = "";
                string newSqlValue = "";
                string oldValue = "select " + fldCod + " from " + tblCod + " where a00='" + SqlText(A00) + "'";
                string grpSql = "select DmGrp from s_fieldsdefine where tblcod = '" + SqlText(tblCod) + "' and fldcod = '" + SqlText(fldCod) + "'";
                if (recordID != "")
                {
                    oldValue = oldValue + " and recordid ='" + SqlText(recordID) + "'";
                }
                string value = DataSource.ExecuteScalar(oldValue) + "";
                // When the field has a DmGrp code table, both old and new codes are logged as
                // their dmcpt captions, and an empty code logs as empty. Without a group, the raw
                // values are logged. Each entry takes the form fldCod,value;.
                string grp = DataSource.ExecuteScalar(grpSql) + "";
                if (grp != "")
                {
                    if (value != "")
                    {
                        oldSqlValue = DataSource.ExecuteScalar("select dmcpt from " + grp + " where dmcod = '" + SqlText(value) + "'") + "";
                    }
                    else
                    {
                        oldSqlValue = "";
                    }
                    if (newValue != "")
                    {
                        newSqlValue = DataSource.ExecuteScalar("select dmcpt from " + grp + " where dmcod = '" + SqlText(newValue) + "'") + "";
                    }
                    else
                    {
                        newSqlValue = "";
                    }
                }
                else {
                    oldSqlValue = value;
                    newSqlValue = newValue;
                }
                string newLog = fldCod + "," + newSqlValue + ";";
                string oldLog = fldCod + "," + oldSqlValue + ";";
                //记录数据修改 变化前 与变化后的记录
                if (recordID != "")
                {
                    // The log is keyed by the record id when one is known, which tells records of
                    // multi-record tables apart; otherwise it is keyed by the person id.
                    A00 = recordID;
                }
                ezlogger.DataModify(newLog, oldLog, tblCod, DataOpType.CommonEdit, A00);
            }
            else
            {
                if (recordID != "")
                {
                    A00 = recordID;
                }
                // Any opType other than "update" is logged as an add, with newValue as the new
                // text and no old value.
                ezlogger.DataModify(newValue, "", tblCod, DataOpType.CommonAdd, A00);
            }

        }

        /// <summary>
        /// Sets the column codeId for many persons, each to its own value. personId, changeValue
        /// (':'-separated) and ID (','-separated record ids) are read in parallel by index, so
        /// changeValue, and ID when non-empty, need an entry for every position of personId. A
        /// non-empty ID limits each update to that record; an empty ID updates every row of the
        /// person.
        /// </summary>
        public void BatchUpdater(string personId, string tableId, string codeId, string changeValue, string ID, string nodeId)
        {
            string[] gp_personId = personId.Split(',');
            string[] gp_changeValue = changeValue.Split(':');

            string gStr_NewExpSql = "";

            string[] IDArray = ID.Split(',');
            Hashtable gh_ninitAdd = new Hashtable();
            gh_ninitAdd = Get_SynaTable();
            for (int i = 0; i < gp_personId.Length; i++)
            {
                if (gp_personId[i] != "")
                {
                    string recordID = "";
                    if (gp_changeValue[i] == "")
                    {
                        // An empty value is written as unquoted SQL null. WriteToLog and the
                        // BJXA0110 step below then also receive the text "null".
                        gp_changeValue[i] = "null";
                        if (ID != "")
                        {
                            gStr_NewExpSql = "update " + tableId + " set " + codeId + " = " + gp_changeValue[i] + " where a00 = '" + SqlText(gp_personId[i]) + "' AND recordid = '" + SqlText(IDArray[i]) + "'";
                            recordID = IDArray[i];
                        }
                        else
                        {
                            gStr_NewExpSql = "update " + tableId + " set " + codeId + " = " + gp_changeValue[i] + " where a00 = '" + SqlText(gp_personId[i]) + "'";
                        }
                    }
                    else
                    {
                        if (ID != "")
                        {
                            gStr_NewExpSql = "update " + tableId + " set " + codeId + " = '" + SqlText(gp_changeValue[i]) + "' where a00 = '" + SqlText(gp_personId[i]) + "' AND recordid = '" + SqlText(IDArray[i]) + "'";
                            recordID = IDArray[i];
                        }
                        else
                        {
                            gStr_NewExpSql = "update " + tableId + " set " + codeId + " = '" + SqlText(gp_changeValue[i]) + "' where a00 = '" + SqlText(gp_personId[i]) + "'";
                        }
                    }

                    // For BJXA0110 the value is a ','-separated code list. The person's a01_jb03_r
                    // rows for nodeId are deleted, then one row is inserted per code, so the
                    // relation matches the new list; a null value leaves no rows.
                    if (codeId == "BJXA0110")
                    {
                        //政治时 需要多对多 维护
                        string sql = "select * from a01_jb03_r where a00 = '" + SqlText(gp_personId[i]) + "' and nodeid = '" + SqlText(nodeId) + "'";
                        DataTable dt = DataSource.ExecuteQuery(sql);
                        if (dt.Rows.Count > 0)
                        {
                            string delSql = "delete from  a01_jb03_r  where a00 = '" + SqlText(gp_personId[i]) + "' and nodeid = '" + SqlText(nodeId) + "'";
                            DataSource.ExecuteNonQuery(delSql);
                        }
                        string[] arrchanger = gp_changeValue[i] == "null" ? new string[0] : gp_changeValue[i].Split(','); ;
                        for (int j = 0; j < arrchanger.Length; j++)
                        {
                            string dmcod = arrchanger[j];
                            string nweSql = "insert a01_jb03_r (rid,a00,dmcod,nodeid) values (newid(),'" + SqlText(gp_personId[i]) + "','" + SqlText(dmcod) + "','" + SqlText(nodeId) + "')";
                            DataSource.ExecuteNonQuery(nweSql);
                        }
                    }


                    try
                    {
                        // Logging comes before the UPDATE so WriteToLog can still read the old
                        // value. The catch only rethrows, so an exception ends the batch and skips
                        // SynPerson for this person and the rest.
                        WriteToLog(gp_personId[i], tableId, codeId, gp_changeValue[i], "update", recordID);
                        DataSource.ExecuteNonQuery(gStr_NewExpSql);
                    }
                    catch
                    {
                        throw;
                    }
                    SynPerson(tableId, gp_personId[i], ref gh_ninitAdd);//调用同步表的程序
                }
            }
        }

        /// <summary>
        /// 同步表
        /// </summary>
        public Hashtable Get_SynaTable()
        {
            // Fixed map from upper-case table code to a sync name. SynPerson itself reads the
            // procedures to run from s_ProduceList.
            Hashtable SynaTable = new Hashtable();
            SynaTable.Add("A01", "SynA01");
            SynaTable.Add("A02", "SYNA02");
            SynaTable.Add("A05", "SYNA05");
            SynaTable.Add("A06", "SYNA06");
            SynaTable.Add("BJJA08", "SYNA08");
            SynaTable.Add("A14Z2", "SYNA14Z2");
            SynaTable.Add("A14Z3", "SYNA14Z3");
            SynaTable.Add("A23Z3", "SYNA23Z3");
            SynaTable.Add("BJJA23", "SYNBJJA23");
            SynaTable.Add("BJJA47", "SYNBJJA47");
            return SynaTable;
        }
        /// <summary>
        ///  同步表
        /// </summary>
        public void SynPerson(string tableId, string personId, ref Hashtable Syndt)
        {
            // Table names are matched upper-cased, so a01 and A01 find the same s_ProduceList
            // rows. Each listed PName runs with the person id as its only argument and is recorded
            // in strProcName as PName  'id',. A table with no entries adds just a comma.
            string SynTemp = tableId.ToUpper();
            string sql = "select * from s_ProduceList where TblName='" + SqlText(SynTemp) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows) {
                    string Sapsql = "exec " + dr["PName"] + "  '" + SqlText(personId) + "'";
                    DataSource.ExecuteNonQuery(Sapsql);
                    strProcName = strProcName + dr["PName"] + "  '" + personId + "',";
                }
            }
            else
            {
                strProcName = strProcName + ",";
           }
        }
        #endregion

    }
}
