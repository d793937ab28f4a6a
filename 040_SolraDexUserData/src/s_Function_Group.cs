/*
 * Serializable node of a function-group tree that loads its neighbours through a Function object.
 * Children fetches subgroups for the same NodeId, GroupId and SystemId once and caches them, each
 * subgroup inheriting NodeId and SystemId so it can load its own level on demand. HaveChldren,
 * HaveFunction and FunctionChildren query again on every read and cache nothing. Function lists
 * are keyed by NodeId and GroupId only, without SystemId.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;

namespace SolraDex.User.Data
{
    /// <summary>
    /// Function_Group Data Model.
    /// </summary>
    [Serializable]
    public class s_Function_Group
    {
        #region Field
        /// <summary>
        /// Each is overwritten on every read of its property, so the initial false is never what a
        /// read returns.
        /// </summary>
        private bool haveChldren = false;
        private bool haveFunction = false;
        /// <summary>
        /// Replaced with a new ArrayList on each FunctionChildren read; lists handed out earlier
        /// are not updated.
        /// </summary>
        private System.Collections.IList functionChildren;

        private Guid _NodeId;
        private int _PubStaus;
        private string _GroupName;
        private int _Porder;
        private string _Description;
        private Guid _ParentID;
        private int _SystemId;
        private Guid _GroupId;
        /// <summary>
        /// True when the query returns at least one row: 0 rows give false, 2 give true. It ignores
        /// the Children cache, so it can differ from Children.Count after the data changes.
        /// </summary>
        public bool HaveChldren
        {
            get
            {
                DataTable dt = new Function().GetFunction_GroupChildren(NodeId.ToString(), GroupId.ToString(), SystemId);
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

        public bool HaveFunction
        {
            get
            {
                // Uses the same query as FunctionChildren, so reading both runs it twice.
                DataTable dt = new Function().GetFunctionOfGroup(NodeId.ToString(), GroupId.ToString());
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

        public System.Collections.IList FunctionChildren
        {
            get
            {
                functionChildren = new ArrayList();
                DataTable dt = new Function().GetFunctionOfGroup(NodeId.ToString(), GroupId.ToString());
                S_Function fun;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fun = new S_Function();
                    // The FunctionId column must hold a non-null Guid, else the cast throws
                    // InvalidCastException; FunctionName uses ToString(), so NULL becomes "".
                    fun.FunctionId = (System.Guid)dt.Rows[i]["FunctionId"];
                    fun.FunctionName = dt.Rows[i]["FunctionName"].ToString();
                    functionChildren.Add(fun);
                }
                return functionChildren;
            }
        }
        /// <summary>
        /// Empty until the first Children read replaces it with the loaded list.
        /// </summary>
        private IList children = new ArrayList();
        /// <summary>
        /// Public so callers can reset it to force Children to load again; resetting replaces the
        /// existing list with a freshly loaded one.
        /// </summary>
        public bool childrenInited = false;
        public IList Children
        {
            get
            {
                // Later reads return the same list instance, so changes a caller makes to it
                // persist until childrenInited is reset.
                if (!childrenInited)
                {
                    DataTable dt = new Function().GetFunction_GroupChildren(NodeId.ToString(), GroupId.ToString(), SystemId);
                    children = new ArrayList();
                    s_Function_Group gr;
                    // Example: three child rows give three groups, each with its row's GroupId and
                    // GroupName and this group's NodeId and SystemId; ParentID stays Guid.Empty,
                    // and each child's childrenInited starts false so it loads its own children
                    // when asked.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        gr = new s_Function_Group();
                        gr.GroupId = (System.Guid)dt.Rows[i]["GroupId"];
                        gr.GroupName = dt.Rows[i]["GroupName"].ToString();
                        gr.NodeId = this.NodeId;
                        gr.SystemId = this.SystemId;
                        children.Add(gr);
                    }
                    childrenInited = true;
                }
                return children;
            }
        }

        /// <summary>
        /// NodeId
        /// </summary>
        public Guid NodeId
        {
            get { return _NodeId; }
            set { _NodeId = value; }
        }

        /// <summary>
        /// PubStaus
        /// </summary>
        public int PubStaus
        {
            get { return _PubStaus; }
            set { _PubStaus = value; }
        }

        /// <summary>
        /// GroupName
        /// </summary>
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }

        /// <summary>
        /// Porder
        /// </summary>
        public int Porder
        {
            get { return _Porder; }
            set { _Porder = value; }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// ParentID
        /// </summary>
        public Guid ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }

        /// <summary>
        /// SystemId
        /// </summary>
        public int SystemId
        {
            get { return _SystemId; }
            set { _SystemId = value; }
        }

        /// <summary>
        /// GroupId
        /// </summary>
        public Guid GroupId
        {
            get { return _GroupId; }
            set { _GroupId = value; }
        }
        #endregion
    }
}
