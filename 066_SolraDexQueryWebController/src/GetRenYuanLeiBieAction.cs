/*
 * Loads the Dmcod and DmCpt rows of JB03 that the user's right list allows, optionally narrowed to
 * the current node, and hands the table to the view under "DTPClass".
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    public class GetRenYuanLeiBieAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sqlp = "";
            //默认不再受单位授权控制
            string rightnodestr = UserRight.GetJB03Right();  

            string nodeid = UserRight.GetNodeId();
            // rightnodestr is placed straight into the IN list, so it must already be a non-empty,
            // comma-separated list of SQL values.
            sqlp = "select Dmcod,DmCpt from JB03 where Dmcod in (" + rightnodestr + ")";
            // Only a non-empty node id adds the NodeId filter. The value is quote-escaped because
            // it sits inside a '...' literal.
            if (nodeid != null && nodeid != "")
                sqlp = sqlp + " and NodeId='" + SqlText(nodeid) + "'";

            DataTable dt = new DataTable();
            if (sqlp != "")
            {
                dt = DataSource.ExecuteQuery(sqlp);
            }
            int rows = dt.Rows.Count;
            form.Ctx.Put("DTPClass", dt);//用于给aspx页面进行显示

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles every single quote, e.g. O'Neil becomes O''Neil, so the text stays inside one
        /// SQL literal. Null passes through as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
