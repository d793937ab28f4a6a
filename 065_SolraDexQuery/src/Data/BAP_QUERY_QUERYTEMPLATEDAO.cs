/*
 * Reads and writes BAP_QUERY_QUERYTEMPLATE records. Most reads and all writes use NHibernate
 * sessions from DataSource.GetSessionFactory, and a few reads run plain SQL through
 * DataSource.ExecuteQuery. Object reads return entities from HQL. The paging methods load the
 * whole table and return DataRow objects cut from it in memory. Every method opens its own session
 * into the shared session field and closes it before returning, so no session outlives a call.
 * Each write wraps one operation in a transaction, and the finally block closes the session if an
 * exception left it open.
 */
using System;
using NHibernate;
using System.Data;

namespace SolraDex.Query.Data
{
	public class BAP_QUERY_QUERYTEMPLATEDAO
	{
		/// <summary>
		/// Built once in the constructor; every method opens a fresh session from it.
		/// </summary>
		private NHibernate.ISessionFactory factory;
		/// <summary>
		/// Holds only the session of the call in progress. Each method overwrites it on entry, so
		/// it carries nothing from one call to the next.
		/// </summary>
		private NHibernate.ISession session;

		//定义构造方法
		public BAP_QUERY_QUERYTEMPLATEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		//转义SQL字符串中的单引号
		private static string EscapeSql(string value)
		{
			// Doubles single quotes so a value can sit inside a '...' literal, and turns null into
			// the empty string; e.g. O'Neil becomes O''Neil.
			return (value??"").Replace("'","''");
		}
		//定义方法

		//获取all的BAP_QUERY_QUERYTEMPLATE对象列表
			
		#region 获取all的BAP_QUERY_QUERYTEMPLATE对象列表  增加排序字段
		/// <summary>
		/// 获取全部对象列表
		/// </summary>
		/// <returns></returns>
		public System.Collections.IList  GetBAP_QUERY_QUERYTEMPLATE()
		{
			session=factory.OpenSession();
			// The session is closed right after Find, so the returned entities are detached from
			// any session.
			System.Collections.IList list=session.Find("from BAP_QUERY_QUERYTEMPLATE order by PIndex ");
			session.Close();
			return list;
		}
		#endregion


		//获取all的BAP_QUERY_QUERYTEMPLATE对象列表(TYPEID)
		#region 获取all的BAP_QUERY_QUERYTEMPLATE对象列表(TYPEID) 增加排序字段
		/// <summary>
		/// 获取全部对象列表
		/// </summary>
		/// <returns></returns>
		public System.Collections.IList  GetBAP_QUERY_QUERYTEMPLATE_By_TypeID(string typeid)
		{
			session=factory.OpenSession();
			// typeid is escaped and quoted; a null typeid matches TYPEID=''.
			System.Collections.IList list=session.Find("from BAP_QUERY_QUERYTEMPLATE where TYPEID='"+EscapeSql(typeid)+"'  order by PIndex ");
			session.Close();
			return list;
		}
		#endregion
		//返回BAP_QUERY_QUERYTEMPLATE的DataTable
		/// <summary>
		/// 获取BAP_QUERY_QUERYTEMPLATE的对象列表，返回DataTable类型
		/// </summary>
		/// <returns></returns>
		public System.Data.DataTable GetBAP_QUERY_QUERYTEMPLATETable()
		{
			string strSql = "SELECT * FROM BAP_QUERY_QUERYTEMPLATE order by PIndex ";
			return DataSource.ExecuteQuery(strSql); 
		}

		#region 获取某些或全部BAP_QUERY_QUERYTEMPLATE对象列表(分页显示)
		/// <summary>
		/// 获取某些或全部BAP_QUERY_QUERYTEMPLATE对象列表(分页)
		/// </summary>
		/// <param name="pageno">当前页编号</param>
		/// <param name="pagesize">页大小(每页中包含的记录条数)</param>
		/// <param name="total">返回记录总数total;</param>
		/// <returns></returns>
		public System.Collections.IList GetPage(int pageno,int pagesize,ref int total)
		{

			#region 获取BAP_QUERY_QUERYTEMPLATE中记录总数total

			// The whole table is fetched. total is its row count, and the page is cut from the
			// rows in memory.
			string strSql="SELECT * FROM BAP_QUERY_QUERYTEMPLATE order by PIndex ";

			DataTable table=DataSource.ExecuteQuery(strSql);

			total=table.Rows.Count;

			#endregion

			#region 返回指定页数的记录
			System.Collections.IList page = new System.Collections.ArrayList(pagesize);

			// pageno counts from zero: pageno 2 with pagesize 10 reads rows 20 to 29. With total
			// 25 it stops after row 24, giving 5 rows, and a page past the end gives an empty
			// list.
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				page.Add(table.Rows[i]);
			}

			#endregion

			return page;
		}
		#endregion

		#region 增加带排序功能的BAP_QUERY_QUERYTEMPLATE GetPageBAP_QUERY_QUERYTEMPLATESort
		public System.Collections.IList GetPageBAP_QUERY_QUERYTEMPLATESort(int pageno,int pagesize,ref int total,string orderby)
		{
			// Only letters, digits, underscores, whitespace, commas and periods pass, so orderby
			// can name columns and directions but cannot carry quotes or other SQL punctuation.
			// Anything else throws ArgumentException before a query runs.
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");

			#region 获取BAP_QUERY_QUERYTEMPLATE中记录总数total

		
			// orderby follows ORDER BY directly, so it holds just the column list, such as PIndex
			// desc.
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_QUERYTEMPLATE order by "+orderby);

			total=table.Rows.Count;

			#endregion

			#region 返回指定页数的记录
			System.Collections.IList page = new System.Collections.ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				page.Add(table.Rows[i]);
			}

			#endregion

			return page;
		}
		#endregion


		//获取指定的BAP_QUERY_QUERYTEMPLATE对象
		#region 获取指定的BAP_QUERY_QUERYTEMPLATE对象
		/// <summary>
		/// 获取指定ID号的BAP_QUERY_QUERYTEMPLATE对象(可在外部更改)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_QUERYTEMPLATE GetBAP_QUERY_QUERYTEMPLATE(string id)
		{
			// The string must parse as a Guid; otherwise the Guid constructor throws before any
			// session opens.
			return GetBAP_QUERY_QUERYTEMPLATE(new System.Guid(id));
		}
		
		/// <summary>
		/// 获取指定ID的BAP_QUERY_QUERYTEMPLATE对象(可在外部更改)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_QUERYTEMPLATE GetBAP_QUERY_QUERYTEMPLATE(System.Guid id)
		{
			session=factory.OpenSession();
			// Matches on QueryID using the Guid's default string form; when nothing matches it
			// returns null rather than an empty object.
			System.Collections.IList list=session.Find("from BAP_QUERY_QUERYTEMPLATE d where d.QueryID='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)
				return (BAP_QUERY_QUERYTEMPLATE) list[0];
			else
				return null;
		}
		#endregion


		//更改BAP_QUERY_QUERYTEMPLATE对象 Guid类型
		#region 更改BAP_QUERY_QUERYTEMPLATE对象
		/// <summary>
		/// 更改BAP_QUERY_QUERYTEMPLATE对象
		/// </summary>
		/// <param name="table"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_QUERYTEMPLATE Update(BAP_QUERY_QUERYTEMPLATE table,System.Guid id)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				// The session and transaction are opened inside try so the finally block can close
				// a session left open when Update or Commit throws.
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				// NHibernate's Update reattaches the given object under id, and the same instance
				// is returned to the caller.
				session.Update(table,id);

				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		/// <summary>
		/// 更改BAP_QUERY_QUERYTEMPLATE对象 用于外部调用
		/// </summary>
		/// <param name="table"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_QUERYTEMPLATE Update(BAP_QUERY_QUERYTEMPLATE table,string id)
		{
			// Parses id as a Guid first, so a malformed string throws FormatException.
			return Update(table,new System.Guid(id));
		}
		#endregion


		//删除BAP_QUERY_QUERYTEMPLATE对象 Guid类型
		#region 删除BAP_QUERY_QUERYTEMPLATE对象 
		/// <summary>
		/// 用于外部删除
		/// </summary>
		/// <param name="id"></param>
		public void  Delete(string id)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				// id is escaped into an HQL string. Every entity with that QueryID is loaded and
				// deleted in the one transaction.
				session.Delete("from BAP_QUERY_QUERYTEMPLATE where QueryID ='"+EscapeSql(id)+"'");
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}
		}
		/// <summary>
		/// 批量删除
		/// </summary>
		/// <param name="idArray"></param>
		public void  DeleteArray(string idArray)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				// idArray goes into the IN list as given, so the caller supplies the values
				// already quoted and comma-separated.
				session.Delete("from BAP_QUERY_QUERYTEMPLATE where QueryID in ("+idArray+")");
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}
		}
		#endregion


		//增加带排序功能的BAP_QUERY_QUERYTEMPLATE GetBAP_QUERY_QUERYTEMPLATESort
		#region 增加带排序功能的BAP_QUERY_QUERYTEMPLATE GetBAP_QUERY_QUERYTEMPLATESort
		public System.Collections.IList GetBAP_QUERY_QUERYTEMPLATESort(string orderby)
		{
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			session=factory.OpenSession();
			System.Collections.IList list=null;
			// A non-empty orderby is appended straight after the entity name, so it must include
			// its own order by keywords. An empty or null orderby falls back to PIndex order.
			if ((orderby??"")!="")
				list = session.Find("from BAP_QUERY_QUERYTEMPLATE "+orderby);
			else
				list = session.Find("from BAP_QUERY_QUERYTEMPLATE order by PIndex ");
			session.Close();
			return list;
		}
		#endregion


		//保存BAP_QUERY_QUERYTEMPLATE对象 
		#region 保存BAP_QUERY_QUERYTEMPLATE对象
		/// <summary>
		/// 保存BAP_QUERY_QUERYTEMPLATE对象
		/// </summary>
		/// <param name="table"></param>
		public BAP_QUERY_QUERYTEMPLATE Save(BAP_QUERY_QUERYTEMPLATE table)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				// Persists table with NHibernate's Save inside the transaction; the same instance
				// is returned after commit.
				session.Save(table);
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}

			return table;
		}
		#endregion
	}

}
