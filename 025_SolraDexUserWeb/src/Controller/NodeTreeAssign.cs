/*
 * Passes a table name to the assignment template, defaulting to z_nodetree; nothing is read from
 * the database.
 */
using System;
using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using SolraDex.User.Data;
using SolraDex.ezWeb.Util;
namespace SolraDex.User.Web.Controller
{
    public class NodeTreeAssign : Action
    {
        //分配
        public NodeTreeAssign ()
		{ }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string v_table = "";
            // Both a missing and an empty table value are treated as absent.
            if (request["table"] != null && request["table"] != "")
            {
                v_table = request["table"].ToString();
            }
            else
                v_table = "z_nodetree";
            form.Ctx.Put("table", v_table);
            return mapping.FindForward("success");
        }
	}
}
