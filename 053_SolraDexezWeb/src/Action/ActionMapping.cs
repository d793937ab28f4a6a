/*
 * Wraps an action's configuration with lookups of its named forwards: ConfigLoader fills the
 * inherited Forwards table from the forward elements, and actions call FindForward, Success or
 * Failure to pick a result. The JSON helpers build fresh JsonForward objects that are not stored
 * anywhere.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;

namespace SolraDex.ezWeb.Action
{
    public class ActionMapping : SolraDex.ezWeb.Config.ActionConfig
    {

        public ActionMapping()
        {
        }

        #region 结果

        /// <summary>
        /// 查找指定的forward名称对应的本地结果
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ActionForward FindForward(string name)
        {
            // The Hashtable indexer gives null for a name that was never configured, so a missing
            // forward comes back as null rather than throwing; a null name throws
            // ArgumentNullException.
            Object f = this.Forwards[name];
            if (f != null) return (ActionForward)f;
            return null;
        }

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// 成功时跳转到的页面
        /// </summary>
        public ActionForward Success
        {
            get
            {
                return FindForward("success");
            }
        }

        /// <summary>
        /// 失败时跳转到的页面
        /// </summary>
        public ActionForward Failure
        {
            get
            {
                return FindForward("failure");
            }
        }

        /// <summary>
        /// 成功后返回的json对象
        /// </summary>
        public JsonForwardSuccess SuccessJsonForward
        {
            get
            {
                // Each read makes a new object that serializes to {success:true}.
                return new JsonForwardSuccess();
            }

        }

        /// <summary>
        /// 失败后返回的json对象
        /// </summary>
        /// <returns></returns>
        public JsonForwardFailure FailureJsonForward(string message)
        {
            return new JsonForwardFailure(message);
        }
        #endregion
    }
}
