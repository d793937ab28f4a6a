/*
 * Prepares helpers for the paste view: a newline string, an empty Hashtable, a Guid instance and
 * the action itself. The template can then call TrimTableName on it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Data;
using SolraDex.Query.Web.Model;
using Vf = NVelocity.VelocityContext;

using System.Collections;

namespace SolraDex.Query.Web.Controller
{
	class Paste : Action
	{
		#region Execute

		/// <summary>
		/// Passing this into the context is what lets the template reach TrimTableName.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
            ((Vf)(form.Ctx)).Put("newLine", Environment.NewLine);
            ((Vf)(form.Ctx)).Put("hash", new Hashtable());
            ((Vf)(form.Ctx)).Put("guid", new Guid());
            ((Vf)(form.Ctx)).Put("this", this);
            Hashtable hashDisable = new Hashtable();
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 去掉xx.前缀,tablename.字段 =======》 字段
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string TrimTableName(string input)
        {
            // Every run of word characters followed by a dot is removed. For example, "t.name"
            // becomes "name", "a.b.c" becomes "c", and "t.x + s.y" becomes "x + y". A null input
            // makes Regex.Replace throw ArgumentNullException.
            string output = Regex.Replace(input, @"\w+\.", "");
            return output;
        }
		#endregion

	}
}
