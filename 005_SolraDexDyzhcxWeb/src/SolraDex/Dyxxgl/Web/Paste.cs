/*
 * Supplies a view with helper values and with the action itself. It adds a newline string, an
 * empty Hashtable, a fresh Guid and this instance to the form context, so the template can call
 * TrimTableName.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web
{
    class Paste : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("newLine", Environment.NewLine);
            form.Ctx.Put("hash", new Hashtable());
            form.Ctx.Put("guid", Guid.NewGuid());
            // Exposing the instance lets the view call TrimTableName.
            form.Ctx.Put("this", this);

            Hashtable aa = new Hashtable();

            return mapping.FindForward("success");
        }
        public string TrimTableName(string input)
        {
            // Removes every word followed by a dot, so "dbo.A01.A0101" becomes "A0101" and a name
            // with no dot is returned unchanged.
            string strret = Regex.Replace(input, @"\w+\.", "");
            return strret;
        }
    }
}
