/*
 * Copies the A00, NodeID and Dmcod request parameters into the A01_JB03_R object held in Data.
 * ParseRequest overrides the ActionForm hook, and a parameter that is missing or empty leaves its
 * field as it was after construction or after a Data assignment.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Model
{
	public class A01_JB03_RForm : ActionForm
	{
		private A01_JB03_R data = new A01_JB03_R();

		public A01_JB03_RForm()
		{

		}

		public A01_JB03_R Data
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
            if ((request["A00"] ?? "") != "") 
            {
                // The Guid constructor throws on a malformed string, and the empty catch swallows
                // it, so a bad A00 leaves data.A00 unchanged instead of failing the request.
                try
                {
                    if ((request["A00"] ?? "") != "") data.A00 = new Guid(request["A00"]);
                }
                catch
                {

                }
            }
            if ((request["NodeID"] ?? "") != "") 
            {
                try
                {
                    if ((request["NodeID"] ?? "") != "") data.NodeID = new Guid(request["NodeID"]);
                }
                catch
                {

                }
            }
            if ((request["Dmcod"] ?? "") != "") data.Dmcod = request["Dmcod"];
		}
	}
}
