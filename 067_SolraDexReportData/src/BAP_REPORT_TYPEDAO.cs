/*
 * Accesses BAP_REPORT_TYPE rows the same way as the other report DAOs: NHibernate sessions for
 * entity work and DataSource SQL for tables and pages. Caller-supplied text that becomes part of a
 * query is checked first: sort lists and HQL order clauses must match the patterns in the two
 * static helpers, and bulk-delete ids must match a GUID-like list. Input that fails a check throws
 * ArgumentException before any session or query starts.
 */
namespace SolraDex.Report.Data
{
	using System;
	using System.Collections;
	using System.Data;
	using NHibernate;
	using SolraDex.BAP.Util;
	using System.Text.RegularExpressions;

	/// <summary>
	/// BAP_REPORT_TYPEDAO.
	/// </summary>
	public class BAP_REPORT_TYPEDAO
	{
		
		private ISessionFactory factory;
		private ISession session;
		public BAP_REPORT_TYPEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Accepts one or more comma-separated names made of word characters, dots or brackets,
		/// each optionally followed by asc or desc, in any case: "CODE_NAME desc, PINDEX" passes,
		/// "PINDEX;x" fails on the semicolon, and null returns false.
		/// </summary>
		private static bool IsSafeSortList(string s)
		{
			return s != null && Regex.IsMatch(s, @"^\s*[\w.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Allows up to two words before order by, so "d order by d.PINDEX asc" passes with
		/// "d.PINDEX asc" checked as the sort list; text without order by fails.
		/// </summary>
		private static bool IsSafeHqlSort(string s)
		{
			Match m = Regex.Match(s, @"^\s*(\w+\s+){0,2}order\s+by\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return m.Success && IsSafeSortList(m.Groups[2].Value);
		}

		//获取列表数据
		 public IList GetBAP_REPORT_TYPE()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_REPORT_TYPE");
			
			session.Close();
			return list;
		}

		//获取列表数据
		public DataTable GetBAP_REPORT_TYPETable()
		{
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TYPE");
			return dt;
		}

		//分页
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TYPE");
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			// Zero-based: pageno 1 and pagesize 10 over 14 rows return rows 10 to 13, while total
			// receives 14.
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		//分页排序
		public IList GetPageBAP_REPORT_TYPESort(int pageno,int pagesize,ref int total,string orderby)
		{
			// A null or empty orderby fails the check here, so this method always needs a sort
			// list.
			if (!IsSafeSortList(orderby))
				throw new ArgumentException("orderby");
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TYPE order by " + orderby);
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		//获取一个对象
		public BAP_REPORT_TYPE GetBAP_REPORT_TYPE(string id)
		{
			return this.GetBAP_REPORT_TYPE(new Guid(id));
		}
		//获取一个对象
		public BAP_REPORT_TYPE GetBAP_REPORT_TYPE(Guid id)
		{
		
			session = factory.OpenSession();
			// Returns the first row with that CODE_ID, or null when none exists.
			IList list = session.Find("from BAP_REPORT_TYPE d where d.CODE_ID='"+id.ToString()+"'");
			session.Close();
			if (list.Count > 0)
				return (BAP_REPORT_TYPE)list[0];
			else
				return null;
		}
		//更新
		public BAP_REPORT_TYPE Update(BAP_REPORT_TYPE table,Guid id)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				session.Update(table,id);
				ts.Commit();
				session.Close();

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Closes the session only when an exception came before the explicit Close.
				if (session != null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		//更新
		public BAP_REPORT_TYPE Update(BAP_REPORT_TYPE table,string id)
		{
			return this.Update(table,  new  Guid(id));
		}
		//删除
		public  void  Delete(string id)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();

				session.Delete("from BAP_REPORT_TYPE where CODE_ID = ?", id, NHibernateUtil.String);
				ts.Commit();
				session.Close();

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
		}
		//批量删除
		public void DeleteArray(string idArray)
		{
			// Each id must be hex digits, braces or hyphens, optionally in single quotes,
			// separated by commas: "'0f3c-9a','{12ab}'" passes, while null or any other character
			// throws before a session opens.
			if (idArray == null || !Regex.IsMatch(idArray, @"^\s*'?[0-9A-Fa-f{}-]+'?\s*(,\s*'?[0-9A-Fa-f{}-]+'?\s*)*$"))
				throw new ArgumentException("idArray");
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();

				session.Delete("from BAP_REPORT_TYPE where CODE_ID in ("+idArray+")");
				ts.Commit();
				session.Close();

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
		}
		//获取列表排序数据
		public IList GetBAP_REPORT_TYPESort(string orderby)
		{
			// Empty input skips the check and lists unsorted; non-empty input must pass
			// IsSafeHqlSort before a session is opened.
			if((orderby??"")!="" && !IsSafeHqlSort(orderby))
				throw new ArgumentException("orderby");
			session = factory.OpenSession();
			IList list;
			if((orderby??"")!="")
					list = session.Find("from BAP_REPORT_TYPE " + orderby);
			else
					list = session.Find("from BAP_REPORT_TYPE");
					session.Close();
			return list;
		}




		//保存
		public BAP_REPORT_TYPE Save(BAP_REPORT_TYPE table)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				session.Save(table);
				ts.Commit();
				session.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		
	}
}
