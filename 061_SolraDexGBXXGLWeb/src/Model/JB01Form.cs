/*
 * Fills a JB01 code record from a request. Text fields are copied; InpFrq and Attribute are parsed
 * as integers and throw on bad text; NodeID is parsed as a Guid with failures ignored; IsCanUse
 * goes through Boolean.Parse.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// JB01Form 的摘要说明。
	/// </summary>
	public class JB01Form : ActionForm
	{
		private SolraDex.GBXXGL.Data.JB01 data = new SolraDex.GBXXGL.Data.JB01();

		public JB01Form()
		{
		}

		public SolraDex.GBXXGL.Data.JB01 Data
		{
			set{data = value;}
			get{return data;}
		}

		/// <summary>
		/// Fields are handled in order, so an exception from a numeric or boolean parse leaves the
		/// earlier fields written and the later ones untouched.
		/// </summary>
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
			// An invalid NodeID is silently skipped by the empty catch.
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
			if((request["IsCanUse"] ?? "")!= "")
				if((request["IsCanUse"] ?? "")!= "")
					data.IsCanUse =Boolean.Parse(request["IsCanUse"]);
		}
	}
}
