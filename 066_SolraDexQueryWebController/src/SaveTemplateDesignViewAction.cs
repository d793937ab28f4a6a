/*
 * Creates, edits or copies a query display template, chosen by the request's "type". "Add" inserts
 * a new template. "Modify" rewrites name, description and group but keeps the stored SQL pieces
 * and layout. "Save" copies an existing template and its display columns under a new id. New
 * templates get the next position through GetNextIndex, are linked to the request's node in
 * BAP_Query_Display_Template_Group_R, and are registered as a scheme resource of the session's
 * node by SaveSchemeResource. Any other type, including "Delete", writes nothing and still ends in
 * "success".
 */
using System;
using System.Web;
using SolraDex.Query.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Query.Web.Controller
{
    public class SaveTemplateDesignViewAction : SolraDex.ezWeb.Controller.Action
    {
        public SaveTemplateDesignViewAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_QUERY_DISPLAY_TEMPLATE template = new BAP_QUERY_DISPLAY_TEMPLATE();
            BAP_QUERY_DISPLAY_TEMPLATEDAO templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            // Missing parameters read as empty and are trimmed. Only type is compared exactly as
            // sent.
            string templateName = (request["TemplateName"] ?? "").Trim();
            string templateDesc = (request["TemplateDesc"] ?? "").Trim();
            string groupId = (request["GroupID"] ?? "").Trim();
            string nodeid = (request["nodeid"] ?? "").Trim();
            string templateId = (request["TemplateID"] ?? "").Trim();
            string type = request["type"] ?? "";

            // This branch covers "Add", "Modify" and any unknown type. An unknown type only fills
            // the object and saves nothing.
            if (type != "Delete" && type != "Save")
            {
                template.DisplayTemplateName = templateName;
                template.DisplayTemplateDesc = templateDesc;
                template.GroupId = groupId;
                // The main table name is the group id with "01" appended, e.g. group "B" gives
                // "B01".
                template.MainTable = groupId + "01";
                if (type == "Add")
                {
                    //新增模板，排在分组最后
                    int pindex = GetNextIndex(nodeid);
                    // The id is generated before the save so the same value can go into the group
                    // link row right afterwards.
                    template.DisplayTemplateID = Guid.NewGuid();
                    template.PIndex = pindex;
                    // The object returned by Save replaces the local one, and its
                    // DisplayTemplateID is what the link insert uses.
                    template = templatedao.Save(template);

                    // The insert lists no columns, so its three values depend on the table's
                    // column order: new row id, template id, node id.
                    string strSql = "insert into BAP_Query_Display_Template_Group_R values(newid(),'" + template.DisplayTemplateID + "','" + SqlText(nodeid) + "')";
                    DataSource.ExecuteNonQuery(strSql);

                    // Registration comes after the template row exists, because it stores the
                    // template id.
                    SaveSchemeResource(template);
                }
                else if (type == "Modify")
                {
                    // This check reads the raw TemplateID rather than the trimmed templateId. An
                    // empty value forwards to "failure" with nothing written.
                    if ((request["TemplateID"] ?? "") != "")
                    {
                        //保留原模板的语句与布局
                        BAP_QUERY_DISPLAY_TEMPLATE oldtemplate = templatedao.GetBAP_QUERY_DISPLAY_TEMPLATE(request["TemplateID"].ToString());
                        // Fields the form does not send are copied from the stored template, so
                        // the update keeps the SQL, layout, key count and position.
                        template.SqlSelect = oldtemplate.SqlSelect;
                        template.SqlWhere = oldtemplate.SqlWhere;
                        template.SqlJoin = oldtemplate.SqlJoin;
                        template.SqlOrderBy = oldtemplate.SqlOrderBy;
                        template.IsAdvanced = oldtemplate.IsAdvanced;
                        template.Sql_Desc = oldtemplate.Sql_Desc;
                        template.TemplateHtml = oldtemplate.TemplateHtml;
                        template.TemplateXML = oldtemplate.TemplateXML;
                        template.KeyCount = oldtemplate.KeyCount;
                        template.PIndex = oldtemplate.PIndex;
                        // The update is keyed on the request's TemplateID. new Guid throws if that
                        // text is not a valid GUID.
                        template = templatedao.Update(template, new Guid(request["TemplateID"]));
                    }
                    else
                    {
                        return mapping.FindForward("failure");
                    }
                }
            }
            else if (type == "Save")
            {
                //另存为：复制原模板及其显示列
                if (templateId != "")
                {
                    // The source template must exist. Its group, main table, SQL pieces, key count
                    // and advanced flag are copied, but TemplateHtml and TemplateXML are not.
                    BAP_QUERY_DISPLAY_TEMPLATEDAO sourcedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
                    BAP_QUERY_DISPLAY_TEMPLATE source = sourcedao.GetBAP_QUERY_DISPLAY_TEMPLATE(templateId);

                    template.DisplayTemplateName = templateName;
                    template.DisplayTemplateDesc = templateDesc;
                    template.GroupId = source.GroupId;
                    template.MainTable = source.MainTable;
                    int pindex = GetNextIndex(nodeid);
                    template.DisplayTemplateID = Guid.NewGuid();
                    template.PIndex = pindex;
                    template.SqlSelect = source.SqlSelect;
                    template.SqlWhere = source.SqlWhere;
                    template.SqlOrderBy = source.SqlOrderBy;
                    template.SqlJoin = source.SqlJoin;
                    template.KeyCount = source.KeyCount;
                    template.IsAdvanced = source.IsAdvanced;
                    template.Sql_Desc = source.Sql_Desc;
                    template = templatedao.Save(template);

                    // One batch writes the group link for the new id and then copies every display
                    // column of the source. Each copied column gets a new ColumnId and the new
                    // DisplayTemplateId.
                    string strSql = "insert into BAP_Query_Display_Template_Group_R values(newid(),'" + template.DisplayTemplateID + "','" + SqlText(nodeid) + "');";
                    strSql += "insert into BAP_QUERY_DISPLAY_COLUMNS(ColumnId, DisplayTemplateId, ColumnName, DataType, TblCod, FldCod, DmGrp, ColumnSource, PIndex, Link_Url, Link_Style, Link_Event, IsVisible,IsFilter, OrderR, OrderNum) ";
                    strSql += "SELECT newid() as ColumnId, '" + template.DisplayTemplateID.ToString() + "' as DisplayTemplateId, ColumnName, DataType, TblCod, FldCod, DmGrp, ColumnSource, PIndex, Link_Url, Link_Style, Link_Event, IsVisible,IsFilter, OrderR, OrderNum from BAP_QUERY_DISPLAY_COLUMNS WHERE (DisplayTemplateId = '" + source.DisplayTemplateID.ToString() + "');";
                    DataSource.ExecuteNonQuery(strSql);

                    // The copy is registered as a resource just like a newly added template.
                    SaveSchemeResource(template);
                }
            }

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns the count of link rows whose groupid equals the node id, plus one. For example,
        /// three existing rows give 4. The scalar is concatenated with "" before int.Parse.
        /// </summary>
        private static int GetNextIndex(string nodeid)
        {
            string strSql = "select count(*)+1 from BAP_Query_Display_Template_Group_R where groupid='" + SqlText(nodeid) + "'";
            return int.Parse(DataSource.ExecuteScalar(strSql) + "");
        }

        //将模板登记为当前节点的资源
        private static void SaveSchemeResource(BAP_QUERY_DISPLAY_TEMPLATE template)
        {
            // Uses the session's NODE_ID, not the request's nodeid, both for the node type lookup
            // and for the node link. A missing session value becomes an empty string.
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            string typeSql = " select nodetype from z_nodetree where nodeid='{0}' ";
            string nodetype = DataSource.ExecuteScalar(string.Format(typeSql, SqlText(nodeid))) + "";
            string resourceId = Guid.NewGuid() + "";
            string pointResourceId = Guid.NewGuid() + "";
            // The four inserts share generated values. {1} is the resource id, reused by the point
            // and node type links. {4} is the point resource id, reused by the node link. {0} is
            // the template name, used as name, description and link name. {5} is the template id
            // stored in value1.
            string insertSql = "insert into s_scheme_resource(id,[name],pdesc,[type],value1,value2) values('{1}','{0}','{0}','0005','{5}','') " +
                " insert into s_scheme_point_resource_r(rid,pointid,resourceid) " +
                " select '{4}' as rid,'45b1f50a-3c21-438e-9b18-730fbf72da5d' as pointid,'{1}' as resourceid " +
                " insert into s_scheme_resource_nodetype_r(rid,nodetypeid,resourceid,porder) " +
                " select newid() as rid,'{2}' as nodetypeid,'{1}' as resourceid,'0' as porder " +
                " insert into s_scheme_node_r(rid,nodeid,point_resource,porder,point_resourcename) " +
                " select newid() as rid,'{3}' as nodeid,'{4}' as point_resource,'0' as porder,'{0}' as  point_resourcename ";
            // The arguments follow the placeholder numbers, not the order in which they appear in
            // the SQL text.
            DataSource.ExecuteNonQuery(string.Format(insertSql, SqlText(template.DisplayTemplateName), resourceId, SqlText(nodetype), SqlText(nodeid), pointResourceId, template.DisplayTemplateID));
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
