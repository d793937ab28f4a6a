/*
 * Supplies one level of the plain unit tree. Without a parentid, or with the empty GUID, it loads
 * the top-level units of the session's node and system. Otherwise it loads that unit's children
 * for the same node and system. The rows go to the view unchanged, together with the DAO for
 * further lookups.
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
	///	单位树Action
	/// </summary>
	class UnitsTreeAction : SolraDex.ezWeb.Controller.Action
	{
        public UnitsTreeAction()
        { 
         
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string SystemID = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);
            string NodeId = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
            
            // A missing parentid becomes an empty string, so it takes the root branch below.
            string ParentUid = request["parentid"]??"";
            
            Stat_RptUnitsDAO dao = new Stat_RptUnitsDAO();                     
            // The empty GUID is the parent recorded for top-level units, so requesting it gives
            // the roots rather than a child list.
            if ((ParentUid == "" || ParentUid == "{00000000-0000-0000-0000-000000000000}") || ParentUid == null)
            {
                form.Ctx.Put("nodes", dao.GetCurrentUnits(NodeId,SystemID));
            }
            else
            {
                form.Ctx.Put("nodes", dao.GetChilds(ParentUid, NodeId, SystemID));
            }

            form.Ctx.Put("dao", dao);


            return mapping.FindForward("success");        
        }
    }
}
