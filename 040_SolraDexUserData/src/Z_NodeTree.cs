/*
 * Entity for one node of the organisation tree, holding identity, parent link, names, registration
 * and contact details, type flags and the administrator user. Each property is a plain get/set
 * over its backing field, with no validation.
 */
using System;

namespace SolraDex.User.Data
{
	/// <summary>
	/// 节点树实体类
	/// </summary>
	public class Z_NodeTree
	{
		public Z_NodeTree()
		{
		}

		/// <summary>
		/// Every instance constructs its own Z_NodeTreeDAO, which fetches the session factory from
		/// DataSource at construction; no member here uses it.
		/// </summary>
		private Z_NodeTreeDAO dao = new Z_NodeTreeDAO();

		/// <summary>
		/// A new node gets a fresh random GUID at construction, so it has an identifier before it
		/// is saved; assigning NodeID replaces it.
		/// </summary>
		private Guid nodeID=System.Guid.NewGuid();

		/// <summary>
		/// 节点ID
		/// </summary>
		public Guid NodeID
		{
			get{return nodeID;}
			set{nodeID=value;}
		}

		/// <summary>
		/// ParentID, PhysicalNodeID and NodeType start at their type defaults until set.
		/// </summary>
		private Guid parentID;
		/// <summary>
		/// 上级节点
		/// </summary>
		public Guid ParentID
		{
			get{return parentID;}
			set{parentID=value;}
		}

		private string  fullName="";
		/// <summary>
		/// 完整名称
		/// </summary>
		public string FullName
		{
			get{return fullName;}
			set{fullName=value;}
		}
		private string  name="";
		/// <summary>
		/// 名称
		/// </summary>
		public string Name
		{
			get{return name;}
			set{name=value;}
		}
		private string  password="";
		/// <summary>
		/// 密码
		/// </summary>
		public string Password
		{
			get{return password;}
			set{password=value;}
		}

		private bool isRegisted;
		/// <summary>
		/// 是否注册到中心
		/// </summary>
		public bool IsRegisted
		{
			get{return isRegisted;}
			set{isRegisted=value;}
		}
		
		private string  adminName="";
		/// <summary>
		/// 管理员名称
		/// </summary>
		public string AdminName
		{
			get{return adminName;}
			set{adminName=value;}
		}
		private string  contactPhone="";
		/// <summary>
		/// 联系电话
		/// </summary>
		public string ContactPhone
		{
			get{return contactPhone;}
			set{contactPhone=value;}
		}
		private string  description="";
		/// <summary>
		/// 描述
		/// </summary>
		public string Description
		{
			get{return description;}
			set{description=value;}
		}
		
		private Guid physicalNodeID;
		/// <summary>
		/// 物理节点ID
		/// </summary>
		public Guid PhysicalNodeID
		{
			get{return physicalNodeID;}
			set{physicalNodeID=value;}
		}

		private string  computerID="";
		/// <summary>
		/// 计算机ID
		/// </summary>
		public string ComputerID
		{
			get{return computerID;}
			set{computerID=value;}
		}
		
		private byte nodeType;
		/// <summary>
		/// 节点类型
		/// </summary>
		public byte NodeType
		{
			get{return nodeType;}
			set{nodeType=value;}
		}

		/// <summary>
		/// Unlike the other strings, nodename starts as null rather than empty.
		/// </summary>
		private string nodename;
		/// <summary>
		/// 单位类型名称
		/// </summary>
		public string NodeName
		{
			get{ return nodename;}
			set{ nodename = value;}
		}

        /// <summary>
        /// 干部/干休机构
        /// </summary>
        public bool IsGBNode
        {
            get{ return isGBNode;}
            set{ isGBNode = value;}
        }

        /// <summary>
        /// 档役机构
        /// </summary>
        public bool IsDYNode
        {
            get { return isDYNode; }
            set { isDYNode = value; }
        }

		private string user_ID;
        /// <summary>
        /// 单位管理员
        /// </summary>
        public string User_ID
        {
            get { return user_ID; }
            set { user_ID = value; }
        }

        /// <summary>
        /// Backing fields of IsGBNode and IsDYNode, declared after their properties; both start
        /// false.
        /// </summary>
        private bool isGBNode;
        private bool isDYNode;
    }
}
