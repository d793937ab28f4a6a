/*
 * Reads the node and system IDs from the web session at construction, and on each property read
 * derives the node table name, current pid and logon uid from them through SysUtil.
 */
using System.Web;
using System.Data.OleDb;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb;
using SolraDex.Stat.Web.Util;

namespace SolraDex.Stat.Web.Util
{
    public class SysInfo
    {
        string m_nodetreetbl;
        string m_curPid;
        string m_logonUid;
        /// <summary>
        /// Adding an empty string turns a missing session entry into "" instead of null; an
        /// HttpContext must exist when this is constructed.
        /// </summary>
        public string NodeID = HttpContext.Current.Session["NODE_ID"] + "";
        public string SystemID = HttpContext.Current.Session["SYSTEM_ID"] + "";
        public SysInfo()
        {
        }
        public string nodetreetbl
        {
            get { return SysUtil.GetNodeTableName(SystemID); }
            set { m_nodetreetbl = value; }
        }
        public string curPid
        {
            get
            {
                return SysUtil.GetCurPid(NodeID,SystemID);
            }
            set { m_curPid = value; }
        }
        public string logonUid
        {
            get
            {
                // Reads the curPid getter, so each call also repeats the GetCurPid lookup.
                return SysUtil.GetLogonUid(curPid,NodeID);
            }
            set { m_logonUid = value; }
        }
    }
}
