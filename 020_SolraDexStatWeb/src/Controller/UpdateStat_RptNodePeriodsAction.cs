/*
 * Edits a Stat_RptNodePeriods record keyed by bap_sys_id. On the first request it also reads every
 * row of JB_SystemID into a list of SystemIDclass objects for the view, then loads the record and
 * forwards to first. On submit the posted form is parsed and saved and success is forwarded; a
 * missing id forwards to error.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;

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
	public class UpdateStat_RptNodePeriodsAction : Action
	{ 

		public UpdateStat_RptNodePeriodsAction() : base()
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

			Stat_RptNodePeriodsDAO dao = new Stat_RptNodePeriodsDAO( );
			form.Ctx.Put("dao",  dao );

			if( request["actionUpdate"] == null )
			{
                string sql = "select SystemID,SystemName from JB_SystemID";
                DataTable dt = DataSource.ExecuteQuery(sql);
                ArrayList list = new ArrayList();
                foreach (DataRow dr in dt.Rows)
                {
                    SystemIDclass SystemIDobj = new SystemIDclass();
                    // Column order follows the select: index 0 is SystemID, parsed as int and
                    // throwing on non-numeric text, index 1 is SystemName.
                    SystemIDobj.SystemID = int.Parse(dr[0].ToString());
                    SystemIDobj.SystemName = dr[1].ToString();
                    list.Add(SystemIDobj);
                }
                form.Ctx.Put("SystemIDList", list);
                
				// The system list is only built on the first request; the submit branch never puts
				// SystemIDList into the context.
				Stat_RptNodePeriods obj = dao.GetStat_RptNodePeriods( bap_sys_id );
				form.Ctx.Put("object", obj );
				return mapping.FindForward( "first" );
			}
			else
			{
                Stat_RptNodePeriodsForm myform = form as Stat_RptNodePeriodsForm;
                //form对象赋取新修改后值给对象Stat_RptNodePeriods
				myform.ParseRequest( request );
				dao.Update( myform.Data, bap_sys_id );

				return mapping.FindForward( "success" );
			}
		}	
	}
}
