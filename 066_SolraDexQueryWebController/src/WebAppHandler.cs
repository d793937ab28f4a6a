/*
 * HTTP handler that copies the PageSize app setting into the session on each request. Implementing
 * IRequiresSessionState is what makes HttpContext.Current.Session available here, and IsReusable
 * false stops ASP.NET from reusing one instance across requests. enableSecurity is true only when
 * its setting is exactly "true".
 */
using SolraDex.ezWeb;
using System;
using System.Configuration;
using System.Web;
using System.Web.SessionState;

namespace SolraDex.Query.Web.Controller
{
   public class WebAppHandler :IHttpHandler, IRequiresSessionState
    {
       public void ProcessRequest(HttpContext context)
       {
           HttpSessionState session = HttpContext.Current.Session;
           session["PageSize"] = ConfigurationSettings.AppSettings["PageSize"];
       }
   

        #region IHttpHandler 成员

        public bool IsReusable
        {
            get { return false; }
        }
        #endregion
 

        #region 常量定义

        /**登录页面*/
        private static String LogonPage = Constant.VirtualDir + "Logon.do";

        ///<summary> 
        ///自主开发者注册页面
        ///</summary> 
        private static String UserRegisterPage = System.Configuration.ConfigurationSettings.AppSettings["UserRegisterPage"];
        ///<summary> 
        ///执行安全策略 
        ///</summary> 
        public static readonly bool enableSecurity = System.Configuration.ConfigurationSettings.AppSettings["EnableSecurity"] == "true" ? true : false;
        ///<summary> 
        ///该控制器是否已经被初始化 
        ///</summary> 
        private static bool isInited = false;

        /// <summary>
        /// Unlike the static settings above, which are read once when the type is initialized, this
        /// field is read again for each handler instance.
        /// </summary>
        public string DirNotCheckSecurity = System.Configuration.ConfigurationSettings.AppSettings["DirNotCheckSecurity"];

        #endregion


    }
}
