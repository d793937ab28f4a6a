/*
 * Cuts a DataTable down to one page of rows and works out page counts and previous/next flags for
 * a paging display. Get_ShowTable and GetPageCount take the page size as text, default it to 15
 * and accept "all" to show every row, while the _c variants accept only a numeric size. Every
 * paging method writes the resolved size into the public _pagesize field, so it holds the size
 * from the most recent call. The count from GetPageCount is the pagecount that IsHaveNextPage
 * compares against.
 */
using System;
using System.Data;

namespace SolraDex.GBXXGL.Web
{
    class PageCtrl
    {
        public String _pagesize;
        public PageCtrl() { }

        /// <summary>
        /// Returns the rows of page _pageNo, counting from 1. An empty or null size falls back to
        /// 15, but only an empty string is defaulted for the page number (to 1) and the flag (to
        /// "0").
        /// </summary>
        public DataTable Get_ShowTable(DataTable _dt, String tpagesize, String _pageNo, String isShowall)
        {
            int i;

            DataTable _newdt = new DataTable();
            if (tpagesize == "" || tpagesize == null)
            {
                _pagesize = "15";
            }
            else
            {
                _pagesize = tpagesize;
            }
            if (_pageNo == "")
            {
                _pageNo = "1";
            }
            if (isShowall == "")
            {
                isShowall = "0";
            }
            int ps = 0;
            // A size of "all" overrides the flag, so the whole table comes back and ps stays 0.
            if (_pagesize == "all")
            {
                isShowall = "1";
                
            }
            else
            {
                ps = int.Parse(_pagesize);    
            }
            
            int pno = int.Parse(_pageNo);
            if (isShowall == "0")
            {
                // Clone copies columns only, so the page table has the source schema and starts
                // empty.
                _newdt = _dt.Clone();
                // The end index is the smaller of the row count and ps*pno, so the last page may
                // be short: 37 rows, size 15, page 3 gives end 37 and start 30, which is rows 30
                // to 36.
                if (_dt.Rows.Count - ps * pno < 0)
                {
                    i = _dt.Rows.Count;
                }
                else
                {
                    i = ps * pno;
                }


                int m = ps * (pno - 1);
                // If the start lies past the last row the loop never runs, and an empty table with
                // the schema is returned.
                for (int j = m; j < i; j++)
                {
                    DataRow _row = _dt.Rows[j];
                    _newdt.ImportRow(_row);
                }
            }
            else //显示全部
            {
                // The caller's own table instance is returned, not a copy.
                _newdt = _dt;
            }
            return _newdt;
        }

        /// <summary>
        /// Returns 0 when rowcount is 0 or less, and 1 when showing all (flag "1" or size "all").
        /// Otherwise it returns rowcount divided by the size, rounded up.
        /// </summary>
        public int GetPageCount(String tpagesize, int rowcount, String isShowall)
        {
            int i;
            if (tpagesize == "" || tpagesize == null)
            {
                _pagesize = "15";
            }
            else
            {
                _pagesize = tpagesize;
            }
            int ps = 0;
            if (_pagesize == "all")
            {
                isShowall = "1";
                
            }
            else
            {
                ps = int.Parse(_pagesize);    
            }
            
            if (isShowall == "")
            {
                isShowall = "0";
            }
            if (rowcount > 0)
            {
                if (isShowall == "0")
                {
                    // Integer division plus one for any remainder rounds up: 37 rows at 15 per
                    // page gives 2 remainder 7, so 3 pages, while 30 rows gives exactly 2.
                    i = rowcount / ps;
                    int j = rowcount % ps;
                    if (j > 0)
                    {
                        i++;
                    }
                    else if (j == 0)
                    {
                        i = i;
                    }
                    else
                    {
                        i--;
                    }
                }
                else
                {
                    i = 1;
                }
            }
            else
            {
                i = 0;
            }
            return i;
        }

        //带查询
        public DataTable Get_ShowTable_c(DataTable _dt, String tpagesize, String _pageNo, String isShowall)
        {

            // Uses the same slicing as Get_ShowTable, but the size is parsed directly, so "all" is
            // not recognised and only isShowall "1" returns the whole table.
            int i;

            DataTable _newdt = new DataTable();
            if (tpagesize == "" || tpagesize == null)
            {
                _pagesize = "15";
            }
            else
            {
                _pagesize = tpagesize;
            }
            if (_pageNo == "")
            {
                _pageNo = "1";
            }
            if (isShowall == "")
            {
                isShowall = "0";
            }
            int ps = int.Parse(_pagesize);
            int pno = int.Parse(_pageNo);
            if (isShowall == "0")
            {
                _newdt = _dt.Clone();
                if (_dt.Rows.Count - ps * pno < 0)
                {
                    i = _dt.Rows.Count;
                }
                else
                {
                    i = ps * pno;
                }


                int m = ps * (pno - 1);
                for (int j = m; j < i; j++)
                {
                    DataRow _row = _dt.Rows[j];
                    _newdt.ImportRow(_row);
                }
            }
            else //显示全部
            {
                _newdt = _dt;
            }
            return _newdt;
        }

        /// <summary>
        /// Uses the same page-count rule as GetPageCount, but only an empty size is defaulted to
        /// 15, and "all" is not accepted because the size must parse as an integer.
        /// </summary>
        public int GetPageCount_c(String tpagesize,  int rowcount, String isShowall)
        {
            _pagesize = tpagesize;
            if (_pagesize == "")
            {
                _pagesize = "15";
            }
            int i;
            int ps = int.Parse(_pagesize);
            if (isShowall == "")
            {
                isShowall = "0";
            }
            if (rowcount > 0)
            {
                if (isShowall == "0")
                {
                    i = rowcount / ps;
                    int j = rowcount % ps;
                    if (j > 0)
                    {
                        i++;
                    }
                    else if (j == 0)
                    {
                        i = i;
                    }
                    else
                    {
                        i--;
                    }
                }
                else
                {
                    i = 1;
                }
            }
            else
            {
                i = 0;
            }
            return i;
        }

        /// <summary>
        /// 判断是否存在前一页
        /// </summary>
        /// <returns></returns>
        public String IsHavePrePage(String curpage)
        {
            String _result = "";
            // Yes only from page 2 up; page 1 gets an empty string rather than "no".
            if (int.Parse(curpage) - 1 > 0)
            {
                _result = "yes";
            }
            return _result;
        }

        /// <summary>
        /// 判断是否存在下一页
        /// </summary>
        /// <returns></returns>
        public String IsHaveNextPage(String curpage,String pagecount)
        {
            String _result = "";
            // Yes while curpage is below pagecount: page 2 of 3 gives "yes", page 3 of 3 gives an
            // empty string.
            if (!(int.Parse(curpage) + 1 > int.Parse(pagecount)))
            {
                _result = "yes";
            }
            return _result;
        }

    }
}
