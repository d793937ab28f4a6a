/*
 * An ActionForm subclass that adds no members of its own.
 */
using SolraDex.ezWeb.Action;

namespace SolraDex.FormDesign.Web
{
	public class BaseForm : ActionForm
	{
		public BaseForm()
		{
		}
	}
}
