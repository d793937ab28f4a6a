/*
 * Reads the three link fields between a BJ015 code and a Zb910 node from the request into a
 * BJ015_ZB910 object.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// BJ015_ZB910Form 的摘要说明。
	/// </summary>
	public class BJ015_ZB910Form : ActionForm
	{
		private SolraDex.GBXXGL.Data.BJ015_ZB910 data = new SolraDex.GBXXGL.Data.BJ015_ZB910();

		public BJ015_ZB910Form()
		{
		}

		public SolraDex.GBXXGL.Data.BJ015_ZB910 Data
		{
			set{data = value;}
			get{return data;}
		}

		public override void ParseRequest(HttpRequest request)
		{
			if((request["BJ015Dmcod"] ?? "")!= "")
				data.BJ015Dmcod =request["BJ015Dmcod"];
			// Guid parse failures are discarded, so a malformed node id leaves Zb910NodeID at its
			// prior value and parsing goes on.
			if((request["Zb910NodeID"] ?? "")!= "")
			{
				try
				{
					if((request["Zb910NodeID"] ?? "")!= "")
						data.Zb910NodeID = new Guid(request["Zb910NodeID"]);
				}
				catch
				{}
			}
			if((request["Zb910Dmcod"] ?? "")!= "")
				data.Zb910Dmcod =request["Zb910Dmcod"];
		}
	}
}
