/*
 * Reads and writes BAP_REPORT rows along two paths. NHibernate sessions from the factory, obtained
 * once in the constructor, handle entity queries, saves, updates and deletes.
 * DataSource.ExecuteQuery and ExecuteScalar return raw DataTable or scalar results for listing,
 * paging and the foreign key lookups. Every method opens its own session and closes it before
 * returning, so loaded objects come back detached. Writes run inside a transaction that commits
 * before the session closes, and an exception is rethrown after the finally block closes any
 * session left open.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using NHibernate;
using NHibernate.Type;
using log4net;

namespace SolraDex.Report.Data
{
    public class BAP_REPORTDAO
    {
        private ISessionFactory factory;
        /// <summary>
        /// Overwritten by every method that opens a session, so it refers only to the most recent
        /// one opened on this instance.
        /// </summary>
        private ISession session;
        public BAP_REPORTDAO()
        {
           factory=DataSource.GetSessionFactory();
        }

		/// <summary>
		/// 查询BAP_REPORT表的所有数据
		/// </summary>
		/// <returns>所有查询结果</returns>
		public IList GetBAP_REPORT()
		{
			session=factory.OpenSession();
			IList items=session.Find("from BAP_REPORT");
			session.Close();
			return items;
		}
		
		/// <summary>
		/// 查询BAP_REPORT表的所有数据
		/// </summary>
		/// <returns>所有查询结果</returns>
		public DataTable GetBAP_REPORTTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT");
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
			
			// Loads the whole table and slices the page in memory; total always receives the full
			// row count, not the page length.
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT");

			total=table.Rows.Count;
			items=new ArrayList(pagesize);
			// Pages are zero-based: with pageno 2 and pagesize 10 the loop reads rows 20 to 29,
			// and with 25 rows in total it stops after row 24 and returns 5 rows; a page past the
			// end returns an empty list.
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
		public IList GetPageBAP_REPORTSort(int pageno, int pagesize, ref int total, string orderby)
		{		
			// CheckOrderBy throws ArgumentException before any query runs if orderby holds a
			// character outside its allowed set; the same paging arithmetic then applies to the
			// sorted rows.
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT order by "+CheckOrderBy(orderby));
			
			total=table.Rows.Count;
			IList items=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total; i++)
			{
				items.Add(table.Rows[i]);
			}
			return items;
		}


		/// <summary>
		/// 根据主键REPORT_ID查询单条数据
		/// </summary>
		/// <param name="id">主键REPORT_ID</param>
		/// <returns>返回 BAP_REPORT</returns>
		public BAP_REPORT GetBAP_REPORT(string id)
		{
			// new Guid(string) throws FormatException on text that is not a Guid, before any
			// session opens.
			return GetBAP_REPORT(new System.Guid(id));
		}

		/// <summary>
		/// 根据主键REPORT_ID查询单条数据
		/// </summary>
		/// <param name="id">主键REPORT_ID</param>
		/// <returns>返回 BAP_REPORT</returns>
		public BAP_REPORT GetBAP_REPORT(System.Guid id)
		{
               session=factory.OpenSession();
               // The Guid text is embedded as a quoted literal in the HQL; a missing key yields an
               // empty list, not an exception.
               IList al=session.Find("from BAP_REPORT d where d.REPORT_ID='"+id.ToString()+"'");
               session.Close();
               if(al.Count>0)
                  return (BAP_REPORT)al[0];
               else
                  return null;
		}

		/// <summary>
		/// 根据BAP_REPORT 修改数据,根据主键REPORT_ID
		/// </summary>
		/// <param name="table">BAP_REPORT</param> 
		public BAP_REPORT Update(BAP_REPORT table,System.Guid id)
		{
			// Reset first so the finally block can tell whether OpenSession succeeded.
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();
                    // The id argument, not the REPORT_ID property of table, is passed to
                    // NHibernate as the identifier of the row to update.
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
                    // Closes the session only when an exception skipped the Close inside try;
                    // after a normal run IsOpen is already false.
                    if(session!=null&&session.IsOpen)
                         session.Close();
               }
			return table;
		}

		/// <summary>
		/// 根据BAP_REPORT 修改数据,根据主键REPORT_ID
		/// </summary>
		/// <param name="table">BAP_REPORT</param> 
		public BAP_REPORT Update(BAP_REPORT table,string id)
		{
			return Update(table,new System.Guid(id));
		}

		/// <summary>
		/// 获取TAOBIAO_ID列的汉字描述
		/// </summary>
		/// <returns>对应id的名字相应列的结果</returns>
		public string GetTAOBIAO_IDName(string id)
		{
			// Null and empty ids both return an empty string without touching the database.
			if((id??"")=="")
				return "";
			// Single quotes in id are doubled so it stays inside the SQL literal, and appending an
			// empty string turns a null scalar into an empty result.
			return DataSource.ExecuteScalar("Select TAOBIAO_ID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='"+id.Replace("'","''")+"'")+"";
		}

		/// <summary>
		/// 获得TAOBIAO_ID的外键表,隶属本表的全键值对应关系
		/// </summary>
		/// <returns>对应关系</returns>
		public object[] GetFkTAOBIAO_IDPair()
		{
			string sql="Select TAOBIAO_ID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			DataTable table=DataSource.ExecuteQuery(sql);
			IList key=new ArrayList();
			IList val=new ArrayList();
			foreach(DataRow row in table.Rows)
			{
				key.Add(row[0]);
				val.Add(row[1]);
			}
			// Element 0 holds the first column's values and element 1 the second's; both lists
			// follow the query's row order, so index i in one pairs with index i in the other.
			return new object[]{key,val};
		}

		/// <summary>
		/// 获取TEMPLATE_ID列的汉字描述
		/// </summary>
		/// <returns>对应id的名字相应列的结果</returns>
		public string GetTEMPLATE_IDName(string id)
		{
			if((id??"")=="")
				return "";
			return DataSource.ExecuteScalar("Select TEMPLATE_ID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='"+id.Replace("'","''")+"'")+"";
		}

		/// <summary>
		/// 获得TEMPLATE_ID的外键表,隶属本表的全键值对应关系
		/// </summary>
		/// <returns>对应关系</returns>
		public object[] GetFkTEMPLATE_IDPair()
		{
			string sql="Select TEMPLATE_ID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			DataTable table=DataSource.ExecuteQuery(sql);
			IList key=new ArrayList();
			IList val=new ArrayList();
			foreach(DataRow row in table.Rows)
			{
				key.Add(row[0]);
				val.Add(row[1]);
			}
			return new object[]{key,val};
		}


		public void Delete(string id)
		{
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();                    
                    // The id is bound as a string parameter, so no Guid parsing happens here; an
                    // id that matches nothing deletes nothing.
                    session.Delete("from BAP_REPORT where REPORT_ID =?",id,NHibernateUtil.String);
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
                    // A null list becomes an empty string, which still splits into one empty id,
                    // so the delete always has at least one placeholder.
                    string[] ids=(idArray??"").Split(',');
                    object[] values=new object[ids.Length];
                    IType[] types=new IType[ids.Length];
                    StringBuilder marks=new StringBuilder();
                    for(int i=0;i<ids.Length;i++)
                    {
                         // Trims spaces and single quotes from each end, so input a, 'b' yields
                         // the values a and b, and marks becomes ?,? with one placeholder per
                         // value.
                         values[i]=ids[i].Trim(' ','\'');
                         types[i]=NHibernateUtil.String;
                         marks.Append(i==0?"?":",?");
                    }
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();                    
                    session.Delete("from BAP_REPORT where REPORT_ID in ("+marks+")",values,types);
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
		/// 查询BAP_REPORT表的所有数据，排序
		/// </summary>
		/// <returns>所有查询结果</returns>
		public IList GetBAP_REPORTSort(string orderby)
		{
			session=factory.OpenSession();
               IList items;
			// Null or empty orderby falls back to the unsorted query.
			if((orderby??"")!="")
			{
				// orderby is appended straight after the entity name, so it must carry its own
				// order by keywords, as in order by NAME desc, which CheckOrderBy accepts because
				// it holds only letters and spaces.
				items=session.Find("from BAP_REPORT "+CheckOrderBy(orderby));
			}
			else
			{
				items=session.Find("from BAP_REPORT");
			}
			session.Close();
			return items;
		}

		/// <summary>
		/// Accepts only letters, digits, underscore, dot, comma and space, and throws
		/// ArgumentException on any other character; null passes the loop and is returned
		/// unchanged.
		/// </summary>
		private static string CheckOrderBy(string orderby)
		{
			foreach(char c in orderby??"")
			{
				if(!(char.IsLetterOrDigit(c)||c=='_'||c=='.'||c==','||c==' '))
					throw new ArgumentException("orderby");
			}
			return orderby;
		}

		/// <summary>
		/// 向BAP_REPORT表添加数据
		/// </summary>
		/// <param name="table">BAP_REPORT</param> 
		public BAP_REPORT Save(BAP_REPORT table)
		{
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();
                    // The transaction commits before the session closes, so the insert is stored
                    // when the method returns table as given.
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
