/*
 * Data access for Daily_RptRecordDefine through NHibernate. It offers single-row lookup by ID,
 * list lookup by RID, update, save, and deletion by one id or by a comma-separated list. Each
 * method opens its own session from the shared factory and closes it before returning. Writes run
 * in a committed transaction and rethrow any failure after the session is closed. String ids are
 * converted to Guid or escaped before they reach HQL.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.XTDZ.Data
{
	/// <summary>
	/// Daily_RptRecordDefineDAO 的摘要说明。
	/// </summary>
	public class Daily_RptRecordDefineDAO
	{
		/// <summary>
		/// Fetched once in the constructor and reused by every method.
		/// </summary>
		private ISessionFactory factory ;
		/// <summary>
		/// Reassigned by each method before use.
		/// </summary>
		private ISession session ;

		public Daily_RptRecordDefineDAO()
		{
			factory = DataSource.GetSessionFactory() ;
		}

        /// <summary>
        /// Doubles single quotes for quoted HQL literals; null stays null.
        /// </summary>
        private static string EscapeQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
		
        /// <summary>
        /// 取得一特定标示的Daily_RptRecordDefine实体类
        /// </summary>
        /// <param name="id">标示</param>
        /// <returns>无数据时返回null</returns>
        public Daily_RptRecordDefine GetDaily_RptRecordDefine(string id)
        {
            // new Guid throws FormatException for malformed text and ArgumentNullException for
            // null.
            return GetDaily_RptRecordDefine(new Guid(id));
        }

        /// <summary>
        /// 取得一特定标示的Daily_RptRecordDefine实体类
        /// </summary>
        /// <param name="id">标示</param>
        /// <returns>无数据时返回null</returns>
        public Daily_RptRecordDefine GetDaily_RptRecordDefine(Guid id)
        {
            session = factory.OpenSession();
            // Guid text needs no escaping; returns the first match or null.
            IList list = session.Find("from Daily_RptRecordDefine d where d.ID='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0) return (Daily_RptRecordDefine)list[0];
            else
                return null;
        }

        public IList GetDaily_RptRecordDefineByRid(string id)
        {
            // Same parsing rule as the single-row overload: malformed or null text throws before
            // any session opens.
            return GetDaily_RptRecordDefineByRid(new Guid(id));
        }
        /// <summary>
        /// 取得一特定标示的Daily_RptRecordDefine实体类
        /// </summary>
        /// <param name="id">标示</param>
        /// <returns>无数据时返回null</returns>
        public IList GetDaily_RptRecordDefineByRid(Guid id)
        {
            session = factory.OpenSession();
            IList list = session.Find("from Daily_RptRecordDefine d where d.RID='" + id.ToString() + "'");
            session.Close();
            // Returns null, not an empty list, when no row has this RID, so callers must check for
            // null before using Count.
            if (list.Count > 0) return list;
            else
                return null;
        }

		public Daily_RptRecordDefine Update(Daily_RptRecordDefine table,Guid id)
		{
			session = null ;
			ITransaction transaction = null ;

			try
			{
				session = factory.OpenSession();
				transaction	= session.BeginTransaction();
			    // Reattaches the entity under id and commits; an exception is rethrown after
			    // finally closes the session.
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
		public Daily_RptRecordDefine Update(Daily_RptRecordDefine table,string id)
		{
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
                // Removes every row whose ID equals the escaped id.
                session.Delete("from Daily_RptRecordDefine where ID ='" + EscapeQuote(id) + "'");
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
                // Splitting happens after the transaction has begun, so a null idArray throws
                // NullReferenceException inside try and finally closes the session. Each id is
                // trimmed of spaces and surrounding quotes, escaped and requoted, e.g. "a, 'b'"
                // becomes 'a','b'.
                string[] ids = idArray.Split(',');
                for (int i = 0; i < ids.Length; i++)
                    ids[i] = "'" + EscapeQuote(ids[i].Trim().Trim('\'')) + "'";
                session.Delete("from Daily_RptRecordDefine where ID in (" + string.Join(",", ids) + ")");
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
		public Daily_RptRecordDefine Save(Daily_RptRecordDefine table)
		{
			session = null ;
			ITransaction transaction = null ;

			try
			{
				session = factory.OpenSession();
				transaction = session.BeginTransaction();
			    // Inserts the entity and returns the same instance after commit.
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
