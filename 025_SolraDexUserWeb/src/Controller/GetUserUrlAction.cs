/*
 * Loads every row of S_Portal_Page_Define and gives the rows to the success view under the key
 * URL.
 */
namespace SolraDex.User.Web.Controller
{
	using SolraDex.ezWeb.Action;
	using SolraDex.ezWeb.Controller;
	using SolraDex.User.Data;
	using SolraDex.User.Web.Common;
    using System.Data;
    using System.Collections;
    using System.Web;

	public class GetUserUrlAction : Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
             string sql = "select * from S_Portal_Page_Define ";
             DataTable dt = DataSource.ExecuteQuery(sql);
             // The rows are copied into an ArrayList so the view gets an IList of DataRow. An
             // empty table gives an empty list.
             IList PP=new ArrayList();
             for (int i = 0; i < dt.Rows.Count; i++)
             {
                 PP.Add(dt.Rows[i]);
             }
             form.Ctx.Put("URL", PP);

			return mapping.FindForward("success");
		}
	}

}
