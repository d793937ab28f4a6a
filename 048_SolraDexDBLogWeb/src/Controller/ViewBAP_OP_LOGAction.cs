/*
 * Shows one operation-log record. Execute needs a bap_sys_id request value and forwards to error
 * when it is missing or empty. Otherwise it loads the BAP_OP_LOG with that id through
 * BAP_OP_LOGDAO, puts both the record and the DAO into form.Ctx, and forwards to success.
 */
using SolraDex.DBLog.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Web;

namespace SolraDex.DBLog.Web.Controller
{
    /// <summary>
    /// 日志浏览
    /// </summary>
    public class ViewBAP_OP_LOGAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 日志浏览
        /// </summary>
        public ViewBAP_OP_LOGAction()
        {

        }
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string bap_sys_id = request["bap_sys_id"];
            if (bap_sys_id == "" || bap_sys_id == null)
            {
                return mapping.FindForward("error");
            }
            BAP_OP_LOGDAO dao = new BAP_OP_LOGDAO();
            form.Ctx.Put("dao", dao);

            BAP_OP_LOG obj = dao.GetBAP_OP_LOG(bap_sys_id);
            form.Ctx.Put("object", obj);
            return mapping.FindForward("success");

        }
    }
}
