/*
 * Reads a named parameter from the request, falling back to the form's template context when the
 * request value is missing or empty.
 */
using System;
using SolraDex.ezWeb.Template;
using System.Management;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Drawing.Imaging;

namespace SolraDex.DQuery.Util
{
	public class QUtil
	{
		public static string GetWebPara(HttpRequest request, SolraDex.ezWeb.Action.ActionForm form, string name)
		{
			string p_value = request[name] ?? "";
			if (p_value=="")p_value = form.Ctx.Get(name) + "";
			return p_value;
		}
	}
}
