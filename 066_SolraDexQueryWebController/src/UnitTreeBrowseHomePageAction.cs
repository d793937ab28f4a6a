/*
 * Puts a new ReflectionUtil into the form context under "reflector" for the view, then forwards to
 * "success". The request itself is not read.
 */
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Web;

namespace SolraDex.Query.Web.Controller
{
    class UnitTreeBrowseHomePageAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("reflector", new ReflectionUtil());
            return mapping.FindForward("success");
        }
    }
}
