/*
 * Settings of one named result of an action: where it points, whether it is reached by redirect,
 * which master page wraps it, whether it is JSON, and a back reference to the owning mapping.
 * ConfigLoader fills these from forward elements; JsonForward sets IsJson.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;

namespace SolraDex.ezWeb.Config
{
    public class ForwardConfig
    {
        private ActionMapping action = null;

        public ActionMapping Action
        {
            get { return action; }
            set { action = value; }
        }
        private String name;

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        private String path;

        public String Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Defaults to true, but ConfigLoader always sets it explicitly from the redirect attribute
        /// or the path.
        /// </summary>
        private bool redirect = true;

        public bool Redirect
        {
            get { return redirect; }
            set { redirect = value; }
        }

        private string masterPage;
        /// <summary>
        /// 配置的masterPage属性
        /// </summary>
        public string MasterPage
        {
            get { return masterPage; }
            set { masterPage = value; }
        }

        /// <summary>
        /// False for configured forwards; the JsonForward constructors set it to true.
        /// </summary>
        private bool isJson = false;
        public bool IsJson
        {
            get
            {
                return isJson;
            }
            set
            {
                isJson = value;
            }
        }
    }
}
