/*
 * Shows or saves a report template within a group. The "gid" parameter, or an empty string when
 * absent, is passed to the view. Unlike the sibling add actions, the request is parsed before
 * theForm.Data is read. A request carrying "actionAdd" is saved and forwarded to "success";
 * otherwise "first" shows the form.
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class AddStat_RptTemplatesAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptTemplatesAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string gID = "";
            // An absent gid becomes "", so the view always receives a string rather than null.
            if (request["gid"] != null) gID = request["gid"].ToString();
            form.Ctx.Put("gid", gID);
			Stat_RptTemplatesForm theForm = form as Stat_RptTemplatesForm;
            theForm.ParseRequest(request);

            Stat_RptTemplates sRT = theForm.Data;
            Stat_RptTemplatesDAO dao = new Stat_RptTemplatesDAO();
			 

				form.Ctx.Put("object",sRT);
				form.Ctx.Put("action","actionAdd");
				form.Ctx.Put("datasource",new DataSource());
                form.Ctx.Put("dao",dao);
            


            // A present "actionAdd" field means the form was submitted, whatever its value.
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
