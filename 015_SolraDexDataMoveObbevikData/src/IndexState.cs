namespace SolraDex.DataMoveObbevik.Data
{
    /// <summary>
    /// 批次号状态
    /// </summary>
    public enum IndexState
    {
        /// <summary>
        /// 已经生成
        /// </summary>
        AlreadyBuild = 1,
        /// <summary>
        /// 已经发送
        /// </summary>
        AlreadySend = 2,
        /// <summary>
        /// 已经完成
        /// </summary>
        AlreadyComplate = 3,
        /// <summary>
        /// 初始化
        /// </summary>
        Initializtion = 6,
        /// <summary>
        /// 已经接收
        /// </summary>
        AlreadyReceive = 4,
        /// <summary>
        /// 已经解析并写入数据库
        /// </summary>
        AlreadyDone = 5
    }
}
