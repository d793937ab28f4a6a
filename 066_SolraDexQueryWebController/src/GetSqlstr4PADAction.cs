/*
 * Fills a person list for a photo-style page according to the Type parameter. SGGB and ZGGB run
 * saved query SQL built by QueryResultAction.GetSqlString for each id in displaytempid, with
 * placeholders filled by SetParamValue. HBGB calls the GetHouBeiSql procedure for the unit in
 * orderDwid after checking edit rights on that unit, and NQGB runs an inline query for the same
 * unit. Rows land in dt, which goes to the view together with the photo path. SGGB, HBGB and NQGB
 * also store a person table in the session under "personSelect", and the forward name comes
 * straight from the request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using NVelocity;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

/// <summary>
/// 更据接受的参数获取相应数据
/// </summary>
namespace SolraDex.Query.Web.Controller
{
    public class GetSqlstr4PADAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The HttpRequest indexer searches the query string, form, cookies and server
            // variables, and ?? turns a missing value into an empty string.
            string type = request["Type"] ?? "";
            string tempid = request["tempid"] ?? "";
            string displaytempid = request["displaytempid"] ?? "";//要显示的临时变短id
            string para = request["para"] ?? "";
            string forward = request["forward"] ?? "";

            // Quotes are doubled because orderDwid goes inside quoted literals in the HBGB and
            // NQGB SQL.
            string orderDwid = (request["orderDwid"] ?? "").Replace("'", "''");//hb排序

            string personRight = UserRight.GetPersonRight();
            string nodeid = UserRight.GetNodeId();

            QueryResultAction query = new QueryResultAction();
            string resultstring = "";
            #region 包括带照片的人员列表
            // dt starts with seven shared columns. SGGB adds two and HBGB or NQGB add four, so the
            // object arrays added below must have exactly 9 or 11 values in this order.
            DataTable dt = new DataTable();
            DataColumn newCol;

            newCol = new DataColumn("A00");
            dt.Columns.Add(newCol);
            newCol = new DataColumn("type");
            dt.Columns.Add(newCol);
            newCol = new DataColumn("typename");
            dt.Columns.Add(newCol);
            newCol = new DataColumn("A0101");
            dt.Columns.Add(newCol);
            newCol = new DataColumn("BJXA0106");
            dt.Columns.Add(newCol);
            newCol = new DataColumn("PersonBaseInf");
            dt.Columns.Add(newCol);
            newCol = new DataColumn("A0215");
            dt.Columns.Add(newCol);

            if (type == "SGGB" || type == "SGGB")
            {
                newCol = new DataColumn("BJXA0274");
                dt.Columns.Add(newCol);
                newCol = new DataColumn("MarkInfo");
                dt.Columns.Add(newCol);

            }
            if (type == "HBGB" || type == "NQGB")
            {
                newCol = new DataColumn("pyfx");
                dt.Columns.Add(newCol);
                newCol = new DataColumn("pycs");
                dt.Columns.Add(newCol);
                newCol = new DataColumn("tzqk");
                dt.Columns.Add(newCol);
                newCol = new DataColumn("MarkInfo");
                dt.Columns.Add(newCol);
            }
            #endregion

            #region 按照type编写需要执行的SQL
            if (type == "SGGB")//三干报表
            {
                // Split always returns at least one element, so an empty displaytempid still runs
                // one pass with an empty id.
                string[] psids = displaytempid.Split(',');
                if (psids.Length > 0)
                {
                    DataTable alltable = new DataTable();

                    for (int i = 0; i < psids.Length; i++)
                    {
                        // Each id yields its own SQL text, and CRLF pairs become spaces before
                        // placeholders are filled.
                        resultstring = query.GetSqlString(request, form, tempid, psids[i], personRight);
                        resultstring = resultstring.Replace("\r\n", " ");
                        if ((resultstring.ToUpper().IndexOf(" distinct ") > 0) && resultstring.ToUpper().IndexOf(" order ") > 0)
                        {
                            resultstring = resultstring.Replace(" distinct ", " ");
                        }
                        resultstring = SetParamValue(resultstring, para);

                        resultstring = resultstring.Replace("${nodeid}", nodeid);

                        // Result columns are read by name, so the saved query must return A00,
                        // type, typename, A0101, BJXA0106, PersonBaseInf, A0215, BJXA0274 and
                        // MarkInfo.
                        DataTable temptable = DataSource.ExecuteQuery(resultstring);

                        if (temptable.Rows.Count > 0)
                        {
                            for (int j = 0; j < temptable.Rows.Count; j++)
                            {
                                dt.Rows.Add(new object[] { temptable.Rows[j]["A00"] + "",
                                                                temptable.Rows[j]["type"] + "",
                                                                temptable.Rows[j]["typename"] + "",
                                                                temptable.Rows[j]["A0101"] + "",
                                                                temptable.Rows[j]["BJXA0106"] + "",
                                                                temptable.Rows[j]["PersonBaseInf"] + "",
                                                                temptable.Rows[j]["A0215"] + "",
                                                                temptable.Rows[j]["BJXA0274"] + "",
                                                                temptable.Rows[j]["MarkInfo"] + "" });
                            }
                            // The same query is run again as INSERT INTO a temp table, so its
                            // select list must match the ten temp-table columns by position. Only
                            // a00 and a0101 come back, read with READ UNCOMMITTED isolation, and
                            // they are merged across ids into alltable.
                            string temp_sql = @"CREATE TABLE #temphbtbl  ( a00 UNIQUEIDENTIFIER,porder VARCHAR(50),TYPE NVARCHAR(10),typename NVARCHAR(50),markinfo      NVARCHAR(500),a0101 NVARCHAR(50),a0215 NVARCHAR(500),personbaseinf NVARCHAR(1000),bjxa0106 NVARCHAR(500),bjxa0274 NVARCHAR(500)  )
                             INSERT INTO #temphbtbl  {0}
                             SELECT a00,a0101
                             FROM   #temphbtbl  
                             DROP   TABLE   #temphbtbl ";
                            temp_sql = string.Format(temp_sql, resultstring);
                            temptable = DataSource.ExecuteQuery_ISOLATIONLEVEL(temp_sql, DataSource.e_TRANSACTION_ISOLATION_LEVEL.READ_UNCOMMITTED);
                            alltable.Merge(temptable);
                        }
                    }
                    // The merged table replaces any previous session value under "personSelect".
                    if (alltable != null)
                    {
                        HttpSessionState session = HttpContext.Current.Session;
                        session["personSelect"] = alltable;
                    }
                }

            }
            if (type == "HBGB")//后备housebei
            {
                // The edit-right text is used as a subquery of b00 values. hasRight is "1" only
                // when orderDwid is among them, and it is passed on to the procedure.
                string editRight = UserRight.GetUnitEditRight();
                string hasRightsql = @"select b.b00 from b01 b 
		            inner join ({0}) ut on ut.b00=b.b00
                    where b.b00='{1}'";
                hasRightsql = string.Format(hasRightsql, editRight, orderDwid);
                string hasRight = "0";
                DataTable tttb = DataSource.ExecuteQuery(hasRightsql);

                if (tttb != null && tttb.Rows.Count > 0)
                {
                    hasRight = "1";
                }
                // The procedure is called once here for the display rows, and again below through
                // INSERT ... EXEC for the session list.
                resultstring = "exec dbo.GetHouBeiSql @b00='{0}',@dataliststyle= 'photo' ,@type='all',@hasRight='{1}'";
                resultstring = string.Format(resultstring, orderDwid, hasRight);
                DataTable temptable = DataSource.ExecuteQuery(resultstring);
                if (temptable.Rows.Count > 0)
                {
                    for (int j = 0; j < temptable.Rows.Count; j++)
                    {
                        // Procedure columns map by name onto dt: 姓名 to A0101, zwmc to A0215 and
                        // 调整情况 to tzqk.
                        dt.Rows.Add(new object[]{   temptable.Rows[j]["A00"] + "",
                                                                temptable.Rows[j]["type"] + "",
                                                                temptable.Rows[j]["typename"] + "",
                                                                temptable.Rows[j]["姓名"] + "",
                                                                temptable.Rows[j]["BJXA0106"] + "",
                                                                temptable.Rows[j]["PersonBaseInf"] + "",
                                                                temptable.Rows[j]["zwmc"] + "",
                                                                temptable.Rows[j]["pyfx"] + "",
                                                                temptable.Rows[j]["pycs"] + "",
                                                                temptable.Rows[j]["调整情况"] + "",
                                                                temptable.Rows[j]["MarkInfo"] + "",
                              
                                                                });
                    }
                    // INSERT ... EXEC needs the temp table's seventeen columns to match the
                    // procedure's result set in order and type. The select then joins a01 to
                    // return a00 and a0101 for the session.
                    string temp_sql = @"CREATE TABLE #temphbtbl(a00 UNIQUEIDENTIFIER ,MarkInfo NVARCHAR(50) ,姓名 NVARCHAR(50) ,BJXa0106 NVARCHAR(500) ,PersonBaseInf NVARCHAR(2000) ,type NVARCHAR(20) ,typename NVARCHAR(60) ,pyfx NVARCHAR(500) ,pycs NVARCHAR(500) ,调整情况 NVARCHAR(50) ,zwmc NVARCHAR(500) ,排序0 NVARCHAR(10) , 排序1 NVARCHAR(10) ,排序2 INT ,排序3 NVARCHAR(50) ,排序4 NVARCHAR(50) ,排序5 NVARCHAR(50) )
                     INSERT INTO #temphbtbl
                            EXEC dbo.GetHouBeiSql @b00='{0}',@dataliststyle= 'photo' ,@type='all',@hasRight='{1}'
                    SELECT a01.a00,a01.a0101 
                    FROM   #temphbtbl  a 
                    INNER JOIN a01 ON a01.a00 =a.a00  
                     DROP   TABLE   #temphbtbl ";
                    temp_sql = string.Format(temp_sql, orderDwid, hasRight);

                    temptable = DataSource.ExecuteQuery_ISOLATIONLEVEL(temp_sql, DataSource.e_TRANSACTION_ISOLATION_LEVEL.READ_UNCOMMITTED);
                    if (temptable != null)
                    {
                        HttpSessionState session = HttpContext.Current.Session;
                        session["personSelect"] = temptable;
                    }
                }


            }
            if (type == "NQGB")
            {


                string editRight = UserRight.GetUnitEditRight();
                string hasRightsql = @"select b.b00 from b01 b 
		            inner join ({0}) ut on ut.b00=b.b00
                    where b.b00='{1}'";
                hasRightsql = string.Format(hasRightsql, editRight, orderDwid);
                string hasRight = "0";
                DataTable tttb = DataSource.ExecuteQuery(hasRightsql);

                if (tttb != null && tttb.Rows.Count > 0)
                {
                    hasRight = "1";
                }

                // Selects people who have a bjja25 row marked bjja2599 = '1', an empty BJJA2511
                // and a01.bjxa0109 = 1. They must belong to the unit either through a shared
                // Show_Group in NQGB_B01_NODE_R, or directly when their unit has no record there.
                // Any BJJA2501 containing '5000' is reported as type '5000'. The five 排序 columns
                // set the order, with fixed values (a long string of 9s, 9999, the current date)
                // standing in for missing data.
                resultstring = @"  
                    SELECT DISTINCT a01.a00 
					,A01.A0101 AS [姓名] 
					,A01.A0101 
					,A01.BJXa0106
					,a01_function.GetPersonBaseInf as PersonBaseInf
					,A02_Function.MarkInfo 
                    ,CASE WHEN  CHARINDEX('5000',bjja25.BJJA2501 )>0 THEN '5000' else bjja25.BJJA2501 end as type 
                    ,dbo.GetPeiyangfangxiang(a01.a00) as pyfx
                    ,dbo.GetPeiyangcuoshi(a01.a00) as pycs
                    ,a01_function.a02_a0215_all_mingce  as a0215
                    ,BJ251.inpfrq AS [排序1]
                    , dbo.GetNQGBOrder('{0}',a01.a00) as [排序2]
	                , (case when BJ251.dmcod='300' and (A01_Function.A05_A0501B_Dmcod='0122' or A01_Function.A05_A0501B_Dmcod='QY02')  THEN A01_Function.a01_order ELSE '9999999999-9999999999-9999999999-9999999999' END) AS [排序3]
	                , (case when isnull(zb09.dmcod,'')='' then 9999 else zb09.inpfrq end) as [排序4]
	                ,isnull( a01_function.curgradetime,getdate()) AS [排序5]
                    FROM      a01 
		            inner join bjja25 on bjja25.a00=a01.a00 and bjja25.bjja2599='1' 
                    left join BJ251 on bjja25.BJJA2501 = BJ251.Dmcod
		            LEFT JOIN zb01 AS zb01 ON zb01.dmcod = a01.a0111b
                    LEFT JOIN a01_function ON a01.a00 = a01_function.a00
                    LEFT JOIN a02_function ON a02_function.a00=a01.a00 and a02_function.a0201b='{0}'
                    LEFT JOIN gb4762 a01_a0141_gb4762 ON a01.a0141 = a01_a0141_gb4762.dmcod 
                    LEFT JOIN zb09 ON A01_Function.A05_A0501B_Dmcod  = zb09.dmcod
                    LEFT JOIN GB22611 ON a01.a0104 = GB22611.dmcod
                    LEFT JOIN GB3304 ON GB3304.dmcod = a01.A0117   
                    left join b01 on b01.b00=a01.bjxa0118 
                    inner join (
                        select  distinct A01.a00 from A01
                        inner join A02_function on A01.a00=A02_function.A00 
                        inner join NQGB_B01_NODE_R a on A02_function.a0201b=a.b00
                        INNER JOIN NQGB_B01_NODE_R b ON a.Show_Group=b.Show_Group
                        WHERE b.b00='{0}'
                        UNION
                        select  distinct a01.a00 as col1 from a01  
                        INNER join a02_function on a01.a00=a02_function.a00 
                        LEFT JOIN nqgb_b01_node_r c ON c.b00=a02_function.a0201b
                        WHERE dbo.A02_Function.a0201b= '{0}' AND c.Recordid IS null
                    ) tj on tj.a00 = a01.a00
                    where isnull(bjja25.BJJA2511,'') = '' and a01.bjxa0109 = 1
                    order by [排序1],[排序2],[排序3],[排序4],[排序5]  ";
                resultstring = string.Format(resultstring, orderDwid);
                DataTable temptable = DataSource.ExecuteQuery(resultstring);
                if (temptable.Rows.Count > 0)
                {
                    for (int j = 0; j < temptable.Rows.Count; j++)
                    {
                        // NQGB leaves typename and tzqk empty. Unlike the other branches, the
                        // session receives the full query result rather than an a00/a0101 list.
                        dt.Rows.Add(new object[]{   temptable.Rows[j]["A00"] + "",
                                                                temptable.Rows[j]["type"] + "",
                                                                "",
                                                                temptable.Rows[j]["A0101"] + "",
                                                                temptable.Rows[j]["BJXa0106"] + "",
                                                                temptable.Rows[j]["PersonBaseInf"] + "",
                                                                temptable.Rows[j]["a0215"] + "",
                                                                temptable.Rows[j]["pyfx"] + "",
                                                                temptable.Rows[j]["pycs"] + "",
                                                                "",
                                                                temptable.Rows[j]["MarkInfo"] + "",
                              
                                                                });
                    }
                    HttpSessionState session = HttpContext.Current.Session;
                    session["personSelect"] = temptable;
                }


            }
            if (type == "ZGGB")//中管院
            {
                // ZGGB uses no predefined columns. The first result replaces dt with its own
                // schema, later ones are merged into it, and nothing is stored in the session.
                string[] psids = displaytempid.Split(',');
                if (psids.Length > 0)
                {
                    for (int i = 0; i < psids.Length; i++)
                    {
                        resultstring = query.GetSqlString(request, form, tempid, psids[i], personRight);
                        resultstring = resultstring.Replace("\r\n", " ");
                        if ((resultstring.ToUpper().IndexOf(" distinct ") > 0) && resultstring.ToUpper().IndexOf(" order ") > 0)
                        {
                            resultstring = resultstring.Replace(" distinct ", " ");
                        }
                        // Placeholder handling is the same as in the SGGB branch.
                        resultstring = SetParamValue(resultstring, para);

                        resultstring = resultstring.Replace("${nodeid}", nodeid);

                        DataTable temptable = DataSource.ExecuteQuery(resultstring);
                        if (i == 0) dt = temptable; else dt.Merge(temptable);
                    }
                }
            }

            #endregion
            // ZHAOPIAN_PATH must exist in the constant table; otherwise the Hashtable returns null
            // and ToString throws.
            string photopath = SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
            form.Ctx.Put("zhaopianpath", photopath);
            form.Ctx.Put("data", dt);
            // A Type value that matches no branch skips them all and forwards the empty
            // seven-column table.
            return mapping.FindForward(forward);
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        public string SetParamValue(string resultstring, string paramstr)
        {

            //标准参数

            resultstring = resultstring.Replace("${nodeid}", UserRight.GetNodeId());


            /*自定义的输入参数*/
            if (paramstr != "")
            {//sample [paraname]^del self-profession=57718cd4-b45b-42e5-b4b6-e38e32bc7b4d^self=3aeaca99-19b9-49c6-a180-37f267adbfa6^del self-profession-esc=#327401
                // paramstr holds name=value segments separated by '^', and empty segments are
                // skipped. Every non-empty segment must contain '='; otherwise IndexOf gives -1
                // and Substring throws.
                string[] paramstrArr = paramstr.Split('^');
                // paramArr gives positional aliases. The resolved value of each of the first three
                // segments also replaces the placeholder named by the entry at the same position.
                string[] paramArr = new string[] { "", "57718cd4-b45b-42e5-b4b6-e38e32bc7b4d", "3aeaca99-19b9-49c6-a180-37f267adbfa6" };

                for (int i = 0; i < paramstrArr.Length; i++)
                {
                    if (paramstrArr[i] != "")
                    {
                        string[] tmpArr = new string[] { "", "" };
                        tmpArr[0] = paramstrArr[i].Substring(0, paramstrArr[i].IndexOf('='));
                        tmpArr[1] = paramstrArr[i].Substring(paramstrArr[i].IndexOf('=') + 1);
                        // Spaces are removed and underscores become hyphens, so the name "a b_c"
                        // is matched as "ab-c".
                        tmpArr[0] = tmpArr[0].Replace(" ", "");
                        tmpArr[0] = tmpArr[0].Replace("_", "-");
                        //设置自定义杂数字相关参数
                        int tcount = resultstring.ToLower().IndexOf(tmpArr[0].ToLower());
                        // The name is looked up case-insensitively. IndexOf > 0 skips names that
                        // are absent, and also a name found only at the very start of the SQL.
                        if (tcount > 0)
                        {
                            DataTable dt = GetCodeTableInfo(tmpArr[0]);
                            string CodeTableName = "";
                            string CodeTableDealType = "";   //用在一般不用数据库的值(如：输入值)

                            // Without a BAP_QUERY_PARAMETER row, the value is used as typed with
                            // its quotes doubled.
                            if (dt.Rows.Count > 0)
                            {
                                CodeTableName = dt.Rows[0]["CodeTableName"] + "";
                                if (dt.Rows[0]["CodeTableDealType"] != null)
                                    CodeTableDealType = dt.Rows[0]["CodeTableDealType"] + "";
                            }

                            string paraValue = tmpArr[1].Replace("'", "''");
                            string tcc = paraValue;
                            // When a code table is set, DealType "1" keeps the typed value. Any
                            // other DealType converts the raw value through
                            // QueryCommon.GetValue_Dmcod, using '|' as the separator.
                            if (CodeTableName != "") //CodeType=A时调用
                            {
                                //精细设置
                                if (CodeTableDealType == "1")//值为1，说明之前的代码不需要数据库查询
                                    tcc = paraValue;
                                else
                                    tcc = QueryCommon.GetValue_Dmcod(tmpArr[1], CodeTableName, '|');
                            }

                            // For this one parameter id, a value holding ',' or ';' turns the LIKE
                            // patterns on a01.a0101 and a01.a0102 into IN lists, so "x;y" gives in
                            // ('x','y'). Each Replace first lowercases the whole statement,
                            // including values inserted before it.
                            if (tmpArr[0] == "6e253f71-33dc-4319-84e7-f7cad17eb85a" && (tmpArr[1].IndexOf(",") >= 0 || tmpArr[1].IndexOf(";") >= 0))
                            {
                                resultstring = resultstring.ToLower().Replace("a01.a0101 like '%${" + tmpArr[0].ToLower() + "}%'", "a01.a0101 in ('" + paraValue.Replace(",", "','").Replace(";", "','") + "') ");
                                resultstring = resultstring.ToLower().Replace("a01.a0102 like '%${" + tmpArr[0].ToLower() + "}%'", "a01.a0102 in ('" + paraValue.Replace(",", "','").Replace(";", "','") + "') ");
                                resultstring = resultstring.ToLower().Replace("replace(a01.a0101,' ','') like '%${" + tmpArr[0].ToLower() + "}%'", "replace(a01.a0101,' ','') in ('" + paraValue.Replace(",", "','").Replace(";", "','") + "') ");
                                resultstring = resultstring.ToLower().Replace("${" + tmpArr[0].ToLower() + "}", tcc);
                                string[] templist = paraValue.Replace(";", ",").Split(',');
                                // With two or more names, a [人员排序] CASE column is inserted before
                                // the first " from". It numbers the names in input order (x → 1, y
                                // → 2), and "order by [排序]" is switched to it so the rows follow
                                // the typed order.
                                if (templist.Length > 1)
                                {
                                    string tsql = ", [人员排序] = case  replace(a01.a0101,' ','')  ";
                                    for (int i1 = 0; i1 < templist.Length; i1++)
                                    {
                                        tsql = tsql + " when '" + templist[i1] + "' then " + (i1 + 1).ToString();
                                    }
                                    tsql = tsql + " end ";
                                    resultstring = resultstring.Insert(resultstring.IndexOf(" from"), tsql);
                                    resultstring = resultstring.Replace("order by [排序]", "order by [人员排序]");
                                }

                            }
                            else
                            {
                                // Other parameters replace their ${name} placeholder, matched in
                                // lowercase, with the resolved value.
                                resultstring = resultstring.ToLower().Replace("${" + tmpArr[0].ToLower() + "}", tcc);
                            }
                            if (i < 3)
                            {
                                resultstring = resultstring.ToLower().Replace("${" + paramArr[i] + "}", tcc);
                            }
                        }

                    }
                }

            }
            //去掉无用的参数
            //删除含$$的条件，去掉竖线...
            while (resultstring.IndexOf('$') > 0)
            {
                // Conditions are wrapped in pipes, and each pipe-delimited span that still holds a
                // '$' becomes 1=1. For example, "where |a.x='${p}'| and" becomes "where 1=1 and".
                // The loop stops once no '$' remains after the first character or no span matches,
                // and all remaining pipes are then removed.
                Regex rg = new Regex(@"\|[^|]*\$+[^|]*\|");
                Match m = rg.Match(resultstring);
                if (m.Success)
                {
                    string stmp = m.Value;
                    resultstring = resultstring.Replace(stmp, "1=1");
                }
                else
                {
                    break;
                }
            }
            resultstring = resultstring.Replace("|", "");

            return resultstring;

        }

        /// <summary>
        /// Returns the CodeTableName, CodeType and CodeTableDealType rows for one parameter id. A
        /// null id is treated as an empty string, and quotes are doubled.
        /// </summary>
        public DataTable GetCodeTableInfo(string paraid)
        {
            string strsql = "Select CodeTableName,CodeType,CodeTableDealType from BAP_QUERY_PARAMETER where paraID='" + (paraid ?? "").Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            return dt;
        }


    }
}
