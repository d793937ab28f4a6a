/*
 * Lists the export history for the current node and its child nodes, one page at a time. Before
 * each listing, clearNotExistZip drops log rows whose zip files are no longer on disk. The first
 * request builds the query from the node id and an optional "urlparms" filter and stores it in the
 * session. Later requests that carry a sqlstring value rerun the stored copy instead. The full
 * result is fetched, GetPageCount and GetCurPageTable cut out the requested page, and the
 * navigation flags and counts go into the template context as strings.
 */
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Data;
using System.IO;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
namespace SolraDex.DataMove.Web.ExportData
{

    internal class GetExportHistoryAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            clearNotExistZip();
            string condition = request["urlparms"];
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            string pagesize = WebCommon.GetContextValue(form, request, "pagesize");
            string curpage = WebCommon.GetContextValue(form, request,"curpage");
            string pagecount = WebCommon.GetContextValue(form, request,"pagecount");
            string sqlstring = WebCommon.GetContextValue(form, request, "sqlstring");
            string savedSql = HttpContext.Current.Session["ExportHistorySql"] as string;
            DataTable newdt = new DataTable();
            // When the request leaves them empty, the defaults are page 1 and 50 rows per page; a
            // pagesize of "0" also becomes 50.
            if (curpage == "")
            {
                curpage = "1";
            }
            if (pagesize == "" || pagesize == "0")
            {
                pagesize = "50";
            }
            string strWhere = "";
            string strSql = "";
            DataTable dt = new DataTable();

            // The query is rebuilt when the page sends no sqlstring or the session has none. The
            // request's sqlstring value only decides which branch runs; the SQL that is executed
            // always comes from the session.
            if (sqlstring == "" || savedSql == null)
            {
                // Selects the node's own rows plus the rows of any node whose parentnodeid in
                // Z_Nodetree_PartyHiber is this node.
                strSql = string.Format(@"SELECT  RecordId ,ExportDate ,ExportDesc ,ExportDataZipPath ,ExportErrZipPath  FROM ExportDataLog left join Z_Nodetree_PartyHiber k on ExportDataLog.nodeid = k.nodeid where (ExportDataLog.NodeID = '{0}' or k.parentnodeid = '{0}') ", nodeid);
                if (condition != null && condition != "")
                {
                     strWhere = QueryCondition(condition);
                }

                strSql += strWhere;

                strSql += "  order by ExportDate desc";
                dt = DataSource.ExecuteQuery(strSql);
                sqlstring = strSql;
                HttpContext.Current.Session["ExportHistorySql"] = strSql;

            }
            else
            {
                sqlstring = savedSql;
                dt = DataSource.ExecuteQuery(sqlstring);
            }
            // When the page size is larger than the row count, everything fits on one page, so
            // pagesize is set to the row count. For example, 50 requested over 12 rows gives
            // pagesize 12 and page 1 of 1, and 0 rows gives pagesize "0". Equal counts take the
            // else branch: 50 rows at 50 per page gives one page from GetPageCount.
            if (int.Parse(pagesize) > dt.Rows.Count)
            {
                pagesize = dt.Rows.Count.ToString();
                curpage = "1";
                pagecount = "1";
                newdt = dt;
            }
            else
            {
                newdt = GetCurPageTable(dt, pagesize, curpage);
                pagecount = GetPageCount(pagesize, dt.Rows.Count).ToString();
            }

            string firstpage = "";
            string lastpage = "";
            string prepage = "";
            string nextpage = "";
            // firstpage and prepage are "yes" when the current page is not page 1. lastpage and
            // nextpage are "yes" when a later page exists. For example, page 2 of 3 sets all four.
            if (int.Parse(curpage) != 1)
            {
                firstpage = "yes";

            }
            if (int.Parse(curpage) != int.Parse(pagecount))
            {
                lastpage = "yes";

            }
            if (int.Parse(curpage) - 1 > 0)
            {
                prepage = "yes";
            }
            if (int.Parse(curpage) + 1 <= int.Parse(pagecount))
            {
                nextpage = "yes";
            }
            form.Ctx.Put("prepage", prepage);
            form.Ctx.Put("sqlstring", sqlstring);
            form.Ctx.Put("lastpage", lastpage);
            form.Ctx.Put("firstpage", firstpage);
            form.Ctx.Put("nextpage", nextpage);
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("curpage", curpage);
            form.Ctx.Put("rowcount", dt.Rows.Count.ToString());
            form.Ctx.Put("AllCount", dt.Rows.Count.ToString());
            form.Ctx.Put("pagecount", pagecount);
            form.Ctx.Put("persons", newdt);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Rounds the page count up. 101 rows at 50 per page gives 2 with remainder 1, so 3 pages;
        /// 100 rows gives exactly 2; zero rows gives 0.
        /// </summary>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            int pagesize = int.Parse(_pagesize);
            int pagecount;
            if (rowcount > 0)
            {
                pagecount = rowcount / pagesize;
                int intyushu = rowcount % pagesize;
                if (intyushu > 0)
                {
                    pagecount = pagecount + 1;
                }
                else if (intyushu == 0)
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
        /// Copies rows from pagesize*(pageNo-1) up to min(pagesize*pageNo, row count) into a clone
        /// that has the same columns. For example, page 3 at 50 per page over 120 rows copies rows
        /// 100 to 119. A page past the end starts at or beyond the end index, so the result is
        /// empty.
        /// </summary>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            int pagesize = int.Parse(_pagesize);
            int pageNo = int.Parse(_pageNo);

            int end;
            DataTable curPaeDt = new DataTable();
            curPaeDt = _dt.Clone();
            if ((_dt.Rows.Count - (pagesize * pageNo)) < 0)
            {
                end = _dt.Rows.Count;
            }
            else
            {
                end = pagesize * pageNo;
            }
            int start = pagesize * (pageNo - 1);
            DataRow dr;
            for (int i = start; i < end; i++)
            {
                dr = _dt.Rows[i];
                curPaeDt.ImportRow(dr);

            }
            return curPaeDt;
        }

        /// <summary>
        /// Expects at least five comma-separated "key=value" parts in a fixed order: name,
        /// BJJC0331, BJJC0304 and two dates. Only the text between the first and second "=" of each
        /// part is used, and its single quotes are doubled. Fewer parts, or a part with no "=",
        /// throws. Each value that is not blank adds one AND clause, so "n=Li,a=,b=,m=,i=" adds
        /// only the name LIKE clause.
        /// </summary>
        public string QueryCondition(string info)
        {
            string condition = info;
            string[] conditionStr = condition.Split(',');
            string queryname = conditionStr[0].Split('=')[1].Replace("'", "''");
            string a0331 = conditionStr[1].Split('=')[1].Replace("'", "''");
            string bjxa0304 = conditionStr[2].Split('=')[1].Replace("'", "''");
            string selMonth = conditionStr[3].Split('=')[1].Replace("'", "''");
            string selmonthInfo = conditionStr[4].Split('=')[1].Replace("'", "''");
            string strWhere = "";

            if (queryname.Trim() != "")
            {
                strWhere = strWhere + " and ( REPLACE(a0101,' ','')  like '%"+queryname.Trim()+"%'  or A0102 like '%"+queryname.Trim()+"%')";
            }
            if (a0331.Trim() != "")
            {
                strWhere = strWhere + " and BJJC0331 ='" + a0331.Trim() + "' ";
            }
            if (bjxa0304.Trim() != "")
            {
                strWhere = strWhere + " and BJJC0304 ='" + bjxa0304.Trim() + "' ";
            }
            if (selMonth.Trim() != "")
            {
                // DATEDIFF(day, BJJC0301, selMonth) <= 0 keeps rows whose BJJC0301 falls on or
                // after selMonth, so this value sets the lower bound.
                strWhere = strWhere + " and DATEDIFF(day, BJJC0301, '" + selMonth.Trim() + "')<=0 ";
            }
            if (selmonthInfo.Trim() != "")
            {
                // The arguments are swapped compared with the clause above, so this keeps rows
                // whose BJJC0301 falls on or before selmonthInfo, the upper bound.
                strWhere = strWhere + " and DATEDIFF(day, '" + selmonthInfo.Trim() + "', BJJC0301)<=0 ";
            }
            return strWhere;
        }
       
        /// <summary>
        /// For every log row, a non-empty data or error zip path that does not resolve to an
        /// existing file under DataExport causes the row to be deleted. Both checks can fire for
        /// the same row, and the second delete then finds nothing. Exceptions are swallowed so the
        /// listing still goes ahead.
        /// </summary>
        private void clearNotExistZip()
        {
            try
            {
                string filePath = Constant.AppPath + @"modules\datamove\ZipFolder\DataExport\";   // where ExportDown writes, paths logged relative to it
                DataTable dt = new DataTable();
                dt = DataSource.ExecuteQuery(@"SELECT  RecordId ,ExportDate ,ExportDesc ,ExportDataZipPath ,ExportErrZipPath  FROM ExportDataLog");

                if (dt == null) return;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string dataZipPath = dt.Rows[i]["ExportDataZipPath"] + "";
                    string errZipPath = dt.Rows[i]["ExportErrZipPath"] + "";

                    // The IsNullOrEmpty check keeps rows with no data zip, such as failure rows,
                    // from being deleted just because the folder path itself is not a file.
                    if (!System.IO.File.Exists(Path.Combine(filePath, dataZipPath)) && !string.IsNullOrEmpty(dataZipPath))
                    {
                        DataSource.ExecuteNonQuery(@"delete from ExportDataLog where RecordId = '" + dt.Rows[i]["RecordId"] + "'");
                    }

                    if (!System.IO.File.Exists(Path.Combine(filePath, errZipPath)) && !string.IsNullOrEmpty(errZipPath))
                    {
                        DataSource.ExecuteNonQuery(@"delete from ExportDataLog where RecordId = '" + dt.Rows[i]["RecordId"] + "'");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }        
    }
}
