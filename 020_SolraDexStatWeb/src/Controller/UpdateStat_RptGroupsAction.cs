/*
 * Edits a Stat_RptGroups record keyed by bap_sys_id, carrying the cid request value through into
 * the context. Without actionUpdate the record is loaded and the first view shown; with it the
 * posted form is parsed and saved, then success is forwarded. A missing id forwards to error.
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
	public class UpdateStat_RptGroupsAction : Action
	{ 

		public UpdateStat_RptGroupsAction() : base()
		{
		}
		
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			string cid="";
            //--------------------自动生成----------
            if (request["cid"] != null)
            {
                cid = request["cid"].ToString();
            }
            // cid is stored before the id check, so it is in the context even on the error forward
            // and the view can return to the same filtered list.
            form.Ctx.Put("cid", cid);
            //--------------------结束----------

			string bap_sys_id = request["bap_sys_id"] ;
			if( ( bap_sys_id + "" ) == "" )
				return mapping.FindForward( "error" );
			
			form.Ctx.Put("action", "actionUpdate");
			form.Ctx.Put("datasource", new DataSource() );

			Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO( );
			form.Ctx.Put("dao",  dao );

			if( request["actionUpdate"] == null )
			{
                Stat_RptGroups obj = dao.GetStat_RptGroups( bap_sys_id );
				form.Ctx.Put("object", obj );
				return mapping.FindForward( "first" );
			}
			else
			{
                Stat_RptGroupsForm myform = form as Stat_RptGroupsForm;
                //form对象赋取新修改后值给对象Stat_RptGroups
				myform.ParseRequest( request );
				dao.Update( myform.Data, bap_sys_id );

				return mapping.FindForward( "success" );
			}
		}	
	}
}
