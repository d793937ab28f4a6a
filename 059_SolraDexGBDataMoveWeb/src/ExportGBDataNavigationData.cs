/*
 * Fills the export navigation page with infoset lists for groups A and B, both fetched with the
 * argument "1011", plus an empty group D list, then forwards to "success".
 */
using SolraDex.GBDataMove.Web;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.GBDataMove.Web
{
	class ExportGBDataNavigationData : SolraDex.ezWeb.Controller.Action
	{		
		public override ActionForward Execute(HttpRequest request,
			HttpResponse response,
			ActionForm form,
			ActionMapping mapping)
		{
			//取得人员信息集
			string tblcodA = InfsetDefineDao.GetAllInfsets("A","1011");
			//取得职位信息集
			string tblcodB = InfsetDefineDao.GetAllInfsets("B","1011");
			//干部档案又没有单位信息集
			string tblcodD = "";
			form.Ctx.Put("tblcodA",tblcodA);
			form.Ctx.Put("tblcodB",tblcodB);
			// Put as an empty string so the view still finds the key.
			form.Ctx.Put("tblcodD",tblcodD);
			return mapping.FindForward("success");
		}
	}
}
