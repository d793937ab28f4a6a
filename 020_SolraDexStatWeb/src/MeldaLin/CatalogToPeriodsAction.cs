/*
 * Edits which report catalogs belong to a period. A request without an action parameter loads
 * every catalog and marks those already linked to the period in Stat_RptPeriodsCatalog_R. It then
 * forwards to "success" so the view can draw a checkbox tree. A request with an action parameter
 * replaces the period's links with the comma-separated CheckedStr list and forwards to "sencond".
 * Both paths use the period id taken from Pid, or the built-in default, and put it in the view
 * context.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin
{
	class CatalogToPeriodsAction : SolraDex.ezWeb.Controller.Action
	{
		public CatalogToPeriodsAction()
		{

		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response,
				ActionForm form, ActionMapping mapping)
		{
			Stat_RptCatalogDAO page = new Stat_RptCatalogDAO();

			// This default period id is used when the request carries no Pid. Quotes in a supplied
			// value are doubled so the value stays inside the SQL string literals below.
			string Pid = "{C5A9687D-3E5A-49D9-801F-EC16603D5FE2}";
			if (request["Pid"] != null)     //如果链接页面有Pid参数，则将默认值变更为链接页面传递过来的值
				Pid = request["Pid"].Replace("'", "''");
			
			
			form.Ctx.Put("Pid", Pid);      
			
			if (request["action"] == null)
			{
				IList objects = null;
				//查找信息
				objects = page.GetStat_RptCatalog();
				string strSql = "select cid from Stat_RptPeriodsCatalog_R where pid='"+Pid+"'";     //查询当前选中的上报信息
				DataTable dt = DataSource.ExecuteQuery(strSql);
				// Joins the linked cids with commas, e.g. rows A, B, C give "A,B,C". With no rows,
				// cids stays empty.
				string cids = "";
				if (dt.Rows.Count > 0)
				{
					cids = dt.Rows[0][0].ToString();
					for (int i = 1; i < dt.Rows.Count; i++)
					{
						cids = cids+","+dt.Rows[i][0].ToString();
					}
				}
				foreach (Stat_RptCatalog item in objects)         //选中已选中的上报节点
				{
					if (page.IsChecked(item.Cid.ToString(), cids) == "1")
						item.IsChecked = "1";
					else
						item.IsChecked = "0";
				}
				
				form.Ctx.Put("objects", objects);				//填充checkbox树
				form.Ctx.Put("cids", cids);
				form.Ctx.Put("dao", page);
				return mapping.FindForward("success");
			}
			else
			{
				//将checked的页面选择插入数据库

				string strSql = "delete from Stat_RptPeriodsCatalog_R where pid='"+Pid+"'";    //删除改变选择条件后的上报信息
				// All existing links are removed before the selected ones are inserted again, so
				// catalogs unchecked in the form disappear. A missing or empty CheckedStr
				// therefore leaves the period with no catalogs.
				DataSource.ExecuteNonQuery(strSql);
				string sCheckedStr = "";
				if(request["CheckedStr"]!=null)
					sCheckedStr = request["CheckedStr"].Replace("'", "''");
				char[] separator = new Char[]{','};
				string[] arrStr = sCheckedStr.Split(separator);
				Stat_RptCatalogDAO dao7 = new Stat_RptCatalogDAO();
				for(int i=0; i < arrStr.Length; i++)
				{
					string cid = arrStr[i];
					// Empty entries from leading, trailing or doubled commas are skipped.
					if(cid!="")
					{
						Stat_RptCatalog catalog = dao7.GetStat_RptCatalog(cid);     //更改选中的节点
						{
							// Each link row copies the catalog's description and its start and end
							// times as they are at the moment of saving.
							strSql = "insert into Stat_RptPeriodsCatalog_R values('"+Pid+"','"+cid+"','"+(catalog.Description + "").Replace("'", "''")+"','"+catalog.StartTime+"','"+catalog.EndTime+"')";
							DataSource.ExecuteNonQuery(strSql);					//向单位报表数中插入数据
						}
					}
				}
				return mapping.FindForward("sencond");
			}
		}
	}
}
