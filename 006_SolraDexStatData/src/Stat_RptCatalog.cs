/*
 * Entity for one row of the Stat_RptCatalog table, loaded and saved by Stat_RptCatalogDAO through
 * NHibernate. The field defaults make a new instance ready to save: a fresh Cid, empty strings,
 * and start and end times taken from the clock at construction.
 */
using System;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Transform;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// 该对象映射Stat_RptCatalog表
    ///  
    /// </summary>
    public class Stat_RptCatalog
    {

        /// <summary>
        /// Each new instance gets its own id, so Save creates a distinct row unless the caller
        /// assigns an existing Cid.
        /// </summary>
        private Guid cid = Guid.NewGuid();//目录ID

        private int systemId;//报表系统ID

        private string name = "";//目录名称

        private string description = "";//目录描述

        private string rptStyle = "";//报表样式所在的.xls文件

        private DateTime startTime = DateTime.Now;  //开始时间

        private DateTime endTime = DateTime.Now;  //结束时间

        public Stat_RptCatalog() { }	//构造函数

        public Guid Cid { get { return cid; } set { cid = value; } }

        public int SystemId { get { return systemId; } set { systemId = value; } }

        public string Name { get { return name; } set { name = value; } }

        public string Description { get { return description; } set { description = value; } }

        public string RptStyle { get { return rptStyle; } set { rptStyle = value; } }

        public DateTime StartTime { get { return startTime; } set { startTime = value; } }

        public DateTime EndTime { get { return endTime; } set { endTime = value; } }
        //目录顺序
        private int orderId;
        public int OrderId 
        {
            get { return orderId; }
            set { orderId=value; } 
        }
        //准备、就绪状态
        private string isChecked;
        /// <summary>
        /// Kept as a string. OrderId and IsChecked have no initialisers, so they read 0 and null
        /// until set.
        /// </summary>
        public string IsChecked 
        {
            get { return isChecked; }
            set { isChecked = value; } 
        }
        
    }
}
