/*
 * Edits a Stat_RptCoverPos record keyed by bap_sys_id. The first request, lacking actionUpdate,
 * loads the record into the context and forwards to first; the submit parses the request into the
 * Stat_RptCoverPosForm and passes its Data to Update, then forwards to success.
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
using SolraDex.Stat.Web.Model;

namespace SolraDex.Stat.Web.Controller
{
	public class UpdateStat_RptCoverPosAction : Action
	{ 

		public UpdateStat_RptCoverPosAction() : base()
		{
		}
		
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			// 封装变量定义

			string bap_sys_id = request["bap_sys_id"] ;
			// null + "" is "", so both an absent and an empty bap_sys_id forward to error before
			// any DAO is created.
			if( ( bap_sys_id + "" ) == "" )
				return mapping.FindForward( "error" );
			
			form.Ctx.Put("action", "actionUpdate");
			form.Ctx.Put("datasource", new DataSource() );

			Stat_RptCoverPosDAO dao = new Stat_RptCoverPosDAO( );
			form.Ctx.Put("dao",  dao );

			if( request["actionUpdate"] == null )
			{
                Stat_RptCoverPos obj = dao.GetStat_RptCoverPos( bap_sys_id );
				form.Ctx.Put("object", obj );
				return mapping.FindForward( "first" );
			}
			else
			{
                Stat_RptCoverPosForm myform = form as Stat_RptCoverPosForm;
                //form对象赋取新修改后值给对象Stat_RptCoverPos
				myform.ParseRequest( request );
				dao.Update( myform.Data, bap_sys_id );

				return mapping.FindForward( "success" );
			}
		}	
	}
}
