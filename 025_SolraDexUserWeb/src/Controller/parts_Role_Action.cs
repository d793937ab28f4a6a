/*
 * Action for the parts role page that does no processing. Whatever the request carries, it
 * forwards straight to the mapping's success target and adds nothing to the view context.
 */
#region Using Directives

using System;



using SolraDex.User.Data;

using NVelocity.Context;

using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Controller;

#endregion

namespace SolraDex.User.Web.Controller
{
    #region parts_Role_Action 类

    /// <summary>
    /// parts_Role_Action 的摘要说明。
    /// </summary>
    public class parts_Role_Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
    #endregion
}
