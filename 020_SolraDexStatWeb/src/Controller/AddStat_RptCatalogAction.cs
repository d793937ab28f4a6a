/*
 * Runs the add-catalog page in two passes. The first pass has no "actionAdd" field: it fills in
 * the system id and forwards to "first" to show the entry form. The second pass saves the parsed
 * catalog through the DAO, then runs a stored procedure keyed by the catalog's Cid and forwards to
 * "success". Both passes publish the action name, data source and DAO in form.Ctx for the view.
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class AddStat_RptCatalogAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptCatalogAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
			Stat_RptCatalogForm theForm = form as Stat_RptCatalogForm;
            Stat_RptCatalog sRC = theForm.Data;
            
            Stat_RptCatalogDAO dao = new Stat_RptCatalogDAO();
        
            form.Ctx.Put("action","actionAdd");
            form.Ctx.Put("datasource",new DataSource());
            form.Ctx.Put("dao",dao);


            theForm.ParseRequest(request);
            if(request["actionAdd"]==null)
            {
                  // Concatenating the session value with "" turns an absent SYSTEM_ID into an
                  // empty string, so the code falls back to 1017; a non-numeric value makes
                  // int.Parse throw.
                  if (System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "" != "")
                   sRC.SystemId = int.Parse(System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "");
                else
                   sRC.SystemId = 1017;
                form.Ctx.Put("object",sRC);
                return mapping.FindForward("first");
            }
            else
            {
				form.Ctx.Put("object",sRC);
                // Save runs before the procedure call, so the catalog row already exists when the
                // procedure receives its Cid.
                dao.Save(sRC);
                
                //需要根据自己指定的年度来创建对应的统计数据存放表
                string cid = sRC.Cid.ToString();
                // The Cid is taken from the parsed form data, so it is whatever ParseRequest put
                // into sRC.
                string update = "exec Stat_Create_RptUserDataTbl_CID    '" + cid + "'";
                DataSource.ExecuteNonQuery(update);    

                return mapping.FindForward("success");               
            }
        }
    }
}
