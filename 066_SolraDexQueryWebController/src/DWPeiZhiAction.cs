/*
 * Handles a unit's post-configuration request in one of two modes chosen by the isfancha flag. In
 * the default mode it loads the unit's configured posts from b09 and the qualifying staff from
 * a02/a01. It then counts staff per post code into a DataTable, which goes into the view context
 * as dtpeizhi. In the search mode it builds a staff subquery, limited by an optional post code,
 * stores it in Session under a fresh GUID-based key, and passes display settings plus that key to
 * the template. An empty unit, or search mode without a post code, ends in the failure forward
 * with ErrInfo set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;
using SolraDex.BAP.Util;
using NVelocity.Context;
using log4net;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 单位配置Action
    /// </summary>
    public class DWPeiZhiAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            string dw = QueryWebCommon.GetContextValue(request, form, "dw");
            string isfancha = QueryWebCommon.GetContextValue(request, form, "isfancha");//是否范查    
            string zhiwu = QueryWebCommon.GetContextValue(request, form, "zhiwu");          
            // Any value other than exactly "1", including empty or "true", becomes "0", so the
            // later branches only need to compare against "0".
            isfancha = isfancha=="1"?"1":"0";//是否范查
            string path = "success";
            // An empty unit skips every query below and goes straight to the failure forward with
            // this message.
            string err = (dw == "")?"单位不能为空":"";
            if (dw != "")
            {
                // The post filter applies only in search mode with a non-empty post; single quotes
                // are doubled for the SQL literal, so a post of O'K becomes a0215b='O''K'.
                string zhiwuWhere = (isfancha == "0") ? "" : (zhiwu == "") ? "" : " and a02.a0215b='" + (zhiwu ?? "").Replace("'", "''") + "' ";
                err = (isfancha == "0") ? "" : (zhiwu == "") ? "职务不能为空" : "";
                path = (err == "") ? "success" : "failure";
                string sql = "select distinct b00,b0901b,zb08.dmcpt AS b0901bDmcpt,ZB42.DmCpt AS zb42Dmcpt,ZB09.DmCpt AS zb09Dmcpt,BJ001.dmcpt AS BJ001CDmcpt,isnull(b0911,0) as b0911,zb08.inpfrq from b09 inner join zb08 on zb08.dmcod=b09.b0901b left join ZB42 on b09.B0904 = ZB42.dmcod left join ZB09 on b09.B0907 = ZB09.dmcod left join BJ001 on b09.BJXB0904 = BJ001.dmcod where b00=@dw order by zb08.inpfrq";
                // Lists each qualifying person once per post code they hold in the unit, keeping
                // only posts that also appear in b09 for that unit; the dmcod column is what the
                // per-post count below matches on.
                string sql1 = "select distinct a01.a00,a01.a0101,zb08.dmcpt,dmcod  from a02 inner join zb08 on zb08.dmcod=a02.a0215b inner join a01 on a01.a00=a02.a00 inner join (select distinct b00,b0901b,b0911 from b09) t on t.b00=a02.a0201b and t.b0901b=a02.A0215B where a02.a0201b=@dw and isnull(a0255,'0')<>'0' and isnull(BJXA0201C,'')='' and a01.bjxa0109=1 order by dmcod";
                // Uses the same staff filters as sql1 but returns only person ids as col1, with
                // the post filter appended; this is the subquery handed on in search mode.
                string sql2 = "select distinct a01.a00 as col1 from a01 inner join a02 on a01.a00=a02.a00 inner join (select distinct b00,b0901b,b0911 from b09) t on t.b00=a02.a0201b and t.b0901b=a02.A0215B where a02.a0201b='" + (dw ?? "").Replace("'", "''") + "' and isnull(a0255,'0')<>'0' and isnull(BJXA0201C,'')='' and a01.bjxa0109=1 " + zhiwuWhere;
                if (isfancha == "0")
                {
                    // Column order here must match the ItemArray assigned in the loop: b00 gets
                    // the unit, dmcod the post code, ypcount the b0911 value and spcount the
                    // matched staff count.
                    DataTable tempdt = new DataTable();
                    DataColumn dc = new DataColumn("b00"); tempdt.Columns.Add(dc);
                    dc = new DataColumn("b0901bDmcpt"); tempdt.Columns.Add(dc);
                    dc = new DataColumn("zb42Dmcpt"); tempdt.Columns.Add(dc);
                    dc = new DataColumn("zb09Dmcpt"); tempdt.Columns.Add(dc);
                    dc = new DataColumn("BJ001CDmcpt"); tempdt.Columns.Add(dc);
                    dc = new DataColumn("dmcod"); tempdt.Columns.Add(dc);
                    dc = new DataColumn("ypcount"); tempdt.Columns.Add(dc);
                    dc = new DataColumn("spcount"); tempdt.Columns.Add(dc);
                    DataTable dtpeizhilink = DataSource.ExecuteQuery(sql1, CommandType.Text, new SqlParameter[] { new SqlParameter("@dw", dw ?? "") });
                    DataTable dtpeizhi = DataSource.ExecuteQuery(sql, CommandType.Text, new SqlParameter[] { new SqlParameter("@dw", dw ?? "") });
                    
                    for (int i = 0; i < dtpeizhi.Rows.Count; i++)
                    {
                        DataRow drpeizhi = dtpeizhi.Rows[i];
                        string b0901b = drpeizhi["b0901b"] + "";
                        string b0901bDmcpt = drpeizhi["b0901bDmcpt"] + "";
                        string zb42Dmcpt = drpeizhi["zb42Dmcpt"] + "";
                        string zb09Dmcpt = drpeizhi["zb09Dmcpt"] + "";
                        string BJ001CDmcpt = drpeizhi["BJ001CDmcpt"] + "";
                        // The query wraps b0911 in isnull(...,0), so a missing value arrives as 0
                        // rather than DBNull before parsing.
                        int b0911 = int.Parse(drpeizhi["b0911"].ToString());
                        // Counts people in the staff table whose dmcod equals this post's code;
                        // for example, three rows with dmcod 01 give spcount 3 for post 01, and a
                        // post with nobody gives 0.
                        DataRow[] rows = dtpeizhilink.Select("dmcod='" + b0901b + "' ");
                        int spcount = rows.Length;
                        DataRow dr = tempdt.NewRow();
                        dr.ItemArray = new object[] { dw, b0901bDmcpt, zb42Dmcpt, zb09Dmcpt, BJ001CDmcpt, b0901b, b0911, spcount };
                        tempdt.Rows.Add(dr);
                    }
                    form.Ctx.Put("dtpeizhi", tempdt);
                }

               else
                {
                    string header = QueryWebCommon.GetContextValue(request, form, "header");//表头
                    string showclass = QueryWebCommon.GetContextValue(request, form, "showclass");//样式
                    string dataliststyle = QueryWebCommon.GetContextValue(request, form, "dataliststyle");//列表
                    string tempType = QueryWebCommon.GetContextValue(request, form, "tempType");
                    string toolBarStyle = QueryWebCommon.GetContextValue(request, form, "toolBarStyle");//工具条
                    string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");//分页

                    string forward = QueryWebCommon.GetContextValue(form, request, "forward");
                    string isWinOpen = QueryWebCommon.GetContextValue(form, request, "isWinOpen");

                    dataliststyle = (dataliststyle == "") ? "list" : dataliststyle;

                    if (header != "")
                        form.Ctx.Put("header", header);

                    form.Ctx.Put("display", "64880636-8C5D-4AD1-9E32-BE670BB20AAD");
                    form.Ctx.Put("forw", forward);  //共通界面forward
                    form.Ctx.Put("sqlxml", ""); //数据库
                    form.Ctx.Put("class", showclass); //样式表
                    form.Ctx.Put("liststyle", dataliststyle); //列表显示页面
                    form.Ctx.Put("innersql", ""); //控制查询显示列
                    form.Ctx.Put("tempY", tempType); //控制模板
                    form.Ctx.Put("tempinner", sql2);
                    //在职人员的子查询存在Session里，页面只传sqlid
                    string sqlid = Guid.NewGuid().ToString();
                    // The key wraps the GUID as SQL_<guid>_tempsql, but the page receives only the
                    // bare GUID through sqlid, so whoever reads it back has to rebuild the same
                    // prefix and suffix.
                    System.Web.HttpContext.Current.Session["SQL_" + sqlid + "_tempsql"] = sql2;
                    form.Ctx.Put("sqlid", sqlid);
                    form.Ctx.Put("toolbar", toolBarStyle);
                    form.Ctx.Put("psize", pagesize);
                    form.Ctx.Put("isWO", isWinOpen);
                }
            }
            // The path is decided again here from err alone, so in search mode with no post the
            // context values above are still filled, but the failure forward with ErrInfo is
            // returned.
            path = (err == "") ? "success" : "failure";
            if (path == "failure")
            {
                form.Ctx.Put("ErrInfo", err);
            }
            return mapping.FindForward(path);

        }
    }
}
