/*
 * Gives the template every node type from GetZ_NodeTypeTable and echoes the mynodetype parameter,
 * which is an empty string when absent. Unlike the other actions, it uses Z_NodeTreeDAO rather
 * than the SSO DAO.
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
    public class NodeTypeAssign : Action
    {
        //分配
        public NodeTypeAssign()
        { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string mynodetype = request["mynodetype"] ?? "";
           
            Z_NodeTreeDAO dao = new Z_NodeTreeDAO();
            System.Collections.IList all = dao.GetZ_NodeTypeTable();

            form.Ctx.Put("all",all);
            form.Ctx.Put("mynodetype",mynodetype);
            return mapping.FindForward("success");
        }
    }
}
