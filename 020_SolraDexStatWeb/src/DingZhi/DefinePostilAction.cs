/*
 * Passes the coordinates for a note-definition form straight through. The curTid, col, row and
 * sheet request values go into the context unchanged under tid, col, row and sheet, and are null
 * when absent; the action then forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// 定义说明Action。
	/// </summary>
	class DefinePostilAction : SolraDex.ezWeb.Controller.Action
	{
		public DefinePostilAction()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//得到域上下文对象
			IContext context = form.Ctx;
			// The request key curTid is stored in the context under the shorter name tid.
			string tid = request["curTid"];
			context.Put("tid", tid);
			string col = request["col"];
			context.Put("col", col);
			string row = request["row"];
			context.Put("row", row);
			string sheet = request["sheet"];
			context.Put("sheet", sheet);
			return mapping.FindForward("success");
		}
	}
}
