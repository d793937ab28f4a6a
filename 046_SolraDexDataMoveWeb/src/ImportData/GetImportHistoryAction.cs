using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using System.Web;
using SolraDex.DataMove.Data;
using System.IO;


namespace SolraDex.DataMove.Web.ImportData
{
    class GetImportHistoryAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Runs before the query so entries whose error archive file no longer exists are gone
            // from the listing; a failure inside it is swallowed and never stops the page.
            clearNotExistZip();
            string condition = request["urlparms"];

            // Throws if the session has no NODE_ID; the listing covers this node and its direct
            // children in Z_Nodetree_PartyHiber.
            string G_nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            string _pagesize = WebCommon.GetContextValue(form, request, "pagesize");
            string _curpage = WebCommon.GetContextValue(form, request, "curpage");
            string _pagecount = WebCommon.GetContextValue(form, request, "pagecount");
            string sqlString = WebCommon.GetContextValue(form, request, "sqlstring");
            // A non-empty posted sqlstring only signals a paging request; the SQL actually run is
            // the copy kept in session, or empty when the session holds none, which rebuilds the
            // query.
            if (!string.IsNullOrEmpty(sqlString))
            {
                sqlString = HttpContext.Current.Session["ImportHistorySql"] as string ?? "";
            }


            DataTable persons = new DataTable();
            // Defaults: page 1 and 50 rows per page when the request gives no value (or a page
            // size of 0, which an empty listing echoes back).
            if (_curpage == "")
            {
                _curpage = "1";
            }
            if (_pagesize == "" || _pagesize == "0")
            {
                _pagesize = "50";
            }
            string condition1 = "";
            string sql = "";
            DataTable AllPerson = new DataTable();
            // The query is rebuilt and stored in session only when no earlier query is being
            // paged; later pages rerun the stored text so filters persist.
            if (sqlString == "")
            {
                sql = string.Format(@"SELECT  RecordId ,ImportDate ,ImportDesc ,ImportErrZipPath  FROM ImportDataLog  left join Z_Nodetree_PartyHiber k on ImportDataLog.nodeid = k.nodeid where (ImportDataLog.NodeID = '{0}' or k.parentnodeid = '{0}') ", G_nodeid);

                if (condition != null && condition != "")
                {
                    condition1 = QueryCondition(condition);
                }
                sql += condition1;
                sql += "  order by ImportDate desc";

                AllPerson = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql);
                sqlString = sql;
                HttpContext.Current.Session["ImportHistorySql"] = sql;
            }
            else
            {
                AllPerson = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqlString);
            }
            // When the page size exceeds the row count, everything fits on one page and the size
            // shrinks to the count; with zero rows the size becomes "0" and page count "1".
            if (int.Parse(_pagesize) > AllPerson.Rows.Count)
            {
                _pagesize = AllPerson.Rows.Count.ToString();
                _curpage = "1";
                _pagecount = "1";

                persons = AllPerson;
            }
            else
            {
                persons = GetCurPageTable(AllPerson, _pagesize, _curpage);
                _pagecount = GetPageCount(_pagesize, AllPerson.Rows.Count).ToString();
            }

            string firstpage = "";
            string lastpage = "";
            string prepage = "";
            string nextpage = "";
            // Each flag is "yes" or empty for the template; on page 1 of 3, firstpage and prepage
            // stay empty while lastpage and nextpage are "yes".
            if (int.Parse(_curpage) != 1)
            {
                firstpage = "yes";
            }
            if (int.Parse(_curpage) != int.Parse(_pagecount))
            {
                lastpage = "yes";
            }
            if (int.Parse(_curpage) - 1 > 0)
            {
                prepage = "yes";
            }
            if ((int.Parse(_curpage) + 1) <= (int.Parse(_pagecount)))
            {
                nextpage = "yes";
            }
            form.Ctx.Put("prepage", prepage);
            form.Ctx.Put("sqlstring", sqlString);
            form.Ctx.Put("lastpage", lastpage);
            form.Ctx.Put("firstpage", firstpage);
            form.Ctx.Put("nextpage", nextpage);
            form.Ctx.Put("pagesize", _pagesize);
            form.Ctx.Put("pagesize", _pagesize);
            form.Ctx.Put("curpage", _curpage);
            form.Ctx.Put("rowcount", AllPerson.Rows.Count.ToString());
            form.Ctx.Put("AllCount", AllPerson.Rows.Count.ToString());
            form.Ctx.Put("pagecount", _pagecount);
            form.Ctx.Put("persons", persons);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Ceiling division of rows by page size, with 0 pages for no rows; 120 rows at 50 per page
        /// give 2 full pages plus a remainder, so 3. A page size of 0 with rows present throws.
        /// </summary>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            int _size = int.Parse(_pagesize);
            int pagecount;
            if (rowcount > 0)
            {
                pagecount = rowcount / _size;
                int r = rowcount % _size;
                if (r > 0)
                {
                    pagecount++;
                }
                else
                {
                    if (r == 0)
                    {
                        pagecount = pagecount;
                    }
                    else
                    {
                        pagecount--;
                    }
                }
            }
            else
            {
                pagecount = 0;
            }
            return pagecount;
        }
        /// <summary>
        /// Copies rows of page _pageNo (1-based) into a table with the same schema; page 3 at 50
        /// rows covers indexes 100 to 149, cut at the last row.
        /// </summary>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            int _size = int.Parse(_pagesize);
            int _cur = int.Parse(_pageNo);
            int max;
            DataTable _curPageTable = new DataTable();
            _curPageTable = _dt.Clone();
            // Clamps the upper bound so the final partial page doesn't index past the table.
            if (_dt.Rows.Count - (_size * _cur) < 0)
            {
                max = _dt.Rows.Count;
            }
            else
            {
                max = _size * _cur;
            }
            int min = _size * (_cur - 1);
            for (int i = min; i < max; i++)
            {
                DataRow dr = _dt.Rows[i];
                _curPageTable.ImportRow(dr);
            }
            return _curPageTable;
        }
        /// <summary>
        /// 搜索条件转化为sql查询条件
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string QueryCondition(string info)
        {
            // Expects at least five comma-separated key=value pairs in fixed order: name, the
            // BJJC0331 value, operation type, start date, end date; fewer pieces or a pair without
            // '=' throws.
            string[] ordertype;
            ordertype = info.Split(',');
            string[] ns1 = ordertype[0].Split('=');
            string name = ns1[1];
            string[] ns2 = ordertype[1].Split('=');
            string vagrancy = ns2[1];
            string[] ns3 = ordertype[2].Split('=');
            string operateType = ns3[1];
            string[] ns4 = ordertype[3].Split('=');
            string startDate = ns4[1];
            string[] ns5 = ordertype[4].Split('=');
            string endDate = ns5[1];
            string condition = "";
            if (name.Trim() != "")
            { 
                // Each value has single quotes doubled before going into the SQL literal; the name
                // matches a0101 with spaces removed, or A0102.
                condition += " and ( REPLACE(a0101,' ','')  like '%" + name.Trim().Replace("'", "''") + "%'  or A0102 like '%" + name.Trim().Replace("'", "''") + "%')"; 
            }
            if (vagrancy.Trim() != "")
            {
                condition += " and BJJC0331 ='" + vagrancy.Trim().Replace("'", "''") + "' ";
            }
            if (operateType.Trim() != "")
            {
                condition +=" and BJJC0304 ='" + operateType.Trim().Replace("'", "''") + "' ";
            }
            if (startDate.Trim() != "")
            { 
                // Keeps rows whose BJJC0301 falls on or after the start day; the next filter keeps
                // rows on or before the end day.
                condition += " and DATEDIFF(day, BJJC0301, '" + startDate.Trim().Replace("'", "''") + "')<=0 ";
            }
            if (endDate.Trim() != "")
            {
                condition += " and DATEDIFF(day, '" + endDate.Trim().Replace("'", "''") + "', BJJC0301)<=0 ";
            }
            return condition;
        }

        #region 清除导出后，导出文件zip不存在的查询
        private void clearNotExistZip()
        {
            try
            {
                string path = SolraDex.ezWeb.Constant.AppPath;
                DataTable dtExportLogInfo = new DataTable();
                dtExportLogInfo = SolraDex.DataMove.Data.DataSource.ExecuteQuery("SELECT  RecordId ,ImportDate ,ImportDesc ,ImportErrZipPath  FROM ImportDataLog");
                if (dtExportLogInfo == null) return;
                for (int i = 0; i < dtExportLogInfo.Rows.Count; i++)
                {
                    string fileName = dtExportLogInfo.Rows[i]["ImportErrZipPath"] + "";
                    // Rows with an empty path are kept; only a named archive missing under the
                    // application path removes the record.
                    if (!File.Exists(Path.Combine(path, fileName)) && !string.IsNullOrEmpty(fileName))
                    {
                        DataSource.ExecuteNonQuery("delete from ImportDataLog where RecordId = '" + dtExportLogInfo.Rows[i]["RecordId"] + "'");
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion 清除
    }
}
