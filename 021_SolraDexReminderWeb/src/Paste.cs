/*
 * Hands the forward a newline, an empty Hashtable, a fresh Guid and the action itself, so its
 * TrimTableName and Guid methods can be called there.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using log4net;
using ezWeb = SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.Reminder.Data;


namespace SolraDex.Reminder.Web
{
	class Paste : ezWeb.Controller.Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("newLine", System.Environment.NewLine);
            form.Ctx.Put("hash", new System.Collections.Hashtable());
            form.Ctx.Put("guid", System.Guid.NewGuid());
            form.Ctx.Put("this", this);
            return mapping.FindForward("success");
        }

        public string TrimTableName(string input)
        {
            // Strips every run of word characters followed by a dot, so "db.t.col" becomes "col".
            string output = Regex.Replace(input, @"\w+\.", "");
            return output;
        }

        public Guid Guid(string guid)
        {
            // Null or empty input gets a new Guid; otherwise the string is parsed, and a malformed
            // one throws FormatException.
            if (string.IsNullOrEmpty(guid))
            {
                return System.Guid.NewGuid();

            }
            else
            {
                return new Guid(guid);

            }
        }
	}
}
