/*
 * Lists the display templates a user may see and, for each, the comma-joined names of its display
 * columns. Execute picks one SQL statement based on group, typeid, or neither, and each choice
 * joins the right subquery from UserRight.GetDisplayTemplateRight. For session system 2000, that
 * statement is replaced by a query by type plus the user's own templates for a group code derived
 * from codevalue. GetColumns then loads each template's columns through the DAO. The template
 * table, column names and an onchange handler go into the context only when rows come back.
 */
namespace SolraDex.Query.Web.Controller
{
	using System;
    using System.Collections;
	using System.Data;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.Query.Data;
	using SolraDex.GBXXGL.Web;
	using SolraDex.Query.Web.Controller;
	/// <summary>
	/// 获取显示列表模板ID及文本
	/// </summary>
    class SuperQueryTemplateAction : SolraDex.ezWeb.Controller.Action 
	{
	    public SuperQueryTemplateAction()
		{
		
		}
	    public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping) 
		{
			BAP_QUERY_DISPLAY_TEMPLATEDAO t = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
			string group				= QueryWebCommon.GetContextValue(request,form,"group");

			string typeID				= QueryWebCommon.GetContextValue(request,form,"typeid");
			string codevalue			= QueryWebCommon.GetContextValue(form, request, "codevalue");
			// A non-empty codevalue replaces typeID with the code id that TemplateTypeListAction
			// looks up for it.
			if (codevalue != "")
			{
				TemplateTypeListAction ter = new TemplateTypeListAction();
				typeID = ter.GetCodeIDByCodeValue(codevalue);
			}

			string Disright=UserRight.GetDisplayTemplateRight();
			DataTable dt						= null;
			string sqlstr						=  "";
			// The three branches are exclusive: group wins over typeID, and the last applies only
			// when both are empty.
			if (group != "")
			{
				sqlstr = "select  bd.* from bap_query_display_template as bd inner join (" + Disright + ") as Disright on Disright.DisplayTemplateID =bd.DisplayTemplateID where bd.groupid='"+(group + "").Replace("'", "''")+"'";
			}
			if (group == "" && typeID != "")
			{
				sqlstr = "select  bd.* from bap_query_display_template as bd inner join (" + Disright + ") as Disright on Disright.DisplayTemplateID =bd.DisplayTemplateID inner join BAP_Query_Display_template_group_r as gr on gr.DisplayTemplateID =bd.DisplayTemplateID inner join BAP_CT_QUERY_TEMPLATE_TYPE as ttype on ttype.codeid=gr.groupid where codeid='"+(typeID + "").Replace("'", "''")+"'";
			}
			if (typeID == "" && group == "")
			{
				sqlstr = "select  bd.* from bap_query_display_template as bd inner join (" + Disright + ") as Disright on Disright.DisplayTemplateID =bd.DisplayTemplateID ";
			}

			string tSystemID = System.Web.HttpContext.Current.Session["System_ID"] + "";
			// For system 2000 the statement built above is discarded, and this query has no
			// Disright join.
			if (tSystemID == "2000")
			{
				string grpcod = "A1";
				// Code values not listed keep the default A1.
				switch (codevalue.ToLower().Trim())
				{
					case "dyxxgl_display_template_3": grpcod = "A1"; break;
					case "dyxxgl_display_template_4": grpcod = "A2"; break;
					case "dyxxgl_display_template_5": grpcod = "A3"; break;
					case "dyxxgl_display_template_6": grpcod = "A4"; break;
					case "dyxxgl_display_template_1": grpcod = "B"; break;
					case "dyxxgl_display_template_2": grpcod = "D"; break;
				}
				sqlstr = "select distinct bd.displaytemplateid,bd.DisplayTemplateName,bd.displaytemplatedesc,bd.pindex from bap_query_display_template as bd inner join BAP_Query_Display_template_group_r as gr on gr.DisplayTemplateID =bd.DisplayTemplateID inner join BAP_CT_QUERY_TEMPLATE_TYPE as ttype on ttype.codeid=gr.groupid inner join BAP_QUERY_TEMPLATE_RELATION as br on br.DisplayTemplateID=gr.DisplayTemplateID where codeid='" + (typeID + "").Replace("'", "''") + "'  union select  bd.displaytemplateid,bd.DisplayTemplateName ,bd.displaytemplatedesc,bd.pindex from bap_query_display_template as bd ,bap_user_grp_displaytemplate_r as br where bd.displayTemplateid=br.displayTemplateid and br.grpcod='" + grpcod + "' and br.userid='" + UserRight.GetUserId() + "' and systemid='2000' order by bd.pindex ";
			}
			dt=DataSource.ExecuteQuery(sqlstr);

            // With no rows nothing is put, so the page gets no ColumnName, Template or event
            // values.
            if (dt != null && dt.Rows.Count > 0)
            {
                IList columnNames = GetColumns(dt);
                form.Ctx.Put("ColumnName", columnNames);
                form.Ctx.Put("Template", dt);
                form.Ctx.Put("event", "onchange=\"LoadColumnsNames(this.selectedIndex)\"");
            }


			return mapping.FindForward("success");       
		}
		/// <summary>
		/// Returns one entry per row, in row order, so entry i matches row i of dt and the page can
		/// pick it by selectedIndex. flag is reset to false on every pass, so every row is
		/// processed. An empty table returns null.
		/// </summary>
		private IList GetColumns(DataTable dt)
		{
			IList columnNames = null;
			bool flag = false;
			if (dt.Rows.Count > 0)
			{
				columnNames = new ArrayList();
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					DataRow dr = dt.Rows[i];
					if (!flag)
					{
						//加表头所有列						
						BAP_QUERY_DISPLAY_COLUMNSDAO cDAO = new BAP_QUERY_DISPLAY_COLUMNSDAO();
						IList columns = cDAO.GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(dr["DisplayTemplateID"].ToString(), 1);
						BAP_QUERY_DISPLAY_COLUMNS col = new BAP_QUERY_DISPLAY_COLUMNS();
						string colName = "";
						if (columns != null)
						{
							if (columns.Count > 0)
							{
								for (int j = 0; j < columns.Count; j++)
								{
									col = (BAP_QUERY_DISPLAY_COLUMNS)columns[j];
                                    // A column name ending in "00" is shown as 序号; e.g. columns
                                    // "A00" and "Name" give "序号,Name".
                                    string colNameAlia = col.ColumnName.EndsWith("00") ? "序号" : col.ColumnName;
                                    colName = (colName == "" ? colNameAlia : colName + "," + colNameAlia);
								}
							}
						}
						// A template with no columns still adds an empty string, which keeps the
						// indexes aligned with the rows.
						columnNames.Add(colName);
					}
					flag = false;
				}
			}
			return columnNames;
		}
	}
}
