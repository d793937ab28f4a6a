/*
 * Models one group in a group tree and fetches its child, parent and level data from the database
 * each time it is asked. HaveChldren and Children both call BAP_GROUPSDAO.GetBAP_GroupsChildTable
 * with this group's GroupID, so GroupID must be set before either is read. Children turns each
 * returned row into a new BAP_GROUPS, which can then load its own children the same way.
 * ParentName picks one of two DAOs by the session's SSOLOGON value, and GroupLevel asks a database
 * function for the depth on every read.
 */
using System;
using System.Collections;

namespace SolraDex.User.Data
{
    public class BAP_GROUPS
    {
        private bool haveChldren = false;
        
        
        private Guid nodeID;
        /// <summary>
        /// A new instance gets a fresh random Guid, so GroupID is never Guid.Empty unless it is
        /// assigned that value.
        /// </summary>
        private Guid groupID = Guid.NewGuid();
        private string groupName = "";
        private string description = "";
        private int intGroupLevel = 1;
        private Guid parentID;
        private string parentname;
        private Guid locationID;

        /// <summary>
        /// This list is filled only through the Childs setter and has no link to children, which
        /// Children loads from the database.
        /// </summary>
        private IList childs = new ArrayList();

        public bool childrenInited = false;
        private IList children = new ArrayList();
        
        public bool HaveChldren
        {
            get
            {
                // The query runs on every read and its result is not cached; a table with zero
                // rows means no children.
                System.Data.DataTable dt = new BAP_GROUPSDAO().GetBAP_GroupsChildTable(this.GroupID.ToString());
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
                // On the first read only, one query fills children with one BAP_GROUPS per row. An
                // empty table leaves the list empty but still marks it loaded, because
                // childrenInited is set after this block.
                if(!this.childrenInited)
                {
                    System.Data.DataTable dt = new BAP_GROUPSDAO().GetBAP_GroupsChildTable(this.GroupID.ToString());
                    for(int i = 0;i < dt.Rows.Count;i++)
                    {
                        BAP_GROUPS child = new BAP_GROUPS();
                        // The Guid casts need GroupId and NodeId to hold uniqueidentifier values;
                        // a DBNull in either column makes the unboxing cast throw.
                        child.GroupID = (Guid)dt.Rows[i]["GroupId"];
                        child.GroupName = dt.Rows[i]["GroupName"].ToString();
                        child.NodeID = (Guid)dt.Rows[i]["NodeId"];
                        children.Add(child);
                    }
                }
                this.childrenInited = true;
                return this.children;
            }
        }
        
        public IList Childs
        {
            get
            {
                return this.childs;
            }
            set
            {
                this.childs = value;
            }
        }
        
        public Guid GroupID
        {
            set   { this.groupID = value;  }
            get    { return this.groupID; }
        }
        
        public Guid NodeID
        {
            set
            {
               this.nodeID = value;
            }
            get
            {
                return this.nodeID;
            }
        }
        
        public string GroupName
        {
            set
            {
                this.groupName = value;
            }
            get
            {
                return this.groupName;
            }
            
        }
        
        public string Description
        {
            set
            {
                this.description = value;
            }
            get
            {
                return this.description;
            }
            
        }


        public Guid ParentID
        {
            set
            {
                this.parentID = value;
            }
            get
            {
                return this.parentID;
            }

        }

        public string ParentName
        {
            get
            {
                // String.Concat turns a missing session value into an empty string, so any
                // SSOLOGON value other than exactly "Yes" uses BAP_GROUPSDAO.
                if (String.Concat(System.Web.HttpContext.Current.Session["SSOLOGON"]) != "Yes")
                {
                    BAP_GROUPS group;
                    // A ParentID of Guid.Empty marks a root group, so an empty name is returned
                    // without a database call.
                    if (this.ParentID == new Guid("{00000000-0000-0000-0000-000000000000}"))
                    {
                        return "";
                    }
                    else
                    {
                        group = new BAP_GROUPSDAO().GetBAP_GROUPS(this.ParentID.ToString());
                        return group.groupName;
                    }
                }
                else
                {
                    BAP_GROUPS group;
                    if (this.ParentID == new Guid("{00000000-0000-0000-0000-000000000000}"))
                    {
                        return "";
                    }
                    else
                    {
                        group = new SSOBAP_GROUPSDAO().GetBAP_GROUPS(this.ParentID.ToString());
                        return group.GroupName;
                    }
                }
            }
        }

        public int GroupLevel
        {
            get
            {
                System.Data.DataRow dr = null;

                dr = null;
                // The group id is written into the SQL text. A select with no FROM clause returns
                // exactly one row, so Rows[0] is always present.
                string strSQL = "select dbo.GetBAP_Group_Level('" + this.groupID.ToString() + "') as GroupLevel";
                dr = DataSource.ExecuteQuery(strSQL).Rows[0];

                this.intGroupLevel = Convert.ToInt32(dr["GroupLevel"]);
                return     this.intGroupLevel;
            }
        }

        public Guid LocationID
        {
            set
            {
                this.locationID = value;            
            }
            get
            {
                return this.locationID;
            }
        }
    }
}
