/*
 * Binds an HTTP request onto a B01 data object for the ActionForm pipeline. ParseRequest reads
 * each field by its own name from the request and copies it into the object held in data, which
 * callers then reach through Data. Only keys with a non-empty value are written, so absent or
 * blank fields keep whatever value the object already had.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// B01Form 的摘要说明。
	/// </summary>
	public class B01Form : ActionForm
	{
		/// <summary>
		/// Created together with the form, so ParseRequest always has an object to write into. If a
		/// different object is assigned through Data before parsing, the parse fills that object
		/// instead.
		/// </summary>
		private SolraDex.GBXXGL.Data.B01 data = new SolraDex.GBXXGL.Data.B01();

		public B01Form()
		{
		}

		public SolraDex.GBXXGL.Data.B01 Data
		{
			set{data = value;}
			get{return data;}
		}

		/// <summary>
		/// HttpRequest's indexer looks the name up across the query string, form fields, cookies
		/// and server variables, and yields null when none of them has it. The ?? "" turns that
		/// null into an empty string, so one comparison skips both missing and blank fields.
		/// </summary>
		public override void ParseRequest(HttpRequest request)
		{
			if((request["B00"] ?? "")!= "")
				data.B00 =request["B00"];
			if((request["B0101A"] ?? "")!= "")
				data.B0101A =request["B0101A"];
			if((request["B0101B"] ?? "")!= "")
				data.B0101B =request["B0101B"];
			if((request["B0104"] ?? "")!= "")
				data.B0104 =request["B0104"];
			if((request["B0107"] ?? "")!= "")
				data.B0107 =request["B0107"];
			if((request["B0111"] ?? "")!= "")
				data.B0111 =request["B0111"];
			if((request["B0114"] ?? "")!= "")
				data.B0114 =request["B0114"];
			if((request["B0117"] ?? "")!= "")
				data.B0117 =request["B0117"];
			if((request["B0121"] ?? "")!= "")
				data.B0121 =request["B0121"];
			if((request["B0124"] ?? "")!= "")
				data.B0124 =request["B0124"];
			if((request["B0127"] ?? "")!= "")
				data.B0127 =request["B0127"];
			if((request["B0131"] ?? "")!= "")
				data.B0131 =request["B0131"];
			if((request["B0134"] ?? "")!= "")
				data.B0134 =request["B0134"];
			if((request["B0137"] ?? "")!= "")
				data.B0137 =request["B0137"];
			if((request["B0141"] ?? "")!= "")
				data.B0141 =request["B0141"];
			if((request["B0144A"] ?? "")!= "")
				data.B0144A =request["B0144A"];
			if((request["B0144B"] ?? "")!= "")
				data.B0144B =request["B0144B"];
			if((request["B0147"] ?? "")!= "")
				data.B0147 =request["B0147"];
			if((request["B0151A"] ?? "")!= "")
				data.B0151A =request["B0151A"];
			if((request["B0151B"] ?? "")!= "")
				data.B0151B =request["B0151B"];
			if((request["B0154A"] ?? "")!= "")
				data.B0154A =request["B0154A"];
			if((request["B0154B"] ?? "")!= "")
				data.B0154B =request["B0154B"];
			if((request["B0157A"] ?? "")!= "")
				data.B0157A =request["B0157A"];
			if((request["B0157B"] ?? "")!= "")
				data.B0157B =request["B0157B"];
			if((request["B0161"] ?? "")!= "")
				data.B0161 =request["B0161"];
			// Date fields go through DateTime.Parse under the server's current culture. Text it
			// cannot read throws FormatException out of ParseRequest, and every field assigned
			// above this point stays written.
			if((request["B0164"] ?? "")!= "")
				if((request["B0164"] ?? "")!= "")
					data.B0164 =DateTime.Parse(request["B0164"]);
			if((request["B0167"] ?? "")!= "")
				data.B0167 =request["B0167"];
			if((request["B0171A"] ?? "")!= "")
				data.B0171A =request["B0171A"];
			if((request["B0171B"] ?? "")!= "")
				data.B0171B =request["B0171B"];
			if((request["B0174"] ?? "")!= "")
				data.B0174 =request["B0174"];
			if((request["B0177"] ?? "")!= "")
				data.B0177 =request["B0177"];
			if((request["B0181"] ?? "")!= "")
				if((request["B0181"] ?? "")!= "")
					data.B0181 =DateTime.Parse(request["B0181"]);
			if((request["B0184"] ?? "")!= "")
				data.B0184 =request["B0184"];
			if((request["B0187A"] ?? "")!= "")
				data.B0187A =request["B0187A"];
			if((request["B0187B"] ?? "")!= "")
				data.B0187B =request["B0187B"];
			if((request["B0188A"] ?? "")!= "")
				data.B0188A =request["B0188A"];
			if((request["B0188B"] ?? "")!= "")
				data.B0188B =request["B0188B"];
			if((request["B0190"] ?? "")!= "")
				data.B0190 =request["B0190"];
			// These four counters use int.Parse, so "12" becomes 12. Text such as "12.5", or a
			// number beyond int.MaxValue, throws FormatException or OverflowException and stops
			// the parse at this field.
			if ((request["B0191"] ?? "") != "")
				data.B0191 = int.Parse(request["B0191"]);
			if ((request["B0192"] ?? "") != "")
				data.B0192 = int.Parse(request["B0192"]);
			if ((request["B0193"] ?? "") != "")
				data.B0193 = int.Parse(request["B0193"]);
			if ((request["B0194"] ?? "") != "")
				data.B0194 = int.Parse(request["B0194"]);
			if((request["B0195"] ?? "")!= "")
				data.B0195 =request["B0195"];
			if((request["B0196"] ?? "")!= "")
				data.B0196 =request["B0196"];
			if((request["B01PY"] ?? "")!= "")
				data.B01PY =request["B01PY"];
			if((request["T0100"] ?? "")!= "")
				data.T0100 =request["T0100"];
			if((request["T0100A"] ?? "")!= "")
				data.T0100A =request["T0100A"];
			if((request["T0157B"] ?? "")!= "")
				data.T0157B =request["T0157B"];
			if((request["B01P01"] ?? "")!= "")
				data.B01P01 =request["B01P01"];
			// CP0188 and CP89 are also integer fields and fail the same way on non-numeric input.
			if((request["CP0188"] ?? "") != "")
				data.CP0188 = int.Parse(request["CP0188"]);
			if ((request["CP89"] ?? "") != "")
				data.CP89 = int.Parse(request["CP89"]);
			if((request["BJJXB0101"] ?? "")!= "")
				data.BJJXB0101 =request["BJJXB0101"];
		}
	}
}
