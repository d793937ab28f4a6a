/*
 * Defines an empty "logger" entry in the form context, when a form is supplied, and then returns
 * whatever the base Action.Execute returns.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Common;

namespace SolraDex.Dyxxgl.Web.Util
{
    /// <summary>
    /// 初始化上下文公共类
    /// </summary>
    public class InitContextAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if (form != null)
            {
                form.Ctx.Put("logger", "");
            }
            return base.Execute(request, response, form, mapping);
        }
    }
}
