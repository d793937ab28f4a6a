/*
 * Copies the B00V, NodeID, Name, JB01Dmcod, JB02Dmcod and Pindex request parameters into the
 * B01Virtual object held in Data. A parameter that is missing or empty leaves its field unchanged.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Model
{
	public class B01VirtualForm : ActionForm
	{
		private B01Virtual data = new B01Virtual();

		public B01VirtualForm()
		{

		}

		public B01Virtual Data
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
            // When B00V is present it must be a well-formed Guid string. Nothing here catches the
            // constructor's exception, unlike the NodeID branch below.
            if ((request["B00V"] ?? "") != "") data.B00V = new Guid(request["B00V"]);
            if ((request["NodeID"]??"") != "") 
            {
                try
                {
                    if ((request["NodeID"] ?? "") != "") data.NodeID = new Guid(request["NodeID"]);
                }
                catch
                {

                }
            }
            if ((request["Name"] ?? "") != "") data.Name = request["Name"];
            if ((request["JB01Dmcod"] ?? "") != "") data.JB01Dmcod = request["JB01Dmcod"];
            if ((request["JB02Dmcod"] ?? "") != "") data.JB02Dmcod = request["JB02Dmcod"];
            // int.Parse throws on text such as "abc" or "1.5". The parameter is read as "Pindex"
            // but stored in PIndex.
            if ((request["Pindex"] ?? "") != "") data.PIndex = int.Parse(request["Pindex"]);
		}
	}
}
