/*
 * Fills a JB03 code record from request fields like the other code-table forms. The difference is
 * that YesPrv and Attribute get fixed values when the request leaves them out.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// JB03Form 的摘要说明。
	/// </summary>
	public class JB03Form : ActionForm
	{
		private SolraDex.GBXXGL.Data.JB03 data = new SolraDex.GBXXGL.Data.JB03();

		public JB03Form()
		{
		}

		public SolraDex.GBXXGL.Data.JB03 Data
		{
			set{data = value;}
			get{return data;}
		}

		public override void ParseRequest(HttpRequest request)
		{
			if((request["Dmcod"] ?? "")!= "")
				data.Dmcod =request["Dmcod"];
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
			if((request["DmGrp"] ?? "")!= "")
				data.DmGrp =request["DmGrp"];
			if((request["DmCpt"] ?? "")!= "")
				data.DmCpt =request["DmCpt"];
			if((request["DmLevCod"] ?? "")!= "")
				data.DmLevCod =request["DmLevCod"];
			if((request["DmAbr1"] ?? "")!= "")
				data.DmAbr1 =request["DmAbr1"];
			if((request["DmAbr1"] ?? "")!= "")
				data.DmAbr2 =request["DmAbr1"];
			if((request["DmAbr1"] ?? "")!= "")
				data.InpAbr =request["DmAbr1"];
			if((request["DmHnd"] ?? "")!= "")
				data.DmHnd =request["DmHnd"];
			if ((request["InpFrq"] ?? "") != "")
				data.InpFrq = int.Parse(request["InpFrq"]);
			// A missing or empty YesPrv is set to 1 instead of keeping the record's prior value,
			// so every parse ends with YesPrv assigned.
			if ((request["YesPrv"] ?? "") != "")
				data.YesPrv = int.Parse(request["YesPrv"]);
			else
				data.YesPrv = 1;
			// Attribute likewise falls back to 7. A supplied value still wins: Attribute=3 stores
			// 3, and non-numeric text throws.
			if ((request["Attribute"] ?? "") != "")
				data.Attribute = int.Parse(request["Attribute"]);
			else
				data.Attribute = 7;			
			if((request["IsCanUse"] ?? "")!= "")
				if((request["IsCanUse"] ?? "")!= "")
					data.IsCanUse =Boolean.Parse(request["IsCanUse"]);
		}
	}
}
