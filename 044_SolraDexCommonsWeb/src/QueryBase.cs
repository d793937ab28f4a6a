/*
 * Runs a paged query whose SQL comes from a template file. Execute reads the paging and sort
 * values from the form or request, turns a page number into a row offset and calls Query4File.
 * Query4File resolves the file under the application path, fills a Velocity context with request
 * values and evaluates the file into SQL. Query turns the zero-based offset into inclusive 1-based
 * row bounds. QueryImp then strips trailing order by clauses, builds a count statement and a
 * ROW_NUMBER paging statement, runs both against DataSource and keeps the ordered full statement
 * in session for export.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.BAP.Util.DB;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using NVelocity;
using NVelocity.Context;

namespace SolraDex.Commons.Web
{
    public class QueryBase:SolraDex.ezWeb.Controller.Action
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
            string sqlFile = QueryWebCommon.GetContextValue(form, request, "sqlFile");
            string sort = QueryWebCommon.GetContextValue(form, request, "sort");
            string dir = QueryWebCommon.GetContextValue(form, request, "dir");

            // int.Parse throws when start or limit is missing or not a number, so both must always
            // be supplied.
            int s = int.Parse(start);
            int l = int.Parse(limit);
            // A page number overrides start, e.g. page 3 with limit 10 gives s = 20.
            if (page != "")
            {
                int p = int.Parse(page);
                s = l * (p - 1);
            }

            VelocityContext context = new VelocityContext();
            DQueryResult data = Query4File(s,
                           l,
                           sqlFile, sort, dir,context);
            // The view reads the result under the key "dqr", so that key must not change.
            form.Put("dqr", data);

            return mapping.FindForward("success");
        }
        #endregion

        #region 文件查询

        public DQueryResult Query4File(int start,
                                int limit,
                                string sqlFile,
                                string orderField,
                                string direction)
        {
            char[] t = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Leading separators are trimmed so that Path.Combine does not treat sqlFile as rooted
            // and drop AppPath.
            sqlFile = sqlFile.TrimStart(t);
            string fileSql = Path.Combine(Constant.AppPath, sqlFile);
            fileSql = Path.GetFullPath(fileSql);

            VelocityContext context = new VelocityContext();
            context.Put("reflector", new ReflectionUtil());

            // Params is copied after Form, so a key found in both ends up with its Params value.
            foreach (string key in System.Web.HttpContext.Current.Request.Form.Keys)
            {
                context.Put(key, System.Web.HttpContext.Current.Request.Form[key]);
            }
            foreach (string key in System.Web.HttpContext.Current.Request.Params.Keys)
            {
                context.Put(key, System.Web.HttpContext.Current.Request.Params[key]);
            }
            // The file is evaluated as a Velocity template, so the request values can shape the
            // SQL text.
            string sqlStr = VelocityHelper.Evaluate(context, fileSql);

            // The five-argument Query is used, so order by clauses are always removed here.
            DQueryResult result = Query(start, limit, sqlStr, orderField, direction);

            return result;
        }
        public DQueryResult Query4File(int start,
                               int limit,
                               string sqlFile,
                               string orderField,
                               string direction,
                               VelocityContext ctx
                               )
        {
            char[] t = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            sqlFile = sqlFile.TrimStart(t);
            string fileSql = Path.Combine(Constant.AppPath, sqlFile);
            // GetFullPath resolves ".." segments before the root check below.
            fileSql = Path.GetFullPath(fileSql);
            // The trailing separator keeps a sibling folder whose name begins with the app folder
            // name from passing the prefix test.
            string appRoot = Path.GetFullPath(Constant.AppPath).TrimEnd(t) + Path.DirectorySeparatorChar;
            if (!fileSql.StartsWith(appRoot, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("sqlFile");
            }

            ctx.Put("reflector", new ReflectionUtil());

            // removeOrderby is read before the request values are copied in, so only a
            // caller-supplied context entry can set it to "false".
            bool removeOrderby = true;
            if (ctx.ContainsKey("removeOrderby"))
            {
                if ((ctx.Get("removeOrderby")).ToString() == "false")
                {
                    removeOrderby = false;
                }
            }

            foreach (string key in System.Web.HttpContext.Current.Request.Form.Keys)
            {
                ctx.Put(key, System.Web.HttpContext.Current.Request.Form[key]);
            }
            foreach (string key in System.Web.HttpContext.Current.Request.Params.Keys)
            {
                ctx.Put(key, System.Web.HttpContext.Current.Request.Params[key]);
            }
            string sqlStr = VelocityHelper.Evaluate(ctx, fileSql);

            DQueryResult result = Query(start, limit, sqlStr, orderField, direction, removeOrderby);
            return result;
        } 

        #endregion

        #region 基础查询
        
        public DQueryResult Query(int start,
                                  int limit,
                                  string sqlSelectAndJoin,
                                  string orderField,
                                  string direction
                                  )
        {
            return Query(start, limit, sqlSelectAndJoin, orderField, direction, true);
        }

        public DQueryResult Query(int start,
                                  int limit,
                                  string sqlSelectAndJoin,
                                  string orderField,
                                  string direction,
                                  bool removeOrderby
                                  
            ) {
                // The offset is zero-based, but the Row column starts at 1: start 20 with limit 10
                // gives rows 21 to 30.
                start++;
                int end = start + limit - 1;
                DQueryResult result = QueryImp(start, end,
                                               sqlSelectAndJoin,
                                                orderField,
                                                direction,
                                                removeOrderby
                   );

                return result;
        }
        protected DQueryResult QueryImp(int start,
                                int end,
                                string sqlSelectAndJoin,
                                string orderField,
                                string direction,
                                bool removeOrderby
            )
        {
            if (removeOrderby)
            {
                // Matches "order by" followed by one or more fields, each with an optional asc or
                // desc, e.g. "order by a.id desc, name".
                string pattern = @"order +by +[\w\d\.]*( +(asc|desc)\b)?( *, *[\w\d\.]+( +(asc|desc)\b)?)*";
                MatchCollection matches = Regex.Matches(sqlSelectAndJoin,
                                                            pattern,
                                                            RegexOptions.IgnoreCase);
                for (int i = 0; i < matches.Count; i++)
                {
                    Match m = matches[i];
                    if (!string.IsNullOrEmpty(m.Value) )
                    {
                        // A match is kept when "from" appears in the text after its first
                        // occurrence, so only trailing order by clauses are removed and those
                        // inside subqueries stay.
                        if (sqlSelectAndJoin.Substring(sqlSelectAndJoin.IndexOf(m.Value)).ToLower().Contains("from"))
                        {
                            continue;
                        }
                        // Ordering is supplied later by orderField in the paging wrapper, so the
                        // statement's own trailing clause is dropped before it is wrapped.
                        sqlSelectAndJoin = sqlSelectAndJoin.Replace(m.Value, string.Empty);
                    }
                }
            }
            DQueryResult result = new DQueryResult();
            result.Sql4Total = GetSql4Total(sqlSelectAndJoin);
            int total = 0;
            object t = DataSource.ExecuteScalar(result.Sql4Total);
            if (t != null)
            {
                // TryParse leaves total at 0 when the scalar is not an integer.
                int.TryParse(t.ToString(), out total);
            }
            result.Total = total;
            result.Sql4Page = GetSql4Page(sqlSelectAndJoin, start, end, orderField, direction);
            result.Dt = DataSource.ExecuteQuery(result.Sql4Page);
            result.Sql4Excel = string.Format(" {0} order by {1} {2} ", sqlSelectAndJoin, orderField, direction);
            result.SqlId = Guid.NewGuid().ToString();
            // The session key is "SQL_" followed by SqlId, which lets a later request fetch the
            // export statement.
            HttpContext.Current.Session["SQL_" + result.SqlId] = result.Sql4Excel;


            return result;
        }

        protected string GetSql4Total(string sqlSelectAndJoin)
        {
            string pattern = @"from[^\w]+([\w\d_]+)[^\w]+";
            Match m = Regex.Match(sqlSelectAndJoin,
                                  pattern,
                                  RegexOptions.IgnoreCase);
            if (m == null)
            {
                throw new Exception("查询语句有误，不能正确解析！" + pattern);
            }

            //处理 select 是 sql 的情况
            string replacement = @"SELECT COUNT(*) ";
            // A balancing group finds the outermost select list: each nested "select" pushes n,
            // each "from " pops it, and the match must end with n empty just before a "from ". For
            // "select a,(select max(x) from y) b from T" it matches everything up to "from T".
            string selectPattern = @"select(?>select(?<n>)|from (?<-n>)|(?!select|from )(\n|\r|.))*(?(n)(?!))(?=from )";
            m = Regex.Match(sqlSelectAndJoin,
                                  selectPattern,
                                  RegexOptions.IgnoreCase);
            if (m == null)
            {
                throw new Exception("查询语句有误，不能正确解析！" + selectPattern);
            }
            // Text before the outer select, such as a leading WITH block, is cut off.
            if (sqlSelectAndJoin.IndexOf(m.Value) > 0)
            {
                sqlSelectAndJoin = sqlSelectAndJoin.Substring(sqlSelectAndJoin.IndexOf(m.Value));
            }

            // The result is "SELECT COUNT(*) from T ...", so the count uses the same joins and
            // filters as the page query.
            string selectValue = sqlSelectAndJoin.Replace(m.Value, replacement);

            return selectValue;
        }

        protected string GetSql4Excel(string sqlSelectAndJoin)
        {

            // Returns the statement unchanged; QueryImp builds its own export text with the order
            // clause added.
            return sqlSelectAndJoin;
        }

        protected string GetSql4Page(string sqlSelectAndJoin,
                                    int start,
                                    int end,
                                    string orderField,
                                    string direction)
    {
        string sql = @"
SELECT  *
FROM    ( SELECT    ROW_NUMBER() OVER ( ORDER BY {0} {1} ) AS Row,
                    T.*
          FROM      ( {2}
                    ) T
        ) T
WHERE   Row BETWEEN {3} AND {4}
";
        // orderField and direction are placed straight into the SQL text, so they are limited to
        // word characters, dots, brackets, commas and spaces, and to asc, desc or empty.
        if (!Regex.IsMatch(orderField ?? string.Empty, @"^[\w\.\[\], ]*$"))
        {
            throw new ArgumentException("orderField");
        }
        if (!Regex.IsMatch((direction ?? string.Empty).Trim(), @"^(asc|desc)?$", RegexOptions.IgnoreCase))
        {
            throw new ArgumentException("direction");
        }
        if (string.IsNullOrEmpty(orderField))
        {
            // ROW_NUMBER needs an ORDER BY, so "(SELECT 0)" gives it a constant key when no sort
            // field is given.
            orderField = "(SELECT 0)";
        }
        string[] paras ={ orderField,
                        direction,
                        sqlSelectAndJoin,
                        start.ToString(),
                        end.ToString()};

        // For orderField "name", direction "desc", start 21 and end 30, this yields a query that
        // numbers the rows by name descending and keeps rows 21 to 30.
        string newSql = string.Format(sql, paras);

        return newSql;
    }
        #endregion
    }
}
