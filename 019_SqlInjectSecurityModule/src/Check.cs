/*
 * An HTTP module that screens every request before it is handled. On BeginRequest it decodes the
 * raw URL and asks SqlInjectConfigManager which pattern applies to it. It then passes the URL, and
 * after that each form field, to SqlInjectionTerminator.CheckParams. The first match ends the
 * request with a message and a log entry.
 */
using System;
using System.Text;
using System.Web;
using System.Security;
using System.Web.Security;
using SqlInjectSecurityModule.Config;
using log4net;

namespace SqlInjectSecurityModule
{
    public class Check:IHttpModule {

        private static ILog logger = LogManager.GetLogger(typeof(Check));

        public Check()
		{
		}
		#region IHttpModule 成员

		public void Dispose()
		{
		}

		public void Init(HttpApplication context)
		{
            context.BeginRequest += new EventHandler(context_BeginRequest);
		}

        public static string UrlEncode(string str)
        {
            StringBuilder sb = new StringBuilder();
            // Each byte of the text in the system default encoding becomes a percent sign plus its
            // hex digits, so "A" (byte 65) gives "%41".
            byte[] byStr = System.Text.Encoding.Default.GetBytes(str); 
            for (int i=0; i<byStr.Length; i++)
            {
                sb.Append(@"%" + Convert.ToString(byStr[i],16));
            }
            return (sb.ToString());
        }

        public static string MyUrlDeCode(string str, Encoding encoding)
        {
            if (encoding == null)
            {
                // With no encoding given, a round trip picks one: if decoding as UTF-8 and
                // re-encoding gives back the upper-cased input, UTF-8 is used, otherwise gb2312.
                Encoding utf8 = Encoding.UTF8;
                string tempStr = HttpUtility.UrlDecode(str.ToUpper(), utf8);
                string tempStr2 = HttpUtility.UrlEncode(tempStr, utf8).ToUpper();
                if (str.ToUpper() == tempStr2)
                    encoding = Encoding.UTF8;
                else
                    encoding = Encoding.GetEncoding("gb2312");
            }
            return HttpUtility.UrlDecode(str, encoding);
        }

        private void context_BeginRequest(object sender, System.EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext context = app.Context;
            string Url = context.Request.RawUrl;

            Url = System.Web.HttpUtility.UrlDecode(Url);
            bool result = false;
            string strKing = SqlInjectConfigManager.GetUrlCheckString(Url); 
            // The marker "king" means the path holds a permitted key, so no check runs and result
            // stays false.
            if (strKing != "king")
            {
                result = SqlInjectionTerminator.CheckParams(strKing, Url);
                if (!result)
                {
                    // GetValues returns a string array, which binds as the params array itself, so
                    // each value of the field is tested on its own.
                    for (int i = 0; (i < context.Request.Form.Count) && !result; i++)
                        result = SqlInjectionTerminator.CheckParams(strKing, context.Request.Form.GetValues(i));
                }
            }
            if (result)
            {
                context.Response.Write("不被信任的请求！");
                // Angle brackets in the echoed URL are swapped for 《 and 》 so they are not written
                // out as markup.
                context.Response.Write(Url.Replace("<", "《").Replace(">", "》"));
                logger.Error("不被信任的请求！" + Url.ToString());
                context.Response.End();
            }
        }

		#endregion
	}
}
