/*
 * Entry point for editing an organisation unit: passes the request's utype through to the view
 * context and forwards to success.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;

using SolraDex.BAP.Util; 

namespace SolraDex.Dyzhcx.Web.Common.Unit
{
    /// <summary>
    /// 机构修改入口
    /// </summary>
    public class EditUnitInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {

            // A missing utype is stored as null, because the request indexer returns null for
            // absent keys.
            string utype = request["utype"];

            form.Ctx.Put("utype", utype);
            return mapping.FindForward("success");
        }
    }
}
