/*
 * Builds and runs dynamic SQL for a self-defined person list. Each requested column code (dmcod)
 * is looked up in BAP_SelfDefining_ColumnSet, and its Source expression, joinSql fragment and
 * params placeholder list are spliced into a query on A01. dealPram fills or strips those
 * placeholders from an '&'-separated name=value string. GetPersonDataTableByStrColAndA00 pages
 * with ROW_NUMBER, but when B00 is empty it hands the work to
 * GetPersonDataTableByStrColAndA00NoDemo, whose LIMIT-paged result replaces its own. Saved lists
 * in BAP_PersonListData_SelfDefining are read, renamed and deleted by their (UserID, SaveDate)
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SolraDex.BAP.Util;
using System.Web;


namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// Holds no state; each method builds its SQL from its arguments alone and runs it through
    /// DataSource.
    /// </summary>
    public class BAP_PersonListName_SelfDefining
    {
        public BAP_PersonListName_SelfDefining()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null passes through as null, so callers that go on to call TrimEnd or
        /// Replace need a non-null value.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public DataTable GetColDt4CreateCol2MiniGrid(string StrCol)
        {
            // Turns a comma list into the body of an IN list. "A0101,A0104," is trimmed to
            // "A0101,A0104" and becomes "A0101','A0104", which the query then wraps in outer
            // quotes. A null StrCol throws here.
            StrCol = SqlText(StrCol).TrimEnd(',').Replace(",", "','");
            // Rows come back in Corder order, not in the order the codes appear in StrCol. Unknown
            // codes simply yield no row.
            string mysql = "select * from BAP_SelfDefining_ColumnSet where dmcod in ('" + StrCol + "') order by Corder";
            DataTable table = DataSource.ExecuteQuery(mysql);
            return table;
        }
        /// <summary>
        /// 根据指标 和 A00数组  获取对应的列
        /// </summary>
        /// <param name="strCol"></param>
        /// <param name="A00s"></param>
        /// <returns></returns>
        public DataTable GetOneColPersonDataByOneColAndA00(string strCol,string A00s, string parms)
        {
            // The result always has exactly two string columns, A00 and Value, whatever the column
            // definition selects.
            DataTable ResultTable = new DataTable();
            ResultTable.Columns.Add("A00");
            ResultTable.Columns.Add("Value");

            // Only the first definition row is read, so strCol is expected to be a single dmcod.
            // With no matching row, Rows[0] throws.
            DataTable colDt = GetColDt4CreateCol2MiniGrid(strCol);

            string Source = colDt.Rows[0]["Source"].ToString();
            string canshu = colDt.Rows[0]["params"].ToString();
            string a00List = SqlText(A00s).TrimEnd(',').Replace(",", "','");
            // strCol serves as the column alias, with any ] doubled so it stays inside the
            // brackets, and the value is read back by that name below. The whole query, not only
            // joinSql, goes through dealPram next.
            string mysql = "select A01.A00," + Source + " as [" + strCol.Replace("]", "]]") + "] from A01 " + colDt.Rows[0]["joinSql"].ToString() + " where a01.A00 in ('" + a00List + "')";

            // Placeholders named in params are filled from parms, or removed when parms carries no
            // usable value.
            mysql = dealPram(mysql, canshu, parms);
            DataTable tableData = DataSource.ExecuteQuery(mysql);
            for (int i = 0; i < tableData.Rows.Count; i++)
            {
                DataRow dr = ResultTable.NewRow();
                dr["A00"] = tableData.Rows[i]["A00"].ToString();

                string tempdata = tableData.Rows[i][strCol].ToString();
                // Line breaks become </br>, one tag for each \r and each \n, so a "\r\n" first
                // becomes two tags and the fold below merges them. Trace: "a\r\nb\tc" gives
                // "a</br></br>b\tc", then "a</br>b\tc", then "a</br>b</br>c". Tabs are converted
                // only when the text holds a line break. The fold is a single pass, so "\r\n\r\n"
                // ends as two tags.
                if (tempdata.IndexOf("\r") > -1 || tempdata.IndexOf("\n") > -1)
                {
                    if (tempdata.IndexOf("\r") > -1)
                    {
                        tempdata = tempdata.Replace("\r", "</br>");
                    }
                    if (tempdata.IndexOf("\n") > -1)
                    {
                        tempdata = tempdata.Replace("\n", "</br>");
                    }
                    if (tempdata.IndexOf("</br></br>") > -1)
                    {
                        tempdata = tempdata.Replace("</br></br>", "</br>");
                    }
                    if (tempdata.IndexOf("\t") > -1)
                    {
                        tempdata = tempdata.Replace("\t", "</br>");
                    }
                    
                }
                dr["Value"] = tempdata;
                // Adding the ItemArray copies the values into a new row of ResultTable.
                ResultTable.Rows.Add(dr.ItemArray);
            }


            return ResultTable;
        }
        /// <summary>
        /// 根据对应的重要参数，在sql语句中对sql语句进行处理，替换掉传进来的参数内容
        /// </summary>
        /// <param name="Source">原来的sql语句</param>
        /// <param name="canshu">对应的重要参数 采用","分隔</param>
        /// <param name="parms">传进来的参数采用&分割，空格替换为空。</param>
        /// <returns></returns>
        public string dealPram(string Source, string canshu, string parms) 
        {
            //传进来的参数  
            //数据生成参数处理，对参数传来的参数对应的sql语句进行处理
            string[] BaParms = parms.Split('&');
            // parms and canshu must both be non-null, since both are split. With two or more
            // pieces, each piece is handled on its own. A single piece always takes the else
            // branch and only strips placeholders, even a lone "name=value"; this includes "".
            if (BaParms.Length > 1)
            {
                for (int j = 0; j < BaParms.Length; j++)
                {
                    // A piece with '=' puts its quote-doubled value in place of every occurrence
                    // of its name, but only if that name is in the comma list canshu. Text after a
                    // second '=' is dropped. Example: canshu "@a,@b" and parms "@a=5&@b=x" turn
                    // "f(@a,@b)" into "f(5,x)". Matching is plain substring replacement, so a name
                    // that is part of a longer name is replaced inside it too.
                    string[] xunhuancanshu = BaParms[j].Split('=');
                    if (xunhuancanshu.Length > 1)
                    {
                        string cs = xunhuancanshu[0] ?? "";
                        string csnr = SqlText(xunhuancanshu[1] ?? "");
                        if (Array.IndexOf(canshu.Split(','), cs) > -1)
                        {
                            Source = Source.Replace(cs, csnr);
                        }
                    }
                    else
                    {
                        // A piece without '=' removes every listed placeholder. Pieces run in
                        // order, so such a piece placed before a name=value piece leaves nothing
                        // for the later substitution to find.
                        string[] IndexParms = canshu.Split(',');
                        for (int i = 0; i < IndexParms.Length; i++)
                        {
                            // Empty entries, from an empty canshu or a trailing comma, are skipped
                            // because String.Replace throws on an empty search string.
                            if (IndexParms[i] != "")
                            {
                                Source = Source.Replace(IndexParms[i], "");
                            }
                        }
                    }
                }
            }
            else
            {
                // Single-piece case: every listed placeholder is removed, and any value in the
                // piece is ignored.
                string[] IndexParms = canshu.Split(',');
                if (IndexParms.Length > 0)
                {
                    for (int i = 0; i < IndexParms.Length; i++)
                    {
                        if (IndexParms[i] != "")
                        {
                            Source = Source.Replace(IndexParms[i], "");
                        }
                    }
                }
            }

            return Source;
        }
        /// <summary>
        /// 获取指标信息和对应人员信息
        /// </summary>
        /// <param name="StrCol">指标</param>
        /// <param name="A00s">A00s</param>
        /// <param name="B00"></param>
        /// <param name="pageSize">一页显示的页面</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="total">总记录数</param>
        /// <returns></returns>
        public DataTable GetPersonDataTableByStrColAndA00(string StrCol, string A00s, string B00, int pageSize, int pageIndex, ref string total, ref DataTable dtAll, string isPreview, string param_MC)
        {
            string Source = "";
            string SelectSql = "select DISTINCT ";
            // a01_function is always joined first, so column fragments can refer to it without
            // bringing their own join.
            string joinSqls = " left join a01_function on A01.A00=a01_function.A00";
            string whereSql = " where 1=1 ";
            // A non-empty B00 keeps only people who have an a02 row whose A0201B equals it. An
            // empty B00 skips this filter, and the work is later handed to the NoDemo method.
            if (B00 != "")
            {
                whereSql += " and A01.A00 in (select distinct a00 from a02 where A0201B = '" + SqlText(B00) + "') ";
            }
            // The untouched list is kept for the NoDemo call. That method does its own quote
            // doubling and IN-list conversion, which would otherwise be applied a second time to
            // the already converted text.
            string rawA00s = A00s;
            // 对传进来的人员进行处理
            A00s = SqlText(A00s).TrimEnd(',').Replace(",", "','").ToString();

            DataTable colDt = GetColDt4CreateCol2MiniGrid(StrCol);
            //  自定义报表 数据生成
               DataTable DataTableBA = new DataTable();
            for (int i = 0; i < colDt.Rows.Count; i++)
             {
                Source = colDt.Rows[i]["Source"].ToString();
                string fieldColName = colDt.Rows[i]["Dmcod"].ToString();
                string ColumnSetJoinSql = colDt.Rows[i]["joinSql"].ToString();
                string csParms = colDt.Rows[i]["params"].ToString();
               
                // Only the join fragment goes through dealPram with param_MC. Placeholders inside
                // Source are left as stored.
                ColumnSetJoinSql = dealPram(ColumnSetJoinSql, csParms,param_MC);
                Source += " as [" + fieldColName + "]";
                SelectSql += Source + ",";
                // A join is appended only if its exact text is not already present, so columns
                // that share a join add it once. An empty joinSql is found at index 0 and so is
                // never appended.
                if (joinSqls.IndexOf(ColumnSetJoinSql) == -1)
                {
                    joinSqls += " " + ColumnSetJoinSql + " ";
                }

            }//针对对应的人，获取所选指标的对应的数据问题
            SelectSql = SelectSql.TrimEnd(',');
            // ROW_NUMBER numbers the matching rows by A01_Order into porder, which the paging
            // query below filters on.
            Source = SelectSql + " , ROW_NUMBER() OVER(Order by A01_Order ) AS porder FROM A01 " + joinSqls + whereSql + " and A01.A00 in ('" + A00s + "') ";


            if (isPreview == "true")
            {
                // With isPreview "true", dtAll receives every matching row, unpaged and ordered by
                // porder. Otherwise dtAll is left as it was passed in.
                dtAll = DataSource.ExecuteQuery(Source + " order by porder"); 
            }
            // pageIndex is zero-based: pageSize 20 with pageIndex 2 selects porder 41 to 60.
            Source = "select * from (" + Source + ") as b  where porder between " + (pageSize * (pageIndex) + 1).ToString() + " and " + (pageSize * (pageIndex + 1)).ToString() + " order by porder";
            DataTableBA = DataSource.ExecuteQuery(Source);

            Source = "select count (a01.a00) FROM A01 " + joinSqls + whereSql + " and A01.A00 in ('" + A00s + "')";
            // total is returned as text; a null scalar becomes "" through the string
            // concatenation.
            total = DataSource.ExecuteScalar(Source) + "";
            if (B00 == "" ) //判断是花名册，还是常规列表
            {
                // Without B00, the query above still runs, but its page and total are replaced by
                // the NoDemo result, and so is dtAll when isPreview is "true".
                DataTableBA = GetPersonDataTableByStrColAndA00NoDemo(StrCol, rawA00s,  pageSize, pageIndex, ref total, ref dtAll, isPreview,param_MC);
            }

            return DataTableBA;
        }





        /// <summary>
        /// 招聘服务对接-通过班子成员的机构拼sql
        /// </summary>
        /// <param name="StrCol"></param>
        /// <param name="B00s"></param>
        /// <returns></returns>
        public DataTable GetPersonDataTableByStrColAndB00(string StrCol, string B00s)
        {
            string Source = "";
            // A01_order is selected first because the ORDER BY at the end needs it in the select
            // list under DISTINCT.
            string SelectSql = "select DISTINCT A01_order, ";  
            string joinSqls = " left join a02 on a02.A00 = a01.A00  ";
            string whereSql = "WHERE 1=1  and A01.BJXA0109 = 1  ";
            string timeSql = "Order by A01_Order;";
            //对传进来的人员进行处理
            B00s = SqlText(B00s).TrimEnd(',').Replace(",", "','").ToString();

            DataTable colDt = GetColDt4CreateCol2MiniGrid(StrCol);  //获取列的属性和对应的sql
            //  自定义报表 数据生成
            for (int i = 0; i < colDt.Rows.Count; i++)
            {
                Source = colDt.Rows[i]["Source"].ToString();
                string ColumnSetJoinSql = colDt.Rows[i]["joinSql"].ToString();
                string fieldColName = colDt.Rows[i]["dmcod"].ToString();
                SelectSql += Source + " as [" + fieldColName + "],";

                //数据生成参数处理，对参数传来的参数对应的sql语句进行处理
                string csParms = colDt.Rows[i]["params"].ToString();
                // An empty parms string strips every listed placeholder from the join, because no
                // values are passed here.
                ColumnSetJoinSql = dealPram(ColumnSetJoinSql, csParms, "");
                //sql语句的关联处理
                if (joinSqls.IndexOf(ColumnSetJoinSql) == -1)
                {
                    joinSqls += " " + ColumnSetJoinSql + " ";
                }
            }//针对对应的人，获取所选指标的对应的数据问题
            SelectSql = SelectSql.TrimEnd(',');
            // The tzw derived table, holding the largest A0243 per person, is added unless some
            // column's join already contains the text "tzw".
            if (joinSqls.IndexOf("tzw") == -1)
            {
                joinSqls += " LEFT JOIN (SELECT a00,MAX(A0243) AS A0243 FROM a02 GROUP BY a00)  tzw on A01.a00=tzw.a00 ";
            }
            // The inner join keeps only people with an a02 row whose a0201b is in B00s and whose
            // A0255 is '1'. B00s was turned into an IN-list body the same way as A00 lists, e.g.
            // "x,y," gives ('x','y').
            joinSqls += " INNER join (select  distinct a01.a00 as col1 ,a02.a0201b as a0201b from a01  left join a02 on a02.a00 = a01.a00  where (  a02.a0201b IN ('" + B00s + "')  and A02.A0255 = '1' ) ) cdttable  on a01.a00=cdttable.col1 ";
            // No paging here: every matching row is returned, ordered by A01_Order.
            Source = SelectSql + " FROM A01 " + joinSqls + whereSql + timeSql;//根据人员获取数据
            DataTable DataTableBA = DataSource.ExecuteQuery(Source);

            return DataTableBA;
        }

        /// <summary>
        /// 默认 花名册指标 dmcod
        /// </summary>
        /// <returns></returns>
        public string GetDefaultDmcods() 
        {
            // A fixed comma-separated dmcod list in the form GetColDt4CreateCol2MiniGrid accepts.
            string _default = "A00,B00,A0101,A0104,A0201B,A0117,A0111C,A0107,A0134,A0141,A0144B,A0501B,A0504";
            return _default;
        }
        /// <summary>
        /// 获取历史列集合
        /// </summary>
        /// <returns></returns>
        public DataTable GetHistoryColumnSet(string UserID, string SaveDate)
        {
            DataTable dt = new DataTable();
            // The LEFT JOIN keeps saved fields whose FldCod has no ColumnSet row, leaving their
            // ColumnSet columns null. DISTINCT collapses identical rows, leaving one per field
            // definition and FldOrder.
            string sql = @"SELECT DISTINCT 
                            BAP_SelfDefining_ColumnSet.*,BAP_PersonListData_SelfDefining.FldOrder 
                            FROM dbo.BAP_PersonListData_SelfDefining 
                            LEFT JOIN BAP_SelfDefining_ColumnSet 
                                ON dbo.BAP_PersonListData_SelfDefining.FldCod = dbo.BAP_SelfDefining_ColumnSet.Dmcod  
                            WHERE userid = '{0}' 
                                AND saveDate = '{1}' 
                            ORDER BY BAP_PersonListData_SelfDefining.FldOrder";
            // Both values are quote-doubled before being formatted into the {0} and {1} literals.
            sql = string.Format(sql, SqlText(UserID), SqlText(SaveDate));
            dt = DataSource.ExecuteQuery(sql);

            return dt;
        }
        /// <summary>
        /// 获取历史人员信息
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="SaveDate"></param>
        /// <returns></returns>
        public DataTable GetHistoryPersonData(string UserID, string SaveDate)
        {
            DataTable dt = new DataTable();
            // Returns every saved row of one list, ordered by person and then by field order
            // within each person.
            string sql = @"SELECT * FROM dbo.BAP_PersonListData_SelfDefining 
                            WHERE UserID = '{0}' 
                                AND SaveDate = '{1}' 
                            ORDER BY PersonOrder,FldOrder";
            sql = string.Format(sql, SqlText(UserID), SqlText(SaveDate));
            dt = DataSource.ExecuteQuery(sql);

            return dt;
        }

        /// <summary>
        /// 删除一条信息
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="SaveDate"></param>
        public void Delete(string UserID, string SaveDate)
        {
            // Removes every row saved under this UserID and SaveDate pair.
            string sql = @"delete from BAP_PersonListData_SelfDefining where UserID = '{0}' and SaveDate = '{1}'";
            sql = string.Format(sql, SqlText(UserID), SqlText(SaveDate));

            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 重命名报表名称
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="SaveDate"></param>
        /// <param name="NewName"></param>
        public void ReName(string UserID, string SaveDate, string NewName)
        {
            // Renames all rows of the list at once, so every row keeps the same RecordName.
            string sql = "update BAP_PersonListData_SelfDefining set RecordName = '{0}' where UserID = '{1}' and SaveDate = '{2}'";
            sql = string.Format(sql, SqlText(NewName), SqlText(UserID), SqlText(SaveDate));

            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 获取当前登陆用户的历史纪录生成的花名册的前6条 并进行查询
        /// </summary>
        /// <param name="key">查询的条件</param>
        /// <returns></returns>
        public DataTable ReloadHisList(string key) 
        {
            // The user comes from the session key User_ID. This only works inside a request whose
            // session holds that value; if it is missing, ToString throws.
            string UserID = System.Web.HttpContext.Current.Session["User_ID"].ToString();
            // DISTINCT TOP 6 with ORDER BY SaveDate DESC returns the six most recent distinct
            // combinations of name, user and date.
            string sql = "SELECT DISTINCT TOP 6 RecordName,UserID,SaveDate FROM dbo.BAP_PersonListData_SelfDefining ";
            string pexpress = " ORDER BY SaveDate DESC";
            string selectwhere = " where UserID = '" + SqlText(UserID) + "' ";
            // An empty key lists all of the user's records; otherwise RecordName must contain the
            // key as a substring.
            if (key != "") 
            {
                selectwhere += " and RecordName like '%"+SqlText(key)+"%' ";
            }
            sql = sql + selectwhere + pexpress;

            DataTable ReloadHisList = DataSource.ExecuteQuery(sql);
            return ReloadHisList;
        }







        /// <summary>
        /// 获取指标信息和对应人员信息 从统计表开始
        /// </summary>
        /// <param name="StrCol">指标</param>
        /// <param name="A00s">A00s</param>
        /// <returns></returns>
        public DataTable GetPersonDataTableByStrColAndA00NoDemo(string StrCol, string A00s, int pageSize, int pageIndex, ref string total, ref DataTable dtAll, string isPreview, string param_MC)
        {
            string Source = "";
            string SelectSql = "select DISTINCT  ";
            string joinSqls = " left join a01_function on A01.A00=a01_function.A00 ";
            string whereSql = " where 1=1 ";
            string orderSql = " order by A01_Order";
            //对传进来的人员根据a00数组进行处理  单独的从统计表角度处理了
            A00s = SqlText(A00s).TrimEnd(',').Replace(",", "','").ToString();

            DataTable colDt = GetColDt4CreateCol2MiniGrid(StrCol);
            DataTable DataTableBA;//定义返回表格
            //  自定义报表 数据生成
            for (int i = 0; i < colDt.Rows.Count; i++)
            {
                Source = colDt.Rows[i]["Source"].ToString();
                string fieldColName = colDt.Rows[i]["Dmcod"].ToString();
                string ColumnSetJoinSql = colDt.Rows[i]["joinSql"].ToString();
                string csParms = colDt.Rows[i]["params"].ToString();
                //数据生成参数处理，对参数传来的参数对应的sql语句进行处理
                ColumnSetJoinSql = dealPram(ColumnSetJoinSql, csParms, param_MC);
                //从统计表进行处理时候对特定的值 进行手动处理
                if (fieldColName == "A02_A0243_A0253")
                {
                    // Three codes get fixed expressions instead of their stored Source.
                    // A02_A0243_A0253 reads CurDutyTime through dbo.DateFmt1, and UnitMemo and B00
                    // become empty strings. Their join fragments are still added.
                    Source = "dbo.DateFmt1(A01_Function.CurDutyTime)";
                }
                else if (fieldColName == "UnitMemo")
                {
                    Source = "''";
                }
                else if (fieldColName == "B00")
                {
                    Source = "''";
                }
                Source += " as [" + fieldColName + "]";
                SelectSql += Source + ",";
                if (joinSqls.IndexOf(ColumnSetJoinSql) == -1)
                {
                    joinSqls += " " + ColumnSetJoinSql + " ";
                }

            }//针对对应的人，获取所选指标的对应的数据问题

            // A01.A01_Order is selected so the outer query can order by it. It is removed from
            // both result tables before returning.
            SelectSql += "A01.A01_Order ";
            SelectSql = SelectSql.TrimEnd(',');

            // Unlike the calling method, no ROW_NUMBER column and no B00 filter are added.
            Source = SelectSql + "  FROM A01 " + joinSqls + whereSql + " and A01.A00 in ('" + A00s + "')";
            if (isPreview == "true")
            {
                dtAll = DataSource.ExecuteQuery(Source + "  order by A01_Order");
            }
            //分页处理
            Source = "select * from (" + Source + ") as b  where 1=1  order by A01_Order  limit " + (pageSize * pageIndex).ToString() + " ," + pageSize.ToString();
            // The page query uses LIMIT offset,count. pageSize 20 with pageIndex 2 gives LIMIT
            // 40,20, which is rows 41 to 60, the same range the caller's porder filter selects.
            DataTableBA = DataSource.ExecuteQuery(Source);
            Source = "select count(a01.a00) FROM A01 " + joinSqls + whereSql + " and A01.A00 in ('" + A00s + "')";
            total = DataSource.ExecuteScalar(Source) + "";
            // Dropping A01_Order leaves exactly the requested columns.
            if (DataTableBA.Columns.Contains("A01_Order"))
            {
                DataTableBA.Columns.Remove("A01_Order");
            }
            // dtAll is read here whatever isPreview is, so the table passed in must not be null.
            if (dtAll.Columns.Contains("A01_Order"))
            {
                dtAll.Columns.Remove("A01_Order");
            }
            return DataTableBA;
        }



    }
}
