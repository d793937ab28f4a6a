/*
 * Data access for Daily_RptAreaDfn entities through NHibernate. Every method opens a fresh session
 * from the shared factory and closes it before returning. Reads build HQL strings, and caller text
 * passes through EscapeQuote, QuoteIdList or CheckOrderBy before it is spliced in. Writes wrap a
 * single Update, Save or query-based Delete in a transaction and commit it. The session field is
 * reassigned at the start of every call, so no state carries from one method to the next.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.XTDZ.Data
{
	/// <summary>
	/// Daily_RptAreaDfnDAO 的摘要说明。
	/// </summary>
	public class Daily_RptAreaDfnDAO
	{
		/// <summary>
		/// Obtained once in the constructor from DataSource and reused by every method to open
		/// sessions.
		/// </summary>
		private ISessionFactory factory ;
		/// <summary>
		/// Holds whichever session the current method opened; it is closed before the method
		/// returns normally.
		/// </summary>
		private ISession session ;

		public Daily_RptAreaDfnDAO()
		{
			factory = DataSource.GetSessionFactory() ;
		}

        /// <summary>
        /// Doubles every single quote so the value stays inside a quoted HQL literal, e.g. a'b
        /// becomes a''b; null is returned as null.
        /// </summary>
        private static string EscapeQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated id list into quoted literals for an in clause. Each part is
        /// trimmed of spaces and of surrounding quotes, escaped and requoted, so " 1, '2'" becomes
        /// '1','2'. A null or empty input yields the single literal '' rather than an empty list.
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] parts = (idArray ?? "").Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = "'" + EscapeQuote(parts[i].Trim().Trim('\'')) + "'";
            return string.Join(",", parts);
        }

        /// <summary>
        /// Throws ArgumentException for any character other than letters, digits, whitespace,
        /// underscore, comma, period and square brackets; null passes through as null.
        /// </summary>
        private static string CheckOrderBy(string value)
        {
            foreach (char c in value ?? "")
                if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c) && c != '_' && c != ',' && c != '.' && c != '[' && c != ']')
                    throw new ArgumentException("orderby");
            return value;
        }
		
        /// <summary>
        /// 取得一特定标示的Daily_RptAreaDfn实体类
        /// </summary>
        /// <param name="id">标示</param>
        /// <returns>无数据时返回null</returns>
        public Daily_RptAreaDfn GetDaily_RptAreaDfn(Guid id)
        {
            // Guid.ToString gives the hyphenated form with no quote characters, so the id needs no
            // escaping; only the first match is returned.
            session = factory.OpenSession();
            IList list = session.Find("from Daily_RptAreaDfn d where d.RID='" + id.ToString()+ "'");
            session.Close();
            if (list.Count > 0) return (Daily_RptAreaDfn)list[0];
            else
                return null;
        }

        /// <summary>
        /// Returns every row with the given Tid, as an empty list when none match.
        /// </summary>
        public IList GetDaily_RptAreaDfnByTid(string tid)
        {
            session = factory.OpenSession();
            IList list = session.Find("from Daily_RptAreaDfn d where d.Tid='" + EscapeQuote(tid) + "'");
            session.Close();
            return list;
        }

		/// <summary>
		/// Reattaches the entity under the given id and commits it in its own transaction. An
		/// exception is rethrown after the finally block closes the session. Because of the Close
		/// inside try, the finally block only acts on failure.
		/// </summary>
		public Daily_RptAreaDfn Update(Daily_RptAreaDfn table,Guid id)
		{
			session = null ;
			ITransaction transaction = null ;

			try
			{
				session = factory.OpenSession();
				transaction	= session.BeginTransaction();
			    session.Update(table,id);
				transaction.Commit();
				session.Close();
				
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session != null && session.IsOpen)session.Close();
			}

			return table;
		}
		public Daily_RptAreaDfn Update(Daily_RptAreaDfn table,string id)
		{
			// new Guid throws FormatException for a malformed id and ArgumentNullException for
			// null, before any session is opened.
			return Update(table,new System.Guid(id));
		}
        public void Delete(string id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Removes every entity whose RID matches the escaped id, so duplicate rows all go.
                session.Delete("from Daily_RptAreaDfn where RID ='" + EscapeQuote(id) + "'");
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
        }
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // All listed ids are deleted in one committed transaction; a failure on any of
                // them leaves the transaction uncommitted.
                session.Delete("from Daily_RptAreaDfn where RID in (" + QuoteIdList(idArray) + ")");
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
        }
		
		public IList GetDaily_RptAreaDfnSort(string orderby)
		{
			session = factory.OpenSession();	
            // orderby is appended straight after the entity name, so the caller must supply the
            // keyword itself: "order by RID" gives "from Daily_RptAreaDfn order by RID". Null or
            // empty returns all rows unsorted.
            IList list = (orderby ?? "") != "" ? session.Find("from Daily_RptAreaDfn " + CheckOrderBy(orderby)) : session.Find("from Daily_RptAreaDfn");
			session.Close();
			return list;
		}
		/// <summary>
		/// Inserts the entity in its own committed transaction and returns the same instance.
		/// </summary>
		public Daily_RptAreaDfn Save(Daily_RptAreaDfn table)
		{
			session = null ;
			ITransaction transaction = null ;

			try
			{
				session = factory.OpenSession();
				transaction = session.BeginTransaction();
			    session.Save(table);
				transaction.Commit();
				session.Close();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session != null && session.IsOpen)session.Close();
			}

			return table;
		}
	}
}
