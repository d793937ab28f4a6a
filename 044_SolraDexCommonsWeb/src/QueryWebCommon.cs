/*
 * Reads request parameters and runs paged grid queries whose SQL comes from Velocity templates.
 * QueryWebCommon looks up a named value in the action form context, the query string and the
 * posted form in a fixed priority order, optionally accepting it only if it is a GUID.
 * QueryBase4User.Execute reads paging and sort values that way and turns them into a zero-based
 * start row. It passes them to Query4File, which renders the template with request values and
 * hands the SQL to Query. QueryImp strips ORDER BY clauses, runs a count query and a ROW_NUMBER
 * page query in MSSQL syntax, and stores the unpaged SQL in session under a fresh id.
 */
using System;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;
using SolraDex.BAP.Util.DB;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using NVelocity;
using NVelocity.App;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.IO;
namespace SolraDex.Commons.Web
{
    public class QueryWebCommon
    {
        /// <summary>
        /// The checks only test the query string and the posted form, but the value itself comes
        /// from the combined request indexer; an empty or missing key in both returns an empty
        /// string.
        /// </summary>
        public static string GetContextValue(System.Web.HttpRequest request, string KeyWord)
        {
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return (request[KeyWord] ?? "");
            }
            if ((request.Form[KeyWord] ?? "") != "")
            {
                return (request[KeyWord] ?? "");
            }
            return "";
        }

        /// <summary>
        /// The action context wins over the request; appending "" turns a null context entry into
        /// an empty string, so a missing entry falls through to the query string and then the form.
        /// </summary>
        public static string GetContextValue(SolraDex.ezWeb.Action.ActionForm form, System.Web.HttpRequest request, string KeyWord)
        {
            if (form.Ctx.Get(KeyWord) + "" != "")
            {
                return form.Ctx.Get(KeyWord)+"";
            }
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return (request[KeyWord] ?? "");
            }
            if ((request.Form[KeyWord] ?? "") != "")
            {
                return (request[KeyWord] ?? "");
            }
            return "";
        }

        /// <summary>
        /// The argument order picks the priority: with the request first, the query string and form
        /// are tried before the context, the reverse of the overload below.
        /// </summary>
        public static string GetContextValue_GUID(System.Web.HttpRequest request, SolraDex.ezWeb.Action.ActionForm form, string KeyWord)
        {
            string retValue = "";
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                retValue = (request[KeyWord] ?? "");
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                retValue = (request[KeyWord] ?? "");
            }
            else if (form.Ctx.Get(KeyWord) + "" != "")
            {
                retValue = form.Ctx.Get(KeyWord) + "";
            }
            else
            {
                retValue = "";
            }
            // A value that is present but not a GUID yields an empty string, the same as a missing
            // value, so callers cannot tell the two apart.
            if (IsGuid(retValue) == true)
            {
                return retValue;
            }
            else
            {
                return "";
            }
        }

        public static string GetContextValue_GUID(SolraDex.ezWeb.Action.ActionForm form, System.Web.HttpRequest request, string KeyWord)
        {
            string retValue = "";
            // The context is tried first here, then the query string, then the form; the result is
            // GUID-checked the same way.
            if (form.Ctx.Get(KeyWord) + "" != "")
            {
                retValue = form.Ctx.Get(KeyWord) + "";
            }
            else if ((request.QueryString[KeyWord] ?? "") != "")
            {
                retValue = (request[KeyWord] ?? "");
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                retValue = (request[KeyWord] ?? "");
            }
            else
            {
                retValue = "";
            }
            if (IsGuid(retValue) == true)
            {
                return retValue;
            }
            else
            {
                return "";
            }
        }

        public static bool IsGuid(string value)
        {

            return SolraDex.BAP.Util.Extentions.StringExtentions.IsGuid(value);
        }

        //根据配置文件读出配置值
        public static string GetConfigValue(string keyname)
        {
            string returnStr = "";
            // An empty key short-circuits without reading AppSettings, and a key absent from the
            // config file also yields an empty string.
            returnStr = (keyname == "" ? "" : (System.Configuration.ConfigurationSettings.AppSettings[keyname] ?? ""));
            return returnStr;
        }
    }
    /// <summary>
    /// 用于Grid的Query
    /// 现在只支持mssql的查询语句格式
    /// </summary>
    [Serializable]
    public class QueryBase4User : SolraDex.ezWeb.Controller.Action
    {

        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string start = QueryWebCommon.GetContextValue(form, request, "start");//第几条，0100  开始，101从100之后，分页查询的开始记录数
            string limit = QueryWebCommon.GetContextValue(form, request, "limit");// 分页大小
            string page = QueryWebCommon.GetContextValue(form, request, "page");//第几页
            //查询语句格式   Sql/Query/QueryAll.vm 
            string sqlFile = QueryWebCommon.GetContextValue(form, request, "sqlFile");
            //排序字段
            string orderField = QueryWebCommon.GetContextValue(form, request, "sort");
            //asc 从小到大  desc 从大道小
            string direction = QueryWebCommon.GetContextValue(form, request, "dir");

            // start and limit come through GetContextValue as strings, so a missing or non-numeric
            // value reaches int.Parse and throws a FormatException.
            int s = int.Parse(start);
            int l = int.Parse(limit);
            if (page != "")
            {
                int p = int.Parse(page);
                // A page number overrides start; for example page 3 with limit 20 gives s = 40,
                // which Query later turns into rows 41 to 60.
                s = l * (p - 1);
            }
            
            
            // The context starts empty; the Query4File overload fills it with the reflector and
            // the request values.
            VelocityContext vctx = new VelocityContext();


            DQueryResult result = Query4File(s, l, sqlFile, orderField, direction, vctx);

            // The view behind the "success" forward reads the result under the key "dqr".
            form.Put("dqr", result);//写进gridresult
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="start">起始点号</param>
        /// <param name="limit">查询返回结果的数量</param>
        /// <param name="sqlFile">SQL模板文件</param>
        /// <param name="orderField">排序关键字</param>
        /// <param name="direction">排序：Desc</param>
        public DQueryResult Query4File(int start, int limit, string sqlFile, string orderField, string direction)
        {
            char[] Path_separator_chars = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
            // Leading separators are trimmed so that Path.Combine does not treat sqlFile as a
            // rooted path and drop AppPath.
            sqlFile = sqlFile.TrimStart(Path_separator_chars);
            string templateFullPathFile = System.IO.Path.Combine(SolraDex.ezWeb.Constant.AppPath, sqlFile);
            templateFullPathFile = System.IO.Path.GetFullPath(templateFullPathFile);
            VelocityContext vctx = new VelocityContext();
            vctx.Put("reflector", new ReflectionUtil());//查询语句中允许方法调用
            foreach (string key in HttpContext.Current.Request.Form.Keys)
            {
                vctx.Put(key, HttpContext.Current.Request.Form[key]);
            }
            // Params covers the query string, form, cookies and server variables, so these values
            // overwrite the form values put just above under the same key.
            foreach (string key in HttpContext.Current.Request.Params.Keys)
            {
                vctx.Put(key, HttpContext.Current.Request.Params[key]);
            }
            string sqlSelectAndJoin = VelocityHelper.Evaluate(vctx, templateFullPathFile);

            // The five-argument Query always strips ORDER BY clauses from the rendered SQL.
            DQueryResult result = Query(start, limit, sqlSelectAndJoin, orderField, direction);
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="start">起始点号</param>
        /// <param name="limit">查询返回结果的数量</param>
        /// <param name="sqlFile">SQL模板文件</param>
        /// <param name="orderField">排序关键字</param>
        /// <param name="direction">排序：Desc</param>
        public DQueryResult Query4File(int start, int limit, string sqlFile, string orderField, string direction, VelocityContext ctx)
        {
            char[] Path_separator_chars = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
            sqlFile = sqlFile.TrimStart(Path_separator_chars);
            string templateFullPathFile = System.IO.Path.Combine(SolraDex.ezWeb.Constant.AppPath, sqlFile);
            templateFullPathFile = System.IO.Path.GetFullPath(templateFullPathFile);
            // The root is normalised to end in exactly one separator, so a root of C:\app\ does
            // not count as a prefix of C:\app2\q.vm.
            string appRootPath = System.IO.Path.GetFullPath(SolraDex.ezWeb.Constant.AppPath).TrimEnd(Path_separator_chars) + System.IO.Path.DirectorySeparatorChar;
            // The prefix test ignores case and runs on the GetFullPath result, after any ".."
            // segments in sqlFile have been resolved.
            if (!templateFullPathFile.StartsWith(appRootPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("SQL模板文件路径不正确！" + sqlFile);
            }
            // The caller's context object is filled in place, so the reflector and request values
            // stay in it after the call.
            VelocityContext vctx = ctx;
            vctx.Put("reflector", new ReflectionUtil());//查询语句中允许方法调用

            // The flag stays true unless the caller's context holds "removeOrderby" whose string
            // form is exactly "false"; it is read before request values are copied in, so a
            // request parameter of that name does not change it.
            bool removeOrderby = true;
            //传入的语句是否含Orderby标记
            if (vctx.ContainsKey("removeOrderby"))
            {
                if (vctx.Get("removeOrderby").ToString() == "false")
                {
                    removeOrderby = false;
                }
            }
            // Request values overwrite caller context entries of the same name, with Params
            // applied last.
            foreach (string key in HttpContext.Current.Request.Form.Keys)
            {
                vctx.Put(key, HttpContext.Current.Request.Form[key]);
            }
            foreach (string key in HttpContext.Current.Request.Params.Keys)
            {
                vctx.Put(key, HttpContext.Current.Request.Params[key]);
            }
            string sqlSelectAndJoin = VelocityHelper.Evaluate(vctx, templateFullPathFile);

            DQueryResult result = Query(start, limit, sqlSelectAndJoin, orderField, direction, removeOrderby);
            return result;
        }
      
        /// <summary>
        /// 
        /// </summary>
        /// <param name="start">起始点号</param>
        /// <param name="limit">查询返回结果的数量</param>
        /// <param name="sqlSelectAndJoin">SQL语句，不包含排序</param>
        /// <param name="orderField">排序关键字</param>
        /// <param name="direction">排序：Desc</param>
        public DQueryResult Query(int start, int limit, string sqlSelectAndJoin, string orderField, string direction)
        {
            return Query(start, limit, sqlSelectAndJoin, orderField, direction, true);
        }

        public DQueryResult Query(int start, int limit, string sqlSelectAndJoin, string orderField, string direction, bool removeOrderby)
        {
            // The zero-based start becomes a one-based first row and end is inclusive: start 0 and
            // limit 10 give rows 1 to 10, while limit 0 gives an end below the start and an empty
            // page.
            start++;
            int end = start + limit - 1;
            DQueryResult result = QueryImp(start, end, sqlSelectAndJoin, orderField, direction, removeOrderby);
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="start">起始点号</param>
        /// <param name="end">结束点号</param>
        /// <param name="sqlSelectAndJoin">SQL语句，不包含排序</param>
        /// <param name="orderField">排序关键字</param>
        /// <param name="direction">排序：Desc</param>
        /// <param name="removeOrderby">是否移除Orderby,指SQL语句中含有Orderby，但是不合法</param>
        /// <returns></returns>
        protected DQueryResult QueryImp(int start, int end, string sqlSelectAndJoin, string orderField, string direction,bool removeOrderby)
        {
            //排序字段和方向只允许安全的写法
            orderField = SafeOrderField(orderField);
            // SafeOrderField and SafeDirection return an empty string for any value they reject,
            // rather than throwing.
            direction = SafeDirection(direction);
            //去掉SQL查询语句中Order by子句，in子句中不能包含Order By子句
            if (removeOrderby)
            {
                // The pattern matches "order by" and a comma-separated list of columns, each with
                // an optional asc or desc; the SQL is later wrapped as a derived table, where SQL
                // Server rejects a plain ORDER BY.
                string regexOrderby = @"order +by +[\w\d\.]*( +(asc|desc)\b)?( *, *[\w\d\.]+( +(asc|desc)\b)?)*";
                MatchCollection matchesOrderby = Regex.Matches(sqlSelectAndJoin, regexOrderby, RegexOptions.IgnoreCase);
                for (int i = 0; i < matchesOrderby.Count; i++)
                {
                    Match mo = matchesOrderby[i];
                    if (!String.IsNullOrEmpty(mo.Value))
                    {
                        //窗口函数
                        if (sqlSelectAndJoin.Substring(sqlSelectAndJoin.IndexOf(mo.Value)).ToLower().Contains("from")) continue;
                        // Replace removes every occurrence of the matched text, not just this one.
                        sqlSelectAndJoin = sqlSelectAndJoin.Replace(mo.Value, string.Empty);
                    }
                }

            }
            //计算总数
            DQueryResult gridResult = new DQueryResult();
            gridResult.Sql4Total = GetSql4Total(sqlSelectAndJoin);
            int total = 0;
            object objTotal = DataSource.ExecuteScalar(gridResult.Sql4Total);
            if (objTotal != null)
            {
                // A null or non-numeric count leaves total at 0 instead of failing.
                int.TryParse(objTotal.ToString(), out total);
            }
            gridResult.Total = total;
            //给出查询语句
            gridResult.Sql4Page = GetSql4Page(sqlSelectAndJoin, start, end, orderField, direction);
            // The page is sorted by the cleaned field and direction, inside the ROW_NUMBER window.
            gridResult.Dt = DataSource.ExecuteQuery(gridResult.Sql4Page);//查询语句，给出返回结果集
            // The unpaged query with its sort is kept so that a later request can export every
            // row.
            gridResult.Sql4Excel = string.Format(" {0} order by {1} {2} ", sqlSelectAndJoin, orderField, direction);
            gridResult.SqlId = Guid.NewGuid().ToString();
            // The session key is "SQL_" plus the new SqlId, so a caller holding SqlId can fetch
            // the SQL again; this needs HttpContext.Current with session state.
            HttpContext.Current.Session["SQL_" + gridResult.SqlId] = gridResult.Sql4Excel;
            return gridResult;
        }

        /// <summary>
        /// Null or empty input is returned unchanged; otherwise the whole value is kept or dropped,
        /// so "[Name], Id desc" passes while "Name;x" becomes empty.
        /// </summary>
        private static string SafeOrderField(string orderField)
        {
            if (string.IsNullOrEmpty(orderField))
            {
                return orderField;
            }
            return Regex.IsMatch(orderField, @"^[\w\.\[\], ]+$") ? orderField : string.Empty;
        }

        /// <summary>
        /// The direction is trimmed and matched without regard to case, so " DESC " returns "DESC",
        /// and "up" returns empty.
        /// </summary>
        private static string SafeDirection(string direction)
        {
            if (string.IsNullOrEmpty(direction))
            {
                return direction;
            }
            string dir = direction.Trim();
            if (dir.Equals("asc", StringComparison.OrdinalIgnoreCase) || dir.Equals("desc", StringComparison.OrdinalIgnoreCase))
            {
                return dir;
            }
            return string.Empty;
        }

        /// <summary>
        /// 共用多次的地方啊
        /// 查询语句有若干标准格式，所以可以根据SQL语句的格式，修改SQL语句的内容。
        /// 标准SQL中from之前肯定是select，所以将select列出来...然后把剩下的体都变成count(1). 结果就是了。还有很多格式的替换。
        /// </summary>
        /// <param name="sqlSelectAndJoin"></param>
        /// <returns></returns>
        protected string GetSql4Total(string sqlSelectAndJoin)
        {
            //查询出一个表名。select * from [test_name] as test.  第一个表名就查到
            string str1 = "from[^\\w]+([\\w\\d_]+)[^\\w]+";
            Match mt = Regex.Match(sqlSelectAndJoin, str1, RegexOptions.IgnoreCase);
            if (mt == null)
            {
                throw new Exception("查询语句有误，不能正确解析！" + str1);
            }
            string keyTableName = mt.Groups[1].Value;

            //将后面的都换成select count(1)  
            string sqlTotal = "SELECT COUNT(*) ";
            
            //下面的就是把最靠近Select的选出来，并替换成SELECT COUNT(*)
            
            string reStr = "((select.+?)(((\\((\\n|\\r|.)*?\\)))|\\n|\\r|.)*?)from";//不匹配括号里的内容，将外面的select出来
            // The balancing group pushes on each nested "select" and pops on each "from", so the
            // match runs from the first select to the from where nesting is back to zero; the
            // lookahead leaves that from out of the match.
            reStr = "select(?>select(?<n>)|from(?<-n>)|(?!select|from)(\\n|\\r|.))*(?(n)(?!))(?=from)";
            mt = Regex.Match(sqlSelectAndJoin, reStr, RegexOptions.IgnoreCase);
            if (mt == null)
            {
                throw new Exception("查询语句有误，不能正确解析！" + reStr);
            }
            // Any text before the outer select is dropped from the count query.
            if (sqlSelectAndJoin.IndexOf(mt.Value) > 0)
            {
                sqlSelectAndJoin = sqlSelectAndJoin.Substring(sqlSelectAndJoin.IndexOf(mt.Value));
            }


            // For "select a, (select max(b) from t2) c from t1 where x=1" the match is "select a,
            // (select max(b) from t2) c ", giving "SELECT COUNT(*) from t1 where x=1"; Replace
            // swaps every identical copy of that text.
            string sql = sqlSelectAndJoin.Replace(mt.Value, sqlTotal);

            return sql;
        }

        protected string GetSql4Excel(string sqlSelectAndJoin)
        {
            // The SQL is returned unchanged.
            return sqlSelectAndJoin;
        }

        protected string GetSql4Page(string sqlSelectAndJoin, int start, int end, string orderField, string direction)
        {
            // The query becomes derived table T, numbered by ROW_NUMBER over the requested sort,
            // and only rows start to end inclusive are kept.
            string pageSqlFormat = @"
SELECT  *
FROM    ( SELECT    ROW_NUMBER() OVER ( ORDER BY {0} {1} ) AS Row,
                    T.*
          FROM      ( {2}
                    ) T
        ) T
WHERE   Row BETWEEN {3} AND {4}
";
            if (string.IsNullOrEmpty(orderField))
            {
                // ROW_NUMBER needs an ORDER BY, so "(SELECT 0)" supplies a constant sort when none
                // is given, which leaves the row order unspecified.
                orderField = "(SELECT 0)";
            }
            object[] objParas = new object[] { orderField, direction, sqlSelectAndJoin, start, end };
            string sql = string.Format(pageSqlFormat, objParas);
            return sql;
        }
    }
}
