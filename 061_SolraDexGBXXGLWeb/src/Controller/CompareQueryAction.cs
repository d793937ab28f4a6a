/*
 * Serves a comparison query page: the "type" value chooses whether to load new persons or browse
 * persons, and the same value names the forward returned. Each branch builds SQL text, runs it
 * through DataSource, pages the rows with PageCtrl and puts the page and its paging values into
 * form.Ctx for the view. The browse branch picks one of two queries by the "cfrom" value and
 * reuses the sqlinner and sqlwhere fragments already held in form.Ctx. Every query inner-joins a
 * rights subquery, so only people allowed to the current user are returned.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using NVelocity.Runtime;
using NVelocity;
using NVelocity.App;

namespace SolraDex.GBXXGL.Web.Controller
{
    class CompareQueryAction : Action
    {
        /// <summary>
        /// 重载Action.Execute
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string returnValue = WebCommon.GetContextValue(form, request, "type");
            // The same string both selects the data branch below and names the forward, with an
            // empty value falling back to "success".
            string returnType = returnValue == "" ? "success" : returnValue;
            string pagesize = request["pagesize"];
            string personids = request["personids"];

            if (returnValue == "NewPerson")
            {
                DataTable dtnewperson = GetAddNewPerson(form,request);
                // When the query helper returns null, "dtlist" is left unset and the request still
                // forwards.
                if (dtnewperson != null)
                    form.Ctx.Put("dtlist", dtnewperson);
            }
            else if (returnValue == "LiuLanPerson")
            {
                string personfrom = WebCommon.GetContextValue(form, request, "cfrom");
                // Adding "" turns a missing context value into an empty string, so the SQL
                // concatenation in the helpers gets no text instead of null.
                string sqlinner = form.Ctx.Get("sqlinner") + "";
                string sqlwhere = form.Ctx.Get("sqlwhere") + "";
                // Any other "cfrom" value loads nothing and only forwards.
                if (personfrom == "zhengshiDB")
                {
                    DataTable dtNew = GetPersonInfoFromZhengShiDB(sqlinner, sqlwhere, form , request);
                    if (dtNew != null)
                        form.Ctx.Put("dtlist", dtNew);
                }
                else if (personfrom == "biaozhunDB")
                {
                    DataTable dtNew1 = GetPersonInfoFromBiaoZhunDB(sqlinner, sqlwhere, form, request);
                    if (dtNew1 != null)
                        form.Ctx.Put("dtlist", dtNew1);
                }

            }
            return mapping.FindForward(returnType);
        }
        //获得单位、政府所有标准库中具有查询权限的人
        public static string GetBZDataBasePersonRight()
        {
            // Builds but does not run a subquery: distinct a00 of Bap_Compare_A01 rows whose unit
            // (bjxa0118) maps through b01_jb01_r to a dmcod in the user's JB01 right set, limited
            // to the current node id.
            string jb01right = UserRight.GetJB01Right();
            string sql = @"select distinct a01.a00 from Bap_Compare_A01 a01 
            inner join b01_jb01_r br on br.b00=a01.bjxa0118 
            inner join (" + jb01right + ") jr on jr.dmcod=br.dmcod and br.nodeid='" + UserRight.GetNodeId()+"' ";
            return sql;
        }
        #region 显示新增人员
        /// <summary>
        /// 显示新增人员
        /// </summary>
        /// <param name="form">上下文</param>
        /// <returns>返回datatable--符合的数据集</returns>
        private DataTable GetAddNewPerson(ActionForm form,HttpRequest request)
        {
            string _pagesize = WebCommon.GetContextValue(form, request, "pagesize");//分页大小
            string _curpage = WebCommon.GetContextValue(form, request, "curpage");//当前页
            string _isshowall = WebCommon.GetContextValue(form, request, "isshowall");//是否全部显示
            // Empty context values fall back to showing pages rather than all rows, 15 rows per
            // page and the first page.
            _isshowall = _isshowall == "" ? "0" : _isshowall;
            _pagesize = _pagesize == "" ? "15" : _pagesize;
            _curpage = _curpage == "" ? "1" : _curpage;
            string jb01right = GetBZDataBasePersonRight();//获取人员权限
            // A null isexists is read as 0 and shown as '否'; rows are ordered by inpfrq, then
            // dwzw, then name.
            string sql = @" select distinct a01.a00,a0101,jb01.dmcpt,dbo.ComparePersonDWZW(a01.a00) as dwzw,a01.isexists,(case isnull(a01.isexists,0) when 1 then '是' else '否' end) as isexistsstr,zb02.inpfrq from Bap_Compare_A01 a01 
 left join b01_jb01_r br on br.b00=a01.bjxa0118 
 left join jb01 on jb01.dmcod=br.dmcod 
 left join zb02 on zb02.dmcod=a01.bjxa0118 
 inner join (" + jb01right + ") rt on rt.a00=a01.a00 " +
    @" where a01.isnewperson=1 order by zb02.inpfrq,dwzw,a01.a0101 ";
            DataTable objdt = null;
            try
            {
                objdt = DataSource.ExecuteQuery(sql);
            }
            catch (Exception)
            {
            }
            // The row number of the first row on the page, e.g. curpage "3" and pagesize "15" give
            // (3-1)*15+1 = 31; a non-numeric value makes int.Parse throw.
            int curNum = (int.Parse(_curpage) - 1) * int.Parse(_pagesize) + 1;
            PageCtrl obj = new PageCtrl();
            string _pagecount = obj.GetPageCount_c(_pagesize, objdt.Rows.Count, _isshowall).ToString();//总页数
            DataTable dt = obj.Get_ShowTable_c(objdt, _pagesize, _curpage, _isshowall);
            string isprepage = obj.IsHavePrePage(_curpage);//上一页
            string isnextpage = obj.IsHaveNextPage(_curpage, _pagecount);//下一页
            // Totals and paging flags go into the context under the names the view template reads.
            form.Ctx.Put("AllCount", objdt.Rows.Count);
            form.Ctx.Put("pagesize", obj._pagesize);
            form.Ctx.Put("curpage", _curpage);
            form.Ctx.Put("pagecount", _pagecount);
            form.Ctx.Put("prepage", isprepage);
            form.Ctx.Put("nextpage", isnextpage);
            form.Ctx.Put("curIndex", curNum);
            form.Ctx.Put("isshowall", _isshowall);

            // Paging links keep type=NewPerson so Execute returns to this branch.
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/GBCompare/CompareQuery.do?type=NewPerson");

            return dt;
        }
        #endregion
        #region 从标准数据库中获取查询出来的数据
        private DataTable GetPersonInfoFromBiaoZhunDB(string sqlinner, string sqlwhere, ActionForm form, HttpRequest request)
        {
            string jb01right = GetBZDataBasePersonRight();//获取人员权限
            // The rights subquery is inner-joined on a00, so rows outside the user's rights drop
            // out before sqlinner and sqlwhere apply.
            string sql = @"select bap_compare_a01.A00,bap_compare_a01.A0101,dbo.ComparePersonDWZW(bap_compare_a01.A00) as dwzw,zb09.dmcpt as zj,
convert(varchar(10),curGradeTime,120) as zjtime,zb02.dmcpt as DeptName,
          (case isnull(iszairenshiguan,0) when 1 then '是' else '否' end) as isShiGuan
 from bap_compare_a01 
inner join (" + jb01right + ") rt on rt.a00=bap_compare_a01.a00 left join zb09 on bap_compare_a01.A0501B=zb09.dmcod left join zb02 on bap_compare_a01.BJXA0118=zb02.dmcod ";
            //增加条件
            sql += sqlinner;
            // "1=1" lets sqlwhere be empty or start with "and ...".
            sql += "where 1=1 " + sqlwhere;
            sql += " order by bap_compare_a01.a0101 ";
            DataTable objdt = null;
            try
            {
                objdt = DataSource.ExecuteQuery(sql);
            }
            catch(Exception ex)
            {
                string s = ex.Message;
            }

            PageCtrl obj = new PageCtrl();

            string _requestpagesize = request["pagesize"];
            string _requestisshowall = request["isshowall"];
            string _pagesize = "";
            // Page size comes only from the request here, not from the context; null or empty
            // gives 15.
            if (_requestpagesize == "" || _requestpagesize == null)
            {
                _pagesize = "15";
            }
            else
            {
                _pagesize = _requestpagesize;
            }

            // With isshowall "1" the page size becomes the row count, e.g. 40 rows give "40", and
            // "0" is passed to PageCtrl below so its own show-all handling is not used.
            if (_requestisshowall == "1")
            {
                _pagesize = objdt.Rows.Count.ToString();
            }
            string _pagecount = obj.GetPageCount_c(_pagesize, objdt.Rows.Count, "0").ToString();
            // The current page may come from the context or the request and defaults to "1".
            string curpage = WebCommon.GetContextValue(form, request, "curpage");
            if (curpage == "")
            {
                curpage = "1";
            }
            DataTable dt = obj.Get_ShowTable_c(objdt, _pagesize, curpage, "0");
            string isprepage = obj.IsHavePrePage(curpage);//上一页
            string isnextpage = obj.IsHaveNextPage(curpage, _pagecount);//下一页
            form.Ctx.Put("AllCount", objdt.Rows.Count);
            form.Ctx.Put("pagesize", obj._pagesize);
            form.Ctx.Put("curpage", curpage);
            form.Ctx.Put("pagecount", _pagecount);
            form.Ctx.Put("prepage", isprepage);
            form.Ctx.Put("nextpage", isnextpage);
            // The page is stored as "persondt" and also returned, and Execute stores it again as
            // "dtlist".
            form.Ctx.Put("persondt", dt);
            form.Ctx.Put("curIndex", ((int.Parse(curpage) - 1) * 15 + 1));
            // The filter fragments are put back with the page, so the context that produced this
            // page also holds the sqlinner and sqlwhere Execute reads.
            form.Ctx.Put("sqlinner", sqlinner);
            form.Ctx.Put("sqlwhere", sqlwhere);

            // Paging links carry type and cfrom so the next request comes back to this query.
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/GBCompare/CompareQuery_1.do?type=LiuLanPerson&cfrom=biaozhunDB");

            return dt;
        }
        #endregion
        #region 从正式数据库中的数据
        private DataTable GetPersonInfoFromZhengShiDB(string sqlinner, string sqlwhere, ActionForm form, HttpRequest request)
        {
            string jb01right = "";
            string personright = UserRight.GetPersonRight();
            // When sqlinner mentions a02_function, rows sort by af2.a02_order, an alias that
            // sqlinner then has to define; otherwise they sort by A01_function.a01_order.
            string orderColumn = sqlinner.IndexOf("a02_function") >= 0 ? " af2.a02_order " : " A01_function.a01_order ";
            // The sort column is also selected because SQL Server needs ORDER BY items in the
            // select list of a DISTINCT query; IsShiGuan is '是' only when bjxa0109 is '1' and
            // bjxa0110 contains "01".
            string sql = @"select distinct A01.A00,A01.A0101,A02_A0215_All_MingCe as dwzw,zb09.dmcpt as zj,convert(varchar(10),A01_function.CurGradeTime,120) as zjtime,zb02.dmcpt as DeptName,(case when bjxa0109='1' and bjxa0110 like '%01%' then '是' else '否' end) as IsShiGuan," + orderColumn + @" from A01 
inner join (" + personright + ") rt on rt.a00=A01.a00   left join A01_function on A01.A00=A01_function.A00 left join zb09 on A01_function.A05_A0501B_Dmcod=zb09.dmcod left join zb02 on A01.BJXA0118=zb02.dmcod ";
            sql += sqlinner;
            // The fixed condition keeps rows whose bjxa0110 contains "01", and sqlwhere is
            // appended after it, so it has to start with "and".
            sql += "where a01.bjxa0110 like '%01%'  " + sqlwhere;
            sql += " order by " + orderColumn;
            DataTable objdt= null;
            try
            {
                objdt = DataSource.ExecuteQuery(sql);
            }
            catch (Exception ex)
            {
                string s1 = ex.Message;
            }
            

            PageCtrl obj = new PageCtrl();

            string _requestpagesize = request["pagesize"];
            string _requestisshowall = request["isshowall"];
            string _pagesize = "";
            if (_requestpagesize == "" || _requestpagesize == null)
            {
                _pagesize = "15";
            }
            else
            {
                _pagesize = _requestpagesize;
            }
            // Same show-all rule as the biaozhunDB query: one page sized to every row.
            if(_requestisshowall=="1")
            {
                _pagesize = objdt.Rows.Count.ToString();
            }
            string _pagecount = obj.GetPageCount_c(_pagesize, objdt.Rows.Count, "0").ToString();
            string curpage = WebCommon.GetContextValue(form, request, "curpage");
            if(curpage=="")
            {
                curpage = "1";
            }
            DataTable dt = obj.Get_ShowTable_c(objdt, _pagesize, curpage, "0");
            string isprepage = obj.IsHavePrePage(curpage);//上一页
            string isnextpage = obj.IsHaveNextPage(curpage, _pagecount);//下一页
            form.Ctx.Put("AllCount", objdt.Rows.Count);
            form.Ctx.Put("pagesize", obj._pagesize);
            form.Ctx.Put("curpage", curpage);
            form.Ctx.Put("pagecount", _pagecount);
            form.Ctx.Put("prepage", isprepage);
            form.Ctx.Put("nextpage", isnextpage);
            form.Ctx.Put("persondt", dt);
            form.Ctx.Put("curIndex", ((int.Parse(curpage)-1)*15+1));
            form.Ctx.Put("sqlinner",sqlinner);
            form.Ctx.Put("sqlwhere",sqlwhere);

            // Paging links return to this branch with cfrom=zhengshiDB.
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/GBCompare/CompareQuery_1.do?type=LiuLanPerson&cfrom=zhengshiDB");

            return dt;
        }
        #endregion
    }
}
