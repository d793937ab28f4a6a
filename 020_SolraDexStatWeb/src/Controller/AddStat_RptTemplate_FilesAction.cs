/*
 * Shows or saves a template-file record. The Stat_RptTemplate_Files object, the DAO, a data source
 * and "actionAdd" are placed in form.Ctx and the request is parsed into the form. A request
 * carrying "actionAdd" is saved and forwarded to "success"; otherwise "first" shows the form.
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class AddStat_RptTemplate_FilesAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptTemplate_FilesAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
			Stat_RptTemplate_FilesForm theForm = form as Stat_RptTemplate_FilesForm;
            Stat_RptTemplate_Files sRT = theForm.Data;
            
            Stat_RptTemplate_FilesDAO dao = new Stat_RptTemplate_FilesDAO();
			 

				form.Ctx.Put("object",sRT);
				form.Ctx.Put("action","actionAdd");
				form.Ctx.Put("datasource",new DataSource());
                form.Ctx.Put("dao",dao);


            theForm.ParseRequest(request);
            // The branch depends only on whether the "actionAdd" field exists in the request, not
            // on its value.
            if(request["actionAdd"]==null)
            {
                return mapping.FindForward("first");
            }
            else
            {
                dao.Save(sRT);
                return mapping.FindForward("success");
            }
        }
    }
}
