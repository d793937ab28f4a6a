/*
 * Models a node in a tree of input template groups and lists the input templates in it. Everything
 * is read through Input_Template with this group's NodeID, GroupID and SystemID. Children and
 * FunctionChildren rebuild their lists from a new query on every read, with no cache. HaveChildren
 * and HaveFunction run the same two queries only to test for rows. Each child group inherits
 * NodeID and SystemID so it can load the next level the same way.
 */
using System;
using System.Collections;
using System.Data;

namespace SolraDex.User.Data
{
    public class s_Input_Template_Group
    {
        /// <summary>
        /// These flags hold only the last computed result; each getter recomputes before returning,
        /// so they never act as a cache.
        /// </summary>
        bool haveChildren = false;
        bool haveFunction = false;
        /// <summary>
        /// Both lists start null and are created by their getters, so the getters never return
        /// null.
        /// </summary>
        IList children;
        IList functionChildren;
        #region Model
        private int _pubstatus;
        private int _systemid;
        private string _groupname;
        private int _porder;
        private string _description;
        private Guid _parentid;
        private Guid _nodeid;
        private Guid _groupid;
     
        public bool HaveChildren    
		{
			get
			{
                DataTable dt = new Input_Template().GetTemplate_GroupChildren(this.NodeID.ToString(),this.GroupID.ToString(),this.SystemID);
				if(dt.Rows.Count < 1)
				{
					this.haveChildren = false;                    
				}
				else
				{
					this.haveChildren = true;
				}
				
				return this.haveChildren;
			}
		}
        
        public IList Children
		{
			get
			{
				// Because a new list is built on each read, repeated reads never pile up
				// duplicates and each read reflects the rows returned at that moment.
				children = new ArrayList();
                DataTable dt = new Input_Template().GetTemplate_GroupChildren(this.NodeID.ToString(),this.GroupID.ToString(),this.SystemID);
                for(int i = 0;i < dt.Rows.Count;i++)
                {
                    s_Input_Template_Group child = new s_Input_Template_Group();
                    // Child rows use the GroupID and GroupName columns, not the CodeID and
                    // CodeName used by the query and display trees. GroupID must hold a Guid, or
                    // the cast throws.
                    child.GroupID = (Guid)dt.Rows[i]["GroupID"];
                    child.GroupName = dt.Rows[i]["GroupName"].ToString();
                    // ParentID is not set on the child, so it stays Guid.Empty.
                    child.NodeID = this.NodeID;
                    child.SystemID = this.SystemID;
                    children.Add(child);
				}
				return this.children;
			}
		}        

        public bool HaveFunction
        {
            get
            {
                // This issues the same call as FunctionChildren and only checks for rows, so
                // testing and then listing calls GetFunctionOfGroup twice.
                DataTable dt = new Input_Template().GetFunctionOfGroup(this.NodeID.ToString(),this.GroupID.ToString(), this.SystemID);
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
                DataTable dt = new Input_Template().GetFunctionOfGroup(this.NodeID.ToString(),this.GroupID.ToString(),this.SystemID);
                for(int i = 0;i < dt.Rows.Count;i++)
                {
                    s_Input_Template fnc = new s_Input_Template();
                    // Only the id and name come from the row; the template's group, node and other
                    // fields are left at their defaults.
                    fnc.InputTemplateID = (Guid)dt.Rows[i]["InputTemplateID"];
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
        public Guid GroupID
        {
            set { _groupid = value; }
            get { return _groupid; }
        }
        #endregion Model
    }
}
