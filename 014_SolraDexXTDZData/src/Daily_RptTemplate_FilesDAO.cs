/*
 * Data access for Daily_RptTemplate_Files records. NHibernate sessions handle entity reads, saves,
 * updates and deletes, while raw SQL through DataSource serves the DataTable and paging reads.
 * Every NHibernate method opens its own session from the factory taken in the constructor and
 * closes it before returning, keeping it in the shared session field in between. Values put into
 * query text go through Escape, CheckOrder or QuoteIdList first.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
namespace SolraDex.XTDZ.Data
{
	/// <summary>
	/// DAO implementation for domain model class Daily_RptTemplate_Files.
	/// </summary>
	/// <see cref="SolraDex.XTDZ.Data.Daily_RptTemplate_Files"/>

	public class Daily_RptTemplate_FilesDAO
	{
		private NHibernate.ISessionFactory factory;
		private NHibernate.ISession session;

		/// <summary>
		/// Initializes a new instance of the Daily_RptTemplate_FilesDAO class.
		/// </summary>
		public Daily_RptTemplate_FilesDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside a quoted literal; null passes
		/// through as null.
		/// </summary>
		private static string Escape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Throws ArgumentException on any character other than letters, digits, whitespace,
		/// underscore, comma, dot and square brackets. Null returns null without throwing.
		/// </summary>
		private static string CheckOrder(string value)
		{
			foreach (char c in value ?? "")
				if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c) && c != '_' && c != ',' && c != '.' && c != '[' && c != ']')
					throw new ArgumentException("Invalid order clause.");
			return value;
		}

		/// <summary>
		/// Splits on commas, trims spaces and outer single quotes from each part, then escapes and
		/// requotes it, so " a,'b'" becomes "'a','b'".
		/// </summary>
		private static string QuoteIdList(string idArray)
		{
			string[] parts = idArray.Split(',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = "'" + Escape(parts[i].Trim().Trim('\'')) + "'";
			return string.Join(",", parts);
		}
 
		// Operations of the class Daily_RptTemplate_FilesDAO
		public IList GetDaily_RptTemplate_Files()
		{
			session = factory.OpenSession();
			IList objs = session.Find("from Daily_RptTemplate_Files");
			session.Close();
			return objs;
		}

		public DataTable GetDaily_RptTemplate_FilesTable()
		{
			string sql="SELECT * FROM Daily_RptTemplate_Files";
			return DataSource.ExecuteQuery(sql);
		}

        /// <summary>
        /// Loads the whole table, reports its row count through total and copies one zero-based
        /// page: pageno 2 with pagesize 10 takes rows 20 to 29, fewer at the end of the table and
        /// none past it.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            string sql = "SELECT * FROM Daily_RptTemplate_Files";
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return lst;
        }

        public IList GetPageDaily_RptTemplate_FilesSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // Unlike GetDaily_RptTemplate_FilesSort, this method adds "order by" itself, so
            // orderby must hold only the column list.
            string sql = "SELECT * FROM Daily_RptTemplate_Files" + " order by " + CheckOrder(orderby);
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return lst;
        }

		public Daily_RptTemplate_Files GetDaily_RptTemplate_Files(String id)
		{
			return GetDaily_RptTemplate_Files(new Guid(id));
		}

		public Daily_RptTemplate_Files GetDaily_RptTemplate_Files(Guid id)
		{
			session = factory.OpenSession();
			// Taking a Guid limits what can reach the query text; a missing record returns null.
			string sql = "from Daily_RptTemplate_Files d where d.FileId='" + id.ToString() +"'";
			IList lst = session.Find(sql);
			session.Close();
			if (lst.Count > 0)
				return (Daily_RptTemplate_Files)lst[0];

			return null;
		}

		public Daily_RptTemplate_Files Update(Daily_RptTemplate_Files table, Guid id)
		{
			session = null;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();

				// Commit comes before Close, and the finally block closes the session only when an
				// exception left it open.
				ts = session.BeginTransaction();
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

		public Daily_RptTemplate_Files Update(Daily_RptTemplate_Files table, String id)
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
				session.Delete("from Daily_RptTemplate_Files where FileId ='" + Escape(id) + "'");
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
				// The whole id list is deleted in one transaction.
				session.Delete("from Daily_RptTemplate_Files where FileId in (" + QuoteIdList(idArray) + ")");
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
		public IList GetDaily_RptTemplate_FilesSort(string orderby)
		{
			session = factory.OpenSession();
			IList objs;
			// Here the caller's text follows the entity name directly, so it must carry its own
			// "order by". Null or empty text means no ordering.
			if ((orderby ?? "") != "")
				objs = session.Find("from Daily_RptTemplate_Files " + CheckOrder(orderby));
			else
				objs = session.Find("from Daily_RptTemplate_Files");
			session.Close();
			return objs;
		}
		public Daily_RptTemplate_Files Save(Daily_RptTemplate_Files table)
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
	}
}
