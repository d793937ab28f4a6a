/*
 * Works out why one person record is or isn't returned by a single-type statistics template's
 * query. Execute reads the request ids. GenSp loads the template, and GenSpSingle fills
 * dtCondition, strColumn, strJoin and SQLZT; isHave and Analysis read those fields afterwards, so
 * GenSp must run first. isHave runs a statement limited to the person's A00. When the person is
 * not returned, Analysis checks each condition level in turn and leaves a message in reason.
 * Execute then puts reason into the view as result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Stat.Data;
using NVelocity.Context;
using System.Text.RegularExpressions;
using SolraDex.Stat.Web.Template;

namespace SolraDex.Stat.Web.MeldaLin
{
    class AnalysisPensonSQL : Action
    {
        /// <summary>
        /// Condition rows of the template for the requested region, column and row, or '0' at each
        /// of those levels. GenSpSingle fills them and Analysiscondition filters them.
        /// </summary>
        DataTable dtCondition = new DataTable();
        Stat_RptTemplates t;
        Stat_RptTemplatesDAO tDAO;
        StatData statData;
        /// <summary>
        /// Full statistics statement built by GenSpSingle. It stays empty when the template isn't
        /// single or has no condition rows.
        /// </summary>
        string SQLZT = "";
        string A00 = "";
        string Tid = "";
        string Col = "";
        string Row = "";
        string RelRid = "";
        string Uid = "";
        /// <summary>
        /// Message for the view. Analysis and Analysiscondition also read an empty value as "no
        /// failing level found yet".
        /// </summary>
        string reason = "";
        string pname = "";
        /// <summary>
        /// Comma list of selected columns and newline list of join clauses. GenSpSingle builds
        /// both, and Analysis reuses them to form the base query without the template conditions.
        /// </summary>
        string strColumn = string.Empty;
        string strJoin = string.Empty;
        public AnalysisPensonSQL()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing parameters become empty strings, so the later quoting and Replace calls
            // never get null.
            A00 = request["id"] == null ? "" : request["id"];
            Tid = request["Tid"] == null ? "" : request["Tid"];
            Col = request["Col"] == null ? "" : request["Col"];
            Row = request["Row"] == null ? "" : request["Row"];
            RelRid = request["RelRid"] == null ? "" : request["RelRid"];
            Uid = request["UID"] == null ? "" : request["UID"];
            pname = request["pname"] == null ? "" : request["pname"];
            string Cid = request["Cid"] == null ? "" : request["Cid"];
            string Pid = request["Pid"] == null ? "" : request["Pid"];
            // statData supplies the StartTime and EndTime that isHave puts into the SQL, so it
            // must exist before GenSp and isHave run.
            statData = new StatData(Uid, Cid, Tid, Pid);



            // Any exception from loading the template, building the SQL or running the queries
            // lands in the catch. It then yields the fixed irregular-conditions message instead of
            // propagating.
            try
            {
                GenSp(Tid);
                // A row from the full statement means the person meets every condition; otherwise
                // Analysis looks for the first failing level.
                if (isHave(SQLZT, A00))
                {
                    this.reason = pname + "满足所有统计条件";
                }
                else
                {
                    Analysis();
                }
            }
            catch (Exception)
            {
                this.reason = "统计条件不规范，无分析结果输出。";
            }
            form.Ctx.Put("result", reason);

            return mapping.FindForward("success");
        }


        /// <summary>
        /// Appends a filter on A01.A00 and runs the statement, returning true when at least one row
        /// comes back. The filter is inserted with string.Format, so the incoming text must hold no
        /// other '{' or '}'. For id O'B the filter becomes A01.A00='O''B'.
        /// </summary>
        private bool isHave(string sql, string id)
        {

            sql = sql + " and  A01.A00='{0}'";
            sql = string.Format(sql, id.Replace("'", "''"));

            // Backquoted StartDate() and EndDate() markers in condition text are replaced with
            // statData's period bounds, as quoted strings in their default ToString form.
            sql = sql.Replace("`StartDate()`", "'" + statData.StartTime.ToString() + "'");
            sql = sql.Replace("`EndDate()`", "'" + statData.EndTime.ToString() + "'");


            DataTable dt = DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 分析不满足条件的原因
        /// </summary>
        private void Analysis()
        {
            this.reason = "";

            // Base query with the same columns and joins as the full statement but none of the
            // template conditions, limited to the requested unit. Each level's condition is later
            // appended to it on its own.
            string keySQl = " select {0} from A01 {1} where   uid='{2}'";
            keySQl = string.Format(keySQl, this.strColumn, this.strJoin, Uid.Replace("'", "''"));


            //检查 该单位不在自动审核 的统计范围内
             if (isHave(SQLZT, A00))
            {
                // Set when the full statement does return the person here. Every level check below
                // then does nothing, because each runs only while reason is empty.
                this.reason = pname + "不在自动生成范围的单位中";
            }   
            
           

            string sqlwh = keySQl;
            // Levels go from broadest to narrowest: overall (all ids 0), region, column, row, then
            // cell. The first level that fails sets reason, which stops the rest.
            if (this.reason == "") Analysiscondition("0", "0", "0", "总控条件", sqlwh);
            if (this.reason == "") Analysiscondition(RelRid, "0", "0", "区域条件", sqlwh);
            if (this.reason == "") Analysiscondition(RelRid, Col, "0", "列条件", sqlwh);
            if (this.reason == "") Analysiscondition(RelRid, "0", Row, "行条件", sqlwh);
            if (this.reason == "") Analysiscondition(RelRid, Col, Row, "单元格条件", sqlwh);
        }

        /// <summary>
        /// 分析各个区域条件
        /// </summary>
        /// <param name="rel"></param>
        /// <param name="c"></param>
        /// <param name="r"></param>
        /// <param name="sqlwh"></param>
        /// <returns></returns>
        private string Analysiscondition(string rel, string c, string r, string desc, string sqlwh)
        {
            // Format puts r, c and rel in positions 0, 1 and 2. So Analysiscondition(RelRid, Col,
            // "0", ...) selects the row with that region, ColId Col and RowId '0'. Only the first
            // match is used.
            string strFilter = "RelRid='{2}' AND RowId='{0}' AND ColId='{1}'";
            strFilter = string.Format(strFilter, r, c, rel);



            DataRow[] drs = dtCondition.Select(strFilter);
            // A level with no condition row, or with an empty CdtStr, cannot fail and leaves
            // reason as it was.
            if (drs.Length == 0)
            {
                return reason;
            }

            DataRow dr = drs[0];
            if (dr["CdtStr"] + "" == "")
            {
                return reason;
            }

            // This level's condition goes in parentheses after the unconditioned base query; if
            // the person is still returned, the level passes.
            string sqlCdt = sqlwh + " and   ( " + dr["CdtStr"] + " ) ";

            if (isHave(sqlCdt, A00)) return reason;

            string Str = "";

            //获取单个信息
            if ((dr["CrtCdt"] + "").Split('￡').Length > 1)
                Str = AnalysisconditionByone(dr["CdtStr"] + "", dr["CrtCdt"] + "", sqlwh);


            // A CrtCdt with more than one '￡' item is broken down to name the failing parts; if
            // that yields nothing, the stored SqlDesc is shown. Results travel through the reason
            // field, and Analysis ignores the return value.
            if (Str == "")
                reason = pname + "不满足" + desc + "：\r\n " + dr["SqlDesc"];
            else
                reason = pname + "不满足" + desc + "：\r\n " + Str;

            return reason;

        }


        /// <summary>
        /// measure by one
        /// </summary>
        /// <param name="cdtStr"></param>
        /// <param name="CrtCdt"></param>
        /// <param name="sqlwh"></param>
        /// <returns></returns>
        private string AnalysisconditionByone(string cdtStr, string CrtCdt, string sqlwh)
        {
            // Each '￡' item is one condition whose '§' fields follow the layout below. At least
            // eleven fields are needed, or indexing throws and Execute reports the
            // irregular-conditions message.
            string[] strtmp = CrtCdt.Split('￡');
            string reasonTmp = "";

            List<string> listcdt = new List<string>();
            List<string> listInfo = new List<string>();
            // isql is the bracket depth; while it is above zero, items stay in the same group.
            int isql = 0;
            string sqlInfo = "";
            // hjfh and hjfh1 are the SQL and readable connectors placed before the next item; the
            // first item is preceded by and.
            string hjfh = " and ";
            string _lc = "";
            string hjfh1 = " 并且 ";
            // cdtStr is reused to build the current group, so the passed-in condition text is
            // discarded.
            cdtStr = "";

            for (int i = 0; i < strtmp.Length; i++)
            {
                string[] tmp = strtmp[i].Split('§');
                //0条件 1数据 2关联字段 3确认次数类型  4确认次数 5错误描述 6字段描述 7'数据' 8'并且' 9'{1}' 10'1'

                if (tmp[10].ToString().Trim().TrimStart('\'').TrimEnd('\'') == "2")
                {
                    // A '2' marker closes a bracket: the depth drops before the item is added, and
                    // ' )' is appended after it.
                    isql--;
                }


                // Field 6 supplies the SQL fragment and field 7 the readable text. Both lose
                // surrounding quotes, get doubled quotes undone, and have &lt; and &gt; turned
                // back into < and >.
                cdtStr = cdtStr + hjfh + _lc + (tmp[6] + "").Trim().TrimStart('\'').TrimEnd('\'').Replace("''", "'").Replace("&lt;", "<").Replace("&gt;", ">");
                sqlInfo = sqlInfo + hjfh1 + _lc + (tmp[7] + "").Trim().TrimStart('\'').TrimEnd('\'').Replace("''", "'").Replace("&lt;", "<").Replace("&gt;", ">");

                if (tmp[10].ToString().Trim().TrimStart('\'').TrimEnd('\'') == "2")
                {
                    cdtStr += " )";
                    sqlInfo += " ) ";
                }

                // Field 8 sets the connector before the next item: '并且' gives and, '或者' gives or,
                // anything else gives no connector.
                if (tmp[8].ToString().Trim() == "'并且'")
                {
                    hjfh = " and ";
                    hjfh1 = " 并且 ";
                }
                else if (tmp[8].ToString().Trim() == "'或者'")
                {
                    hjfh = " or ";
                    hjfh1 = " 或者 ";
                }
                else
                {
                    hjfh = "";
                    hjfh1 = "";
                }


                // A group closes at depth zero unless the next item joins with or, so OR-linked
                // items are tested together. Example: A marked 并且, B marked 或者 and C with neither
                // give the groups ' and A' and ' and B or C'.
                if (isql == 0 && hjfh != " or ")
                {
                    listcdt.Add(cdtStr);
                    listInfo.Add(sqlInfo);
                    cdtStr = "";
                    sqlInfo = "";
                }



                // A '1' marker raises the depth and makes the next item open with ' ( '.
                if (tmp[10].ToString().Trim().TrimStart('\'').TrimEnd('\'') == "1")
                {
                    isql++;
                    _lc = " ( ";
                }
                else
                {
                    _lc = "  ";
                }
            }

            for (int i = 0; i < listcdt.Count; i++)
            {
                string sqltmp = listcdt[i];

                // Each group is tested alone against the base query, behind 1=1 so its leading
                // connector stays valid. For group ' and A' the appended clause is ( 1=1  and A ).
                cdtStr = sqlwh + " and ( 1=1 " + sqltmp + " ) ";
                if (!isHave(cdtStr, A00))
                {
                    try
                    {
                        // Trim and Substring(2) drop the leading two-character readable connector,
                        // so ' 并且 age>30' becomes ' age>30'. Text too short for that gives just a
                        // line break.
                        reasonTmp = reasonTmp + listInfo[i].Trim().Substring(2, listInfo[i].Trim().Length - 2) + "\r\n";
                    }
                    catch
                    {
                        reasonTmp = reasonTmp + "\r\n";
                    }
                }
            }

            // One line per failing group; empty when every group passes on its own.
            return reasonTmp;


        }

         /// <summary>
         /// Loads the template. For a single template, it sets MainTable from the sqlTyp of the
         /// first matching definition row and stores GenSpSingle's statement in the field. Other
         /// templates leave the field unchanged. The local SQLZT holds only the lookup query.
         /// </summary>
         private string GenSp(string tID)
        {
            string SQLZT = "";

            tDAO = new Stat_RptTemplatesDAO();
            t = tDAO.GetStat_RptTemplates(tID);
            if (t.Single)
            {
                // Data type 1 uses definition rows with rowid 0 and a nonzero colid; other types
                // use a nonzero rowid and colid 0. sqlTyp 4 and 100 are excluded either way.
                if (t.CrtDataTyp == 1)
                {
                    SQLZT = "select sqlTyp from stat_rptrcdfn where tid='{0}' and sqlTyp<>'4' and sqlTyp<>'100' and {1}";
                    SQLZT = string.Format(SQLZT, tID.Replace("'", "''"), "rowid=0 and colid<>0");
                }
                else
                {
                    SQLZT = "select sqlTyp from stat_rptrcdfn where tid='{0}' and sqlTyp<>'4' and sqlTyp<>'100' and {1}";
                    SQLZT = string.Format(SQLZT, tID.Replace("'", "''"), "rowid<>0 and colid=0");
                }

                //获得主表名称
                Hashtable ht = new Hashtable();
                // sqlTyp 0 or 1 maps to A01, 2 to B01 and 3 to D01. An unmapped value, or no row
                // at all, gives a null lookup and so an empty MainTable.
                ht.Add("0", "A01");
                ht.Add("1", "A01");
                ht.Add("2", "B01");
                ht.Add("3", "D01");



                string s = DataSource.ExecuteScalar(SQLZT) + "";
                t.MainTable = ht[s] + "";

                this.SQLZT = GenSpSingle();


                return this.SQLZT;
            }
            else
            {
                return this.SQLZT;
            }


        }



         /// <summary>
         /// Builds the full statement. It starts from the template's main table and column, then
         /// merges columns and joins from the template's JoinId, from each condition row and its
         /// JoinID, and from fldtjfnt. Finally it adds the unit join and ANDs all conditions
         /// together.
         /// </summary>
         private string GenSpSingle()
        {

            List<string> listTableName = new List<string>();
            listTableName.Add(t.MainTable);

            List<string> listColumn = new List<string>();
            listColumn.Add(string.Format("{0}.{1}", t.MainTable, t.MainColumn));

            List<string> listJoin = new List<string>();
            List<string> listCondition = new List<string>();

            string strSql = string.Empty;
            string jiankongID = t.Tid.ToString();

            //解析JoinID

            if (!string.IsNullOrEmpty(t.JoinId + string.Empty))
            {
                strSql = string.Format("SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID='{0}'", t.JoinId);


                string joinStr = DataSource.ExecuteScalar(strSql) + string.Empty;
                SplitCdtStrIntoColumnList(joinStr, listColumn);
                SplitJoinstrIntoColumnListAndConditionList(joinStr, listTableName, listJoin);
            }

            //收取数据
            strSql = string.Format("SELECT * FROM STAT_RPTRCDFN WHERE TID='{0}' and (RelRid='{1}' or RelRid='0') and (Colid='{3}' or Colid='0') and (Rowid='{2}' or Rowid='0')",
               jiankongID, RelRid.Replace("'", "''"), Row.Replace("'", "''"), Col.Replace("'", "''"));

            // Rows whose RelRid, Colid and Rowid are each the requested value or '0' cover all
            // five levels Analysis checks. Format positions: {1} RelRid, {2} Row, {3} Col.
            dtCondition = DataSource.ExecuteQuery(strSql);

            // With no condition rows, the template's SqlView is cleared and saved, a note goes to
            // the console, and an empty statement is returned.
            if (dtCondition.Rows.Count == 0)
            {
                t.SqlView = string.Empty;
                tDAO.Update(t, t.Tid);

                System.Console.WriteLine(string.Format("表 {0} {1} 未生成：类型 {2} 无条件", t.Name, t.Tid, t.CrtDataTyp));
                return "";
            }
            else
            {
                foreach (DataRow dr in dtCondition.Rows)
                {


                    // Rows with SqlTyp 10 add no joins, columns or conditions.
                    if (dr["SqlTyp"].ToString() == "10")
                    {
                        continue;
                    }



                    strSql = dr["JoinStr"] + string.Empty;
                    SplitJoinstrIntoColumnListAndConditionList(strSql, listTableName, listJoin);

                    //已知列  2012-12-3
                    SplitCdtStrIntoColumnList(strSql, listColumn);
                    string cdtStr = dr["CdtStr"] + string.Empty;

                    // Blank conditions are left out of the WHERE clause.
                    if (cdtStr.Trim() != "")
                    {
                        listCondition.Add(cdtStr);
                    }

                    //已知列  2012-12-3
                    SplitCdtStrIntoColumnList(cdtStr, listColumn);



                    string joinID = dr["JoinID"] + string.Empty;
                    if (!string.IsNullOrEmpty(joinID))
                    {
                        strSql = string.Format("SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID='{0}'",
                           joinID);
                        strSql = DataSource.ExecuteScalar(strSql) + string.Empty;
                        SplitCdtStrIntoColumnList(strSql, listColumn);
                        SplitJoinstrIntoColumnListAndConditionList(strSql, listTableName, listJoin);
                    }
                    //已知列  2012-12-3
                    string fldtjfnt = dr["fldtjfnt"] + string.Empty;

                    if (fldtjfnt != "")
                    {
                        SplitCdtStrIntoColumnList(fldtjfnt, listColumn);
                    }

                }
                // Stat_RptUnitRel.Uid is always selected after the collected columns; the matching
                // join is added below.
                listColumn.Add("Stat_RptUnitRel.Uid");
                #region gbtj special dealing


                bool isA02 = false;
                bool isGBTJ = false;
                int A02sequence = 0;
                int GBTJsequence = 0;

                // When both A02 and A02_FUNCTION_GBTJ are joined from A01.A00, the GBTJ join is
                // rewritten to go through A02.recordid. If the GBTJ clause came first, the two
                // texts are swapped, so A02 sits at the earlier position and GBTJ follows it.
                for (int i = 0; i < listJoin.Count; i++)
                {
                    string str = listJoin[i];
                    if (str.IndexOf("LEFT JOIN A02 ON A01.A00=A02.A00") != -1)
                    {
                        isA02 = true;
                        A02sequence = i;
                    }
                    if (str.IndexOf("LEFT JOIN A02_FUNCTION_GBTJ ON A01.A00=A02_FUNCTION_GBTJ.A00") != -1)
                    {
                        isGBTJ = true;
                        GBTJsequence = i;
                    }
                    if (isGBTJ && isA02)
                    {
                        if (A02sequence <= GBTJsequence)
                        {
                            listJoin[GBTJsequence] = listJoin[GBTJsequence].Replace("LEFT JOIN A02_FUNCTION_GBTJ ON A01.A00=A02_FUNCTION_GBTJ.A00", "LEFT JOIN A02_FUNCTION_GBTJ ON A02.recordid=A02_FUNCTION_GBTJ.recordid");
                        }
                        else
                        {
                            listJoin[A02sequence] = listJoin[A02sequence].Replace("LEFT JOIN A02 ON A01.A00=A02.A00", "LEFT JOIN A02_FUNCTION_GBTJ ON A02.recordid=A02_FUNCTION_GBTJ.recordid");
                            listJoin[GBTJsequence] = listJoin[GBTJsequence].Replace("LEFT JOIN A02_FUNCTION_GBTJ ON A01.A00=A02_FUNCTION_GBTJ.A00", "LEFT JOIN A02 ON A01.A00=A02.A00");
                        }
                    }
                }

                #endregion

                // The unit join uses D01.D00 when D01 is joined, else B01.B00 when B01 is joined,
                // else A01.BJXA0119.
                if (listTableName.Contains("B01") || listTableName.Contains("D01"))
                {
                    listJoin.Add(string.Format("inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00={0}",
                       listTableName.Contains("D01") ? "D01.D00" : "B01.B00"));
                }
                else
                {
                    listJoin.Add(string.Format("inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00={0}",
                        listTableName.Contains("D01") ? "D01.D00" : "A01.BJXA0119"));
                }
                strColumn = Join(listColumn, ",");
                strJoin = Join(listJoin, Environment.NewLine);
                // When D01 is present, INNER JOIN B01 becomes LEFT JOIN B01.
                if (strJoin.Contains("D01"))
                {
                    strJoin = strJoin.Replace("INNER JOIN B01", "LEFT JOIN B01");
                }


                string cdtStrOr = string.Empty;
                // Each condition is wrapped in parentheses and joined with and: x>1 and y=2 become
                // ' ( x>1 )  and ( y=2 ) '.
                for (int i = 0; i < listCondition.Count; i++)
                {
                    if (cdtStrOr == "")
                    {
                        cdtStrOr = cdtStrOr + " ( " + listCondition[i] + " ) ";
                    }
                    else
                    {
                        cdtStrOr = cdtStrOr + " and ( " + listCondition[i] + " ) ";
                    }
                }


                // The statement always selects from A01; uid is quoted after its single quotes are
                // doubled.
                strSql = " select {0} from A01 {1} where {2}  and uid='{3}'";
                strSql = string.Format(strSql, this.strColumn, this.strJoin, cdtStrOr, Uid.Replace("'", "''"));



                return strSql;
            }



        }

        /// <summary>
        /// Adds each table.column reference in the text, uppercased, unless an existing entry
        /// already contains its '.COLUMN' part. For 'A01.A0107&gt;3 and B01.A0107=1', only
        /// A01.A0107 is added, since B01.A0107 shares '.A0107'. The check is a substring test, so
        /// '.A01' also counts as present once '.A0107' is listed.
        /// </summary>
        private void SplitCdtStrIntoColumnList(string cdtStr, List<string> listColumn)
        {
            if (string.IsNullOrEmpty(cdtStr))
            {
                return;
            }
            //去掉dbo.
            cdtStr = Regex.Replace(cdtStr, "dbo.", string.Empty, RegexOptions.IgnoreCase);

            //dbo.\w+\.\w+或\w+\.\w+
            string strPattern = @"(?:dbo\.)?\w+(\.\w+)";
            MatchCollection mc = Regex.Matches(cdtStr, strPattern);
            foreach (Match m in mc)
            {
                string strValue = m.Value.ToUpper();
                string strKey = Regex.Replace(strValue, strPattern, "$1");
                bool flag = true;
                foreach (string str in listColumn)
                {
                    if (str.Contains(strKey))
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    listColumn.Add(strValue);
                }
            }
        }

        /// <summary>
        /// Parses INNER or LEFT JOIN clauses of the form 'JOIN t ON a.b = c.d', with optional 'and
        /// e.f = g.h' parts, and uppercases them. A new table is recorded and its clause up to the
        /// first ON equality is added once. INNER becomes LEFT for every table except B01 and D01.
        /// An already listed table adds nothing to either list.
        /// </summary>
        private void SplitJoinstrIntoColumnListAndConditionList(string joinStr, List<string> listTableName, List<string> listJoin)
        {
            if (string.IsNullOrEmpty(joinStr.Trim()))
            {
                return;
            }

            //去掉dbo.
            joinStr = Regex.Replace(joinStr, "dbo.", string.Empty, RegexOptions.IgnoreCase);
            //inner|left [JOIN] tabke1连表串连接的表名 [ON] tabke1.column1
            //收取 (内连接或外连接dbo.list+连接的表名) (ON dbo.list+tabke1.column1 = tabke2.column2)(AND dbo.list+{[*.column1 = *.column2] [and *.column1 = *.column2] [and *.column1 = *.column2] [and *.column1 = *.column2]})*
            string strPattern = @"((inner|left) +join +(\w+) +on +(\w+\.\w+( *= *)\w+\.\w+))( +and +(\w+\.\w+ *= *\w+\.\w+))*";
            MatchCollection mc = Regex.Matches(joinStr, strPattern, RegexOptions.IgnoreCase);
            foreach (Match m in mc)
            {
                string strValue = m.Value.ToUpper();


                // $3 is the table name, $1 the clause through the first equality, $4 that equality
                // and $6 the last extra 'and' part. Only $1 and $3 change the lists.
                string strMatchTableName = Regex.Replace(strValue, strPattern, "$3", RegexOptions.IgnoreCase);
                string strMatchCurrentJoin = Regex.Replace(strValue, strPattern, "$1", RegexOptions.IgnoreCase);
                string strMatchCoreJoin = Regex.Replace(strValue, strPattern, "$4", RegexOptions.IgnoreCase);
                string strMatchSubCondition = Regex.Replace(strValue, strPattern, "$6", RegexOptions.IgnoreCase);//找出连接分句，例：  and a.b = c.d


                if (listTableName.Contains(strMatchTableName))
                {
                    //compare the conditions

                    for (int i = 0; i < listJoin.Count; i++)
                    {
                        if (listJoin[i].Contains(strMatchTableName) && !listJoin[i].Contains(strMatchCurrentJoin))
                        {
                            //表格已经生成，则让此情况
                            //1 不能是重复表格，且条件完全一致
                            //2 对于重复表格，param(Column = "NOT IN") not make sense 

                            //generate like "[\w]+\." tablename. eg A01. B01
                            string strpattenTmp = @"(\w+)\.";
                            bool hasNoTableNameInL = false;
                            MatchCollection mCollection = Regex.Matches(strMatchCoreJoin, strpattenTmp);
                            foreach (Match mc1 in mCollection)
                            {
                                if (!listTableName.Contains(mc1.Value + " "))
                                {
                                    hasNoTableNameInL = true;
                                    break;
                                }
                            }
                        }
                    }


                }
                else
                {
                    //表格没有生成，则生成

                    listTableName.Add(strMatchTableName);
                    // The table is recorded before this check, and an identical clause text
                    // already in the list is not added again.
                    if (!listJoin.Contains(strMatchCurrentJoin))
                    {
                        if (strMatchTableName != "B01" && strMatchTableName != "D01")
                        {
                            strMatchCurrentJoin = strMatchCurrentJoin.Replace("INNER", "LEFT");
                        }
                        listJoin.Add(strMatchCurrentJoin);
                    }
                }


            }
        }

        /// <summary>
        /// Concatenates the non-empty entries with joiner between them. The joiner is skipped only
        /// after the last index, so ['a','','b'] gives 'a,b' while ['a','b',''] gives 'a,b,'.
        /// </summary>
        private string Join(List<string> listString, string joiner)
        {
            StringBuilder sb = new StringBuilder();

            int totalLen = listString.Count;
            int lastIndex = totalLen - 1;
            for (int i = 0; i < totalLen; i++)
            {
                if (string.IsNullOrEmpty(listString[i]))
                {
                    continue;
                }
                sb.Append(listString[i]);
                if (i < lastIndex)
                {
                    sb.Append(joiner);
                }
            }

            return sb.ToString();
        }


    }

}
