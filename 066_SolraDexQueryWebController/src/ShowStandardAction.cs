/*
 * Loads what the simple-mode condition page shows for one query template: its stored
 * sub-conditions in ItemID order, and its main table, template SQL and where SQL. All of these are
 * read with direct SQL through DataSource and put into the form context.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 进入简便模式查询查询条件设置界面
    /// </summary>
    public class ShowStandardAction : Action
    {
        #region IAction 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
                                              ActionMapping mapping)
        {
            //值的获取
            string strTemId = QueryWebCommon.GetContextValue(form, request, "tempId");

            // A null id becomes an empty string, and single quotes are doubled before the id is
            // placed in the SQL literal.
            string strSafeTemId = (strTemId ?? "").Replace("'", "''");

            //获取条件所对应的子条件

            string strSql = "SELECT * FROM BAP_QUERY_TEMPLATEDESC Where templateid='" + strSafeTemId + "' order by ItemID";

            DataTable dtSubWhere = DataSource.ExecuteQuery(strSql);

            // "dtSubWhere" is put only when at least one sub-condition exists, so the view must
            // handle its absence.
            if (dtSubWhere.Rows.Count > 0)
                form.Ctx.Put("dtSubWhere", dtSubWhere);

            //根据模板ID获取主表名称和系列语句

            strSql = "SELECT MainTable,templateSql,WhereSQL FROM BAP_QUERY_TEMPLATE Where templateid='" + strSafeTemId + "'";

            DataTable dtTemplate = DataSource.ExecuteQuery(strSql);

            string strMainTable = "";
            string strTemplateSql = "";
            string strWhereSql = "";

            // Without a template row, the three values are put as empty strings.
            if (dtTemplate.Rows.Count > 0)
            {
                strMainTable = dtTemplate.Rows[0]["MainTable"].ToString();
                strTemplateSql = dtTemplate.Rows[0]["templateSql"].ToString();
                strWhereSql = dtTemplate.Rows[0]["WhereSQL"].ToString();
            }

            form.Ctx.Put("mainTable", strMainTable);
            form.Ctx.Put("templateSql", strTemplateSql);
            form.Ctx.Put("whereSql", strWhereSql);

            //获取表名

            strSql = "SELECT * FROM s_InfsetDefine where GrpCod in ('A','B')";

            DataTable dtTableName = DataSource.ExecuteQuery(strSql);

            return mapping.FindForward("success");
        }

        #endregion
    }
}
