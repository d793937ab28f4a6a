/*
 * Serves name-search suggestions. The keywords value is URL-decoded, then passed through
 * sqlValidate and three regex removals. The result is matched with LIKE against A01.A0101. Each
 * matching row carries an HTML link to the person's renmianbiaoweihu page, with the name and a
 * shortened A0201B HTML-escaped inside SQL. Rows whose type contains "单位" get their link rewritten
 * through Unit. The table, its row count and a page count at ten rows per page go into form.Ctx.
 * DataTableConvertJson turns tables and datasets into JSON text by string building.
 */
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Text;
using System.Web;

namespace SolraDex.GBXXGL.Web.SearchEngine
{
    class AutoComplete : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string keyWords = request["keywords"] ?? "";
            keyWords = HttpUtility.UrlDecode(keyWords, System.Text.Encoding.UTF8);
            keyWords = sqlValidate(keyWords);
            string gktype = request["gktype"] ?? "";
            string baohanbuzairen = request["baohanbuzairen"] ?? "";
            // An empty value becomes "1", and any other value is kept as sent. "1" then maps to
            // the list '1', and everything else maps to '1','2','3'.
            baohanbuzairen = baohanbuzairen == "" ? "1" : request["baohanbuzairen"];

            if (baohanbuzairen != "1")
            {
                baohanbuzairen = "'1','2','3'";
            }
            else
            {
                baohanbuzairen = "'1'";
            }
            string sql = "";
            string error = "";


            // Applied after sqlValidate. The first pattern removes quotes and double dashes. The
            // second removes a quote, raw or as %27, followed by "or" in its raw or %-encoded
            // forms. The third removes whitespace followed by exec and an sp or xp procedure name.
            // All three ignore case.
            string sqlValidateRegEx = @"(\')|(\')|(\-\-)";
            string sqlValidateRegEx2 = @"((\%27)|(\'))\s*((\%6F)|o|(\%4F))((\%72)|r|(\%52))";
            string sqlValidateRegEx3 = @"\s+exec(\s|\+)+(s|x)p\w+";
            keyWords = System.Text.RegularExpressions.Regex.Replace(keyWords, sqlValidateRegEx, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            keyWords = System.Text.RegularExpressions.Regex.Replace(keyWords, sqlValidateRegEx2, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            keyWords = System.Text.RegularExpressions.Regex.Replace(keyWords, sqlValidateRegEx3, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            DataTable dtResult = new DataTable();
            // When the filters empty the input, the query is skipped and an empty table is
            // returned, so the page shows zero results and zero pages.
            if (keyWords.Length > 0)
            {
                // Inside the escaping, & is replaced first, so an existing < becomes &lt; and not
                // &amp;lt;. When LENGTH(A0201B) exceeds 10, the value is cut to its left 10
                // characters plus "...."; null becomes empty. The "" in this verbatim string is
                // one double-quote character. firstOrder is always 1, so rows sort by a01_order.
                sql = @"
                    SELECT a01.A00 ,
                            concat(
	                        '<a href=\'/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success&personid=' ,
	                        a01.A00 ,
	                        '&isNewPerson=false\'>' ,
	                        REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(A0101 , '&' , '&amp;') , '<' , '&lt;') , '>' , '&gt;') , '""' , '&quot;') , '\'' , '&#39;') ,
	                        REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(
	                        CASE
                        WHEN LENGTH(A0201B) > 10 THEN
	                        concat(LEFT(A0201B , 10) , '....')
                        ELSE
	                        IFNULL(A0201B , '')
                        END
	                        , '&' , '&amp;') , '<' , '&lt;') , '>' , '&gt;') , '""' , '&quot;') , '\'' , '&#39;') ,
                            '</a>'
                        ) AS url ,
                        a0101 AS a0101 ,
                        '人员' AS type ,
                        '' AS DmAbr1 ,
                        '' AS DmAbr2 ,
                        '' AS InpAbr ,
                        a0102 ,
                        1 AS firstOrder ,
                        A01.a01_order AS secondOrder
                    FROM
	                    A01
                    WHERE
	                    (a0101 LIKE '%{0}%')
	                ORDER BY
		                firstOrder ,
		                secondOrder;";
                // {0} sits inside '%...%', so the keyword is escaped for the string literal before
                // formatting. sqlValidate has already removed %, while _ still acts as a LIKE
                // wildcard.
                sql = string.Format(sql, MySqlHelper.EscapeString(keyWords));

                try
                {
                    dtResult = SolraDex.GBXXGL.DataSource.ExecuteQuery(sql);
                    Unit unit = new Unit();
                    if (dtResult.Rows.Count > 0)
                    {
                       
                        for (int i = 0; i < dtResult.Rows.Count; i++)
                        {
                            // Column 3 is type, column 1 is url and column 0 is A00. For matching
                            // rows, the upper-cased A00 inside the url is replaced by
                            // GetDWExpandLevCod's result followed by "&gktype=" and the gktype
                            // value.
                            if (dtResult.Rows[i][3].ToString().Contains("单位"))
                            {

                                string strOld = dtResult.Rows[i][1].ToString();
                                string strNew = strOld.Replace(dtResult.Rows[i][0].ToString().ToUpper(),
                                       unit.GetDWExpandLevCod(gktype, dtResult.Rows[i][0].ToString()) + "&gktype="+gktype);

                                dtResult.Rows[i][1] = strNew;
                            }
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed and only the message is kept. If the query
                    // failed, dtResult is still the empty table; if a Unit call failed, the rows
                    // already read stay.
                    error = ex.Message;
                }
            }

            form.Ctx.Put("dt", dtResult);
            form.Ctx.Put("dtCount", dtResult.Rows.Count);
            // Rounds up: 23 rows give Ceiling(2.3) = 3 pages, and 0 rows give 0.
            form.Ctx.Put("dtPages", Math.Ceiling(Convert.ToDecimal(dtResult.Rows.Count) / 10));
            return mapping.FindForward("success");
        }
        private string sqlValidate(string str)
        {
            string temp_sql = str.ToLower();
            string[] sqlValidateArray = new string[] { "and", "exec", "execute", "insert", "select", "delete", "update", "count", "drop", "chr", "mid", "master", "truncate", "char", "declare", "sitename", "net user", "xp_cmdshell", "like", "and", "exec", "execute", "insert", "create", "drop", "table", "from", "grant", "use", "group_concat", "column_name", "information_schema.columns", "table_schema", "union", "where", "select", "delete", "update", "order", "by", "count", "chr", "mid", "master", "truncate", "char", "declare", "or" };
            string[] sqlValidateArray1 = new string[] { "*", "'", ";", "or", "-", "--", "+", "//", "/", "%", "#" };
            ///过滤 ' --

            for (int i = 0; i < sqlValidateArray.Length; i++)
            {
                if (temp_sql.IndexOf(sqlValidateArray[i]) >= 0)
                {

                    str = str.Replace("(?i)" + sqlValidateArray[i], "");
                }
            }
            // Each symbol, and "or", is removed case-sensitively from the original whenever the
            // lower-cased copy contains it. So "or" inside "Gordon" is removed while an upper-case
            // "OR" stays. Because "-" is removed before "--" is tested, the later "--" replace
            // finds nothing.
            for (int i = 0; i < sqlValidateArray1.Length; i++)
            {
                if (temp_sql.IndexOf(sqlValidateArray1[i]) >= 0)
                {
                    str = str.Replace(sqlValidateArray1[i], "");
                }
            }
            return str;
        }
    }
    public class DataTableConvertJson
    {
        /// <summary>
        /// Writes each row as an object of column name to cell text. Every cell is written between
        /// quotes from ToString, so numbers come out as strings and a database null comes out as
        /// "".
        /// </summary>
        public string DataTable2Json(DataTable dt)
        {
            StringBuilder jsonString = new StringBuilder();
            jsonString.Append("[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                jsonString.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    jsonString.Append("\"");
                    jsonString.Append(dt.Columns[j].ColumnName);
                    jsonString.Append("\":\"");
                    jsonString.Append(dt.Rows[i][j].ToString());
                    jsonString.Append("\",");
                }
                // Drops the comma after the row's last field before the closing brace is added.
                jsonString.Remove(jsonString.Length - 1, 1);
                jsonString.Append("},");
            }
            // Only a non-empty table leaves a trailing row comma to drop. An empty table gives
            // "[]".
            if (dt.Rows.Count > 0)
            {
                jsonString.Remove(jsonString.Length - 1, 1);
            }
            jsonString.Append("]");
            return jsonString.ToString();
        }


        /// <summary>
        /// Each table becomes its own {"name":[...]} object. The objects are appended back to back
        /// with no separator or outer brackets, so two tables give {"A":[...]}{"B":[...]}.
        /// </summary>
        public string Dataset2Json(DataSet ds)
        {
            StringBuilder json = new StringBuilder();
            foreach (DataTable dt in ds.Tables)
            {
                json.Append("{\"");
                json.Append(dt.TableName);
                json.Append("\":");
                json.Append(DataTable2Json(dt));
                json.Append("}");
            }
            return json.ToString();
        }

        /// <summary>
        /// Uses the same row format as DataTable2Json, but wraps the rows as {"jsonName":[...]}.
        /// Commas are written only between items instead of being removed afterwards. An empty
        /// table gives {"jsonName":[]}.
        /// </summary>
        public string DataTableToJson(string jsonName, DataTable dt)
        {
            StringBuilder Json = new StringBuilder();
            Json.Append("{\"" + jsonName + "\":[");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Json.Append("{");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        Json.Append("\"" + dt.Columns[j].ColumnName.ToString() + "\":" + "\"" + dt.Rows[i][j].ToString() + "\"");
                        if (j < dt.Columns.Count - 1)
                        {
                            Json.Append(",");
                        }
                    }
                    Json.Append("}");
                    if (i < dt.Rows.Count - 1)
                    {
                        Json.Append(",");
                    }
                }
            }
            Json.Append("]}");
            return Json.ToString();
        }


    }
}
