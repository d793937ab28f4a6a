/*
 * Serves a paged list of member transfers whose receiving node is the current session node. On a
 * first request, or when the posted query text differs from the copy kept in session, Execute
 * builds the SELECT, appends any filter clauses from QueryCondition, runs it and stores the text
 * in session under MemberMoveInQuerySql. Later page requests post that text back and run it again.
 * GetCurPageTable cuts the current page out of the full result and GetPageCount gives the number
 * of pages. The page, the counters and the navigation flags then go into the form context for the
 * success forward.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using NVelocity.Context;
using SolraDex.Dyxxgl.Web.Controller;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Dyxxgl.Data;
using System.Web;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
	/// <summary>
	/// P008_I1_S01_查询(组织关系)
	/// </summary>
	class MemberMoveInQueryListAction : SolraDex.ezWeb.Controller.Action
	{
        public override ActionForward Execute(System.Web.HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string urlparms = request["urlparms"];
            // Read with ToString and no check, so the request needs a session that already holds
            // NODE_ID; every query below filters on it.
            string NodeID = HttpContext.Current.Session["NODE_ID"].ToString();

            // The four values are read by name through QueryWebCommon.GetContextValue. An empty
            // curpage becomes 1 and an empty or zero pagesize becomes 18, so the Int32.Parse calls
            // below always see a positive size.
            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            string curpage = QueryWebCommon.GetContextValue(form, request, "curpage");
            string pagecount = QueryWebCommon.GetContextValue(form, request, "pagecount");
            string sqlString = QueryWebCommon.GetContextValue(form, request, "sqlstring");
            DataTable persons = new DataTable();

            if (curpage == "")
            {
                curpage = "1";
            }
            if (pagesize == "" || pagesize == "0")
            {
                pagesize = "18";
            }

            //查询子集条件语句
            string subQueryinfo = "";

            //组合查询语句
            string strSql = "";
            DataTable rows = new DataTable();

            // The query is rebuilt when none was posted or when the posted text differs from the
            // session copy. Otherwise the posted text equals the stored one and is run as it is,
            // which keeps the same filters while the user changes pages.
            if (sqlString == "" || sqlString != (HttpContext.Current.Session["MemberMoveInQuerySql"] as string))
            {
                if ((urlparms != null) && (urlparms != ""))
                {
                    //构建左侧查询条件 结合a37 a56
                    subQueryinfo = QueryCondition(urlparms);

                    // urlparms is a comma list; QueryCondition reads its first six fields and this
                    // code also reads a seventh, so a shorter list throws
                    // IndexOutOfRangeException.
                    string[] values = urlparms.Split(',');
                    // Takes the one character at position 8 of the sixth field, so that field must
                    // be at least nine characters long. A single space means no state filter; any
                    // other character is compared with dbo.Dygl_TransferPerson_State_Dmcod.
                    string queryname = values[5].Substring(8, 1).ToString();

                    // Everything after the first five characters of the seventh field, split on
                    // colons.
                    string year = values[6].Substring(5).ToString();
                    string[] years = year.Split(':');


                    // Every pass assigns the same text, which depends only on queryname, so the
                    // number of colon parts does not change the final query.
                    for (int i = 0; i < years.Length; i++)
                    {
                        if (queryname == " ")
                        {
                            // Dates are cut to yyyy-mm-dd by CONVERT style 20 into varchar(10),
                            // and a date equal to the literal 1905-03-14 is shown as an empty
                            // string.
                            strSql = " select a01.a00,a0101,GB22611.dmcpt as A0104,A3707B ,ZB60B.dmcpt as OutReason, p1.dmcpt as outOrgan,p2.dmcpt as inOrgan,z.fullname, case CONVERT(varchar(10) , ApplyTime, 20) when '1905-03-14' then '' else  CONVERT(varchar(10) , ApplyTime, 20) end as " +
                                      " [ApplyTime] ,dbo.Dygl_TransferPerson_State_Dmcpt(T_TransferPerson.a00) as ReceivedState, case CONVERT(varchar(10) , ReceivedTime, 20) when '1905-03-14' then '' else CONVERT(varchar(10) , ReceivedTime, 20) end as " +
                                      " [ReceivedTime]," +
                                      "f.contactphone as contactphone" +
                                      " from T_TransferPerson inner join a01 on a01.a00=T_TransferPerson.newa00 left join GB22611 on GB22611.dmcod=a01.A0104 left join A37  on A37.a00=a01.a00 and A3799 = 1 left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode left join ZB60B on ZB60B.dmcod=OutReason left join Z_NodeTree as f on f.nodeid=T_TransferPerson.FromNode " +
                                      " where toNode = '" + HttpContext.Current.Session["NODE_ID"].ToString() + "'";
                        }
                        else
                        {
                            strSql = " select a01.a00,a0101,GB22611.dmcpt as A0104,A3707B ,ZB60B.dmcpt as OutReason, p1.dmcpt as outOrgan,p2.dmcpt as inOrgan,z.fullname, case CONVERT(varchar(10) , ApplyTime, 20) when '1905-03-14' then '' else  CONVERT(varchar(10) , ApplyTime, 20) end as" +
                                      " [ApplyTime] ,dbo.Dygl_TransferPerson_State_Dmcpt(T_TransferPerson.a00) as ReceivedState, case CONVERT(varchar(10) , ReceivedTime, 20) when '1905-03-14' then '' else CONVERT(varchar(10) , ReceivedTime, 20) end as " +
                                      " [ReceivedTime]," +
                                      "f.contactphone as contactphone" +
                                      " from T_TransferPerson inner join a01 on a01.a00=T_TransferPerson.newa00 left join GB22611 on GB22611.dmcod=a01.A0104 left join A37  on A37.a00=a01.a00 and A3799 = 1 left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode left join ZB60B on ZB60B.dmcod=OutReason left join Z_NodeTree as f on f.nodeid=T_TransferPerson.FromNode" +
                                      " where toNode = '" + HttpContext.Current.Session["NODE_ID"].ToString() + "'" +
                                      " and dbo.Dygl_TransferPerson_State_Dmcod(T_TransferPerson.a00) ='" + queryname.Replace("'", "''") + "'";
                        }
                    }
                }
                else
                {
                    // Without urlparms the list holds every transfer into the current node, and
                    // subQueryinfo stays empty, so no filter clause is added.
                    strSql =
                    " select a01.a00, a0101,GB22611.dmcpt as A0104,A3707B ,ZB60B.dmcpt as OutReason, p1.dmcpt as outOrgan,p2.dmcpt as inOrgan,z.fullname, case CONVERT(varchar(10) , ApplyTime, 20) when '1905-03-14' then '' else  CONVERT(varchar(10) , ApplyTime, 20) end as" +
                    " [ApplyTime] ,dbo.Dygl_TransferPerson_State_Dmcpt(T_TransferPerson.a00) as ReceivedState, case CONVERT(varchar(10) , ReceivedTime, 20) when '1905-03-14' then '' else CONVERT(varchar(10) , ReceivedTime, 20) end as " +
                    " [ReceivedTime]," +
                    "f.contactphone as contactphone" +
                    " from T_TransferPerson inner join a01 on a01.a00=T_TransferPerson.newa00 left join GB22611 on GB22611.dmcod=a01.A0104 left join A37  on A37.a00=a01.a00 and A3799 = 1 left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode left join ZB60B on ZB60B.dmcod=OutReason left join Z_NodeTree as f on f.nodeid=T_TransferPerson.FromNode " +
                    " where toNode = '" + HttpContext.Current.Session["NODE_ID"].ToString() + "'";
                }
                //子查询
                strSql = strSql + subQueryinfo;
                rows = DataSource.ExecuteQuery(strSql);
                // Kept both for the context and in session, so the next page request can post it
                // back and pass the comparison above.
                sqlString = strSql;
                HttpContext.Current.Session["MemberMoveInQuerySql"] = strSql;
            }
            else
            {
                rows = DataSource.ExecuteQuery(sqlString);
            }
            ;


            //初始化分页相关设置
            if (Int32.Parse(pagesize) > rows.Rows.Count)
            {
                // When the page size is larger than the row count, the whole result becomes one
                // page and pagesize shrinks to the count. For example, 10 rows with size 18 give
                // pagesize 10, page 1 of 1. With no rows pagesize becomes 0, which the default
                // above turns back into 18 on the next request.
                pagesize = rows.Rows.Count.ToString();
                curpage = "1";
                pagecount = "1";
                persons = rows;
            }
            else
            {
                // Here the size is at most the row count, so GetPageCount never divides by zero.
                // For example, 40 rows at size 18 on page 3 give rows 36 to 39 and 3 pages.
                persons = GetCurPageTable(rows, pagesize, curpage);
                pagecount = GetPageCount(pagesize, rows.Rows.Count).ToString();
            }

            string firstpage = "";
            string lastpage = "";
            string prepage = "";
            string nextpage = "";

            // Each flag is either "yes" or empty. firstpage and prepage are set on any page after
            // page 1, and lastpage and nextpage are set when pages remain after the current one;
            // page 1 of 1 sets none.
            if (Int32.Parse(curpage) != 1)
            {
                firstpage = "yes";
            }
            if (Int32.Parse(curpage) != Int32.Parse(pagecount))
            {
                lastpage = "yes";
            }
            if (Int32.Parse(curpage) - 1 > 0)
            {
                prepage = "yes";
            }
            if (Int32.Parse(curpage) + 1 <= Int32.Parse(pagecount))
            {
                nextpage = "yes";
            }

            form.Ctx.Put("prepage", prepage);
            form.Ctx.Put("sqlstring", sqlString);
            form.Ctx.Put("lastpage", lastpage);
            form.Ctx.Put("firstpage", firstpage);
            form.Ctx.Put("nextpage", nextpage);
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("curpage", curpage);
            // rowcount and AllCount both hold the size of the full result, not the size of the
            // page.
            form.Ctx.Put("rowcount", rows.Rows.Count.ToString());
            form.Ctx.Put("AllCount", rows.Rows.Count.ToString());
            form.Ctx.Put("pagecount", pagecount);
            form.Ctx.Put("persons", persons);
            return mapping.FindForward("success");
        }

        //获取总页数
        public int GetPageCount(string _pagesize, int rowcount)
        {
            // Ceiling division of rowcount by pagesize. For example, 37 rows at 18 per page give 2
            // with remainder 1, so 3 pages, while 36 rows give exactly 2. A rowcount of zero or
            // less gives 0 pages.
            int pagesize = Int32.Parse(_pagesize);
            int pagecount;

            if (rowcount > 0)
            {
                pagecount = rowcount / pagesize;
                int modvalue = rowcount % pagesize;
                if (modvalue > 0)
                {
                    pagecount = pagecount + 1;
                }
                else if (modvalue == 0)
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

        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {

            int pagesize = Int32.Parse(_pagesize);
            int pageNo = Int32.Parse(_pageNo);
            int endRow;
            DataTable newdt = new DataTable();


            // Clone copies only the columns, and ImportRow later copies each row of the page into
            // that empty table, leaving _dt unchanged.
            newdt = _dt.Clone();
            // endRow is capped at the row count, so the last page may be short. A page number past
            // the end puts startRow at or above endRow and returns an empty table.
            if (_dt.Rows.Count - pagesize * pageNo < 0)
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
                DataRow dr = _dt.Rows[i];
                newdt.ImportRow(dr);

            }
            return newdt;
        }

        /// <summary>
        /// 一审查询构造查询条件(成员移接收查询)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string QueryCondition(string info)
        {
            // info is a comma list of key=value pairs read by position. Each value is the text
            // between the first '=' and any second one, and a field without '=' throws. Each
            // non-blank value adds one clause starting with " and ", so the result can be appended
            // straight after the WHERE built by Execute.
            string[] values = info.Split(',');
            string queryname = values[0].Split('=')[1];
            string QueryNode = values[1].Split('=')[1];
            string QueryReason = values[2].Split('=')[1];
            string kstime = values[3].Split('=')[1];
            string jztime = values[4].Split('=')[1];
            string IsReceived = values[5].Split('=')[1];
            string wherestr = "";
            if (queryname.Trim() != "")
            {
                // Names match as substrings with the spaces removed from a0101, so a search for
                // part of a name still finds a stored name written with spaces.
                wherestr = wherestr + " and  REPLACE(a0101,' ','')  like '%" + queryname.Trim().Replace("'", "''") + "%' ";
            }

            if (QueryNode.Trim() != "")
            {
                // The node code is mapped to a nodeid through d01_node_r and compared with the
                // source node of the transfer.
                wherestr = wherestr + " and T_TransferPerson.FromNode =(select nodeid from d01_node_r where d00='" + QueryNode.Trim().Replace("'", "''") + "') ";
            }

            if (QueryReason.Trim() != "")
            {
                wherestr = wherestr + " and OutReason ='" + QueryReason.Trim().Replace("'", "''") + "' ";
            }

            if (kstime.Trim() != "")
            {
                // DATEDIFF(day, ReceivedTime, kstime) <= 0 keeps transfers received on or after
                // the start day. The jztime clause below keeps those received on or before the end
                // day, so both bounds are inclusive by day.
                wherestr = wherestr + " and DATEDIFF(day, ReceivedTime, '" + kstime.Trim().Replace("'", "''") + "')<=0 ";
            }

            if (jztime.Trim() != "")
            {
                wherestr = wherestr + " and DATEDIFF(day, '" + jztime.Trim().Replace("'", "''") + "', ReceivedTime)<=0 ";
            }

            return wherestr;
        }

    }
}
