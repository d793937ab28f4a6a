/*
 * Copies code-table fields (Dmcod, DmGrp, DmCpt and the others below) from request parameters into
 * the JB004 object held in Data. A field is written only when its parameter is present and
 * non-empty.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Model
{
	public class JB004Form : ActionForm
	{
		private JB004 data = new JB004();

		public JB004Form()
		{

		}

		public JB004 Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		public override void ParseRequest(HttpRequest request)
		{
            if ((request["Dmcod"] ?? "") != "") data.Dmcod = request["Dmcod"];
            if ((request["DmGrp"] ?? "") != "") data.DmGrp = request["DmGrp"];
            if ((request["DmCpt"] ?? "") != "") data.DmCpt = request["DmCpt"];
            if ((request["DmLevCod"] ?? "") != "") data.DmLevCod = request["DmLevCod"];
            if ((request["DmAbr1"] ?? "") != "") data.DmAbr1 = request["DmAbr1"];
            // DmAbr2 and InpAbr are both filled from the DmAbr1 parameter, the same as DmAbr1
            // itself.
            if ((request["DmAbr1"] ?? "") != "") data.DmAbr2 = request["DmAbr1"];
            if ((request["DmAbr1"] ?? "") != "") data.InpAbr = request["DmAbr1"];
            if ((request["DmHnd"] ?? "") != "") data.DmHnd = request["DmHnd"];
            // InpFrq, YesPrv and Attribute go through int.Parse with no guard, so a non-integer
            // value such as "x" throws out of ParseRequest.
            if ((request["InpFrq"] ?? "") != "") data.InpFrq = int.Parse(request["InpFrq"]);
            if ((request["YesPrv"] ?? "") != "") data.YesPrv = int.Parse(request["YesPrv"]);
            if ((request["Attribute"] ?? "") != "") data.Attribute = int.Parse(request["Attribute"]);
            // Boolean.Parse accepts only "True" or "False" (any case, with surrounding spaces
            // allowed). A value like "1" or "on" throws FormatException.
            if ((request["IsCanUse"] ?? "") != "") 
                if ((request["IsCanUse"] ?? "") != "") data.IsCanUse = Boolean.Parse(request["IsCanUse"]);
		}
	}
}
