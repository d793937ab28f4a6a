/*
 * Data access for S_SCHEME_RESOURCE_OUTPUT_REPORT records. Entity queries and writes open and
 * close their own NHibernate session on each call, and table and paged reads send raw SQL through
 * DataSource. Sort text passes through CheckOrderBy, and id lists pass through CheckIdList, before
 * either is joined into a query. String ids become GUIDs through new Guid, which throws
 * FormatException on malformed input.
 */
using System;
using System.Collections;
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
    /// 类型备注：功能\输出相关
    /// 释义备注：统计统计报表输出的资源
    /// </summary>
	public class S_SCHEME_RESOURCE_OUTPUT_REPORTDAO
	{
#region 基本方法
		
       

		private ISessionFactory factory;
		
		/// <summary>
		/// Each method reassigns this field to the session it opens and closes.
		/// </summary>
		private ISession session;

		public S_SCHEME_RESOURCE_OUTPUT_REPORTDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Allows only letters, digits, underscores, whitespace, dots and commas. Null and empty
		/// text pass and are returned unchanged. Only the characters are checked, not the
		/// structure, so "order by ReportName desc" passes as well as a bare list.
		/// </summary>
		private static string CheckOrderBy(string orderby)
		{
			if(orderby!=null && !Regex.IsMatch(orderby,@"^[\w\s.,]*$"))
				throw new ArgumentException("orderby");
			return orderby;
		}

		/// <summary>
		/// Each entry is trimmed of spaces and single quotes, parsed as a GUID and rewritten in
		/// quotes in standard form. A malformed entry throws FormatException before anything is
		/// deleted.
		/// </summary>
		private static string CheckIdList(string idArray)
		{
			string[] parts=idArray.Split(',');
			for(int i=0;i<parts.Length;i++)
				parts[i]="'"+new Guid(parts[i].Trim().Trim('\'')).ToString()+"'";
			return string.Join(",",parts);
		}

		#region 查询指定对象
        public IList GetS_SCHEME_RESOURCE_OUTPUT_REPORT()
		{
			session=factory.OpenSession();
			IList list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_REPORT");
			session.Close();
			return list;
		}
		#endregion


		#region 获取指定对象集合
		/// <summary>
		///  仅用于顺序查询，如果需要分页则使用GetPage函数
		/// </summary>
		/// <returns></returns>  
		public DataTable GetS_SCHEME_RESOURCE_OUTPUT_REPORTTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_OUTPUT_REPORT");
		}

		/// <summary>
		/// Returns a zero-based page over the unsorted table. Example: pageno 3 with pagesize 5
		/// returns rows 15 to 19. total is the full row count.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,out int total)
		{
			string sql="SELECT * FROM S_SCHEME_RESOURCE_OUTPUT_REPORT";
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
		public IList GetPageS_SCHEME_RESOURCE_OUTPUT_REPORTSort(int pageno,int pagesize,out int total,string orderby)
		{
			// The checked text is appended as returned, so the caller gives only the column list.
			string sql="SELECT * FROM S_SCHEME_RESOURCE_OUTPUT_REPORT order by "+CheckOrderBy(orderby);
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
		/// <summary>
		/// Behaves the same as the string overload of GetS_SCHEME_RESOURCE_OUTPUT_REPORT.
		/// </summary>
		public S_SCHEME_RESOURCE_OUTPUT_REPORT GetObject(string id)
		{
			return GetS_SCHEME_RESOURCE_OUTPUT_REPORT(new Guid(id));
		}
		public S_SCHEME_RESOURCE_OUTPUT_REPORT GetS_SCHEME_RESOURCE_OUTPUT_REPORT(string id)
		{
			return GetS_SCHEME_RESOURCE_OUTPUT_REPORT(new Guid(id));
		}
		public S_SCHEME_RESOURCE_OUTPUT_REPORT GetS_SCHEME_RESOURCE_OUTPUT_REPORT(Guid id)
		{
			session=factory.OpenSession();
			// The GUID goes into the query as standard text inside quotes. The result is null when
			// nothing matches.
			IList list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_REPORT d where d.ReportID='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)
				return (S_SCHEME_RESOURCE_OUTPUT_REPORT)list[0];
			return null;
		}
		#region 插入
		/// <summary>
		/// 更新指定实体到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>更新后的对象</returns>
		public S_SCHEME_RESOURCE_OUTPUT_REPORT Update(S_SCHEME_RESOURCE_OUTPUT_REPORT table,Guid id)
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
		public S_SCHEME_RESOURCE_OUTPUT_REPORT Update(S_SCHEME_RESOURCE_OUTPUT_REPORT table,string id)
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
				
				// Bound as a string, without being parsed as a GUID.
				session.Delete("from S_SCHEME_RESOURCE_OUTPUT_REPORT where ReportID = ?", id, NHibernateUtil.String);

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
				
				session.Delete("from S_SCHEME_RESOURCE_OUTPUT_REPORT where ReportID in ("+ CheckIdList(idArray) + ")");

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

		public IList GetS_SCHEME_RESOURCE_OUTPUT_REPORTSort(string orderby)
		{
			// The return value is ignored. The call serves only to throw on disallowed characters,
			// before a session is opened.
			CheckOrderBy(orderby);
			session = factory.OpenSession();
			IList list;
			// A non-empty value is appended right after the entity name, so the caller must
			// include "order by".
			if((orderby ?? "") != "")
				list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_REPORT "+orderby);
			else list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_REPORT");
			session.Close();
			return list;
		}

		#region 插入
		/// <summary>
		/// 指定实体插入到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>插入后的对象</returns>
		public S_SCHEME_RESOURCE_OUTPUT_REPORT Save(S_SCHEME_RESOURCE_OUTPUT_REPORT table)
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
