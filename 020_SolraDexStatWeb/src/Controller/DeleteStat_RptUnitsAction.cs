/*
 * Deletes Stat_RptUnits records named by the bap_sys_id request value, forwarding to error when it
 * is absent or empty and to success otherwise; ParentUid is echoed into the context as Uid, the
 * key ListStat_RptUnitsAction reads its parent level from.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Controller
{
	public class DeleteStat_RptUnitsAction : Action
	{ 
		public DeleteStat_RptUnitsAction() : base()
		{
		}
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			// 封装变量定义
			string ls_uid=request["ParentUid"];
			form.Ctx.Put("Uid", ls_uid);

            //--------------------自动生成----------
			string ls_bap_sys_id = request["bap_sys_id"] ;
			if( ( ls_bap_sys_id + "" ) == "" )
			return mapping.FindForward( "error" );
			Stat_RptUnitsDAO dao = new Stat_RptUnitsDAO( );
			// A comma after the first character, as in "a,b", sends the whole string to
			// DeleteArray; "a" or ",a" (comma at index 0) goes to Delete unchanged.
			if( ls_bap_sys_id.IndexOf(",") > 0)
				dao.DeleteArray(ls_bap_sys_id);
			else
			    dao.Delete( ls_bap_sys_id );	
		    //--------------------结束----------

			return mapping.FindForward( "success" );
		}
	}
}
