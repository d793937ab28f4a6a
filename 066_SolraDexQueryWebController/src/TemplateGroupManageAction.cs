/*
 * Maintains groups in BAP_CT_QUERY_TEMPLATE_TYPE, switched by sType. Add inserts a group under a
 * fixed parent with a database-generated id, and Modi updates the name, description and order. Del
 * removes a group only when no template is assigned to it, and GetCTInfo loads a group into the
 * form. ChangeGroup moves a comma-separated set of templates to another group. Write errors are
 * caught per statement, and their message goes to the failure view as ErrInfo.
 */
namespace SolraDex.Query.Web.Controller
{
	using System;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.Query;
	using System.Data;
	/// <summary>
	/// 查询模板分组管理
	/// </summary>
	public class TemplateGroupManageAction:SolraDex.ezWeb.Controller.Action
	{
		public TemplateGroupManageAction()
		{
		}

		public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			string vGName=QueryWebCommon.GetContextValue(form,request,"GName");
			string vSystemid=QueryWebCommon.GetContextValue(form,request,"systemid");
			string vGDesc=QueryWebCommon.GetContextValue(form,request,"GDesc");
			string vPIndex=QueryWebCommon.GetContextValue(form,request,"pIndex");
			string vGroupID=QueryWebCommon.GetContextValue(form,request,"gNode");
			string vsType=QueryWebCommon.GetContextValue(form,request,"sType");	
			// goupid is read straight from the request, not through GetContextValue.
			string gIDs  = request["goupid"];
			string strSQL="";
			string res="";
			switch (vsType)
			{
				case "Add":
					strSQL="INSERT INTO dbo.BAP_CT_QUERY_TEMPLATE_TYPE (CodeID,CodeName,Description,CodeValue,PIndex,ParentID,PUB_STATUS,SystemID) VALUES (newid(),'"+(vGName + "").Replace("'", "''")+"','"+(vGDesc + "").Replace("'", "''")+"','','"+(vPIndex + "").Replace("'", "''")+"','16187BDD-84F7-4629-9FE8-0ECE83DE3476',0,'"+(vSystemid + "").Replace("'", "''")+"' ) ";
					try
					{
						DataSource.ExecuteNonQuery(strSQL);
					}
					catch(Exception ex)
					{
						res = ex.Message;
					}
				break;
				case "Modi":
					strSQL="update BAP_CT_QUERY_TEMPLATE_TYPE set CodeName='"+(vGName + "").Replace("'", "''")+"',Description='"+(vGDesc + "").Replace("'", "''")+"',PIndex='"+(vPIndex + "").Replace("'", "''")+"' where codeid='"+(vGroupID + "").Replace("'", "''")+"'";
					try
					{
						DataSource.ExecuteNonQuery(strSQL);
					}
					catch(Exception ex)
					{
						res = ex.Message;
					}
				break;
				case "Del":
					// Del checks the assignment table first; an error in this query is not caught
					// and leaves Execute.
					strSQL="SELECT * FROM dbo.BAP_Query_Template_Group_R WHERE GroupID='"+(vGroupID + "").Replace("'", "''")+"'";
					DataTable dt = DataSource.ExecuteQuery(strSQL);
					if(dt.Rows.Count==0)
					{
						strSQL="delete from BAP_CT_QUERY_TEMPLATE_TYPE where codeid='"+(vGroupID + "").Replace("'", "''")+"'";
						try
						{
							DataSource.ExecuteNonQuery(strSQL);
						}
						catch(Exception ex)
						{
							res = ex.Message;
						}
					}
					else
					{
						// When the group is still in use nothing is deleted and the result is
						// still success; the assignment count, e.g. "3", is put into GName, GDesc
						// and Pindex for the page.
						form.Ctx.Put("GName",dt.Rows.Count.ToString());
						form.Ctx.Put("GDesc",dt.Rows.Count.ToString());
						form.Ctx.Put("Pindex",dt.Rows.Count.ToString());
					}
					break;
				case "GetCTInfo":
					strSQL = "select * from bap_ct_query_template_type where codeid='"+(vGroupID + "").Replace("'", "''")+"'";
					DataTable dtCT = DataSource.ExecuteQuery(strSQL);
					// An unknown codeid puts nothing into the context.
					if(dtCT.Rows.Count>0)
					{
						form.Ctx.Put("GName",dtCT.Rows[0]["codename"].ToString());
						form.Ctx.Put("GDesc",dtCT.Rows[0]["Description"].ToString());
						form.Ctx.Put("Pindex",dtCT.Rows[0]["PIndex"].ToString());
					}
					break;
				case "ChangeGroup":
					string rtemplateids="";
					// Example: goupid "a,b" builds 'a','b' for the IN clause; without goupid, gIDs
					// is null and Split throws.
					string[] rids = gIDs.Split(',');
						for(int i=0;i<rids.Length;i++)
						{
							if(i==0)
								rtemplateids="'"+rids[i].Replace("'", "''")+"'";
							else
								rtemplateids += ",'"+rids[i].Replace("'", "''")+"'";
						}
					strSQL="update bap_query_template_group_r set groupid='"+(vGroupID + "").Replace("'", "''")+"' where querytemplateid in ("+rtemplateids+")";
					try
					{
						DataSource.ExecuteNonQuery(strSQL);
					}
					catch(Exception ex)
					{
						res = ex.Message;
					}
					break;
				// An unknown sType changes nothing and forwards to success.
				default:
					break;
			}
			if(res=="")
			return mapping.FindForward("success");
			else
			{
			form.Ctx.Put("ErrInfo", res);
			return mapping.FindForward("failure");
			}
		}
	}
}
