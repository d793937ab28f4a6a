/*
 * Shows one page of people linked to BJJC03 rows for the session's NODE_ID, with the total, the
 * page count and navigation flags. Execute either reuses the SQL string passed back from the
 * previous page or builds a new one from the filters in "urlparms". It runs the full query and
 * cuts one page out of the result with GetPageCount and GetCurPageTable. Everything the view
 * needs, including the SQL string for the next request, goes into form.Ctx before the "success"
 * forward.
 */
using System;
using System.Data;
using System.Web.SessionState;
using System.Web;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Controller;


namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// Stateless action: every value it uses comes from the request, the form context or the
    /// session.
    /// </summary>
    class transferQueryDisplayAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Runs the whole query on each request and pages it in memory, so the page size never
        /// limits what the database returns.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string urlParms = request["urlparms"];
            string strOrgID = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            string _pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            string _curpage = QueryWebCommon.GetContextValue(form, request, "curpage");
            string _pagecount = QueryWebCommon.GetContextValue(form, request, "pagecount");
            string strSql = QueryWebCommon.GetContextValue(form, request, "sqlstring");
            DataTable tableResult = new DataTable();
            // Empty paging values default to page 1 with 18 rows per page.
            if (_curpage == "")
                _curpage = "1";
            if (_pagesize == "")
            {
                _pagesize = "18";
            }
            string sqlWhere = "";
            DataTable lsttable = new DataTable();
            // Every query starts with this fixed text and is limited to rows whose BJJC03.nodeid
            // is the session's NODE_ID, so the session must hold that key or ToString throws.
            string sqlBase = "select distinct a01.a00,a01.a0101 as a0101,IsNull(gb22611_A0104.dmcpt,'') as A0104,CONVERT(varchar(10) , A0107, 20) as A0107 ,IsNull(gb3304_A0117.dmcpt,'') as A0117, CONVERT(varchar(10) ,BJJC03.BJJC0321 , 20) as BJJC0321, BJJC03.BJJC0331 as BJJC0331, CONVERT(varchar(10),BJJC03.BJJC0301,20) as BJJC0301, IsNull(ZB60B.dmcpt,'') as BJJC0304, BJJC03.BJJC0311 as BJJC0311  from a01  left join gb22611 as gb22611_A0104 on a01.a0104=gb22611_A0104.dmcod  left join gb3304 as gb3304_A0117 on a01.a0117 = gb3304_A0117.dmcod  left join BJJC03 on BJJC03.A00 = a01.a00 left join ZB60B on ZB60B.dmcod = BJJC03.BJJC0304 where   BJJC03.nodeid='" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'";
            // A returned SQL string is reused only if it is exactly sqlBase plus a tail that
            // IsQueryCondition accepts; anything else is dropped and the query is rebuilt from
            // urlparms.
            if (strSql != "" && !(strSql.StartsWith(sqlBase, StringComparison.Ordinal) && IsQueryCondition(strSql.Substring(sqlBase.Length))))
            {
                strSql = "";
            }
            if (strSql == "")
            {
                // With no urlparms the query has no extra filter and lists every matching row for
                // the node.
                if (urlParms != null && urlParms != "")
                {
                    sqlWhere = QueryCondition(urlParms);
                }
                string sqlStr = sqlBase;
                sqlStr = sqlStr + sqlWhere;
                lsttable = DataSource.ExecuteQuery(sqlStr);
                strSql = sqlStr;
            }
            else
            {
                lsttable = DataSource.ExecuteQuery(strSql);
            }
            // Saves the requested size before it may be shrunk, so the next request asks for 18
            // again and not for the smaller row count.
            string storedPageSize = _pagesize;
            // For example, 10 rows with size 18 take this branch and show all 10 rows as page 1 of
            // 1. With 40 rows the else branch gives 3 pages. With 0 rows the page size becomes 0
            // and the page count 1.
            if (int.Parse(_pagesize) > lsttable.Rows.Count)
            {
                _pagesize = lsttable.Rows.Count.ToString();
                _curpage = "1";
                _pagecount = "1";
                tableResult = lsttable;
            }
            else
            {
                tableResult = GetCurPageTable(lsttable, _pagesize, _curpage);
                _pagecount = GetPageCount(_pagesize, lsttable.Rows.Count).ToString();
            }

            // Each flag is "yes" or empty; on page 1 of 1 all four stay empty.
            string firstPage = "";
            string lastPage = "";
            string prePage = "";
            string nextPage = "";
            //firstpage
            if (int.Parse(_curpage) != 1)
                firstPage = "yes";
            //lastpage
            if (int.Parse(_curpage) != int.Parse(_pagecount))
                lastPage = "yes";
            //prepage
            if (int.Parse(_curpage) - 1 > 0)
                prePage = "yes";
            //nextpage
            if (int.Parse(_curpage) + 1 <= int.Parse(_pagecount))
                nextPage = "yes";
            // "rowcount" and "AllCount" both hold the total row count, not the size of the current
            // page.
            form.Ctx.Put("prepage", prePage);
            form.Ctx.Put("sqlstring", strSql);
            form.Ctx.Put("lastpage", lastPage);
            form.Ctx.Put("firstpage", firstPage);
            form.Ctx.Put("nextpage", nextPage);
            form.Ctx.Put("pagesize", storedPageSize);
            form.Ctx.Put("pagesize", storedPageSize);
            form.Ctx.Put("curpage", _curpage);
            form.Ctx.Put("rowcount", lsttable.Rows.Count.ToString());
            form.Ctx.Put("AllCount", lsttable.Rows.Count.ToString());
            form.Ctx.Put("pagecount", _pagecount);
            form.Ctx.Put("persons", tableResult);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Rounds up. For example, 40 rows and size 18 give 40/18 = 2 with 4 left over, so 3 pages.
        /// Zero rows give 0 pages. A size of 0 with rows present throws DivideByZeroException.
        /// </summary>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            int pagesize = int.Parse(_pagesize);
            int pagecount;
            if (rowcount > 0)
            {
                pagecount = rowcount / pagesize;
                int dividend = rowcount % pagesize;
                if (dividend > 0)
                {
                    pagecount = pagecount + 1;
                }
                else if (dividend == 0)
                {
                    pagecount = pagecount;
                }
                else
                {
                    pagecount = pagecount - 1;
                }
            }
            else
            {
                pagecount = 0;
            }
            return pagecount;
        }

        /// <summary>
        /// Copies the rows from index size*(page-1) up to the smaller of size*page and the row
        /// count into an empty clone of the table. For example, 40 rows, size 18, page 3 copy rows
        /// 36 to 39. A page number past the end copies nothing.
        /// </summary>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            int pagesize = int.Parse(_pagesize);
            int pageNo = int.Parse(_pageNo);
            int pageend;
            DataTable newdt = new DataTable();
            newdt = _dt.Clone();
            if (_dt.Rows.Count - pagesize * pageNo < 0)
            {
                pageend = _dt.Rows.Count;
            }
            else
            {
                pageend = pagesize * pageNo;
            }
            int pagestart = pagesize * (pageNo - 1);
            for (int i = pagestart; i < pageend; i++)
            {
                DataRow row = _dt.Rows[i];
                newdt.ImportRow(row);
            }
            return newdt;
        }

        /// <summary>
        /// Reads three comma-separated "key=value" parts by position (name, BJJC0331, year); the
        /// keys are ignored. A value is the text between the first and second '='. Fewer than three
        /// parts, or a part with no '=', throws. For example, "a=Li,b=,c=2020" gives the name LIKE
        /// clause and the year clause only. Quotes are doubled. Spaces are removed from the stored
        /// name only.
        /// </summary>
        public string QueryCondition(string info)
        {
            string[] infos = info.Split(',');
            string a0101 = "";
            a0101 = infos[0].Split('=')[1];
            string bjjc0331 = "";
            bjjc0331 = infos[1].Split('=')[1];
            string bjjc0301 = "";
            bjjc0301 = infos[2].Split('=')[1];
            string strWhere = "";
            if (a0101.Trim() != "")
            {
                strWhere = strWhere + " and  REPLACE(a0101,' ','')  like '%" + a0101.Trim().Replace("'", "''") + "%' ";
            }
            if (bjjc0331.Trim() != "")
            {

                strWhere = strWhere + " and BJJC0331 ='" + bjjc0331.Trim().Replace("'", "''") + "' ";
            }
            if (bjjc0301.Trim() != "")
            {
                strWhere = strWhere + " and Year(BJJC03.BJJC0301)='" + bjjc0301.Trim().Replace("'", "''") + "' ";
            }
               return strWhere;
        }

        /// <summary>
        /// Accepts only what QueryCondition builds: its three clauses, each optional, in the same
        /// order, with the same spacing, and with no lone single quote inside a value. Any change
        /// to the clause text in QueryCondition needs the same change here.
        /// </summary>
        private static bool IsQueryCondition(string where)
        {
            return Regex.IsMatch(where, "^( and  REPLACE\\(a0101,' ',''\\)  like '%(?:[^']|'')*%' )?( and BJJC0331 ='(?:[^']|'')*' )?( and Year\\(BJJC03\\.BJJC0301\\)='(?:[^']|'')*' )?\\z");
        }
    }
}
