/*
 * Loads the rights of one role under one parent for the tree view. It reads parentid, id (the
 * role), state and systemid, with systemid defaulting to "0". When parentid is set, it maps field
 * definitions into s_FieldsDefine objects under "nodes" and query functions into s_Qry_Function
 * objects under "queryfuncions". The request's state is passed back in the context when it is not
 * empty.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.User.Data;
namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// s_InfsetDefineTree_Action 的摘要说明。
	/// </summary>
	internal class s_InfsetDefineTree_Action: Action
	{
		public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			string parentId = request["parentid"] == null?"":request["parentid"];
			string role_id= request["id"] == null?"":request["id"];
			string state = request["state"] == null?"":request["state"];
			// "0" is used whenever the request carries no systemid, and it is echoed to the view
			// either way.
			string sysid = "0";
			if(request["systemid"]!=null)
			{
				sysid = request["systemid"].ToString();
			}
			form.Ctx.Put("systemid",sysid); 
			IList list = new ArrayList();
			// An empty or all-zero parentid skips loading, so only systemid reaches the view.
			if(parentId=="" || parentId=="00000000-0000-0000-0000-000000000000" || parentId==null)
			{
				
			}
			else
			{
				//左边TREE的结点
				if(role_id=="" || role_id=="00000000-0000-0000-0000-000000000000" || role_id==null)
				{				
				}
				s_FieldsDefine field = new s_FieldsDefine();
				DataTable dt = new s_FieldsDefineDao().GetFieldsDefine_Role_R(parentId,role_id,sysid);
				for(int i=0;i<dt.Rows.Count;i++)
				{
					field = new s_FieldsDefine();
					// The direct cast throws if the ID column holds DBNull or a non-Guid value.
					field.ID = (Guid)dt.Rows[i]["ID"];
					field.FldCpt = dt.Rows[i]["FldCpt"].ToString();
					field.FldCod = dt.Rows[i]["FldCod"].ToString();
					field.TblCod = dt.Rows[i]["TblCod"].ToString();
					// The role's RightValue is carried in CdtVal1.
					field.CdtVal1 = dt.Rows[i]["RightValue"].ToString();
					list.Add(field);
				}
				form.Ctx.Put("nodes",list);
				// A fresh list is used so that the "nodes" entry already in the context is not
				// extended.
				list = new ArrayList();
				s_Qry_Function function = new s_Qry_Function();
				// The first filter argument is passed empty; role, system and parent narrow the
				// query.
				dt = new Qry_FunctionDao().GetS_Qry_FunctionOfRole("",role_id,sysid,parentId);
				for(int i=0;i<dt.Rows.Count;i++)
				{
					function = new s_Qry_Function();
					function.FntID = (Guid)dt.Rows[i]["FntID"];
					function.FntName = dt.Rows[i]["FntName"].ToString();
					function.FntMode = dt.Rows[i]["FntMode"].ToString();
					function.RightValue = dt.Rows[i]["RightValue"].ToString();
					function.TblCod = dt.Rows[i]["TblCod"].ToString();
					list.Add(function);
				}
				form.Ctx.Put("queryfuncions",list);
				if(state=="" || state == null)
				{
				}
				else
				{
					form.Ctx.Put("state",state); 
				}
			}
			return mapping.FindForward("success");
		}
	}
}
