/*
 * Data access for Daily_RptTemplates. NHibernate sessions, opened and closed per call from a
 * factory taken in the constructor, handle entity reads and writes, and raw SQL through DataSource
 * serves the DataTable and paging reads. Several reads filter on a Gid value. Two of them join
 * templates to Daily_rptunitrptrelate to find the templates linked to a Gid, or to a Gid, Uid and
 * Cid together. String inputs reach query text only after Escape, CheckOrder or QuoteIdList.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
namespace SolraDex.XTDZ.Data
{
	/// <summary>
	/// DAO implementation for domain model class Daily_RptTemplates.
	/// </summary>
	/// <see cref="SolraDex.XTDZ.Data.Daily_RptTemplates"/>

	public class Daily_RptTemplatesDAO
	{
		private NHibernate.ISessionFactory factory;
		private NHibernate.ISession session;

		/// <summary>
		/// Initializes a new instance of the Daily_RptTemplatesDAO class.
		/// </summary>
		public Daily_RptTemplatesDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Doubles single quotes so a value stays inside its quoted literal; null stays null.
		/// </summary>
		private static string Escape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Throws ArgumentException on any character other than letters, digits, whitespace,
		/// underscore, comma, dot and square brackets; null passes.
		/// </summary>
		private static string CheckOrder(string value)
		{
			foreach (char c in value ?? "")
				if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c) && c != '_' && c != ',' && c != '.' && c != '[' && c != ']')
					throw new ArgumentException("Invalid order clause.");
			return value;
		}

		/// <summary>
		/// After spaces and outer quotes are trimmed, each comma-separated part must parse as a
		/// Guid, or the constructor throws FormatException. The part is then rewritten in the
		/// Guid's default hyphenated form and quoted.
		/// </summary>
		private static string QuoteIdList(string idArray)
		{
			string[] parts = idArray.Split(',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'')).ToString() + "'";
			return string.Join(",", parts);
		}
 
		// Operations of the class Daily_RptTemplatesDAO
		public IList GetDaily_RptTemplates()
		{
			session = factory.OpenSession();
			IList objs = session.Find("from Daily_RptTemplates");
			session.Close();
			return objs;
		}

		public DataTable GetDaily_RptTemplatesTable()
		{
			string sql = "SELECT * FROM Daily_RptTemplates";
			return DataSource.ExecuteQuery(sql);
		}

        public DataTable GetDaily_RptTemp(string curGid)
        {
            // Returns the matching templates as raw rows rather than entities.
            string sql = "SELECT * FROM Daily_RptTemplates where Gid='" + Escape(curGid) + "'";
            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// total is the full row count, and the page is zero-based: pageno 0 with pagesize 15 gives
        /// rows 0 to 14.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            string sql = "SELECT * FROM Daily_RptTemplates";
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return lst;
        }

        public IList GetPageDaily_RptTemplatesSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // Adds "order by" itself, so the text must hold only the column list.
            string sql = "SELECT * FROM Daily_RptTemplates" + " order by " + CheckOrder(orderby);
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return lst;
        }

		public Daily_RptTemplates GetDaily_RptTemplates(String id)
		{
			return GetDaily_RptTemplates(new Guid(id));
		}

		public Daily_RptTemplates GetDaily_RptTemplates(Guid id)
		{
			session = factory.OpenSession();
			// A Tid with no matching template yields null.
			string sql = "from Daily_RptTemplates d where d.Tid='" + id.ToString() +"'";
			IList lst = session.Find(sql);
			session.Close();
			if (lst.Count > 0)
				return (Daily_RptTemplates)lst[0];

			return null;
		}

		public Daily_RptTemplates Update(Daily_RptTemplates table, Guid id)
		{
			session = null;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();

				ts = session.BeginTransaction();
				// The id is passed explicitly with the entity. Commit precedes Close, and the
				// finally block closes any session an exception left open.
				session.Update(table, id);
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

		public Daily_RptTemplates Update(Daily_RptTemplates table, String id)
		{
			return Update(table, new Guid(id));
		}

		public void Delete(string id)
		{
			session = null;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Tid is used here as escaped text; DeleteArray and the string lookup parse it as
				// a Guid instead.
				session.Delete("from Daily_RptTemplates where Tid ='" + Escape(id) + "'");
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
		public void DeleteArray(String idArray)
		{
			session = null;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();

				ts = session.BeginTransaction();
				session.Delete("from Daily_RptTemplates where Tid in (" + QuoteIdList(idArray) + ")");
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
		public IList GetDaily_RptTemplatesSort(string orderby)
		{
			session = factory.OpenSession();
			IList objs;
			// The caller's text follows the entity name directly, so it must include its own
			// "order by"; null or empty text returns the unsorted list.
			if ((orderby ?? "") != "")
				objs = session.Find("from Daily_RptTemplates " + CheckOrder(orderby));
			else
				objs = session.Find("from Daily_RptTemplates");
			session.Close();
			return objs;
		}
		public Daily_RptTemplates Save(Daily_RptTemplates table)
		{
			session = null;
			NHibernate.ITransaction ts = null;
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

        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <param name="pageno">分页为第几页</param>
        /// <param name="pagesize">每页大小</param>
        /// <param name="total">总行数</param>
        /// <param name="curGid">得到某个机构自己定义的表样</param>
        /// <returns></returns>
        public IList GetPage(int pageno, int pagesize, ref int total, string curGid)
        {
            // Same paging as the overload above, but only over templates whose Gid is curGid;
            // total counts only those rows.
            string sql = "SELECT * FROM Daily_RptTemplates where Gid='" + Escape(curGid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return lst;
        }

        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <param name="pageno">分页为第几页</param>
        /// <param name="pagesize">每页大小</param>
        /// <param name="total">总行数</param>
        /// <param name="sort">排序字符串</param>
        /// <param name="curGid">得到某个机构自己定义的表样</param>
        /// <returns></returns>
        public IList GetPageDaily_RptTemplatesSort(int pageno, int pagesize, ref int total, string sort, string curGid)
        {
            // Combines the Gid filter with the caller's column list after "order by"; total counts
            // only the filtered rows.
            string sql = "SELECT * FROM Daily_RptTemplates where Gid='" + Escape(curGid) + "'  order by " + CheckOrder(sort);
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return lst;
        }

        /// <summary>
        /// 根据机构ID得到此机构自己定义的表样的信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetDaily_RptTemplatesTableByGid(string curGid)
        {
            // Runs the same Gid filter as GetDaily_RptTemp.
            string sql = "SELECT * FROM Daily_RptTemplates where gid='" + Escape(curGid) + "'";
            return DataSource.ExecuteQuery(sql);
        }

        public DataTable GetTemplatesByGid(string curGid)
        {
            // Filters on the Gid of the relation row, not of the template, so it lists the
            // templates linked to curGid. Distinct collapses a template linked more than once, and
            // isnull turns a missing description or cmpodr into empty text.
            string sql = "select distinct T.Gid as [GID],T.Tid as [TID],T.name as [name],isnull(T.description,'') as [description],isnull(T.cmpodr,'') as [cmpodr] from Daily_rpttemplates as T inner join Daily_rptunitrptrelate as R on R.Tid=T.Tid " +
                         " where R.Gid='" + Escape(curGid) + "'";
            return DataSource.ExecuteQuery(sql);
        }
        public DataTable GetTemplatesByGidAndCidAndUid(string curUid, string curCid, string curGid)
        {
            // Parameters arrive as uid, cid, gid, in that order. A missing cmpodr becomes 999
            // before the rows are sorted by it, and distinct removes relation rows that repeat the
            // same Gid, Tid, Uid and Cid.
            string sql = "select distinct R.Gid as [GID],R.Tid as [TID],R.Uid as [UID],R.Cid as [CID],T.name as [name],isnull(T.description,'') as [description],isnull(T.cmpodr,999) as [cmpodr] from Daily_rpttemplates as T"
                         + " inner join Daily_rptunitrptrelate as R on R.Tid=T.Tid "
                         + " where R.Gid='" + Escape(curGid) + "' and R.Uid='" + Escape(curUid) + "' and R.Cid='" + Escape(curCid) + "' order by cmpodr";
            return DataSource.ExecuteQuery(sql);
        }
	}
}
