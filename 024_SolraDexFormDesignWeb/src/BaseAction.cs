/*
 * Prepares the shared template context for the form-design pages. It makes sure the session has a
 * SYSTEM_ID, then puts helper objects, today's date, separator characters and a fresh GUID string
 * into form.Ctx, and forwards to success.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.FormDesign.Data;

namespace SolraDex.FormDesign.Web
{
	public class BaseAction : Action
	{
		public BaseAction()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// A missing session value concatenates to an empty string, and an empty string then
			// selects the default system id.
			string systemid = HttpContext.Current.Session["SYSTEM_ID"] + "";
			if (systemid == "") systemid = "1011";
			HttpContext.Current.Session["SYSTEM_ID"] = systemid; // entering the module enters its system; CommonDAO.Save/Delete read it
			form.Ctx.Put("dataSource",new DataSource());
			form.Ctx.Put("parser",new XFormParser());
			form.Ctx.Put("now",DateTime.Now.ToString("yyyy-MM-dd"));
			
			form.Ctx.Put("int",0);
			form.Ctx.Put("commer" ,SR.s_Punctuation_Comma.ToCharArray());
			form.Ctx.Put("spliter", SR.s_Punctuation_Semicolon.ToCharArray());

			form.Ctx.Put("reflector" ,new ReflectionUtil());

			Guid g = Guid.NewGuid();
			string NewID=g.ToString();

			form.Ctx.Put("NewID",NewID);			

			return mapping.FindForward(SR.f_Success);
		}
		
	}
}
