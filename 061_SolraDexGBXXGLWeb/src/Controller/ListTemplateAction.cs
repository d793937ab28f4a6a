/*
 * Loads the data for one node's input-template list. Execute may first fetch a single person's
 * modification rows for the node. It then fetches the node's input templates and puts them, with
 * the node id and name, into the form context before forwarding to success.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using System;
    using SolraDex.ezWeb;
    using SolraDex.ezWeb.Action;
    using System.Data;
    using SolraDex.ezWeb.Controller;
    using System.Data.SqlClient;

    class ListTemplateAction : SolraDex.ezWeb.Controller.Action
    {
        public ListTemplateAction()
        { }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //得到传过来的条块节点，1.第一定义跟条块相关的输入模板.2.联系输入模板列表
            string nodeid = request["nodeid"];
            string nodename = request["nodename"];
            string personid = request["personid"];
            string safeNodeid = (nodeid ?? "").Replace("'", "''");
      
             
             // Only a single person id is used, so a comma-separated list skips this lookup and
             // leaves orddt unset.
             if (!string.IsNullOrEmpty(personid) && personid.IndexOf(",")<0)
             {
                // Surrounding spaces and single quotes are stripped before embedded quotes are
                // doubled, so 'P1' and P1 select the same rows.
                string safePersonid = personid.Trim().Trim('\'').Replace("'", "''");
                string ordsql = "SELECT * FROM A01_Infoset_Modify_R where a00 = ('" + safePersonid + "') and Nodeid = '"+safeNodeid+"'";
                DataTable orddt = DataSource.ExecuteQuery(ordsql);
                form.Ctx.Put("orddt", orddt);
             }




            // A null nodeid also passes this test, and the query then runs with an empty node id.
            if (nodeid != "")
            {
                // Selects the templates linked to this node's point resources for one fixed point.
                // Only templates in groups under one fixed parent group are kept, ordered by
                // porder.
                string dtsql = "SELECT nr.point_resourcename, pt.RESOURCEID AS inputtemplateid,tin.porder"
                         + " FROM S_SCHEME_NODE_R nr INNER JOIN  "
                        + "(SELECT pr.*, s.NAME AS rname "
                        + "FROM S_SCHEME_POINT_RESOURCE_R pr INNER JOIN "
                        + "S_SCHEME_RESOURCE s ON pr.RESOURCEid = s.ID WHERE (pr.POINTID = '{3F3B9CCE-2D61-4860-89FB-BB31B97DB585}')) pt ON pt.RID = nr.POINT_RESOURCE"
                        + " inner join s_Input_Template tin on tin.inputtemplateid=pt.RESOURCEID"
                        + " INNER JOIN (SELECT inputtemplateid FROM s_Input_Template_Group_R WHERE (GroupID IN (SELECT GroupID"
                        + " FROM s_Input_Template_Group WHERE (ParentID = '{A8772331-A3A3-4298-940B-4537CA9F03DE}')))) pp"
                        + " on  pp.inputtemplateid =pt.RESOURCEID"
                        + " WHERE (nr.NODEID = '" + safeNodeid + "')order by tin.porder";
                DataTable nodedt = DataSource.ExecuteQuery(dtsql);
                form.Ctx.Put("nodedt", nodedt);
                form.Ctx.Put("nodeid", nodeid);
                form.Ctx.Put("nodename", nodename);
             }
            
            return mapping.FindForward("success");
        }
    }
}
