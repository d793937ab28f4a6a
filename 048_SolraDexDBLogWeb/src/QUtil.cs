/*
 * Gives list pages request-parameter helpers and builds SQL Server paging queries from nested TOP
 * clauses. GetPageSql counts the rows of the wrapped query first, then picks a shape for the first
 * page, the last page, or a middle page. For a middle page it reads from whichever end is nearer.
 * GetReverseOrder and GetFirstFieldName support it by flipping a multi-column order and by finding
 * a default order column.
 */
using System;
using System.Data;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.BAP.Util.DB;
using SolraDex.BAP.Util;
using DB = SolraDex.BAP.Util.DB;
namespace SolraDex.DBLog.Web 
{   
    /// <summary>
    /// 行级管理网页请求工具类
    /// </summary>
    public class QUtil
    {
        /// <summary>
        /// 获取请求参数
        /// Example GetWebPara(request,form,"OBJECT_ID")
        /// </summary>
        /// <param name="request"></param>
        /// <param name="form"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetWebPara(HttpRequest request,ActionForm form,string name)
        {
            // The request value wins; the context is used only when that value is missing or
            // empty, and a null from the context becomes "" through the concatenation.
            string s = request[name] ?? "";
            if (s == "")
                s = form.Ctx.Get(name) + "";
            return s;
        }

        public static void PutWebPare(HttpRequest request,ActionForm form) 
        {
            foreach (string name in request.Params)
            {
                // Only non-empty parameters whose names start with td_ are copied, under the same
                // name.
                if (name != null && name.StartsWith("td_") && request[name] != "")
                { 
                    form.Ctx.Put(name, request[name]);
                }
            }
        }

		static public string GetPageSql(int pagesize,int pageno,string sql,string orderField,bool isAsc,ref int total,string keyField)
		{
            keyField = keyField ?? "";
            if (keyField == "undefined")
                keyField = "";
			
            if (orderField == "")
            {
                orderField = GetFirstFieldName(sql);
            }
            // The tie-break column is dropped when it names the order column, ignoring case, after
            // asc, desc and spaces are stripped.
            if (keyField.Replace("asc", "").Replace("desc", "").Replace(" ", "").ToUpper() == orderField.ToUpper())
                keyField = "";
			
            // A string with no space is taken to be a bare table name.
            if (sql.IndexOf(" ") < 0)
            {
                sql = "select * from " + sql;
            }

			// total is set before any branch returns, so callers always get the full row count
			// whatever page they ask for.
			total = int.Parse(DB.DataSource.ExecuteScalar(string.Format("select count(*) from ({0}) tb1",sql)) + "");
			
			bool needOP = false;//是否需要特殊排序(当按多字段排序时，为降序，必须用内排序)
			
			// A comma means several order columns, each carrying its own direction. In that case
			// the direction slots get the order text or its GetReverseOrder form, and isAsc has no
			// effect.
			if (orderField.IndexOf(",") > 0)
			{
				needOP = true;
			}
			
			string asc1 = "asc",asc2 = "desc";
			if (!isAsc)
			{
				asc1 = "desc";
				asc2 = "asc";
			}
			
			// asc1 is the requested direction and asc2 its reverse; the tie-break column is
			// appended to both.
			if (keyField != "" && orderField != keyField){
				asc1 = asc1 + "," + keyField;
				if( keyField.IndexOf("asc")>=0 ){
					asc2 = asc2+","+keyField.Replace("asc","desc");
				}else{
					asc2 = asc2+","+keyField.Replace("desc","asc");
				}
			}
			
			if (pageno == 0)
			{
				if (!needOP)
				{
					return string.Format("select top {3} * from ({0} ) tb1 order by {1} {2}", sql, orderField, asc1,
										 pagesize);
				}
				else
				{
					return string.Format("select top {3} * from ({0} ) tb1 order by {1} {2}", sql, orderField, "",
										 pagesize);
				}
			}
			
			// The page count rounds up. With total 35 and pagesize 10, pagenum is 4, so pageno 3
			// is the last page. It holds 35 % 10 = 5 rows, read by taking the top 5 in reverse
			// order and sorting them forward again.
			int pagenum = total/pagesize;
			
			if (total % pagesize > 0)
			{
				pagenum = pagenum + 1;
			}
			if (pageno + 1 == pagenum)
			{
				int pageRecNum = total%pagesize;
				if (pageRecNum == 0)
					pageRecNum = pagesize;
				if (!needOP)
				{
					return
						string.Format(
							"select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}",
							sql, orderField, asc2, pageRecNum, asc1);
				}
				else
				{
					string reverseOrder = GetReverseOrder(orderField);
					return
						string.Format(
							"select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}",
							sql, "", reverseOrder, pageRecNum, orderField);
				}
			}
			
			// Take total 100, pagesize 10, pageno 2: from = 30 and to = 70, so the top 30 are
			// reversed and rows 20-29 taken. With total 35 and pageno 1, from = 20 > to = 15, so
			// the last 25 rows are sorted forward and rows 10-19 kept.
			int from = (pageno + 1)*pagesize;
			int to = total - from;
			
			if (from < to)//升
			{
				if (!needOP)
				{
					return
						string.Format(
							"select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}",
							pagesize, from, sql, orderField, asc1, asc2);
				}
				else
				{
					string reverseOrder = GetReverseOrder(orderField);
					
					return
						string.Format(
							"select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}",
							pagesize, from, sql, "", orderField, reverseOrder);
				}
			}
			else
			{
				if (!needOP)
				{
					return
						string.Format(
							"select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}",
							pagesize, (to + pagesize), sql, orderField, asc2, asc1);
				}
				else
				{
					string reverseOrder = GetReverseOrder(orderField);
					return
						string.Format(
							"select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}",
							pagesize, (to + pagesize), sql, "", reverseOrder, orderField);
				}
			}
		}
		
		static public string GetReverseOrder(string order)
		{
			string[] parts = order.Split(',');
			for (int n = 0; n < parts.Length; n++)
			{
				string p = parts[n].Trim();
				string lower = p.ToLower();
				// Flips each comma-separated column, so "a desc, b" becomes "a asc,b desc"; a
				// column with no direction counts as ascending.
				if (lower.EndsWith(" desc")) p = p.Substring(0, p.Length - 5) + " asc";
				else if (lower.EndsWith(" asc")) p = p.Substring(0, p.Length - 4) + " desc";
				else p = p + " desc";
				parts[n] = p;
			}
			string newOrder = string.Join(",", parts);
			return newOrder;
		}

        /// <summary>
        /// 获取第一个字段的名称
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static string GetFirstFieldName(string sql)
        {
            // Fetches one row only to learn the column list; the first column's name becomes the
            // default order.
            DataTable dt = DB.DataSource.ExecuteQuery("select top 1 * from (" + sql + ") tb1");
            return dt.Columns[0].ColumnName;
        }
    }
}
