/*
 * Prepares a person-list view by reading request parameters and putting them, the user's rights
 * and node, and a comma-separated A00 list into the form context before forwarding to "success".
 * When no A00 list is sent, it is built by running the query stored in the context.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class SelfDefiningPersonListAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string DefaultColumnsetID = "{F1219A67-7290-4F79-A9B1-5FF4B8B930FE}";
            ResourceOption resourceOption = new ResourceOption();

            // Absent parameters become empty strings, so later checks compare against "" rather
            // than null.
            string b00 = request["B00"] == null ? "" : request["B00"];
            // Appending "" turns a missing context value into an empty string.
            string sqlStr = form.Ctx.Get("sqlStr") + "";
            string A00s = request["A00s"] == null ? "" : request["A00s"];
            string ExistColumns = request["ExistColumns"] == null ? "" : request["ExistColumns"];
            string type = request["type"] == null ? "" : request["type"];

            // An explicit A00s parameter wins, and the stored query runs only when none was sent.
            if (A00s == "" && sqlStr != "")
            {
                A00s = getA00sBySql(sqlStr);
            }

            form.Ctx.Put("b00", b00);
            // The rights text is HTML-encoded before it reaches the view, but the node id is not.
            form.Ctx.Put("userRight", HttpUtility.HtmlEncode(UserRight.GetPersonRight()));
            form.Ctx.Put("unitRight", HttpUtility.HtmlEncode(UserRight.GetUnitRight()));
            form.Ctx.Put("userNode", UserRight.GetNodeId());
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("sql", sqlStr);
            form.Ctx.Put("A00s", A00s);
            form.Ctx.Put("Cols", ExistColumns);
            form.Ctx.Put("type", type);


            return mapping.FindForward("success");
        }

        /// <summary>
        /// Joins each row's A00 column with commas: rows "7" and "9" give "7,9,", which is trimmed
        /// to "7,9". An empty result gives "".
        /// </summary>
        public string getA00sBySql(string sql)
        {
            string A00s = "";
            DataTable dt = DataSource.ExecuteQuery(sql);
            for(int i=0;i<dt.Rows.Count;i++)
            {
                string A00 = dt.Rows[i]["A00"].ToString();
                A00s += A00 + ",";
            }
            A00s = A00s.TrimEnd(',');
            return A00s;
        }
    }
}
