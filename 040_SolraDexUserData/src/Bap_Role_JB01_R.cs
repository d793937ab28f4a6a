/*
 * A plain holder of three Guid identifiers and one Dmcod string, with no checks or behaviour. A
 * new instance reads Guid.Empty for NodeID, RID and RoleID and null for Dmcod until each is set.
 */
using System;

namespace SolraDex.User.Data
{
	/// <summary>
	/// Bap_Role_JB01_R 的摘要说明。
	/// </summary>
	public class Bap_Role_JB01_R
	{
		#region Attributes.
		// 树型结构节点ID。
		private System.Guid _NodeID;
		// 角色与数据字典关系对象ID。
		private System.Guid _RID;
		// 角色对象ID。
		private System.Guid _RoleID;
		// 引用数据字典代码。
		private string _Dmcod;
	
		#endregion
		#region Constructors.
		public Bap_Role_JB01_R()
		{
		}
		#endregion

		#region Properties.
		public System.Guid NodeID
		{
			get{return _NodeID;}
			set{_NodeID=value;}
		}
		
		public System.Guid RID
		{
			get{return _RID;}
			set{_RID=value;}
		}
		
		public System.Guid RoleID
		{
			get{return _RoleID;}
			set{_RoleID=value;}
		}
		
		public string Dmcod
		{
			get{return _Dmcod;}
			set{_Dmcod=value;}
		}
		
		#endregion	
	}
}
