/*
 * Handles editing of a BAP_CT_QUERY_TEMPLATE_TYPE record identified by bap_sys_id. A first visit
 * loads the stored record into the context and shows the edit page. A request carrying
 * actionUpdate parses the form and writes it back under the same id. A missing or empty id goes to
 * the error forward before any DAO is created.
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
	public class UpdateBAP_CT_QUERY_TEMPLATE_TYPEAction : Action
	{
		public UpdateBAP_CT_QUERY_TEMPLATE_TYPEAction()
		{
		}
		

		#region Execute
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			String bap_sys_id = request["bap_sys_id"];

			if("" == (bap_sys_id ?? ""))
				return mapping.FindForward("error");

			((Vf)(form.Ctx)).Put("action","actionUpdate");
			((Vf)(form.Ctx)).Put("datasource",new DataSource());
			BAP_CT_QUERY_TEMPLATE_TYPEDAO dao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
			((Vf)(form.Ctx)).Put("dao",dao);

			// Without actionUpdate no write happens. The record comes from the database, not from
			// the request.
			if(request["actionUpdate"] == null)
			{
				BAP_CT_QUERY_TEMPLATE_TYPE object2update = dao.GetBAP_CT_QUERY_TEMPLATE_TYPE(bap_sys_id);
				((Vf)(form.Ctx)).Put("object",object2update);
				return mapping.FindForward("first");
			}

			
			// The form is cast and parsed only on the update path. The id used for Update is still
			// the one from the request field, not from the parsed data.
			BAP_CT_QUERY_TEMPLATE_TYPEForm theForm = (BAP_CT_QUERY_TEMPLATE_TYPEForm)form;
			theForm.ParseRequest(request);
			dao.Update(theForm.Data,bap_sys_id);
			return mapping.FindForward("success");
		}
		
		#endregion
		
		
	}
}
