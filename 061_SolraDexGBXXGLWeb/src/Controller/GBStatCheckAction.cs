/*
 * Feeds the statistics-check screens. GBStatCheckAction lists report catalogs with their
 * collection templates. TGGBStatCheckAction loads the collected figures of the current user's node
 * for one template, or for a single row when no template is given. Both read with plain SQL
 * through DataSource and pass tables into the form context for the view. Only TGGBStatCheckAction
 * catches errors, and it reports them through an "error" forward.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using SolraDex.GBXXGL.Web.Model;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GBStatCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // ctype sorts the templates. A catalog name containing '干部' gives 1. Otherwise a
            // template name containing '公务员处级干部' gives 3, and a catalog name containing '公务员'
            // gives 2. Because the WHERE clause keeps only catalogs whose name has one of those
            // two words, the value 4 cannot appear. For example, catalog "公务员统计" with a template
            // named "公务员处级干部表" gets 3.
            string csql = "select sc.cid,sc.name,sc.description,td.templateid,td.Name as tempname,(case when "
                        + "charindex('干部',sc.name,0)<>0 then 1 when charindex('公务员处级干部',td.name,0)<>0 then 3 when "
                        + "charindex('公务员',sc.name,0)<>0 then 2 else 4 end) as ctype from  Stat_RptCatalog sc inner join "
                        + "Stat_CollectTemplateDefine td on td.rptcid=sc.cid where systemid='5010' and "
                        + "(charindex('干部',sc.name,0)<>0 or charindex('公务员',sc.name,0)<>0) order by sc.orderid desc,ctype,description";
           
            // This query is not wrapped in a try, so a database error leaves Execute as an
            // exception.
            DataTable dtc=DataSource.ExecuteQuery(csql);
            form.Ctx.Put("dtc", dtc);

            return mapping.FindForward("success");

        }
    }

    /// <summary>
    /// Only an empty op does any work. Any other op skips the queries and forwards "success" with
    /// an empty context.
    /// </summary>
    class TGGBStatCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string op = WebCommon.GetContextValue(form, request, "op");
            string tid = WebCommon.GetContextValue(form, request, "tid");
            // A given tid narrows the query to that template. Without it, TOP 1 keeps a single row
            // chosen by no ORDER BY.
            string temp = tid != "" ? " and td.templateid='" + SqlText(tid) + "'" : "";
            string top = tid == "" ? " top 1 " : "";
            string jsoncallback = "success";
            // The node always comes from the logged-in user, never from the request.
            string cnode = UserRight.GetNodeId();
            string error = "";
            try
            {
                if (op == "")
                {

                    string sql = "select " + top + " td.templateid,td.difdegree,td.editdegree,td.degree,td.date,zn.nodeid,zn.name,cd.reldata,cd.rptdata,cd.reldata-cd.rptdata as xz, td.A02Edit,"
                                    + "td.BJJA08Edit,td.A15Edit,td.BJJA16Edit,td.A36Edit,td.BadEdit,td.cjgbcount,td.cjgbcount-cd.rptdata as xz2,td.photoedit as photoedit from stat_CollectTemplateData td "
                                   + "inner join z_node_zenverex_r zn on td.nodeid=zn.nodeid inner join Stat_CollectTPData cd on cd.templateid=td.templateid and cd.nodeid=td.nodeid and cd.relid=1 "
                                   + "where td.nodeid='" + SqlText(cnode) + "'" + temp;
                    DataTable dtrow = DataSource.ExecuteQuery(sql);
                    // dtresult is set only when rows exist, so the view must handle the key being
                    // absent. cnode and nodename are set either way.
                    if (dtrow.Rows.Count > 0)
                    {
                        
                        form.Ctx.Put("dtresult", dtrow);
                    }
                    form.Ctx.Put("cnode", cnode);
                    sql = "select name from z_node_zenverex_r where nodeid='" + SqlText(cnode) + "'";
                    string name = DataSource.ExecuteScalar(sql) + "";
                    form.Ctx.Put("nodename", name);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            if (error != "")
            {
                jsoncallback = "error";
                form.Ctx.Put("error", error);
            }
            return mapping.FindForward(jsoncallback);
        }

        /// <summary>
        /// Doubles single quotes before the value is placed inside a quoted SQL literal; null
        /// becomes empty.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
