/*
 * Reports the deployment kind by comparing the session's DBType as trimmed text: "4" gives offline
 * and "2" gives online.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;

namespace SolraDex.Dyxxgl.Web.Common
{
    public class VersinInfo
    {
        /// <summary>
        /// 是否为离线版本
        /// </summary>
        public static bool IsOfflineVersion
        {
            get
            {
                // A missing DBType converts to an empty string, so both properties return false
                // for it.
                if ((Convert.ToString(HttpContext.Current.Session["DBType"]).Trim()) == "4")
                    return true;

                return false;
            }
        }

        /// <summary>
        /// 是否为在线版本
        /// </summary>
        public static bool IsOnlineVersion
        {
            get
            {
                if ((Convert.ToString(HttpContext.Current.Session["DBType"]).Trim()) == "2")
                    return true;

                return false;
            }
        }
    }
}
