/*
 * Reads orgId and nodeid, passes them to Organ.FlagOfOrgan, and puts the boolean it returns into
 * the context as flag for the success view. Both parameters must be sent, because ToString is
 * called on them directly.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class CheckOrgAction : Action
    {
        /// <summary>
        /// dyxxgl/organ/CheckOrg.do用来判断所选组织是否为空
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strGuid = request["orgId"].ToString();          
            string nodeid = request["nodeid"].ToString();
            bool flag = SolraDex.Dyxxgl.Data.Organ.FlagOfOrgan(nodeid, strGuid);
            form.Ctx.Put("flag", flag);
            return mapping.FindForward("success");
        }
    }
}
