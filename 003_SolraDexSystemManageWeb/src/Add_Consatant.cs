/*
 * Request action that does no work and always forwards to the "success" mapping, ignoring the
 * request and the form.
 */
using System;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.SystemManage.Web
{
    public class Add_Consatant : Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            
            return mapping.FindForward("success");}
    }
}
