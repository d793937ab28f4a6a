/*
 * Shows which display or input templates are linked to one query template. It loads the query
 * template by nodeid, looks up its default display template id, and uses optiontype to choose both
 * the list of candidate templates and the SQL that returns the ids already linked. Option "1" uses
 * the system's display templates and BAP_QUERY_TEMPLATE_RELATION; option "2" uses the system's
 * input templates from GetSys_InputTemplate and s_Input_Template_xh_R. The candidate list, the
 * linked-id table, the default view id, the node id and the template id all go into form.Ctx for
 * the success view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Query.Data;
using SolraDex.Query.Web;
namespace SolraDex.Query.Web.Controller
{
    class ListViewTemplateAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //nodeId类型id，templateId模板id
            string nodeid = QueryWebCommon.GetContextValue(form, request, "nodeid");
            string systemid = QueryWebCommon.GetContextValue(form, request, "systemid");
            string optiontype = QueryWebCommon.GetContextValue(form, request, "optiontype");
            BAP_QUERY_TEMPLATE template = new BAP_QUERY_TEMPLATE();
            BAP_QUERY_TEMPLATEDAO query_template = new BAP_QUERY_TEMPLATEDAO();
            template = query_template.GetBAP_QUERY_TEMPLATE(nodeid.ToString());

            IList viewList = new ArrayList();
            BAP_QUERY_TEMPLATE_RELATIONDAO relationdao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
            string defaultview = relationdao.GetDefaultDisplayTemplateID(nodeid.ToString());
            if (defaultview != "")
            {
                string defaultviewname = relationdao.GetDisplayTemplateIDName(defaultview.ToString());
            }
            // The id used in the SQL below comes from the loaded template object rather than from
            // the nodeid text.
            string templateid = template.TemplateID.ToString();
            string sql = "";
            IList displayTempList = null;
              DataTable dt=new DataTable();
            if (optiontype == "1")
            {
                BAP_QUERY_DISPLAY_TEMPLATEDAO dao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
                sql = "select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where TemplateID ='" + templateid + "'";
                displayTempList = dao.GetSys_BAP_QUERY_DISPLAY_TEMPLATE(systemid);
            }
            else if (optiontype == "2")
            {
                displayTempList = GetSys_InputTemplate(systemid);
                sql = "select inputTemplateID from s_Input_Template_xh_R where xhtemplateid='" + templateid + "'";
            }

             dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("nodeid", nodeid);         
            form.Ctx.Put("viewList", displayTempList);
            form.Ctx.Put("viewdt", dt);
            form.Ctx.Put("defaultviewid", defaultview);
            form.Ctx.Put("templateid", templateid);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 获取系统子模块下的录入模板
        /// </summary>
        /// <param name="sysid"></param>
        /// <returns></returns>
        private IList GetSys_InputTemplate(string sysid)
        {
            IList list = null;
            // An empty sysid returns null, and so does a system with no input templates, so
            // viewList may be null in the view.
            if (sysid != "")
            {
                // Selects input templates whose group belongs to the system, in porder order. The
                // DISTINCT applies to (inputtemplateid, groupid) pairs, so a template in two of
                // the system's groups comes back twice.
                string sql = "select * from dbo.s_Input_Template inner join (select distinct inputtemplateid,groupid from dbo.s_Input_Template_Group_R where groupid in (select groupid from dbo.s_Input_Template_Group where systemid='" + (sysid ?? "").Replace("'", "''") + "') ) gi on s_Input_Template.inputtemplateid=gi.inputtemplateid order by porder";
                DataTable ds = DataSource.ExecuteQuery(sql);
                if (ds.Rows.Count > 0)
                {
                    // The list holds the DataRow objects of the result table itself, one per row.
                    list = new ArrayList(ds.Rows.Count);
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        list.Add(ds.Rows[i]);
                    }
                }
            }
            return list;
        }
    }
}
