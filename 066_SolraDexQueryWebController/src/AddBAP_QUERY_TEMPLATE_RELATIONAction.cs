/*
 * Handles the add screen for BAP_QUERY_TEMPLATE_RELATION records. On a first visit it loads two
 * foreign-key choice sets, TemplateID and DisplayTemplateID, and returns the entry page. When
 * actionAdd is present it saves the record parsed from the request. The record, DAO and DataSource
 * are placed in the Velocity context on both paths.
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
	public class AddBAP_QUERY_TEMPLATE_RELATIONAction : Action
	{
		public AddBAP_QUERY_TEMPLATE_RELATIONAction()
		{
		}
		

		#region Execute
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BAP_QUERY_TEMPLATE_RELATIONForm theForm = (BAP_QUERY_TEMPLATE_RELATIONForm)form;
			BAP_QUERY_TEMPLATE_RELATION object2add = theForm.Data;
			BAP_QUERY_TEMPLATE_RELATIONDAO dao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
			
			
			((Vf)(form.Ctx)).Put("object",object2add);
			((Vf)(form.Ctx)).Put("action","actionAdd");
			((Vf)(form.Ctx)).Put("datasource",new DataSource());
			((Vf)(form.Ctx)).Put("dao",dao);		
			
			theForm.ParseRequest(request);
			// Only the first-visit path queries the foreign keys, so a save request makes no
			// lookup calls.
			if(request["actionAdd"] == null)
			{
				// Each pair call returns an array whose element 0 goes to the names key and
				// element 1 to the vals key. The two relations are loaded one after the other,
				// each with its own array.
				object[] pair0 = dao.GetFkTemplateIDPair();
				((Vf)(form.Ctx)).Put("TemplateIDnames",pair0[0]);
				((Vf)(form.Ctx)).Put("TemplateIDvals",pair0[1]);
				object[] pair1 = dao.GetFkDisplayTemplateIDPair();
				((Vf)(form.Ctx)).Put("DisplayTemplateIDnames",pair1[0]);
				((Vf)(form.Ctx)).Put("DisplayTemplateIDvals",pair1[1]);
				return mapping.FindForward("first");
			}
			dao.Save(object2add);
			

			return mapping.FindForward("success");
		}
		
		#endregion
		
		
	}
}
