/*
 * SSO node page action that does no work of its own. It forwards every request to the mapping's
 * success target, so the view renders without any values added by this action.
 */
using System;
using System.Web;
using System.Web.Security;
using SolraDex.User.Data;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.User.Web.Controller
{
    class SSONode : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Parameterless constructor with no setup, because the action keeps no state between
        /// requests.
        /// </summary>
        public SSONode()
        {
        }
        /// <summary>
        /// 实现Excute接口
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override SolraDex.ezWeb.Action.ActionForward Execute( System.Web.HttpRequest request ,
            System.Web.HttpResponse response,
            SolraDex.ezWeb.Action.ActionForm form , 
			SolraDex.ezWeb.Action.ActionMapping mapping )
        {
            return mapping.FindForward("success"); 
        }
    }
}
