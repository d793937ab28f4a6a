/*
 * Reads and changes s_TableLinkInf records in two ways: NHibernate sessions for object lookups,
 * saves, updates and deletes, and DataSource's raw SQL for DataTable listings and in-memory
 * paging. Each call opens its own session and stores it in the shared session field, which holds
 * only the latest one. Write methods open a transaction, commit, then close the session, and also
 * close it in finally if it is still open. Exceptions are rethrown to the caller.
 */
using System;
using System.Collections;
using System.Data;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.Commons.Data
{
	/// <summary>
	/// s_TableLinkInfDAO 的摘要说明。
	/// </summary>
	public class s_TableLinkInfDAO
	{
		
		private ISessionFactory factory;
		private ISession session;

		public s_TableLinkInfDAO()
		{
			this.factory = DataSource.GetSessionFactory();
		}
	
		/// <summary>
		/// 获得全部表数据对象
		/// </summary>
		/// <returns></returns>
		public IList Gets_TableLinkInf()
		{
  
			session=this.factory.OpenSession();
			IList list=session.Find("from s_TableLinkInf");
			session.Close();
			return list;
		}

		/// <summary>
		/// 获得数据显示表格 类型;DataTable
		/// </summary>
		public DataTable  Gets_TableLinkInfTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM s_TableLinkInf");
		}

		/// <summary>
		/// 据当前条件批量获取当前页记录数据
		/// </summary>
		/// <param name="pageno">当前页码：从0开始</param>
		/// <param name="pagesize">当前页指定显示条数</param>
		/// <param name="total">条件获取记录总数</param>
		/// <returns>非NULL记录列表</returns>
		public IList GetPage(int pageno, int pagesize, ref int total)
		{
			DataTable table = DataSource.ExecuteQuery("SELECT * FROM s_TableLinkInf");
			total = table.Rows.Count;
			IList rtn = new ArrayList(pagesize);
			// Paging happens in memory over the whole table: pageno 2 with pagesize 10 copies rows
			// 20 to 29 and stops early at total, and total always gets the full row count.
			for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
			{
				rtn.Add(table.Rows[i]);
			}
			return rtn;
		}

		/// <summary>
		/// 据当前条件批量获取当前页记录数据
		/// </summary>
		/// <param name="pageno">当前页码：从0开始</param>
		/// <param name="pagesize">当前页指定显示条数</param>
		/// <param name="total">条件获取记录总数</param>
		/// <returns>非NULL记录列表</returns>
		public IList GetPages_TableLinkInfSort(int pageno, int pagesize, ref int total , string orderby)
		{
			DataTable table = DataSource.ExecuteQuery("SELECT * FROM s_TableLinkInf");
			// orderby is a DataView sort expression such as "LinkId DESC". ToTable materialises
			// the sorted order so the index loop pages through it.
			table.DefaultView.Sort = orderby;
			table = table.DefaultView.ToTable();
			total = table.Rows.Count;
			IList rtn = new ArrayList(pagesize);
			for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
			{
				rtn.Add(table.Rows[i]);
			}
			return rtn;
		}
		
		/// <summary>
		/// 根据标识对象，获得指定对象
		/// </summary>
		public s_TableLinkInf Gets_TableLinkInf(string id)
		{
		
			session=this.factory.OpenSession();
			// The id is embedded as a quoted HQL string with single quotes doubled; with no match
			// the method returns null.
			IList list=session.Find("from s_TableLinkInf d where d.LinkId='"+id.Replace("'","''")+"'");
			session.Close();
			if(list.Count>0)
				return (s_TableLinkInf)list[0];
			return null;
		}

		
		/// <summary>
		/// 据表名更新数据表
		/// </summary>
		public s_TableLinkInf Update(s_TableLinkInf table,string id)
		{
			// int.Parse throws FormatException for a non-numeric id before any session is opened.
			return Update(table, int.Parse(id));
		}

		/// <summary>
		/// 据表名更新数据表
		/// </summary>
		public s_TableLinkInf Update(s_TableLinkInf table, int id)
		{
			session = null;			ITransaction tx = null;			try
			{
				//打开会话并且开启事务
				session = this.factory.OpenSession();				tx = session.BeginTransaction();
				//更新数据库
				session.Update(table,id);
				tx.Commit();
				session.Close();
			}			catch (Exception e)
			{
				throw e;
			}			finally
			{
				// On success Close has already run, so this closes only a session left open when
				// BeginTransaction, Update or Commit threw.
				if (!(session == null || !session.IsOpen)) session.Close();
			}			return table;
		}

		
		public void Delete(string id)
		{
			// Deleting by an HQL query removes every s_TableLinkInf whose LinkId equals id, inside
			// one transaction.
			session = null;			ITransaction tx = null;			try
			{
				//打开会话并且开启事务
				session = this.factory.OpenSession();				tx = session.BeginTransaction();
				//更新数据库
				session.Delete("from s_TableLinkInf where LinkId ='"+id.Replace("'","''")+"'");
				tx.Commit();
				session.Close();
			}			catch (Exception e)
			{
				throw e;
			}			finally
			{
				if (!(null == session || !session.IsOpen)) session.Close();
			}

		}
		

		/// <summary>
		/// 删除数组集合
		/// </summary>
		/// <param name="idArray"></param>
		public void DeleteArray(string idArray)
		{
			session = null;			ITransaction tx = null;			try
			{
				//打开会话并且开启事务
				session = this.factory.OpenSession();				tx = session.BeginTransaction();
				//更新数据库
				session.Delete("from s_TableLinkInf where LinkId in ("+QuoteIdList(idArray)+")");
				tx.Commit();
				session.Close();
			}			catch (Exception e)
			{
				throw e;
			}			finally
			{
				if (!(null == session || !session.IsOpen)) session.Close();
			}
		}
	
		/// <summary>
		/// Splits on commas, trims spaces and surrounding quotes from each id, doubles inner quotes
		/// and rewraps it, so "1, '2'" becomes "'1','2'"; empty input yields a single ''.
		/// </summary>
		private static string QuoteIdList(string idArray)
		{
			string[] ids = idArray.Split(',');
			for (int i = 0; i < ids.Length; i++)
				ids[i] = "'" + ids[i].Trim().Trim('\'').Replace("'", "''") + "'";
			return string.Join(",", ids);
		}

		/// <summary>
		/// 获得排序后的全部表数据对象
		/// </summary>
		public System.Collections.IList  Gets_TableLinkInfSort(string orderby)
		{
  
			session=this.factory.OpenSession();
			IList list;
			// orderby is appended verbatim after the entity name, so it must be a full clause such
			// as "order by LinkId"; null or empty falls back to no ordering.
			if(orderby+""!="")
				list=session.Find("from s_TableLinkInf "+orderby);
			else
				list=session.Find("from s_TableLinkInf");
			session.Close();
			return list;
		}

		/// <summary>
		/// 新增对象
		/// </summary>
		public s_TableLinkInf Save(s_TableLinkInf table)
		{
			session = null;			ITransaction tx = null;			try
			{
				session = this.factory.OpenSession();
				tx = session.BeginTransaction();
				session.Save(table);
				tx.Commit();	
				session.Close();
			}			catch (Exception e)
			{
				throw e;
			}			finally
			{
					if (!(null == session || !session.IsOpen)) session.Close();
			}			return table;
		}

		/// <summary>
		/// 据目的表名获得对象
		/// </summary>
		public IList GetByDesTbl(string desTbl)
		{
			session=factory.OpenSession();
			IList list=session.Find("from s_TableLinkInf where DesTbl='"+desTbl.Replace("'","''")+"'");
				
			session.Close();			
			return list;			
		}

		/// <summary>
		/// 根据源表和目的表获得链接表
		/// </summary>
		/// <param name="srctbl"></param>
		/// <param name="destbl"></param>
		/// <returns></returns>
		public s_TableLinkInf GetBySrc_Des(string srctbl,string destbl)
		{
			session=this.factory.OpenSession();
			IList list=session.Find("from s_TableLinkInf where srcTbl='"+srctbl.Replace("'","''")+"' and DesTbl='"+destbl.Replace("'","''")+"'");
			session.Close();
				// When several links share the same source and destination, the first one returned
				// by the query is used.
				if(list.Count>0)
					return list[0] as s_TableLinkInf;
				else
					return null;
		}

		/// <summary>
		/// 根据源表和目的表获得链接表
		/// </summary>
		/// <param name="srctbl"></param>
		/// <param name="destbl"></param>
		/// <returns></returns>
		public s_TableLinkInf GetBySrc_Des_Default(string srctbl,string destbl)
		{
			session=this.factory.OpenSession();
			// Matches only links whose IsDefault equals '0', and returns the first of possibly
			// several, or null.
			IList list=session.Find("from s_TableLinkInf where srcTbl='"+srctbl.Replace("'","''")+"' and DesTbl='"+destbl.Replace("'","''")+"' and IsDefault='0'");
			session.Close();
			if(list.Count>0)
				return list[0] as s_TableLinkInf;
			else
				return null;
		}
	}	
}
