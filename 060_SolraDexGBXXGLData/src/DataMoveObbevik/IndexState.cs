namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    /// <summary>
    /// Values start at 1, so 0 means unset. Later members rely on implicit numbering, so reordering
    /// or inserting changes stored codes.
    /// </summary>
    public enum IndexState
    {
        /// <summary>
        /// 建档
        /// </summary>
        AlreadyBuild=1,
        /// <summary>
        /// 发送
        /// </summary>
        AlreadySend,
        /// <summary>
        /// 完成
        /// </summary>
        AlreadyComplate,
        /// <summary>
        /// 接收
        /// </summary>
        AlreadyReceive,
        /// <summary>
        /// 确认收到
        /// </summary>
        AlreadyDone

    }
}
