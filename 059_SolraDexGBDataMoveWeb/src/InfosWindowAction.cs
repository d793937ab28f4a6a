/*
 * Loads the infoset list for the requested grpcod and system id into the context for a selection
 * window. The system id comes from the SystemID request value, or else from the SYSTEM_ID session
 * value. Any posted item ids are passed through, and the action forwards to the name in the
 * forward parameter, or "success" when that is blank.
 */
using System; 
using System.Data; 
using System.Data.SqlClient;   
using SolraDex.GBDataMove.Web;
using SolraDex.GBXXGL.Web;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBDataMove.Web
{
	/// <summary>
	/// 信息集选择窗口
	/// </summary>
	internal class InfosWindowAction : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request,
			HttpResponse response,
			ActionForm form,
			ActionMapping mapping)
		{
			string forwardInfo = request["forward"] ?? "";
			if (forwardInfo == "")
			{
				forwardInfo = "success";
			}
			string systemID = "";
			if(request["SystemID"] != null && request["SystemID"]!= "")
			{
				systemID = request["SystemID"];
			}
			else
			{
				systemID = Convert.ToString(HttpContext.Current.Session["SYSTEM_ID"]);				
			}

			string ids = request["ids"] ?? "";	//信息项ID

			// ids is never null after the ?? above, so only emptiness matters; empty ids leave
			// infoIds unset.
			if(ids != null && ids != "")
			{
				form.Ctx.Put("infoIds",ids);
			}
			
			string grpcod = request["grpcod"] ?? "";
			DataTable infoTbl=SolraDex.DataMove.Data.InfsetDefineDao.GetInfSets(grpcod, systemID);	
			form.Ctx.Put("infoTbl",infoTbl);
			form.Ctx.Put("grpcod",grpcod);
			return mapping.FindForward(forwardInfo);
		}
	}
}
