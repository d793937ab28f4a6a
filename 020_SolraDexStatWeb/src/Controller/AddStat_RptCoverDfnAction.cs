/*
 * Shows or saves a cover definition. Every request publishes the form's Stat_RptCoverDfn object,
 * the DAO, a data source and "actionAdd" in form.Ctx, then parses the request into the form. Only
 * a request that carries an "actionAdd" field saves the object and returns "success"; any other
 * request returns "first" to render the entry form.
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class AddStat_RptCoverDfnAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptCoverDfnAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
			Stat_RptCoverDfnForm theForm = form as Stat_RptCoverDfnForm;
            Stat_RptCoverDfn sRCD = theForm.Data;
            
            Stat_RptCoverDfnDAO dao = new Stat_RptCoverDfnDAO();
			 

				form.Ctx.Put("object",sRCD);
				form.Ctx.Put("action","actionAdd");
				form.Ctx.Put("datasource",new DataSource());
                form.Ctx.Put("dao",dao);


            theForm.ParseRequest(request);
            // Only the presence of the field decides the branch, so a submitted but empty
            // "actionAdd" value still counts as a save.
            if(request["actionAdd"]==null)
            {
                return mapping.FindForward("first");
            }
            else
            {
                dao.Save(sRCD);
                return mapping.FindForward("success");
            }
        }
    }
}
