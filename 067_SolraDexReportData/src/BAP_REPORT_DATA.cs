/*
 * Holds one BAP_REPORT_DATA row: a single cell value at row Y and column X. It carries the
 * REPORT_ID and BIND_ID Guids that BAP_REPORT_DATADAO resolves against other tables, and that DAO
 * loads, saves, updates and deletes instances of this class.
 */
using System;
using NHibernate;
using log4net;

namespace SolraDex.Report.Data
{
    public class BAP_REPORT_DATA
    {
		#region 属性
        /// <summary>
        /// Each new instance gets its own Guid key; REPORT_ID and BIND_ID have no initialiser and
        /// are assigned by the caller.
        /// </summary>
        private System.Guid dATA_ID = System.Guid.NewGuid();
        /// <summary>
        /// 主键:DATA_ID
        /// </summary>
        public System.Guid DATA_ID
        {
            get{ return dATA_ID; }
            set{ dATA_ID = value; }
        }
        private System.Guid rEPORT_ID;
        /// <summary>
        /// 报表:REPORT_ID
        /// </summary>
        public System.Guid REPORT_ID
        {
            get{ return rEPORT_ID; }
            set{ rEPORT_ID = value; }
        }
        private int y;
        /// <summary>
        /// 行:Y
        /// </summary>
        public int Y
        {
            get{ return y; }
            set{ y = value; }
        }
        private int x;
        /// <summary>
        /// 列:X
        /// </summary>
        public int X
        {
            get{ return x; }
            set{ x = value; }
        }
        /// <summary>
        /// Starts empty rather than null, so reading CELL_VALUE on a new object never yields null.
        /// </summary>
        private string cELL_VALUE = "";
        /// <summary>
        /// 单元格值:CELL_VALUE
        /// </summary>
        public string CELL_VALUE
        {
            get{ return cELL_VALUE; }
            set{ cELL_VALUE = value; }
        }
        private System.Guid bIND_ID;
        /// <summary>
        /// 隶属:BIND_ID
        /// </summary>
        public System.Guid BIND_ID
        {
            get{ return bIND_ID; }
            set{ bIND_ID = value; }
        }
		#endregion
    }
}
