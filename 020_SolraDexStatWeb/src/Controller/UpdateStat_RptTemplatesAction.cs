/*
 * Edits a Stat_RptTemplates record keyed by bap_sys_id and keeps the gid request value in the
 * context. The first request loads the record and forwards to first; the submit, marked by
 * actionUpdate, parses the posted form, updates the record and forwards to success. A missing id
 * forwards to error.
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
	public class UpdateStat_RptTemplatesAction : Action
	{ 

		public UpdateStat_RptTemplatesAction() : base()
		{
		}
		
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			string gid="";
            //--------------------自动生成----------
            if (request["gid"] != null)
            {
                gid = request["gid"].ToString();
            }
            // gid is put into the context before the bap_sys_id check, so it is present on every
            // forward, including error, and an absent value becomes "".
            form.Ctx.Put("gid", gid);
            //--------------------结束----------

			string bap_sys_id = request["bap_sys_id"] ;
			if( ( bap_sys_id + "" ) == "" )
				return mapping.FindForward( "error" );
			
			form.Ctx.Put("action", "actionUpdate");
			form.Ctx.Put("datasource", new DataSource() );

			Stat_RptTemplatesDAO dao = new Stat_RptTemplatesDAO( );
			form.Ctx.Put("dao",  dao );

			if( request["actionUpdate"] == null )
			{
                Stat_RptTemplates obj = dao.GetStat_RptTemplates( bap_sys_id );
                form.Ctx.Put("object", obj);
                    
				return mapping.FindForward( "first" );
			}
			else
			{
                // The mapping must supply a Stat_RptTemplatesForm, or the as cast yields null and
                // ParseRequest throws.
                Stat_RptTemplatesForm myform = form as Stat_RptTemplatesForm;
                //form对象赋取新修改后值给对象Stat_RptTemplates
				myform.ParseRequest( request );
				dao.Update( myform.Data, bap_sys_id );

				return mapping.FindForward( "success" );
			}
		}	
	}
}
