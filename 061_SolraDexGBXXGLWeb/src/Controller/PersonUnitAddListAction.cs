/*
 * Builds the candidate list for assigning people or units at the current node, paged in memory.
 * The action value picks person or unit mode and also which forward is returned at the end. Two
 * per-node constants read from s_node_constant_r decide which people or units are offered and are
 * placed in the context as cvalue and gbsf_has for the view.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    class PersonUnitAddListAction : Action
    {
        

        public PersonUnitAddListAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            IList dt = null;
            int pageno = 0;
            int pagesize = 15;
            int totalrow = 0;
            // A non-empty request value wins; otherwise the action already stored in the form
            // context is used.
            string action = String.Empty;
            if ((request["action"] ?? "") != "")
                action = request["action"] ?? "";
            else
                action = form.Ctx.Get("action").ToString() ?? "";
            
            if ((request["pageno"] ?? "") != "")
                pageno = int.Parse(request["pageno"]);
            if ((request["pagesize"] ?? "") != "")
                pagesize = int.Parse(request["pagesize"]);
            string nodeid = UserRight.GetNodeId();
            string sql = String.Empty;

             // Each constant is read for the current node; with no row ExecuteScalar gives null
             // and the value stays empty, and the query runs twice, once for the test and once for
             // the value.
             string str = "select Cvalue from s_node_constant_r "
                             + "where nodeconstantid='9128AF02-96E5-4DCE-866A-58EB4E5455B2' and nodeid='{0}' ";
            str = String.Format(str, nodeid);
            string cvalue = string.Empty;
            if (DataSource.ExecuteScalar(str) != null)
                cvalue = DataSource.ExecuteScalar(str).ToString() ?? "";

            str = "select cvalue from S_NODE_CONSTANT_R where NODECONSTANTID = '64D08F36-AE27-448D-8CC2-643BB2C1E15E' and nodeid='{0}'";
            str = String.Format(str, nodeid);
            string gbsf_has = string.Empty;
            if (DataSource.ExecuteScalar(str) != null)
                gbsf_has = DataSource.ExecuteScalar(str).ToString() ?? "";

            form.Ctx.Put("cvalue", cvalue);
            form.Ctx.Put("gbsf_has", gbsf_has);
            if (action == "person")
            {
                // Person mode starts from people at the node whose bjxa0198 is '1' or '3'.
                sql = @"select a01.a00,a01.a0101,a01_function.age,a01_function.a02_a0215_all,gb22611.dmcpt as sex from a01 " +
                      " inner join gb22611 on a01.a0104 = gb22611.DmCod " +
                      "  left join a01_function on a01.a00=a01_function.a00" +
                      "  inner join a01_node_r  on a01.a00=a01_node_r.a00  and a01_node_r.nodeid='{0}' " +
                      "  where 1=1 and (bjxa0198='1' or bjxa0198='3')";               
                      
                      // Both constants '0' gives no rows; cvalue '0' with gbsf_has '1' keeps
                      // people lacking an a01_jb03_r row at the node; cvalue '1' with gbsf_has '0'
                      // keeps those lacking a01_jb01_r; any other pair, empty values included,
                      // keeps those lacking either.
                      if(cvalue=="0" && gbsf_has=="0")
                      {
                          sql+=" and 1<>1 "; 
                      }else if(cvalue=="0" && gbsf_has=="1")
                      { 
                          sql +=" and  a01_node_r.nodeid='{0}' and a01_node_r.a00 not in (select distinct a00 from a01_jb03_r where  a01_jb03_r.nodeid='{0}' ) ";
                      }else if (cvalue=="1" && gbsf_has=="0")
                      { 
                          sql +=" and  a01_node_r.nodeid='{0}' and a01_node_r.a00 not in (select distinct a00 from a01_jb01_r where  a01_jb01_r.nodeid='{0}' ) ";
                      }else 
                      { 
                          sql +=" and  a01_node_r.nodeid='{0}' and (a01_node_r.a00 not in (select distinct a00 from a01_jb03_r where  a01_jb03_r.nodeid='{0}' )  "+
                                    " or  a01_node_r.a00 not in (select distinct a00 from a01_jb01_r where  a01_jb01_r.nodeid='{0}' ) )  "; 
                      }
                      
            }
            else
            {
                // Unit mode offers units at the node; only cvalue '1' lets rows through, keeping
                // units without a b01_jb01_r row for this node, and any other value adds 1<>1 so
                // the page is empty.
                sql = @"select b01.b00,b01.b0101,b01.B0107 from b01 " +
                        " inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='{0}' " +
                        "  left join b01_jb01_r on b01.b00=b01_jb01_r.b00 and b01_jb01_r.nodeid='{0}' " +
                        "  where 1=1";
                      if (cvalue == "1")
                      {
                          sql += " and (isnull(cast(b01_jb01_r.nodeid as varchar(38)),'')='' or b01_jb01_r.nodeid<>'"+nodeid+"')";
                      }
                      else {
                          sql+=" and 1<>1 "; 
                      }
                      
               
            }


            // Every {0} in either query is filled with the node id here, so literal braces added
            // to this SQL would need doubling.
            sql = string.Format(sql, nodeid);

            dt = GetPage(pageno, pagesize, ref totalrow, sql);
            form.Ctx.Put("persondt", dt);
            //跳到某一页的翻页实现方法
            DataSource.SetPagerData(form, totalrow, pagesize, pageno);

            // An info message arriving in the request is passed on to the view.
            if ((request["info"] ?? "") != "")
            {
                form.Ctx.Put("info", request["info"] ?? "");
            }

            if (action == "person")
                return mapping.FindForward("success");
            else
                return mapping.FindForward("unit");
        }

        /// <summary>
        /// Same in-memory paging as the query action: the whole result is loaded, total is its row
        /// count, and only the rows from pageno*pagesize up to the next pagesize are returned,
        /// fewer on the last page.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList il = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                il.Add(dt.Rows[i]);
            }
            return il;
        }
    }
}
