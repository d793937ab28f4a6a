/*
 * Supplies the report-group tree to the view. Without a cid in the request every group is loaded;
 * with one, only the groups of that catalog are loaded. The DAO is put into the context too, so
 * the template can query it while rendering.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	///	组树Action
	/// </summary>
	class GroupTreeAction : SolraDex.ezWeb.Controller.Action
	{
        public GroupTreeAction()
        { 
         
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Cid = "";
            if( request["cid"]!=null)
            Cid = request["cid"].ToString();

            Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO();
            
           // A cid parameter sent with an empty value is treated the same as no cid at all.
           if(Cid=="")
           {
               form.Ctx.Put("nodes", dao.GetStat_RptGroupsTable());
           }
           else
               form.Ctx.Put("nodes", dao.GetStat_RptGroupsTableByCid(Cid));
           
            form.Ctx.Put("dao", dao);
            return mapping.FindForward("success");        
        }
    }
}
