using SolraDex.ezWeb.Action;
using System.Web;


namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// BaseForm 的摘要说明。
	/// </summary>
	public class BaseForm : ActionForm
	{
		/// <summary>
		/// Adds no fields and parses nothing of its own.
		/// </summary>
		public BaseForm()
		{
		}
	}
}
