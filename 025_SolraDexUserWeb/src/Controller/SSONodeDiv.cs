/*
 * In SSO mode, builds the navigation rows the session user can see under the system-management
 * entry and puts them in the form context as "NodeList". The first row's node ID goes in as
 * "RootNode". Without a nodeID it returns the top-level rows plus rows whose parent is absent from
 * the filtered set. With a nodeID it returns that node's matching children, narrowed by locationid
 * when one is given. Rows that have children in the full table get "true" written into their
 * systemName column. Outside SSO mode it forwards to "success" without filling the context.
 */
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System;
using System.Web;
using SolraDex.User.Data;
using SolraDex.User.Web.Controller.Root;
using System.Collections;
using System.Data;


namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// SSONodeDiv 的摘要说明。
	/// </summary>
	internal class SSONodeDiv : Action
	{
		public SSONodeDiv()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			if(new LogonAction().CheckIsSSOMode())
			{
				DataTable dt = new SSOBAP_USERDAO().GET_USER_SYSTEM(HttpContext.Current.Session["USER_ID"] + "");
				// This filtered array is fixed for the whole top-level branch; currentLength
				// bounds both passes below.
				DataRow [] drr = dt.Select("sysnavurl='/xtgl/xtglIndex.do'"); 
				int currentLength = drr.Length;
				IList ilt = new ArrayList();            
				if(request["nodeID"] == null || request["nodeID"] == "")
				{
					#region 系统管理原始代码
					for(int i = 0; i < currentLength; i++)
					{
						// First pass: rows whose parentid string equals the braced all-zero GUID
						// form count as roots.
						if(drr[i]["parentid"].ToString() == "{00000000-0000-0000-0000-000000000000}")
						{
							// The child lookup runs against the whole table dt, not only the
							// filtered rows.
							if(dt.Select("parentid='" + drr[i]["nodeid"].ToString() + "'").Length>0)
							{
								drr[i]["systemName"] = "true";
							}
							ilt.Add(drr[i]);
						}
					}
					
					// Second pass: a row with no parent among the filtered rows at the same
					// locationid also becomes a top-level entry.
					for(int i = 0; i < currentLength; i++)
					{
						int num = 0;
						for(int j = 0; j < currentLength;j++)
						{
							if(drr[i]["parentid"].ToString() == drr[j]["nodeid"].ToString() && drr[i]["locationid"].ToString() == drr[j]["locationid"].ToString())
							{
								num++;
							}
						}
						
						// The Contains check stops a root from the first pass being added twice,
						// because a root also tends to end with num at 0.
						if(num == 0 && !ilt.Contains(drr[i]))
						{
							if(dt.Select("parentid='" + drr[i]["nodeid"].ToString() + "' and locationid ='" + drr[i]["locationid"].ToString() + "'").Length >0)
							{
								drr[i]["systemName"] = "true";
							}
							ilt.Add(drr[i]);
						}
					}
					#endregion
				}
				else 
				{
					if(request["locationid"] == null || request["locationid"] == "")
					{
						// Single quotes from the request are doubled so that the value stays
						// inside the quoted filter literal.
						drr=dt.Select("parentid='" + request["nodeID"].ToString().Replace("'", "''") + "'");
						for(int i = 0; i < drr.Length;i++)
						{
							if(drr[i]["sysnavurl"].ToString() == "/xtgl/xtglIndex.do")
							{
								if(dt.Select("parentid='" + drr[i]["nodeid"].ToString() + "'").Length>0)
								{
									drr[i]["systemname"] = "true";
								}
								ilt.Add(drr[i]);
							}
						}		
						
					}
					else 
					{
						drr=dt.Select("parentid='" + request["nodeID"].ToString().Replace("'", "''") + "' and locationid='"+ request["locationid"].ToString().Replace("'", "''") + "'");
						for(int i = 0; i < drr.Length;i++)
						{
							if(drr[i]["sysnavurl"].ToString() == "/xtgl/xtglIndex.do")
							{
								if(dt.Select("parentid='" + drr[i]["nodeid"].ToString() + "'").Length>0)
								{
									drr[i]["systemname"] = "true";
								}
								ilt.Add(drr[i]);
							}
						}
					}
				}
				// NodeList is always set, possibly empty; RootNode is set only when at least one
				// row was collected.
				form.Ctx.Put("NodeList",ilt);
				if(ilt.Count != 0)
				{
					form.Ctx.Put("RootNode",((DataRow)ilt[0])["nodeID"].ToString());
				}
				return mapping.FindForward("success");
			}
			else
			{
				return mapping.FindForward("success");
			}
		}
	}
}
