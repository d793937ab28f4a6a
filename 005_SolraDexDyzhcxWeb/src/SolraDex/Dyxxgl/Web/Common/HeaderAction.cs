/*
 * Makes sure the session has a data source under "ds" before the header is shown, then forwards to
 * success.
 */
using System;
using System.Data.OleDb;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
	public class HeaderAction:SolraDex.ezWeb.Controller.Action
	{
		public HeaderAction():base()
		{
		}
		
		public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			// Created only once per session; InfoBrowseAction also fills "ds" only when it is
			// empty, so whichever action runs first decides its type.
			if(HttpContext.Current.Session["ds"] == null)
			{
				HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
			}
			return mapping.FindForward("success");
		}
	}
}
