/*
 * Represents one query-template group in a tree and loads its relations from the database when its
 * properties are read. HaveChldren and Children share Query_TemplateDao.GetTemplate_GroupChildren,
 * keyed by node ID, group ID and system ID; HaveFunction and FunctionChildren share
 * GetFunctionOfGroup, keyed by node ID, group ID and code value. None of these getters caches its
 * result, and Children queries again on every read until a caller sets childrenInited. Child
 * groups inherit the parent's node ID, system ID and code value, so the same lookups work one
 * level down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SolraDex.SystemManage.Data
{
    /// <summary>
    /// 增加查询 属性groupchildren，functionchildren
    /// 原因：用sql查询较快
    /// </summary>
    /// 
    public class s_Query_Template_Group
    {
        private int _PubStatus;
        private int _SystemID;
        private string _GroupName;
        private int _Porder;
        private string _Description;
        private Guid _ParentID;
        private Guid _NodeID;
        private string _CodeValue;
        private Guid _GroupID;

        private bool haveChldren;
        private bool haveFunction;
        /// <summary>
        /// Starts as an empty list, so setting childrenInited before any load makes Children return
        /// no groups.
        /// </summary>
        private IList children = new ArrayList();
        /// <summary>
        /// Replaced by a new list on each FunctionChildren read.
        /// </summary>
        private IList functionChildren;
        /// <summary>
        /// When this is true, Children returns the list as it stands without querying.
        /// </summary>
        public bool childrenInited = false;
        #region s_Query_Template_Groop 下的查询
        /// <summary>
        /// 描述：按节点ID、GroupID、系统ID查询子Group
        /// 返回：是否存在子Group
        /// </summary>
        public bool HaveChldren
        {
            get
            {
                // Same query as Children, so true means Children would currently return at least
                // one group.
                DataTable dt = new Query_TemplateDao().GetTemplate_GroupChildren(NodeID.ToString(), GroupID.ToString(), SystemID);
                if (dt.Rows.Count < 1)
                {
                    haveChldren = false;
                }
                else
                {
                    haveChldren = true;
                }
                return haveChldren;
            }
        }
        /// <summary>
        /// 功能：搜索出某节点下某资源类型下Group下的所有二级Group
        /// 参数：传入每个Groop的GroupID
        /// 返回：相应的groupchildren值
        /// </summary>
        public IList Children
        {
            get
            {
                // Each load rebuilds the list, so a second read adds no duplicates.
                if (!childrenInited)
                {
                    DataTable dt = new Query_TemplateDao().GetTemplate_GroupChildren( NodeID.ToString(), GroupID.ToString(), SystemID);
                    children = new ArrayList();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        s_Query_Template_Group groupchild = new s_Query_Template_Group();
                        // CodeID must hold a uniqueidentifier; the unboxing cast throws
                        // InvalidCastException for any other type, DBNull included, while a null
                        // CodeName becomes an empty string.
                        groupchild.GroupID = (Guid)dt.Rows[i]["CodeID"];
                        groupchild.GroupName = dt.Rows[i]["CodeName"].ToString();
                        // Copying the node, system and code value scopes the child's own Children
                        // and FunctionChildren queries the same way as the parent's.
                        groupchild.NodeID = NodeID;
                        groupchild.SystemID = SystemID;
                        groupchild.CodeValue = this.CodeValue;
                        children.Add(groupchild);
                    }                    
                }
                return children;
            }
        }
        /// <summary>
        /// 功能：搜索Groop下是否有结点
        /// 返回：是否有函数节点
        /// </summary>       
        public bool HaveFunction
        {
            get
            {
                // Runs the same query as FunctionChildren on each read, so true means
                // FunctionChildren would return at least one template.
                DataTable dt = new Query_TemplateDao().GetFunctionOfGroup(NodeID.ToString(), GroupID.ToString(), this.CodeValue);
                if (dt.Rows.Count == 0)
                {
                    haveFunction = false;
                }
                else
                {
                    haveFunction = true;
                }
                return haveFunction;
            }
        }
        /// <summary>
        /// 功能：获得group下的Function列表
        /// 参数：GroupID
        /// 返回：返回相应的functionChildren
        /// /// </summary>
        public IList FunctionChildren
        {
            get
            {  
                // A new list on every read, so lists handed out earlier are not changed by later
                // reads.
                functionChildren = new ArrayList();
                DataTable dt = new Query_TemplateDao().GetFunctionOfGroup(NodeID.ToString(), GroupID.ToString(), this.CodeValue);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    s_Query_Template fuc = new s_Query_Template();
                    // TemplateID has to be a uniqueidentifier for the cast to succeed; a DBNull
                    // flag value becomes an empty Isflag string.
                    fuc.TemplateID = (Guid)dt.Rows[i]["TemplateID"];
                    fuc.TemplateName = dt.Rows[i]["TemplateName"].ToString();
                    fuc.Isflag=dt.Rows[i]["flag"].ToString();
                    functionChildren.Add(fuc);                    
                }
                return functionChildren;
            }
        }
        #endregion
        public int PubStatus
        {
            get { return _PubStatus; }
            set { _PubStatus = value; }
        }
        public int SystemID
        {
            get { return _SystemID; }
            set { _SystemID = value; }
        }
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }
        public int Porder
        {
            get { return _Porder; }
            set { _Porder = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public Guid ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }
        public Guid NodeID
        {
            get { return _NodeID; }
            set { _NodeID = value; }
        }
        public string CodeValue
        {
            get { return _CodeValue; }
            set { _CodeValue = value; }
        }
        public Guid GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }
    }
}
