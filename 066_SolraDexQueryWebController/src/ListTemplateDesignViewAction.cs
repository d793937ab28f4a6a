/*
 * Prepares the display template list for one group. It loads the group's display templates through
 * the DAO as "templateList". It also builds "displayitems", a two-column table that pairs each
 * display template id in the group with the comma-joined names of its visible columns in pindex
 * order. Both go into form.Ctx before forwarding to success, and an empty typeid leaves both
 * empty.
 */
using System;
using System.Web;
using System.Collections;
using NVelocity.Context;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Query.Data;
using SolraDex.GBXXGL.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 查询模板管理视图管理列表
    /// </summary>
    public class ListTemplateDesignViewAction : SolraDex.ezWeb.Controller.Action
    {
        public ListTemplateDesignViewAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 1,组建或取得需要参数
            string classid = QueryWebCommon.GetContextValue(form, request, "typeid");
            IList views = new ArrayList(); //视图列表容器
            IList templateList = new ArrayList(); //模板列表容器

            System.Data.DataTable dt = new System.Data.DataTable();
            DataColumn m_myDataColumn = new DataColumn("DisplayTemplateID"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("DisplayItems"); dt.Columns.Add(m_myDataColumn);
            BAP_QUERY_DISPLAY_TEMPLATEDAO templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            #endregion

            #region 2,根据类型id获取该类型下所有的模板及默认视图模板
            if ((classid ?? "") != "")
            {
                templateList = templatedao.GetBAP_QUERY_DISPLAY_TEMPLATE_BY_TYPEID(classid.ToString(),"");

                string sql = "select distinct d.DisplayTemplateID from BAP_QUERY_DISPLAY_TEMPLATE d inner join BAP_Query_Display_Template_Group_R as tgr on tgr.DisplayTemplateID=d.DisplayTemplateID where tgr.groupid='" + SqlText(classid) + "'";
                DataTable sd = DataSource.ExecuteQuery(sql);
                // Runs one extra query per display template. Visible columns Name and Age give
                // "Name,Age", and a template with no visible columns gets "".
                for (int i = 0; i < sd.Rows.Count; i++)
                {
                    string tempDispalyStr = string.Empty;
                    // The id from the first query is inserted directly into this SQL text.
                    DataTable testdt = DataSource.ExecuteQuery("select ColumnName from BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='" + sd.Rows[i][0].ToString() + "' and IsVisible=1 order by pindex");
                    for (int j = 0; j < testdt.Rows.Count; j++)
                    {
                        tempDispalyStr = tempDispalyStr == "" ? testdt.Rows[j][0].ToString() : tempDispalyStr + "," + testdt.Rows[j][0].ToString();
                    }

                    DataRow myDataRow;
                    myDataRow = dt.NewRow();
                    myDataRow.ItemArray = new object[] { sd.Rows[i][0].ToString(), tempDispalyStr };
                    dt.Rows.Add(myDataRow);
                }
           
            }
            #endregion

            form.Ctx.Put("templateList", templateList);
            form.Ctx.Put("displayitems", dt);
            return mapping.FindForward("success");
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
