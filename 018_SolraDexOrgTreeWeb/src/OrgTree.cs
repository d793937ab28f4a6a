/*
 * Defines the contract that a region-specific tree builder fills in. GetTreeNode must be supplied,
 * while the string and info methods fall back to empty results. Nested abstract DAO classes
 * declare the per-kind lookups a builder may use, and each member returns null or an empty string
 * until a subclass overrides it. The same OrgTreeConfig object is accepted by the builder methods
 * and by every GetSubNode and GetSubNodeStr, so config flags can travel down unchanged.
 */
using System.Collections;

namespace SolraDex.OrgTree.Web
{
    public abstract class OrgTree
    {
        /// <summary>
        /// Each builder must return the nodes below the given group or node. The actions pass the
        /// node type, group id, the current user's node id, GuiKou and DwDmCode, in that order.
        /// </summary>
        public abstract IList GetTreeNode(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config);

        /// <summary>
        /// Defaults to an empty string, so a builder that does not override it hands empty text to
        /// NewOrgTreeStrAction and OrgTreeUtil.
        /// </summary>
        public virtual string GetTreeNodeStr(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
        {
            return "";
        }

        /// <summary>
        /// Returns null unless overridden, so callers must allow for a null list.
        /// </summary>
        public virtual IList GetTreeNodeInfo(string strsql, string nodeid, string groupid, OrgTreeConfig config)
        {
            return null;
        }

        #region GKTreeDAO

        /// <summary>
        /// Lookups keyed by GuiKou and DwDmCode. GetSubNode defaults to null and each *_Str method
        /// to an empty string, so an override is needed before any real result appears.
        /// </summary>
        public abstract class GKTreeDAO
        {
            public virtual IList GetSubNode(string NodeType, string GuiKou, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                return null;
            }
            public virtual string GetSubNodeStr(string NodeType, string GuiKou, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                return "";
            }
            public virtual string GetGK_Str(string nodeid, string groupid)
            {
                return "";
            }
            public virtual string GetGK_DW_Str(string GuiKou, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string GetGK_DWV_Str(string GuiKou, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string Get_DW_SubStr(string GuiKou, string DwDmCode, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string Get_DWV_SubStr(string GuiKou, string DwDmCode, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string GetChildCount_Str(string GuiKou, string nodeid)
            {
                return "";
            }
        }
        #endregion

        #region DWTreeDAO

        /// <summary>
        /// Same pattern as GKTreeDAO but without a GuiKou argument; lookups use only DwDmCode, node
        /// id and group id.
        /// </summary>
        public abstract class DWTreeDAO
        {
            public virtual IList GetSubNode(string NodeType, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                return null;
            }
            public virtual string GetSubNodeStr(string NodeType, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                return "";
            }
            public virtual string GetTopDW_Str(string nodeid, string groupid)
            {
                return "";
            }
            public virtual string Get_DW_SubStr(string DwDmCode, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string GetChildCount_Str(string nodeid)
            {
                return "";
            }
        }
        #endregion

        #region NodeGroupTreeDAO

        /// <summary>
        /// Group-based lookups: GetGroup_Str takes no arguments and GetNode_Str takes a group id.
        /// Both return an empty string unless overridden.
        /// </summary>
        public abstract class NodeGroupTreeDAO
        {
            public virtual IList GetSubNode(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                return null;
            }
            public virtual string GetSubNodeStr(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                return "";
            }
            public virtual string GetGroup_Str()
            {
                return "";
            }
            public virtual string GetNode_Str(string groupid)
            {
                return "";
            }
        }
        #endregion

        #region QYGKNodeTreeDAO

        /// <summary>
        /// Mirrors GKTreeDAO but adds GetDWNodeChildren_Str and GetGKChildDW_Str, and its
        /// GetGK_DW_Str also takes an Isvirtual argument.
        /// </summary>
        public abstract class QYGKNodeTreeDAO
        {
            public virtual IList GetSubNode(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                return null;
            }
            public virtual string GetSubNodeStr(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                return "";
            }
            public virtual string GetDWNodeChildren_Str(string nodeid, string DwDmcod)
            {
                return "";
            }
            public virtual string GetGK_Str(string nodeid, string groupid)
            {
                return "";
            }
            public virtual string GetGK_DW_Str(string GuiKou, string nodeid, string groupid, string Isvirtual)
            {
                return "";
            }
            public virtual string Get_DW_SubStr(string GuiKou, string DwDmCode, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string Get_DWV_SubStr(string GuiKou, string DwDmCode, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string GetGKChildDW_Str(string nodeid, string GuiKou)
            {
                return "";
            }
        }
        #endregion

        #region QYDWNodeTreeDAO

        /// <summary>
        /// Mirrors DWTreeDAO plus GetDWNodeChildren_Str. As elsewhere, GetSubNode returns null and
        /// the string members return an empty string by default.
        /// </summary>
        public abstract class QYDWNodeTreeDAO
        {
            public virtual IList GetSubNode(string NodeType, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                return null;
            }
            public virtual string GetSubNodeStr(string NodeType, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                return "";
            }
            public virtual string GetDWNodeChildren_Str(string nodeid, string DwDmcod)
            {
                return "";
            }
            public virtual string GetTopDW_Str(string nodeid, string groupid)
            {
                return "";
            }
            public virtual string Get_DW_SubStr(string DwDmCode, string nodeid, string groupid)
            {
                return "";
            }
            public virtual string GetChildCount_Str(string nodeid)
            {
                return "";
            }
        }
        #endregion
    }
}
