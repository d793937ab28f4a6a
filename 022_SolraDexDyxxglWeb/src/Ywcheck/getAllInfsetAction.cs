/*
 * Loads one tree level of query templates for the success view. The type code comes from the
 * CodeType request value, or from the context when the request has none. It selects the child
 * types of the parent type that has systemid 2000 and that code, and puts them in the context as
 * "type". For each child type, in order, it queries that type's templates. templateArray therefore
 * holds one DataTable per row of "type", at the same index. reviewid and option are passed through
 * unchanged.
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
using NVelocity.Context;

using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Ywcheck
{
	internal class getAllInfsetAction:SolraDex.ezWeb.Controller.Action
	{
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string s_action = "success";
            string ccode = request["CodeType"]??"";
            IList templateArray = new ArrayList(); //存储wftemplate 中对应的template对应关系。
            if (ccode == "")
            {
                // Appending "" turns a missing context value (null) into an empty string, so an
                // empty code skips the queries.
                ccode = form.Ctx.Get("CodeType") + "";
            }
            if (ccode != "")
            {
                string sql = "select * from bap_ct_query_template_type as a where a.parentid in" +
                             "(select CodeID from bap_ct_query_template_type as b where systemid='2000' and codevalue ='{0}') ORDER BY PIndex";
                DataTable dt_type = DataSource.ExecuteQuery(string.Format(sql, ccode.Replace("'", "''")));
                form.Ctx.Put("type", dt_type);
                // When no code is given this loop never runs, and the view gets an empty
                // templateArray.
                foreach (DataRow dr in dt_type.Rows)
                {
                    // The first column of the type row is used as the GroupID matched against the
                    // template-group link table.
                    string id = dr[0] + "";
                    string sql1 = "select a.*,b.*	from BAP_QUERY_TEMPLATE as a,BAP_Query_Template_Group_R as b" +
                                  " where a.templateid=b.querytemplateid and b.GroupID='{0}' order by pindex";
                    
                    
                    DataTable dt = DataSource.ExecuteQuery(string.Format(sql1, id));
                    templateArray.Add(dt);
                    
                }
            }
            form.Ctx.Put("templateArray", templateArray);
            // A DataSource instance is exposed to the view, so the template can run further
            // queries itself.
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("reviewid", request["reviewid"]);
            form.Ctx.Put("option", request["option"]);
            return mapping.FindForward(s_action);
        }
	}
}
