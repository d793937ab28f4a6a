/*
 * Fills a BJ015 code-table record from request fields. Each non-empty value is copied over the
 * value already held in data: text fields as given, and InpFrq and Attribute through int.Parse,
 * which throws on non-numeric text.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// BJ015Form 的摘要说明。
	/// </summary>
	public class BJ015Form : ActionForm
	{
		private SolraDex.GBXXGL.Data.BJ015 data = new SolraDex.GBXXGL.Data.BJ015();

		public BJ015Form()
		{
		}

		public SolraDex.GBXXGL.Data.BJ015 Data
		{
			set{data = value;}
			get{return data;}
		}

		public override void ParseRequest(HttpRequest request)
		{
			if((request["Dmcod"] ?? "")!= "")
				data.Dmcod =request["Dmcod"];
			if((request["DmGrp"] ?? "")!= "")
				data.DmGrp =request["DmGrp"];
			if((request["DmCpt"] ?? "")!= "")
				data.DmCpt =request["DmCpt"];
			if((request["DmLevCod"] ?? "")!= "")
				data.DmLevCod =request["DmLevCod"];
			if((request["DmAbr1"] ?? "")!= "")
				data.DmAbr1 =request["DmAbr1"];
			if((request["DmAbr2"] ?? "")!= "")
				data.DmAbr2 =request["DmAbr2"];
			if((request["InpAbr"] ?? "")!= "")
				data.InpAbr =request["InpAbr"];
			if((request["DmHnd"] ?? "")!= "")
				data.DmHnd =request["DmHnd"];
			if ((request["InpFrq"] ?? "") != "")
				data.InpFrq = int.Parse(request["InpFrq"]);
			if ((request["Attribute"] ?? "") != "")
				data.Attribute = int.Parse(request["Attribute"]);
			if((request["KP0108"] ?? "")!= "")
				data.KP0108 =request["KP0108"];
			// Boolean.Parse accepts only "True" or "False", in any letter case and with
			// surrounding spaces. A checkbox value such as "on" or "1" throws FormatException.
			if((request["IsCanUse"] ?? "")!= "")
				if((request["IsCanUse"] ?? "")!= "")
					data.IsCanUse =Boolean.Parse(request["IsCanUse"]);
		}
	}
}
