/*
 * Generates per-cell SQL for one report template by parsing the template's stored SQL view with
 * regular expressions and upserting the result into the SQL5 column of Stat_RptCellSQL. The view
 * is loaded and lowercased, its leading select block is cut out, and each "delete … if" block that
 * counts distinct a00, b00 or d00 is parsed into a unit. For every unit the leading block gets an
 * aliased temp table and a SELECT DISTINCT … INTO block is appended from the unit's condition. All
 * per-cell statements are joined into one batch and run once.
 */
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Util;
using System;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web
{
    public class OpProce
    {
        public void OpSpecialstoredprocedure(string tid)
        {
            string s = "";
            string s1 = "";
            // Placeholders: {0} is the generated SQL with quotes already doubled, {1} the escaped
            // tid, {2} to {4} the numeric cell coordinates; an existing cell row only gets SQL5
            // updated, a new row gets empty SQL to SQL4.
            string insertsql = @"
	                IF EXISTS (SELECT  * FROM Stat_RptCellSQL WHERE     Tid = '{1}' AND RelRid = '{2}'  AND RowId = '{3}'  AND ColId = '{4}')
		                BEGIN
		                            UPDATE  Stat_RptCellSQL
                                                SET     SQL5 = '{0}'
                                                WHERE   Tid = '{1}'
                                                        AND RelRid = '{2}'
                                                        AND RowId = '{3}'
                                                        AND ColId = '{4}';
		                end
	                ELSE
		                BEGIN
			                        INSERT INTO dbo.Stat_RptCellSQL (  ID,  Tid,  RelRid, RowId,  ColId, SQL,  SQL1,  SQL2,  SQL3, SQL4, SQL5 )
                                          VALUES( newid(),'{1}', '{2}','{3}','{4}','','','','','', '{0}')
		                END
            ";
            string allsql = "";
            string exe = "";
            string str = "";
            string firstSentence = "";
            string mess = "";
            string Sql2 = "";

            string relrid = "";
            string rowid = "";
            string colid = "";
            string view = getView(tid);
            firstSentence = getFirstSentence(view);
            List<unit> unitList = getUnits(view);
            for (int i = 0; i < unitList.Count; i++)
            {
                relrid = unitList[i].relrid.ToString();
                rowid = unitList[i].rowid.ToString();
                colid = unitList[i].colid.ToString();
                allsql = unitList[i].str;
                string condition = unitList[i].condition;
                // getView lowercased the view, so this lowercase name matches; e.g. tid "7" and
                // unit "a01" turn every "#stat_templatetemptable7" in the leading block into
                // "#stat_templatetemptable7 a01", giving the temp table the alias the generated
                // WHERE expects.
                string report = "#stat_templatetemptable" + tid;
                string _new = "#stat_templatetemptable" + tid + " " + allsql;
                str = firstSentence.Replace(report, _new);//取代第一部分的源表
                mess = getLastSentence(tid, allsql, condition);
                exe = str + ";" + mess;
                // Doubling single quotes lets the generated SQL sit inside the quoted '{0}'
                // literal of the upsert statement.
                Sql2 = exe.Replace("'", "''");
                s1 = string.Format(insertsql, Sql2, Quote(tid), relrid, rowid, colid);
                s = s + s1;
            }
            try
            {
                // When no unit was found the batch is empty and nothing is executed.
                if (s != "")
                    DataSource.ExecuteNonQuery(s);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// 取出报表模板
        /// </summary>
        /// <returns></returns>
        private static string getView(string tid)
        {
            string sql = @"SELECT sqlView FROM Stat_RptTemplates WHERE Tid='{0}'";
            sql = string.Format(sql, Quote(tid));
            DataTable t = DataSource.ExecuteQuery(sql);
            // Rows[0] throws when no template has this tid; lowercasing lets the later patterns
            // and table names be matched in lower case only.
            string strview = t.Rows[0]["sqlView"].ToString().ToLower();
            return strview;
        }
        /// <summary>
        /// 取出第一块sql语句
        /// </summary>
        /// <returns></returns>
        private static string getFirstSentence(string sqlview)
        {
            // Non-greedy, so the match runs from a line break through the first select up to the
            // nearest "where uid=@… and a01_node_r.nodeid=@…" clause; parameter names are matched
            // only by letter count (three and six). m_p1[0] throws when nothing matches.
            string partOne = @"\r\n\s*select[\s\S]*?where\s*uid=@[a-zA-Z]{3}\s*and\s*a01_node_r.nodeid=@[a-zA-Z]{6}";//第一部分，声明部分
            MatchCollection m_p1 = Regex.Matches(sqlview, partOne, RegexOptions.Multiline);
            return m_p1[0].ToString();
        }
        /// <summary>
        /// 取出第三块sql语句
        /// </summary>
        /// <returns></returns>
        private static string getLastSentence(string TID, string mainTable_Source, string sql_Where)
        {
            string str = "";
            // {0} becomes the id column (A00, B00 or D00), {1} the aliased temp table and {2} the
            // where condition captured by the unit.
            string sqlPart3 = @"
                                                SELECT DISTINCT
                                                    CAST({0} AS VARCHAR(36)) AS {0}
                                                INTO     [#Stat_TemplateTable]
                                                FROM     {1}
                                                {2}
                                                ";
            string data_Pid = "";
            string mainTable_Alias = "";
            string mainTable_Source_Full = "";
            //报表取数条件在整个SQL视图的第三部分
            switch (mainTable_Source.ToUpper())
            {
                case "A01":
                    data_Pid = "A00";
                    mainTable_Alias = "a01";
                    mainTable_Source_Full = "#stat_templatetemptable" + TID + " " + mainTable_Alias;
                    break;
                case "B01":
                    data_Pid = "B00";
                    mainTable_Alias = "b01";
                    mainTable_Source_Full = "#stat_templatetemptable" + TID + " " + mainTable_Alias;
                    break;
                case "D01":
                    data_Pid = "D00";
                    mainTable_Alias = "d01";
                    mainTable_Source_Full = "#stat_templatetemptable" + TID + " " + mainTable_Alias;
                    break;
            }
            str = string.Format(sqlPart3, data_Pid, mainTable_Source_Full, sql_Where);
            return str;
        }
        /// <summary>
        /// 取出以"delete"开头、以"if"结尾的部分并存储到一个集合中
        /// </summary>
        private static List<unit> getUnits(string sqlview)
        {
            // Non-greedy, so each match runs from a line break followed by "delete" to the first
            // "if" after it.
            string unitSpanPartern = "\\r\\ndelete[\\s\\S]*?if";
            MatchCollection unitSpanMatch = Regex.Matches(sqlview, unitSpanPartern);
            List<unit> unitList = new List<unit>();
            foreach (Match m in unitSpanMatch)
            {
                try
                {
                    string s = m.ToString();
                    // Only blocks that contain count are parsed; a block without any of the three
                    // count patterns yields a null str and is not added.
                    if (s.IndexOf("count") > -1 || s.IndexOf("COUNT") > -1 )
                    {
                        unit u = new unit(s);
                        if (u.str != null)
                            unitList.Add(u);
                    }
                }
                catch (Exception ex)
                {
                    string s = ex.Message.ToString();
                }
            }
            return unitList;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string Quote(string value)
        {
            // Doubling single quotes keeps the value inside a quoted SQL literal; null passes
            // through as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }

    /// <summary>
    /// One parsed counting block from the view: its cell coordinates, the source table name chosen
    /// by the counted id column, and its where condition.
    /// </summary>
    public class unit
    {
        public int relrid, rowid, colid;
        public string condition;
        /// <summary>
        /// "a01", "b01" or "d01" according to which id column is counted, or null when none of the
        /// patterns match.
        /// </summary>
        public string str;
        public unit(string sql)
        {
            string relridPattern = "relrid\\s*=\\s*'\\d+'";
            string ridPattern = "rowid\\s*=\\s*'\\d+'";
            string cidPattern = "colid\\s*=\\s*'\\d+'";
            string a01 = "select\\s+@val\\s*=\\s*count\\s*\\(\\s*distinct\\s+cast\\s*\\(\\s*a00";
            string b01 = "select\\s+@val\\s*=\\s*count\\s*\\(\\s*distinct\\s+cast\\s*\\(\\s*b00";
            string d01 = "select\\s+@val\\s*=\\s*count\\s*\\(\\s*distinct\\s+cast\\s*\\(\\s*d00";
            Match ma = Regex.Match(sql, a01);
            Match mb = Regex.Match(sql, b01);
            Match md = Regex.Match(sql, d01);
            string chkA = "";
            string chkB = "";
            string chkD = "";
            chkA = ma.ToString();
            chkB = mb.ToString();
            chkD = md.ToString();
            // The checks run in the order a, b, d without else, so when several patterns appear
            // the later one wins (d01 over b01 over a01).
            if (  chkA != "")
            {
                this.str = "a01";
            }
            if ( chkB != "")
            {
                str = "b01";
            }
            if (chkD != "")
            {
                str = "d01";
            }



            Match m2 = Regex.Match(sql, relridPattern);
            // Takes the digits from relrid='n', e.g. "relrid = '12'" gives 12. A missing clause
            // leaves an empty string and Convert.ToInt16 then throws, as it does for values above
            // 32767.
            relrid = Convert.ToInt16(Regex.Match(m2.ToString(), "\\d+").ToString());
            Match m3 = Regex.Match(sql, ridPattern);
            rowid = Convert.ToInt16(Regex.Match(m3.ToString(), "\\d+").ToString());
            Match m4 = Regex.Match(sql, cidPattern);
            colid = Convert.ToInt16(Regex.Match(m4.ToString(), "\\d+").ToString());
            // The greedy pattern stops at line ends, so it captures from "where (" to the last ")"
            // on that line; with no such clause the condition is empty and the generated SELECT
            // has no WHERE.
            string conditionPattern = "where\\s*\\(.*\\)";
            Match m5 = Regex.Match(sql, conditionPattern);
            condition = m5.ToString();

        }
    }
}
