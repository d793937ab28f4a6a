/*
 * Puts the byte length of the first uploaded file into the template context under an empty key.
 * With no file nothing is put, and the action always forwards to success.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;

namespace SolraDex.FormDesign.Web
{
	public class CheckFielSize:Action
	{
		public CheckFielSize()
		{
		}

		#region Action 成员

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			HttpFileCollection hfc=request.Files;
			if(hfc.Count>0)
			{
				HttpPostedFile file=request.Files[0];
				form.Ctx.Put("", file.ContentLength);

			}
			return mapping.FindForward("success");
		}

		#endregion

	}
}
