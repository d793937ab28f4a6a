/*
 * Holds one BAP_REPORT_TAOBIAO row with a name, a creator, a creation time and a PICI_ID Guid, all
 * as plain get and set properties. A new instance starts with its own TAOBIAO_ID, an empty NAME
 * and the current time in CDATE.
 */
using System;
using NHibernate;
using log4net;

namespace SolraDex.Report.Data
{
    public class BAP_REPORT_TAOBIAO
    {
		#region 属性
        /// <summary>
        /// Each instance built with new gets a distinct key without the caller setting one.
        /// </summary>
        private System.Guid tAOBIAO_ID = System.Guid.NewGuid();
        /// <summary>
        /// 主键，套表ID:TAOBIAO_ID
        /// </summary>
        public System.Guid TAOBIAO_ID
        {
            get{ return tAOBIAO_ID; }
            set{ tAOBIAO_ID = value; }
        }
        private string nAME = "";
        /// <summary>
        /// 名称:NAME
        /// </summary>
        public string NAME
        {
            get{ return nAME; }
            set{ nAME = value; }
        }
        private int cUSER;
        /// <summary>
        /// 创建人:CUSER
        /// </summary>
        public int CUSER
        {
            get{ return cUSER; }
            set{ cUSER = value; }
        }
        private System.DateTime cDATE = System.DateTime.Now;
        /// <summary>
        /// 创建时间:CDATE
        /// </summary>
        public System.DateTime CDATE
        {
            get{ return cDATE; }
            set{ cDATE = value; }
        }
        /// <summary>
        /// No initialiser, so PICI_ID stays at the Guid default until a caller assigns it.
        /// </summary>
        private System.Guid pICI_ID;
        /// <summary>
        /// 父亲:PICI_ID
        /// </summary>
        public System.Guid PICI_ID
        {
            get{ return pICI_ID; }
            set{ pICI_ID = value; }
        }
		#endregion
    }
}
