/*
 * Handles the add screen for BAP_CT_QUERY_TEMPLATE_TYPE records. It places the form's record, a
 * new DAO and a DataSource in the Velocity context. It then either returns the entry page or saves
 * the submitted record, depending on whether the request carries an actionAdd field.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Data;
using SolraDex.Query.Web.Model;
using Vf = NVelocity.VelocityContext;


namespace SolraDex.Query.Web.Controller
{
	public class AddBAP_CT_QUERY_TEMPLATE_TYPEAction : Action
	{
		public AddBAP_CT_QUERY_TEMPLATE_TYPEAction()
		{
		}
		

		#region Execute
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// The cast requires the mapping to supply a BAP_CT_QUERY_TEMPLATE_TYPEForm; any other
			// ActionForm type throws InvalidCastException here.
			BAP_CT_QUERY_TEMPLATE_TYPEForm theForm = (BAP_CT_QUERY_TEMPLATE_TYPEForm)form;
			BAP_CT_QUERY_TEMPLATE_TYPE object2add = theForm.Data;
			BAP_CT_QUERY_TEMPLATE_TYPEDAO dao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
			
			
			((Vf)(form.Ctx)).Put("object",object2add);
			((Vf)(form.Ctx)).Put("action","actionAdd");
			((Vf)(form.Ctx)).Put("datasource",new DataSource());
			((Vf)(form.Ctx)).Put("dao",dao);		
			
			theForm.ParseRequest(request);
			// ParseRequest has already run on both paths, but only a request that carries
			// actionAdd reaches Save. Without it the call is a first visit and gets the entry
			// page.
			if(request["actionAdd"] == null)
			{
				return mapping.FindForward("first");
			}
			dao.Save(object2add);
			

			return mapping.FindForward("success");
		}
		
		#endregion
		
		
	}
}
