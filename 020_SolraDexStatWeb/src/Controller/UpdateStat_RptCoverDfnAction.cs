/*
 * Edits a Stat_RptCoverDfn record keyed by bap_sys_id, forwarding to error when it is missing.
 * action, datasource and dao are put into the context before branching; without actionUpdate the
 * record is loaded for the first view, with it the posted form is parsed and saved.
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
	public class UpdateStat_RptCoverDfnAction : Action
	{ 

		public UpdateStat_RptCoverDfnAction() : base()
		{
		}
		
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			// 封装变量定义

			string bap_sys_id = request["bap_sys_id"] ;
			if( ( bap_sys_id + "" ) == "" )
				return mapping.FindForward( "error" );
			
			form.Ctx.Put("action", "actionUpdate");
			form.Ctx.Put("datasource", new DataSource() );

			Stat_RptCoverDfnDAO dao = new Stat_RptCoverDfnDAO( );
			form.Ctx.Put("dao",  dao );

			// The actionUpdate request value marks the submit; its absence means the edit page is
			// being opened, so the record is only read.
			if( request["actionUpdate"] == null )
			{
                Stat_RptCoverDfn obj = dao.GetStat_RptCoverDfn( bap_sys_id );
				form.Ctx.Put("object", obj );
				return mapping.FindForward( "first" );
			}
			else
			{
                Stat_RptCoverDfnForm myform = form as Stat_RptCoverDfnForm;
                //form对象赋取新修改后值给对象Stat_RptCoverDfn
				myform.ParseRequest( request );
				dao.Update( myform.Data, bap_sys_id );

				return mapping.FindForward( "success" );
			}
		}	
	}
}
