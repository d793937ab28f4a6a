/*
 * Adds, modifies or deletes display templates according to the request's "type" value, then
 * forwards to "success" or "failure". Add and Modify build a template from TemplateName,
 * Template_Desc and GroupID. Add gives it a new Guid and saves it. Modify first copies the stored
 * SQL parts, key count, HTML and XML from the existing record, so only the name, description and
 * group change, and then updates that record. Delete passes the SelectedItems text to DeleteArray
 * as it stands.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;

using SolraDex.Query.Data;


namespace SolraDex.Query.Web.Controller
{
    public class QueryDisplayTemplateBusinessAction : Action
    {

        public QueryDisplayTemplateBusinessAction():base()
        { }


        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            #region 处理
            BAP_QUERY_DISPLAY_TEMPLATEDAO tdao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            // Every type other than "Delete" lands here. A type that is neither "Add" nor "Modify"
            // saves nothing, yet still puts the unsaved template into the context.
            if (request["type"].ToString() != "Delete")
            {
                string TemplateName = request["TemplateName"].ToString().Trim();
                string TemplateDesc = request["Template_Desc"].ToString().Trim();
                string GroupID = request["GroupID"].ToString().Trim();

                BAP_QUERY_DISPLAY_TEMPLATE template = new BAP_QUERY_DISPLAY_TEMPLATE();

                template.DisplayTemplateName = TemplateName;
                template.DisplayTemplateDesc = TemplateDesc;
                template.GroupId = GroupID;
                
                if ( request["type"].ToString() == "Add" )
                {
                    template.DisplayTemplateID = Guid.NewGuid();
                    template = tdao.Save(template);
                }
                else if ( request["type"].ToString() == "Modify" )
                {
                    // Failure is returned when no TemplateID is given or no stored template
                    // matches it.
                    if ((request["TemplateID"] + "") != "")
                    {
                       BAP_QUERY_DISPLAY_TEMPLATE tempEntity = tdao.GetBAP_QUERY_DISPLAY_TEMPLATE(request["TemplateID"].ToString());

                        if(null==tempEntity)
                        {
                            return mapping.FindForward("failure");
                        }

                        template.KeyCount = tempEntity.KeyCount;
                        template.SqlJoin = tempEntity.SqlJoin;
                        template.SqlOrderBy = tempEntity.SqlOrderBy;
                        template.SqlSelect = tempEntity.SqlSelect;
                        template.SqlWhere = tempEntity.SqlWhere;
                        template.TemplateHtml = tempEntity.TemplateHtml;
                        template.TemplateXML = tempEntity.TemplateXML;

                        template = tdao.Update(template, new Guid(request["TemplateID"]));
                    }
                    else
                    {
                        return mapping.FindForward("failure");
                    }
                }
                form.Ctx.Put("template", template);
            }
            else if ( request["type"].ToString() == "Delete" )
            {
                string SelectedItems = ( request["SelectedItems"] + "" );
                // An empty selection ends at "failure" without touching the database.
                if ( SelectedItems != "")
                {
                    tdao.DeleteArray(SelectedItems);
                }
                else
                {
                    return mapping.FindForward("failure");
                }
            }
            #endregion

            return mapping.FindForward("success");
        }
    }
}
