/*
 * Reads information-set definitions from s_InfsetDefine and loads the data rows of those sets for
 * export. Table-code lists are built by filtering on group code, deletable flag and system id,
 * where group "A" always also takes in group "C". The GetInfDetails family builds a select for one
 * table, limited by person (A00), organisation (D00) or unit (B00) codes, and wraps the result in
 * MyDataTable. For A01-style person data, GetInfDetailsTS drives BeginTS, GetNodeBuChong, BuChong
 * and GetUnitB1 to rewrite unit codes and prefix unit descriptions into companion columns, logging
 * each step through R_R.Log. InfsetDefine loads one definition row into properties.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Configuration;

using SolraDex.ezWeb;


namespace SolraDex.DataMove.Data
{
    public class InfsetDefineDao
    {
        /// <summary>
        /// Doubles every single quote so the value stays inside a '...' SQL literal; null is
        /// returned as null, which string concatenation then renders as empty text.
        /// </summary>
        internal static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the comma-joined tblcod values of every definition in the group. The list is
        /// built with a trailing comma and handed to CommonsMethod.GetLastSignDelete with ",".
        /// </summary>
        public static string GetAllInfsets(string grpcod)
        {
            string returnValue = "";
            string sqltext = @"select * from s_InfsetDefine where grpCod='" + EscapeSql(grpcod) + "'";
            // Group "A" is widened to "A" or "C", so asking for A also returns the C sets.
            if (grpcod == "A")
            {
                sqltext = @"select * from s_InfsetDefine where (grpCod='" + EscapeSql(grpcod) + "' or grpCod = 'C')";
            }

            DataTable dt = DataSource.ExecuteQuery(sqltext);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                returnValue = returnValue + dt.Rows[i]["tblcod"].ToString() + ",";
            }

            return CommonsMethod.GetLastSignDelete(returnValue,",");
        }

        /// <summary>
        /// Like the one-argument overload, but keeps only sets with iscandel = 0 whose tblcod owns
        /// at least one field in s_FieldsDefine that is linked to systemid through
        /// S_FieldDefine_SysID.
        /// </summary>
        public static string GetAllInfsets(string grpcod, string systemid)
        {
            string returnValue = "";
            string sqltext = @"select * from s_InfsetDefine where iscandel =0 and  grpCod='" + EscapeSql(grpcod) + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(systemid) + "')) ";
            if (grpcod == "A")
            {
                sqltext = @"select * from s_InfsetDefine where  iscandel =0 and  (grpCod='" + EscapeSql(grpcod) + "' or grpCod = 'C')  and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(systemid) + "'))";
            }
            DataTable dt = DataSource.ExecuteQuery(sqltext);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                returnValue = returnValue + dt.Rows[i]["tblcod"].ToString() + ",";
            }

            return CommonsMethod.GetLastSignDelete(returnValue, ",");
        }

        /// <summary>
        /// Returns the definition rows for a group, filtered like the systemid overload but taking
        /// the system id from session key SYSTEM_ID. This needs a current HTTP request whose
        /// session holds that key; otherwise the property access throws.
        /// </summary>
        public static DataTable GetInfSets(string grpcod)
        {
            // Group "D" is ordered by the length of TblCod, so shorter codes come first. The A
            // branch is ordered by grpcod, which puts the A rows before the C rows.
            if (grpcod == "D")
                return DataSource.ExecuteQuery("select * from s_InfsetDefine where iscandel =0  and grpCod='" + EscapeSql(grpcod) + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString()) + "')) order by len(TblCod)");
            else if (grpcod == "A")
                return DataSource.ExecuteQuery("select * from s_InfsetDefine where iscandel =0  and (grpCod='" + EscapeSql(grpcod) + "' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString()) + "')) order by grpcod");
            else
                return DataSource.ExecuteQuery("select * from s_InfsetDefine where iscandel =0  and grpCod='" + EscapeSql(grpcod) + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString()) + "')) order by grpcod");
        }

        /// <summary>
        /// Same three queries as the session-based overload, with the system id passed in.
        /// </summary>
        public static DataTable GetInfSets(string grpcod, string systemid)
        {
            if (grpcod == "D")
                return DataSource.ExecuteQuery("select * from s_InfsetDefine where iscandel =0  and grpCod='" + EscapeSql(grpcod) + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(systemid) + "')) order by len(TblCod)");
            else if (grpcod == "A")
                return DataSource.ExecuteQuery("select * from s_InfsetDefine where iscandel =0  and (grpCod='" + EscapeSql(grpcod) + "' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(systemid) + "')) order by grpcod");
            else
                return DataSource.ExecuteQuery("select * from s_InfsetDefine where iscandel =0  and grpCod='" + EscapeSql(grpcod) + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + EscapeSql(systemid) + "')) order by grpcod");
        }

        /// <summary>
        /// 获取相应人员或团体的信息集
        /// </summary>
        /// <param name="grpcod">分组代码</param>
        /// <param name="tblCo">信息集代码列表</param>
        /// <returns></returns>
        public static string GetInfSql(string grpcod, string tblCo)
        {
            // Only builds the SQL text and never runs it. tblCo is inserted unescaped into IN
            // (...), so it must already be a quoted, comma-separated list such as 'A01','A02'.
            string str = "";
            // A null or empty list is replaced by a fixed quoted literal so that the IN clause is
            // never empty.
            if (tblCo == "" || tblCo == null)
            {
                str = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                str = tblCo;
            }

            string sqlStr = "select * from s_InfsetDefine where grpcod='" + EscapeSql(grpcod) + "' and tblcod in (" + str + ") ";
            if (grpcod == "A")
            {
                sqlStr = "select * from s_InfsetDefine where (grpcod='" + EscapeSql(grpcod) + "' or grpcod = 'C') and tblcod in (" + str + ") ";
            }
            return sqlStr;
        }

        /// <summary>
        /// 获取信息集明细
        /// </summary>
        /// <param name="tblcod"></param>
        /// <param name="X00"></param>
        /// <param name="idd"></param>
        /// <returns></returns>
        public static DataTable GetInfDetails(string tblcod, string X00, string idd)
        {
            string str = "";
            string xx = "";

            #region 2012年6月14日23:13:26增加修改
            // IsSingleRecord returns false only when the set is flagged as multi-record and the
            // table has an id column. In that case the A00 query is sorted by id, so repeated rows
            // for one person come back in insertion order.
            bool isIDcol = true;
            isIDcol = IsSingleRecord(tblcod);

            string sortStr = "";
            if (!isIDcol)
            {
                //该记录有id字段
                sortStr = " order by id asc";
            }
            #endregion


            // idd is inserted unescaped into IN (...), so callers pass a ready-made quoted list.
            // When it is empty, a fixed quoted literal keeps the IN syntax valid.
            if (idd == "" || idd == null)
            {
                str = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                str = idd;
            }

            // A00 matches the listed codes directly and is the only branch that uses sortStr. D00
            // and B00 match rows whose code equals a listed code or whose parent does, looked up
            // in partymana_hiber or zb02_hiber. Any other X00 throws.
            if (X00.ToUpper() == "A00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (" + str + ")"+sortStr ;
            }
            else if (X00.ToUpper() == "D00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  partymana_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else if (X00.ToUpper() == "B00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  zb02_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else
            {
                throw new Exception("GetInfDetails方法少X00参数");
            }

            // The raw query result passes through MyDataTable.getdatatable before it is returned.
            MyDataTable myDataTable = new MyDataTable(DataSource.ExecuteQuery(xx));

            return myDataTable.getdatatable();
        }

        /// <summary>
        /// Returns true, meaning no id ordering, unless s_InfsetDefine marks the set as
        /// multi-record and the table really has a column named id. For example, isSingleRecord = 0
        /// plus an id column gives false, while isSingleRecord = 0 without one gives true.
        /// </summary>
        public static bool IsSingleRecord(string tblcod)
        {
            bool isIDcol = true;
            //查询s_InfsetDefine表中是否有配置记录标识为单条记录
            try
            {
                string sqlMySql = "select top 1 isSingleRecord from S_InfsetDefine where tblcod='{0}'";
                sqlMySql = string.Format(sqlMySql, EscapeSql(tblcod));

                // The scalar is unboxed directly to bool. A missing row or a NULL flag fails here
                // and lands in the catch, which yields true.
                isIDcol = (bool)DataSource.ExecuteScalar(sqlMySql);

                if (!isIDcol)
                {
                    // Checks the syscolumns catalog for a column literally named "id" on the table
                    // whose name equals tblcod.
                    sqlMySql = "select name from syscolumns where id=object_id('{0}') and name='{1}'";

                    sqlMySql = string.Format(sqlMySql, EscapeSql(tblcod), "id");

                    DataTable dt = DataSource.ExecuteQuery(sqlMySql);

                    if (dt.Rows.Count > 0)
                    {
                        isIDcol = false;
                    }
                    else
                    {
                        isIDcol = true;
                    }
                }
            }
            catch
            {
                // Any failure during the lookup is treated as a single-record set, so no ordering
                // is added.
                isIDcol = true;
            }

            return isIDcol;
        }

        /// <summary>
        /// Loads rows of an A00-keyed table and then rewrites unit fields row by row through
        /// BeginTS, one call per field pair. Only X00 = A00 is accepted.
        /// </summary>
        public static DataTable GetInfDetailsTS(string tblcod, string X00, string idd, R_R r_r)
        {
            string str = "";
            string xx = "";

            if (idd == "" || idd == null)
            {
                str = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                str = idd;
            }
            MyDataTable myDataTable;
            DataTable dt;
            if (X00.ToUpper() == "A00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (" + str + ")";
            }
            else
            {
                throw new Exception("GetInfDetails方法少X00参数");
            }
            r_r.Log = "进入了特殊处理GetInfDetailsTS：" + tblcod + "-----A00:" + idd;

            r_r.Log = "获取人员dt开始：" + tblcod + "-----A00:" + idd;
            myDataTable = new MyDataTable(DataSource.ExecuteQuery(xx));

            dt = myDataTable.getdatatable();
            r_r.Log = "获取人员dt完成：" + tblcod + "-----A00:" + idd;
            // Each pair is {source unit-code column, target column}. The second column receives
            // the unit description prefix, and an empty string there disables the prefixing in
            // BuChong.
            string[,] need ={  {"A0157B","BJXA0157C"},
                          {"BJXA0102B","BJXA0103C"},
                          {"BJXA0118",""},
                          {"BJXA0119",""},
                          {"BJXA0110",""},
                          {"A0201B","BJXA0201C"},
                          {"A0235B","BJXA0235C"},
                          {"A0241B","BJXA0241C"},
                          {"A0257B","BJXA0257C"},
                          {"A0263B","BJXA0263C"}
                   };
            // For table a01, all ten pairs are processed (i = 0..9). Any other table starts at
            // index 5, so only the five A02xx pairs run. need.Length is 20 cells, and 20 / 2 = 10
            // rows.
            int a = 0;
            if (tblcod.ToLower() == "a01")
                a = 0;
            else
                a = 5;
            for (int i = a; i < need.Length / 2; i++)
            {
                r_r.Log = "开始处理字段：" + need[i, 0];
                dt = BeginTS(dt, r_r, need[i, 0], need[i, 1]);
                r_r.Log = "处理字段：" + need[i, 0] + "完成！";
            }
            return dt;
        }
        /// <summary>
        /// 一个循环处理一个人或者多个人员岗位，
        /// 首先确定人员的岗位信息变化，从选择的变化模式中获取到新的部门信息 A（可能没有）
        /// 然后再确定人员的岗位部门信息 B
        /// 如果A非空，B是以A结尾的，那么就去掉B中重复的部门代码，设置B为新的岗位部门信息。
        /// 如果A空或者A非空，但B的末尾不是A，则在B中补充中途中补充岗位的字段。
        /// 最后更新B回到DataTable中。
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="r_r">保存检索的模式值，键值对中A00—value，键值为新的nodeID，在模式选择时选</param>
        /// <returns></returns>
        public static DataTable BeginTS(DataTable dt, R_R r_r,string rid,string tms)
        {
            //savemode 保存检索的模式值，键值对中A00—value，键值为新的nodeID，在模式选择时选
            //行政职务属性(BJXA0157); (职务层次)BJXA0157C;
            //专业技术职务取得情况BJXA0118;
            //从事现专业技术工作年月BJXA0119;
            //职务科学发展观融入度BJX0110;
            //职务层次BJXA0158
            //任现职务层次时间BJXA0159
            //是否双肩挑 A0125
            //行政级别A0120
            //双肩挑人员A0125
            //专家类型A0198
            //行政级别A0148
            //当前政治生命状态A0160
            //任职类型A0141
            //文化程度A0181
            //学位学历A0801
            //中国共产党省级以上党委部门(A0201)A0201B,A0201C
            //中国共产党地市级党委工作部门(A0235)A0235B,A0235C
            //中国共产党地市级单位主要领导职务(A0241)A0241B,A0241C
            //中国共产党地市级党委工作部门职务(A0257)A0257B,A0257C
            //中国共产党地市级以下党委工作部门职务（直属单位）（A0263）A0263B,A0263C
            //中国共产党地市级以下党委工作部门(A0240)
            if (rid == "")
                return dt;
            // These working variables are declared outside the loop and carry over between rows;
            // each branch below overwrites the ones it uses.
            string aa00 = "";
            string id = "";
            string newunit = "";
            string unit = "";
            string unitB1 = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                r_r.Log = "开始处理记录：A00=" + dt.Rows[i]["a00"].ToString();
                // BJXA0110 is simply overwritten with "07" on every row, with no lookup.
                if (rid == "BJXA0110")
                {
                    dt.Rows[i][rid] = "07";
                    r_r.Log = "修改BJXA0110为07！";
                }
                else
                {
                    aa00 = dt.Rows[i]["A00"].ToString();
                    // The source column is read only when it exists in the table.
                    if (dt.Columns.Contains(rid))
                    {
                        unit = dt.Rows[i][rid].ToString();

                    }
                    if (unit == "")
                    {
                        r_r.Log = "存储值为空，不做处理，跳过！";
                    }
                    else
                    {
                        // Appending "" turns a missing key in A00_Node_R into an empty string, so
                        // the following test effectively checks only for "".
                        id = r_r.A00_Node_R[aa00] + "";
                        // The unit code is translated into its zb02 description before either
                        // branch runs, so both branches prefix the same text.
                        unitB1 = GetUnitB1(unit);
                        if (id == null || id == "")
                        {
                            r_r.Log = "找到的nodeid为空，直接开始更新补充。";
                            dt = BuChong(dt, tms, unitB1, i);
                            r_r.Log = "更新补充完成";
                        }
                        else
                        {
                            // r_r.Table maps the node id to the replacement unit code; "" again
                            // stands for no mapping.
                            newunit = r_r.Table[id] + "";
                            r_r.Log = "找到对应的新单位id:" + newunit;
                            if (newunit == null || newunit == "")
                            {
                                r_r.Log = "新单位的对应没有找到，直接开始更新补充。";
                                dt = BuChong(dt, tms, unitB1, i);
                                r_r.Log = "更新补充完成";
                            }
                            else
                            {
                                // Only when both the node and its replacement unit are known is
                                // the source column rewritten; every other path just prefixes the
                                // description.
                                dt = GetNodeBuChong(dt, tms, unitB1, i, id, newunit, rid, r_r);
                            }
                        }
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Looks up the node's name and, if it appears in the unit description, strips that much
        /// text before prefixing and then replaces the source column with newunit. Otherwise it
        /// prefixes the full description and leaves the source column unchanged.
        /// </summary>
        public static DataTable GetNodeBuChong(DataTable dt, string tms, string unitB1, int i, string nodeid, string newunit,string rid, R_R r_r)
        {
            // Calls ToString on the map entry directly, so a node id missing from
            // Nodeid_Nodename_R throws here.
            string nodeH = r_r.Nodeid_Nodename_R[nodeid].ToString();//节点描述
            r_r.Log = "节点描述信息：" + nodeH;

            if (nodeH != "" && unitB1.IndexOf(nodeH) > -1)
            {
                r_r.Log = "单位描述包含节点描述---单位描述：" + unitB1 + ";;;;节点描述：" + nodeH;
                // Removes the first nodeH.Length characters wherever the match was found. For
                // example, unitB1 "XYZOffice" with nodeH "XYZ" becomes "Office", which strips the
                // node name only when it occurs at the start.
                unitB1 = unitB1.Substring(nodeH.Length);
                dt = BuChong(dt, tms, unitB1, i);
                r_r.Log = "单位描述非节点部分并更新！";
                dt.Rows[i][rid] = newunit;
                r_r.Log = "更新"+rid+"为新的单位信息：" + newunit;
            }
            else
            {
                r_r.Log = "单位描述不包含节点描述---单位描述：" + unitB1 + ";;;;节点描述：" + nodeH;
                dt = BuChong(dt, tms, unitB1, i);
                r_r.Log = "直接更新补充信息集：" + tms + "--" + unitB1;
            }
            return dt;
        }
        /// <summary>
        /// Prepends unitB1 to the current value of column tms in row i. Nothing happens when either
        /// the column name or the text is empty.
        /// </summary>
        public static DataTable BuChong(DataTable dt, string tms, string unitB1, int i)
        {
            if (tms == "" || unitB1 == "")
            {
                return dt;
            }
            // A DBNull cell concatenates as empty text, so "Office" + DBNull gives "Office".
            // Repeated calls for the same row stack prefixes.
            dt.Rows[i][tms] = unitB1 + dt.Rows[i][tms];

            return dt;
        }
        /// <summary>
        /// Returns the dmcpt description of the zb02 row whose dmcod equals unit, or "" when the
        /// unit is empty or no row matches.
        /// </summary>
        public static string GetUnitB1(string unit)
        {
            if (unit == "")
                return "";
            string sql = "select dmcpt from zb02 where dmcod='" + EscapeSql(unit) + "'";
            // The same query is executed twice, once to test for rows and once to read the first
            // column of the first row.
            return (DataSource.ExecuteQuery(sql).Rows.Count == 0) ? "" : DataSource.ExecuteQuery(sql).Rows[0][0].ToString();
        }

        /// <summary>
        /// Builds the same query as the three-argument GetInfDetails but runs it on a connection
        /// picked by strDbType instead of the default source.
        /// </summary>
        public static DataTable GetInfDetails(string tblcod, string X00, string idd, string strDbType)
        {
            string str = "";
            string xx = "";

            #region 2012年6月14日23:13:26增加修改
            bool isIDcol = true;
            isIDcol = IsSingleRecord(tblcod);

            string sortStr = "";
            if (!isIDcol)
            {
                //该记录有id字段
                sortStr = " order by id asc";
            }
            #endregion

            if (idd == "" || idd == null)
            {
                str = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                str = idd;
            }

            if (X00.ToUpper() == "A00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (" + str + ")"+sortStr ;
            }
            else if (X00.ToUpper() == "D00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  partymana_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else if (X00.ToUpper() == "B00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  zb02_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else
            {
                throw new Exception("GetInfDetails方法少X00参数");
            }
            SqlConnection sc=null;
            // "qy" and any unrecognised value use app setting DBConStrQY. For "sg", "gzw" and
            // "Remote", an entry in Constant.s_ConstantHashtable (keys DBCONSTRSG, DBCONSTRGZW,
            // DBCONSTRRemote) takes precedence over the matching app setting.
            switch (strDbType)
            {
                case ("qy"):
                    sc = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    break;
                case ("sg"):
                    if (Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        sc = new SqlConnection(Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                    else
                        sc = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                    break;
                case ("gzw"):
                    if (Constant.s_ConstantHashtable.Contains("DBCONSTRGZW"))                       
                        sc = new SqlConnection(Constant.s_ConstantHashtable["DBCONSTRGZW"].ToString());
                    else
                        sc = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);

                    break;
                case ("Remote"):
                    if (Constant.s_ConstantHashtable.Contains("DBCONSTRRemote"))
                        sc = new SqlConnection(Constant.s_ConstantHashtable["DBCONSTRRemote"].ToString());
                    else
                        sc = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                    break;
                default:
                    sc = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    break;
            }
            // The new, unopened connection is handed to DataSource.ExecuteQuery together with the
            // query text.
            MyDataTable myDataTable = new MyDataTable(DataSource.ExecuteQuery(xx, sc));
            DataTable dtbbb = myDataTable.getdatatable();

            return dtbbb;
        }


        /// <summary>
        /// Loads set rows for mobile-member export. The D00 form differs from GetInfDetails and
        /// expects a join fragment in idd.
        /// </summary>
        public static DataTable GetInfDetailsForLiudong(string tblcod, string X00, string idd)
        {
            string str = "";
            string xx = "";

            if (idd == "" || idd == null)
            {
                str = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                str = idd;
            }

            if (X00.ToUpper() == "A00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (" + str + ")";
            }
            else if (X00.ToUpper() == "D00")
            {
                // idd is spliced verbatim between the table name and the ON clause, so for D00 it
                // must supply the join keyword and the org_D01 table, for example " inner join
                // org_D01".
                xx = " select " + tblcod + ".*     from " + tblcod +
                     str +
                   " on " + tblcod + ".D00 = org_D01.D00";
            }
            else if (X00.ToUpper() == "B00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  zb02_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else
            {
                throw new Exception("GetInfDetails方法少X00参数");
            }

            MyDataTable myDataTable = new MyDataTable(DataSource.ExecuteQuery(xx));

            return myDataTable.getdatatable();
        }

        /// <summary>
        /// Variant in which, for A00, idd is a trailing SQL clause rather than a list of codes.
        /// </summary>
        public static DataTable GetInfDetailsForDyAll(string tblcod, string X00, string idd)
        {
            string str = (idd == "" || idd == null) ? "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'" : idd;
            string xx = "";

            if (X00.ToUpper() == "A00")
            {
                // Table A01 receives idd directly after its name.
                if (tblcod.Trim().ToUpper() == "A01")
                {
                    xx = "select * from " + tblcod + idd;
                }
                else
                {
                    // Other tables are joined to a01 on a00, so idd may filter on a01 columns.
                    // With select *, the a01 columns are returned as well.
                    xx = "select * from " + tblcod + "  inner join a01 on a01.a00=" + tblcod + ".a00 " + idd;
                }
            }
            else if (X00.ToUpper() == "D00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  partymana_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else if (X00.ToUpper() == "B00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  zb02_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else
            {
                throw new Exception("GetInfDetails方法少X00参数");
            }

            MyDataTable myDataTable = new MyDataTable(DataSource.ExecuteQuery(xx));

            return myDataTable.getdatatable();
        }


        /// <summary>
        /// 获取单位信息，不包括单位人员信息
        /// </summary>
        /// <param name="tblcod">信息集</param>
        /// <param name="X00">限制人员或单位</param>
        /// <param name="idd">限制条件</param>
        /// <returns></returns>
        public static DataTable GetInfDetailsWithoutPerson(string tblcod, string X00, string idd)
        {
            // idd is a quoted list of unit codes, inserted unescaped; an empty value is replaced
            // by a fixed quoted literal.
            string str = "";
            string xx = "";

            if (idd == "" || idd == null)
            {
                str = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                str = idd;
            }

            if (X00.ToUpper() == "A00")
            {
                // For A00, a person qualifies when a01.BJXA0112 is one of the listed units, so the
                // rows follow unit membership rather than person codes.
                xx = "select * from " + tblcod + " where " + X00 + " in ( select distinct a00 from a01 where (a01.BJXA0112 in ("+str+")       ))";
            }
            else if (X00.ToUpper() == "D00")
            {
                // Unlike GetInfDetails, D00 here matches only the listed codes themselves, not
                // their children in partymana_hiber.
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  partymana_hiber where  dmcod in (" + str + ") )";
            }
            else if(X00.ToUpper() == "B00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  zb02_hiber where (dmparentcod in (" + str + ") or dmcod in (" + str + ")))";
            }
            else
            {
                throw new Exception("GetInfDetails方法少X00参数");
            }
          

            MyDataTable myDataTable = new MyDataTable(DataSource.ExecuteQuery(xx));

            return myDataTable.getdatatable();
        }

        /// <summary>
        /// 获取单位信息，不包括单位人员信息
        /// </summary>
        /// <param name="tblcod"></param>
        /// <param name="X00"></param>
        /// <param name="idd"></param>
        /// <returns></returns>
        public static DataTable GetInfDetailsWithoutPersonAll(string tblcod, string X00, string idd,string nodeid)
        {
            // Same as GetInfDetailsWithoutPerson, but the unit set comes from a tree node: every
            // d01 unit linked through d01_node_r to nodeid or to a node for which
            // dbo.IsParentChildNode(nodeid, NodeID) = 1. idd only feeds str, which neither
            // supported branch reads.
            string str = "";
            string xx = "";

            if (idd == "" || idd == null)
            {
                str = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                str = idd;
            }

            if (X00.ToUpper() == "A00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in ( select distinct a00 from a01 where (a01.BJXA0112 in (select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00 where ( d01_node_r.nodeid='" + EscapeSql(nodeid) + "' or dbo.IsParentChildNode('" + EscapeSql(nodeid) + "' ,d01_node_r.NodeID) = 1))       ))";
            }
            else if (X00.ToUpper() == "D00")
            {
                xx = "select * from " + tblcod + " where " + X00 + " in (select distinct dmcod from  partymana_hiber where  dmcod in (select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00 where ( d01_node_r.nodeid='" + EscapeSql(nodeid) + "' or dbo.IsParentChildNode('" + EscapeSql(nodeid) + "' ,d01_node_r.NodeID) = 1)) )";
            }
            else if (X00.ToUpper() == "B00")
            {
                // B00 is rejected outright in this variant.
                throw new Exception("贫困党员不能导出单位的信息");
            }
            else
            {
                throw new Exception("GetInfDetails方法少X00参数");
            }

            MyDataTable myDataTable = new MyDataTable(DataSource.ExecuteQuery(xx));

            return myDataTable.getdatatable();
        }

        /// <summary>
        /// 根据模板存放路径获取该批导出包中的信息集定义
        /// </summary>
        /// <param name="ForlderPath">模板存放路径</param>
        /// <param name="Type">A/B/D类</param>
        /// <returns></returns>
        public static string GetInfSetDefineFromBaoAndDatabase(string ForlderPath, string Type)
        {
            // Returns the comma-joined TblCod values that appear both in the package's agent XML
            // and in the database's set list for the group, in the XML's order.
            string returnStr = "";
            //根据数据库查询信息集
            DataTable dtDb = InfsetDefineDao.GetInfSets(Type);
            DataSet ds = new DataSet();
            if (Type == "A")
            {
                ds.ReadXml(ForlderPath + "\\A01Info_Agent.xml", System.Data.XmlReadMode.ReadSchema);
            }
            else if (Type == "B")
            {
                ds.ReadXml(ForlderPath + "\\B01Info_Agent.xml", System.Data.XmlReadMode.ReadSchema);
            }
            else if (Type == "D")
            {
                ds.ReadXml(ForlderPath + "\\D01Info_Agent.xml", System.Data.XmlReadMode.ReadSchema);
            }
            else
            {
                // Any type other than A, B or D falls back to A01Info_Agent.xml.
                ds.ReadXml(ForlderPath + "\\A01Info_Agent.xml", System.Data.XmlReadMode.ReadSchema);
            }             
            // Only the first table read from the XML is examined.
            DataTable dt = ds.Tables[0];
            for (int i = 0; i < dt.Rows.Count;i++ )
            {
                // The package's TblCod is inserted into a DataTable.Select filter between quotes,
                // so a code containing a quote would break the filter expression.
                if (dtDb.Select("TblCod='" + dt.Rows[i]["TblCod"].ToString() + "'").Length > 0)//检查有没有
                {
                    returnStr = returnStr + dt.Rows[i]["TblCod"].ToString() + ",";
                }
            }
            returnStr=CommonsMethod.GetLastSignDelete(returnStr, ",");
            return returnStr;

        }
    }

    /// <summary>
    /// 录入表定义类
    /// </summary>
    public class InfsetDefine
    {
        /// <summary>
        /// The backing fields are filled by Init from one s_infsetdefine row and start at their
        /// defaults until then.
        /// </summary>
        private string tblCod;//录入表代码

        public string TblCod
        {
            get { return tblCod; }
            set { tblCod = value; }
        }
        private bool isSingleTable;//是否为单例表

        public bool IsSingleTable
        {
            get { return isSingleTable; }
            set { isSingleTable = value; }
        }
        private string grpCod;//所属分组

        public string GrpCod
        {
            get { return grpCod; }
            set { grpCod = value; }
        }
        private string tblDsc;//表描述

        public string TblDsc
        {
            get { return tblDsc; }
            set { tblDsc = value; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="tblcod">表代码</param>
        public InfsetDefine(string tblcod)
        {
            // Construction always queries the database through Init, and it throws for a null or
            // empty code.
            tblCod = tblcod;
            Init();
        }

        /// <summary>
        /// 执行初始化
        /// </summary>
        public void Init()
        {
            // When no row matches, Init returns quietly and leaves IsSingleTable false and GrpCod
            // and TblDsc null, while TblCod keeps the passed value.
            if (tblCod != null && tblCod != "")
            {
                DataTable h = DataSource.ExecuteQuery("select * from s_infsetdefine where tblcod='" + InfsetDefineDao.EscapeSql(tblCod) + "'");
                if (h.Rows.Count > 0)
                {
                    tblCod = h.Rows[0]["TblCod"].ToString();
                    // The value is converted through its string form, so only "True" or "False"
                    // text parses; a NULL flag becomes "" and throws FormatException.
                    isSingleTable = Convert.ToBoolean(h.Rows[0]["IsSingleRecord"].ToString());
                    grpCod = h.Rows[0]["GrpCod"].ToString();
                    tblDsc = h.Rows[0]["TableDsc"].ToString();

                }


            }
            else
            {
                throw new Exception("找不到信息集在s_infsetdefine表中的信息: " + tblCod);
            }
        }
    }
}
