/*
 * Serves one web action that lists, creates or edits, deletes and reorders review records of the
 * current node, then fills the template context and returns a named forward. Execute reads request
 * and form values and branches on "option", which defaults to "list". The list and order branches
 * rely on GetAllList, which joins each review with its query templates, builds a join clause per
 * row, keeps that clause in Session and merges rows that share a review id. GetPageList cuts one
 * page from that merged table, and GetListNoPage returns all of it.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 审核管理
    /// </summary>
    class S_Review_Action : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// The forward name starts equal to option; add and edit switch it to "edit", delete and
        /// order to "success", and any exception inside the try to "error".
        /// </summary>
        public override ActionForward Execute(
            HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string option = QueryWebCommon.GetContextValue(request,form,"option");
            string reviewid = QueryWebCommon.GetContextValue(request, form, "reviewid");
            string name = QueryWebCommon.GetContextValue(request, form, "name");
            string templateid = QueryWebCommon.GetContextValue(request, form, "templateid");
            string xhtemplateid = QueryWebCommon.GetContextValue(request, form, "xhtemplateid");
            string ids = QueryWebCommon.GetContextValue(request, form, "ids");
            string haspage = QueryWebCommon.GetContextValue(request, form, "haspage");
            string remindinfo = QueryWebCommon.GetContextValue(request, form, "remindinfo");
            // An empty haspage means the list is paged, and an empty option means "list".
            haspage = haspage == ""?"1":haspage;
            option = option == "" ? "list" : option;
            string forward = option;
            string sql = "";
            string message = "";
            SqlParameter[] spls = null;
            // The node id limits the delete-free queries below to the current node's reviews, jb01
            // rows and person-check review.
            string nodeid = UserRight.GetNodeId();
            try
            {
                if (option == "list")
                {
                    IList list = new ArrayList();
                    if (haspage == "1")
                    {
                        // The page size comes from Session, and pageno is zero-based; without a
                        // pageno parameter the first page is shown.
                        int pageSize = int.Parse(HttpContext.Current.Session["PageSize"].ToString());
                        int pageno = 0;
                        if (request.Params["pageno"] != null)
                            pageno = int.Parse(request.Params["pageno"]);
                        int total = 0;
                        list = GetPageList("", pageno, pageSize, ref total);
                        int pageCount = 1;
                        // Rounds up, so a total of 25 with a page size of 10 gives 3 pages; a
                        // total at or below the page size, zero included, gives 1.
                        if (total > pageSize)
                            pageCount = total % pageSize == 0 ? total / pageSize : total / pageSize + 1;
                        // currentPageno is one-based for display, and prePageno and nextPageno are
                        // put only when such a page exists, so pageno 0 of 3 gives only nextPageno
                        // 1.
                        form.Ctx.Put("currentPageno", pageno + 1);
                        if (pageno > 0)
                            form.Ctx.Put("prePageno", pageno - 1);
                        if (pageno < pageCount - 1)
                            form.Ctx.Put("nextPageno", pageno + 1);
                        form.Ctx.Put("pageCount", pageCount);
                        form.Ctx.Put("pageLast", pageCount - 1);
                        form.Ctx.Put("pageno", pageno);
                        form.Ctx.Put("menuList", "true");
                    }
                    else
                    {
                        // GetListNoPage returns null when there are no rows, so "objects" can be
                        // null in this branch.
                        list = GetListNoPage("");
                    }
                    form.Ctx.Put("objects", list);
                    form.Ctx.Put("haspage", haspage);
                }
                else if (option == "add" || option == "edit")
                {
                    // Add creates a fresh GUID as the id, and edit keeps the posted reviewid; both
                    // render the edit page.
                    reviewid = option == "add"?Guid.NewGuid().ToString():reviewid;
                    message = option == "add" ? "新建" : "编辑";
                    forward = "edit";
                    // The procedure is called only when the id, name and both template values are
                    // non-empty; otherwise the edit page is shown without an "error" entry.
                    if (reviewid != "" && name != "" && templateid != "" && xhtemplateid != "")
                    {
                        // Both lists get a trailing comma before they reach the procedure, so
                        // "a,b" is passed as "a,b,".
                        xhtemplateid = xhtemplateid + ",";
                        remindinfo = remindinfo + ",";
                        spls = new SqlParameter[] { 
                                new SqlParameter("@reviewid", reviewid), 
                                new SqlParameter("@nodeid", nodeid), 
                                new SqlParameter("@name", name), 
                                new SqlParameter("@templateid", templateid), 
                                new SqlParameter("@xhtemplateid", xhtemplateid),
                                new SqlParameter("@option", option),
                                new SqlParameter("@remindinfo",remindinfo), 
                                new SqlParameter("@RETURN_VALUE",SqlDbType.Int) };
                        // The procedure's return value lands in the eighth parameter and is read
                        // after the call.
                        spls[7].Direction = ParameterDirection.ReturnValue;
                        sql = "procAddReview";
                        DataSource.ExecuteNonQuery(sql, CommandType.StoredProcedure, spls);
                        int result = int.Parse(spls[7].Value.ToString());
                        // -1 replaces the message with the duplicate-name text, 0 appends success
                        // and the review id to "新建" or "编辑", and any other value appends failure.
                        switch (result)
                        {
                            case -1:
                                message = "存在名称相同的审核类型";
                                break;
                            case 0:
                                message += "审核类型成功," + reviewid;
                                break;
                            default:
                                message += "审核类型失败";
                                break;
                        }
                        form.Ctx.Put("error",message);
                    }
                }
                else if (option == "del")
                {
                    // Turns the posted comma-separated ids into a quoted SQL list, doubling
                    // embedded quotes, so a,b becomes 'a','b'.
                    reviewid = "'" + reviewid.Replace("'", "''").Replace(",", "','") +"'";
                    // The template relation rows are deleted before the review rows they point to.
                    string sqlrel = "delete from s_Review_Template_R where reviewid in (" + reviewid + ")";
                    DataSource.ExecuteNonQuery(sqlrel);
                    sql = "delete from s_review where reviewid in (" + reviewid + ")";
                    DataSource.ExecuteNonQuery(sql);
                    forward = "success";
                }
                else if (option == "order")
                {     
                    forward = "success";
                    // ids lists review ids in their new order, and position i becomes pindex i.
                    string[] ss = ids.Split(',');
                    int n = ss.Length;
                    DataTable dt = GetAllList("");
                    // Runs only when ids is not longer than the current merged list, comparing the
                    // i-th current row (sorted by pindex) with the i-th posted id. Example: rows
                    // a(0), b(1) and ids "b,a" give i=0 a≠b, so b gets pindex 0, then i=1 b≠a, so
                    // a gets pindex 1.
                    if (ss.Length != 0 && dt.Rows.Count > 0 && ss.Length <= dt.Rows.Count)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            string id = dr["reviewid"] + "";
                            string sid = ss[i];
                            // An empty pindex counts as 0.
                            int pindex = int.Parse((dr["pindex"] + "") == ""?"0":dr["pindex"] + "");
                            if (id != sid || pindex != i)
                            {
                                sql = "update s_review set pindex=" + i + " where reviewid='" + sid.Replace("'", "''") + "'";
                                DataSource.ExecuteNonQuery(sql);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the branches above ends up here, and the context lookups
                // below still run.
                forward = "error";
                message = e.Message;
            }

            // jb01right is SQL text placed inline as a subquery, limiting jb01 rows to codes it
            // returns for this node.
            string jb01right = UserRight.GetJB01Right();
            string sql1 = "select * from jb01 inner join (" + jb01right + ") jr on jr.dmcod = jb01.dmcod where nodeid='" + nodeid + "' order by jb01.dmcod";
            DataTable jb01dt = DataSource.ExecuteQuery(sql1);
            string sql2 = "select Reviewid from s_review where nodeid = '" + nodeid + "' and personCheck = 1";
            // Appending "" turns a null scalar into an empty string, so PCReviewid is "" when no
            // review has personCheck set.
            string PCReviewid = DataSource.ExecuteScalar(sql2) + "";
            form.Ctx.Put("PCReviewid", PCReviewid);
            form.Ctx.Put("nodehavejb01", UserRight.GetNodeHaveJb01());
            form.Ctx.Put("jb01dt", jb01dt);
            // Today's date as text, with the midnight time portion removed from the default string
            // form.
            form.Ctx.Put("daytime", DateTime.Today.ToString().Replace("0:00:00", ""));
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// Returns one row per review of the node, or only the given review when reviewid is
        /// non-empty, with its extra template ids and type codes joined by commas, sorted by
        /// Pindex.
        /// </summary>
        private DataTable GetAllList(string reviewid)
        {
            string nodeid = UserRight.GetNodeId();
            string where = reviewid == "" ? "" : " and sr.reviewid='" + reviewid.Replace("'", "''") + "' ";
            // The joins yield one row for each review, related template and template group pair,
            // so a review appears once per related template group.
            string sql = @" select sr.*,t.templatename,t.maintable,t.mainfield ,t.joinsql,t.wheresql,tr.templateid as xhtemplateid,ctype.codeid,ctype.codename
                            from s_review sr 
                            inner join bap_query_template t on t.templateid=sr.templateid 
                            inner join s_review_template_r tr on tr.reviewid=sr.reviewid
                            inner join bap_query_template_group_r gr on gr.querytemplateid = tr.templateid
                            inner join bap_ct_query_template_type ctype on ctype.codeid=gr.groupid
                            where sr.nodeid = '" + nodeid + "'" + where + @" and ctype.systemID = '1011' 
                            order by sr.pindex,sr.reviewid";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // The column order here must match the ItemArray built for each row below.
            DataTable tableAll = new DataTable();
            DataColumn column = new DataColumn("Reviewid");
            tableAll.Columns.Add(column);
            column = new DataColumn("Name");
            tableAll.Columns.Add(column);
            column = new DataColumn("TemplateId");
            tableAll.Columns.Add(column);
           
            column = new DataColumn("Pindex");
            column.DataType = System.Type.GetType("System.Int32");
            tableAll.Columns.Add(column);

            column=new DataColumn("templatename");
            tableAll.Columns.Add(column);
            column = new DataColumn("templatesql");
            tableAll.Columns.Add(column);

            column = new DataColumn("xhtemplateid");
            tableAll.Columns.Add(column);
            column = new DataColumn("codeid");
            tableAll.Columns.Add(column);
            column = new DataColumn("codename");
            tableAll.Columns.Add(column);
            column = new DataColumn("sqlid");
            tableAll.Columns.Add(column);

            foreach (DataRow dr in dt.Rows)
            {
                DataRow newdr = tableAll.NewRow();

                string xhtemplateid = dr["xhtemplateid"]+"";
                string templateid = dr["TemplateId"] + "";

                string maintable = dr["maintable"]+"";
                string mainfield = dr["mainfield"]+"";

                string wheresql = dr["wheresql"] + "";
                string joinsql = dr["joinsql"] + "";

                // Base query selecting the distinct key values of the template's main table.
                string tempsql = "select  distinct " + maintable + "." + mainfield + " as col1 from " + maintable;
                string temp2 = "";
                string temp3 = "";
                string temp4 = "";

                if((joinsql??"")!=string.Empty)
                {
                    temp2 = joinsql;
                }

                // A where clause of five characters or fewer is ignored. One not starting with
                // "where", after leading spaces and ignoring case, is wrapped, so "a=1 or b=2"
                // becomes " where ( a=1 or b=2 ) ".
                if(wheresql.Length>5)
                {
                    string sTemp4 = wheresql.TrimStart(' ').ToLower().PadRight(5).Substring(0, 5);
                    if(sTemp4 !="where")
                    { 
                        temp3 = @" where ( " + wheresql + @" ) ";
                    }
                    else
                    {
                        temp3 = wheresql;
                    }
                }

                // With table T and field id this gives " inner join (select distinct T.id as col1
                // from T <joinsql> where (...)) cdttable on T.id=cdttable.col1 ". It stays empty
                // when there is no where part.
                if(temp3 !="")
                {
                    temp4 = tempsql + " " + temp2 + temp3;
                    temp4 = @" inner join (" + temp4 + @") cdttable  on " + maintable + "." + mainfield + @"=cdttable.col1 ";
                }
                else
                {
                    temp4 = "";
                }

                //人员范围语句存在Session里，页面只带它的键
                string sqlid = Guid.NewGuid().ToString();
                // Each call stores a new Session entry for every row, under "SQL_" plus a new
                // GUID.
                HttpContext.Current.Session["SQL_" + sqlid] = temp4;
                // The values follow the column order above; templatesql receives the join clause
                // and sqlid the Session key suffix.
                newdr.ItemArray = new object[] { dr["Reviewid"] + "", dr["Name"] + "",templateid, dr["Pindex"] + "",dr["templatename"]+"",temp4, xhtemplateid,
                dr["codeid"]+"",dr["codename"] +"", sqlid };
                tableAll.Rows.Add(newdr);
            }

            // Sorting by Pindex and then Reviewid places rows of the same review next to each
            // other for the merge loop.
            DataView dv = tableAll.DefaultView;
            dv.Sort = "Pindex,Reviewid";
            DataTable tableTemp = dv.ToTable();
            int countnum = tableTemp.Rows.Count;
            string tempid = "";

            // Walks from the last row upward, folding each row into the one above when both have
            // the same review id, and removes it. Going downward means a removal never shifts rows
            // still to be visited. Rows x1/A and x2/B of review r1 become one row with
            // xhtemplateid "x1,x2" and codename "B,A".
            for (int j = countnum - 1; j >= 0; j--)
            {

                string ctypename = "";
                string cypeid = "";
                
                if (j > 0)
                {
                    tempid = tableTemp.Rows[j - 1]["Reviewid"].ToString();
                    // Tabs are stripped from type names before the substring checks below.
                    ctypename=tableTemp.Rows[j-1]["codename"].ToString().Replace("\t","");
                    cypeid = tableTemp.Rows[j - 1]["codeid"].ToString();
                }

                if (tempid == tableTemp.Rows[j]["Reviewid"].ToString())
                {
                    if (j != 0)
                    {
                        string ctypename1 = tableTemp.Rows[j]["codename"].ToString().Replace("\t","");
                        string cypeid1 = tableTemp.Rows[j]["codeid"].ToString();
                        
                        tableTemp.Rows[j - 1]["xhtemplateid"] = tableTemp.Rows[j - 1]["xhtemplateid"] + "," + tableTemp.Rows[j]["xhtemplateid"];
                 
                        if(ctypename1 !="" && ctypename !="")
                        {
                            // The containment test is by substring: the upper row's name is
                            // prepended only when the accumulated text from this row does not
                            // already contain it.
                            if(ctypename1.IndexOf(ctypename)<0)
                            {
                                ctypename = ctypename1 + "," + ctypename;
                            }
                            else
                            {
                                ctypename = ctypename1;
                            }
                            tableTemp.Rows[j-1]["codename"] = ctypename;
                        }

                        if (cypeid1 != "" && cypeid != "")
                        {
                            if (cypeid1.IndexOf(cypeid) < 0)
                            {
                                cypeid = cypeid1 + "," + cypeid;
                            }
                            else
                            {
                                cypeid = cypeid1;
                            }
                            tableTemp.Rows[j - 1]["codeid"] = cypeid;
                        }

                        // The merged row's values now live in the row above it.
                        tableTemp.Rows[j].Delete();

                    }
                }

            }


            DataView dv2= tableTemp.DefaultView;
            // Final order is by Pindex alone.
            dv2.Sort = "Pindex asc";
            DataTable tableResult= dv2.ToTable();

            return tableResult;
        }

        /// <summary>
        /// total receives the merged row count. Page 2 with size 10 takes rows 20 to 29, stopping
        /// early at total.
        /// </summary>
        public IList GetPageList(string reviewid,int pageno, int pagesize, ref int total)
        {
            
            DataTable tableResult = GetAllList(reviewid);
            total = tableResult.Rows.Count;
            IList list = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(tableResult.Rows[i]);
            }

            return list;
        }



        /// <summary>
        /// Returns every merged row, or null rather than an empty list when there are none.
        /// </summary>
        public IList GetListNoPage(string reviewid)
        {
            DataTable tableResult = GetAllList(reviewid);
            
            IList list = null;
            if (tableResult.Rows.Count > 0)
            {
                list = new ArrayList(tableResult.Rows.Count);
                for (int i = 0; i < tableResult.Rows.Count; i++)
                {
                    list.Add(tableResult.Rows[i]);
                }
            }
            return list;
        }
    }
}
