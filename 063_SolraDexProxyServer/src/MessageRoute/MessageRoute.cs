/*
 * Forwards status text to every handler subscribed to displayMsg; with no subscribers, ShowMsg
 * does nothing.
 */
using SolraDex.ProxyServer.Utility;
namespace SolraDex.ProxyServer.MessageRoute {
	/// <summary>
	/// 代理服务器消息路由模块
	/// </summary>
	class MessageRoute {
	    internal MessageRoute() {}

        /// <summary>
        /// 显示状态消息
        /// </summary>
        public event DisplayMsg displayMsg;
        public void ShowMsg(string strMsg) {
            // The event is null until a handler subscribes, so invoking it unchecked would throw.
            if (displayMsg != null) {
                displayMsg(strMsg);
            }
        }
	}
}
