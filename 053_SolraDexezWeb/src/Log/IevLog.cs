/*
 * Defines the logging contract the framework calls: general entries from a Hashtable, site errors,
 * security access by URL and type, and data changes given either as separate values or as a
 * DataEntity. setCallType receives the caller's type, and LogManage calls it on every logger it
 * returns.
 */
using System;
using System.Collections;

namespace SolraDex.ezWeb.Log
{
    public interface IevLog
    {
        /// <summary>
        /// 输出指定日志
        /// </summary>
        /// <param name="data"></param>
        void Log(Hashtable data);

        /// <summary>
        /// 动态传呼站点配置
        /// </summary>
        /// <param name="calltype"></param>
        void setCallType(System.Type calltype);


        /// <summary>
        /// 记录站点异常
        /// </summary>
        /// <param name="ErrorInfo"></param>
        void Error(string ErrorInfo);


        /// <summary>
        /// 记录安全访问信息，type为访问类型 验证 访问
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        void Security(string url, SecurityType type);


        /// <summary>
        /// 记录数据修改
        /// </summary>
        void DataModify(string dataNew, string dataOld, string optable, DataOpType dataoptype, string objectkey);


        /// <summary>
        /// 记程发生的数据操作
        /// </summary>
        /// <param name="objlog"></param>
        void DataModify(DataEntity objlog);


    }
}
