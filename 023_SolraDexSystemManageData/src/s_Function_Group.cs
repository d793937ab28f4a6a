/*
 * Holds one function group for a node and loads its sub-groups and functions on demand through the
 * Function class from SolraDex.User.Data. GroupId and NodeId must be set before any lazy member is
 * read, because every query is keyed by them. HaveChldren, HaveFunction and FunctionChildren run a
 * fresh query on every read. Once childrenInited is true, Children returns whatever list it last
 * built.
 */
using System;
using System.Data;
using System.Collections;
using SolraDex.User.Data;

namespace  SolraDex.SystemManage.Data
{
	/// <summary>
	/// s_Function_Group 的摘要说明。
	/// </summary>
	public class s_Function_Group
	{

        /// <summary>
        /// Holds the last computed result, and the getter overwrites it on every read.
        /// </summary>
        private bool haveChldren;

        public bool HaveChldren
        {
            get
            {
                DataTable dt = new Function().GetFunction_GroupChildren(NodeId.ToString(), GroupId.ToString(),0);
                // True when the children query returns at least one row.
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

        private bool haveFunction;

        public bool HaveFunction
        {
            get
            {
                // This is the same query FunctionChildren runs; the result is true when it returns
                // one or more rows.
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



        /// <summary>
        /// Starts as an empty list, so Children returns an empty list if childrenInited is set true
        /// before any load.
        /// </summary>
        IList children = new ArrayList();
        /// <summary>
        /// Only callers set this flag; once it is true, Children stops querying.
        /// </summary>
        public bool childrenInited;

        IList functionChildren;

        public IList FunctionChildren
        {
            get
            {
                // A new list is built on every read, so a list a caller got earlier does not
                // reflect later changes.
                functionChildren = new ArrayList();
                DataTable dt = new Function().GetFunctionOfGroup(NodeId.ToString(), GroupId.ToString());
                S_Function func;
                for (int couter = 0; couter < dt.Rows.Count; couter++)
                {
                    func = new S_Function();
                    // The direct cast needs FunctionId to hold a Guid, so DBNull or any other type
                    // throws InvalidCastException. The flag column is copied into Isflag as text.
                    func.FunctionId = (Guid)dt.Rows[couter]["FunctionId"];
                    func.FunctionName = dt.Rows[couter]["FunctionName"].ToString();
                    func.Isflag = dt.Rows[couter]["flag"].ToString();

                    functionChildren.Add(func);
                }
                return functionChildren;
            }
        }


        public IList Children
        {
            get
            {
                // Children are loaded on each read until a caller sets the flag.
                if (!childrenInited)
                {
                    // This method never sets the flag itself. Each load rebuilds the list, so a
                    // second read adds no duplicates.
                    DataTable dt = new Function().GetFunction_GroupChildren(NodeId.ToString(), GroupId.ToString(),0);
                    children = new ArrayList();
                    s_Function_Group func;
                    for (int couter = 0; couter < dt.Rows.Count; couter++)
                    {
                        
                            func = new s_Function_Group();
                            // Only GroupId, GroupName and NodeId are filled on each child. NodeId
                            // is copied from this group so the child's own lazy queries run
                            // against the same node.
                            func.GroupId = (Guid)dt.Rows[couter]["GroupId"];
                            func.GroupName = dt.Rows[couter]["GroupName"].ToString();
                            func.NodeId = this.NodeId;
                            children.Add(func);
                    }
                }
                return children;
            }
        }



		private System.Guid _NodeId;
		private int _PubStaus;
		private string _GroupName;
		private int _Porder;
		private string _Description;
		private System.Guid _ParentID;
		private int _SystemId;
		private System.Guid _GroupId;

        /// <summary>
		/// 节点标识
		/// </summary>
		public System.Guid NodeId
		{
			get { return _NodeId; }
			set { _NodeId=value; }
		}

		/// <summary>
		/// 0:内部模块;1:系统功能公开
		/// </summary>
		public int PubStaus
		{
			get { return _PubStaus; }
			set { _PubStaus=value; }
		}

		/// <summary>
		/// 功能分组名称
		/// </summary>
		public string GroupName
		{
			get { return _GroupName; }
			set { _GroupName=value; }
		}

		/// <summary>
		/// 排序号
		/// </summary>
		public int Porder
		{
			get { return _Porder; }
			set { _Porder=value; }
		}

		/// <summary>
		/// 描述
		/// </summary>
		public string Description
		{
			get { return _Description; }
			set { _Description=value; }
		}

		/// <summary>
		/// 功能父节点标识
		/// </summary>
		public System.Guid ParentID
		{
			get { return _ParentID; }
			set { _ParentID=value; }
		}

		/// <summary>
		/// 系统标识
		/// </summary>
		public int SystemId
		{
			get { return _SystemId; }
			set { _SystemId=value; }
		}

		/// <summary>
		/// 功能分组标识
		/// </summary>
		public System.Guid GroupId
		{
			get { return _GroupId; }
			set { _GroupId=value; }
		}






	}
}
