/*
 * Models a node in a tree of query template groups and lists the query templates in it, all read
 * through Query_TemplateDao. Child groups are queried by NodeID, GroupID and SystemID, but
 * templates are queried by NodeID, GroupID and CodeValue, so CodeValue must be set before
 * HaveFunction or FunctionChildren is read. Children passes NodeID, SystemID and CodeValue down to
 * each child, so every level can run the same queries. It reloads unless childrenInited is set,
 * and FunctionChildren reloads on every read.
 */
using System;
using System.Collections;
using System.Data;

namespace SolraDex.User.Data
{
    public class s_Query_Template_Group
    {
        private bool haveChldren = false;
        private bool haveFunction = false;
        /// <summary>
        /// This flag is public. When it is true, Children skips the load and returns whatever list
        /// is already held.
        /// </summary>
        public bool childrenInited = false;
        /// <summary>
        /// The list starts empty, so Children returns a list, not null, even if childrenInited is
        /// set before any load.
        /// </summary>
        private IList children = new ArrayList();
        /// <summary>
        /// This stays null until FunctionChildren first runs; the getter then creates it anew on
        /// each read.
        /// </summary>
        private IList functionChildren;
        #region Model
        private int _pubstatus;
        private int _systemid;
        private string _groupname;
        private int _porder;
        private string _description;
        private Guid _parentid;
        private Guid _nodeid;
        /// <summary>
        /// When built by JB_SystemID, this holds the root's upper-cased codevalue and is inherited
        /// unchanged by every child. It is the third key passed to GetFunctionOfGroup.
        /// </summary>
        private string _codevalue;
        private Guid _groupid;
       
        public bool HaveChldren    
		{
			get
			{
                // The child-group query runs on every read; zero rows gives false.
                DataTable dt = new Query_TemplateDao().GetTemplate_GroupChildren(this.NodeID.ToString(),this.GroupID.ToString(),this.SystemID);
				if(dt.Rows.Count < 1)
				{
					this.haveChldren = false;                    
				}
				else
				{
					this.haveChldren = true;
				}
				
				return this.haveChldren;
			}
		}
        
        public IList Children
		{
			get
			{
				// Each load rebuilds the list, so a second read adds no duplicates.
				if(!this.childrenInited)
				{
                    DataTable dt = new Query_TemplateDao().GetTemplate_GroupChildren(this.NodeID.ToString(),this.GroupID.ToString(),this.SystemID);
                    children = new ArrayList();
                    for(int i = 0;i < dt.Rows.Count;i++)
                    {
                        s_Query_Template_Group child = new s_Query_Template_Group();
                        // Child rows use the CodeID and CodeName columns. CodeID must hold a Guid,
                        // or the unboxing cast throws.
                        child.GroupID = (Guid)dt.Rows[i]["CodeID"];
                        child.GroupName = dt.Rows[i]["CodeName"].ToString();
                        child.NodeID = this.NodeID;
                        child.SystemID = this.SystemID;
						// The child takes this group's CodeValue, not a value from the row, so a
						// whole subtree shares the root's code value.
						child.CodeValue = this.CodeValue;
                        children.Add(child);
				   }                    						
				}

				return this.children;
			}
		}

        public bool HaveFunction
        {
            get
            {
                // This is keyed by CodeValue instead of SystemID; a null CodeValue is handed to
                // the DAO as is.
                DataTable dt = new Query_TemplateDao().GetFunctionOfGroup(this.NodeID.ToString(),this.GroupID.ToString(),this.CodeValue);
                if(dt.Rows.Count == 0)
                {
                    this.haveFunction = false;                   
                }
                else
                {
                    this.haveFunction = true;
                }
                
                return this.haveFunction;
            }
        }
        
        public IList FunctionChildren
        {
            get
            {
                functionChildren = new ArrayList();
                 // A new list is built on every read, so an empty table gives an empty list, never
                 // null.
                 DataTable dt = new Query_TemplateDao().GetFunctionOfGroup(this.NodeID.ToString(),this.GroupID.ToString(),this.CodeValue);
                 for(int i = 0;i < dt.Rows.Count;i++)
                 {
                     s_Query_Template fnc = new s_Query_Template();
                     // Only TemplateID and TemplateName are read from each row; the other
                     // s_Query_Template fields keep their defaults.
                     fnc.TemplateID = (Guid)dt.Rows[i]["TemplateID"];
                     fnc.TemplateName = dt.Rows[i]["TemplateName"].ToString();
                     functionChildren.Add(fnc);
                 }       
                
                return this.functionChildren;
            }
        }       
        public int PubStatus
        {
            set { _pubstatus = value; }
            get { return _pubstatus; }
        }
        public int SystemID
        {
            set { _systemid = value; }
            get { return _systemid; }
        }
        public string GroupName
        {
            set { _groupname = value; }
            get { return _groupname; }
        }
        public int Porder
        {
            set { _porder = value; }
            get { return _porder; }
        }
        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }
        public Guid ParentID
        {
            set { _parentid = value; }
            get { return _parentid; }
        }
        public Guid NodeID
        {
            set { _nodeid = value; }
            get { return _nodeid; }
        }
        public string CodeValue
        {
            set { _codevalue = value; }
            get { return _codevalue; }
        }
        public Guid GroupID
        {
            set { _groupid = value; }
            get { return _groupid; }
        }
        #endregion Model
    }
}
