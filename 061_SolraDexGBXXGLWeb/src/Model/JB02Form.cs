/*
 * Fills a JB02 code record from a request. Non-empty text fields are copied; InpFrq, YesPrv and
 * Attribute are parsed as integers, NodeID as a Guid and IsCanUse as a boolean.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// JB02Form 的摘要说明。
	/// </summary>
	public class JB02Form : ActionForm
	{
		private SolraDex.GBXXGL.Data.JB02 data = new SolraDex.GBXXGL.Data.JB02();

		public JB02Form()
		{
		}

		public SolraDex.GBXXGL.Data.JB02 Data
		{
			set{data = value;}
			get{return data;}
		}

		public override void ParseRequest(HttpRequest request)
		{
			if((request["Dmcod"] ?? "")!= "")
				data.Dmcod =request["Dmcod"];
			// NodeID is read second here. A malformed Guid is dropped without error, so parsing
			// continues with DmGrp.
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
			// When absent, these three integer fields keep whatever values the record already
			// held. JB03Form instead supplies defaults for YesPrv and Attribute.
			if ((request["InpFrq"] ?? "") != "")
				data.InpFrq = int.Parse(request["InpFrq"]);
			if ((request["YesPrv"] ?? "") != "")
				data.YesPrv = int.Parse(request["YesPrv"]);
			if ((request["Attribute"] ?? "") != "")
				data.Attribute = int.Parse(request["Attribute"]);
			if((request["IsCanUse"] ?? "")!= "")
				if((request["IsCanUse"] ?? "")!= "")
					data.IsCanUse =Boolean.Parse(request["IsCanUse"]);
		}
	}
}
