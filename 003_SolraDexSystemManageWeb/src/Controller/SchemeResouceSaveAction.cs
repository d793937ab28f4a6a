/*
 * Replaces the resources bound to a node and point. When both ids are non-empty it deletes every
 * existing link, adds the links given in the "list" parameter, and forwards to "success". If
 * either id is missing it forwards to "error" and nothing changes.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.SystemManage.Data;

namespace SolraDex.SystemManage.Web.Controller
{
	/// <summary>
	/// SchemeResouceSaveAction 的摘要说明。
	/// </summary>
	/// 
	/// <para>名称:SchemeResouceSaveAction</para>
	///

	class SchemeResouceSaveAction: Action
	{
	    
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

			string checkorder = request["list"];
			string nodeid = request["nodeid"];
			string pointid = request["pointid"];


			if( nodeid != null && nodeid != "" && pointid != null && pointid != "" )
			{
				SchemePointData ss = new SchemePointData();
				ss.DeleteRes(nodeid ,pointid);
				// An empty or absent list still runs the delete above, so submitting nothing
				// clears all links for the node and point.
				if(checkorder != null && checkorder != "")
				{
				    ss.AddNodeRes(nodeid,pointid ,checkorder);
				}
				return mapping.FindForward("success");
			}
			return mapping.FindForward("error");
		}
	}
}
