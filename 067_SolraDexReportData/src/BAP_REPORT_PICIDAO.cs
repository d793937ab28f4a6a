/*
 * Handles BAP_REPORT_PICI rows with the same session-per-call pattern as the other DAOs, and
 * checks sort text with regular expressions before it reaches a query. OrderList describes a
 * comma-separated list of column names, each optionally followed by asc or desc. SafeOrder tests
 * the whole orderby against a pattern built from it and throws ArgumentException on a mismatch.
 * The paged sort expects a bare column list, while GetBAP_REPORT_PICISort expects a full order by
 * clause with an optional leading alias.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using NHibernate;
using NHibernate.Type;
using log4net;

namespace SolraDex.Report.Data
{
    public class BAP_REPORT_PICIDAO
    {
        private ISessionFactory factory;
        /// <summary>
        /// Replaced by each method with its own newly opened session, which that method closes.
        /// </summary>
        private ISession session;
        public BAP_REPORT_PICIDAO()
        {
           factory=DataSource.GetSessionFactory();
        }

		/// <summary>
		/// Each item is a name starting with a letter or underscore followed by word characters or
		/// dots, then optional whitespace and asc or desc; further items follow commas, so NAME
		/// desc, d.CDATE matches.
		/// </summary>
		private const string OrderList=@"[A-Za-z_][\w.]*(\s+(asc|desc))?(\s*,\s*[A-Za-z_][\w.]*(\s+(asc|desc))?)*";

		/// <summary>
		/// Matches case-insensitively, so DESC and ORDER BY are accepted; null is tested as an
		/// empty string, which neither pattern accepts, so it throws too. Returns orderby unchanged
		/// on a match.
		/// </summary>
		private static string SafeOrder(string orderby, string pattern)
		{
			if(!Regex.IsMatch(orderby??"", pattern, RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			return orderby;
		}

		/// <summary>
		/// 查询BAP_REPORT_PICI表的所有数据
		/// </summary>
		/// <returns>所有查询结果</returns>
		public IList GetBAP_REPORT_PICI()
		{
			session=factory.OpenSession();
			IList items=session.Find("from BAP_REPORT_PICI");
			session.Close();
			return items;
		}
		
		/// <summary>
		/// 查询BAP_REPORT_PICI表的所有数据
		/// </summary>
		/// <returns>所有查询结果</returns>
		public DataTable GetBAP_REPORT_PICITable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_PICI");
		}

		/// <summary>
		/// 分页查询
		/// </summary> 
		/// <param name="pageno">页码</param> 
		/// <param name="pagesize">记录数</param> 
		/// <param name="total">总行数</param> 
		/// <returns>输出IList</returns>
		public IList GetPage(int pageno, int pagesize, ref int total)
		{
			IList items = null;
			
			// Loads all rows and copies the requested page in memory; total is the full row count.
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_PICI");

			total=table.Rows.Count;
			items=new ArrayList(pagesize);
			// Zero-based: pageno 3 with pagesize 10 copies rows 30 to 39, fewer when the table
			// ends first.
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total; i++)
			{
				items.Add(table.Rows[i]);
			}
                    
			return items; 
		}
		
		/// <summary>
		/// 分页查询排序
		/// </summary> 
		/// <param name="pageno">页码</param> 
		/// <param name="pagesize">记录数</param> 
		/// <param name="total">总行数</param> 
		/// <param name="orderby">排序字段名</param>
		/// <returns>输出IList</returns>
		public IList GetPageBAP_REPORT_PICISort(int pageno, int pagesize, ref int total, string orderby)
		{		
			// The pattern is anchored at both ends, so the whole orderby must be a column list
			// with optional surrounding whitespace: NAME asc, CDATE desc passes, while NAME; or an
			// empty string throws before the query runs.
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_PICI order by "+SafeOrder(orderby, @"^\s*"+OrderList+@"\s*\z"));
			
			total=table.Rows.Count;
			IList items=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total; i++)
			{
				items.Add(table.Rows[i]);
			}
			return items;
		}


		/// <summary>
		/// 根据主键PICI_ID查询单条数据
		/// </summary>
		/// <param name="id">主键PICI_ID</param>
		/// <returns>返回 BAP_REPORT_PICI</returns>
		public BAP_REPORT_PICI GetBAP_REPORT_PICI(string id)
		{
			// Non-Guid text throws FormatException from the Guid constructor before any session
			// opens.
			return GetBAP_REPORT_PICI(new System.Guid(id));
		}

		/// <summary>
		/// 根据主键PICI_ID查询单条数据
		/// </summary>
		/// <param name="id">主键PICI_ID</param>
		/// <returns>返回 BAP_REPORT_PICI</returns>
		public BAP_REPORT_PICI GetBAP_REPORT_PICI(System.Guid id)
		{
               session=factory.OpenSession();
               // A missing PICI_ID yields an empty list and therefore a null return.
               IList al=session.Find("from BAP_REPORT_PICI d where d.PICI_ID='"+id.ToString()+"'");
               session.Close();
               if(al.Count>0)
                  return (BAP_REPORT_PICI)al[0];
               else
                  return null;
		}

		/// <summary>
		/// 根据BAP_REPORT_PICI 修改数据,根据主键PICI_ID
		/// </summary>
		/// <param name="table">BAP_REPORT_PICI</param> 
		public BAP_REPORT_PICI Update(BAP_REPORT_PICI table,System.Guid id)
		{
			// Cleared so the finally block can tell whether a session was opened.
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();
                    // NHibernate receives id as the identifier for the update, separately from the
                    // PICI_ID on table.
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
                    // Closes a session that an exception left open; normal completion already
                    // closed it in try.
                    if(session!=null&&session.IsOpen)
                         session.Close();
               }
			return table;
		}

		/// <summary>
		/// 根据BAP_REPORT_PICI 修改数据,根据主键PICI_ID
		/// </summary>
		/// <param name="table">BAP_REPORT_PICI</param> 
		public BAP_REPORT_PICI Update(BAP_REPORT_PICI table,string id)
		{
			return Update(table,new System.Guid(id));
		}

		public void Delete(string id)
		{
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();                    
                    // id is bound as a string parameter, so it is not parsed as a Guid here.
                    session.Delete("from BAP_REPORT_PICI where PICI_ID =?",id,NHibernateUtil.String);
                    transaction.Commit();
                    session.Close();
               }
               catch(Exception ex)
               {
                    throw ex;
               }
               finally
               {
                    if(session!=null&&session.IsOpen)
                         session.Close();
               }
		}


		/// <summary>
		/// 根据主键列表删除数据
		/// </summary>
		public void DeleteArray(string idArray)
		{
			session=null;
               ITransaction transaction=null;
               try
               {
                    // Null input splits to one empty id, so the in list always has a placeholder.
                    string[] ids=(idArray??"").Split(',');
                    object[] values=new object[ids.Length];
                    IType[] types=new IType[ids.Length];
                    StringBuilder marks=new StringBuilder();
                    for(int i=0;i<ids.Length;i++)
                    {
                         // With input a, 'b' the trimmed values are a and b, and marks becomes
                         // ?,?.
                         values[i]=ids[i].Trim(' ','\'');
                         types[i]=NHibernateUtil.String;
                         marks.Append(i==0?"?":",?");
                    }
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();                    
                    session.Delete("from BAP_REPORT_PICI where PICI_ID in ("+marks+")",values,types);
                    transaction.Commit();
                    session.Close();
               }
               catch(Exception ex)
               {
                    throw ex;
               }
               finally
               {
                    if(session!=null&&session.IsOpen)
                         session.Close();
               }
		}

		
		/// <summary>
		/// 查询BAP_REPORT_PICI表的所有数据，排序
		/// </summary>
		/// <returns>所有查询结果</returns>
		public IList GetBAP_REPORT_PICISort(string orderby)
		{
			session=factory.OpenSession();
               IList items;
			// Null or empty orderby skips validation and runs the unsorted query.
			if((orderby??"")!="")
			{
				// This pattern requires the order by keywords after the entity name, optionally
				// preceded by an alias such as d: d order by d.NAME desc and order by NAME both
				// pass, while NAME alone throws.
				items=session.Find("from BAP_REPORT_PICI "+SafeOrder(orderby, @"^\s*([A-Za-z_]\w*\s+)?order\s+by\s+"+OrderList+@"\s*\z"));
			}
			else
			{
				items=session.Find("from BAP_REPORT_PICI");
			}
			session.Close();
			return items;
		}

		/// <summary>
		/// 向BAP_REPORT_PICI表添加数据
		/// </summary>
		/// <param name="table">BAP_REPORT_PICI</param> 
		public BAP_REPORT_PICI Save(BAP_REPORT_PICI table)
		{
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();
                    // Committed before Close, so the row exists when table is returned.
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
                    if(session!=null&&session.IsOpen)
                         session.Close();
               }
			return table;
		}
	}
}
