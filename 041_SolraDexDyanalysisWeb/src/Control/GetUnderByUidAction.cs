/*
 * Lists the direct children of a unit in stat_rptGrpUnits_hiber and returns them as repeated
 * "&p_uunder=" parameters in "parturl". A unit with no children gets one freshly generated Guid,
 * so the parameter is never left out.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyanalysis.Data;
using System.Data;
/*获取本unit的下属unit的id*/
namespace SolraDex.Dyanalysis.Web.Control {
	/// <summary>
	/// 根据Uid获取下属的Uid
	/// </summary>
	public class GetUnderByUidAction : SolraDex.ezWeb.Controller.Action {

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
			String uid=request["uid"].ToString();
			String callBackStr="";
			// Only direct children are returned; deeper descendants are not followed.
			DataTable dt=DataSource.ExecuteQuery("select dmcod from stat_rptGrpUnits_hiber where dmparentcod ='"+uid.Replace("'","''")+"'");
			if (dt.Rows.Count>0) {
				for (int i=0;i<dt.Rows.Count;i++) {
					callBackStr+="&p_uunder="+dt.Rows[i].ItemArray[0].ToString();
				}
			}else {
				callBackStr="&p_uunder="+Guid.NewGuid().ToString();
			}
			form.Ctx.Put("parturl",callBackStr);
			return mapping.FindForward("success");
		}
	}
}
