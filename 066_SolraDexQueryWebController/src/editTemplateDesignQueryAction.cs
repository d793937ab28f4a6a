/*
 * Handles the add, modify, delete and save-as screens for query templates, dispatching on the
 * "type" value. Every call loads all display templates as "viewlist". Add puts a new GUID, Modify
 * and Save load the template by id (Save blanks its name and description), and Delete removes each
 * listed template with one batch of SQL per id. For types other than Delete and Save, the field
 * groups for the given systemid are also loaded as "dtgrp". Delete forwards to "deltemp", and
 * every other type forwards to "success".
 */
using System;
using System.Web;
using System.Collections;
using System.Collections.Generic; //增加的
using NVelocity.Context;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class editTemplateDesignQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public editTemplateDesignQueryAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获取查询模板管理树形菜单类型
            string type = QueryWebCommon.GetContextValue(form, request, "type");
            // 获取模板视图
            IList result = new ArrayList();
            BAP_QUERY_TEMPLATE_RELATIONDAO _bap_query_template_relationdao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
            string nodeid = QueryWebCommon.GetContextValue(form, request, "nodeid");
            BAP_QUERY_DISPLAY_TEMPLATEDAO dao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            result = dao.GetBAP_QUERY_DISPLAY_TEMPLATE();

            //根据操作类型重新封装数据到ctx上下文对象
            switch (type)
            {
                case "Add"://增加模板查询
                    // A fresh GUID per Add request gives the new template its id before it is
                    // saved.
                    form.Ctx.Put("guid", Guid.NewGuid());
                    break;
                case "Modify"://修改模板查询
                    #region 
                    string id = QueryWebCommon.GetContextValue(form, request, "id");
                    BAP_QUERY_TEMPLATE template = new BAP_QUERY_TEMPLATE();
                    BAP_QUERY_TEMPLATEDAO query_template = new BAP_QUERY_TEMPLATEDAO();
                    template = query_template.GetBAP_QUERY_TEMPLATE(id.ToString());
                    // The default display template id is looked up first, and then its name is
                    // looked up from that id.
                    string defaultview = _bap_query_template_relationdao.GetDefaultDisplayTemplateID(id.ToString());
                    string defaultviewname = _bap_query_template_relationdao.GetDisplayTemplateIDName(defaultview.ToString());
                    form.Ctx.Put("template", template);
                    form.Ctx.Put("defaultviewid", defaultview);
                    form.Ctx.Put("defaultviewname", defaultviewname);
                    #endregion
                    break;
                case "Delete"://删除模板查询
                    #region
                    string templist = QueryWebCommon.GetContextValue(form, request, "templist");
                    // templist is comma-separated, so "a,b" deletes two templates; an empty
                    // templist gives a single empty id.
                    string[] templates = templist.Split(',');
                    //解析参数templist获取模板id数组
                    for (int i = 0; i < templates.Length; i++)
                    {
                        string templateid = SqlText(templates[i]);
                        // Notifications are deleted first, through a subselect on
                        // Rmd_Reminder_Query_r. If the link rows went first, that subselect would
                        // find nothing and the notifications would stay.
                        string sqldel = " delete from rmd_notify where reminderid in (select reminderid from Rmd_Reminder_Query_r where templateid='" + templateid + "'); ";
                        sqldel = sqldel + " delete from Rmd_Reminder_Query_r where templateid='" + templateid + "'; ";
                        sqldel = sqldel + " delete from bap_query_template where templateid ='" + templateid + "';";
                        sqldel = sqldel + " delete from S_SCHEME_RESOURCE where value1='" + templateid + "' ;";
                        DataSource.ExecuteNonQuery(sqldel);
                    }
                    #endregion
                    break;
                case "Save":
                    string tempid = QueryWebCommon.GetContextValue(form, request, "id");
                    BAP_QUERY_TEMPLATE template_temp = new BAP_QUERY_TEMPLATE();
                    BAP_QUERY_TEMPLATEDAO query_template_temp = new BAP_QUERY_TEMPLATEDAO();
                    template_temp = query_template_temp.GetBAP_QUERY_TEMPLATE(tempid.ToString());
                    // Name and description are blanked so the form shows the template's other
                    // settings with empty name and description fields.
                    template_temp.TemplateName = "";
                    template_temp.Template_Desc = "";
                    form.Ctx.Put("template", template_temp);
                    break;
            }

            #region 取得系统模块
            if (type != "Delete" && type != "Save")
            {
                String systemid = QueryWebCommon.GetContextValue(form, request, "systemid");

                // The CASE gives groups A to D fixed titles and uses GroupDsc for every other
                // grpcod. DISTINCT collapses the one-row-per-field output of the joins.
                string s = " select distinct grp.*,(case grp.grpcod when 'A' then '人员' when 'B' then '单位' when 'C' then '党员' when 'D' then '组织' else grp.GroupDsc end ) as title from s_fieldsdefine field inner join s_fielddefine_sysid fs on field.id=fs.s_fielddefineid ";
                s += " inner join s_infsetdefine tb on field.tblcod=tb.tblcod inner join s_groupdefine grp on tb.grpcod = grp.grpcod where fs.systemid='" + SqlText(systemid) + "' order by grp.groupprop";
                DataTable dt = DataSource.ExecuteQuery(s);
                form.Ctx.Put("dtgrp", dt);
                 
                 
            }
            #endregion

            form.Ctx.Put("nodeid", nodeid);
            form.Ctx.Put("type", type);
            form.Ctx.Put("viewlist", result);
            // Delete has its own forward; every other type, including an unmatched one, goes to
            // success.
            if (type == "Delete")
            {
                return mapping.FindForward("deltemp");
            }
            else
            {
                return mapping.FindForward("success");
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes for a SQL literal; null becomes "".
            return (value ?? "").Replace("'", "''");
        }

    }
}
