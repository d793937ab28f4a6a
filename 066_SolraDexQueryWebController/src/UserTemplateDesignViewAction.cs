/*
 * Loads data for the display template design page: the user's own template id for a group code,
 * the chosen template with its columns, and the person-view templates the user may use. Each part
 * goes into the context under its own name, and the action always forwards to success.
 */
namespace SolraDex.Query.Web.Controller
{
	using System;
	using System.Data;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.Query.Data;
	using SolraDex.GBXXGL.Web;
	/// <summary>
	/// 取得查询模板类
	/// </summary>
	public class UserTemplateDesignViewAction:SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			string grpCod		= QueryWebCommon.GetContextValue(request,form,"grpcod");
			string userid		= QueryWebCommon.GetContextValue(request,form,"userid");
			string disid		= QueryWebCommon.GetContextValue(request,form,"disid");
			string sql = "";
			string userdis		= "";
			// Without a userid value, the session USER_ID is used instead.
			userid = userid == "" ? HttpContext.Current.Session["USER_ID"].ToString() : userid;

			if (grpCod != "" && userid != "")
			{
				sql = string.Format("select displayTemplateid from bap_user_grp_displaytemplate_r where userid='{0}' and grpcod='{1}' and systemid ='{2}'", (userid + "").Replace("'", "''"), (grpCod + "").Replace("'", "''"), HttpContext.Current.Session["system_id"].ToString());
                userdis = DataSource.ExecuteScalar(sql) + "";
				// A user with no saved template gets a fresh GUID, so userdis is never empty when
				// grpCod is given.
				userdis = userdis == "" ? System.Guid.NewGuid().ToString() : userdis;
			}
			if(disid!="")
			{
				sql = string.Format("select * from bap_query_display_template where displaytemplateid='{0}'",(disid + "").Replace("'", "''"));
				DataTable dtMain = DataSource.ExecuteQuery(sql);			

				// Columns left-join s_qry_function on columnsource; col2 is tblname.fldname with
				// empty parts when there is no match, e.g. "." when both are null.
				sql="select disc.tblcod,fldcod,datatype,disc.dmgrp,columnsource,columnName,isnull(tblname,'')+'.'+isnull(fldname,'') as col2,isnull(tblname,'') as tblname,isnull(fldname,'') as fldname,link_url,Link_style,link_Event,IsVisible,disc.pindex from bap_query_display_columns disc left join s_qry_function af on disc.columnsource=af.fntName where displaytemplateid='"+(disid + "").Replace("'", "''")+"' order by disc.pindex ";
				DataTable dtColumn = DataSource.ExecuteQuery(sql);
				form.Ctx.Put("dtMain",dtMain);
				form.Ctx.Put("dtColumn",dtColumn);	
			}
			form.Ctx.Put("userdis",userdis);	

			//取得所有查询模板名称和ID
			DataTable dt=null;
			string Disright=UserRight.GetDisplayTemplateRight();
		
			// Only templates that are both allowed by the right subquery and grouped under the
			// type with codevalue ChaXunShiTu_RenYuan are listed.
			string sqlstr1="select bd.* from bap_query_display_template as bd inner join ("+Disright+") as disr on disr.DisplayTemplateID=bd.DisplayTemplateID inner join (select displaytemplateid as displayid from BAP_Query_Display_Template_Group_R grt inner join BAP_CT_QUERY_TEMPLATE_TYPE typet on typet.codeid=grt.groupid where     codevalue='ChaXunShiTu_RenYuan'  ) as tg on tg.displayid=bd.displaytemplateid ";	
			dt=DataSource.ExecuteQuery(sqlstr1);
			form.Ctx.Put("Objectdisplayid",dt);
			return mapping.FindForward("success");
		}
	}
}
