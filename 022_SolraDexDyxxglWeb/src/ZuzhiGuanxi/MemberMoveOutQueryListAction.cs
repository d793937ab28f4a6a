/*
 * Lists the T_TransferPerson rows whose FromNode is the session's NODE_ID, joined to A01 and
 * several code tables, and pages them in memory. Filter text arrives as "urlparms" on the first
 * query and comes back as "sqlstring" when paging. QueryCondition turns that text into extra AND
 * clauses on the base query. The full result is loaded first; GetCurPageTable then copies one
 * page, GetPageCount gives the page total, and the paging flags and counts go into the context.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.BAP.Util;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveOutQueryListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The filter text is a comma-separated list of at least seven "name=value" pairs, read
            // by position here and in QueryCondition.
            string strCondition = request["urlparms"];
            string types = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            #region 定义变量
            string pagesize = SolraDex.Dyxxgl.Web.Controller.QueryWebCommon.GetContextValue(form, request, "pagesize");
            string curpage = SolraDex.Dyxxgl.Web.Controller.QueryWebCommon.GetContextValue(form, request, "curpage");
            string pagecount = SolraDex.Dyxxgl.Web.Controller.QueryWebCommon.GetContextValue(form, request, "pagecount");
            string psqlstring = SolraDex.Dyxxgl.Web.Controller.QueryWebCommon.GetContextValue(form, request, "sqlstring");
            System.Data.DataTable dt = new System.Data.DataTable();

            #endregion

            #region 参数配置
            if (curpage == "")
            {
                curpage = "1";
            }
            if (pagesize == "" || pagesize == "0")
            {
                // A missing or "0" page size defaults to 19. A non-numeric value makes the
                // int.Parse calls below throw.
                pagesize = "19";
            }

            #endregion

            #region 查询
            string queryCondition = "";
            string queryTransferPerson = "";
            System.Data.DataTable dt1 = new System.Data.DataTable();
            // 翻页时 sqlstring 带回的是查询条件，查询语句在服务端重新生成
            if (psqlstring != "")
            {
                // When paging, the sqlstring value carries the original filter text back, and it
                // takes precedence over urlparms.
                strCondition = psqlstring;
            }
            if (strCondition != null && strCondition != "")
            {
                queryCondition = QueryCondition(strCondition);
                string[] infoQuery = strCondition.Split(',');
                // state is the single character at index 8 of the sixth pair, and a pair shorter
                // than nine characters throws. A space there means no state filter; any other
                // value adds a Dygl_TransferPerson_State_Dmcod comparison.
                string state = infoQuery[5].Substring(8, 1).ToString().Replace("'", "''");
                // The seventh pair must be at least five characters long. Every pass of the loop
                // below assigns queryTransferPerson again from the same inputs, so allInfo only
                // sets how many passes run.
                string temp = infoQuery[6].Substring(5).ToString();
                string[] allInfo = temp.Split(':');
                for (int i = 0; i < allInfo.Length; i++)
                {
                    if (state == " ")
                    {
                        // A RefuseTime that equals the literal in the CASE is shown as an empty
                        // string. IsNotObbevik defaults to '0' when null.
                        queryTransferPerson = " select a01.a00,a0101,GB22611.dmcpt as A0104,A3707B as A3707B ,ZB60B.dmcpt as OutReason  , RefuseReason, p1.dmcpt as outOrgan,case when T_TransferPerson.ToOrganName is not NULL then T_TransferPerson.ToOrganName else p2.dmcpt end as inOrgan,"
                       + " CONVERT(varchar(10) , ApplyTime, 20) as [ApplyTime] ,case Refuse when 1 then '已退回'   else '未退回' end as Refuse, "
                       + " dbo.Dygl_TransferPerson_State_Dmcpt(a01.a00) as Receive, case CONVERT(varchar(10) , RefuseTime, 20) when '1905-03-14' then '' else CONVERT(varchar(10) , RefuseTime, 20) end as  [RefuseTime], isnull(T_TransferPerson.IsNotObbevik,'0') as IsNotObbevik"
                       + " from T_TransferPerson inner join a01 on a01.a00=T_TransferPerson.a00 "
                       + " left join GB22611 on GB22611.dmcod=a01.A0104"
                       + " left join A37  on A37.a00=a01.a00 and A3799 = 1"
                       + " left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode"
                       + " left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode"
                       + " left join ZB60B on ZB60B.dmcod=OutReason "
                       + " left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode "
                       + " where FromNode = '" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'";
                    }
                    else
                    {
                        queryTransferPerson = " select a01.a00,a0101,GB22611.dmcpt as A0104,A3707B as A3707B ,ZB60B.dmcpt as OutReason  , RefuseReason, p1.dmcpt as outOrgan,case when T_TransferPerson.ToOrganName is not NULL then T_TransferPerson.ToOrganName else p2.dmcpt end as inOrgan,"
                       + " CONVERT(varchar(10) , ApplyTime, 20) as [ApplyTime] ,case Refuse when 1 then '已退回'   else '未退回' end as Refuse, "
                       + " dbo.Dygl_TransferPerson_State_Dmcpt(a01.a00) as Receive, case CONVERT(varchar(10) , RefuseTime, 20) when '1905-03-14' then '' else CONVERT(varchar(10) , RefuseTime, 20) end as  [RefuseTime], isnull(T_TransferPerson.IsNotObbevik,'0') as IsNotObbevik"
                       + " from T_TransferPerson inner join a01 on a01.a00=T_TransferPerson.a00 "
                       + " left join GB22611 on GB22611.dmcod=a01.A0104"
                       + " left join A37  on A37.a00=a01.a00 and A3799 = 1"
                       + " left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode"
                       + " left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode"
                       + " left join ZB60B on ZB60B.dmcod=OutReason"
                       + " left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode"
                       + " where FromNode = '" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'"
                       + " and dbo.Dygl_TransferPerson_State_Dmcod(a01.a00) ='" + state + "'";
                    }
                }
            }
            else
            {
                queryTransferPerson = " select a01.a00,a0101,GB22611.dmcpt as A0104,A3707B as A3707B ,ZB60B.dmcpt as OutReason  , RefuseReason, p1.dmcpt as outOrgan,case when T_TransferPerson.ToOrganName is not NULL then T_TransferPerson.ToOrganName else p2.dmcpt end as inOrgan,"
                                    + " CONVERT(varchar(10) , ApplyTime, 20) as [ApplyTime] ,case Refuse when 1 then '已退回'   else '未退回' end as Refuse, "
                                    + " dbo.Dygl_TransferPerson_State_Dmcpt(a01.a00) as Receive, case CONVERT(varchar(10) , RefuseTime, 20) when '1905-03-14' then '' else CONVERT(varchar(10) , RefuseTime, 20) end as  [RefuseTime], isnull(T_TransferPerson.IsNotObbevik,'0') as IsNotObbevik"
                                    + " from T_TransferPerson inner join a01 on a01.a00=T_TransferPerson.a00 and FromNode = '" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'"
                                    + " left join GB22611 on GB22611.dmcod=a01.A0104"
                                    + " left join A37  on A37.a00=a01.a00 and A3799 = 1"
                                    + " left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode"
                                    + " left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode"
                                    + " left join ZB60B on ZB60B.dmcod=OutReason "
                                    + " left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode "
                                    + " where FromNode = '" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'";
            }
            // Every clause QueryCondition returns starts with " and ", so it always follows the
            // WHERE; with no filter text it is empty.
            queryTransferPerson = queryTransferPerson + queryCondition;
            dt1 = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(queryTransferPerson);
            // Saving the filter text lets the next page request rebuild the same query.
            psqlstring = strCondition ?? "";
            #endregion

             #region 分页处理

            // When every row fits on one page, pagesize shrinks to the row count and the page
            // becomes 1. For example, 7 rows at size 19 gives pagesize "7", and 0 rows gives
            // pagesize "0" with pagecount "1".
            if (int.Parse(pagesize) > dt1.Rows.Count)
            {
                pagesize = dt1.Rows.Count.ToString();
                curpage = "1";
                pagecount = "1";
                dt = dt1;
            }
            else
            {
                // Otherwise curpage is used as given. A page past the end makes loopMin exceed
                // loopMax; for example, 40 rows at size 19 on page 5 gives 76 and 40, which yields
                // an empty table.
                dt = GetCurPageTable(dt1, pagesize, curpage);
                pagecount = GetPageCount(pagesize, dt1.Rows.Count) + "";
            }
            #endregion

            #region 过滤方法
            string firstpage = "";
            string lastpage = "";
            string prepage = "";
            string nextpage = "";
            // Each flag is "yes" or empty: firstpage and prepage when not on page 1, lastpage when
            // not on the last page, and nextpage when curpage + 1 ≤ pagecount. Page 2 of 3 sets
            // all four.
            if (!(int.Parse(curpage) == 1))
            {
                firstpage = "yes";
            }
            if (!(int.Parse(curpage) == int.Parse(pagecount)))
            {
                lastpage = "yes";
            }
            if ((int.Parse(curpage) - 1) > 0)
            {
                prepage = "yes";
            }
            if (!((int.Parse(curpage) + 1) > int.Parse(pagecount)))
            {
                nextpage = "yes";
            }
            #endregion

            #region 赋值给模板
            form.Ctx.Put("prepage", prepage);
            form.Ctx.Put("sqlstring", psqlstring);
            form.Ctx.Put("lastpage", lastpage);
            form.Ctx.Put("firstpage", firstpage);
            // 下一页
            form.Ctx.Put("nextpage", nextpage);
            // pagesize is put twice with the same value, and the second put overwrites the first.
            form.Ctx.Put("pagesize", pagesize);
            // 分页大小
            form.Ctx.Put("pagesize", pagesize);
            // 当前页数
            form.Ctx.Put("curpage", curpage);
            // 记录总数
            form.Ctx.Put("rowcount", dt1.Rows.Count.ToString());
            // AllCount and rowcount both hold the unpaged row count.
            form.Ctx.Put("AllCount", dt1.Rows.Count.ToString());
            // 总页数				
            form.Ctx.Put("pagecount", pagecount);
            form.Ctx.Put("persons", dt);
            // 返回查看页面
            return mapping.FindForward("success");
            #endregion
        }

        /// <summary>
        /// 取得页数的方法
        /// </summary>
        /// <param name="_pagesize"></param>
        /// <returns></returns>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            // This is ceiling division. 40 rows at 19 per page is 2 with remainder 2, so 3 pages;
            // 38 rows gives exactly 2. The last else needs a negative remainder, which
            // non-negative counts never produce, and zero rows give 0.
            int pageSize = int.Parse(_pagesize);    /*每页显示记录条数*/
            int PageCount;
            if (rowcount > 0)
            {
                PageCount = rowcount / pageSize;    /*求得页数*/
                int PageCount2 = rowcount % pageSize;
                if (PageCount2 > 0)
                {
                    PageCount++;
                }
                else if (PageCount2 == 0)
                {
                    PageCount = PageCount;
                }
                else
                {
                    PageCount--;
                }
            }
            else
            {
                PageCount = 0;
            }
            return PageCount;
        }

        /// <summary>
        /// 取得数据的方法
        /// </summary>
        /// <param name="_dt"></param>
        /// <param name="_pagesize"></param>
        /// <param name="_pageNo"></param>
        /// <returns></returns>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            // Copies rows from size*(page-1) up to min(size*page, count) into a schema-only clone.
            // For example, page 3 at size 19 over 40 rows copies rows 38 and 39.
            int pageSize = int.Parse(_pagesize);    /*每页显示记录条数*/
            int iPageNo = int.Parse(_pageNo);       /*页码*/
            int loopMax;
            System.Data.DataTable dt2 = new System.Data.DataTable();
            dt2 = _dt.Clone();
            if ((_dt.Rows.Count - (pageSize * iPageNo)) < 0)
            {
                loopMax = _dt.Rows.Count;
            }
            else
            {
                loopMax = pageSize * iPageNo;
            }
            int loopMin = pageSize * (iPageNo - 1);
            for (int i = loopMin; i < loopMax; i++)
            {
                DataRow dr = _dt.Rows[i];
                dt2.ImportRow(dr);
            }
            return dt2;
        }
        public string QueryCondition(string info)
        {
            // Each of the first seven parts must contain "=", or Split('=')[1] throws. Only the
            // text between the first and second "=" is kept.
            string[] idQulifies = info.Split(',');
            string mytxtName = idQulifies[0].Split('=')[1].Replace("'", "''");       //转出姓名          
            string mytxtTransferTo = idQulifies[1].Split('=')[1].Replace("'", "''");      //转入单位 
            string myddlTransferReason = idQulifies[2].Split('=')[1].Replace("'", "''");  //转出原因
            string myStartDate = idQulifies[3].Split('=')[1].Replace("'", "''");     //起始日期
            string myEndDate = idQulifies[4].Split('=')[1].Replace("'", "''");      //结束日期
            // The receive state is not turned into a clause here, because Execute reads it by
            // position and filters on it separately.
            string myddlReceiveState = idQulifies[5].Split('=')[1].Replace("'", "''"); //接收状态
            string myddlReturnState = idQulifies[6].Split('=')[1].Replace("'", "''");    //退回状态    0:未退回   1:已退回

            string condition = "";
            if (mytxtName.Trim() != "")
            {
                // Spaces are removed from a0101 before the LIKE, so stored names with spaces still
                // match; the search text itself is only trimmed.
                condition = condition + " and  REPLACE(a0101,' ','')  like '%" + mytxtName.Trim() + "%' ";
            }
            if (mytxtTransferTo.Trim() != "")
            {
                condition = condition + " and ToOrganDWCode ='" + mytxtTransferTo.Trim() + "' ";
            }
            if (myddlTransferReason.Trim() != "")
            {
                condition = condition + " and OutReason ='" + myddlTransferReason.Trim() + "' ";
            }
            if (myddlReturnState.Trim() != "")
            {
                condition = condition + " and Refuse ='" + myddlReturnState.Trim() + "' ";
            }
            if (myStartDate.Trim() != "")
            {
                // DATEDIFF(day, ApplyTime, start) <= 0 keeps rows applied on or after the start
                // day. The end test keeps rows on or before the end day, and both compare whole
                // days only.
                condition = condition + " and DATEDIFF(day, ApplyTime, '" + myStartDate.Trim() + "')<=0 ";
            }
            if (myEndDate.Trim() != "")
            {
                condition = condition + " and DATEDIFF(day, '" + myEndDate.Trim() + "', ApplyTime)<=0 ";
            }
            return condition;
        }
    }
}
