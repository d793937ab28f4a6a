/*
 * Serves a paged list of reserve cadre records for one unit. The unit id comes from "orderDwid",
 * or else from the value after "=" in "para". Execute builds a stored-procedure call through
 * GetShowSql, runs it, and keeps two session tables: "personSelect", holding id and name for batch
 * selection, and "filterColDt", holding the rows of the last load that had no filter. A later
 * request carrying filterColName reads that stored table, so an unfiltered load must come first.
 * The rows are then cut to one page with GetPageCount and GetCurPageTable, matched to the display
 * template's column settings, and put into form.Ctx with paging flags for the "success" view.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web ;
using SolraDex.Query.Data ;
using System.Collections ;
using System.Collections.Generic;
using SolraDex.Query.Web.Model ;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Web;
using System.Web.SessionState;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// GetHouBei 的摘要说明
    /// </summary>
    class GetHouBeiAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strDisplayTempID = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");
            string strTempID = QueryWebCommon.GetContextValue_GUID(form, request, "tempid");
            string strPara = QueryWebCommon.GetContextValue(form, request, "para");
            string strDecode = QueryWebCommon.GetContextValue(form, request, "decode");
            string strSqlString = QueryWebCommon.GetContextValue(form, request, "sqlstring");
            string strTempSql = QueryWebCommon.GetContextValue(form, request, "tempsql");
            string strSqlType = QueryWebCommon.GetContextValue(form, request, "sqlType");
            string strResultXml = QueryWebCommon.GetContextValue(form, request, "resultxml");
            string strIsSplit = QueryWebCommon.GetContextValue(form, request, "issplit") ?? "";
            string strOrderDwid = QueryWebCommon.GetContextValue(form, request, "orderDwid");
            string strUserID = HttpContext.Current.Session["USER_ID"].ToString();
            string strNodeID = HttpContext.Current.Session["NODE_ID"] + "";
            string strShowClass = QueryWebCommon.GetContextValue(form, request, "showclass");
            string strForward = QueryWebCommon.GetContextValue(form, request, "forward") ?? "";
            string strDataListStyle = QueryWebCommon.GetContextValue(form, request, "dataliststyle");
            string strIsWinOpen = QueryWebCommon.GetContextValue(form, request, "isWinOpen"); //为了初始页面选项框出现下拉滚动条
            string curpage = QueryWebCommon.GetContextValue(form, request, "curpage");//传入的当前页数
            string strPageSize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            System.Web.SessionState.HttpSessionState  session  = HttpContext.Current.Session;
            string strpagecount = QueryWebCommon.GetContextValue(form, request, "pagecount");//接收传过来的参数
            string filterColName = QueryWebCommon.GetContextValue(form, request, "filterColName");//接收传过来的列名
            string filterCondition = QueryWebCommon.GetContextValue(form, request, "filterCondition");//接收传过来的参数
  
            // "all" becomes 100000 so that int.Parse and the paging below still work. Any other
            // value must be an integer string, or int.Parse throws a FormatException.
            strPageSize = strPageSize == "all" ? "100000" : strPageSize;
            curpage = curpage == "" ? "1" : curpage;;//若curpage为空，即用户为第一次打开该页面，初始化为显示第一页
            strIsWinOpen = strIsWinOpen == "" ? "0" : strIsWinOpen;
            string strTempType = "Y";//固定为Y，表示高级查询
            string strPageChange = "/gbxxgl/gethoubei.do";
            strDataListStyle = strDataListStyle == "" ? "list" : strDataListStyle;

            string strPrePage = "";
            string strNextPage = "";
            string strIsShowAll = QueryWebCommon.GetContextValue(form, request, "isshowall");       //查看全库信息标志
            string sysName = QueryWebCommon.GetContextValue(form, request, "sysName");             //是否是子系统
            string toolBarStyle = QueryWebCommon.GetContextValue(form, request, "toolBarStyle");    //只显示工具栏图标还是工具栏上所有元素
            // Example: para "b00=1203" splits into exactly two parts, so orderDwid becomes "1203".
            // A para with no "=" or with more than one leaves it empty.
            if (strOrderDwid == "" && strPara.Split('=').Length == 2)
            {
                strOrderDwid = strPara.Split('=')[1];
            }

            //根据ID生成Sql信息并查询数据
            string sql = GetShowSql(strOrderDwid, strDataListStyle, "all");
            int index = 0;
            DataTable dtData = new DataTable();
            // The query runs once with type "all" whatever the style is. All later filtering and
            // paging happen in memory on dtData.
            dtData = DataSource.ExecuteQuery(sql);
            /*select批量选择功能 start*/ 
            DataTable dt_PersonSelect = new DataTable();
            DataColumn dc_PersonSelect_A00 = new DataColumn("A00");
            dt_PersonSelect.Columns.Add(dc_PersonSelect_A00);
            DataColumn dc_PersonSelect_A0101 = new DataColumn("A0101");
            dt_PersonSelect.Columns.Add(dc_PersonSelect_A0101);
            // Each row must have "A00" and "姓名" columns. The name is stored under "A0101", and the
            // finished table replaces any earlier "personSelect" in session.
            for (int k = 0; k < dtData.Rows.Count; k++)
            {
                DataRow dr = dt_PersonSelect.NewRow();
                dr["A00"] = dtData.Rows[k]["A00"].ToString();
                dr["A0101"] = dtData.Rows[k]["姓名"].ToString();
                dt_PersonSelect.Rows.Add(dr);
            }
            session["personSelect"] = dt_PersonSelect;
            /*end*/
            DataTable RetObjTable = new DataTable();
            // RetObjTable starts as the full result and is replaced below by the rows of the page
            // to display.
            RetObjTable = dtData;

            string str = "";
            string typeValue = "";
            //如果是类型过滤值
            //为了不显示前台查询过滤条件相同的呈现列；
            if (filterColName != "")
            {
                // The stored table is set only by an earlier request that had neither
                // filterColName nor filterCondition, so such a request must have run before in
                // this session. In this branch dtData itself stays unfiltered.
                DataTable filterColDt = (DataTable)session["filterColDt"];
                //从第一次加载的未进行类型列过滤的数据中选择出符合过滤条件的行；
                DataRow[] rows = filterColDt.Select(filterCondition);
                if (rows.Length > 0)
                {
                    DataTable dt = new DataTable();
                    //生成带条件的表
                    dt = dtData.Clone();
                    List<string> list = new List<string>();
                    foreach (DataRow dr in rows)
                    {
                        dt.Rows.Add(dr.ItemArray);
                    }

                    // Collects the distinct values of filterColName among the matching rows, sorts
                    // them and joins them with commas; for example, values "B", "A", "B" give
                    // "A,B". The Substring that drops the last comma is reached only when rows is
                    // non-empty, so the list has at least one entry.
                    for (int rowindex = 0; rowindex < dt.Rows.Count; rowindex++)
                    {
                        string str2 = dt.Rows[rowindex][filterColName].ToString();
                        if (!list.Contains(str2))
                        {
                            list.Add(str2);
                        }
                    }
                    list.Sort();
                    for (int lst = 0; lst < list.Count; lst++)
                    {
                        str += list[lst] + ",";
                    }
                    str = str.Substring(0, str.Length - 1);
                }

            }
            else
            {
                if (filterCondition != "")
                {

                    DataTable dt = new DataTable();
                    //生成带条件的表
                    dt = dtData.Clone();
                    // DataTable.Select takes a DataColumn filter expression. The matches are
                    // copied into a schema clone, so all later counts and paging use only the
                    // filtered rows.
                    DataRow[] rows = dtData.Select(filterCondition);
                    foreach (DataRow dr in rows)
                    {
                        dt.Rows.Add(dr.ItemArray);
                    }
                    dtData = dt;
                }

                // 如果是显示前所有的数据，则对其进行过滤.....
                else
                {
                    // Only a load with no filter of either kind refreshes the stored table that
                    // filterColName requests later read.
                    session["filterColDt"] = dtData;
                }

            }

            // Example: pagesize 10 with 8 rows, or isshowall "1", gives a single page whatever
            // curpage was, with pagecount "0" when there are no rows. With 25 rows and curpage 3,
            // the else branch yields pagecount "3" and the rows at indexes 20 to 24.
            if (int.Parse(strPageSize) > dtData.Rows.Count || strIsShowAll == "1")
            {

                curpage = "1";
                strpagecount = dtData.Rows.Count == 0 ? "0" : "1";
                RetObjTable = dtData;
            }
            else
            {
                RetObjTable = GetCurPageTable(dtData, strPageSize, curpage);
                strpagecount = GetPageCount(strPageSize, dtData.Rows.Count).ToString();
            }


            //整理模板名与分组信息，并添加到Ctx
            BAP_QUERY_DISPLAY_TEMPLATEDAO objTempDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATE tempObject = new BAP_QUERY_DISPLAY_TEMPLATE();
            // The template must be found, since its GroupId and KeyCount are read below.
            tempObject = objTempDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(strDisplayTempID);
            //根据模板显示列的顺序将栏目名和排序列添加到Ctx中
            BAP_QUERY_DISPLAY_COLUMNSDAO displaycolDAO = new BAP_QUERY_DISPLAY_COLUMNSDAO();
            DataTable dtColumns = displaycolDAO.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(strDisplayTempID);

            // Replaces the sqlType sent in the request with the first character of the template's
            // GroupId. GroupId must be non-empty, or Substring throws.
            strSqlType = tempObject.GroupId.Substring(0, 1);
            if (dtColumns.Rows.Count > 0)
            {
                Hashtable colHt = new Hashtable();
                // colHt maps each upper-cased result column name to the row index of its setting
                // in dtColumns, compared without regard to case; for example, column "xm" matching
                // row 2's "XM" gives "XM" -> 2. Hashtable.Add throws if two rows of dtColumns
                // match the same column.
                for (int i = 0; i < RetObjTable.Columns.Count; i++)
                {
                    for (int j = 0; j < dtColumns.Rows.Count; j++)
                    {
                        if (RetObjTable.Columns[i].ToString().ToUpper() == dtColumns.Rows[j]["ColumnName"].ToString().ToUpper())
                        {
                            colHt.Add(RetObjTable.Columns[i].ToString().ToUpper(), j);
                        }
                    }
                }
                form.Ctx.Put("colHt", colHt);
                form.Ctx.Put("dtColumns", dtColumns);
            }

            // For photo and report layouts, the link settings come from the first display column
            // whose source is one of the three name-column forms and which has a link url, style
            // or event. With no such row, the three keys are not set.
            if (strDataListStyle == "photo" || strDataListStyle == "report")
            {
                string linkSql = "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='" + (strDisplayTempID + "").Replace("'", "''") +
                               "' and (columnsource= 'A01.A0101' or columnsource='a01_Function.a01_a0101' or columnsource='dbo.a01_a0101(a01.a00)') and (link_url<>'' or link_style<>'' or link_event <>'' ) ";
                DataTable linkDT = DataSource.ExecuteQuery(linkSql);
                if (linkDT.Rows.Count > 0)
                {
                    form.Ctx.Put("link_url", linkDT.Rows[0][0] + "");
                    form.Ctx.Put("link_style", linkDT.Rows[0][1] + "");
                    form.Ctx.Put("link_event", linkDT.Rows[0][2] + "");
                }
            }

            //照片显示的路径
            string zhaopianpath = SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
            form.Ctx.Put("zhaopianpath", zhaopianpath);
            form.Ctx.Put("keycount", tempObject.KeyCount.ToString());
            form.Ctx.Put("tempType", strTempType);
            form.Ctx.Put("dtColumns", dtColumns);
            form.Ctx.Put("tempsql", strTempSql);
            form.Ctx.Put("pageChangeUrl", strPageChange);
            form.Ctx.Put("data", RetObjTable);
            form.Ctx.Put("strsql", sql);
            form.Ctx.Put("curpage", curpage);
            // Both counts are taken after filtering, so they give the filtered total, not the size
            // of the page.
            form.Ctx.Put("rowcount", dtData.Rows.Count.ToString());
            form.Ctx.Put("AllCount", dtData.Rows.Count.ToString());
            form.Ctx.Put("pagecount", strpagecount);

            // prepage is "yes" from page 2 on. nextpage is "yes" while curpage + 1 does not exceed
            // pagecount, so page 2 of 3 sets both flags and page 3 of 3 sets only prepage. With
            // pagecount "0", page 1 sets neither.
            if (int.Parse(curpage) - 1 > 0)
            {
                strPrePage = "yes";
            }
            if (!(int.Parse(curpage) + 1 > int.Parse(strpagecount)))
            {
                strNextPage = "yes";
            }
            form.Ctx.Put("prepage", strPrePage);
            form.Ctx.Put("nextpage", strNextPage);
            form.Ctx.Put("para", strPara);
            // index is the zero-based position of the page's first row; for example, pagesize 10
            // on page 3 gives 20. In the single-page case curpage is 1, so index is 0.
            index = int.Parse(strPageSize) * (int.Parse(curpage) - 1);
            form.Ctx.Put("index", index);

            // pagesize is switched back to "all" only after every int.Parse of it, because
            // int.Parse would reject that text.
            if (strIsShowAll == "1")
            {

                strPageSize = "all";
            }
            form.Ctx.Put("pagesize", strPageSize);

            form.Ctx.Put("dataliststyle", strDataListStyle);
            form.Ctx.Put("isshowall", strIsShowAll);
            form.Ctx.Put("resultxml", strResultXml);

            form.Ctx.Put("showclass", strShowClass);
            form.Ctx.Put("forward", strForward);
            form.Ctx.Put("displaytempid", strDisplayTempID);
            form.Ctx.Put("tempid", strTempID);
            form.Ctx.Put("sqlType", strSqlType);
            form.Ctx.Put("isWinOpen", strIsWinOpen);

            // The csqlfrom value is passed on under a different key, "strsqlfrom".
            string strSql_From = QueryWebCommon.GetContextValue( form, request, "csqlfrom");
            form.Ctx.Put("strsqlfrom", strSql_From);

            string multiselect = QueryWebCommon.GetContextValue(form, request, "multiselect");
            // An empty multiselect value defaults to "1".
            multiselect = multiselect == "" ? "1" : multiselect;
            form.Ctx.Put("multiselect", multiselect);
            form.Ctx.Put("displaytempid", strDisplayTempID);
            form.Ctx.Put("tempid", strTempID);
            form.Ctx.Put("sqlType", strSqlType);
            form.Ctx.Put("sysName", sysName);
            form.Ctx.Put("showclass", strShowClass);
            form.Ctx.Put("toolBarStyle", toolBarStyle);

            
            return mapping.FindForward("success");

        }
        /// <summary>
        /// 取后备干部列表对应的SQL
        /// </summary>
        /// <param name="b00"></param>
        /// <param name="dataliststyle"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetShowSql(string b00, string dataliststyle, string type)
        {
            string strSql = "";
            // Doubling single quotes keeps each value inside its quoted literal; for example, O'B
            // becomes 'O''B'.
            string safeB00 = (b00 + "").Replace("'", "''");
            string safeStyle = (dataliststyle + "").Replace("'", "''");
            string safeType = (type + "").Replace("'", "''");

            // The edit-right text is placed as a derived table that must expose a b00 column. The
            // check query returns a row only when b00 is one of the units this user may edit.
            string unitIds = SolraDex.GBXXGL.Web.UserRight.GetUnitEditRight();
            //判断是否修改后备信息的权限
            strSql = @"select b.b00 from b01 b 
			            inner join ({0}) ut on ut.b00=b.b00
                    where b.b00='{1}'";
            strSql = string.Format(strSql, unitIds, safeB00);
            string hasRight = "0";//默认没有权利
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt != null && dt.Rows.Count > 0)
            {
                hasRight = "1";//有权利
            }


            // Only the command text is returned; Execute runs it. hasRight is "1" or "0",
            // depending on the check above.
            strSql = "exec dbo.GetHouBeiSql @b00='{0}',@dataliststyle= '{1}' ,@type='{2}',@hasRight='{3}'";
            strSql = string.Format(strSql, safeB00, safeStyle, safeType, hasRight);
            return strSql;
        }



        /// <summary>
        /// 获取总页数
        /// </summary>
        /// <param name="_pagesize">每页的记录数</param>
        /// <param name="rowcount">总记录数</param>
        /// <returns>总页数</returns>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            int pagesize = int.Parse(_pagesize);
            int ret;
            // Rounds up: 25 rows at 10 per page gives 2 with remainder 5, so 3 pages, while 20
            // rows gives exactly 2. Zero rows gives 0 without dividing. pagesize must be non-zero
            // when rowcount is above zero, or the division throws DivideByZeroException.
            if (rowcount > 0)
            {
                ret = rowcount / pagesize;
                int a = rowcount % pagesize;
                if (a > 0)
                {
                    ret = ret + 1;
                }
                else if (a == 0)
                {
                    ret = ret;
                }
                else
                {
                    ret = ret - 1;
                }
            }
            else
            {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// 返回要显示的行集
        /// </summary>
        /// <param name="_dt">数据资料</param>
        /// <param name="pagesize">每页记录数</param>
        /// <param name="pageNo">当前页</param>
        /// <returns></returns>
        public System.Data.DataTable GetCurPageTable(System.Data.DataTable _dt, string _pagesize, string _pageNo)
        {           
            int pagesize = int.Parse(_pagesize);
            int pageNo = int.Parse(_pageNo);
            int endRow;
            DataTable retTable = new DataTable();
            // Clone copies the columns and constraints but no rows, so the imported rows fit the
            // same schema.
            retTable = _dt.Clone();
            // endRow is the smaller of the row count and pagesize * pageNo. With 25 rows, size 10
            // and page 3, endRow is 25 and startRow 20, so indexes 20 to 24 are copied. A page
            // past the end gives startRow >= endRow and an empty table. pageNo must be at least 1,
            // because 0 makes startRow negative and Rows[-10] throws.
            if ((_dt.Rows.Count - (pagesize * pageNo)) < 0)
            {
                endRow = _dt.Rows.Count;
            }
            else
            {
                endRow = pagesize * pageNo;
            }
            int startRow = pagesize * (pageNo - 1);
            for (int i = startRow; i < endRow; i++)
            {
                DataRow row = _dt.Rows[i];
                retTable.ImportRow(row);
            }
            return retTable;
        }
    }
}
