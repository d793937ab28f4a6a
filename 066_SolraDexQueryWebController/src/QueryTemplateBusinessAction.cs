/*
 * Handles add, modify and delete requests for query templates posted from a form, choosing the
 * path from the request's "type" value. Add and Modify build a template record from the request
 * fields, persist it through BAP_QUERY_TEMPLATEDAO, and then write one relation row per display
 * template listed in DisplayTemplateIDs. Modify first carries the stored SQL and parameter fields
 * over and clears the template's old relation rows, so the list always replaces them rather than
 * adding to them. Delete removes the selected templates and then their relation rows. Each path
 * ends in a "success" or "failure" forward.
 */
using System;
using System.Data.Odbc;
using System.Web;
using System.Web.Mail;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
namespace SolraDex.Query.Web.Controller
{
	public class QueryTemplateBusinessAction : Action
	{
		public QueryTemplateBusinessAction()
		{
			
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO myDAO = new SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO();
			// request["type"] must be present, because ToString is called on it before any branch
			// is chosen.
			if(request["type"].ToString()!="Delete")
			{
				 string templateName= request["TemplateName"].ToString().Trim();
				 string templateDesc= request["Template_Desc"].ToString().Trim();
				 string defaultView = request["DefaultView"].ToString().Trim();
				 string displayTemplateID= request["DisplayTemplateIDs"].ToString().Trim();
				 string GroupID= request["GroupID"].ToString().Trim();

				SolraDex.Query.Data.BAP_QUERY_TEMPLATE myBAP_QUERY_TEMPLATE = new SolraDex.Query.Data.BAP_QUERY_TEMPLATE();
	
				myBAP_QUERY_TEMPLATE.TemplateName = templateName;
				myBAP_QUERY_TEMPLATE.Template_Desc = templateDesc;
				myBAP_QUERY_TEMPLATE.GroupId = GroupID;
		
				// Only GroupID "A" maps to table A01 and field A00; every other value, including
				// an empty one, falls back to B01 and B00.
				if(GroupID == "A")
				{
					myBAP_QUERY_TEMPLATE.MainTable = "A01";
					myBAP_QUERY_TEMPLATE.MainField = "A00";
				}else
				{
					myBAP_QUERY_TEMPLATE.MainTable = "B01";
					myBAP_QUERY_TEMPLATE.MainField = "B00";
				}
		
				if(request["type"].ToString()=="Add")//添加
				{
					// A new GUID is assigned before Save, and the relation loop below reads the
					// TemplateID from the returned object.
					myBAP_QUERY_TEMPLATE.TemplateID = System.Guid.NewGuid();
					myBAP_QUERY_TEMPLATE = myDAO.Save(myBAP_QUERY_TEMPLATE);
				
				}else if(request["type"].ToString() == "Modify")//修改时
				{
					// Without a TemplateID the request fails before anything is written.
					if(request["TemplateID"]!=null&&request["TemplateID"]!="")
					{
						// The stored SQL, parameter HTML and type are copied from the existing
						// record because the form only supplies name, description and group, so
						// Update would otherwise lose them.
						SolraDex.Query.Data.BAP_QUERY_TEMPLATE TemplateInfo = myDAO.GetBAP_QUERY_TEMPLATE(request["TemplateID"].ToString());
						myBAP_QUERY_TEMPLATE.IsAdvanced = TemplateInfo.IsAdvanced;
						myBAP_QUERY_TEMPLATE.JoinSQL = TemplateInfo.JoinSQL;
						myBAP_QUERY_TEMPLATE.ParamHtml = TemplateInfo.ParamHtml;
						myBAP_QUERY_TEMPLATE.ParentBAP_CT_QUERY_TEMPLATE_TYPE = TemplateInfo.ParentBAP_CT_QUERY_TEMPLATE_TYPE;
						myBAP_QUERY_TEMPLATE.TemplateSQL = TemplateInfo.TemplateSQL;
						myBAP_QUERY_TEMPLATE.WhereSQL = TemplateInfo.WhereSQL;
						
						// The TemplateID string must parse as a GUID or the constructor throws a
						// FormatException.
						myBAP_QUERY_TEMPLATE = myDAO.Update(myBAP_QUERY_TEMPLATE,new System.Guid(request["TemplateID"]));
						SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATIONDAO templateRelationDAO = new SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATIONDAO();
						// Old relations are removed here so that the loop below rebuilds the whole
						// set from DisplayTemplateIDs.
						templateRelationDAO.DeletebyTempId(myBAP_QUERY_TEMPLATE.TemplateID.ToString());
					}else
					{
						return mapping.FindForward("failure");
					}	
				}
				
				// IDs are separated by '/', so a trailing separator leaves an empty entry; for
				// example "g1/g2/" gives three entries, and the empty one is skipped below.
				string[] arrTempItemID = displayTemplateID.Split('/');
				if(arrTempItemID.Length>0)
				{
					for(int i=0; i<arrTempItemID.Length; i++)
					{
						if(arrTempItemID[i].Trim() == "")
						{
							continue;
						}
						System.Guid displaytemplateid = new System.Guid(arrTempItemID[i]);
						System.Guid relationid = System.Guid.NewGuid();
						SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATIONDAO tempRelationDAO = new SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATIONDAO();
						SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATION myBAP_QUERY_TEMPLATE_RELATION = new SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATION();
						myBAP_QUERY_TEMPLATE_RELATION.DisplayTemplateID = displaytemplateid;
						myBAP_QUERY_TEMPLATE_RELATION.TemplateID = myBAP_QUERY_TEMPLATE.TemplateID;
						myBAP_QUERY_TEMPLATE_RELATION.RelationID = relationid;
						// Guid.ToString produces lowercase hyphenated text, so DefaultView only
						// marks a relation as default when it is written in that same form.
						if(defaultView == displaytemplateid.ToString())
						{
							myBAP_QUERY_TEMPLATE_RELATION.IsDefault = true;
						}
						myBAP_QUERY_TEMPLATE_RELATION = tempRelationDAO.Save(myBAP_QUERY_TEMPLATE_RELATION);
					}
			
				}
			}else if(request["type"].ToString()=="Delete")
			{
				// SelectedItems is a comma-separated list of template IDs, and a missing or empty
				// list sends the request to "failure".
				string str=request["SelectedItems"]==null?"":request["SelectedItems"];
					
				if(str!="")
				{
					// The whole list is passed as one quoted literal with its single quotes
					// doubled, so "x,y" is passed as "'x,y'".
					myDAO.DeleteArray("'"+str.Replace("'","''")+"'");
					
					string[] arr=str.Split(',');
					if(arr.Length>0)
					{
						SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATIONDAO templateRelationDAO = new SolraDex.Query.Data.BAP_QUERY_TEMPLATE_RELATIONDAO();
						for(int i=0;i<arr.Length;i++)
						{
							// Relation rows are deleted one template ID at a time, using the same
							// comma split.
							templateRelationDAO.DeletebyTempId(arr[i].ToString());
						}
					}
				}else
				{
					return mapping.FindForward("failure");
				}
			}

			return mapping.FindForward("success");
		}
	}
}
