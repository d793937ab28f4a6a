/*
 * Reads and writes BAP_QUERY_TEMPLATE_XML rows in two ways. NHibernate sessions, opened from one
 * session factory, serve entity lists, lookups, and transactional save, update and delete.
 * DataSource.ExecuteQuery serves raw DataTable results, which are paged in memory. Each method
 * opens and closes its own session and keeps it in the shared session field only for that call, so
 * no session stays open between calls. Write methods begin a transaction, commit and close; their
 * finally block closes the session again if an exception left it open.
 */
using System;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using log4net;
using NHibernate;
namespace SolraDex.Query.Data
{
	/////////////////////////////////////////
	//用途： BAP_QUERY_TEMPLATE_XML（查询条件模板组定义表）的DAO类
	//过程用途：实现对数据库中BAP_QUERY_TEMPLATE_XML表的增删改查逻辑
	//开发版本号：5.000
	//日期：2011-4-8
	////////////////////////////////////////
	public class BAP_QUERY_TEMPLATE_XMLDAO
	{
		/// <summary>
		/// Obtained once in the constructor and reused by every method to open short-lived
		/// sessions.
		/// </summary>
		private ISessionFactory factory;
		/// <summary>
		/// Shared by every method of the instance and overwritten on each call, so two calls
		/// running at once on one instance would replace each other's session.
		/// </summary>
		private ISession session;

		public BAP_QUERY_TEMPLATE_XMLDAO()
		{
			factory = DataSource.GetSessionFactory();
		}
		/// <summary>
		/// 返回BAP_QUERY_TEMPLATE_XML表中所有记录
		/// </summary>
		/// <returns></returns>
		public IList GetBAP_QUERY_TEMPLATE_XML()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_QUERY_TEMPLATE_XML");
			session.Close();
			return list;
		}

		/// <summary>
		/// 返回BAP_QUERY_TEMPLATE_XML表中所有记录
		/// </summary>
		public DataTable GetBAP_QUERY_TEMPLATE_XMLTable()
		{
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE_XML");

			return dt;
		}
		/// <summary>
		/// 取得BAP_QUERY_TEMPLATE_XML的分页返回的对象
		/// </summary>
		/// <param name="pageno">当前页码</param>
		/// <param name="pagesize">每页数据项个数</param>
		/// <param name="total">共多少项数据</param>
		public IList GetPage(int pageno, int pagesize, ref int total)
		{
			DataTable dt;
			dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE_XML");

			// The whole table is loaded and total is set to its full row count; paging happens
			// only in memory afterwards.
			total = dt.Rows.Count;
			IList list = new ArrayList(pagesize);
			// Page numbers start at zero: with pageno 2 and pagesize 10 the loop copies rows 20 to
			// 29 and stops early at total. A page past the end returns an empty list while total
			// still reports every row.
			for(int i= pageno*pagesize; i< (pageno*pagesize+pagesize)&&i<total; i++)
			{
				list.Add(dt.Rows[i]);
			}

			return list;
		}
		/// <summary>
		/// 取得BAP_QUERY_TEMPLATE_XML的分页结果集
		/// </summary>
		/// <param name="pageno">当前页码</param>
		/// <param name="pagesize">每页数据项个数</param>
		/// <param name="total">共多少项数据</param>
		/// <param name="orderby">排序字段</param>
		public IList GetPageBAP_QUERY_TEMPLATE_XMLSort(int pageno, int pagesize, ref int total, string orderby)
		{
			DataTable dt;
			// Only a comma-separated list of column names made of word characters, dots or
			// brackets, each with an optional asc or desc, is accepted; for example "TemplateID
			// desc, Name" passes. A null orderby is tested as an empty string, fails the pattern,
			// and throws ArgumentException before any query runs.
			if (!Regex.IsMatch(orderby ?? "", @"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE_XML order by "+ orderby);

			total = dt.Rows.Count;
			IList list = new ArrayList(pagesize);
			for(int i= pageno*pagesize; i< (pageno*pagesize+pagesize)&&i<total; i++)
			{
				list.Add(dt.Rows[i]);
			}

			return list;
		}
		/// <summary>
		/// 返回指定的BAP_QUERY_TEMPLATE_XML对象;
		/// </summary>
		/// <param name="id">根据dao类中配置的IdKey构成的字符串</param>
		/// <returns>BAP_QUERY_TEMPLATE_XML 对象</returns>
		public BAP_QUERY_TEMPLATE_XML GetBAP_QUERY_TEMPLATE_XML(string id)
		{
		  // new Guid throws FormatException when the text is not a Guid, so a malformed id fails
		  // here and never reaches the query.
		  return GetBAP_QUERY_TEMPLATE_XML(new Guid(id));
		}
		public BAP_QUERY_TEMPLATE_XML GetBAP_QUERY_TEMPLATE_XML(Guid id)
		{
			session = factory.OpenSession();
			// Guid.ToString yields only hex digits and hyphens, so the id can be quoted straight
			// into the query. When several rows match only the first is returned, and null is
			// returned when none match.
			IList list = session.Find("from BAP_QUERY_TEMPLATE_XML d where d.TemplateID='"+id.ToString()+"'");
			session.Close();
			if(list.Count >0) return (BAP_QUERY_TEMPLATE_XML)list[0];

			return null;
		}
		/// <summary>
		/// 根据输入的BAP_QUERY_TEMPLATE_XML对象实例更新数据库中的记录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATE_XML 类型的对象</param>
		/// <param name="id">指定的IDKey</param>
		/// <returns>更新后的BAP_QUERY_TEMPLATE_XML 对象</returns>
		public BAP_QUERY_TEMPLATE_XML Update(BAP_QUERY_TEMPLATE_XML table, Guid id)
		{
			// Cleared so the finally block sees null if OpenSession itself throws.
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Attaches the given object under the given identifier; the change is written when
				// the transaction commits.
				session.Update(table, id);
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally {
				// After the normal Commit and Close, IsOpen is false, so this close only acts when
				// an exception cut the try block short.
				if (session !=null && session.IsOpen)
					session.Close();
			}
			return table;
		}

		/// <summary>
		/// 根据输入的BAP_QUERY_TEMPLATE_XML对象实例更新数据库中的记录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATE_XML 类型的对象</param>
		/// <param name="id">字符串类型指定的IDKey, 序列用“|”隔开</param>
		/// <returns>更新后的BAP_QUERY_TEMPLATE_XML 对象</returns>
		public BAP_QUERY_TEMPLATE_XML Update(BAP_QUERY_TEMPLATE_XML table, string id)
		{
			return Update(table,new Guid(id));
		}
		/// <summary>
		/// 删除与指定id匹配的 BAP_QUERY_TEMPLATE_XML实例
		/// </summary>
		/// <param name="id">字符串类型指定的IDKey,若是输入Entry序列用“|”隔开, </param>
		public void Delete(string id)
		{
			session = null;
			ITransaction  ts =null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// The id is bound as a string parameter and is not parsed as a Guid, unlike the
				// lookup and update overloads.
				session.Delete("from BAP_QUERY_TEMPLATE_XML where TemplateID = ?", id, NHibernateUtil.String);
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally {
				if (session !=null && session.IsOpen)
					session.Close();
			}
		}
		public void DeleteArray(string idArray)
		{
			session = null;
			ITransaction  ts =null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// All ids go into one IN clause inside one transaction, so the matching rows are
				// deleted together or not committed at all.
				session.Delete("from BAP_QUERY_TEMPLATE_XML where TemplateID in ("+ QuoteIdList(idArray) +")");
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally {
				if (session !=null && session.IsOpen)
					session.Close();
			}
		}
		/// <summary>
		/// Each comma-separated piece is trimmed of spaces and surrounding single quotes, checked
		/// as a Guid, and rewrapped in single quotes, then the pieces are rejoined with commas.
		/// </summary>
		private static string QuoteIdList(string idArray)
		{
			string[] ids = idArray.Split(',');
			for (int i = 0; i < ids.Length; i++)
			{
				string id = ids[i].Trim().Trim('\'');
				// The Guid made here is discarded; the call only makes any piece that is not a
				// Guid throw FormatException before it reaches the query.
				new Guid(id);
				ids[i] = "'" + id + "'";
			}
			return string.Join(",", ids);
		}
		public IList GetBAP_QUERY_TEMPLATE_XMLSort(string orderby)
		{
			session = factory.OpenSession();
			IList list;
			// A null or empty orderby falls back to the unsorted query; otherwise the text is
			// appended right after the entity name, so it has to bring its own order by keyword.
			if((orderby??"") !="")
				list = session.Find("from BAP_QUERY_TEMPLATE_XML "+ orderby);
			else
				list = session.Find("from BAP_QUERY_TEMPLATE_XML");
			session.Close();
			return list;
		}
		/// <summary>
		/// 在数据库中增加一条记录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATE_XML类型的对象</param>
		/// <returns>BAP_QUERY_TEMPLATE_XML对象</returns>
		public BAP_QUERY_TEMPLATE_XML Save(BAP_QUERY_TEMPLATE_XML table)
		{
			session = null;
			ITransaction  ts =null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// The same instance that was passed in is returned after the commit.
				session.Save(table);
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally{
				if (session !=null && session.IsOpen)
					session.Close();
			}
			return table;
		}

	}
}
