/*
 * Shows and edits a role's JB01 and JB03 code assignments within the session's node. Execute lists
 * every code from both tables and puts the role's current assignments into HidenData as
 * Dmcod:DmGrp pairs. When function, group or oldfunction is posted, function entries are saved
 * through JB01Dao and group entries through JB03Dao, and dropped old entries are deleted. Old
 * entries are sorted between the two tables by testing whether they contain the dmgrp value that
 * GetJB01Name or GetJB03Name returns. It then stores flag_seccess and rebuilds HidenData from
 * storage.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using SolraDex.User.Data;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;

namespace SolraDex.User.Web.Controller
{
	internal class cadre_Manage_Action : SolraDex.ezWeb.Controller.Action
	{
			
		public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse  response,ActionForm form,ActionMapping mapping)
		{
			// Appending "" turns a missing NODE_ID into an empty string instead of throwing.
			string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"]+"";
			bool flag_seccess=false;
			System.Web.SessionState.HttpSessionState session=HttpContext.Current.Session;
			BAP_USER user=session["User"] as BAP_USER;
				
			if(user==null)
				return mapping.FindForward("error");	
				
			string  systemid="0";
				
			//判断如果存在systemid，则赋值
			if(request["systemid"]!=null)
			{
				systemid=request["systemid"].ToString();
			}

			//for saving formvar
			form.Ctx.Put("systemid",systemid);

			IList list1=GetJB03List(nodeid.ToString(),systemid);
			IList list2=GetJB01List(nodeid.ToString());
			form.Ctx.Put("JB03",list1);
			form.Ctx.Put("JB01",list2);

			//for listing
			if(request["id"]!=null)
			{					
				string roleid=request["id"].ToString();
			    DataTable dt=new JB03Dao().GetJB03OfRole(nodeid.ToString(),roleid.ToString());
				string hidendata="";
				if(dt.Rows.Count>0)
				{
					for(int k=0;k<dt.Rows.Count;k++)
					{
						// JB03 rows come first, then JB01 rows; example rows (A,G1) and (B,G3)
						// give "A:G1,B:G3,".
						hidendata+=dt.Rows[k]["Dmcod"].ToString()+":"+dt.Rows[k]["DmGrp"].ToString()+",";
					}
				}

				dt=new JB01Dao().GetJB01OfRole(nodeid.ToString(),roleid.ToString());
				if(dt.Rows.Count>0)
				{
					for(int k=0;k<dt.Rows.Count;k++)
					{
						hidendata+=dt.Rows[k]["Dmcod"].ToString()+":"+dt.Rows[k]["DmGrp"].ToString()+",";
					}
				}
				//带出已有数据Dmcod:DmGrp
				if(hidendata.Trim().Length>0)
				{hidendata=hidendata.Substring(0,hidendata.Length-1);}
				form.Ctx.Put("HidenData",hidendata);

				IList functionIDArray=new ArrayList();
				//for多选功能列表选择对应已有功能权限
				if((request["function"]!=null)||(request["group"]!=null)||(request["oldfunction"]!=null))
				{
					string jb01name=GetJB01Name();
					string jb03name=GetJB03Name();
					string newFunctionString=null;
					string newGroupString=null;
					string oldFunctionString=null;
					if(request["function"]!=null)
						newFunctionString=((request["function"].Replace("%3A",":")).Replace("%2C",","));
					if(request["group"]!=null)
						newGroupString=((request["group"].Replace("%3A",":")).Replace("%2C",","));
					if(request["oldfunction"]!=null)
						oldFunctionString=((request["oldfunction"].Replace("%3A",":")).Replace("%2C",","));

					try
					{
						ArrayList funcValueArray=new ArrayList();
						// A blank function string is handled like an absent one, falling to the
						// branch that deletes all old entries through JB01Dao.
						if(newFunctionString!=null&&newFunctionString.ToString().Trim()!="")
						{
							string[] funcValueTemp=newFunctionString.ToString().Split(',');
							funcValueArray=new ArrayList();
							// Each entry becomes nodeid=Dmcod with its DmGrp part dropped; node N
							// and "A:G1" give "N=A".
							for(int k=0;k<funcValueTemp.Length;k++)
								funcValueArray.Add(nodeid+"="+funcValueTemp[k].ToString().Split(':')[0]);

							//save jb01 data
							new JB01Dao().SaveJB01OfRole(roleid.ToString(),ref funcValueArray);

							if(oldFunctionString!=null)
							{
								funcValueArray=new ArrayList();
								string[] funcValueOldTemp=oldFunctionString.Split(',');
								// An old entry is deleted only if the whole entry is missing from
								// the new list and its text contains the JB01 name. Wrapping both
								// sides in commas and uppercasing makes the test whole-entry and
								// case-insensitive. Example: new "A:G1", old "A:G1,B:G1,C:G3",
								// name G1 deletes only B.
								for(int k=0;k<funcValueOldTemp.Length;k++)
									if((","+newFunctionString.ToUpper()+",").IndexOf(","+funcValueOldTemp[k].ToString().ToUpper()+",")==-1
										&& funcValueOldTemp[k].ToString().ToUpper().IndexOf(jb01name.ToUpper())!=-1)
										funcValueArray.Add(nodeid+"="+funcValueOldTemp[k].ToString().Split(':')[0]);

								//delete jb01 data
								new JB01Dao().DeleteJB01OfRole(roleid.ToString(),ref funcValueArray);
							}
						}
						else
						{
							if(oldFunctionString!=null)
							{
								funcValueArray=new ArrayList();
								string[] funcValueOldTemp=oldFunctionString.Split(',');
								// Every old entry, whatever its DmGrp, is passed to the JB01
								// delete, with no name test.
								for(int k=0;k<funcValueOldTemp.Length;k++)
									funcValueArray.Add(nodeid+"="+funcValueOldTemp[k].ToString().Split(':')[0]);

								//delete jb01 data
								new JB01Dao().DeleteJB01OfRole(roleid.ToString(),ref funcValueArray);
							}
						}
						if(newGroupString!=null)
						{
							funcValueArray=new ArrayList();
							string[] funcValueTemp=newGroupString.Split(',');
							for(int k=0;k<funcValueTemp.Length;k++)
								funcValueArray.Add(nodeid+"="+funcValueTemp[k].ToString().Split(':')[0]);
							//save jb03 data
							new JB03Dao().SaveJB03OfRole(roleid.ToString(),ref funcValueArray);

							if(oldFunctionString!=null)
							{
								funcValueArray=new ArrayList();
								string[] funcValueOldTemp=oldFunctionString.Split(',');
								// The same whole-entry test as for functions, but against the
								// posted group list and the JB03 name.
								for(int k=0;k<funcValueOldTemp.Length;k++)
									if((","+newGroupString.ToUpper()+",").IndexOf(","+funcValueOldTemp[k].ToString().ToUpper()+",")==-1
										&& funcValueOldTemp[k].ToString().ToUpper().IndexOf(jb03name.ToUpper())!=-1)
										funcValueArray.Add(nodeid+"="+funcValueOldTemp[k].ToString().Split(':')[0]);
								//delete jb03 off role
								new JB03Dao().DeleteJB03OfRole(roleid.ToString(),ref funcValueArray);
							}
						}
						else
						{
							if(oldFunctionString!=null)
							{
								funcValueArray=new ArrayList();
								string[] funcValueOldTemp=oldFunctionString.Split(',');
								// With no group posted, every old entry is passed to the JB03
								// delete.
								for(int k=0;k<funcValueOldTemp.Length;k++)
									funcValueArray.Add(nodeid+"="+funcValueOldTemp[k].ToString().Split(':')[0]);
								//delete jb03 data
								new JB03Dao().DeleteJB03OfRole(roleid.ToString(),ref funcValueArray);
							}
						}
						//用户的权限已经修改成功
						flag_seccess=true;
					}
					catch(Exception err)
					{
						// A failure in any save or delete lands here; any earlier writes are not
						// undone in this method.
						flag_seccess=false;
					}
					form.Ctx.Put("flag_seccess",flag_seccess);

					//for saving formvar
					hidendata="";
					// Rebuilt from storage in the same JB03-then-JB01 order as the first pass.
					dt=new JB03Dao().GetJB03OfRole(nodeid.ToString(),roleid.ToString());
					if(dt.Rows.Count>0)
					{
						for(int k=0;k<dt.Rows.Count;k++)
						{
							hidendata+=dt.Rows[k]["Dmcod"].ToString()+":"+dt.Rows[k]["DmGrp"].ToString()+",";
						}
					}

					dt=new JB01Dao().GetJB01OfRole(nodeid.ToString(),roleid.ToString());
					if(dt.Rows.Count>0)
					{
						for(int k=0;k<dt.Rows.Count;k++)
						{
							hidendata+=dt.Rows[k]["Dmcod"].ToString()+":"+dt.Rows[k]["DmGrp"].ToString()+",";
						}
					}
					//带出已有数据Dmcod:DmGrp
					if(hidendata.Trim().Length>0)
					{
						hidendata=hidendata.Substring(0,hidendata.Length-1);
					}

					form.Ctx.Put("HidenData",hidendata);
				}
                
			}

			return mapping.FindForward("success");
		}

		/// <summary>
		/// Copies Dmcod, DmCpt and DmGrp from each row as strings; this list and the JB01 list feed
		/// the page's choices.
		/// </summary>
		private IList GetJB03List(string nodeid,string systemid)
		{
			IList all=new ArrayList();
			DataTable dt=new JB03Dao().GetJB03(nodeid);
			JB03 temp;
		    for (int i=0;i<dt.Rows.Count;i++)
			{
				temp=new JB03();
				temp.Dmcod=dt.Rows[i]["Dmcod"].ToString();
				temp.DmCpt=dt.Rows[i]["DmCpt"].ToString();
				temp.DmGrp=dt.Rows[i]["DmGrp"].ToString();
				all.Add(temp);
			}
			return all;
		}

		private IList GetJB01List(string nodeid)
		{
			IList all=new ArrayList();
			DataTable dt=new JB01Dao().GetJB01(nodeid);
			JB01 temp;
			for (int i=0;i<dt.Rows.Count;i++)
			{
				temp=new JB01();
				temp.Dmcod=dt.Rows[i]["Dmcod"].ToString();
				temp.DmCpt=dt.Rows[i]["DmCpt"].ToString();
				temp.DmGrp=dt.Rows[i]["DmGrp"].ToString();
				all.Add(temp);
			}
			return all;
		}

		private string GetJB01Name()
		{
			// Returns the dmgrp of the first row, or "" when the table is empty. Because
			// IndexOf("") is 0, an empty name lets every old entry pass the name test above.
			return (DataSource.ExecuteScalar("select top 1 dmgrp from jb01 "))+"";
		}
		private string GetJB03Name()
		{
			return (DataSource.ExecuteScalar("select top 1 dmgrp from jb03 "))+"";
		}
	}
}
