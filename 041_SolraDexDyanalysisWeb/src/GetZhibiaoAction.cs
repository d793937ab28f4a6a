/*
 * Runs the Analysis_GetData_From_StatRptData stored procedure for the requested system and node.
 * It then sets the "complete" marker in the form context before forwarding to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyanalysis.Data;

namespace SolraDex.Dyanalysis.Web {
	/// <summary>
	/// 获取、计算报表数据
	/// </summary>
	public class GetZhibiaoAction : SolraDex.ezWeb.Controller.Action {

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
			string nodeId;
			nodeId=request["nodeID"];
			string systemId;
			systemId=request["systemID"];
			// A missing nodeID or systemID escapes to null, which concatenates as an empty quoted
			// argument.
			DataSource.ExecuteNonQuery("execute  Analysis_GetData_From_StatRptData '"+EscapeSql(systemId)+"','"+EscapeSql(nodeId)+"'");
			
			form.Ctx.Put("complete","complete");

			return mapping.FindForward("success");
		}

		private static string EscapeSql(string value) {
			return value==null?null:value.Replace("'","''");
		}
	}
}
