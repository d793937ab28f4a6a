/*
 * Deletes a query template and its dependent records. It reads tempid from the context, then
 * removes the template, its parameters, relations, descriptions and XML in that order. Any
 * exception is caught and turned into a failure alert. The alert script goes to the view as
 * HtmlText, and the action always forwards to success.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SolraDex.Query.Data;
using log4net;
using System.Text;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using NVelocity.Context;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：删除查询模板及其相关配置
    /// </summary>
    class DeleteTemplateAction : SolraDex.ezWeb.Controller.Action
    {
        public DeleteTemplateAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            StringBuilder SbHtml = new StringBuilder();
            string tempid = QueryWebCommon.GetContextValue(request, form, "tempid");
            // typeid is passed to deleteTemplate, but the deletes below are all keyed by tempid.
            string typeid = QueryWebCommon.GetContextValue(request, form, "typeid");



            try
            {
                // Success is reported only when every delete in deleteTemplate returned without
                // throwing.
                this.deleteTemplate(tempid, typeid);
                SbHtml.Append("alert('保存成功!');");
            }
            catch (Exception)
            {
                // The exception itself is discarded; the view receives only the failure alert.
                SbHtml.Append("alert('保存失败!');");

            }
            form.Ctx.Put("HtmlText", SbHtml.ToString());

            return mapping.FindForward("success");
        }
        /// <summary>
        /// No transaction is opened here; each DAO call runs on its own, in this order, so an
        /// exception part way stops the remaining deletes.
        /// </summary>
        public void deleteTemplate(string tempid, string typeid)
        {
            BAP_CT_QUERY_TEMPLATE_TYPEDAO dao_templatetype = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();//查询类型20100823调整
            BAP_QUERY_TEMPLATEDAO dao_templ = new BAP_QUERY_TEMPLATEDAO();
            dao_templ.Delete(tempid);
            BAP_QUERY_PARAMETERDAO bqp_dao = new BAP_QUERY_PARAMETERDAO();
            bqp_dao.DeletebyTempId(tempid);
            BAP_QUERY_TEMPLATE_RELATIONDAO bqt_dao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
            bqt_dao.DeletebyTempId(tempid);
            BAP_QUERY_TEMPLATEDESCDAO bqtd_dao = new BAP_QUERY_TEMPLATEDESCDAO();
            bqtd_dao.DeletebyTempId(tempid);

            BAP_QUERY_TEMPLATE_XMLDAO bqtx_dao = new BAP_QUERY_TEMPLATE_XMLDAO();
            bqtx_dao.Delete(tempid);
        }
    }
}
