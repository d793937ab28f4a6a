/*
 * Shows and edits which functions a user holds within the session's node and a system. Execute
 * loads the function-group tree through GetRoot and puts the user's granted function IDs into the
 * view as HidenData. When a function or oldfunction list is posted, it works out which IDs were
 * added and which were dropped. It then saves them either through the SSO-mode web service and the
 * SQL that service returns, or directly through Function.SaveFunctionOfUser. Finally it logs the
 * change and reloads HidenData from storage.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using SolraDex.User.Data;
using SolraDex.User.Web.SSOWebService;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Configuration;
using NVelocity;
using System.Net;
using SolraDex.User.Web.Controller.Root;

namespace SolraDex.User.Web.Controller
{
	 internal class BAP_User_Function_R_Action : SolraDex.ezWeb.Controller.Action
		{
			/// <summary>
			/// Static and shared by every request; it writes a DataModify entry only after a save
			/// path finishes without an exception.
			/// </summary>
			private static IevLog ezlogger=LogManage.getLogger(typeof(BAP_User_Function_R_Action));
			
			public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse  response,ActionForm form,ActionMapping mapping)
			{
				// Stays false unless a save path completes; it is put into the view only when a
				// save was attempted.
				bool flag_seccess=false;
				System.Web.SessionState.HttpSessionState session=HttpContext.Current.Session;
				BAP_USER user=session["User"] as BAP_USER;
				
				// Checking NODE_ID here lets the next line call ToString without meeting a null.
				if(user==null || session["NODE_ID"]==null)
					return mapping.FindForward("error");	
				string nodeid = session["NODE_ID"].ToString();
				
				// Default used when the request has no systemid; GetRoot passes the value through
				// Convert.ToInt32, so a non-numeric systemid throws there.
				string  systemid="10000";
				
				//判断如果存在systemid，则赋值
				if(request["systemid"]!=null)
				{
					systemid=request["systemid"].ToString();
				}

				// Both strings start identical; the posted new and old lists are appended later to
				// give the after and before values for DataModify. Example: node N, user U, system
				// 10000, function "a,b" gives "NodeID=N&UserID=U&SystemID=10000&FunctionID=a,b".
				string nodeIdUID="NodeID="+nodeid+"&UserID="+request["id"]+"&SystemID="+systemid+"&FunctionID=";
				string nodeIdUIDOld="NodeID="+nodeid+"&UserID="+request["id"]+"&SystemID="+systemid+"&FunctionID=";

				//for saving formvar
			    form.Ctx.Put("systemid",systemid);

				// Loaded before the id check, so the page gets the group tree even when no user is
				// selected.
				IList list=GetRoot(nodeid.ToString(),systemid);
				form.Ctx.Put("all",list);

				//for listing
				if(request["id"]!=null)
				{					
				    // Example rows (F1,1), (F2,0), (F3,2) build "F1,F3,", and TrimEnd then gives
				    // "F1,F3". With no rows, HidenData is not put at all.
				    DataTable dt=new Function().GetAllFunctionOfUser(nodeid.ToString(),request["id"].ToString(),systemid);
					string hidendata="";
					if(dt.Rows.Count>0)
					{
						for(int k=0;k<dt.Rows.Count;k++)
						{
							// a role's row left unticked (RightValue 0) grants nothing
							if(Convert.ToInt32(dt.Rows[k]["RightValue"])>0)
								hidendata+=dt.Rows[k]["FunctionID"].ToString()+",";
						}
						hidendata=hidendata.TrimEnd(',');
						//for调用
						form.Ctx.Put("HidenData",hidendata);
					}

					IList functionIDArray=new ArrayList();
					//for多选功能列表选择对应已有功能权限
					if((request["function"]!=null)||(request["oldfunction"]!=null))
					{
						// Either list stays null when its request value is absent, and GetOtherArr
						// then receives that null.
						ArrayList newFunction=null,oldFunction=null;
						if(request["function"]!=null)
						{
							nodeIdUID+=request["function"].ToString();
							// Split keeps empty entries, so "a,,b" adds an empty ID and an empty
							// posted value adds one empty string.
							string[] funcValueTemp=(request["function"].ToString()).Split(',');
							newFunction=new ArrayList();
							for(int k=0;k<funcValueTemp.Length;k++)
								newFunction.Add(funcValueTemp[k].ToString());
						}
						if(request["oldfunction"]!=null)
						{
							nodeIdUIDOld+=request["oldfunction"].ToString();
                         
							string[] funcValueOldTemp=(request["oldfunction"].ToString()).Split(',');
							oldFunction=new ArrayList();
							for(int k=0;k<funcValueOldTemp.Length;k++)
								oldFunction.Add(funcValueOldTemp[k].ToString());
						}

						//结果为此次要存储的新权限ID
						ArrayList funcValueArray=new SolraDex.User.Data.Function().GetOtherArr(newFunction,oldFunction);
						//结果为反映那些已经没有的权限
						ArrayList deleteFunction=new SolraDex.User.Data.Function().GetOtherArr(oldFunction,newFunction);

						if(new LogonAction().CheckIsSSOMode())
						{
						    // Each ID is followed by '!', so ["a","b"] becomes "a!b!", and an
						    // empty list leaves "".
						    string r_id="";
							string s_r_id="";
							string urlString="";
							string[] aryTemp=null;
							string[] resultTemp=null;



							ArrayList tempList=new ArrayList();
							ArrayList cognosResourceList=new ArrayList();
						
					
							//获得@相关内容(即 功能ID与状态信息),作为调用WebService的第一个参数
							for(int k=0;k<funcValueArray.Count;k++)
								r_id+=funcValueArray[k].ToString()+"!";
						
							for(int k=0;k<deleteFunction.Count;k++)
								s_r_id+=deleteFunction[k].ToString()+"!";
						

				
						
							UserCenterService ucService = new UserCenterService();
							// The SSO_ServicePath app setting must be present; without it ToString
							// throws before the service is called.
							string ucServicePath=System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
							// The empty proxy makes the call go straight to the service URL rather
							// than through the system proxy.
							ucService.Proxy=GlobalProxySelection.GetEmptyWebProxy();
							ucService.Url=ucServicePath;
						
							urlString=ucService.UserRoleAuthen(request["id"].ToString(),r_id,s_r_id);
							
							// Both the empty reply and the "error" reply return at once, skipping
							// the returned SQL, the log entry and the HidenData reload.
							if(urlString=="")
							{
								flag_seccess=true;
								form.Ctx.Put("flag_seccess",flag_seccess);
								return mapping.FindForward("success");
							}
							//当返回值为error的时候，认为未修改
							if(urlString=="error")
							{
								flag_seccess=false;
								form.Ctx.Put("flag_seccess",flag_seccess);
								return mapping.FindForward("success");
							}

							//获取插入和删除cognos资源的sql语句
							if(urlString.IndexOf("!")!=-1)
							{
								// Text before the last '!' is split on '!' into tempList. Text
								// after it is split on '?', and the final empty piece is dropped.
								// Example: "s1!s2!r1?r2?" gives tempList [s1,s2] and the other
								// list [r1,r2].
								int index=urlString.LastIndexOf("!");
								string tempUrl=urlString.Substring(0, index);
								aryTemp=tempUrl.Split('!');
								for(int u=0;u<aryTemp.Length;u++)
								{
									tempList.Add(aryTemp[u]);
								}
							
								string tempResult=urlString.Substring(index+1);
								if(tempResult!="")
								{
									resultTemp=tempResult.Split('?');
									for(int j=0;j<resultTemp.Length-1;j++)
									{
										cognosResourceList.Add(resultTemp[j]);
									}
								}
							}
							else
							{
								// Without '!', the reply is read as '?'-terminated statements.
								// Example: "r1?r2?" is cut to "r1?r2" and split into [r1,r2]. A
								// reply with neither mark runs nothing, yet the flag still becomes
								// true below.
								if(urlString.IndexOf("?")!=-1)
								{
									urlString=urlString.Substring(0, urlString.Length-1);
									if(urlString!="")
									{
										resultTemp=urlString.Split('?');
										for(int j=0;j<resultTemp.Length;j++)
										{
											cognosResourceList.Add(resultTemp[j]);
										}
									}
								}
							}

							// tempList runs before the second list; an exception in either sets
							// the flag false and skips the log entry.
							try
							{
								if(tempList.Count>0)
									DataSource.ExecuteNonQueryLst(ref tempList);

								if(cognosResourceList.Count>0)
									DataSource.ExecuteNonQueryLst(ref cognosResourceList);

								//用户的权限已经修改成功
								flag_seccess=true;
								ezlogger.DataModify(nodeIdUID,nodeIdUIDOld,"BAP_User_Function_R",DataOpType.Update,request["id"]??"");
							}
							catch(Exception err)
							{
								flag_seccess=false;
							}
						}
						else
						{
							//return the procedure exec result
							try
							{
								// The direct path hands both lists, the added and the dropped IDs,
								// to SaveFunctionOfUser by ref.
								new Function().SaveFunctionOfUser(request["id"].ToString(),ref funcValueArray,ref deleteFunction);
								//用户的权限已经修改成功
								flag_seccess=true;
                          ezlogger.DataModify(nodeIdUID,nodeIdUIDOld,"BAP_User_Function_R",DataOpType.Update,request["id"]??"");
							}
							catch(Exception err)
							{
								flag_seccess=false;
							}
						}
						form.Ctx.Put("flag_seccess",flag_seccess);

						//for saving formvar
						hidendata="";
						// Re-read after the save so the page shows what was stored; unlike the
						// first pass, HidenData is put even when it is empty.
						DataTable dt1=new Function().GetAllFunctionOfUser(nodeid.ToString(),request["id"].ToString(),systemid);
						
						if(dt1.Rows.Count>0)
						{
							for(int k=0;k<dt1.Rows.Count;k++)
							{
								if(Convert.ToInt32(dt1.Rows[k]["RightValue"])>0)
									hidendata+=dt1.Rows[k]["FunctionID"].ToString()+",";
							}
							hidendata=hidendata.TrimEnd(',');
						}


						form.Ctx.Put("HidenData",hidendata);
					}
                
				}

				return mapping.FindForward("success");
			}
		

			/// <summary>
			/// 获取功能组树型结构
			/// </summary>
			/// <returns></returns>
			private IList GetRoot(string nodeid,string systemid)
			{
				IList all=new ArrayList();

				// systemid must parse as an int here.
				DataTable dt=new Function().GetFunction_GroupRoot(nodeid,System.Convert.ToInt32(systemid));
				s_Function_Group temp;
				for (int i=0;i<dt.Rows.Count;i++)
				{
					temp=new s_Function_Group();
					// The cast requires GroupId to come back as a Guid, and nodeid must parse as a
					// Guid on the next lines.
					temp.GroupId=(Guid)dt.Rows[i]["GroupId"];
					temp.GroupName=dt.Rows[i]["GroupName"].ToString();
					temp.NodeId=new Guid(nodeid);
					temp.SystemId=Convert.ToInt32(systemid);
					all.Add(temp);
				}
				return all;
			}

		}
	}
