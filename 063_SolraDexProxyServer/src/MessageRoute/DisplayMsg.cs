namespace SolraDex.ProxyServer.MessageRoute {
    /// <summary>
    /// Messageroute 将消息发往委托方法的签名
    /// </summary>
    /// <param name="strMsg">发送的字符串</param>
    public delegate void DisplayMsg(string strMsg);
}
