/*
 * Reads, saves, updates and deletes Daily_RptRCDfn records through NHibernate sessions from the
 * factory that DataSource provides. Each method opens its own session, runs one operation and
 * closes the session in finally, even when the operation throws. The write methods wrap their
 * operation in a transaction that is committed before the session is closed.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Criterion;
using SolraDex.XTDZ.Data;

namespace SolraDex.XTDZ.Data
{
	public class Daily_RptRCDfnDAO
	{
		NHibernate.ISessionFactory factory=null;
		/// <summary>
		/// Shared by all methods and reassigned on every call, so calls on one instance must not
		/// overlap.
		/// </summary>
		NHibernate.ISession session;

		public Daily_RptRCDfnDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// 根据TID来查询记录
		/// </summary>
		public System.Collections.IList GetDaily_RptRCDfnByTid(string tid)
		{
			session = factory.OpenSession();
			try
			{
				// The tid goes straight into the HQL text after Quote doubles its single quotes.
				System.Collections.IList list = session.Find("from Daily_RptRCDfn d where d.TID='" + Quote(tid) + "'");
				return list;
			}
			finally
			{
				session.Close();
			}
		}

		public Daily_RptRCDfn Save(Daily_RptRCDfn table)
		{
			session = null;
			ITransaction tx = null;

			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				session.Save(table);
				// Because of this Close after Commit, the finally block only closes the session
				// when an exception skipped this line.
				tx.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (!(session == null || !session.IsOpen))
					session.Close();
			}
			return table;
		}

		public Daily_RptRCDfn Update(Daily_RptRCDfn table, Guid id)
		{
			session = null;
			ITransaction tx = null;

			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				session.Update(table, id);
				tx.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (!(session == null || !session.IsOpen))
					session.Close();
			}
			return table;
		}

		/// <summary>
		/// 删除一条信息实体。
		/// </summary>
		/// <param name="id">要删除的用户表实体对象的唯一标识。</param>
		/// <exception cref="System.Exception">在删除时出现异常，则抛出该异常。</exception>
		public void Delete(string id)
		{
			session = null;
			ITransaction tx = null;

			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				// Deletes every record whose CONDITIONID matches; an id that matches no record
				// deletes nothing.
				session.Delete("from Daily_RptRCDfn where CONDITIONID ='" + Quote(id) + "'");
				tx.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (!(session == null || !session.IsOpen))
					session.Close();
			}
		}


		/// <param name="idArray">(id1,id2,id3,...,idn)</param>
		/// <exception cref="System.Exception">在删除时出现异常，则抛出该异常。</exception>
		public void DeleteArray(string idArray)
		{
			// idArray must not be null, since QuoteList splits it directly.
			session = null;
			ITransaction tx = null;

			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				session.Delete("from Daily_RptRCDfn where CONDITIONID in (" + QuoteList(idArray) + ")");
				tx.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (!(session == null || !session.IsOpen))
					session.Close();
			}
		}

		private static string Quote(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		private static string QuoteList(string values)
		{
			// Rebuilds the id list for the IN clause by trimming each item of spaces and
			// surrounding single quotes and then quoting it again; e.g. "a, 'b'" becomes
			// "'a','b'", and an empty string becomes a single ''.
			string[] items = values.Split(',');
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = "'" + Quote(items[i].Trim().Trim('\'')) + "'";
			}
			return string.Join(",", items);
		}
	}
}
