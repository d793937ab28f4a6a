/*
 * Holds one BAP_REPORT_PICI row: a named batch with a creator, a creation time and a PARENT_ID
 * Guid. BAP_REPORT_PICIDAO loads and stores instances. A new object starts with its own PICI_ID,
 * an empty name and the current time.
 */
using System;
using NHibernate;
using log4net;

namespace SolraDex.Report.Data
{
    public class BAP_REPORT_PICI
    {
		#region 属性
        private System.Guid pICI_ID = System.Guid.NewGuid();
        /// <summary>
        /// 主键，批次的ID:PICI_ID
        /// </summary>
        public System.Guid PICI_ID
        {
            get{ return pICI_ID; }
            set{ pICI_ID = value; }
        }
        private string nAME = "";
        /// <summary>
        /// 批次名称:NAME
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
        /// No initialiser, so the value stays at the Guid default until a caller assigns it.
        /// </summary>
        private System.Guid pARENT_ID;
        /// <summary>
        /// parentid:PARENT_ID
        /// </summary>
        public System.Guid PARENT_ID
        {
            get{ return pARENT_ID; }
            set{ pARENT_ID = value; }
        }
		#endregion
    }
}
