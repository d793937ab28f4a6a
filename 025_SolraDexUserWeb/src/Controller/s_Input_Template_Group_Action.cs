/*
 * Shows and updates which input templates a role may use on the session's node. It needs session
 * "NODE_ID" and a BAP_USER in session "User". Template groups for that node and system go to
 * "all", and with an id the role's current rights go to "HidenData" as "templateId=rightValue"
 * pairs. When function or oldfunction is posted, old entries missing from the new list are deleted
 * and all new entries are saved. After that, "flag_seccess" and "HidenData" are set again.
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
	/// s_Input_Template_Group_Action 的摘要说明。
	/// </summary>
	internal class s_Input_Template_Group_Action :Action
	{
		public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			// NODE_ID is read before the user check, so a missing NODE_ID throws even for a
			// request that would forward to "error".
			string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
			bool flag = false;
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
			// Convert.ToInt32 throws FormatException for a non-numeric systemid.
			IList list = GetRoot(nodeid.ToString(),Convert.ToInt32(sysid));
			form.Ctx.Put("all",list);
			if(request["id"]!=null)
			{
				
				DataTable dt = new Input_Template().GetTemplateOfRole(nodeid.ToString(),request["id"].ToString(),sysid);
				string Hidden="";
				if(dt.Rows.Count >0 )
				{
					for(int i = 0;i < dt.Rows.Count;i++)
					{
						// For example, rows (A,1) and (B,0) build "A=1,B=0,", and the Substring
						// below removes the trailing comma.
						Hidden = Hidden+dt.Rows[i]["InputTemplateID"].ToString()+"="+dt.Rows[i]["RightValue"]+",";
					}
					Hidden = Hidden.Substring(0,Hidden.Length-1);
					form.Ctx.Put("HidenData",Hidden);								
				}
				list = new ArrayList();

			}
			if(request["function"]!=null||request["oldfunction"] !=null)
			{
				string function = null;
				string oldfunction = null;
				if(request["function"]!=null)
				{
					// Both ':' and the encoded "%3D" are turned into '='; for example "A:1"
					// becomes "A=1".
					function = request["function"].ToString().Replace(":","=").Replace("%3D","=");
				}
				if(request["oldfunction"]!=null)
				{
					oldfunction = request["oldfunction"].ToString().Replace(":","=").Replace("%3D","=");
				}
				try
				{
					ArrayList arrayList = new ArrayList();
					if(oldfunction != null)
					{
						string[] sOld = oldfunction.ToString().Split(',');
						for(int i = 0;i < sOld.Length;i++ )
						{
							if(function != null)
							{
								// An old entry is kept when its text occurs anywhere in the new
								// string; this is a substring test, not a per-entry comparison.
								if(function.ToString().IndexOf(sOld[i].ToString()) == -1)
								{
									arrayList.Add(sOld[i].ToString());
								}
							}
							else
							{
								arrayList.Add(sOld[i].ToString());
							}

						}
						// Deletions run before saves, and the list is passed by ref to the DAO.
						new Input_Template().DeleteTemplateOfRole(request["id"].ToString(),ref arrayList);
					}
					if(function != null)
					{
						string[] sFunction = function.ToString().Split(',');
						arrayList = new ArrayList();
						for(int j = 0;j < sFunction.Length;j++)
						{
							arrayList.Add(sFunction[j].ToString());
						}
						// Every new entry is passed to the save, including ones that were already
						// present.
						new Input_Template().SaveTemplateOfRole(request["id"].ToString(),ref arrayList);
					}
					flag = true;
				}
				catch
				{
                    // Any failure in the delete or save steps is reported only as a false flag.
                    flag = false;
				}
				form.Ctx.Put("flag_seccess",flag);

				// Unlike the first load, HidenData is always set here and stays empty when the
				// role has no templates.
				string Hidden="";
				DataTable dt = new Input_Template().GetTemplateOfRole(nodeid.ToString(),request["id"].ToString(),sysid);
				if(dt.Rows.Count >0 )
				{
					for(int i = 0;i < dt.Rows.Count;i++)
					{
						Hidden = Hidden+dt.Rows[i]["InputTemplateID"].ToString()+"="+dt.Rows[i]["RightValue"]+",";
					}
					Hidden = Hidden.Substring(0,Hidden.Length-1);					
				}
				form.Ctx.Put("HidenData",Hidden);								
			}
			return mapping.FindForward("success");
		}
		/// <summary>
		/// Each TemplateGroup row becomes an s_Input_Template_Group; new Guid(nodeid) throws
		/// FormatException when nodeid is not in GUID form.
		/// </summary>
		private IList GetRoot(string nodeid,int systemid)
		{
			IList list = new ArrayList();
			DataTable dt = new Input_Template().GetTemplate_GroupRoot(nodeid,systemid);
			s_Input_Template_Group group;
			for(int i = 0;i < dt.Rows.Count; i++)
			{
				group = new s_Input_Template_Group();
				group.GroupID = (Guid)dt.Rows[i]["GroupId"];
				group.GroupName = dt.Rows[i]["GroupName"].ToString();
				group.NodeID = new Guid(nodeid);
				group.SystemID =systemid;
				list.Add(group);

			}
			return list;
		}
	}
}
