/*
 * Lists, one page at a time, people whose BJXA0109 is 1 and whose current post (A0255 = '1') lies
 * in a set of units. Execute builds a quoted unit list from B00, from CommonClass.getXiaJiB00 when
 * subordinates are wanted, or from the tempsql value kept by the previous request. It then loads
 * all matching rows through showList and slices one page with GetPageCount and GetCurPageTable.
 * Page flags, the row offset and the unit list go into the form context for the view and the next
 * page request.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web.Controller;
using SolraDex.ezWeb.Controller;
using System.Data;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Web.ZZBLDGB
{
    public class showPersonListAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string B00 = request["B00"] ?? "";
            string style = request["style"] ?? "";
            string isorder = request["isorder"] ?? "";

            string showXiaJi = request["showXiaJi"] ?? "";//下级
            // Only "1" turns on subordinate units; those lists are ordered by A01_Order instead of
            // the post order A0225.
            if (showXiaJi == "")
            {
                showXiaJi = "0";
            }


            int _pagecount = 0;
            int _curpage = 0;
            int inum = 0;

            //存储的信息
            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            string curpage = QueryWebCommon.GetContextValue(form, request, "curpage");
            string isshowall = QueryWebCommon.GetContextValue(form, request, "isshowall");
            string dataliststyle = QueryWebCommon.GetContextValue(form, request, "dataliststyle");
            string tempsql = QueryWebCommon.GetContextValue(form, request, "tempsql");

            string order = " ORDER BY a02.A0225";

            if (showXiaJi == "1")
            {
                order = " ORDER BY a01.A01_Order";
            }

            //B00参数有时候为空，应该使用tempsql
            if (!string.IsNullOrEmpty(B00))
            {
                if (B00 == "00000000-0000-0000-0000-000000000000")//GUID.Empty
                {
                    B00 = "";
                }

                if (showXiaJi == "1")
                {
                    //下级
                    B00 = CommonClass.getXiaJiB00(B00);
                    order = " ORDER BY a01.A01_Order";
                }
                else
                {
                    // A single unit is escaped and quoted, so an empty id becomes '' and selects
                    // the no-unit case in showList.
                    B00 = "'" + MySqlHelper.EscapeString(B00) + "'";
                }
                tempsql = B00;
            }
            else if (tempsql != "$tempsql")
            {
                // The saved list arrives from the request or context, so each item is escaped
                // again before it reaches the query.
                B00 = QuoteB00List(tempsql);
            }

            if (string.IsNullOrEmpty(curpage))
            {
                curpage = "1";
            }

            if (string.IsNullOrEmpty(pagesize))
            {
                pagesize = "10";
            }

            if (isshowall == "1")
            {
                curpage = "1";
            }

            string prepage = "yes";
            string nextpage = "yes";

            if (style == "") style = "list";
            // All matching rows are fetched; paging is done in memory.
            DataTable dt = showList(B00, order);

            string pagecount;

            if (pagesize == "all")
            {
                pagecount = "1";
                prepage = "no";
                nextpage = "no";
            }
            else
            {
                pagecount = GetPageCount(pagesize, dt.Rows.Count).ToString();

                _pagecount = int.Parse(pagecount);
                _curpage = int.Parse(curpage);

                // Example: 5 rows at 10 per page give one page, so page 1 shows neither link.
                prepage = (_curpage <= _pagecount) && (_curpage > 1) ? "yes" : "no";

                nextpage = _curpage < _pagecount ? "yes" : "no";
            }

            DataTable shows = new DataTable();
            if (isshowall != "1" && pagesize != "all")
            {
                shows = GetCurPageTable(dt, pagesize, curpage);
                // Offset of the page's first row, e.g. page 2 at 10 per page starts at 10.
                inum = int.Parse(pagesize) * (_curpage - 1);
            }
            else
            {
                shows = dt;
                prepage = "no";
                nextpage = "no";
            }

            form.Ctx.Put("index", 0);
            form.Ctx.Put("data", shows);
            form.Ctx.Put("dataliststyle", style);
            form.Ctx.Put("forward", "gbxxgl_changyongchaxun");
            form.Ctx.Put("tempType", "Y");
            form.Ctx.Put("AllCount", dt.Rows.Count.ToString());
            form.Ctx.Put("isorder", isorder);
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/ZZBLDGB/showPersonList.do");
            form.Ctx.Put("pagecount", pagecount);
            form.Ctx.Put("curpage", curpage);
            form.Ctx.Put("prepage", prepage);
            form.Ctx.Put("nextpage", nextpage);
            // Storing the quoted list lets a later request without B00 reuse it through tempsql.
            form.Ctx.Put("tempsql", B00);
            form.Ctx.Put("divid", "divcommon");
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("index", inum);

            return mapping.FindForward("success");
        }

        #region 人员列表业务逻辑处理

        private static string QuoteB00List(string list)
        {
            // Splits on commas, trims each item, strips one pair of surrounding single quotes,
            // then escapes and re-quotes it. Example: "'A', 'B'" becomes 'A','B', and a bare A
            // also becomes 'A'. Null or empty input is returned as is.
            if (string.IsNullOrEmpty(list)) return list;
            string[] items = list.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                if (item.Length >= 2 && item[0] == '\'' && item[item.Length - 1] == '\'')
                {
                    item = item.Substring(1, item.Length - 2);
                }
                items[i] = "'" + MySqlHelper.EscapeString(item) + "'";
            }
            return string.Join(",", items);
        }

        public static DataTable showList(string B00, string order)
        {
            // Party status joins the A0141 caption with the two A39 captions using '；', and
            // CONCAT_WS skips NULLs. The left join to a02 keeps only current posts, so
            // ifnull(a02.a0201b,'') is '' for people with none.
            string sql = @"SELECT DISTINCT
	                                A01.A00 AS a00,
	                                A01.A0101  AS 姓名,
                                    a01_a0104_gb22611.DmCpt AS 性别,
	                                A01.A0201B AS 工作单位及职务,
                                    a01_a0117_gb3304.DmCpt AS 民族,
                                    A01.A0111C  AS 籍贯 ,
                                    date_format( A01.A0107, '%Y.%m' ) AS 出生年月 ,
                                    date_format( A01.A0134, '%Y.%m' ) AS 参加工作时间,
                                  CONCAT_WS ('；', a01_a0141_gb4762.DmCpt , GB4762_A3921.dmcpt , GB4762_A3905.dmcpt ) AS 政治面貌,
                                    date_format(a01.a0144, '%Y.%m' ) AS 入党时间 , 
                                    zb09.dmcpt as 职级,
	                                date_format( A01.A0504, '%Y.%m' ) AS 职级时间
                                FROM A01
                                    LEFT JOIN gb22611 a01_a0104_gb22611 ON a01.a0104 = a01_a0104_gb22611.dmcod 
                                    LEFT JOIN gb3304 a01_a0117_gb3304 ON a01.a0117 = a01_a0117_gb3304.dmcod 

			                        left join a39 on a01.a00 = a39.a00
                                    LEFT JOIN GB4762 a01_a0141_gb4762 ON a01.A0141 = a01_a0141_gb4762.Dmcod 
                                    left JOIN  GB4762 GB4762_A3905 on GB4762_A3905.Dmcod = a39.A3905 
                                    left JOIN  GB4762 GB4762_A3921 on GB4762_A3921.Dmcod = a39.A3921 

	                                left JOIN a02 ON A02.A00 = A01.A00 and A02.A0255='1' 
                                    left join ZB64 on ZB64.dmcod = A0801A
                                    left join ZB64 ZB64_A0801B on ZB64_A0801B.dmcod = A0801B
	                                left join GB6864 on GB6864.dmcod = A0830A
                                    left join zb09 on zb09.dmcod=a01.A0501B 
                                    
                                    LEFT JOIN (SELECT a00,  REPLACE(GROUP_CONCAT(DISTINCT DATE_FORMAT(a0243,'%Y.%m'),''),',','\r\n')  AS A0243  FROM a02 where a0255<>'0' GROUP BY a00 order by a0223)  tzw on A01.a00=tzw.a00
                                WHERE A01.BJXA0109 = 1   and  ifnull(a02.a0201b,'') in ({0})";

            // With the list '', the IN clause matches people with no current unit, and this extra
            // clause also requires A0201C to be empty.
            if (B00 == "''")//查询全部人员明细
            {
                sql += " and IFNULL(A02.A0201C,'')='' ";
            }

            sql += " {1};";
            sql = string.Format(sql, B00, order);
            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;
        }

        /// <summary>
        /// 在整个数据表中取得当前翻页的数据集
        /// </summary>
        /// <param name="_dt">整体数据集</param>
        /// <param name="_pagesize">页大小</param>
        /// <param name="_pageNo">页号</param>
        /// <returns>返回的当前翻页数据集</returns>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            int pagesize = int.Parse(_pagesize);
            int pageNo = int.Parse(_pageNo);
            int pagecount;

            DataTable dt_new = new DataTable();

            // Clone takes the columns without rows; ImportRow then copies each selected row in.
            dt_new = _dt.Clone();
            // Example: 23 rows, page size 10: page 1 copies rows 0–9, page 3 copies 20–22, and
            // page 4 copies nothing.
            if (_dt.Rows.Count - pagesize * pageNo < 0)
            {
                pagecount = _dt.Rows.Count;
            }
            else
            {
                pagecount = pagesize * pageNo;
            }

            int begin = pagesize * (pageNo - 1);

            for (int i = begin; i < pagecount; i++)
            {
                DataRow dr = _dt.Rows[i];
                dt_new.ImportRow(dr);
            }

            return dt_new;

        }

        /// <summary>
        /// 根据数据表的记录数，返回当前翻页计算后的总页数
        /// </summary>
        /// <param name="_pagesize">每页的记录数</param>
        /// <param name="rowcount">记录总数</param>
        /// <returns>返回总页数</returns>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            // Non-numeric sizes make int.Parse throw; "all" never reaches this method, because
            // Execute checks for it first.
            int pagesize = int.Parse(_pagesize);
            int pagecount;
            if (rowcount > 0)
            {
                // Ceiling division: 21 rows at 10 per page give 3 pages, 30 rows give 3, and 0
                // rows give 0.
                pagecount = rowcount / pagesize;//得到页数
                int temp = rowcount % pagesize;
                if (temp > 0)//有余数，则页数加1
                {
                    pagecount++;
                }
                else if (temp == 0)
                {
                    pagecount = pagecount;
                }
                else
                {
                    pagecount--;
                }
            }
            else
            {
                pagecount = 0;
            }

            return pagecount;
        }

        #endregion
    }
}
