/*
 * Shows or saves a cover position, the same way as the cover-definition action. The form's
 * Stat_RptCoverPos object, the DAO, a data source and "actionAdd" go into form.Ctx. A request with
 * an "actionAdd" field is saved and forwarded to "success"; any other request goes to "first".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class AddStat_RptCoverPosAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptCoverPosAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
			Stat_RptCoverPosForm theForm = form as Stat_RptCoverPosForm;
            Stat_RptCoverPos sRCP = theForm.Data;
            
            Stat_RptCoverPosDAO dao = new Stat_RptCoverPosDAO();
			 

				form.Ctx.Put("object",sRCP);
				form.Ctx.Put("action","actionAdd");
				form.Ctx.Put("datasource",new DataSource());
                form.Ctx.Put("dao",dao);


            theForm.ParseRequest(request);
            // Only the presence of the field decides the branch; an empty "actionAdd" value still
            // triggers Save.
            if(request["actionAdd"]==null)
            {
                return mapping.FindForward("first");
            }
            else
            {
                dao.Save(sRCP);
                return mapping.FindForward("success");
            }
        }
    }
}
