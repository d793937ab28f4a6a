/*
 * Carries one row of the JB_SystemID table as a plain entity: a numeric system code, a display
 * name, a navigation URL and an integer sort code (Porder), each behind a get/set property with no
 * checks.
 */
namespace SolraDex.Commons.Data
{
    /// <summary>
    /// 表JB_SystemID
    /// </summary>
    public class JB_SystemID
    {
        /// <summary>
        /// No initializers, so strings start null and integers start at zero.
        /// </summary>
        private int iSystemID;
        private string strSystemName;
        private string strSysNavUrl;
        private int iPorder;

        public JB_SystemID()
        {
        }

        /// <summary>
        /// 系统编码
        /// </summary>
        public int SystemID
        {
            get { return iSystemID; }
            set { iSystemID = value; }
        }

        /// <summary>
        /// 系统名称
        /// </summary>
        public string SystemName
        {
            get { return strSystemName; }
            set { strSystemName = value; }
        }

        /// <summary>
        /// 导航Url
        /// </summary>
        public string SysNavUrl
        {
            get { return strSysNavUrl; }
            set { strSysNavUrl = value; }
        }

        /// <summary>
        /// 排序码
        /// </summary>
        public int Porder
        {
            get { return iPorder; }
            set { iPorder = value; }
        }

    }
}
