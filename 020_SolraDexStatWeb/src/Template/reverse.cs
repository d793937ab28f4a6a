/*
 * Produces the SQL text for reverse lookups on report cells. GenSQL, GenSQL5 and GenCmpSQL read a
 * stored query from a lookup table and replace @UID, @NODEID, @StartDate and @EndDate with quoted
 * literals. GenSQL2 instead builds a SELECT from template metadata. It takes the template's main
 * table, parses "inner join" clauses from STAT_RPTJOINTBL and STAT_RPTRCDFN rows into a table list
 * and a condition list, and joins them into a comma-separated FROM with an ANDed WHERE. Each call
 * that replaces statData also sets the period dates used for its placeholders. Most lookups that
 * find no row return the empty string.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections.Generic;
using System.Text;

using SolraDex.Stat.Web.StringExtend;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Template
{
    /// <summary>
    /// 反向取数，根据统计业务实体来动态生成sql语句
    /// 修改为三个查两张表的版本 20090428
    /// 修改为主表+条件sql+范围取数的版本，即sql5一次查询 20090703
    /// </summary>
    public class Reverse
    {
        /// <summary>
        /// Replaced by GenSQL, GenSQL5, GenSQL2 and the long-CmpTid branch of GenCmpSQL; its
        /// StartTime and EndTime fill the date placeholders.
        /// </summary>
        private StatData statData;
        
        #region 根据模板和单元格生成统计单元格反向取数的sql
        /// <summary>
        /// 根据模板、表格、行、列 组织反向查询sql
        /// </summary>
        /// <param name="uID">教育单位id</param>
        /// <param name="cID">节点id</param>
        /// <param name="tID">模板id</param>
        /// <param name="rowID">行id</param>
        /// <param name="colID">列id</param>
        /// <returns></returns>
        public string GenSQL(string uID, string cID, string tID, string pID, string rowID, string colID)
        {
            statData = new StatData(uID, cID, tID, pID);

            //查询出来该单元格的反向sql
            string sql1 = @"select * from stat_rptcellsql where tid='{0}' and rowid='{1}' and colid='{2}'";
            sql1 = string.Format(sql1, EscapeSql(tID), EscapeSql(rowID), EscapeSql(colID));
            DataTable dtGSql = DataSource.ExecuteQuery(sql1);
            // Only the first matching row is used when several exist.
            if (dtGSql.Rows.Count == 0) return string.Empty;
            
            //替换传入参数的sql模板的值,; 
            sql1 = dtGSql.Rows[0]["SQL2"].ToString();

            // Each value is wrapped in single quotes, so the stored SQL must use the bare
            // placeholders, not quoted ones.
            sql1 = sql1.ReplaceCaseInsensitive("@UID", "'" + EscapeSql(uID) + "'");
            sql1 = sql1.ReplaceCaseInsensitive("@StartDate", "'" + statData.StartTime.ToString() + "'");
            sql1 = sql1.ReplaceCaseInsensitive("@EndDate", "'" + statData.EndTime.ToString() + "'");

            return sql1;
        }

        public string GenSQL5(string uID, string cID, string tID, string pID, string relRid,string rowID, string colID)
        {
            statData = new StatData(uID, cID, tID, pID);

            //查询出来该单元格的反向sql
            string sql1 = @"select * from stat_rptcellsql where tid='{0}' and relRid='{1}' and rowid='{2}' and colid='{3}'";
            sql1 = string.Format(sql1, EscapeSql(tID), EscapeSql(relRid), EscapeSql(rowID), EscapeSql(colID));
            DataTable dtGSql = DataSource.ExecuteQuery(sql1);
            if (dtGSql.Rows.Count == 0) return string.Empty;

            //获得统部nodeid
            string sql2 = "SELECT TOP 1 NodeId FROM Stat_RptUnits_Periods_R WHERE Uid='{0}'";
            sql2 = string.Format(sql2, EscapeSql(uID));
            // string.Concat turns a null scalar into "", so a uid with no period row makes @NODEID
            // become ''.
            string NodeId_EduBureau = string.Concat(DataSource.ExecuteScalar(sql2));
            
            //替换传入参数的sql模板的值,; 
            sql1 = dtGSql.Rows[0]["SQL5"].ToString();

            sql1 = sql1.ReplaceCaseInsensitive("@UID", "'" + EscapeSql(uID) + "'");
            sql1 = sql1.ReplaceCaseInsensitive("@NODEID", "'" + EscapeSql(NodeId_EduBureau) + "'");
            sql1 = sql1.ReplaceCaseInsensitive("@StartDate", "'" + statData.StartTime.ToString() + "'");
            sql1 = sql1.ReplaceCaseInsensitive("@EndDate", "'" + statData.EndTime.ToString() + "'");

            return sql1;
        }

        /// <summary>
        /// 获取校际比较sql
        /// </summary>
        /// <param name="uID"></param>
        /// <param name="ID">Stat_RptCellCmpSQL表的Id</param>
        /// <returns></returns>
        public string GenCmpSQL(string uID, string ID)
        {
            // Only the unit's first period row is read, and only its Pid; with no row the method
            // returns "" before touching the comparison table.
            string sql1 = "select TOP 1 * from Stat_RptUnits_Periods_R WHERE uid='{0}'";
            sql1 = string.Format(sql1, EscapeSql(uID));
            DataTable dt = DataSource.ExecuteQuery(sql1);
            string cId = "00000000-0000-0000-0000-000000000000";
            string pID = "00000000-0000-0000-0000-000000000000";

            if (dt.Rows.Count == 0)
                return string.Empty;

            pID = dt.Rows[0]["Pid"].ToString();

            //查询出来该单元格的反向sql
            sql1 = @"SELECT * FROM dbo.Stat_RptCellCmpSQL WHERE id='{0}'";
            sql1 = string.Format(sql1, EscapeSql(ID));
            dt = DataSource.ExecuteQuery(sql1);
            if (dt.Rows.Count == 0) return string.Empty;
            
            //替换传入参数的sql模板的值,; 
            string sql = "";
            sql = "" + dt.Rows[0]["SQL"];
            // The whole stored query is lowercased, including any string literals it contains.
            sql = sql.ToLower();

            string CmpTid = "" + dt.Rows[0]["CmpTid"];
            // Read from the session of the current request, so this method needs an HttpContext
            // with session; a missing value becomes "".
            string nodeId_EduBureau = "" + System.Web.HttpContext.Current.Session["NODE_ID"];

            // A 36-character CmpTid is treated as a template id. Its catalog Cid and the unit's
            // Pid build a StatData for the date placeholders. Shorter values skip the dates.
            if (CmpTid.Length >= 36)
            {
                // Finds the catalog of the compared template through its group; no row means "" is
                // returned.
                sql1 = @"SELECT TOP 1 Stat_RptGroupsCatalog_R.Cid FROM dbo.Stat_RptTemplates INNER JOIN dbo.Stat_RptGroupsCatalog_R ON dbo.Stat_RptTemplates.Gid = dbo.Stat_RptGroupsCatalog_R.Gid
                    WHERE tid='{0}'";
                sql1 = string.Format(sql1, EscapeSql(CmpTid));
                dt = DataSource.ExecuteQuery(sql1);
                if (dt.Rows.Count == 0) return string.Empty;

                cId = dt.Rows[0]["Cid"].ToString();
                statData = new StatData(uID, cId, CmpTid, pID);

                //注意：@统部NodeId这个端口目前只有对比查询使用，如果后续报表查询也要用到这个端口，必须修改
                sql = sql.ReplaceCaseInsensitive("@UID", "'" + EscapeSql(uID) + "'");
                sql = sql.ReplaceCaseInsensitive("@NODEID", "'" + EscapeSql(nodeId_EduBureau) + "'");
                sql = sql.ReplaceCaseInsensitive( "@StartDate", "'" + statData.StartTime.ToString() + "'");
                sql = sql.ReplaceCaseInsensitive("@EndDate", "'" + statData.EndTime.ToString() + "'");
            }
            else
            {
                // Only the unit and node placeholders are filled here; any date placeholders stay
                // in the text as written.
                sql = sql.ReplaceCaseInsensitive("@UID", "'" + EscapeSql(uID) + "'");
                sql = sql.ReplaceCaseInsensitive("@NODEID", "'" + EscapeSql(nodeId_EduBureau) + "'");
            }
            
            return sql;
        }

        public string GenSQL2(string uID, string cID, string tID, string pID, string rowID, string colID)
        {
            //得到查询时间段
            statData = new StatData(uID, cID, tID, pID);

            //查询出来该模板的主表和连接字段
            //查询打出来表连接的表和join条件

            Stat_RptTemplatesDAO dao_Stat_RptTemplates = new Stat_RptTemplatesDAO();
            // The main table and column of this template drive the FROM list and the selected
            // column below.
            Stat_RptTemplates eStat_RptTemplates = dao_Stat_RptTemplates.GetStat_RptTemplates(tID);

            string sql = string.Empty;

            //定义用于组织统计报表查询sql的list
            List<string> listTableName = new List<string>();
            // Added first so the main table always leads the FROM list.
            listTableName.Add(eStat_RptTemplates.MainTable);

            List<string> listCondition = new List<string>();

            //获取单元格所属单位范围类型
            sql = string.Format("SELECT * FROM STAT_RPTUNITREL WHERE UID='{0}'", EscapeSql(uID));
            DataTable dtRptUnitRel = DataSource.ExecuteQuery(sql);

            //从主表模板定义里获取联接字符
            if (string.IsNullOrEmpty(string.Concat(eStat_RptTemplates.JoinId, string.Empty)) == false)
            {
                // The template's own join string supplies tables and equality conditions shared by
                // every cell.
                sql = string.Format("SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID='{0}'", EscapeSql(string.Concat(eStat_RptTemplates.JoinId)));
                string JoinStr = string.Concat(DataSource.ExecuteScalar(sql),string.Empty);
                SplitJoinstrIntoTablenameListAndConditionList(JoinStr, listTableName, listCondition);
            }

            //获取报表上下文模板定义条件
            sql = string.Format("SELECT * FROM STAT_RPTRCDFN WHERE TID='{0}'", EscapeSql(tID));
            // All context rows for the template are loaded once and then filtered in memory with
            // DataTable.Select.
            DataTable dtRptRcDfn = DataSource.ExecuteQuery(sql);
            //查询打出rowID和colID都等于0的，报表上下文条件
            DataRow[] drsRowIdColIdBothZero = dtRptRcDfn.Select(@"RowId=0 and ColId=0");
            // Rows with RowId 0 and ColId 0 apply to the whole template; blank condition strings
            // are skipped.
            foreach (DataRow dr in drsRowIdColIdBothZero)
            {
                string strCdtStr = string.Concat(dr["CdtStr"], string.Empty);

                if (string.IsNullOrEmpty(strCdtStr.Trim()))
                {
                    continue;
                }

                //替换字符指引,上下文默认取上一个会计年度
                strCdtStr = strCdtStr.ReplaceCaseInsensitive("`StartDate()`", "'" + statData.StartTime.ToString() + "'");
                strCdtStr = strCdtStr.ReplaceCaseInsensitive("`EndDate()`", "'" + statData.EndTime.ToString() + "'");
                
                // The template-wide condition goes in before its join string, so the conditions
                // keep that order in the WHERE clause.
                listCondition.Add(strCdtStr);

                string strJoinStr = string.Concat(dr["JoinStr"], string.Empty);
                SplitJoinstrIntoTablenameListAndConditionList(strJoinStr, listTableName, listCondition);
            }

            //获取行列key对应的上下文定义
            string condition_rowIdColId = "(RowId='{0}' AND ColId='{1}') OR (RowId='{0}' AND ColId='0') OR (RowId='0' AND ColId='{1}')";
            // For rowID "3" and colID "5" this keeps rows (3,5), (3,0) and (0,5); template-wide
            // (0,0) rows are excluded unless an argument is "0".
            condition_rowIdColId= string.Format(condition_rowIdColId, EscapeSql(rowID), EscapeSql(colID));
            DataRow[] drsRowIdColId = dtRptRcDfn.Select(condition_rowIdColId);

            //定义用于保存每个单元格自己的tablename和condigion的list
            List<string> listTableName_internal = new List<string>();
            // Copies the shared lists so cell-specific tables and conditions are added to separate
            // lists.
            Concat(listTableName_internal, listTableName);
            List<string> listCondition_internal = new List<string>();
            Concat(listCondition_internal, listCondition);

            // For each matching row the date tokens are filled in, the condition is added, and its
            // inline join string and any JoinID join string are parsed into the cell's lists.
            for (int i = 0; i < drsRowIdColId.Length; i++)
            {
                DataRow dr = drsRowIdColId[i];

                string sCdtStr = string.Concat(dr["CdtStr"], string.Empty);

                if (string.IsNullOrEmpty(sCdtStr.Trim()))
                {
                    continue;
                }

                //替换字符指引,取上一个会计年度
                sCdtStr = sCdtStr.ReplaceCaseInsensitive("`StartDate()`", "'" + statData.StartTime.ToString() + "'");
                sCdtStr = sCdtStr.ReplaceCaseInsensitive("`EndDate()`", "'" + statData.EndTime.ToString() + "'");
                listCondition_internal.Add(sCdtStr);

                string JoinStr = string.Concat(dr["JoinStr"], string.Empty);
                SplitJoinstrIntoTablenameListAndConditionList(JoinStr, listTableName_internal, listCondition_internal);

                string JoinID = string.Concat(dr["JoinID"], string.Empty);
                if (string.IsNullOrEmpty(JoinID) == false)
                {
                    sql = string.Format("SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID='{0}'", EscapeSql(JoinID));
                    JoinStr = string.Concat(DataSource.ExecuteScalar(sql), string.Empty);
                    SplitJoinstrIntoTablenameListAndConditionList(JoinStr, listTableName_internal, listCondition_internal);
                }
            }

            //拼凑字符，组织统计查询sql
            StringBuilder sb = new StringBuilder();

            // Tables are comma-joined and conditions are ANDed, which makes every join an inner
            // join in the WHERE clause. If there are no conditions, the WHERE clause is left out.
            sql = "SELECT {0}.{1} FROM ";
            // With main table SCHOOL and column ID this starts "SELECT SCHOOL.ID FROM ".
            sql = string.Format(sql, eStat_RptTemplates.MainTable, eStat_RptTemplates.MainColumn);
            sb.Append(sql);

            sb.Append(Join(listTableName_internal, ","));
            if (listCondition_internal.Count > 0)
            {
                sb.Append(" WHERE ");
                sb.Append(JoinWithAnd(listCondition_internal));
            }

            // E.g. tables [SCHOOL, T_B] and conditions [a, b] give "SELECT SCHOOL.ID FROM
            // SCHOOL,T_B WHERE (a) AND (b)".
            sql = sb.ToString();
            
            return sql;
        }

        /// <summary>
        /// 转义sql字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes; null passes through and string.Format then renders it as
            // empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// A linear, ordinal, case-insensitive scan, so "t_a" and "T_A" count as the same table.
        /// </summary>
        private static bool ContainsIgnoreCase(List<string> list, string value)
        {
            foreach (string item in list)
            {
                if (string.Equals(item, value, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 把listStringSource和listStringTarget合并，放在listStringTarget里边
        /// </summary>
        /// <param name="listStringTarget"></param>
        /// <param name="listStringSource"></param>
        void Concat(List<string> listStringTarget, List<string> listStringSource)
        {
            // The source items are appended after the target's existing items, in order.
            string[] listString = listStringSource.ToArray();
            listStringTarget.AddRange(listString);
        }

        /// <summary>
        /// 根据spliter组装字符串
        /// </summary>
        /// <param name="listString"></param>
        /// <param name="spliter"></param>
        /// <returns></returns>
        string Join(List<string> listString, string spliter)
        {
            // The separator goes only between items: ["A","B","C"] with "," gives "A,B,C", and an
            // empty list gives "".
            StringBuilder sb = new StringBuilder();
            int listStringLength = listString.Count;
            int listStringLength2 = listStringLength - 1;
            for (int i = 0; i < listStringLength; i++)
            {
                sb.Append(listString[i]);
                if (i < listStringLength2)
                {
                    sb.Append(spliter);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// An empty list gives "", which is why GenSQL2 checks the count before writing WHERE.
        /// </summary>
        string JoinWithAnd(List<string> listString)
        {
            StringBuilder sb = new StringBuilder();
            int listStringLength = listString.Count;
            for (int i = 0; i < listStringLength; i++)
            {
                if (i == 0)
                {
                    // Every condition, the first included, is wrapped in parentheses so an OR
                    // inside it does not bind across the following ANDs.
                    sb.Append(string.Format("({0})", listString[i]));
                }
                else
                {
                    sb.Append(string.Format(" AND ({0})", listString[i]));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 匹配字符串正则表达式，将表名和条件分别放入不同的list中
        /// </summary>
        /// <param name="joinStr"></param>
        /// <returns></returns>
        void SplitJoinstrIntoTablenameListAndConditionList(string joinStr, List<string> listTableName, List<string> listCondition)
        {
            // Empty or whitespace join strings add nothing; callers pass values through
            // string.Concat so the string is not null here.
            if (string.IsNullOrEmpty(joinStr.Trim()))
            {
                return;
            }

            //去掉DBO前缀
            joinStr = Regex.Replace(joinStr, @"dbo.", string.Empty, RegexOptions.IgnoreCase);
            
            //找出联接表名
            string patternJoinstr2 = @"inner join +(\w+) +on +(\w+\.\w+ *= *\w+\.\w+)";
            // Only "inner join NAME on X.Y = Z.W" forms with single-word names match. Other join
            // forms and compound ON clauses add nothing to the lists.
            MatchCollection mcsJoinstr2 = Regex.Matches(joinStr, patternJoinstr2,
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
            
            //查询出match对象，其包含表名和条件
            foreach (Match match in mcsJoinstr2)
            {
                // Matches are uppercased before being split. The table and condition names stored
                // are uppercase; duplicate table checks ignore case, while condition checks are
                // case-sensitive against those uppercase values.
                string joinstr3 = match.Value.ToUpper();
                
                //匹配分解表名
                string tablename = Regex.Replace(joinstr3, patternJoinstr2, "$1", RegexOptions.IgnoreCase);

                //匹配分解条件
                string condition = Regex.Replace(joinstr3, patternJoinstr2, "$2", RegexOptions.IgnoreCase);

                // E.g. "INNER JOIN T_B ON T_A.ID = T_B.AID" gives table "T_B" and condition
                // "T_A.ID = T_B.AID".
                if (ContainsIgnoreCase(listTableName, tablename) == false)
                {
                    listTableName.Add(tablename);
                }

                if (listCondition.Contains(condition) == false)
                {
                    listCondition.Add(condition);
                }

                //匹配出条件中的各个表名
                string patternCondition = @"(\w+)\.";
                // Every "name." prefix in the condition is taken as a table name, so T_A above is
                // added to the FROM list even if no join names it.
                MatchCollection mcs903 = Regex.Matches(condition, patternCondition, RegexOptions.IgnoreCase);
                foreach (Match match2 in mcs903)
                {
                    string t903 = match2.Value;

                    // Drops the trailing dot so only the bare table name is compared and stored.
                    tablename = Regex.Replace(t903, patternCondition, "$1");
                    
                    if (ContainsIgnoreCase(listTableName, tablename) == false)
                    {
                        listTableName.Add(tablename);
                    }
                }
            }
        }
        #endregion
    }
}
