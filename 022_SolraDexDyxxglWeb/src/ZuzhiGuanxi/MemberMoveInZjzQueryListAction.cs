/*
 * Lists zhengjianzhiInLog records for the session's node, or for nodes whose parentnodeid in
 * Z_Nodetree_PartyHiber is that node, with optional filters and in-memory paging. Execute first
 * calls clearNotExistZip, which deletes log rows whose zip path is set but has no file under the
 * application path. It then reads paging and filter values from the request or context and builds
 * the query with QueryCondition. It loads every matching row and cuts the current page with
 * GetCurPageTable and GetPageCount. Page flags and the filter string go back into the context so
 * the next page request can reuse them.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Controller;
using System.Data;
using SolraDex.Report.Data;
using System.IO;
using SolraDex.ezWeb;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveInZjzQueryListAction : Action
    {
        public override  ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Runs before the query, so rows it deletes never appear in this listing.
            clearNotExistZip();
            string urlparms = request["urlparms"];
            // NODE_ID must be in the session; a missing value makes ToString throw.
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            string curpage = QueryWebCommon.GetContextValue(form, request, "curpage");
            string pagecount = QueryWebCommon.GetContextValue(form, request, "pagecount");
            string sqlstring = QueryWebCommon.GetContextValue(form, request, "sqlstring");
            DataTable resultTable = new DataTable();
            // Defaults are page 1 and 50 rows per page.
            if (curpage == "")
            {
                curpage = "1";
            }
            if (pagesize == "" || pagesize == "0")
            {
                
                pagesize = "50";
            }
            string whereSql = "";
            string sql = "";

            DataTable dataCountTable = new DataTable();
            string filter = urlparms;
            // urlparms takes priority. sqlstring carries the previous filter between page
            // requests.
            if (String.IsNullOrEmpty(filter))
            {
                filter = sqlstring;
            }
            {
                // Keeps rows whose target unit is attached to this node, or to a node listed under
                // it in Z_Nodetree_PartyHiber.
                sql = string.Format(@" SELECT  a.RecordId ,
                                a.ToOrgan ,
                                a.ToOrgan_D00 ,
                                a.FromOrgan ,
                                a.FromOrganTel ,
                                dbo.DateFmt4(a.MoveInDate) MoveInDate ,
                                a.MoveInType ,
                                a.MoveInPersonDesc ,
                                a.zhengjianzhiInErrZipPath ,
                                b.DmCpt intype
                        FROM    zhengjianzhiInLog a
                                inner join D01_node_r as r on a.ToOrgan_D00 = r.D00
			                    left join Z_Nodetree_PartyHiber k on r.nodeid = k.nodeid 
                                LEFT JOIN dbo.ZB60 b ON a.MoveInType = b.Dmcod
                        WHERE   1 = 1  	and (r.NodeID = '{0}' or k.parentnodeid = '{0}')", nodeid);
                if (filter != null && filter != "")
                {
                    whereSql = QueryCondition(filter);
                }
                sql += whereSql;
                sql += "  ORDER BY MoveInDate DESC,LogDate DESC,FromOrgan,ToOrgan";
                // All matching rows are loaded here; paging is done in memory below.
                dataCountTable = DataSource.ExecuteQuery(sql);
                // The filter is stored as sqlstring, so the next page request repeats the same
                // conditions.
                sqlstring = filter ?? "";
            }
            // With fewer rows than the page size, pagesize shrinks to the row count and everything
            // fits on one page. For example, 12 rows with size 50 give pagesize "12" and pagecount
            // "1"; zero rows give pagesize "0".
            if (int.Parse(pagesize) > dataCountTable.Rows.Count)
            {
                pagesize = dataCountTable.Rows.Count.ToString();
                curpage = "1";
                pagecount = "1";
                resultTable = dataCountTable;
            }
            else
            {
                // curpage is used as given. A page number beyond the last page yields an empty
                // table.
                resultTable = GetCurPageTable(dataCountTable, pagesize, curpage);
                pagecount = GetPageCount(pagesize, dataCountTable.Rows.Count).ToString();
            }
            string isFirstPage = "";
            string isLastPage = "";
            string existPrePage = "";
            string existNextPage = "";
            // isFirstPage is "yes" when the current page is not page 1. isLastPage is "yes" when
            // it is not the last page.
            if (int.Parse(curpage) != 1)
            {
                isFirstPage = "yes";
            }
            if (int.Parse(curpage) != int.Parse(pagecount))
            {
                isLastPage = "yes";
            }
            // prepage and nextpage are "yes" only when that neighbouring page exists.
            if ((int.Parse(curpage) - 1) > 0)
            {
                existPrePage = "yes";
            }
            if ((int.Parse(curpage) + 1) <= int.Parse(pagecount))
            {
                existNextPage = "yes";
            }
            form.Ctx.Put("prepage", existPrePage);
            form.Ctx.Put("sqlstring", sqlstring);
            form.Ctx.Put("lastpage", isLastPage);
            form.Ctx.Put("firstpage", isFirstPage);
            form.Ctx.Put("nextpage", existNextPage);
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("curpage", curpage);
            // rowcount and AllCount both hold the total number of matching rows, not the rows on
            // this page.
            form.Ctx.Put("rowcount", dataCountTable.Rows.Count.ToString());
            form.Ctx.Put("AllCount", dataCountTable.Rows.Count.ToString());
            form.Ctx.Put("pagecount", pagecount);
            form.Ctx.Put("moveOutInfos", resultTable);
            return mapping.FindForward("success");
        }
        public int GetPageCount(string _pagesize, int rowcount)
        {
            // Ceiling division. For example, 101 rows with size 50 give 3 pages, and 0 rows give
            // 0.
            int pagesize = Int32.Parse(_pagesize);
            int page;
            if (rowcount > 0)
            {
                page = rowcount / pagesize;
                int pagemod = rowcount % pagesize;

                if (pagemod > 0)
                {
                    page++;
                }
                else if (pagemod == 0)
                {
                    page = page;
                }
                else
                {
                    page--;
                }
            }
            else
            {
                page = 0;
            }
            return page;
        }
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            // The page number is one-based. Rows from size*(page-1) up to min(size*page, row
            // count) are copied; for example, size 50, page 2 and 80 rows give rows 50 to 79.
            // Clone copies only the schema, so rows are added with ImportRow.
            int _Pagesize = Int32.Parse(_pagesize);
            int _PageNo = Int32.Parse(_pageNo);
            int end;
            DataTable dtNew = new DataTable();
            dtNew = _dt.Clone();
            if (_dt.Rows.Count - _Pagesize * _PageNo < 0)
            {
                end = _dt.Rows.Count;
            }
            else
            {
                end = _Pagesize * _PageNo;
            }
            int start = _Pagesize * (_PageNo - 1);
            for (int i = start; i < end; i++)
            {
                DataRow dr = _dt.Rows[i];
                dtNew.ImportRow(dr);
            }
            return dtNew;
        }

        public string QueryCondition(string info)
        {
            // Expects five comma-separated key=value pairs in a fixed order: target unit id,
            // source unit, move-in type, start date, end date. Keys are ignored and only position
            // matters. Fewer than five parts, or a part without "=", throws
            // IndexOutOfRangeException.
            string[] conditions = info.Split(',');
            string toOrgan_D00 = conditions[0].Split('=')[1];//转入单位ID
            string fromOrgan = conditions[1].Split('=')[1];//转出单位
            string moveInType = conditions[2].Split('=')[1];//转入类型
            string startDate = conditions[3].Split('=')[1];//开始时间
            string endDate = conditions[4].Split('=')[1];//结束时间

            string sql = "";
            if (toOrgan_D00.Trim() != "")
            { sql = sql + " and ToOrgan_D00 ='" + toOrgan_D00.Trim().Replace("'", "''") + "' "; }
            if (fromOrgan.Trim() != "")
            { sql = sql + " and ( REPLACE(fromOrgan,' ','')  like '%" + fromOrgan.Trim().Replace("'", "''") + "%')"; }

            if (moveInType.Trim() != "")
            { sql = sql + " and MoveInType ='" + moveInType.Trim().Replace("'", "''") + "' "; }
            // DATEDIFF by day keeps rows on or after the start day and on or before the end day,
            // comparing whole days.
            if (startDate.Trim() != "")
            { sql = sql + " and DATEDIFF(day, MoveInDate, '" + startDate.Trim().Replace("'", "''") + "')<=0 "; }
            if (endDate.Trim() != "")
            { sql = sql + " and DATEDIFF(day, '" + endDate.Trim().Replace("'", "''") + "', MoveInDate)<=0 "; }
            return sql;
        }

        private void clearNotExistZip()
        {
            // Reads log rows for all nodes, not only the current one. Zip paths are resolved
            // against ezWeb.Constant.AppPath, and rows with an empty path are kept. Any exception
            // is swallowed, so the listing still runs.
            try
            {
                string rootDir = ezWeb.Constant.AppPath;
                DataTable dt = new DataTable();
                dt = DataSource.ExecuteQuery(@"SELECT a.RecordId,a.ToOrgan,a.ToOrgan_D00,a.FromOrgan,a.FromOrganTel,dbo.DateFmt4(a.MoveInDate) MoveInDate,a.MoveInType,a.MoveInPersonDesc,a.zhengjianzhiInErrZipPath,b.DmCpt intype FROM zhengjianzhiInLog a LEFT JOIN dbo.ZB60 b ON a.MoveInType = b.dmcod   ");
                if (dt == null)
                    return;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string zipfileName = dt.Rows[i]["zhengjianzhiInErrZipPath"] + "";
                    if (!File.Exists(Path.Combine(rootDir, zipfileName)) && !String.IsNullOrEmpty(zipfileName))
                    {
                        DataSource.ExecuteNonQuery("delete from zhengjianzhiInLog where RecordId = '" + dt.Rows[i]["RecordId"] + "'");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
