/*
 * Models a node in a tree of display template groups and lists the display templates filed under
 * it, all loaded through DisplayTemplateDao. Every query is keyed by NodeID, GroupID and SystemID,
 * so these must be set first. Children copies NodeID and SystemID onto each child so the child can
 * run the same queries one level down. Children reloads on every read unless a caller has set
 * childrenInited, since this class never sets it. HaveChldren and HaveFunction repeat the queries
 * behind the two lists and only test for rows.
 */
using System;
using System.Collections;
using System.Data;

namespace SolraDex.User.Data
{
    public class BAP_Query_Display_Template_Group
    {   
        private bool haveChldren = false;
        private bool haveFunction = false;
        /// <summary>
        /// This flag is public. Once it is true, Children returns the list it already holds, even
        /// an empty one.
        /// </summary>
        public bool childrenInited = false;
        /// <summary>
        /// The list is created empty in the constructor, so Children returns an empty list rather
        /// than null if childrenInited is set before any load.
        /// </summary>
        private IList children;
        private IList functionChildren;
        
        public BAP_Query_Display_Template_Group()
        {
            
            children = new ArrayList();
        }
        
        public bool HaveChldren    
		{
			get
			{
                // This runs the same child query as Children on each read; zero rows gives false.
                DataTable dt = new DisplayTemplateDao().DisplayTemplateGroupChildren(this.NodeID.ToString(),this.GroupID.ToString(),this.SystemID);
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
                    DataTable dt = new DisplayTemplateDao().DisplayTemplateGroupChildren(this.NodeID.ToString(),this.GroupID.ToString(),this.SystemID);
                    children = new ArrayList();
                    for(int i = 0;i < dt.Rows.Count;i++)
                    {
                        BAP_Query_Display_Template_Group child = new BAP_Query_Display_Template_Group();
                        // Child rows use the CodeID and CodeName columns. CodeID must hold a Guid,
                        // or the unboxing cast throws.
                        child.GroupID = (Guid)dt.Rows[i]["CodeID"];
                        child.GroupName = dt.Rows[i]["CodeName"].ToString();
                        // The child inherits only NodeID and SystemID. ParentID, PubStatus, Porder
                        // and Description stay at their defaults.
                        child.NodeID = this.NodeID;
                        child.SystemID = this.SystemID;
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
                // The argument order differs from the child query: node id, then SystemID as a
                // string, then group id.
                DataTable dt = new DisplayTemplateDao().GetTemplateOfGroup(this.NodeID.ToString(),this.SystemID.ToString(),this.GroupID.ToString());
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
                // A new list is built on every read, so an empty table gives an empty list, never
                // null, and repeated reads add no duplicates.
                functionChildren = new ArrayList();
                 DataTable dt = new DisplayTemplateDao().GetTemplateOfGroup(this.NodeID.ToString(),this.SystemID.ToString(),this.GroupID.ToString());
                 for(int i = 0;i < dt.Rows.Count;i++)
                 {
                     BAP_QUERY_DISPLAY_TEMPLATE fnc = new BAP_QUERY_DISPLAY_TEMPLATE();
                     // Each row becomes a BAP_QUERY_DISPLAY_TEMPLATE with only its id, name and
                     // GroupId filled. GroupId is taken from the row as text, not from this group.
                     fnc.DisplayTemplateID = (Guid)dt.Rows[i]["DisplayTemplateID"];
                     fnc.DisplayTemplateName = dt.Rows[i]["DisplayTemplateName"].ToString();
                     fnc.GroupId = dt.Rows[i]["GroupId"].ToString();
                     functionChildren.Add(fnc);
                 }       
                
                return this.functionChildren;
            }
        }
		private int _PubStatus;
		/// <summary>
		/// SystemID is passed as an int to the child queries and as a string to GetTemplateOfGroup.
		/// </summary>
		private int _SystemID;
		private string _GroupName;
		private int _Porder;
		private string _Description;
		private Guid _ParentID;
		private Guid _NodeID;
		private Guid _GroupID;

		public int PubStatus { 
			 get{return _PubStatus;}
			set{ _PubStatus = value;}
		}
		public int SystemID { 
			 get{return _SystemID;}
			set{ _SystemID = value;}
		}
		public string GroupName { 
			 get{return _GroupName;}
			set{ _GroupName = value;}
		}
		public int Porder { 
			 get{return _Porder;}
			set{ _Porder = value;}
		}
		public string Description { 
			 get{return _Description;}
			set{ _Description = value;}
		}
		public Guid ParentID { 
			 get{return _ParentID;}
			set{ _ParentID = value;}
		}
		public Guid NodeID { 
			 get{return _NodeID;}
			set{ _NodeID = value;}
		}
		public Guid GroupID { 
			 get{return _GroupID;}
			set{ _GroupID = value;}
		}

    }
}
