/*
 * Loads one organisation's D01 table for display. The organid and nodeid keys come from the
 * request, or from the form context when the request leaves them blank. The resulting table is
 * stored under D01s for the success view, and any exception in the block switches to the error
 * forward.
 */
using System;
using SolraDex.Dyzhcx.Data.Organ;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;

namespace SolraDex.Dyzhcx.Web.Common.Organ
{
	/// <summary>
	/// 显示组织机构的Action
	/// </summary>
	public class ShowD01Action : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			try
			{
				DataTable dt;

                // string.Concat with "" turns a missing parameter (null) into an empty string, so
                // the checks below only need to test for "".
                string organid = string.Concat(request["organid"], "");
				string nodeid=string.Concat(request["nodeid"],"");
				string noheader = string.Concat(request["noheader"], "");
				if (organid == "")
				{
                    organid = string.Concat(form.Ctx.Get("organid"), "");
				}
				if (nodeid == "")
				{
					nodeid = string.Concat(form.Ctx.Get("nodeid"), "");
				}
                // When either key is still empty, D01s is set to null and success is returned
                // without querying, so the view gets a null table.
                if (organid == "" || nodeid == "")
				{
					form.Ctx.Put("D01s",null);
					return mapping.FindForward("success");
				}
			
				dt=SolraDex.Dyzhcx.Data.Organ.Organ.GetOrganD01(organid,nodeid);
				form.Ctx.Put("D01s",dt);

				form.Ctx.Put("noheader",noheader);
				
				return mapping.FindForward("success");
			}
			catch (Exception e)
			{
				return mapping.FindForward("error");
			}
		}
	}
}
