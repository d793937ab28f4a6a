/*
 * Fills a Z_Node_ZENVEREX_R node record from request fields. It reads three Guid ids (NodeID,
 * ParentID, PhysicalNodeID) whose parse errors are ignored, a boolean IsRegisted, and several text
 * fields copied as given.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// Z_Node_ZENVEREX_RForm 的摘要说明。
	/// </summary>
	public class Z_Node_ZENVEREX_RForm : ActionForm
	{
		private SolraDex.GBXXGL.Data.Z_Node_ZENVEREX_R data = new SolraDex.GBXXGL.Data.Z_Node_ZENVEREX_R();

		public Z_Node_ZENVEREX_RForm()
		{
		}

		public SolraDex.GBXXGL.Data.Z_Node_ZENVEREX_R Data
		{
			set{data = value;}
			get{return data;}
		}

		public override void ParseRequest(HttpRequest request)
		{
			// Each Guid block swallows its own FormatException, so one malformed id does not stop
			// the others from being read; the bad field keeps its old value.
			if((request["NodeID"] ?? "")!= "")
			{
				try
				{
					if((request["NodeID"] ?? "")!= "")
						data.NodeID = new Guid(request["NodeID"]);
				}
				catch
				{}
			}
			if((request["ParentID"] ?? "")!= "")
			{
				try
				{
					if((request["ParentID"] ?? "")!= "")
						data.ParentID = new Guid(request["ParentID"]);
				}
				catch
				{}
			}
			if((request["FullName"] ?? "")!= "")
				data.FullName =request["FullName"];
			if((request["Name"] ?? "")!= "")
				data.Name =request["Name"];
			if((request["Password"] ?? "")!= "")
				data.Password =request["Password"];
			// IsRegisted uses Boolean.Parse without a catch, so unlike the Guid fields, a value
			// such as "yes" aborts ParseRequest here.
			if((request["IsRegisted"] ?? "")!= "")
				if((request["IsRegisted"] ?? "")!= "")
					data.IsRegisted =Boolean.Parse(request["IsRegisted"]);
			if((request["AdminName"] ?? "")!= "")
				data.AdminName =request["AdminName"];
			if((request["ContactPhone"] ?? "")!= "")
				data.ContactPhone =request["ContactPhone"];
			if((request["Description"] ?? "")!= "")
				data.Description =request["Description"];
			if((request["PhysicalNodeID"] ?? "")!= "")
			{
				try
				{
					if((request["PhysicalNodeID"] ?? "")!= "")
						data.PhysicalNodeID = new Guid(request["PhysicalNodeID"]);
				}
				catch
				{}
			}
			if((request["ComputerID"] ?? "")!= "")
				data.ComputerID =request["ComputerID"];
		}
	}
}
