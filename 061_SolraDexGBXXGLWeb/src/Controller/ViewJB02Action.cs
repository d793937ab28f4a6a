/*
 * Shows one JB02 record of the current node. A missing bap_sys_id forwards to "error". Otherwise
 * the record is loaded through JB02DAO.GetJB02 and put into the view context with the DAO.
 */
using System;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class ViewJB02Action : SolraDex.ezWeb.Controller.Action
    {
        public ViewJB02Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strId = request["bap_sys_id"] ?? "";
            if ((strId ?? "") == "")
            {
                return mapping.FindForward("error");
            }

            JB02DAO doJB02DAO = new JB02DAO();
            string strNodeId = UserRight.GetNodeId();
            form.Ctx.Put("dao", doJB02DAO);
            // Whatever GetJB02 returns is passed to the view, and the action still forwards to
            // success.
            JB02 jb02 = doJB02DAO.GetJB02(strId, strNodeId);
            form.Ctx.Put("object", jb02);
            return mapping.FindForward("success");
        }
    }
}
