/*
 * Empty base form that extends ActionForm for template form handling.
 */
using SolraDex.ezWeb.Action;

namespace  SolraDex.XTDZ.Web
{
	/// <summary>
	/// 模版Form处理共用Base.
	/// </summary>
	class BaseForm : ActionForm
	{
		public BaseForm()
		{
		}

	}
}
