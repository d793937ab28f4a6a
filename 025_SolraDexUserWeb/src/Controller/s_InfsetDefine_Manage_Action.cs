/*
 * Shows and saves a role's field-group rights for one system. It needs a BAP_USER in session
 * "User", else it forwards to "error". Group definitions from GetRoot go to "all", and with an id
 * the role's current rights string goes to "HidenData". When any group or function key is posted,
 * the comma lists are saved through Save_Role_FieldsDefine. The result goes to "flag_seccess", and
 * "all" and "HidenData" are reloaded so the page shows the state after saving.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web.SessionState;
using System.Web;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// s_InfsetDefine_Manage_Action 的摘要说明。
	/// </summary>
	internal class s_InfsetDefine_Manage_Action :Action
	{
		public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			HttpSessionState session = System.Web.HttpContext.Current.Session;
			BAP_USER user = session["User"] as BAP_USER;
			if(user == null)
				return mapping.FindForward("error");
			string sysid ="0";
			if(request["systemid"]!=null)
			{
				sysid = request["systemid"].ToString();
			}
			form.Ctx.Put("systemid",sysid); 
			IList list = GetRoot(sysid);
			form.Ctx.Put("all",list);
			if(request["id"]!=null)
			{
					string str = new s_FieldsDefineDao().GetTblDefine_Role_R(request["id"].ToString(),sysid);
					form.Ctx.Put("HidenData",str);		
				list = new ArrayList();
			}
			// Only these four keys start a save; the queryfuncion_true and queryfuncion_false
			// lists are read only when one of them is also present.
			if(request["group_false"]!=null || request["group_true"]!=null||request["function_true"]!=null||request["function_false"]!=null)
			{
				string[] group_true = null;
				if(request["group_true"]!=null)
				{
					group_true = request["group_true"].ToString().Split(',');
				}
				string[] queryfuncion_false = null;
				if(request["queryfuncion_false"]!=null)
				{
					queryfuncion_false = request["queryfuncion_false"].ToString().Split(',');
				}
				string[] function_true = null;
				if(request["queryfuncion_true"]!=null)
				{
					// Here function_true holds queryfuncion_true, while the variable function
					// below holds function_true; the argument order at the save call depends on
					// this.
					function_true = request["queryfuncion_true"].ToString().Split(',');
				}
				string[]group_false = null;
				if(request["group_false"]!=null)
				{
					group_false = request["group_false"].ToString().Split(',');
				}
				string[] function = null;
				if(request["function_true"]!=null)
				{
					function = request["function_true"].ToString().Split(',');
				}
				string[] function_false = null;
				if(request["function_false"]!=null)
				{
					function_false = request["function_false"].ToString().Split(',');
				}
				// The save needs id, because a missing id throws at ToString.
				bool flag = new s_FieldsDefineDao().Save_Role_FieldsDefine(group_true,group_false,function,function_false,function_true,queryfuncion_false,request["id"].ToString(),sysid);
				form.Ctx.Put("flag_seccess",flag);
				list = GetRoot(sysid);
				form.Ctx.Put("all",list);
				string str = new s_FieldsDefineDao().GetTblDefine_Role_R(request["id"].ToString(),sysid);
				form.Ctx.Put("HidenData",str);
			}
			return mapping.FindForward("success");
		}
		/// <summary>
		/// Turns each GroupDefine row into an s_GroupDefine, stamping it with the given system ID.
		/// </summary>
		private IList GetRoot(string systemid)
		{
			IList list = new ArrayList();
			DataTable dt = new s_FieldsDefineDao().GetGroupDefine(systemid);
			s_GroupDefine group;
			for(int i = 0;i < dt.Rows.Count; i++)
			{
				group = new s_GroupDefine();
				group.GrpCod = dt.Rows[i]["GrpCod"].ToString();
				group.GroupDsc = dt.Rows[i]["GroupDsc"].ToString();
				group.Systemid =systemid;
				list.Add(group);
			}
			return list;
		}
	}
}
