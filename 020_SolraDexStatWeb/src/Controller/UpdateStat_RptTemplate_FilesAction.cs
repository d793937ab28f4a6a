/*
 * Edits a Stat_RptTemplate_Files record keyed by bap_sys_id, forwarding to error when it is
 * missing. Without actionUpdate the record is loaded for the first view; with it the request is
 * parsed into a Stat_RptTemplate_FilesForm and Update writes its Data.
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
	public class UpdateStat_RptTemplate_FilesAction : Action
	{ 

		public UpdateStat_RptTemplate_FilesAction() : base()
		{
		}
		
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			// 封装变量定义

			string bap_sys_id = request["bap_sys_id"] ;
			if( ( bap_sys_id + "" ) == "" )
				return mapping.FindForward( "error" );
			
			form.Ctx.Put("action", "actionUpdate");
			// A fresh DataSource is placed in the context on every request, before the branch, so
			// both views can reach it.
			form.Ctx.Put("datasource", new DataSource() );

			Stat_RptTemplate_FilesDAO dao = new Stat_RptTemplate_FilesDAO( );
			form.Ctx.Put("dao",  dao );

			if( request["actionUpdate"] == null )
			{
                Stat_RptTemplate_Files obj = dao.GetStat_RptTemplate_Files( bap_sys_id );
				form.Ctx.Put("object", obj );
				return mapping.FindForward( "first" );
			}
			else
			{
                Stat_RptTemplate_FilesForm myform = form as Stat_RptTemplate_FilesForm;
                //form对象赋取新修改后值给对象Stat_RptTemplate_Files
				myform.ParseRequest( request );
				dao.Update( myform.Data, bap_sys_id );

				return mapping.FindForward( "success" );
			}
		}	
	}
}
