/*
 * Loads, pages, sorts, inserts, updates and deletes S_SCHEME_RESOURCE_DailySTAT records. Entity
 * queries use NHibernate sessions that are opened and closed on each call. Table and paged reads
 * run raw SQL through DataSource and return DataRow objects. Sort text must match one of two
 * precompiled patterns before it is joined into SQL or HQL. Identifiers passed as strings are
 * parsed as GUIDs before use, except in Delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;
using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Cfg;
using NHibernate.Criterion;


namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// 类型备注：属性统计
    /// 释义备注：根据一定的条件（包括内置的和外部定制的），通过一定的方法（包括内置的和外部定制的），来计算一些数据的统计值
    /// </summary>
	public class S_SCHEME_RESOURCE_DailySTATDAO
	{
#region 基本方法
		
       

		private ISessionFactory factory;

		/// <summary>
		/// A bare sort list: comma-separated names, each optionally followed by asc or desc. It is
		/// used where the SQL already contains "order by".
		/// </summary>
		private static readonly Regex OrderListPattern = new Regex(@"^\s*[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);

		/// <summary>
		/// The same list, but the caller must include the leading "order by", because the text is
		/// appended straight after the entity name.
		/// </summary>
		private static readonly Regex OrderClausePattern = new Regex(@"^\s*order\s+by\s+[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
		
		/// <summary>
		/// Each method reassigns this field to its own short-lived session.
		/// </summary>
		private ISession session;

		public S_SCHEME_RESOURCE_DailySTATDAO()
		{
            factory = DataSource.GetSessionFactory();
		}

		#region 查询指定对象
        public IList GetS_SCHEME_RESOURCE_DailySTAT()
		{
			session=factory.OpenSession();
			IList list=	session .Find("from S_SCHEME_RESOURCE_DailySTAT");
			session.Close();
			return list;
		}
		#endregion


		#region 获取指定对象集合
		/// <summary>
		///  仅用于顺序查询，如果需要分页则使用GetPage函数
		/// </summary>
		/// <returns></returns>  
		public DataTable GetS_SCHEME_RESOURCE_DailySTATTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_DailySTAT");
		}

		/// <summary>
		/// Returns a zero-based page over the whole table. There is no ORDER BY, so rows come in
		/// the order the database returns them. Example: pageno 1 with pagesize 20 returns rows 20
		/// to 39. total is the full row count.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,out int total)
		{
			string sql="SELECT * FROM S_SCHEME_RESOURCE_DailySTAT";
			DataTable  table=DataSource.ExecuteQuery(sql);
			total=table.Rows.Count;
			IList result=new System.Collections.ArrayList(pagesize );
			int begin=pageno*pagesize ;
			
			for(int i=begin;i<begin+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);
			}

			return result;
		}
		public IList GetPageS_SCHEME_RESOURCE_DailySTATSort(int pageno,int pagesize,out int total,string orderby)
		{
			// A null orderby makes IsMatch throw ArgumentNullException, before any SQL runs.
			if(!OrderListPattern.IsMatch(orderby))
				throw new ArgumentException("orderby");
			string sql="SELECT * FROM S_SCHEME_RESOURCE_DailySTAT order by "+orderby;
			DataTable  table=DataSource.ExecuteQuery(sql);
			total=table.Rows.Count;
			IList result=new System.Collections.ArrayList(pagesize );
			int begin=pageno*pagesize ;
			
			for(int i=begin;i<begin+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);
			}

			return result;
		}
		
		
		
		#endregion
		public S_SCHEME_RESOURCE_DailySTAT GetS_SCHEME_RESOURCE_DailySTAT(string id)
		{
			// new Guid throws FormatException for text that is not a GUID, so such text never
			// reaches the query.
			return GetS_SCHEME_RESOURCE_DailySTAT(new Guid(id));
		}
		public S_SCHEME_RESOURCE_DailySTAT GetS_SCHEME_RESOURCE_DailySTAT(Guid id)
		{
			session=factory.OpenSession();
			// The GUID is written as its standard hyphenated text inside quotes. The result is
			// null when nothing matches.
			IList list=	session .Find("from S_SCHEME_RESOURCE_DailySTAT d where d.DailyStatID='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)
				return (S_SCHEME_RESOURCE_DailySTAT)list[0];
			return null;
		}
		#region 插入
		/// <summary>
		/// 更新指定实体到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>更新后的对象</returns>
		public S_SCHEME_RESOURCE_DailySTAT Update(S_SCHEME_RESOURCE_DailySTAT table,Guid id)
		{
			session=null;
			ITransaction tran=null;
			try
			{
				session=factory.OpenSession();
				//开始事务
				tran=session.BeginTransaction();
				// Updates the entity under the given identifier inside one transaction and returns
				// the same instance.
				session.Update(table,id);

				// Successful: commit the tran.
				tran.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				
				throw e;
			}
			finally
			{
				if(session!=null&&session.IsOpen)
					session.Close();
			}


			return table;

		}
		
		/// <summary>
		/// 更新指定实体到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>更新后的对象</returns>
		public S_SCHEME_RESOURCE_DailySTAT Update(S_SCHEME_RESOURCE_DailySTAT table,string id)
		{
			return this.Update (table,new Guid(id));
		}
		#endregion
	

		#region 删除对象
		public void Delete(string id)
		{
			
			session=null;
			ITransaction tran=null;
			try
			{
				session=factory.OpenSession();
				//开始事务
				tran=session.BeginTransaction();
				
				// Unlike DeleteArray, this id is bound as a string without being parsed as a GUID.
				session.Delete("from S_SCHEME_RESOURCE_DailySTAT where DailyStatID = ?", id, NHibernateUtil.String);

				// Successful: commit the tran.
				tran.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null&&session.IsOpen)
					session.Close();
			}

		}
		public void DeleteArray(string idArray)
		{

			session=null;
			ITransaction tran=null;
			try
			{
				session=factory.OpenSession();
				//开始事务
				tran=session.BeginTransaction();
				
				// Each entry is trimmed of spaces and single quotes, parsed as a GUID and
				// rewritten as quoted standard text. Braces or upper case in the input are
				// therefore normalized. A malformed entry throws before the delete is issued, and
				// finally still closes the session.
				string[] ids = idArray.Split(',');
				for(int i=0;i<ids.Length;i++)
					ids[i] = "'" + new Guid(ids[i].Trim().Trim('\'')).ToString() + "'";
				session.Delete("from S_SCHEME_RESOURCE_DailySTAT where DailyStatID in ("+ string.Join(",", ids) + ")");

				// Successful: commit the tran.
				tran.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				
				throw e;
			}
			finally
			{
				if(session!=null&&session.IsOpen)
					session.Close();
			}

		}
		#endregion

		public IList GetS_SCHEME_RESOURCE_DailySTATSort(string orderby)
		{
			// Validation runs before a session is opened, so rejected input throws without
			// touching the database.
			if((orderby ?? "") != "" && !OrderClausePattern.IsMatch(orderby))
				throw new ArgumentException("orderby");
			session = factory.OpenSession();
			IList list;
			if((orderby ?? "") != "")
				list=	session .Find("from S_SCHEME_RESOURCE_DailySTAT "+orderby);
			else list=	session .Find("from S_SCHEME_RESOURCE_DailySTAT");
			session.Close();
			return list;
		}

		#region 插入
		/// <summary>
		/// 指定实体插入到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>插入后的对象</returns>
		public S_SCHEME_RESOURCE_DailySTAT Save(S_SCHEME_RESOURCE_DailySTAT table)
		{
			// Inserts the entity inside one transaction and returns the same instance. The session
			// is closed in finally on every path.
			session=null;
			ITransaction tran=null;
			try
			{
				session=factory.OpenSession();
				//开始事务
				tran=session.BeginTransaction();
				session.Save(table);

				// Successful: commit the tran.
				tran.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				
				throw e;
			}
			finally
			{
				if(session!=null&&session.IsOpen)
					session.Close();
			}


			return table;

		}
		#endregion 
		
#endregion
	}
}
