using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.Common
{
    #region 消息处理的接口

        /// <summary>
        /// 处理消息插入的接口
        /// </summary>
        public interface IDataUpdater
        {
            /// <summary>
            /// 调用Web服务进行数据更新
            /// </summary>
            bool DealData(Message msg,SqlConnection conn);
        }

        /// <summary>
        /// 处理业务消息的接口
        /// </summary>
        public interface IBIZDataUpdater
        {
            /// <summary>
            /// 处理业务消息
            /// </summary>
            bool DealData(Message msg, SqlConnection conn);
        }
    #endregion
}
