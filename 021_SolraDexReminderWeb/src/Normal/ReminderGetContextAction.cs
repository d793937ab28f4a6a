/*
 * Builds one page of a reminder's result set for display. Execute loads the reminder's SQL and
 * view settings through ReminderContex, fills in the session's node and user, runs the query and
 * drops columns according to the view settings. It then cuts one page with GetPageSizeOfTabel and
 * counts pages with GetPageCount. When the first column is A00, B00 or D00, it joins that page's
 * IDs into an IN list with GetLastSignDelete and runs a second lookup. Paging numbers and both
 * tables go into form.Ctx.
 */
using System;
using System.Web;
using System.Data;
using log4net;
using ezWeb = SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.Reminder.Data;


namespace SolraDex.Reminder.Web.Normal
{
    class ReminderGetContextAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // ReminderID is required; a missing request value makes ToString throw before any
            // query runs.
            string ReminderID = request["ReminderID"].ToString();
            string strSqlAll = "";
            // Page size defaults to 23 and page number to 1; both stay strings until int.Parse,
            // which throws FormatException on non-numeric input.
            string pagesize = "23";
            string pagecount = "";
            string strPageNO = "";
            string dytxtype = "";
            string BaseInfo = "0";
            bool blIsNotExist_DisplayTmp = false;
            bool blIsNotExist_DisplayColumn = false;
            string strSystemID = "1011";
            // The session must hold NODE_ID and USER_ID, which are substituted into the reminder
            // SQL below.
            string strNodeID = HttpContext.Current.Session["NODE_ID"].ToString();
            string strUserID = HttpContext.Current.Session["USER_ID"].ToString();
            if (request["PageNo"] != null && request["PageNo"].ToString() != "")
            {
                strPageNO = request["PageNo"].ToString();

            }
            else
            {
                strPageNO = "1";

            }
            if (request["PageSize"] != null && request["PageSize"].ToString() != "")
            {
                pagesize = request["PageSize"].ToString();

            }

            ReminderContex dal = new ReminderContex();
            // The initial 1011 is always replaced here before the system ID is read.
            strSystemID = dal.GetSystemID(ReminderID).ToString();
            //判断ReminderID是否在定制视图表中存在
            DataTable dt_querryview = dal.GetQueryView(ReminderID);
            DataTable dt_querryviewcolumns = dal.GetQueryViewColumn(ReminderID);
            // Each flag becomes true when its table has rows; KeyCount is taken from the first
            // query-view row.
            if (dt_querryview != null)
            {
                if (dt_querryview.Rows.Count > 0)
                {
                    blIsNotExist_DisplayTmp = true;
                    BaseInfo = dt_querryview.Rows[0]["KeyCount"].ToString();
                }
            }
            if (dt_querryviewcolumns!=null)
            {
                if (dt_querryviewcolumns.Rows.Count>0)
                {
                    blIsNotExist_DisplayColumn = true;
                }
            }

            strSqlAll = new ReminderContex().GetSqlAll(ReminderID);
            //将传过来的参数机构，人员等等带入到sql语句中
            strSqlAll = strSqlAll.Replace("@NodeID", "'" + strNodeID.Replace("'", "''") + "'");
            strSqlAll = strSqlAll.Replace("@UserID", "'" + strUserID.Replace("'", "''") + "'");
            //执行sql语句，获取初步的结果集
            DataTable dt = DataSource.ExecuteQuery(strSqlAll);
            // With both a view and view columns, the first result column is dropped.
            if (blIsNotExist_DisplayTmp && blIsNotExist_DisplayColumn)
            {
                dt.Columns.RemoveAt(0);
            }
            // For system 2000 with a view but no view columns, KeyCount - 1 columns after the
            // first are dropped: with KeyCount 3, index 1 is removed twice, taking the original
            // second and third columns. KeyCount 0 or 1 removes nothing.
            if (blIsNotExist_DisplayTmp && !blIsNotExist_DisplayColumn&&strSystemID=="2000")
            {
                for (int i = 0; i < (int.Parse(BaseInfo) - 1); i++)
                {
                    dt.Columns.RemoveAt(1);
                }
            }
            // Paging uses the full row count: 50 rows at size 23 give 3 pages.
            DataTable dt_newInput = GetPageSizeOfTabel(dt, pagesize, strPageNO);
            pagecount = GetPageCount(pagesize, dt.Rows.Count.ToString()).ToString();
            // Offset of the page's first row, e.g. (3 - 1) * 23 = 46.
            string currentrowNO = ((int.Parse(strPageNO) - 1) * (int.Parse(pagesize))).ToString();
            //页面显示所需Hash
            form.Ctx.Put("PageSize", pagesize);
            form.Ctx.Put("ReminderID", ReminderID);
            form.Ctx.Put("total", dt.Rows.Count);
            form.Ctx.Put("currentRowsNo", int.Parse(currentrowNO));
            form.Ctx.Put("pageCount", int.Parse(pagecount));
            form.Ctx.Put("currentPageno", int.Parse(strPageNO));
            // Previous and next numbers are not clamped: page 1 yields 0 and the last page yields
            // one past the page count.
            form.Ctx.Put("prePageno", (int.Parse(strPageNO) - 1));
            form.Ctx.Put("nextPageno", (int.Parse(strPageNO) + 1));
            form.Ctx.Put("strSystemID", strSystemID);
            form.Ctx.Put("blIsNotExist_DisplayTmp", blIsNotExist_DisplayTmp);
            form.Ctx.Put("blIsNotExist_DisplayColumn", blIsNotExist_DisplayColumn);
            form.Ctx.Put("displaydata", dt_newInput);
            form.Ctx.Put("displaycolumns", dt_querryviewcolumns);
            if (dt != null && dt.Columns.Count > 0)
            {
                // The page table shares dt's schema, so its first column name picks the lookup;
                // any other name leaves dyTxType empty, skips the second query and leaves dt_type
                // an empty table.
                if (dt_newInput.Columns[0].ToString() == "A00")
                {
                    dytxtype = "personTx";
                }
                else if (dt_newInput.Columns[0].ToString() == "B00")
                {
                    dytxtype = "unitTx";
                }
                else if (dt_newInput.Columns[0].ToString() == "D00")
                {
                    dytxtype = "organTx";
                }

            }
            form.Ctx.Put("dyTxType", dytxtype);

            string personID = "";
            string unitID = "";
            string organID = "";
            string getpersoninfo = "select a00,bjxa0111 from a01 where a00 in ( ";
            string getunitinfo = "select b00,b0131 from b01 where b00 in ( ";
            string getorganinfo = "select d00,d0121 from d01 where d00 in ( ";
            DataTable dyDataTable = new DataTable();
            if (dytxtype == "personTx")
            {
                // Joins the page's first-column values, strips the trailing comma, splits them
                // again and quotes each with single quotes doubled: IDs 7 and 9 give "select
                // a00,bjxa0111 from a01 where a00 in ( '7','9')". An empty page gives in ( '').
                for (int i = 0; i < dt_newInput.Rows.Count; i++)
                {
                    personID += dt_newInput.Rows[i].ItemArray[0].ToString() + ",";
                }
                personID = GetLastSignDelete(personID, ",");
                string[] strtemp = personID.Split(',');
                for (int i = 0; i < strtemp.Length; i++)
                {
                    getpersoninfo += "'" + strtemp[i].Replace("'", "''") + "',";
                }
                getpersoninfo = GetLastSignDelete(getpersoninfo, ",");
                getpersoninfo += ")";
                dyDataTable = DataSource.ExecuteQuery(getpersoninfo);
                form.Ctx.Put("personID", personID);
            }
            else if (dytxtype == "unitTx")
            {
                // Same list building as the person branch, against b01 by b00.
                for (int i = 0; i < dt_newInput.Rows.Count; i++)
                {
                    unitID += dt_newInput.Rows[i].ItemArray[0].ToString() + ",";
                }
                unitID = GetLastSignDelete(unitID, ",");
                string[] strtemp = unitID.Split(',');
                for (int i = 0; i < strtemp.Length; i++)
                {
                    getunitinfo += "'" + strtemp[i].Replace("'", "''") + "',";
                }
                getunitinfo = GetLastSignDelete(getunitinfo, ",");
                getunitinfo += ")";
                dyDataTable = DataSource.ExecuteQuery(getunitinfo);
                form.Ctx.Put("unitID", unitID);
            }
            else if (dytxtype == "organTx")
            {
                // Same list building, against d01 by d00.
                for (int i = 0; i < dt_newInput.Rows.Count; i++)
                {
                    organID += dt_newInput.Rows[i].ItemArray[0].ToString() + ",";
                }
                organID = GetLastSignDelete(organID, ",");
                string[] strtemp = organID.Split(',');
                for (int i = 0; i < strtemp.Length; i++)
                {
                    getorganinfo += "'" + strtemp[i].Replace("'", "''") + "',";
                }
                getorganinfo = GetLastSignDelete(getorganinfo, ",");
                getorganinfo += ")";
                dyDataTable = DataSource.ExecuteQuery(getorganinfo);
                form.Ctx.Put("organID", organID);
            }

            form.Ctx.Put("dt_type", dyDataTable);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 计算页面数
        /// </summary>
        /// <param name="_rowsCount">页面总记录数</param>
        public int GetPageCount(string _pagesize, string _rowsCount)
        {
            // Ceiling division: 50 rows at size 23 give 2 remainder 4, so 3 pages; 46 rows give
            // exactly 2 and 0 rows give 0. A page size of 0 throws DivideByZeroException.
            int pageSize = Int32.Parse(_pagesize);
            int rowCount = Int32.Parse(_rowsCount);
            int pageCount = 0;
            //计算获得总页数
            if (rowCount % pageSize > 0)
                pageCount = rowCount / pageSize + 1;
            else
                pageCount = rowCount / pageSize;
            return pageCount;
        }
        /// <summary>
        /// 当前表进行分页
        /// </summary>
        public DataTable GetPageSizeOfTabel(DataTable dt, string _pagesize, string _pageNO)
        {
            // Copies rows from index pageSize * (pageNow - 1) up to the smaller of pageSize *
            // pageNow and the row count into a table with dt's schema: page 3 at size 23 over 50
            // rows copies indexes 46 to 49. A page past the end copies nothing; the page number
            // must be at least 1.
            int pageSize = Int32.Parse(_pagesize);
            int pageNow = Int32.Parse(_pageNO);
            int recordIndex;
            DataTable newdt = new DataTable();
            newdt = dt.Clone();//现获取查询页面表结构
            //计算每页最后记录的下一条记录在总的记录集中的索引
            if (dt.Rows.Count - pageSize * pageNow >= 0)
            {
                recordIndex = pageSize * pageNow;
            }
            else
            {
                recordIndex = dt.Rows.Count;
            }
            int beginNo = pageSize * (pageNow - 1);
            for (int i = beginNo; i < recordIndex; i++)
            {
                DataRow newrow = dt.Rows[i];
                newdt.ImportRow(newrow);
            }
            return newdt;
        }
        /// <summary>
        /// Removes one trailing character when the last occurrence of sign ends the string, so
        /// "a,b," becomes "a,b"; null returns an empty string, and only one trailing sign is
        /// removed.
        /// </summary>
        public static string GetLastSignDelete(string Str, string sign)
        {
            if (Str == null)
            {
                return "";
            }
            else
            {
                if (Str.Length > 0)
                {
                    if (Str.LastIndexOf(sign) == Str.Length - 1)
                    {
                        Str = Str.Substring(0, Str.Length - 1);
                    }
                }
                return Str;
            }
        }
    }
}
