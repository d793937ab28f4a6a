/*
 * Serves the page that assigns a user to a role. The first request has no type parameter. It fills
 * the template with either the current user's system nodes (in SSO mode) or the local user list,
 * then forwards to 'first'. A later request with type set expects id to be two comma-separated
 * parts. It passes them, in order, to the SSO web service or to the local DAO, and forwards to
 * 'success' with a result message under 'flag'.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Web.Security;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Util;
using SolraDex.User.Data;
using SolraDex.User.Web.Controller.Root;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.User.Web.SSOWebService;
using System.Configuration;
using System.Collections;


namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// 设置角色的用户
	/// </summary>
	public class AddUserToRole : Action
	{
		public AddUserToRole()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BAP_USERDAO dao = new BAP_USERDAO();
			DataTable dt=null;
			string roleId = "";
			// A missing id becomes an empty string, which later fails the two-part check and gives
			// the parameter error message.
			if(request["id"]!=null)
				roleId = request["id"];
			else
				roleId = "";

			//判断SSO模式
			string SSOFlag = "";
			bool isSSO = new LogonAction().CheckIsSSOMode();
			//SSO模式，读取当前用户的节点
			if (isSSO)
			{
				SSOFlag = "true";
				IList list3 = GetNodeList();
				form.Ctx.Put("nodeList", list3);	
			}
			else //非SSO
			{
				SSOFlag = "false";
				dt=dao.GetUserList();
				form.Ctx.Put("objects",dt);
			}
			form.Ctx.Put("SSOFlag",SSOFlag);

			if(request["type"] == null)
			{
				form.Ctx.Put("RoleId",roleId);
				return mapping.FindForward("first");
			}
			else
			{
				string str = "";
				// Exactly one comma is required: 'x,y' gives str1 'x' and str2 'y', while 'x' or
				// 'x,y,z' gets the parameter error message.
				if (roleId.Split(',').Length==2)
				{
					string str1 = roleId.Split(',')[0];
					string str2 = roleId.Split(',')[1];
					if (SSOFlag == "true")
					{
						UserCenterService ws = new UserCenterService();
						// The service URL comes from the SSO_ServicePath setting and is an empty
						// string when that setting is unset.
						ws.Url = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
						// The session user ID is passed to the service as the creator; a missing
						// entry turns into an empty string.
						string CREATEBY = "" + HttpContext.Current.Session["USER_ID"];
						bool flag=ws.SSO_SaveUserToRole(str1,str2,CREATEBY);
						if (flag)
						{
							str= "保存成功！";
						}
						else
						{
							str = "保存数据到sso库中失败！";
						}
					}
					else
					{ 
						if(dao.SaveUserToRole(str1,str2))
						{
							str= "保存成功！";
						}
						else
						{
							str = "保存数据到本地库中失败！";
						}
					}
				}
				else
				{
					str="参数不符合要求！";
				}
				form.Ctx.Put("flag",str);
				return mapping.FindForward("success");
			}
		}


		public IList GetNodeList()
		{

            // Loads the current user's systems and keeps only the rows whose sysnavurl equals the
            // given path. The matching DataRows are copied into an ArrayList for the template's
            // nodeList.
            DataTable dt = new SSOBAP_USERDAO().GET_USER_SYSTEM("" + HttpContext.Current.Session["USER_ID"]);
            DataRow[] rows = dt.Select("sysnavurl='/xtgl/xtglIndex.do'");
            int rows_count = rows.Length;
            IList nodeList = new ArrayList();
            for (int k = 0; k < rows_count; k++)
            {
                nodeList.Add(rows[k]);
            }
            return nodeList;


		}
	}
}
