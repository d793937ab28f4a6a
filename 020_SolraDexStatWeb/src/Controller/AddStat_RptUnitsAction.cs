/*
 * Shows or saves a report unit. The Stat_RptUnits object, the DAO, a data source and "actionAdd"
 * go into form.Ctx and the request is parsed into the form. A request carrying "actionAdd" saves
 * the unit and forwards to "success"; any other request forwards to "first".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class AddStat_RptUnitsAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptUnitsAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
			Stat_RptUnitsForm theForm = form as Stat_RptUnitsForm;
            Stat_RptUnits sRU = theForm.Data;
            
            Stat_RptUnitsDAO dao = new Stat_RptUnitsDAO();
			 

				form.Ctx.Put("object",sRU);
				form.Ctx.Put("action","actionAdd");
				form.Ctx.Put("datasource",new DataSource());
                form.Ctx.Put("dao",dao);


            theForm.ParseRequest(request);
            // The presence of "actionAdd", not its value, separates the submit from the first
            // display.
            if(request["actionAdd"]==null)
            {
                return mapping.FindForward("first");
            }
            else
            {
                dao.Save(sRU);
                return mapping.FindForward("success");
            }
        }
    }
}
