/*
 * Fills the template context with helpers, then forwards to success. These are a newline string,
 * an empty Hashtable, a fresh GUID, a DataSource instance and the action itself. Passing the
 * action lets the template call TrimTableName and Guid.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using NVelocity.App;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Daily.Data;
using System.Collections;
namespace SolraDex.Daily.Web
{
	internal class Paste: SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			form.Ctx.Put("newLine", System.Environment.NewLine);
            form.Ctx.Put("hash", new Hashtable());
			form.Ctx.Put("guid", System.Guid.NewGuid());
			form.Ctx.Put("this", this);
            form.Ctx.Put("dataSource", new DataSource());
            

            return mapping.FindForward("success");
		}
       
        public string TrimTableName(string input)
        {
            // Removes every word-then-dot prefix, so "dbo.Users" becomes "Users" and "a.b.c"
            // becomes "c".
            string result = Regex.Replace(input, @"\w+\.", "");
            return result;
        }

        public Guid Guid(string guid)
        {
            // A null or empty argument yields a new random GUID. Any other value is parsed, and a
            // malformed string throws a FormatException.
            if(String.IsNullOrEmpty(guid))
            {
                return System.Guid.NewGuid();
            }else
            {
                return new System.Guid(guid);
            }
        }
	}
}
