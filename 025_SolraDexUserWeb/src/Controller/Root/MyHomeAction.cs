/*
 * Handles the personal home page request. When the form context holds a non-empty "forward" value,
 * it forwards to the mapping named "forward"; otherwise it forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Template;

namespace SolraDex.User.Web.Controller.Root
{
    /// <summary>
    /// 功能：实现个人主页的请求。
    /// </summary>
    public class MyHomeAction : SolraDex.ezWeb.Controller.Action
    {

        public MyHomeAction()
            : base()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string mark = "forward";
            string forward_path = "success";

            // string.Concat turns a missing entry into "", so a null value and an empty value both
            // lead to "success".
            if (string.Concat(form.Ctx.Get(mark)) != "")
            {
                forward_path = form.Ctx.Get(mark).ToString();

                return mapping.FindForward(mark);

            }
            else
            {
                return mapping.FindForward("success");
            }

        }
    }
}
