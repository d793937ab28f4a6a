/*
 * Loads the report catalogs that belong to the current session's node and system and hands them to
 * the view. The DAO is put into the context as well, so the template can make further lookups
 * while it renders the tree.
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
	///	目录树Action
	/// </summary>
	class CatalogTreeAction : SolraDex.ezWeb.Controller.Action
	{
        public CatalogTreeAction()
        { 
         
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // string.Concat turns a missing session value into an empty string, so neither id is
            // ever null here.
            string NodeId = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
            string SystemID = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);

            Stat_RptCatalogDAO dao = new Stat_RptCatalogDAO();
            form.Ctx.Put("nodes", dao.GetCatalogByPid(NodeId, SystemID));        
            form.Ctx.Put("dao", dao);

            return mapping.FindForward("success");        
        }
    }
}
