/*
 * Fills the template context of every request with shared helpers and values, then forwards to the
 * "success" mapping. Execute puts the request, a new DataSource, a ViewHelper, the context itself,
 * the current time, a fresh Guid, the client IP, a ReflectionUtil and the platform newline into
 * form.Ctx, so templates can reach them by these keys. GetIP supplies the IP by trying several
 * request sources in turn.
 */
using System;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.BAP.Util.DB;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;


using System.Web;
namespace SolraDex.Commons.Web
{
    [Serializable]
    public class BaseAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// action方法中都调用的方法，有一些公用的东西
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("request", request);
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("vh", new ViewHelper());
            form.Ctx.Put("ctx", form.Ctx);
            form.Ctx.Put("now", DateTime.Now);
            form.Ctx.Put("Guid",System.Guid.NewGuid());
			form.Ctx.Put("userip", GetIP());
            form.Ctx.Put("reflector", new SolraDex.BAP.Util.ReflectionUtil());
            form.Ctx.Put("newLine", Environment.NewLine);
            return mapping.FindForward("success");
        }
        /// <summary>
		/// 获取用户所在IP
		/// </summary>
		/// <returns></returns>
		public string GetIP()
		{
			string user_IP = string.Empty;
			user_IP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
			if (user_IP == null || user_IP == string.Empty)
			{
				user_IP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];//有代理的情况
			}
			if (user_IP == null || user_IP == string.Empty)
			{
				user_IP = HttpContext.Current.Request.UserHostAddress;//无代理的情况
			}
			if (user_IP == null || user_IP == string.Empty)
			{
				return "0.0.0.0"; //若取不到用户IP则默认
			}
			return user_IP;
		}
    }
}
