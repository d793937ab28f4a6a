/*
 * Models a system at the root of a template group tree and loads its top-level groups and its role
 * and user purview tables through DAOs keyed by SystemID. TypeDispalyOrQuery chooses the tree. The
 * exact string "DisplayTemplateDao" builds BAP_Query_Display_Template_Group children; any other
 * value, null included, builds s_Query_Template_Group children. Each child receives Nodeid and
 * SystemID so it can load its own subtree.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;

namespace SolraDex.User.Data
{
    public class JB_SystemID
    {
        private bool havePurviewRole = false;
        private bool havePurviewUser = false;     
        private DataTable getPurviewRole;
        private DataTable getPurviewUser;
		private bool haveChldren;
        
        /// <summary>
        /// Children never checks this flag; it rebuilds its list on every read.
        /// </summary>
        public bool childrenInited = false;
        private IList children;
		private int _SystemID;
		private string systemName;
		private int _PIndex;
		private Guid _Nodeid;
		private string typeDispalyOrQuery;
		public JB_SystemID()
		{
			children = new ArrayList();
		}

		public bool HavePurviewRole    
		{
			get
			{
				return this.havePurviewRole;
			}
		}
		public DataTable GetPurviewRole
		{
			get
			{
				return new PurviewDao().GetPurviewListRole(this.SystemID.ToString()); 
			}
 
		}

		public bool HavePurviewUser    
		{
			get
			{
				return this.havePurviewUser;
			}
		}
        
		public DataTable GetPurviewUser
		{
			get
			{
				return new PurviewDao().GetPurviewListUser(this.SystemID.ToString()); 
			}
 
		}        

		public bool HaveChldren    
		{
			get
			{
                DataTable dt;
				// HaveChldren takes the same branch as Children, so both ask the same DAO; zero
				// rows gives false.
				if(this.typeDispalyOrQuery == "DisplayTemplateDao")
                {
					dt = new DisplayTemplateDao().DisplayTemplateGroupRoot(this.SystemID);                    
                }
				else
				{
					dt = new Query_TemplateDao().GetTemplate_GroupRoot(this.SystemID);   
				}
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
				if(this.typeDispalyOrQuery == "DisplayTemplateDao")
				{
					children = new ArrayList();
					DataTable dt = new DisplayTemplateDao().DisplayTemplateGroupRoot(this.SystemID);
					for(int i = 0; i < dt.Rows.Count; i ++)
					{
						BAP_Query_Display_Template_Group child = new BAP_Query_Display_Template_Group();
						// Root rows are read with a lowercase codeid. DataRow name lookup falls
						// back to a case-insensitive match, so this finds the CodeID column.
						child.GroupID = (Guid)dt.Rows[i]["codeid"];
                        child.GroupName = dt.Rows[i]["CodeName"].ToString();
						child.NodeID = this.Nodeid;
						child.SystemID = this.SystemID;
						children.Add(child);
					}
               

				}
				else
				{
					// The query branch also rebuilds the list on each read.
					children = new ArrayList();
					DataTable dt = new Query_TemplateDao().GetTemplate_GroupRoot(this.SystemID);
					for(int i = 0; i < dt.Rows.Count; i ++)
					{
						s_Query_Template_Group child = new s_Query_Template_Group();
						child.GroupID = (Guid)dt.Rows[i]["codeid"];
						// The codevalue is upper-cased before the comparison, so both checks match
						// in any letter case. A match appends a fixed suffix to CodeName;
						// otherwise CodeName is used as is.
						if(dt.Rows[i]["codevalue"].ToString().ToUpper() == "CHANGYONGCHAXUN")
						{
							child.GroupName = dt.Rows[i]["CodeName"].ToString()+ "(常用查询)";
						}
						else if(dt.Rows[i]["codevalue"].ToString().ToUpper() == "GUDINGCHAXUN")
						{
							child.GroupName = dt.Rows[i]["CodeName"].ToString()+ "(固定查询)";
						}
						else
						{
							child.GroupName = dt.Rows[i]["CodeName"].ToString();
						}
						child.NodeID = this.Nodeid;
						// The upper-cased codevalue is stored on each child.
						// s_Query_Template_Group passes it to GetFunctionOfGroup and copies it to
						// its own children, so the whole subtree filters by it.
						child.CodeValue = dt.Rows[i]["codevalue"].ToString().ToUpper();
						child.SystemID = this.SystemID;
						children.Add(child);
					}

				}
				return this.children;
			}
		}
		public int SystemID { 
			 get{return _SystemID;}
			set{ _SystemID = value;}
		}
		public string SystemName { 
			 get{return systemName;}
			set{ systemName = value;}
		}
		public int PIndex { 
			 get{return _PIndex;}
			set{ _PIndex = value;}
		}
		public Guid Nodeid { 
			 get{return _Nodeid;}
			set{ _Nodeid = value;}
		}
		public string TypeDispalyOrQuery { 
			 get{return typeDispalyOrQuery;}
			set{ typeDispalyOrQuery = value;}
		}
    }
}
