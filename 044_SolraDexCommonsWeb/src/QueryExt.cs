/*
 * Builds a paged query from a display template. The template's SELECT and JOIN text and every
 * posted form field are put into a Velocity context, and a SQL template file under the application
 * path is rendered with them. The rendered SQL goes to the base Query with the requested paging
 * and order, and the template's keyCount is attached to the result.
 */
using System;
using System.Text;
using NVelocity;
using SolraDex.BAP.Util.DB;
using System.Data;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.Commons.Web
{
    /// <summary>
    /// 普通查询
    /// </summary>
    public class QueryExt:QueryBase
    {
        /// <summary>
        /// 查询
        /// </summary>
        public DQueryResult Query(int start,
                                int limit,
                                string displayTemplateID,
                                string sqlFile,
                                string orderField,
                                string direction
            )
        {
            // Only null is rejected here; an unknown id throws in GetSqlSelectAndJoin.
            if (displayTemplateID == null)
            {
                throw new Exception("查询模板不能为空！");
            }
            string sqlSelectAndJoin = GetSqlSelectAndJoin(displayTemplateID, false);
            VelocityContext context = new VelocityContext();
            // Posted fields become template variables by name, so the SQL file can refer to any
            // filter the page sent.
            foreach (string key in System.Web.HttpContext.Current.Request.Form.Keys)
            {
                context.Put(key, System.Web.HttpContext.Current.Request.Form[key]);
            }
            char[] t = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Leading separators are trimmed so Path.Combine treats sqlFile as relative to AppPath
            // instead of returning it as a rooted path.
            sqlFile = sqlFile.TrimStart(t);
            string fileSql = Path.Combine(Constant.AppPath, sqlFile);
            fileSql = Path.GetFullPath(fileSql);

            // The same text is offered under both names, and the DataSource instance lets the
            // template run its own lookups.
            context.Put("fd_selectAndJoin", sqlSelectAndJoin);
            context.Put("sqlSelectAndJoin", sqlSelectAndJoin);
            context.Put("dataSource", new SolraDex.BAP.Util.DB.DataSource());
            // The rendered file text replaces the select-and-join entirely, so the template file
            // must include that text itself if it needs it.
            sqlSelectAndJoin = VelocityHelper.Evaluate(context, fileSql);

            DQueryResult result = Query(start, limit, sqlSelectAndJoin, orderField, direction);
            result.KeyCount = GetKeyCount(displayTemplateID);

            return result;
        }
        #region GetSqlSelect
        /// <summary>
        /// Joins the template row's SqlSelect and SqlJoin on separate lines, adding SqlWhere and
        /// SqlOrderBy only when withWhereOrder is true. Throws when no row matches.
        /// </summary>
        private  string GetSqlSelectAndJoin(string displayTemplateId,bool withWhereOrder)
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

            // Prefixing an empty string turns a null result into "", so a missing template or a
            // non-numeric keyCount parses to 0.
            string keyCountStr = string.Empty + DataSource.ExecuteScalar(newSql);
            int keyCount = 0;
            int.TryParse(keyCountStr, out keyCount);
            return keyCount;

        }

        #endregion

    }
}
