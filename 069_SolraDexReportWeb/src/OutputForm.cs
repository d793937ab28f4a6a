/*
 * Declares OutputForm, an ActionForm subclass that adds nothing beyond an empty default
 * constructor.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Aspose.Word;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

/// <summary>
/// OutputForm 的摘要说明。
/// </summary>
namespace SolraDex.Report.Web
{
	public class OutputForm : ActionForm
	{
		public OutputForm()
		{


		}
	}
}
