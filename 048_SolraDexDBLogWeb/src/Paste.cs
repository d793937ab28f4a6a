/*
 * Fills the template context for the success view with a newline string, an empty Hashtable, a
 * fresh Guid, and the action itself under "this". Putting the action there lets the template call
 * TrimTableName and Guid.
 */
namespace SolraDex.DBLog.Web
{
using System;
using System.Collections;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DBLog.Web.Model;
using System.Text.RegularExpressions;
using NVelocity.Context;
using SolraDex.BAP.Util.DB;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;

class Paste : SolraDex.ezWeb.Controller.Action 
{
	
	public override ActionForward Execute(HttpRequest request, HttpResponse response,
		ActionForm form, ActionMapping mapping)
	{
		form.Ctx.Put("newLine", Environment.NewLine);

		form.Ctx.Put("hash", new Hashtable());
		form.Ctx.Put("guid", System.Guid.NewGuid());
		form.Ctx.Put("this", this);

		return mapping.FindForward("success");
	}

    public string TrimTableName(string input)
    {
        // Removes every word-plus-dot prefix, so "dbo.BAP_OP_LOG" becomes "BAP_OP_LOG" and
        // "db.dbo.T" becomes "T".
        string output=Regex.Replace(input, "\\w+\\.", "");
        return output;
    }

    public Guid Guid(string guid){
        // A null or empty argument yields a new random Guid; any other text must be in Guid
        // format, or the constructor throws FormatException.
        if(string.IsNullOrEmpty(guid)){
            return System.Guid.NewGuid();
        }else{
            return new Guid(guid);
        }
    }
}
}
