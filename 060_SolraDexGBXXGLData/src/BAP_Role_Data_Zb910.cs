/*
 * Row linking a RoleID to a Zb910Code string. Each new instance gets a random Role_Zb910ID Guid,
 * and the other fields start at 0 and empty.
 */
using System;
namespace SolraDex.GBXXGL.Data 
{
	public class BAP_Role_Data_Zb910  
	{
		public BAP_Role_Data_Zb910()
		{
		}
		private Guid role_Zb910ID = Guid.NewGuid();
		//角色ID
		private int roleID=0;
		//委托机构编码
		private string zb910Code="";
		public Guid Role_Zb910ID
		{
			get { return role_Zb910ID;}
			set {role_Zb910ID= value;}
		}
		public int RoleID
		{
			get { return roleID;}
			set {roleID= value;}
		}
		public string Zb910Code
		{
			get { return zb910Code;}
			set {zb910Code= value;}
		}

	}
}
