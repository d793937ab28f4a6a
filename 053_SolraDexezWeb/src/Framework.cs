/*
 * Gives static access to the application base directory, a per-session User and random temporary
 * file names. CurrentUser keeps its User in ASP.NET session state, so it needs a current request
 * with session enabled.
 */
using System;
using System.Web;
using SolraDex.ezWeb;

namespace SolraDex.ezWeb {
    /// <summary>
    /// Framework 提供了应用路径、当前用户和临时文件名等功能
    /// </summary>
    public static class Framework {
        public static string AppPath {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        private static string sessionKeyCurrentUser = "sessionKeyCurrentUser_";

        /// <summary>
        /// The first access in a session creates an empty User and stores it, and later calls
        /// return that same instance. The as-cast returns null if something other than a User is
        /// stored under the key.
        /// </summary>
        public static User CurrentUser {
            get {
                User user;
                if (HttpContext.Current.Session[sessionKeyCurrentUser] == null) {
                    user = new User();
                    HttpContext.Current.Session[sessionKeyCurrentUser] = user;
                } else {
                    user = HttpContext.Current.Session[sessionKeyCurrentUser] as User;
                }
                return user;
            }
        }

        private static string tempfileFormat = "{0}.{1}";

        /// <summary>
        /// Builds a bare name with no directory: a new GUID, a dot and the lowercased enum name, so
        /// FileType.JPG gives &lt;guid&gt;.jpg.
        /// </summary>
        public static string GetTempFile(FileType fileType) {
            string file = string.Format(tempfileFormat, Guid.NewGuid().ToString(), fileType.ToString().ToLower());
            return file;
        }
    }
}
