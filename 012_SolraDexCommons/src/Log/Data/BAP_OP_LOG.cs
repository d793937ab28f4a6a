/*
 * Carries one operation log entry for BAP_OP_LOG: when the operation ran, its log and operation
 * types, the module, table and primary key it touched, the acting user's name and ID, and the data
 * before and after along with their difference.
 */
using System;

namespace SolraDex.Commons.Log.Data
{
    /// <summary>
    /// 表BAP_OP_LOG版本1.0.0
    /// </summary>
    public class BAP_OP_LOG
    {
        /// <summary>
        /// Zero until assigned; nothing in this class generates it.
        /// </summary>
        private int lOG_ID;
        /// <summary>
        /// DateTime.Now is read once in local time when the instance is constructed, so the entry
        /// records its creation time unless a caller overwrites LOG_DATE.
        /// </summary>
        private DateTime lOG_DATE = DateTime.Now;
        /// <summary>
        /// Every string field starts empty, so a new entry returns no nulls until a caller assigns
        /// one.
        /// </summary>
        private String lOG_TYPE = "";
        private String oP_NAME = "";
        private String oP_TYPE = "";
        private String oP_TABLE = "";
        /// <summary>
        /// Held as text whatever the key's type, so numeric keys must be converted to strings
        /// before assignment.
        /// </summary>
        private String oP_PK_VALUE = "";
        private String oP_USER_NAME = "";
        /// <summary>
        /// Set independently of OP_USER_NAME; nothing here keeps the two consistent.
        /// </summary>
        private int oP_USER_ID;
        private String oP_OLD = "";
        private String oP_NEW = "";
        /// <summary>
        /// Starts empty; its doc limits it to modify operations, and this class does not compute it
        /// from OP_OLD and OP_NEW.
        /// </summary>
        private String oP_DIFF = "";
        private String oP_CLASS = "";

        public BAP_OP_LOG()
        {
        }

        /// <summary>
        /// 主键ID
        /// </summary>
        public int LOG_ID
        {
            get { return lOG_ID; }
            set { lOG_ID = value; }
        }

        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime LOG_DATE
        {
            get { return lOG_DATE; }
            set { lOG_DATE = value; }
        }

        /// <summary>
        /// 日志记录类型
        /// </summary>
        public string LOG_TYPE
        {
            get { return lOG_TYPE; }
            set { lOG_TYPE = value; }
        }

        /// <summary>
        /// 模块名称 OP_SOL
        /// </summary>
        public string OP_NAME
        {
            get { return oP_NAME; }
            set { oP_NAME = value; }
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public string OP_TYPE
        {
            get { return oP_TYPE; }
            set { oP_TYPE = value; }
        }

        /// <summary>
        /// 操作表名
        /// </summary>
        public string OP_TABLE
        {
            get { return oP_TABLE; }
            set { oP_TABLE = value; }
        }

        /// <summary>
        /// 操作表的主键值
        /// </summary>
        public string OP_PK_VALUE
        {
            get { return oP_PK_VALUE; }
            set { oP_PK_VALUE = value; }
        }

        /// <summary>
        /// 操作用户
        /// </summary>
        public string OP_USER_NAME
        {
            get { return oP_USER_NAME; }
            set { oP_USER_NAME = value; }
        }

        public int OP_USER_ID
        {
            get { return oP_USER_ID; }
            set { oP_USER_ID = value; }
        }

        /// <summary>
        /// 原数据
        /// </summary>
        public string OP_OLD
        {
            get { return oP_OLD; }
            set { oP_OLD = value; }
        }

        /// <summary>
        /// 新数据
        /// </summary>
        public string OP_NEW
        {
            get { return oP_NEW; }
            set { oP_NEW = value; }
        }

        /// <summary>
        /// 只针对修改操作的差异值
        /// </summary>
        public string OP_DIFF
        {
            get { return oP_DIFF; }
            set { oP_DIFF = value; }
        }

        public String OP_CLASS
        {
            get { return oP_CLASS; }
            set { oP_CLASS = value; }
        }
    }
}
