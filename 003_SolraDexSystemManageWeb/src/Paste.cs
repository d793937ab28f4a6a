/*
 * Exposes helpers to a paste template: a newline, an empty Hashtable, a fresh Guid, a data source
 * and the action itself, so that the template can call TrimTableName and Guid.
 */
using System;



using SolraDex.SystemManage.Data;

using SolraDex.ezWeb.Action;
namespace SolraDex.SystemManage.Web
{
    class Paste : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("newLine", Environment.NewLine);
            form.Ctx.Put("hash", new System.Collections.Hashtable());
            form.Ctx.Put("guid", System.Guid.NewGuid());
            form.Ctx.Put("this", this);
            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward("success");
        }

        public string TrimTableName(string input)
        {
            // Removes every word-and-dot prefix, so "dbo.Users.Name" becomes "Name".
            string regexstr = @"\w+\.";
            string output = System.Text.RegularExpressions.Regex.Replace(input, regexstr, "");
            return output;
        }
        public Guid Guid(string guid)
        {
            // Null or empty input yields a new random Guid; any other text must parse, or the
            // constructor throws.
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
