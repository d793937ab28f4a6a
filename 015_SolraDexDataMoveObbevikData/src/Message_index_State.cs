namespace SolraDex.DataMoveObbevik.Data
{
    /// <summary>
    /// row处理状态
    /// </summary>
    public enum Message_index_State
    {
        /// <summary>
        /// 未处理
        /// </summary>
        NotDone =1,

        /// <summary>
        /// 已完成
        /// </summary>
        Done = 2,

        /// <summary>
        /// 被弃用
        /// </summary>
        Abandon =3
    }
}
