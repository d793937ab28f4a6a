/*
 * Holds one BAP_REPORT_DATA_BIND row: a binding keyed by BIND_ID and attached to a region through
 * REGION_ID. Three text columns describe the bound data, its type and a processing class.
 * BAP_REPORT_DATA_BINDDAO loads and stores these objects and can look one up by REGION_ID.
 */
using System;
using NHibernate;
using log4net;

namespace SolraDex.Report.Data
{
    public class BAP_REPORT_DATA_BIND
    {
		#region 属性
        /// <summary>
        /// A fresh Guid per instance gives each new binding its own key; REGION_ID is set by the
        /// caller.
        /// </summary>
        private System.Guid bIND_ID = System.Guid.NewGuid();
        /// <summary>
        /// 主键:BIND_ID
        /// </summary>
        public System.Guid BIND_ID
        {
            get{ return bIND_ID; }
            set{ bIND_ID = value; }
        }
        private System.Guid rEGION_ID;
        /// <summary>
        /// 区域:REGION_ID
        /// </summary>
        public System.Guid REGION_ID
        {
            get{ return rEGION_ID; }
            set{ rEGION_ID = value; }
        }
        private string bIND_DATA = "";
        /// <summary>
        /// 绑定数据:BIND_DATA
        /// </summary>
        public string BIND_DATA
        {
            get{ return bIND_DATA; }
            set{ bIND_DATA = value; }
        }
        private string bIND_DATA_TYPE = "";
        /// <summary>
        /// 绑定数据类型:BIND_DATA_TYPE
        /// </summary>
        public string BIND_DATA_TYPE
        {
            get{ return bIND_DATA_TYPE; }
            set{ bIND_DATA_TYPE = value; }
        }
        /// <summary>
        /// Like the other text columns, BIND_RPOCESS starts empty rather than null.
        /// </summary>
        private string bIND_RPOCESS = "";
        /// <summary>
        /// 处理类:BIND_RPOCESS
        /// </summary>
        public string BIND_RPOCESS
        {
            get{ return bIND_RPOCESS; }
            set{ bIND_RPOCESS = value; }
        }
		#endregion
    }
}
