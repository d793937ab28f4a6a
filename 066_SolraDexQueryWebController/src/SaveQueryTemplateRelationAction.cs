/*
 * Replaces the set of display templates linked to one template: it first deletes every existing
 * link, then inserts one row for each comma-separated entry in viewlist. The optiontype value
 * selects the target table; "1" writes BAP_QUERY_TEMPLATE_RELATION and "2" writes
 * s_Input_Template_xh_R, keyed by typeid. Every value is passed through SqlEscape before it is
 * placed in the SQL text.
 */
using System;
using System.Data.Odbc;
using System.Web;
using System.Web.Mail;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
namespace SolraDex.Query.Web.Controller
{
	/// <summary>
	/// 编辑查询模版的相关的显示模版
	/// </summary>
	public class SaveQueryTemplateRelationAction: Action  
	{
		public SaveQueryTemplateRelationAction()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string viewlist=QueryWebCommon.GetContextValue(form,request,"viewlist").ToString();
			string templateid=QueryWebCommon.GetContextValue(form,request,"templateid").ToString();
			string defaultview=QueryWebCommon.GetContextValue(form,request,"defaultview").ToString();
			string optiontype=QueryWebCommon.GetContextValue(form,request,"optiontype");
			string typeid=QueryWebCommon.GetContextValue(form,request,"typeid");
			// Split always returns at least one element, so an empty viewlist still yields one
			// empty entry that is inserted like any other.
			string[] arrOption = viewlist.Split(',');
			string strDelete="";
			// For any optiontype other than "1" or "2", strDelete stays empty and the loop inserts
			// nothing.
			if(optiontype=="1")//----查询人数模块
			{
				strDelete="delete from  BAP_QUERY_TEMPLATE_RELATION where templateid = '"+SqlEscape(templateid)+"'";
			}else if(optiontype=="2")//----信息采集工具
			{
				strDelete="delete from s_Input_Template_xh_R where codeid='"+SqlEscape(typeid)+"' and xhtemplateid='"+SqlEscape(templateid)+"'";
			}
			// The delete runs before the inserts, so links left out of viewlist disappear and
			// duplicates are not created when the same list is saved again.
			DataSource.ExecuteNonQuery(strDelete);

			//创建关联关系
			for(int i = 0; i<arrOption.Length; i++)
			{
				string szOption=arrOption[i].ToString();
				string strInsert=string.Empty;
				if(optiontype=="1")//----查询人数模块
				{
					// The fourth inserted value is '1' only for the entry that equals defaultview,
					// and '0' for every other entry.
					if(szOption.ToString() == defaultview.ToString())
					{
						strInsert="INSERT INTO BAP_QUERY_TEMPLATE_RELATION VALUES (newid(),'"+SqlEscape(templateid)+"','"+SqlEscape(szOption)+"','1','0')";
						DataSource.ExecuteNonQuery(strInsert);
					}
					else
					{
						strInsert="INSERT INTO BAP_QUERY_TEMPLATE_RELATION VALUES (newid(),'"+SqlEscape(templateid)+"','"+SqlEscape(szOption)+"','0','0')";
						DataSource.ExecuteNonQuery(strInsert);
					}
				}else if(optiontype=="2")//----信息采集工具
				{
					strInsert="insert into s_Input_Template_xh_R(rid,codeid,inputtemplateid,xhtemplateid) values(newid(),'"+SqlEscape(typeid)+"','"+SqlEscape(szOption)+"','"+SqlEscape(templateid)+"')";
					DataSource.ExecuteNonQuery(strInsert);
				}
			}
			return mapping.FindForward("success");			
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted SQL literal, and turns
		/// null into an empty string; for example a'b becomes a''b.
		/// </summary>
		private static string SqlEscape(string value)
		{
			return value==null?"":value.Replace("'","''");
		}
	}
}
