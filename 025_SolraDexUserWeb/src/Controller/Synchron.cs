/*
 * Receives sync calls and reports the outcome in the form context key "flag", always forwarding to
 * "success". CopyType "AddUserToRole" and "CopyUserToUser" hand lists or IDs to BAP_USERDAO.
 * Otherwise the id parameter is split on '|'. Five parts mean opp|userId|logonname|type|ssokey:
 * the user is checked and stored in session "User", and type g, u or n then saves or deletes one
 * group, user or node locally. A single part is treated as a relative redirect target.
 */
using System;
using SolraDex.User.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// Synchron 的摘要说明。
	/// </summary>
	public class Synchron:Action
	{
		public Synchron()
		{
		}

		public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			if(request["CopyType"] == "AddUserToRole")
			{
				// Missing parameters become empty strings, so the DAO receives "" rather than
				// null.
				string strUserIDList = request["UserIDList"]==null?"":request["UserIDList"];
				string strRoleID = request["RoleID"]==null?"":request["RoleID"];
				BAP_USERDAO userDao = new BAP_USERDAO();
				try
				{
					userDao.SaveUserToRole(strUserIDList,strRoleID);
				}
				catch(Exception)
				{
					// Any exception from the save is reported only as flag "error"; the exception
					// itself is dropped.
					form.Ctx.Put("flag","error");
					return mapping.FindForward("success");
				}
				form.Ctx.Put("flag","success");
				return mapping.FindForward("success");
			}
			else if(request["CopyType"] == "CopyUserToUser")
			{
				string strOpp = request["newUserID"]==null?"":request["newUserID"];
				string strOldOpp = request["oldUserID"]==null?"":request["oldUserID"];
				BAP_USERDAO userDao = new BAP_USERDAO();
				if(userDao.SSO_CopyUserOpp(strOpp,strOldOpp))
				{
					form.Ctx.Put("flag","success");
				}
				else
				{
					form.Ctx.Put("flag","error");
				}
				return mapping.FindForward("success");
			}
			else
			{
				if(request["id"] != null)
				{
					// For example, "x|u1|name|u|key" splits into five parts and runs the sync
					// path; any count other than 5 or 1 yields "error".
					string[] strId = request["id"].ToString().Split('|');
					if(strId.Length == 5)
					{
                       string opp = strId[0].ToString();
                       string userId=strId[1].ToString(); 
					   string logonname =strId[2].ToString();
                       string type =strId[3].ToString(); 
					   string ssokey =strId[4].ToString(); 
					   
                       //查询此用户是否存在系统，不存在则返回到SSO系统重建用户信息
                       BAP_USERDAO_EXT ext = new BAP_USERDAO_EXT();
					   ext.IsSSO = true;
					   BAP_USER beapuser = ext.CheckSSoUserID(userId,logonname,ssokey);
                       // The session is overwritten even when the check returns null, so a failed
                       // check also removes any earlier session user.
                       System.Web.HttpContext.Current.Session["User"]=beapuser;
					   if(beapuser == null)
					   {
						   form.Ctx.Put("flag","error");
						   return mapping.FindForward("success");
					   }
					   switch(type)
					   {
	
						   case "g":
							   //新建--修改角色
							   try
							   {
								   SSOBAP_GROUPSDAO dao = new SSOBAP_GROUPSDAO();
								   // A '?' anywhere in opp selects delete; otherwise the record is
								   // fetched and saved locally. For example, "?42" trims to "42",
								   // which is deleted.
								   if(opp.IndexOf('?') == -1)
								   {
									   BAP_GROUPS roleinfo = dao.GetBAP_GROUPS(opp==null?"":opp);
									   dao.Save(roleinfo);
								   }
								   else
								   {
									   // TrimStart removes every leading '?', not just one.
									   opp = opp.TrimStart('?');
									   dao.DeleteLocal(opp);
								   }
							   }
							   catch(Exception)
							   {
								   form.Ctx.Put("flag","error");
								   return mapping.FindForward("success");
							   }
							   break;
						   case "u":
							   //新建用户或者修改用户
							   try
							   {
								   SSOBAP_USERDAO userDao = new SSOBAP_USERDAO();
								   if(opp.IndexOf('?') == -1)
								   {
									   BAP_USER info = userDao.GetBAP_USER(opp==null?"":opp);
									   userDao.Save(info);
								   }
								   else
								   {
									   opp = opp.TrimStart('?');
									   userDao.Delete(opp);
								   }
							   }
							   catch(Exception)
							   {
								   form.Ctx.Put("flag","error");
								   return mapping.FindForward("success");
							   }
							   break;
						   case "n":
							   //新建结点或者修改结点
							   try
							   {
								   SolraDex.User.Data.Z_NodeTreeSSODAO_EXT userDao = new SolraDex.User.Data.Z_NodeTreeSSODAO_EXT();
								   if(opp.IndexOf('?') == -1)
								   {
									   SolraDex.User.Data.Z_NodeTreeSSO info = userDao.GetRegistedNodeTree(opp==null?"":opp);
									   userDao.SaveLocalNode(info,0);
								   }
								   else
								   {
									   opp = opp.TrimStart('?');
									   userDao.DeletelocalNode(opp==null?"":opp);
								   }
							   }
							   catch(Exception)
							   {
								   form.Ctx.Put("flag","error");
								   return mapping.FindForward("success");
							   }
							   break;
						   // An unknown type code changes nothing but still reports "success".
						   default:
							   break;
					   }
					   form.Ctx.Put("flag","success");
					   return mapping.FindForward("success");
					}
					else if(strId.Length == 1)
					{
						string target = strId[0].ToString();
						// Only relative URLs are followed, and prefixes of "//", "/\" or "\" are
						// refused because browsers can read them as a different host.
						if(!Uri.IsWellFormedUriString(target, UriKind.Relative) || target.StartsWith("//") || target.StartsWith("/\\") || target.StartsWith("\\"))
						{
							form.Ctx.Put("flag","error");
							return mapping.FindForward("success");
						}
						// Response.Redirect(string) ends the response, so the return below
						// normally does not run.
						response.Redirect(target);
						return mapping.FindForward("success");
					}
					else
					{
						form.Ctx.Put("flag","error");
						return mapping.FindForward("success");
					}
				}
				else
				{
					form.Ctx.Put("flag","error");
					return mapping.FindForward("success");
				}
			}
		}
	}
}
