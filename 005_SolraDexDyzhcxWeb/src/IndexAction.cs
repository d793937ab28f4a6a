/*
 * Sets up the top frame. It ensures the session holds a DataSource under "ds", then checks the
 * current user against three fixed role IDs. For each granted role it exposes a flag, plus an
 * image name built from how many roles were granted.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.Dyzhcx.Data;

namespace SolraDex.Dyzhcx.Web
{
	/// <summary>
	///  top frame
	/// </summary>
	public class IndexAction : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//set data source
		  	if (HttpContext.Current.Session["ds"] == null)
			{
				HttpContext.Current.Session["ds"] = new SolraDex.Dyzhcx.Data.DataSource();
			}

            // USER_ID must already be in the session, because ToString on a missing entry throws
            // and nothing here catches it.
            string userid = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string flagPM = "";
            string flagZZ = "";
            string flagLX = "";
            int functionNum = 0;
            string roleIDPM = "62A9A151-197C-4E81-B177-27D205E8893C";
            string roleIDZZ = "A9F0631F-BCF3-48EA-AD34-B461ECDE1E7F";
            string roleIDLX = "8ABDD9AA-6B80-4649-9A08-C6566289EAD0";

            SolraDex.Dyzhcx.Data.Function f = new SolraDex.Dyzhcx.Data.Function();
            // Each granted role sets its own flag text; a role not granted leaves that flag as an
            // empty string.
            if (f.IsHasPrivilege(roleIDPM, userid)) { flagPM = "partymanage"; functionNum++; }
            if (f.IsHasPrivilege(roleIDZZ, userid)) { flagZZ = "zuzhijianshe"; functionNum++; }
            if (f.IsHasPrivilege(roleIDLX, userid)) { flagLX = "liangxinjianshe"; functionNum++; }

            // functionNum counts the granted roles, so a user holding two of them gets "2.gif" and
            // a user holding none gets "0.gif".
            form.Ctx.Put("functionNum", functionNum + ".gif");
            form.Ctx.Put("flagPM", flagPM);
            form.Ctx.Put("flagZZ", flagZZ);
            form.Ctx.Put("flagLX", flagLX);

			form.Ctx.Put("dataSource", new SolraDex.Dyzhcx.Data.DataSource());	
			return mapping.FindForward("success");
		}
	}
}
