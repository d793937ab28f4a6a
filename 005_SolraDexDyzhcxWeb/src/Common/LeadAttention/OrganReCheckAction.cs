/*
 * Resolves a LeadAttention item for one organization into a saved query and redirects the browser
 * to the generic query page. The item's query template is looked up first, then its linked display
 * template. The template's WHERE clause is then turned into a parameter string bound to the organ,
 * and all three values go into the redirect URL.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using SolraDex.User.Data;
using BAP_QUERY_TEMPLATE = SolraDex.Dyzhcx.Data.LeadAttention.Common.BAP_QUERY_TEMPLATE;
using SolraDex.Dyzhcx.Web.Util;
using System.Web;
namespace SolraDex.Dyzhcx.Web.Common.LeadAttention
{
    public class OrganReCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The context is checked before the query string and the form, and anything that is
            // not a GUID comes back as an empty string.
            string curOrganId= Util.Common.GetContextValue_GUID(form, request, "D00");
            string itemKey = Util.Common.GetContextValue(form, request, "ItemKey");
            // An empty-GUID string is what the lookup returns when nothing is found, and it sends
            // the request to the "error" forward.
            string templateID = s_LeadAttention_Item_Query_Template_R.GetTemplateIDByItemKey(itemKey);
            if (templateID != Guid.Empty.ToString())
            {
                string displayID = BAP_QUERY_TEMPLATE_RELATION.GetDisplayTemplateID(templateID);
                if (displayID!=Guid.Empty.ToString())
                {
                    string whereSql = BAP_QUERY_TEMPLATE.GetWhereSqlByTemplateID(templateID);
                    // The parameter string is built from the template's WHERE clause together with
                    // curOrganId, so the redirected query runs for this organization.
                    string paraBunch = BAP_QUERY_TEMPLATE.GetParaBunckByWhereSQL(whereSql, curOrganId);

                    string curURL="/Dyzhcx/Common/Query/GetSqlStrAction.do?tempid="+templateID+"&displaytempid="+displayID+"&para="+paraBunch;
                    response.Redirect(curURL);
                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("error");
                }
            }
            return mapping.FindForward("error");
            
        }
    }
}
