/*
 * Data access for S_SCHEME_RESOURCE_OUTPUT_LIST records. Entity reads and writes go through
 * NHibernate sessions opened and closed on each call, and table or paged reads run raw SQL through
 * DataSource. Sort text from callers passes through CheckSort, and comma-separated id lists pass
 * through QuoteIds, before either is joined into a query. String ids are converted with new Guid,
 * so malformed text throws FormatException before any database work.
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
    public class S_SCHEME_RESOURCE_OUTPUT_LISTDAO
    {
#region 基本方法
		
       

		private ISessionFactory factory;
		
		/// <summary>
		/// Each method reassigns this field to the session it opens and closes.
		/// </summary>
		private ISession session;

		public S_SCHEME_RESOURCE_OUTPUT_LISTDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		#region 查询指定对象
        public IList GetS_SCHEME_RESOURCE_OUTPUT_LIST()
		{
			session=factory.OpenSession();
			IList list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_LIST");
			session.Close();
			return list;
		}
		#endregion


		#region 获取指定对象集合
		/// <summary>
		///  仅用于顺序查询，如果需要分页则使用GetPage函数
		/// </summary>
		/// <returns></returns>  
		public DataTable GetS_SCHEME_RESOURCE_OUTPUT_LISTTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_OUTPUT_LIST");
		}

		/// <summary>
		/// Returns a zero-based page over the unsorted table. Example: pageno 0 with pagesize 15
		/// returns rows 0 to 14, or all rows when total is smaller. total is the full row count.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,out int total)
		{
			string sql="SELECT * FROM S_SCHEME_RESOURCE_OUTPUT_LIST";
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
		public IList GetPageS_SCHEME_RESOURCE_OUTPUT_LISTSort(int pageno,int pagesize,out int total,string orderby)
		{
			// With an empty prefix, CheckSort accepts only the bare column list, because the SQL
			// already contains "order by". Null throws ArgumentException.
			string sql="SELECT * FROM S_SCHEME_RESOURCE_OUTPUT_LIST order by "+CheckSort(orderby, "");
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
		/// Behaves the same as the string overload of GetS_SCHEME_RESOURCE_OUTPUT_LIST.
		/// </summary>
		public S_SCHEME_RESOURCE_OUTPUT_LIST GetObject(string id)
		{
			return GetS_SCHEME_RESOURCE_OUTPUT_LIST(new Guid(id));
		}
		public S_SCHEME_RESOURCE_OUTPUT_LIST GetS_SCHEME_RESOURCE_OUTPUT_LIST(string id)
		{
			return GetS_SCHEME_RESOURCE_OUTPUT_LIST(new Guid(id));
		}
		public S_SCHEME_RESOURCE_OUTPUT_LIST GetS_SCHEME_RESOURCE_OUTPUT_LIST(Guid id)
		{
			session=factory.OpenSession();
			// The GUID goes into the query as standard text inside quotes. The result is null when
			// nothing matches.
			IList list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_LIST d where d.ListID='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)
				return (S_SCHEME_RESOURCE_OUTPUT_LIST)list[0];
			return null;
		}
		#region 插入
		/// <summary>
		/// 更新指定实体到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>更新后的对象</returns>
		public S_SCHEME_RESOURCE_OUTPUT_LIST Update(S_SCHEME_RESOURCE_OUTPUT_LIST table,Guid id)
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
		public S_SCHEME_RESOURCE_OUTPUT_LIST Update(S_SCHEME_RESOURCE_OUTPUT_LIST table,string id)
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
				session.Delete("from S_SCHEME_RESOURCE_OUTPUT_LIST where ListID = ?", id, NHibernateUtil.String);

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
				
				// QuoteIds runs inside the try, after the transaction has begun. A malformed id
				// throws there, the delete is never issued, and finally closes the session.
				session.Delete("from S_SCHEME_RESOURCE_OUTPUT_LIST where ListID in ("+ QuoteIds(idArray) + ")");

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

		public IList GetS_SCHEME_RESOURCE_OUTPUT_LISTSort(string orderby)
		{
			session = factory.OpenSession();
			IList list;
			// A non-empty clause must begin with "order by". CheckSort returns it unchanged, and
			// it is appended after the entity name.
			if((orderby ?? "") != "")
				list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_LIST "+CheckSort(orderby, @"order\s+by\s+"));
			else list=	session .Find("from S_SCHEME_RESOURCE_OUTPUT_LIST");
			session.Close();
			return list;
		}

		/// <summary>
		/// Matches comma-separated names, each optionally followed by asc or desc, after the given
		/// prefix, in any case. The clause is returned unchanged. prefix is regex text, not literal
		/// text. Example: with the prefix "order\s+by\s+", "order by ListName desc" passes and
		/// "ListName desc" throws.
		/// </summary>
		private static string CheckSort(string clause, string prefix)
		{
			string item=@"[\w\.]+(\s+(asc|desc))?";
			if(clause==null || !Regex.IsMatch(clause, @"^\s*"+prefix+item+@"(\s*,\s*"+item+@")*\s*$", RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			return clause;
		}

		private static string QuoteIds(string idArray)
		{
			string[] parts=idArray.Split(',');
			for(int i=0;i<parts.Length;i++)
			{
				string s=parts[i].Trim().Trim('\'');
				// Parsed only to reject text that is not a GUID. The result is discarded, so the
				// quoted value keeps the caller's spelling, such as braces or case, instead of a
				// normalized form.
				new Guid(s);
				parts[i]="'"+s+"'";
			}
			return string.Join(",", parts);
		}

		#region 插入
		/// <summary>
		/// 指定实体插入到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>插入后的对象</returns>
		public S_SCHEME_RESOURCE_OUTPUT_LIST Save(S_SCHEME_RESOURCE_OUTPUT_LIST table)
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
