/*
 * Copies RoleID, Zb910Code and Role_Zb910ID from a request into a BAP_Role_Data_Zb910 object,
 * skipping empty values.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// BAP_Role_Data_Zb910Form 的摘要说明。
	/// </summary>
	public class BAP_Role_Data_Zb910Form : ActionForm
	{
		private SolraDex.GBXXGL.Data.BAP_Role_Data_Zb910 data = new SolraDex.GBXXGL.Data.BAP_Role_Data_Zb910();

		public BAP_Role_Data_Zb910Form()
		{
		}

		public SolraDex.GBXXGL.Data.BAP_Role_Data_Zb910 Data
		{
			set{data = value;}
			get{return data;}
		}

		public override void ParseRequest(HttpRequest request)
		{
			if ((request["RoleID"] ?? "") != "")
				data.RoleID = int.Parse(request["RoleID"]);
			if((request["Zb910Code"] ?? "")!= "")
				data.Zb910Code =request["Zb910Code"];
			// A value that is not a valid Guid is swallowed by the empty catch, so Role_Zb910ID
			// keeps its previous value instead of failing the request. RoleID is different: its
			// int.Parse throws on bad text.
			if((request["Role_Zb910ID"] ?? "")!= "")
			{
				try
				{
					if((request["Role_Zb910ID"] ?? "")!= "")
						data.Role_Zb910ID = new Guid(request["Role_Zb910ID"]);
				}
				catch
				{}
			}
		}
	}
}
