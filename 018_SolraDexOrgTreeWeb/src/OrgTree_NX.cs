/*
 * Gives the "宁夏" area its tree builder and config. The builder returns null from GetTreeNode and
 * an empty string from GetTreeNodeStr. GetTreeNodeInfo defers to the base, which returns null. The
 * nested DAO subclasses add no members, so they keep the base defaults of null and empty strings.
 */
using System.Collections;
using System.Data.OleDb;
using SolraDex.BAP.Util;

namespace SolraDex.OrgTree.Web
{
    public class OrgTree_NX : OrgTree
    {
        #region 新方法

        public override IList GetTreeNode(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
        {
            string strHasjb02 = config.HasJb02;
            string strIsQy = config.IsQY;
            string strIsvirtual = config.Isvirtual;
            return null;
        }
        public override string GetTreeNodeStr(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
        {
            string strGetSQL = "";
            return strGetSQL;
        }

        public override IList GetTreeNodeInfo(string strsql, string nodeid, string groupid, OrgTreeConfig config)
        {
            return base.GetTreeNodeInfo(strsql, nodeid, groupid, config);
        }
        #endregion

        #region NodeGroupTreeDAO

        public class NodeGroupTreeDAO_NX : NodeGroupTreeDAO
		{
		} 
		#endregion

        #region GKTreeDAO
        
        public class GKTreeDAO_NX : GKTreeDAO
		{
		}
		#endregion

		#region DWTreeDAO
        
        public class DWTreeDAO_NX : DWTreeDAO
		{
		}
	    
		#endregion

        #region QYGKNodeTreeDAO
        
        public class QYGKNodeTreeDAO_NX : QYGKNodeTreeDAO
		{
		} 
		#endregion

        #region QYDWNodeTreeDAO
        
        public class QYDWNodeTreeDAO_NX : QYDWNodeTreeDAO
		{
		} 
		#endregion
    }

    /// <summary>
    /// Unlike the base config, each property here is stored in its own field, so values set by
    /// callers are read back.
    /// </summary>
    public class OrgTreeConfig_NX : OrgTreeConfig
    {
        /// <summary>
        /// The flag fields start as "0" and the root name and checkbox type as empty. These are the
        /// values the actions publish for this area unless a caller sets them first.
        /// </summary>
        string hasjb02 = "0";
        string isqy = "0";
        string isv = "0";
        string root = "";
        string ctype = "";
        string isetcc = "0";
        public OrgTreeConfig_NX()
        {

        }
        public override string HasJb02
        {
            get
            {
                return hasjb02;
            }
            set
            {
                hasjb02 = value;
            }
        }

        public override string IsQY
        {
            get
            {
                return isqy; 
            }
            set
            {
                isqy = value;
            }
        }
        public override string Isvirtual
        {
            get
            {
                return isv;
            }
            set
            {
                isv = value;
            }
        }
        public override string rootName
        {
            get
            {
                return root;
            }
            set
            {
                root = value;
            }
        }
        public override string CheckBoxType
        {
            get
            {
                return ctype;
            }
            set
            {
                ctype = value;
            }
        }
        public override string IsSetChildChecked
        {
            get { return isetcc; }
            set { isetcc = value; }
        }
    }
}
