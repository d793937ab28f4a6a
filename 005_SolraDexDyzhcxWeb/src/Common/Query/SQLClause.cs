/*
 * Holds the parts of a query (select field, main table, joins, where, order, group) and builds SQL
 * text from them. SqlClause joins the parts into one DISTINCT select. The GetJoinString overloads
 * build LEFT JOIN text from the link condition between two tables in s_TableLinkInf. The list
 * overload composes a join chain for several tables, using each table's group code from
 * s_InfsetDefine. Values placed in SQL literals pass through EscapeSql; the clause parts
 * themselves are inserted as given.
 */
using System;
using System.Collections;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    /// <summary>
    /// 〈简述〉SQL语句生成类
    /// 〈详细描述〉具体SQLClause属性和用法
    /// SQLClause.SelectClause     查询语句中的字段集
    /// SQLClause.FromClause       查询语句中的主表名（表库代码）
    /// SQLClause.WhereClause      查询语句中的where子句
    /// SQLClause.JoinClause       查询语句中的连接表达式 格式Left Join GB53 On A36.A3604B=GB53.dmcod ...
    /// SQLClause.TemplateSQL      查询语句模板
    /// SQLClause.WhereItem        查询语句模板中的条件表达式集合（包含PreWhereSql,Code,Sign,Caption,PostWhereSql）
    /// SQLClause.JoinItem         查询语句模板中涉及到的集合包含在SQLClause.FromClause的表库代码列表
    /// </summary>
    public class SQLClause
    {
        /// <summary>
        /// TemplateSQLClause declares IList fields of the same names and fills those instead, so
        /// these arrays stay null when read through a SQLClause reference unless they are set
        /// directly.
        /// </summary>
        private string[] whereItem;
        private string[] joinItem;
        private string selectClause = "";
        private string fromClause = "";
        private string whereClause = "";
        private string joinClause = "";
        private string templateSQL = "";
        private string orderClause = "";
        private string groupId = "";
        public SQLClause()
        {
        }
        /// <summary>
        /// 查询语句中的字段集
        /// </summary>
        public string SelectClause
        {
            get { return selectClause; }
            set { selectClause = value; }
        }
        /// <summary>
        /// 查询语句中的主表名（表库代码）
        /// </summary>
        public string FromClause
        {
            get { return fromClause; }
            set { fromClause = value; }
        }
        /// <summary>
        /// 查询语句中的where子句
        /// </summary>
        public string WhereClause
        {
            get { return whereClause; }
            set { whereClause = value; }
        }
        /// <summary>
        /// 查询语句中的连接表达式 格式Left Join GB53 On A36.A3604B=GB53.dmcod 
        /// </summary>
        public string JoinClause
        {
            get { return joinClause; }
            set { joinClause = value; }
        }
        /// <summary>
        /// 查询语句模板
        /// </summary>
        public string TemplateSQL
        {
            get { return templateSQL; }
            set { templateSQL = value; }
        }
        /// <summary>
        /// 查询语句模板中的条件表达式集合（包含PreWhereSql,Code,Sign,Caption,PostWhereSql）
        /// </summary>
        public string[] WhereItem
        {
            get { return whereItem; }
            set { whereItem = value; }
        }
        /// <summary>
        /// 查询语句模板中涉及到的集合包含在SQLClause.FromClause的表库代码列表
        /// </summary>
        public string[] JoinItem
        {
            get { return joinItem; }
            set { joinItem = value; }
        }
        public string OrderClause
        {
            get { return orderClause; }
            set { orderClause = value; }
        }
        public string GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        protected static string EscapeSql(string value)
        {
            // Doubles each single quote, so a'b becomes a''b; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// SQL语句生成函数
        /// </summary>
        public string SqlClause()
        {
            string sqltring = "";
            // Example: FromClause "A01", SelectClause "A00", an empty JoinClause and WhereClause
            // "x=1" give " select  distinct A01.A00 from A01  where x=1". WhereClause is inserted
            // without a check, so it must not be empty.
            sqltring = " select  distinct " + this.fromClause + "." + this.selectClause + " from " + this.fromClause + " " + this.joinClause + " where " + this.whereClause;
            return sqltring;
        }
        /// <summary>
        /// 生成Join子句
        /// </summary>
        public string GetJoinString(string desTbl)
        {
            string sqltring = "";
            // The "" prefix turns a null scalar into "", so a missing link row yields an empty
            // string instead of a join.
            string cond = "" + DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + EscapeSql(FromClause) + "' and destbl='" + EscapeSql(desTbl) + "'");
            if (cond != "")
            {
                sqltring = " left JOIN " + desTbl + " ON " + cond;
            }
            return sqltring;
        }
        /// <summary>
        /// 生成Join子句 静态函数
        /// </summary>
        public static string GetJoinString(string srcTbl, string desTbl)
        {
            string sqltring = "";
            string cond = "" + DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + EscapeSql(srcTbl) + "' and destbl='" + EscapeSql(desTbl) + "'");
            if (cond != "")
            {
                sqltring = " left JOIN " + desTbl + " ON " + cond;
            }
            return sqltring;
        }
        /// <summary>
        /// 生成Join子句 静态函数
        /// </summary>
        /// <param name="srcTbl">SQL语句中的主表</param>
        /// <param name="desTbl">需要连接的表</param>
        /// <param name="JoinStr">Join子句</param>

        public static string GetJoinString(string srcTbl, string desTbl, string JoinStr)
        {
            string sqltring = "";
            // Looks for desTbl in JoinStr as a space-delimited word or in brackets. It returns
            // JoinStr with the new join appended, but returns an empty string when the table is
            // already present or has no link row, so callers must keep their own JoinStr in that
            // case.
            if (JoinStr.IndexOf(" " + desTbl + " ") < 0 && JoinStr.IndexOf(" [" + desTbl + "] ") < 0)
            {
                string cond = "" + DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + EscapeSql(srcTbl) + "' and destbl='" + EscapeSql(desTbl) + "'");
                if (cond != "")
                {
                    sqltring = JoinStr + " left JOIN " + desTbl + " ON " + cond + "";
                }
            }
            return sqltring;
        }
        /// <summary>
        /// 生成Join子句 静态函数
        /// </summary>
        /// <param name="MainTable">SQL语句中的主表</param>
        /// <param name="ArrTable">包含在From子句中的表库代码列表</param>
        /// <param name="isSingleRow">是否单行登记</param>
        public static string GetJoinString(string MainTable, IList ArrTable, bool isSingleRow)
        {
            const string joinType = "left";
            // Table names are upper-cased here and in the loop so that comparisons ignore case.
            MainTable = MainTable.ToUpper();

            // ArrGrp is the main table's group code. From it, ArrGrpFront (group plus "01") is the
            // group's first table and ArrGrpEnd (group plus "00") is the column linking that table
            // to the main table. Example: main table "A36" in group "A" gives front "A01" and key
            // "A00".
            string ArrGrp = "" + DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + EscapeSql(MainTable) + "' ");
            ArrGrp = ArrGrp.ToUpper();
            // Three pieces are built: subJoin links the main table to its group's first table,
            // ArrGrpJoin bridges groups A and B through A02, and SortJoin joins each further table
            // to its own group's first table.
            string subJoin = "";
            string ArrGrpJoin = "";
            string ArrGrpFront = ArrGrp + "01";
            string ArrGrpEnd = ArrGrp + "00";
            string join = " " + joinType + " join ";
            string SortJoin = "";

            string subTable;
            string subGrp;
            //单行登记
            string IsSingleA02A0226 = " and A02.A0226='1'";
            // The A02 joins filter on A0226='1' normally and on A0299='1' in single-row mode.
            if (isSingleRow)
            {
                IsSingleA02A0226 = " and A02.A0299='1'";
            }

            foreach (string gr in ArrTable)
            {
                subTable = gr.ToUpper();
                // Empty names and the main table itself are skipped.
                if (subTable == "") continue;
                if (subTable == MainTable) continue;
                subGrp = "" + DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + EscapeSql(subTable) + "' ");
                subGrp = subGrp.ToUpper();

                if (subGrp == ArrGrp)
                {
                    // Added once, and not when the main table already is the group's first table.
                    if (subJoin == ""&& ArrGrpFront != MainTable)//如果连接表是可登记表的组首表则不要
                    {

                        subJoin = join + " " + ArrGrpFront + " on " + MainTable + "." + ArrGrpEnd + "=" + ArrGrpFront + "." + ArrGrpEnd + " ";//--新增的组首表为第一优先
                    }

                }
                else
                {
                    // For a table from another group, the first-table join is also added, except
                    // when the main table is A02.
                    if (subJoin == ""&& MainTable != "A02"&& ArrGrpFront != MainTable)
                    {
                        subJoin = join + " " + ArrGrpFront + " on " + MainTable + "." + ArrGrpEnd + "=" + ArrGrpFront + "." + ArrGrpEnd + " "; //--如果主表不是可登记表则将组首表加进来
                    }

                    if (ArrGrpJoin == "")//--只会将第一个非主组的可登记表加入joinSQL中
                    {
                        // Main group A with a group B table: A02 is joined from the group's first
                        // table, then B01 is joined from A02. When the main table is A02 itself,
                        // only the B01 join is added.
                        if (ArrGrp == "A" && subGrp == "B")
                        {
                            if (MainTable != "A02" && subJoin.ToUpper().IndexOf(" A02 ") < 0 && SortJoin.ToUpper().IndexOf(" A02 ") < 0)//人员与职务关系表是否已经存在判断
                            {
                                //人员与职务关系表	
                                ArrGrpJoin = join + " A02 on " + ArrGrpFront + "." + ArrGrpEnd + "=A02." + ArrGrpEnd + IsSingleA02A0226 + " ";
                            }
                            // When A02 was already joined in SortJoin, the B01 join follows it there
                            // so that A02 is bound before B01 refers to it.
                            if (ArrGrpJoin == "" && subJoin.ToUpper().IndexOf(" A02 ") < 0 && SortJoin.ToUpper().IndexOf(" A02 ") >= 0)
                            {
                                SortJoin = SortJoin + " " + join + " B01  on A02.A0201B=B01.B00 ";
                                // A single space marks the bridge as done, so no later table adds
                                // it again.
                                ArrGrpJoin = " ";
                            }
                            else
                            {
                                ArrGrpJoin = ArrGrpJoin + " " + join + " B01  on A02.A0201B=B01.B00 ";
                            }
                        }
                        else if (ArrGrp == "B" && subGrp == "A")//--登记表是职务组，正在登记的表属于人员组
                        {
                            // Main group B with a group A table: A02 is joined on its A0201B
                            // column.
                            ArrGrpJoin = join + " A02 on " + ArrGrpFront + "." + ArrGrpEnd + "=A02.A0201B" + IsSingleA02A0226;
                        }
                    }
                    if (ArrGrp == "B" && subGrp == "A")
                    {
                        //增加A01子码表关联{避免SQL语句报错}

                        if (subTable.ToUpper() != "A02" && ArrGrpJoin.ToUpper().IndexOf(" A01 ") < 0)
                        {
                            ArrGrpJoin = ArrGrpJoin + join + " A01 on A02.A00 = A01.A00 " + IsSingleA02A0226;
                        }
                    }
                }
                // Example: main table A01 and list [A36] of group A give no subJoin, since A01 is
                // the first table. SortJoin becomes " " plus the s_TableLinkInf join from A01 to
                // A36. Tables already present in SortJoin or ArrGrpJoin are skipped.
                if (subTable != subGrp + "01" && SortJoin.ToUpper().IndexOf(" " + subTable + " ") < 0 && ArrGrpJoin.ToUpper().IndexOf(" " + subTable + " ") < 0)//subTable不是组首表且SQL语句中没有此表
                {
                    // --将subTable的连接表达式加到SQL语句的join子句上
                    SortJoin = SortJoin + " " + GetJoinString(subGrp + "01", subTable);
                    // In single-row mode, a table whose isSingleRecord is 0 or false gets
                    // TABLE.TABLE99=1 appended to its join text, unless that text is already
                    // there.
                    if (isSingleRow && SortJoin.IndexOf(subTable + "." + subTable + "99") < 0)
                    {
                        string issingle = "" + DataSource.ExecuteScalar("SELECT isSingleRecord FROM s_InfsetDefine where tblcod ='" + EscapeSql(subTable) + "'");
                        if (issingle == "0" || issingle.ToLower() == "false")
                        {
                            SortJoin = SortJoin + " and " + subTable + "." + subTable + "99=1 ";
                        }
                    }
                }
            }

            #region 拼接连接子句并返回子句
            // Order matters: subJoin binds the group's first table, which ArrGrpJoin and SortJoin
            // refer to, and ArrGrpJoin binds A02 and B01 before SortJoin joins tables from B01.
            string joinstr = "" + subJoin + " " + ArrGrpJoin + " " + SortJoin;
            return joinstr;
            #endregion
        }
    }
}
