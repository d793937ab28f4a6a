/*
 * Shows and edits which CognosID entries a role holds within the session's node and a system.
 * Execute loads the group tree through GetRoot and puts the role's current IDs into HidenData.
 * When function or oldfunction is posted, it saves the new IDs and deletes dropped old ones
 * through s_CognosOption. It then records flag_seccess and reloads HidenData from storage.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using SolraDex.User.Data;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// 修改角色管理信息的时候，查询需要样表的cogex_id
	/// </summary>
	public class Role_S_Scheme_Cognos_Action:SolraDex.ezWeb.Controller.Action
		{
		
			public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse  response,ActionForm form,ActionMapping mapping)
			{

				// NODE_ID is read before the user check, so a session without it throws here
				// rather than forwarding to error.
				string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
				bool flag_seccess=false;
				
				System.Web.SessionState.HttpSessionState session=HttpContext.Current.Session;
				BAP_USER user=session["User"] as BAP_USER;
				
				if(user==null)
					return mapping.FindForward("error");
								
				// Default when the request has no systemid; it is converted with Convert.ToInt32
				// for GetRoot, so a non-numeric value throws.
				string  systemid="10000";
				
				//判断如果存在systemid，则赋值
				if(request["systemid"]!=null)
				{
					systemid=request["systemid"].ToString();
				}


				//for saving formvar
				form.Ctx.Put("systemid",systemid);

				//get all forlevelall
				IList list=GetRoot(nodeid.ToString(),System.Convert.ToInt32(systemid));
				form.Ctx.Put("all",list);

				if(request["id"]!=null)
				{
					string roleid=request["id"].ToString();

					DataTable dt=new s_CognosOption().GetCognosResourceOfRole(nodeid.ToString(),request["id"].ToString(),systemid);
					string hidendata="";
					if(dt.Rows.Count>0)
					{
						for(int k=0;k<dt.Rows.Count;k++)
						{
							hidendata+=dt.Rows[k]["CognosID"].ToString()+",";
						}
						// Cuts the trailing comma; this runs only when at least one row was added,
						// so the string is never empty here.
						hidendata=hidendata.Substring(0,hidendata.Length-1);
						//for调用
						form.Ctx.Put("HidenData",hidendata);
					}


					IList functionIDArray=new ArrayList();
					//for多选功能列表选择对应已有功能权限
					if((request["function"]!=null)||(request["oldfunction"]!=null))
					{
						try
						{
							ArrayList funcValueArray=new ArrayList();
							if(request["function"]!=null)
							{
								string[] funcValueTemp=(request.Form["function"].ToString()).Split(',');
								// Each posted ID is stored with "=1" appended, so "c1,c2" becomes
								// ["c1=1","c2=1"].
								funcValueArray=new ArrayList();
								for(int k=0;k<funcValueTemp.Length;k++)
									funcValueArray.Add(funcValueTemp[k].ToString()+"=1");
								//save cognos resource data
								new s_CognosOption().SaveCognosResourceOfRole(roleid.ToString(),ref funcValueArray);

								if(request["oldfunction"]!=null)
								{
									funcValueArray=new ArrayList();
									// An old ID is deleted only when IndexOf finds it nowhere in
									// the raw posted function text, which is a substring test
									// rather than a match on whole IDs.
									string[] funcValueOldTemp=(request.Form["oldfunction"].ToString()).Split(',');
									for(int k=0;k<funcValueOldTemp.Length;k++)
										if((request.Form["function"].ToString()).IndexOf(funcValueOldTemp[k].ToString())==-1)
											funcValueArray.Add(funcValueOldTemp[k].ToString());
									//delete cognos resource data
									new s_CognosOption().DeleteCognosResourceOfRole(roleid.ToString(),ref funcValueArray);
								}
							}
							else
							{
								if(request["oldfunction"]!=null)
								{
									// With no new list posted, every old ID is passed for
									// deletion.
									funcValueArray=new ArrayList();
									string[] funcValueOldTemp=(request.Form["oldfunction"].ToString()).Split(',');
									for(int k=0;k<funcValueOldTemp.Length;k++)
										funcValueArray.Add(funcValueOldTemp[k].ToString());
									//delete cognos resource data
									new s_CognosOption().DeleteCognosResourceOfRole(roleid.ToString(),ref funcValueArray);
								}
							}
							//用户的权限已经修改成功
							flag_seccess=true;
						}
						catch(Exception err)
						{
							// Any exception in saving or deleting ends with the flag false; a save
							// that finished before a failed delete is not undone here.
							flag_seccess=false;
						}
						form.Ctx.Put("flag_seccess",flag_seccess);

						//for saving formvar
						hidendata="";
						// Reloaded from storage so HidenData reflects the outcome; it is put even
						// when empty.
						dt=new s_CognosOption().GetCognosResourceOfRole(nodeid.ToString(),roleid.ToString(),systemid);
						if(dt.Rows.Count>0)
						{
							for(int k=0;k<dt.Rows.Count;k++)
							{
								hidendata+=dt.Rows[k]["CognosID"].ToString()+",";
							}
							hidendata=hidendata.Substring(0,hidendata.Length-1);
						}

						//带出已有数据
						form.Ctx.Put("HidenData",hidendata);
					}
                
				}

				return mapping.FindForward("success");
			}


			/// <summary>
			/// Copies GroupId, which must come back as a Guid, and GroupName from each row, and
			/// stamps every group with the given systemid.
			/// </summary>
			private IList GetRoot(string nodeid, int systemid)
			{
				IList all=new ArrayList();

				DataTable dt=new s_CognosOption().GetCognosUrl_GroupRoot(nodeid,systemid);
				S_Cognos_Group temp;
				for (int i=0;i<dt.Rows.Count;i++)
				{
					temp=new S_Cognos_Group();
					temp.GroupId=(Guid)dt.Rows[i]["GroupId"];
					temp.GroupName=dt.Rows[i]["GroupName"].ToString();
					temp.SystemId=systemid;
					all.Add(temp);
				}
				return all;
			}
		}
	}
