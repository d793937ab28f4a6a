/*
 * Represents one node of a group tree and loads its related rows from the database each time
 * certain properties are read. HaveChildren and Children ask
 * s_CognosOption.GetCognos_GroupChildren for groups whose ParentID is this GroupId, filtered by
 * SystemId. HaveFunction and FunctionChildren ask GetCognosResourceOfGroup for the resources
 * linked to this group. Nothing is cached between reads: each getter creates a new s_CognosOption
 * and runs a fresh query, so these properties can only be read during a web request whose session
 * holds NODE_ID.
 */
using System;
using System.Collections;
using System.Data;

namespace SolraDex.User.Data
{
    ///<summary>
    ///S_Cognos_Group
    ///</summary>
    public class S_Cognos_Group
    {
        public S_Cognos_Group()
        {
        }

        /// <summary>
        /// Each instance starts with a fresh random GUID, so a group built without setting GroupId
        /// has an id that was not read from the database.
        /// </summary>
        private System.Guid groupId = System.Guid.NewGuid();
        private string groupName = "";
        private string description = "";
        /// <summary>
        /// The HaveChildren getter rewrites this field on every read; it never lets a read skip the
        /// query.
        /// </summary>
        private bool haveChildren;
        private IList children;
        private bool haveFunction;
        private IList functionChildren;
        private System.Guid parentID;
        private int porder;
        private int pubStaus;
        private int systemId;

        public bool HaveChildren
        {
            get
            {
                // An empty node id makes the query fall back to the session node. A SystemId of 0
                // drops the system filter, so children from any system are counted.
                DataTable tdtbCognos_Group_Child = new s_CognosOption().GetCognos_GroupChildren("", this.GroupId.ToString(), this.SystemId);
                if (tdtbCognos_Group_Child.Rows.Count < 1)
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
                // A new list is built on every read. A caller that keeps the list holds a
                // snapshot, and each repeated read costs one more query.
                this.children = new ArrayList();
                DataTable tdtbCognos_Group_Child = new s_CognosOption().GetCognos_GroupChildren("", this.GroupId.ToString(), this.SystemId);
                S_Cognos_Group tCognos_Group_Child;
                for (int i = 0; i < tdtbCognos_Group_Child.Rows.Count; i++)
                {
                    tCognos_Group_Child = new S_Cognos_Group();
                    // The cast needs a non-null uniqueidentifier GroupID column; DBNull or any
                    // other type throws InvalidCastException.
                    tCognos_Group_Child.GroupId = (System.Guid)(tdtbCognos_Group_Child.Rows[i]["GroupID"]);
                    tCognos_Group_Child.GroupName = tdtbCognos_Group_Child.Rows[i]["GroupName"].ToString();
                    // Only GroupId, GroupName and SystemId are filled, so the child's ParentID,
                    // Description, Porder and PubStaus keep their defaults. Passing SystemId down
                    // gives the child's own Children read the same system filter, so a whole tree
                    // can be walked by recursion.
                    tCognos_Group_Child.SystemId = this.SystemId;
                    this.children.Add(tCognos_Group_Child);
                }
                return this.children;
            }
        }

        public bool HaveFunction
        {
            get
            {
                // The empty node id makes GetCognosResourceOfGroup use the session's NODE_ID, so
                // the answer depends on the current user's node.
                DataTable tdtbCognos_Group_Function = new s_CognosOption().GetCognosResourceOfGroup("", this.GroupId.ToString(), this.SystemId);
                if (tdtbCognos_Group_Function.Rows.Count == 0)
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
                this.functionChildren = new ArrayList();
                DataTable tdtbCognos_Group_Function = new s_CognosOption().GetCognosResourceOfGroup("", this.GroupId.ToString(), this.SystemId);
                S_SCHEME_RESOURCE_Cognos tCognos_Group_Function;
                for (int i = 0; i < tdtbCognos_Group_Function.Rows.Count; i++)
                {
                    tCognos_Group_Function = new S_SCHEME_RESOURCE_Cognos();
                    // Only CognosID and URLName are copied; URLDesc, URL and Pindex keep their
                    // defaults.
                    tCognos_Group_Function.CognosID = (System.Guid)(tdtbCognos_Group_Function.Rows[i]["CognosID"]);
                    tCognos_Group_Function.URLName = tdtbCognos_Group_Function.Rows[i]["URLName"].ToString();
                    this.functionChildren.Add(tCognos_Group_Function);
                }
                return this.functionChildren;
            }
        }

        public System.Guid GroupId
        {
            set { groupId = value; }
            get { return groupId; }
        }

        public string GroupName
        {
            set { groupName = value; }
            get { return groupName; }
        }

        public string Description
        {
            set { description = value; }
            get { return description; }
        }

        public System.Guid ParentID
        {
            set { parentID = value; }
            get { return parentID; }
        }

        public int Porder
        {
            set { porder = value; }
            get { return porder; }
        }

        public int PubStaus
        {
            set { pubStaus = value; }
            get { return pubStaus; }
        }

        public int SystemId
        {
            set { systemId = value; }
            get { return systemId; }
        }

    }
}
