/*
 * Adds a formula group under a catalog. The catalog id comes from the "cid" request parameter and
 * is handed to the view along with the usual object, DAO and data source. On submit, the group is
 * saved and a link row tying the cid to the group's Gid is inserted into Stat_RptGroupsCatalog_R.
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class AddStat_RptGroupsAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptGroupsAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // cid is required on both passes: with no "cid" parameter, ToString on null throws
            // before any other work.
            string cid = request["cid"].ToString();
            form.Ctx.Put("cid", cid);
			Stat_RptGroupsForm theForm = form as Stat_RptGroupsForm;
            Stat_RptGroups sRG = theForm.Data;
            
            Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO();
			 

				form.Ctx.Put("object",sRG);
				form.Ctx.Put("action","actionAdd");
				form.Ctx.Put("datasource",new DataSource());
                form.Ctx.Put("dao",dao);


            theForm.ParseRequest(request);
            if (request["actionAdd"] == null)
            {
                return mapping.FindForward("first");
            }
            else
            {
                dao.Save(sRG);
                // The link row gets a fresh Guid as its first column. Single quotes in cid are
                // doubled to keep it inside the SQL literal, and the Gid is read from the object
                // after Save.
                string sql = "insert into Stat_RptGroupsCatalog_R values('" + Guid.NewGuid() + "','" + cid.Replace("'", "''") + "','" +sRG.Gid+"')";
                DataSource.ExecuteNonQuery(sql);
                return mapping.FindForward("success");
            }
        }
    }
}
