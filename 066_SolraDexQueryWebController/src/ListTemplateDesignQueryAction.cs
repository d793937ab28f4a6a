/*
 * Builds the list of query templates in one group for the template management page. It reads
 * typeid and optiontype, runs one joined query, folds the result rows so each template appears
 * once, and puts an 11-column DataTable into form.Ctx as "dt" before forwarding to success. With
 * optiontype "2" the related input template names are collected for each template; otherwise its
 * related display template names and its default one are collected. An empty typeid yields the
 * empty table.
 */
using System;
using System.Web;
using System.Collections.Generic; //增加的
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 查询模板管理列表
    /// </summary>
    public class ListTemplateDesignQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public ListTemplateDesignQueryAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 1,组建或取得需要参数
            string classid = QueryWebCommon.GetContextValue(form, request, "typeid");
            string optiontype = QueryWebCommon.GetContextValue(form, request, "optiontype");
            // All columns hold untyped values filled by position through ItemArray below, so the
            // order of these Add calls decides which value lands in which column.
            System.Data.DataTable dt = new System.Data.DataTable();
            DataColumn m_myDataColumn = new DataColumn("TemplateID"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("TemplateName"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("Template_Desc"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("DefaultView"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("displaytemplatename"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("GroupId"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("isdefault"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("IsAdvanced"); dt.Columns.Add(m_myDataColumn);
            
            m_myDataColumn = new DataColumn("MainTable"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("MainField"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("SqlLen"); dt.Columns.Add(m_myDataColumn);
            #endregion

            #region 2,根据类型id获取该类型下所有的模板及默认视图模板
            if ((classid ?? "") != "")
            {
                // Gives one row per template and display-template relation. sqllen is the total
                // byte length of the three SQL texts, for example 100 + 20 + 0 = 120, and it
                // becomes NULL if any of the three is NULL.
                string sql = "select distinct d.TemplateID,rel.isdefault,d.TemplateName,d.Template_Desc,d.GroupId,d.IsAdvanced,d.MainTable,d.MainField,DATALENGTH(d.TemplateSQL)+DATALENGTH(d.WhereSQL)+DATALENGTH(d.JoinSQL) as sqllen,dis.displaytemplatename,d.pindex ";
                sql += "from BAP_QUERY_TEMPLATE d left join BAP_QUERY_TEMPLATE_RELATION rel on rel.templateid = d.templateid ";
                sql += "left join BAP_QUERY_DISPLAY_TEMPLATE dis on rel.displaytemplateid =dis.displaytemplateid ";
                sql += "inner join bap_query_template_group_r  tgr on tgr.QueryTemplateID=d.TemplateID where  tgr.groupid='" + SqlText(classid) + "' ";
                sql += "group by d.TemplateID,rel.isdefault,d.TemplateName,d.Template_Desc,d.GroupId,d.IsAdvanced,d.MainTable,d.MainField,DATALENGTH(d.TemplateSQL)+DATALENGTH(d.WhereSQL)+DATALENGTH(d.JoinSQL),dis.displaytemplatename,d.pindex ";
                // Higher pindex comes first, and within one template the rows with isdefault set
                // come before the others.
                sql += "order by d.pindex desc,d.templateid,rel.isdefault desc ";
                if (optiontype == "2")
                {
                    // For optiontype "2" the query is replaced by one that joins input templates
                    // through s_Input_Template_xh_R and returns inputname, with no relation or
                    // isdefault columns.
                    sql = "select distinct d.TemplateID,d.TemplateName,d.Template_Desc,d.GroupId,d.IsAdvanced,d.MainTable,d.MainField,DATALENGTH(d.TemplateSQL)+DATALENGTH(d.WhereSQL)+DATALENGTH(d.JoinSQL) as sqllen,t.templatename as inputname,d.pindex ";
                    sql += "from BAP_QUERY_TEMPLATE d inner join bap_query_template_group_r  tgr on tgr.QueryTemplateID=d.TemplateID ";
                    sql += "left join s_Input_Template_xh_R xhr on xhr.xhtemplateid=d.templateid ";
                    sql += "left join s_input_template t on t.inputtemplateid=xhr.inputtemplateid ";
                    sql += "where tgr.groupid='" + SqlText(classid) + "' order by d.pindex desc ";
                }
                try
                {
                    DataTable sd = DataSource.ExecuteQuery(sql);
                    if (sd.Rows.Count > 0)
                    {
                        int frow = sd.Rows.Count;
                        #region

                        string templateid = "";
                        string templatename = "";//模板名称
                        string template_desc = "";//模板说明
                        string displaytemplatename = "";//默认视图名称
                        string isdefault = "";//判断视图的是否为默认视图 1为默认视图
                        string groupid = "";//分组id
                        string MainTable = "";
                        string MainField = "";
                        string SqlLen = "";
                        string inputname = "";
                        string templateids = "";
                        // First pass: collects template ids in order of first appearance into
                        // comma-joined text, adding an id only if that text does not already
                        // contain it.
                        for (int i = 0; i < sd.Rows.Count;i++)
                        {
                            templateid = sd.Rows[i]["TemplateID"] + ""; //模板id
                            if (templateid != "" && templateids.IndexOf(templateid) < 0)
                            {
                                templateids = templateids == "" ? templateid:templateids+","+templateid;
                            }
                        }
                       string[] templates= templateids.Split(',');
                        for (int i = 0; i < templates.Length; i++)
                        {
                            templateid = templates[i];
                            // Fetches all rows of one template, keeping the order the query
                            // returned.
                            DataRow[] ds = sd.Select("templateid='" + templateid + "'");
                            if (ds.Length > 0)
                            {
                                string displaytemplatenamess = "";
                                // Both name accumulators are reset for each template, so names
                                // never carry over from the previous template.
                                displaytemplatename = string.Empty;
                                //将重复的视图模板名称相加
                                for (int j = 0; j < ds.Length; j++)
                                {
                                    inputname = string.Empty;
                                    DataRow Row = ds[j];
                                    //查询模板
                                    if (optiontype == "2")
                                    {
                                        // Input template names are joined with commas, and the
                                        // same text is also used as displaytemplatename.
                                        if (!(displaytemplatenamess == ""))
                                        {displaytemplatenamess = displaytemplatenamess + "," + Row["inputname"] ?? "";}
                                        else {displaytemplatenamess = Row["inputname"] + ""; }
                                        //视图变成录入模板 输入模板放到displaytemplatenamess里面
                                        displaytemplatename = displaytemplatenamess;
                                    }
                                    else
                                    {
                                        //视图模板
                                        isdefault = Row["isdefault"] + "";
                                        // A bit column turned into text reads "True" when set, so
                                        // the name from the default relation row becomes
                                        // displaytemplatename. isdefault keeps the value from the
                                        // template's last row.
                                        if (isdefault == "True")
                                        {
                                            displaytemplatename = Row["displaytemplatename"] + ""; //默认视图名称
                                            //默认视图模板放在 displaytemplatename里面
                                        }
                                        // All display names are joined with commas. Rows View1
                                        // (default) and View2 give "View1,View2", while
                                        // displaytemplatename stays "View1".
                                        displaytemplatenamess = displaytemplatenamess == "" ? Row["displaytemplatename"] + "" : displaytemplatenamess + "," + Row["displaytemplatename"] + "";
                                    }
                                    // These fields repeat on every row of a template, so they are
                                    // overwritten on each pass and the last row's values are kept.
                                    templateid = Row["TemplateID"] + ""; //id
                                    templatename = Row["TemplateName"] + "";//名称
                                    template_desc = Row["Template_Desc"] + ""; //说明
                                    groupid = Row["GroupId"] + "";//分类
                                    MainTable = Row["MainTable"] + ""; //主表
                                    MainField = Row["MainField"] + ""; //主键
                                    // inputname is reused here to carry the IsAdvanced value into
                                    // the output row.
                                    inputname = Row["IsAdvanced"] + ""; //是否高级查询 
                                    SqlLen = Row["sqllen"] + ""; //len
                                }
                                DataRow myDataRow = dt.NewRow();
                                // Filled by position: DefaultView receives displaytemplatename,
                                // the displaytemplatename column receives the comma list, and
                                // IsAdvanced receives inputname, which holds IsAdvanced.
                                myDataRow.ItemArray = new object[] { templateid, templatename, template_desc, displaytemplatename, displaytemplatenamess, groupid, isdefault, inputname, MainTable, MainField, SqlLen };
                                dt.Rows.Add(myDataRow);
                            }
                           
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            #endregion

            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
