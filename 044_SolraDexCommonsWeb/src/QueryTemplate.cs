/*
 * Runs a query defined by a query template and a display template. Execute reads the paging, sort
 * and template parameters, turns a page number into a start row, and stores the result as dqr for
 * the success view. Query loads the display template's SELECT and JOIN, plus the query template's
 * main table, key field, join and where text. It wraps these with the caller's extra condition
 * into an IN filter on the key field, picks a default order and direction, and passes the SQL to
 * the base Query. The display template's keyCount is attached to the result.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using NVelocity;
using NVelocity.Context;
using System.Data;
using SolraDex.BAP.Util.DB;
using System.Text;
using System.Text.RegularExpressions;

namespace SolraDex.Commons.Web
{
    /// <summary>
    /// 模板查询
    /// </summary>
    public class QueryTemplate : QueryBase
    {
        #region 重载 Execute

        public override ActionForward Execute(HttpRequest request,
            HttpResponse response,
            ActionForm form,
            ActionMapping mapping
            )
        {
            string start = QueryWebCommon.GetContextValue(form, request, "start");
            string limit = QueryWebCommon.GetContextValue(form, request, "limit");
            string page = QueryWebCommon.GetContextValue(form, request, "page");
            string sort = QueryWebCommon.GetContextValue(form, request, "sort");
            string dir = QueryWebCommon.GetContextValue(form, request, "dir");
            string templateid = QueryWebCommon.GetContextValue(form, request, "templateid");
            string displaytemplateid = QueryWebCommon.GetContextValue(form, request, "displaytemplateid");
            string subsql = QueryWebCommon.GetContextValue(form, request, "subsql");
            
            // start and limit must be integers, since int.Parse throws otherwise.
            int s = int.Parse(start);
            int l = int.Parse(limit);
            // A page number overrides start: limit 20 and page 3 give start 40.
            if (page != "")
            {
                int p = int.Parse(page);
                s = l * (p - 1);
            }

            VelocityContext context = new VelocityContext();
            DQueryResult data = Query(templateid,displaytemplateid,subsql,
                                        s,l,
                                        sort,dir
                                        );
            form.Put("dqr", data);

            return mapping.FindForward("success");
        }
        #endregion
        #region 模板查询
        /// <summary>
        /// Returns null in three cases: no query template id is given, neither a display template
        /// id nor a related default exists, or the query template row is missing. Each case first
        /// puts an error text into a context created in this method.
        /// </summary>
        public DQueryResult Query(string templateid,
                                    string displaytemplateid,
                                    string subsql,
                                    int start,
                                    int limit,
                                    string orderField,
                                    string direction
                                    )
        {
            VelocityContext context = new VelocityContext();
            if (string.IsNullOrEmpty(templateid))
            {
                context.Put("error", "查询模板不能为空！");
                return null;
            }

            if (string.IsNullOrEmpty(displaytemplateid))
            {
                displaytemplateid = GetDefaultDisplaytemplate(templateid);
            }
            if (string.IsNullOrEmpty(displaytemplateid))
            {
                context.Put("error", "显示模板不能为空！");
                return null;
            }

            #region  

            // An unknown display template throws here instead of returning null.
            string sqlSelectJoin = GetSqlSelectAndJoin(displaytemplateid, false);

            string sql = @"
SELECT  *
FROM    dbo.BAP_QUERY_TEMPLATE
WHERE   TemplateID = '{0}'
";


            string newSql = string.Format(sql, templateid.Replace("'", "''"));

            DataTable dt = DataSource.ExecuteQuery(newSql);
            if (dt.Rows.Count == 0)
            {
                context.Put("error", "查询模板不能为空！");
                return null;
            }

            DataRow dr = dt.Rows[0];
            // The placeholders are 0 MainField, 1 MainTable, 2 JoinSql, 3 the template's where
            // text and 4 the caller's subsql. With MainTable T, MainField ID, no join, WhereSQL "a
            // = 1" and subsql "b = 2", this gives T.ID in (select T.ID from T where a = 1 and b =
            // 2).
            string optFormat = @"
{1}.{0} in (
    select {1}.{0}
    from {1}
    {2}
    where 
    {3}
    and {4}
)
";

            string wSql = dr["WhereSQL"] as string;
            // The as-cast yields null for DBNull, and appending "" makes that empty so the 1 = 1
            // default applies.
            wSql = wSql + string.Empty;
            if (string.IsNullOrEmpty(wSql))
            {
                // The always-true condition keeps the "where ... and ..." text valid when either
                // part is empty.
                wSql = " 1 = 1 ";
            }

            subsql = subsql + string.Empty;
            if (string.IsNullOrEmpty(subsql))
            {
                subsql = " 1 = 1 ";
            }

            string tempSql = wSql;
            // A where text that begins with the keyword has its first six characters cut, because
            // the format already writes where; "where a = 1" becomes " a = 1 ".
            if (tempSql.ToLower().Trim().IndexOf("where") == 0)
            {
             tempSql = " " + tempSql.Substring(6) + " ";
            }
            string opt = string.Format(optFormat,
                                        dr["MainField"],
                                        dr["MainTable"],
                                        dr["JoinSql"],
                                        tempSql,
                                        subsql
                );

            // The filter follows the display template's SELECT and JOIN directly after Where, so
            // that text must not carry its own WHERE.
            string subSql = @" {0} Where {1} ";
            subSql = string.Format(subSql, sqlSelectJoin, opt);
            if (string.IsNullOrEmpty(orderField))
            {
                // With no sort given, the alias of MainTable.MainField in the SELECT is used. In
                // "T.ID as [Key], T.Name", group 1 is " [Key]": everything after as up to the next
                // comma. Without a match, Groups[1].Value is empty, so orderField stays empty.
                Match m = Regex.Match(subSql,
                                       string.Format(@"{0}\.{1}\s*as(\[?[^,\b]*\]?)\s*", dr["MainTable"], dr["MainField"]),
                                       RegexOptions.IgnoreCase);
                if (m != null)
                {
                    orderField = m.Groups[1].Value ;
                }

                
            }
            if (string.IsNullOrEmpty(direction))
            {
                // With no direction given, results are sorted descending.
                direction = " DESC ";
            }

            DQueryResult result = Query(start, limit, subSql, orderField, direction);
            result.KeyCount = GetKeyCount(displaytemplateid);

            #endregion
            return result;
        }

        #region GetSqlWhere
        /// <summary>
        /// Builds the same IN filter for a template id, with three differences: it selects the bare
        /// MainField inside the subquery, keeps WhereSQL as stored, and uses subsql as given. An
        /// unknown template throws.
        /// </summary>
        private string GetSqlWhere(string templateid,string subsql)
        {
            string sql = @"
SELECT  *
FROM    dbo.BAP_QUERY_TEMPLATE
WHERE   TemplateID = '{0}'
";

            string newSql = string.Format(sql, (templateid ?? string.Empty).Replace("'", "''"));

            DataTable dt = DataSource.ExecuteQuery(newSql);
            if (dt.Rows.Count == 0)
            {
                throw new Exception("不存在的查询模板！" + templateid.ToString());
            }

            DataRow dr = dt.Rows[0];
            string optFormat = @"
{1}.{0} in (
    select {0}
    from {1}
    {2}
    where 
    {3}
    and {4}
)
";
            string wSql = (string)dr["WhereSQL"];
            wSql = wSql + string.Empty;
            if (string.IsNullOrEmpty(wSql))
            {
                wSql = " 1 = 1 ";
            }
            string opt = string.Format(optFormat,
                                        dr["MainField"],
                                        dr["MainTable"],
                                        dr["JoinSql"],
                                        wSql,
                                        subsql
                );
            return opt;
        }

        /// <summary>
        /// Returns the first related display template id, cast to char(36) text. TOP 1 has no ORDER
        /// BY, so when several relations exist the database decides which one comes back.
        /// </summary>
        private string GetDefaultDisplaytemplate(string templateid)
        {

            string sqlFormat = @"
SELECT TOP 1
        cast ( DisplayTemplateID as char(36) )
FROM    dbo.BAP_QUERY_TEMPLATE_RELATION
WHERE   TemplateID = '{0}'
";

            string sql = string.Format(sqlFormat, (templateid ?? string.Empty).Replace("'", "''"));
            string displaytemplateid = (string)DataSource.ExecuteScalar(sql);
            return (displaytemplateid);
        }
        #endregion
        #region GetSqlSelect
        /// <summary>
        /// Same lookup as in QueryExt: SqlSelect and SqlJoin joined by a newline, plus SqlWhere and
        /// SqlOrderBy when withWhereOrder is true. Throws for an unknown id.
        /// </summary>
        private string GetSqlSelectAndJoin(string displayTemplateId, bool withWhereOrder)
        {
            string sql = @"
SELECT  *
FROM    dbo.BAP_QUERY_DISPLAY_TEMPLATE
WHERE   DisplayTemplateID = '{0}'
";

            string newSql = string.Format(sql, (displayTemplateId ?? string.Empty).Replace("'", "''"));

            DataTable dt = DataSource.ExecuteQuery(newSql);
            if (dt.Rows.Count == 0)
            {
                throw new Exception("不存在的显示模板！" + displayTemplateId.ToString());
            }


            DataRow dr = dt.Rows[0];
            StringBuilder sb = new StringBuilder();

            sb.Append(dr["SqlSelect"]);
            sb.Append(Environment.NewLine);
            sb.Append(dr["SqlJoin"]);
            if (withWhereOrder)
            {
                sb.Append(Environment.NewLine);
                sb.Append(dr["SqlWhere"]);
                sb.Append(Environment.NewLine);
                sb.Append(dr["SqlOrderBy"]);
            }

            string sqlSelectAndJoin = sb.ToString();
            return sqlSelectAndJoin;
        }

        #endregion
        #region GetKeyCount
        private int GetKeyCount(string displayTemplateId)
        {

            string sql = @"
SELECT  keyCount
FROM    dbo.BAP_QUERY_DISPLAY_TEMPLATE
WHERE   DisplayTemplateID = '{0}'
";

            string newSql = string.Format(sql, (displayTemplateId ?? string.Empty).Replace("'", "''"));

            // A null or non-numeric keyCount gives 0.
            string keyCountStr = string.Empty + DataSource.ExecuteScalar(newSql);
            int keyCount = 0;
            int.TryParse(keyCountStr, out keyCount);
            return keyCount;

        }

        #endregion
        #endregion

    }
}
