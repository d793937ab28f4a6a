/*
 * Handles the review-type screens, choosing the branch from "option" (default "list"). The list
 * branch builds merged review rows through GetAllListDo and pages them in memory. add/edit checks
 * for a duplicate name, then calls the procAddReview_party stored procedure. del removes the
 * reviews and their template links, and order rewrites pindex from a submitted id sequence. All
 * reads are scoped to the current node from UserRight.GetNodeId(). When a ReviewType is supplied,
 * it also filters the lists and is written back to the saved review. The option value also names
 * the forward, except for add, which goes to "edit", and for del/order, which go to "success".
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Web;

using System.Collections;


using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using log4net;

using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using System.Xml.XPath;
using SolraDex.Dyxxgl.Web.Controller;

namespace SolraDex.Dyxxgl.Web.Ywcheck
{
	internal class ywCheckAction:SolraDex.ezWeb.Controller.Action
	{		
        /// <summary>
        /// Any exception in the branches below turns the forward into "failure".
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
		{
            string ReviewType = QueryWebCommon.GetContextValue(request, form, "ReviewType"); 
            form.Ctx.Put("ReviewType", ReviewType);
            string option = QueryWebCommon.GetContextValue(request, form, "option");
            string reviewid = QueryWebCommon.GetContextValue(request, form, "reviewid");
            string name = QueryWebCommon.GetContextValue(request, form, "name");
            string templateid = QueryWebCommon.GetContextValue(request, form, "templateid");
            string xhtemplateid = QueryWebCommon.GetContextValue(request, form, "xhtemplateid");
            string ids = QueryWebCommon.GetContextValue(request,form,"ids");
            string haspage = QueryWebCommon.GetContextValue(request, form, "haspage");
            // haspage defaults to "1", so lists are paged unless the caller sends another value.
            haspage = haspage == "" ? "1" : haspage;
            option = option == "" ? "list" : option; //默认为list
            // For list the forward name equals the option. The other branches replace it below.
            string s_action = option;
            string sql = "";
            string message = "";
            SqlParameter[] prams = null;
            // The node id limits the list queries and the duplicate-name check on add.
            string nodeid = UserRight.GetNodeId();
            try
            {
                if (option == "list")
                {
                    //列表
                    System.Collections.IList lisObject = new System.Collections.ArrayList();
                    if (haspage == "1")
                    {
                        int rowpage = 20;  //分页显示
                        int pageno = 0;
                        // pageno is zero-based. A non-numeric value makes int.Parse throw, and the
                        // catch below sends the request to "failure".
                        if (request.Params["pageno"] != null) pageno = int.Parse(request.Params["pageno"]);
                        int total = 0;
                        //管理页面输出
                        if (string.IsNullOrEmpty(ReviewType))
                        {
                            lisObject = GetPageList("",pageno,rowpage,ref total);
                        }
                        else
                        {
                            lisObject = GetPageListByReviewType(ReviewType, pageno, rowpage, ref total);
                        }
                        int pagecount = 1;

                        // Ceiling division: a total of 45 with 20 per page gives 45 % 20 = 5, so
                        // 45 / 20 + 1 = 3 pages. 20 or fewer rows leave one page.
                        if (total > rowpage) pagecount = total%rowpage == 0?total/rowpage:total/rowpage + 1;
                        // currentPageno is one-based for display. prePageno and nextPageno are set
                        // only when such a page exists, and pageLast is the last zero-based index.
                        form.Ctx.Put("currentPageno", pageno + 1);
                        if (pageno > 0) form.Ctx.Put("prePageno", pageno - 1);
                        if (pageno < pagecount - 1) form.Ctx.Put("nextPageno", pageno + 1);
                        form.Ctx.Put("pageCount", pagecount);
                        form.Ctx.Put("pageLast", pagecount - 1);
                        form.Ctx.Put("pageno", pageno);
                        form.Ctx.Put("menuList", "true");
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(ReviewType))
                        {
                            lisObject = GetListNoPage("");
                        }
                        else
                        {
                            lisObject = GetListNoPageByReviewType(ReviewType);
                        }
                    }
                    form.Ctx.Put("objects", lisObject);

                    //下拉列表
                    if (string.IsNullOrEmpty(ReviewType))
                    {
                        // The drop-down always gets the full unpaged list. This repeats the whole
                        // query and merge a second time.
                        form.Ctx.Put("selectObjects", GetListNoPage(""));
                    }
                    else
                    {
                        form.Ctx.Put("selectObjects", GetListNoPageByReviewType(ReviewType));
                    }
                    form.Ctx.Put("haspage", haspage);
                }
                else if (option == "add" || option == "edit")
                {
                    // add creates a fresh GUID, while edit keeps the reviewid sent by the caller.
                    reviewid = option == "add" ? Guid.NewGuid().ToString() : reviewid;

                    // This add or edit label becomes the prefix of the result message after the
                    // procedure call.
                    message = option == "add" ? "新建" : "编辑";
                    s_action = "edit";
                    if (option == "add")
                    {
                        // On add, the name must be unique within the current node only.
                        string csql = string.Format("select reviewid from s_review where [name]='{0}' and nodeid='{1}'", SqlText(name), nodeid);
                        DataTable dt = DataSource.ExecuteQuery(csql);
                        if (dt.Rows.Count > 0)
                        {
                            message = "存在名称相同的审核类型，请更换其他名称";
                            form.Ctx.Put("error", message);
                           
                            return mapping.FindForward("failure");
                        }
                    }
                    else
                    {
                        //编辑名称的时候效验是否重名
                        if (name != DataSource.ExecuteScalar(string.Format("select name from s_review where reviewid='{0}'", SqlText(reviewid))).ToString())
                        {
                            // On edit, the check runs only when the name changed, and it searches
                            // s_review across all nodes, not just this one.
                            string csql = string.Format("select name from s_review where name='{0}'", SqlText(name));
                            DataTable dt = DataSource.ExecuteQuery(csql);
                            if (dt.Rows.Count > 0)
                            {
                                message = "存在名称相同的审核类型，请更换其他名称";
                                form.Ctx.Put("error", message);
                                return mapping.FindForward("failure");
                            }
                        }
                    }

                    // If any required value is empty, nothing is saved, and the request still
                    // forwards to "edit" with no error set.
                    if (reviewid != "" && name != "" && templateid != "" && xhtemplateid != "")
                    {
                        prams = new SqlParameter[]{
                                new SqlParameter("@reviewid",reviewid),
                                new SqlParameter("@nodeid",nodeid),
                                new SqlParameter("@name",name),
                                new SqlParameter("@templateid",templateid),
                                new SqlParameter("@xhtemplateidLst",xhtemplateid),
                                new SqlParameter("@RETURN_VALUE",SqlDbType.Int )
                                };
                        // The sixth parameter is the procedure's RETURN value and is read back
                        // after the call.
                        prams[5].Direction = ParameterDirection.ReturnValue;
                        sql = "procAddReview_party";
                        DataSource.ExecuteNonQuery(sql, CommandType.StoredProcedure, prams);
                        // 0 means saved, and the message carries the reviewid. 1 means a duplicate
                        // name, and anything else is reported as a failure.
                        switch (int.Parse(prams[5].Value.ToString()))
                        {
                            case 0:
                                message = message + "审核类型成功," + reviewid;
                                break;
                            case 1:
                                message = ("存在名称相同的审核类型");
                                break;
                            default:
                                message = message + "审核类型失败";
                                break;
                        }
                        form.Ctx.Put("error", message);
                    }
                }
                else if (option == "del")
                {
                    // Turns a comma list into a quoted IN list. For example, a,b becomes 'a','b',
                    // with quotes inside the ids doubled first.
                    reviewid = "'" + reviewid.Replace("'", "''").Replace(",", "','") +"'";
                    // Link rows in s_Review_Template_R are removed before the s_review rows they
                    // belong to.
                    string sqlTemplate = "delete from s_Review_Template_R where reviewid in (" + reviewid +")";
                    DataSource.ExecuteNonQuery(sqlTemplate);
                    sql = "delete from s_review where reviewid in (" + reviewid +")";
                    DataSource.ExecuteNonQuery(sql);
                    s_action = "success";
                }
                else if (option == "order")
                {
                    s_action = "success";
                    // ids is the desired order of reviewids, from first to last.
                    string[] idlist = ids.Split(',');
                    int idLength=idlist.Length;
                    DataTable dt=GetAllList("");
                    // Runs only when there are no more ids than listed reviews, because ids[i] is
                    // paired with the current row i.
                    if (idlist.Length != 0 && dt.Rows.Count > 0 && idlist.Length <= dt.Rows.Count)
                    {
                        for (int i = 0; i < idLength; i++)
                        {
                            var item=dt.Rows[i];
                            string currId=string.Concat(item["reviewid"]);
                            string orderId=idlist[i];
                            
                            // An empty pindex counts as 0.
                            int pIndex = int.Parse(string.Concat(item["pindex"])==""? "0": string.Concat(item["pindex"]));
                            // A row is written only when its position or its stored pindex
                            // differs. For example, with current rows A(0), B(1) and ids "B,A", B
                            // is set to 0 and A to 1.
                            if (currId != orderId || pIndex != i)
                            {
                                sql = "update s_review set pindex=" + i + " where reviewid='" + SqlText(orderId) + "'";
                                DataSource.ExecuteNonQuery(sql);
                            }
                        }
                    }
                }


                // ReviewType is stored only when reviewid is a single GUID.
                if (QueryWebCommon.IsGuid(reviewid) && !string.IsNullOrEmpty(ReviewType))
                {
                    DataSource.ExecuteNonQuery("update s_review set ReviewType='" + SqlText(ReviewType) + "' where reviewid='" + reviewid + "'");
                }
            }
            catch (Exception e)
            {
                // The exception text replaces the message, and the forward becomes "failure".
                s_action = "failure";
                message = e.Message;
            }
			form.Ctx.Put("nodehavejb01","1");
			
			// Takes today's date and removes the midnight time text, leaving the date part.
			form.Ctx.Put("daytime",System.DateTime.Today.ToString().Replace("0:00:00",""));
			return mapping.FindForward(s_action);	
		}

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a SQL string literal. null passes
            // through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取命查库信息
        /// </summary>
        /// <param name="reviewid"></param>
        /// <returns></returns>
        private DataTable GetAllList(string reviewid)
        {
            string nodeid = UserRight.GetNodeId();
            // An empty reviewid adds no filter. Otherwise it adds an extra AND on the review id to
            // GetAllListDo's WHERE.
            string sql = reviewid=="" ? "" : " and sr.reviewid='"+SqlText(reviewid)+"' ";
            DataTable dt = GetAllListDo(nodeid, sql);
         
            return dt;
           
        }

        /// <summary>
        /// 根据审核类型取得审核列表
        /// </summary>
        private DataTable GetAllListByReviewType(string reviewType)
        {
            // Adds the ReviewType column to s_Review if it is missing, so the filter below can
            // refer to it. It runs on every call.
            DataSource.ExecuteNonQuery("IF NOT EXISTS(select 1 from sys.columns WHERE OBJECT_ID = OBJECT_ID('s_Review') AND name = 'ReviewType') ALTER TABLE dbo.s_Review ADD ReviewType NVARCHAR(2) ");
            string nodeid = UserRight.GetNodeId();
            string sql = reviewType == "" ? "" : " and sr.ReviewType='" + SqlText(reviewType) + "' ";
            DataTable dt = GetAllListDo(nodeid, sql);
            return dt;

        }

        /// <summary>
        /// 检索审核信息的方法
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="subwhere"></param>
        /// <returns></returns>
        private static DataTable GetAllListDo(string nodeid, string subwhere)
        {
            // Each review yields one row per linked template that belongs to a group of systemid
            // 2000, so a review with several linked templates appears several times. subwhere must
            // start with " and " to splice in.
            string strSql = " select sr.*,t.templatename,t.maintable,t.mainfield ,t.joinsql,t.wheresql,tr.templateid as xhtemplateid,ctype.codeid,ctype.codename" +
                            " from s_review sr inner join bap_query_template t on t.templateid=sr.templateid inner join s_review_template_r tr on tr.reviewid=sr.reviewid" +
                            " inner join bap_query_template_group_r gr on gr.querytemplateid = tr.templateid" +
                            " inner join bap_ct_query_template_type ctype on ctype.codeid=gr.groupid" +
                            " where (sr.nodeid ='" + nodeid + "' or sr.nodeid='00000000-0000-0000-0000-000000000000')"
                            + subwhere + "and ctype.systemid='2000' order by sr.pindex,sr.reviewid";
            DataTable ciitdt = DataSource.ExecuteQuery(strSql);

            // The result table has fixed columns. Pindex is typed Int32, so sorting by it is
            // numeric rather than textual.
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("Reviewid");
            dt.Columns.Add(dc);
            dc = new DataColumn("Name");
            dt.Columns.Add(dc);
            dc = new DataColumn("TemplateId");
            dt.Columns.Add(dc);
            dc = new DataColumn("Pindex");
            dc.DataType = System.Type.GetType("System.Int32");
            dt.Columns.Add(dc);
            dc = new DataColumn("templatename");
            dt.Columns.Add(dc);
            dc = new DataColumn("templatesql");
            dt.Columns.Add(dc);
            dc = new DataColumn("xhtemplateid");
            dt.Columns.Add(dc);
            dc = new DataColumn("codeid");
            dt.Columns.Add(dc);
            dc = new DataColumn("codename");
            dt.Columns.Add(dc);
            foreach (DataRow dr in ciitdt.Rows)
            {
                DataRow dr1 = dt.NewRow();
                string xhtemplateid = string.Concat(dr["xhtemplateid"]);
                string templateid = string.Concat(dr["TemplateId"]);
                string maintable = string.Concat(dr["maintable"]);
                string mainfield = string.Concat(dr["mainfield"]);
                string wheresql = string.Concat(dr["wheresql"]);
                string joinsql = string.Concat(dr["joinsql"]);
                
                // Builds a distinct list of the template's main key, used as a filter subquery.
                string subquery = "select  distinct " + maintable + "." + mainfield + " as col1 from " + maintable;
                string wherejoin = "";
                string sqlwhere = "";
                string sqlresult = "";
                if (!string.IsNullOrEmpty(joinsql)) 
                { 
                    wherejoin = joinsql;
                }
                // A wheresql of five characters or fewer is ignored, and an empty sqlwhere leaves
                // templatesql empty.
                if (wheresql.Length > 5)
                {
                    // If the text does not already start with "where", it is wrapped. For example,
                    // "a.x=1 and b=2" becomes " where ( a.x=1 and b=2 ) ".
                    string w_k = wheresql.TrimStart(' ').ToLower().PadRight(5).Substring(0, 5);
                    if (w_k != "where")
                    {
                        sqlwhere = " where ( " + wheresql + " ) ";
                    }
                    else
                    {
                        sqlwhere = wheresql;
                    }
                }
                if (sqlwhere == "")
                {
                    sqlresult = "";
                }
                else
                {

                    sqlresult = subquery + " " + wherejoin + sqlwhere;

                    // The result is a join fragment, for example " inner join (select distinct T.F
                    // as col1 from T ... where ...) cdttable on T.F=cdttable.col1 ". It is stored
                    // in the templatesql column.
                    sqlresult = " inner join (" + sqlresult + ") cdttable  on " + maintable + "." + mainfield + "=cdttable.col1 ";
                }   
                // The values must stay in the same order as the columns added above.
                dr1.ItemArray = new object[] 
                { 
                    string.Concat(dr["Reviewid"]), 
                    string.Concat(dr["Name"]),
                    templateid, string.Concat(dr["Pindex"]),
                    string.Concat(dr["templatename"]),
                    sqlresult,
                    xhtemplateid,
                    string.Concat(dr["codeid"]),
                    string.Concat(dr["codename"]) 
                };
                dt.Rows.Add(dr1);
            }
            DataView dview = dt.DefaultView;
            // Sorting by Pindex then Reviewid keeps the rows of one review next to each other,
            // which the merge loop depends on.
            dview.Sort = "Pindex,Reviewid";
            DataTable sortdt = dview.ToTable();
            int rowCt = sortdt.Rows.Count;
            string currentReviewid = "";
            //归并同类项
            for (int i = rowCt - 1; i >= 0; i--)
            {
                // The merge walks from the bottom up and folds each row into the one above it when
                // both have the same Reviewid. Going backwards keeps index i-1 valid after row i
                // is deleted.
                string pcategoryname = "";
                string pcategory = "";
                if (i > 0)
                {
                    // At i = 0 the value from the previous pass remains, but the i != 0 check
                    // below prevents any merge.
                    currentReviewid = sortdt.Rows[i-1]["Reviewid"].ToString();
                    pcategoryname = sortdt.Rows[i - 1]["codename"].ToString().Replace("\t","");
                    pcategory = sortdt.Rows[i - 1]["codeid"].ToString();
                }
                if (currentReviewid == sortdt.Rows[i]["Reviewid"].ToString() )
                {
                    if (i != 0)
                    {
                        string ccategoryname = sortdt.Rows[i]["codename"].ToString().Replace("\t", "");
                        string ccategory  = sortdt.Rows[i]["codeid"].ToString();
                        DataRow pr = sortdt.Rows[i - 1];
                        // Because rows fold upward one by one, the first row of a review collects
                        // every xhtemplateid. For example, x1 and x2 become "x1,x2".
                        pr["xhtemplateid"] = string.Concat(pr["xhtemplateid"]) + "," + sortdt.Rows[i]["xhtemplateid"];
                        if (ccategoryname != "" && pcategoryname != "")
                        {
                            // If the lower row's name does not contain the upper one's, they are
                            // joined as "lower,upper". For example, cat2 and cat1 become
                            // "cat2,cat1". Otherwise the lower, longer value is kept. Empty names
                            // are left as they are.
                            if (ccategoryname.IndexOf(pcategoryname) < 0)
                            {
                                pcategoryname = ccategoryname + "," + pcategoryname;
                            }
                            else
                            {
                                pcategoryname = ccategoryname;
                            }
                            sortdt.Rows[i - 1]["codename"] = pcategoryname;
                        }

                        // Category ids are merged the same way as the names above.
                        if (pcategory != "" && ccategory != "")
                        {
                            if (ccategory.IndexOf(pcategory) < 0)
                            {
                                pcategory = ccategory + "," + pcategory;
                            }
                            else
                            {
                                pcategory = ccategory;
                            }
                            sortdt.Rows[i - 1]["codeid"] = pcategory;
                        }
                        // The copy made below through the view leaves out the deleted rows.
                        sortdt.Rows[i].Delete();
                    }
                } 
            }
            // The merged rows are returned ordered by Pindex only.
            DataView dCheckview = sortdt.DefaultView;
            dCheckview.Sort = "Pindex asc";
            DataTable checkdata = dCheckview.ToTable();
            return checkdata;
        }
        /// <summary>
        /// Pages in memory after loading and merging every row. For example, pageno 2 with pagesize
        /// 20 takes indices 40 to 59, stopping at total. total returns the merged row count.
        /// </summary>
        public IList GetPageList(string reviewid, int pageno, int pagesize, ref int total)
        {
            DataTable dt = GetAllList(reviewid);
            total = dt.Rows.Count;
            IList ilsit = new System.Collections.ArrayList(pagesize);
            for (int i = pageno*pagesize; ((i < pageno*pagesize + pagesize) && i < total); i++)
            {
                ilsit.Add(dt.Rows[i]);
            }
            return ilsit;
        }

        /// <summary>
        /// 根据审核类型分页查询
        /// </summary>
        public IList GetPageListByReviewType(string reviewType, int pageno, int pagesize, ref int total)
        {
            // Same paging as GetPageList, but the rows are filtered by ReviewType.
            DataTable dt = GetAllListByReviewType(reviewType);
            total = dt.Rows.Count;
            IList ilsit = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; ((i < pageno * pagesize + pagesize) && i < total); i++)
            {
                ilsit.Add(dt.Rows[i]);
            }
            return ilsit;
        }

        /// <summary>
        /// Returns null, not an empty list, when there are no rows. The same holds for
        /// GetListNoPageByReviewType.
        /// </summary>
        public IList GetListNoPage(string reviewid)
        {
            DataTable dt = GetAllList(reviewid);
            IList ilsit = null;
            if (dt.Rows.Count > 0)
            {
                ilsit = new System.Collections.ArrayList(dt.Rows.Count);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ilsit.Add(dt.Rows[i]);
                }
            }

            return ilsit;
        }
        
        /// <summary>
        /// 根据审核类型获取审核列表
        /// </summary>
        public IList GetListNoPageByReviewType(string reviewType)
        {
            DataTable dt = GetAllListByReviewType(reviewType);
            IList ilsit = null;
            if (dt.Rows.Count > 0)
            {
                ilsit = new System.Collections.ArrayList(dt.Rows.Count);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ilsit.Add(dt.Rows[i]);
                }
            }
            return ilsit;
        }

    }
}
