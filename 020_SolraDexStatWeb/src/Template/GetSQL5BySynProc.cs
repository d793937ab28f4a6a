/*
 * Builds, for one template id, a table of per-cell query models from the template's stored view
 * text. getView loads that text from Stat_RptTemplates and lowercases it. getFirstSentence pulls
 * out the first select statement that ends in the uid/nodeid where clause. getUnits wraps every
 * delete…if block that mentions count in a unit. GetSql5List then rewrites that first statement
 * once per unit and stores each result under a "tid-relrid-rowid-colid" key. The result table
 * lives on the instance, so repeated calls on one object add to the same table.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using log4net;

using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SolraDex.Stat.Web.Template
{
    /// <summary>
    /// 获取同步过程的数据填充sql数据
    /// </summary>
    public class GetSQL5BySynProc
    {
        //返回结果
        private Hashtable listSql5;
        public GetSQL5BySynProc()
        {
            // Created once per instance and never cleared, so a second GetSql5List call returns
            // the first call's entries plus any new keys.
            listSql5 = new Hashtable();
        }

        //根据模板查询sql
        public Hashtable GetSql5List(string tid)
        {
            //SQL中事实表的名称
            string sql2 = "";

            // Stays empty when the view has no matching first statement; every model then gets
            // only the appended conditions as its MainSql.
            string sqlfirst = "";

            string relrid = "";
            string rowid = "";
            string colid = "";
            string str = "";  //查询条件
            string condition = "";//行、列上下文的过滤条件

            //视图字符串
            string sqlview = getView(tid);
            sqlfirst = getFirstSentence(sqlview);

            //单元格数组
            List<unit> list = getUnits(sqlview);

            for (int i = 0; i < list.Count; i++)
            {
                try
                {
                    relrid = list[i].relrid.ToString();
                    rowid = list[i].rowid.ToString();
                    colid = list[i].colid.ToString();
                    str = list[i].str;
                    string v = string.Format("#stat_templatetemptable{0}", tid);
                    // Pairs the template's temp table with the unit's table name as an alias, e.g.
                    // tid "5" and str "A01" give "#stat_templatetemptable5 a01".
                    string a = string.Format("#stat_templatetemptable{0} {1}", tid, str.ToLower());
                    condition = list[i].condition;

                    string q = "";

                    sql2 = sqlfirst;
                    // Each Replace is plain substring replacement, so every "into" in the
                    // statement is removed, wherever it appears.
                    sql2 = sql2.Replace(v, a)
                    .Replace("[" + a + "]", "")
                    .Replace("into", "");

                    //如果是学校，根据业务视图确定的where是没有与T_SYS_SCHOOL连接查询的默认条件
                    List<string> listSysSchoolConditionString = new CellSql().GetRptTableCondition(tid);
                    // Each non-empty condition is appended as " and (…)"; this relies on the first
                    // statement ending in its where clause, as the getFirstSentence pattern
                    // requires.
                    for (int j = 0; j < listSysSchoolConditionString.Count; j++)
                    {
                        if (string .IsNullOrEmpty (listSysSchoolConditionString[j]) == false)
                        {
                            sql2 = sql2 + " and (" + listSysSchoolConditionString[j] + ")";
                        }
                    }

                    // Compared in upper case, so "a01" and "A01" both give "A00"; any other table
                    // name leaves MainField empty.
                    switch (str.ToUpper())
                    {
                        case "A01":
                            q = "A00";
                            break;
                        case "B01":
                            q = "B00";
                            break;
                        case "D01":
                            q = "D00";
                            break;
                    }

                    SQL5CellModel sc = new SQL5CellModel();
                    sc.MainSql = sql2;
                    sc.MainTable = str;
                    sc.MainField = q;
                    sc.Tid = tid;
                    sc.RelRid = relrid;
                    sc.RowId = rowid;
                    sc.ColId = colid;
                    sc.Condition = condition;

                    // Duplicate keys keep the first model built; later units with the same key are
                    // dropped.
                    string index = string.Format("{0}-{1}-{2}-{3}", tid, relrid, rowid, colid);
                    if (!listSql5.ContainsKey(index))
                    {
                        listSql5.Add(index, sc);
                    }
                }
                catch (Exception e)
                {
                    // A unit that throws is logged and skipped, and the loop goes on with the next
                    // unit.
                    log.Error(e);
                }
            }
            return listSql5;
        }

        /// <summary>
        /// 获取数据库表的sql 视图 sqlView
        /// </summary>
        private static string getView(string tid)
        {
            string sqlview = "";
            try
            {
                // Doubles single quotes so the id stays inside its SQL literal.
                string safeTid = tid == null ? null : tid.Replace("'", "''");
                DataTable dtGSql = DataSource.ExecuteQuery(string.Format("SELECT sqlView FROM Stat_RptTemplates WHERE Tid='{0}'", safeTid));
                if (dtGSql != null && dtGSql.Rows.Count > 0)
                {
                    // Lowercased here, which is why getFirstSentence can match without IgnoreCase;
                    // on no row or an error the result is the empty string.
                    sqlview = dtGSql.Rows[0]["sqlView"].ToString().ToLower();
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            return sqlview;
        }

        /// <summary>
        /// 获取SQL视图的第一条语句
        /// </summary>
        /// <returns></returns>
        private static string getFirstSentence(string sqlview)
        {
            // Requires a CR LF right before "select" and takes everything lazily up to the first
            // where clause of the form "uid = @xxx and a01_node_r.nodeid = @xxxxxx"; only the
            // first match is used.
            string str = "\\r\\n\\s*select[\\s\\S]*?where\\s*uid\\s*=\\s*@[a-zA-Z]{3}\\s*and\\s*a01_node_r.nodeid\\s*=\\s*@[a-zA-Z]{6}";
            MatchCollection ms = Regex.Matches(sqlview, str, RegexOptions.Multiline);
            if (ms.Count > 0)
            {
                return ms[0].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 获取sqlview的单元的数组
        /// </summary>
        /// <param name="sqlview"></param>
        /// <returns></returns>
        private static List<unit> getUnits(string sqlview)
        {
            // Lazily matches from a CR LF followed by "delete" to the nearest "if", so each block
            // stops at its first "if".
            string str = "\\r\\n\\s*delete[\\s\\S]*?if";
            MatchCollection ms = Regex.Matches(sqlview, str, RegexOptions.IgnoreCase);

            System.Collections.Generic.List<unit> units = new List<unit>();
            foreach (Match m in ms)
            {
                try
                {
                    //获取stats_selectRcC特定数的sql语句
                    string u = m.ToString();

                    //不统计数的就不添加到单元数组中
                    if ((u.IndexOf("count") > -1) || (u.IndexOf("COUNT") > -1))
                    {

                        // Only blocks containing "count" become units; the view is already
                        // lowercased, so the upper-case check adds nothing here.
                        unit vv = new unit(u);
                        units.Add(vv);
                    }
                }
                catch (Exception e)
                {
                    // The message is read and discarded, so a block whose unit fails to build is
                    // skipped silently.
                    string s = e.Message.ToString();
                }
            }
            return units;
        }

        /// <summary>
        /// One static logger is shared by all instances and by the static helpers.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(GetSQL5BySynProc));
    }

    /// <summary>
    /// A plain holder for a select list, a join table and an order field, with no behaviour of its
    /// own.
    /// </summary>
    class PostilSelectModel
    {
        public string selectstr
        {
            get;
            set;
        }
        public string jointbl
        {
            get;
            set;
        }
        public string OrderFld
        {
            get;
            set; 
        }
    }
}
