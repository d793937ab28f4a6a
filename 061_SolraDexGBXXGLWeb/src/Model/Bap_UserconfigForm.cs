/*
 * Maps a user-config row, made of two Guid ids plus key and value text, from request fields onto a
 * Bap_Userconfig object.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Model
{
	/// <summary>
	/// Bap_UserconfigForm 的摘要说明。
	/// </summary>
	public class Bap_UserconfigForm : ActionForm
	{
		private SolraDex.GBXXGL.Data.Bap_Userconfig data = new SolraDex.GBXXGL.Data.Bap_Userconfig();

		public Bap_UserconfigForm()
		{
		}

		public SolraDex.GBXXGL.Data.Bap_Userconfig Data
		{
			set{data = value;}
			get{return data;}
		}

		public override void ParseRequest(HttpRequest request)
		{
			// Both Guid fields tolerate bad input: new Guid throws FormatException on text like
			// "abc", the empty catch drops it, and the field stays unchanged.
			if((request["UserConfigID"] ?? "")!= "")
			{
				try
				{
					if((request["UserConfigID"] ?? "")!= "")
						data.UserConfigID = new Guid(request["UserConfigID"]);
				}
				catch
				{}
			}
			if((request["Userid"] ?? "")!= "")
			{
				try
				{
					if((request["Userid"] ?? "")!= "")
						data.Userid = new Guid(request["Userid"]);
				}
				catch
				{}
			}
			if((request["ConfigKey"] ?? "")!= "")
				data.ConfigKey =request["ConfigKey"];
			// ConfigValue is stored as raw text, and an empty value leaves the existing one in
			// place.
			if((request["ConfigValue"] ?? "")!= "")
				data.ConfigValue =request["ConfigValue"];
		}
	}
}
