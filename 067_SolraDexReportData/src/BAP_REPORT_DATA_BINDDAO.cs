/*
 * Handles BAP_REPORT_DATA_BIND rows with the same session-per-call pattern as the other DAOs.
 * NHibernate serves entity finds, saves, updates and deletes, while DataSource serves DataTable
 * listings, in-memory paging and the REGION_ID lookups. Each method opens a session, uses it and
 * closes it, so returned entities are detached. Writes commit inside a transaction before the
 * session closes, and the finally blocks close any session an exception left open.
 * GetBAP_REPORT_DATA_BINDbyRegionID adds a lookup by REGION_ID alongside the primary key lookup.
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
    public class BAP_REPORT_DATA_BINDDAO
    {
        private ISessionFactory factory;
        /// <summary>
        /// Reassigned by each method to the session it opens; no session outlives a call.
        /// </summary>
        private ISession session;
        public BAP_REPORT_DATA_BINDDAO()
        {
           factory=DataSource.GetSessionFactory();
        }

		/// <summary>
		/// 查询BAP_REPORT_DATA_BIND表的所有数据
		/// </summary>
		/// <returns>所有查询结果</returns>
		public IList GetBAP_REPORT_DATA_BIND()
		{
			session=factory.OpenSession();
			IList items=session.Find("from BAP_REPORT_DATA_BIND");
			session.Close();
			return items;
		}
		
		/// <summary>
		/// 查询BAP_REPORT_DATA_BIND表的所有数据
		/// </summary>
		/// <returns>所有查询结果</returns>
		public DataTable GetBAP_REPORT_DATA_BINDTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_DATA_BIND");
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
			
			// Loads every row, then selects the page in memory; total gets the full row count.
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_DATA_BIND");

			total=table.Rows.Count;
			items=new ArrayList(pagesize);
			// pageno counts from zero: pageno 1 and pagesize 20 copy rows 20 to 39, stopping early
			// at the last row.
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
		public IList GetPageBAP_REPORT_DATA_BINDSort(int pageno, int pagesize, ref int total, string orderby)
		{		
			// The orderby text is placed after order by as passed in.
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_DATA_BIND order by "+orderby);
			
			total=table.Rows.Count;
			IList items=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total; i++)
			{
				items.Add(table.Rows[i]);
			}
			return items;
		}


		/// <summary>
		/// 根据主键BIND_ID查询单条数据
		/// </summary>
		/// <param name="id">主键BIND_ID</param>
		/// <returns>返回 BAP_REPORT_DATA_BIND</returns>
		public BAP_REPORT_DATA_BIND GetBAP_REPORT_DATA_BIND(string id)
		{
			// Parses id first, so non-Guid text throws FormatException before any database work.
			return GetBAP_REPORT_DATA_BIND(new System.Guid(id));
		}

		/// <summary>
		/// 根据主键BIND_ID查询单条数据
		/// </summary>
		/// <param name="id">主键BIND_ID</param>
		/// <returns>返回 BAP_REPORT_DATA_BIND</returns>
		public BAP_REPORT_DATA_BIND GetBAP_REPORT_DATA_BIND(System.Guid id)
		{
               session=factory.OpenSession();
               // Matches on the Guid's text in a quoted literal; an empty result leads to a null
               // return.
               IList al=session.Find("from BAP_REPORT_DATA_BIND d where d.BIND_ID='"+id.ToString()+"'");
               session.Close();
               if(al.Count>0)
                  return (BAP_REPORT_DATA_BIND)al[0];
               else
                  return null;
		}

		/// <summary>
		/// 根据BAP_REPORT_DATA_BIND 修改数据,根据主键BIND_ID
		/// </summary>
		/// <param name="table">BAP_REPORT_DATA_BIND</param> 
		public BAP_REPORT_DATA_BIND Update(BAP_REPORT_DATA_BIND table,System.Guid id)
		{
			// Set to null so the finally check works even when OpenSession throws.
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();
                    // Uses the separate id as the identifier of the row to update.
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
                    // Only an exception path leaves the session open here; a normal run closed it
                    // inside try.
                    if(session!=null&&session.IsOpen)
                         session.Close();
               }
			return table;
		}

		/// <summary>
		/// 根据BAP_REPORT_DATA_BIND 修改数据,根据主键BIND_ID
		/// </summary>
		/// <param name="table">BAP_REPORT_DATA_BIND</param> 
		public BAP_REPORT_DATA_BIND Update(BAP_REPORT_DATA_BIND table,string id)
		{
			return Update(table,new System.Guid(id));
		}

		/// <summary>
		/// 获取REGION_ID列的汉字描述
		/// </summary>
		/// <returns>对应id的名字相应列的结果</returns>
		public string GetREGION_IDName(string id)
		{
			// Null or empty id returns an empty string and skips the query.
			if((id??"")=="")
				return "";
			// Appending an empty string turns a null scalar into an empty result.
			return DataSource.ExecuteScalar("Select REGION_ID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='"+id+"'")+"";
		}

		/// <summary>
		/// 获得REGION_ID的外键表,隶属本表的全键值对应关系
		/// </summary>
		/// <returns>对应关系</returns>
		public object[] GetFkREGION_IDPair()
		{
			string sql="Select REGION_ID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			DataTable table=DataSource.ExecuteQuery(sql);
			IList key=new ArrayList();
			IList val=new ArrayList();
			foreach(DataRow row in table.Rows)
			{
				key.Add(row[0]);
				val.Add(row[1]);
			}
			// Index i of the first list pairs with index i of the second, both in query row order.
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
                    // The id is bound as a string parameter; an id that matches nothing deletes
                    // nothing.
                    session.Delete("from BAP_REPORT_DATA_BIND where BIND_ID =?",id,NHibernateUtil.String);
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
                    // Null input becomes one empty id, so at least one placeholder is always
                    // built.
                    string[] ids=(idArray??"").Split(',');
                    object[] values=new object[ids.Length];
                    IType[] types=new IType[ids.Length];
                    StringBuilder marks=new StringBuilder();
                    for(int i=0;i<ids.Length;i++)
                    {
                         // Spaces and single quotes are trimmed from both ends: x , 'y' gives the
                         // values x and y and marks ?,?.
                         values[i]=ids[i].Trim(' ','\'');
                         types[i]=NHibernateUtil.String;
                         marks.Append(i==0?"?":",?");
                    }
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();                    
                    session.Delete("from BAP_REPORT_DATA_BIND where BIND_ID in ("+marks+")",values,types);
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
		/// 查询BAP_REPORT_DATA_BIND表的所有数据，排序
		/// </summary>
		/// <returns>所有查询结果</returns>
		public IList GetBAP_REPORT_DATA_BINDSort(string orderby)
		{
			session=factory.OpenSession();
               IList items;
			// Null or empty orderby runs the plain query.
			if((orderby??"")!="")
			{
				// Appended directly after the entity name, so the caller's text must begin with
				// its own order by clause.
				items=session.Find("from BAP_REPORT_DATA_BIND "+orderby);
			}
			else
			{
				items=session.Find("from BAP_REPORT_DATA_BIND");
			}
			session.Close();
			return items;
		}

		/// <summary>
		/// 向BAP_REPORT_DATA_BIND表添加数据
		/// </summary>
		/// <param name="table">BAP_REPORT_DATA_BIND</param> 
		public BAP_REPORT_DATA_BIND Save(BAP_REPORT_DATA_BIND table)
		{
			session=null;
               ITransaction transaction=null;
               try
               {
                    session=factory.OpenSession();
                    transaction=session.BeginTransaction();
                    // Saved and committed before Close; table is returned as passed in.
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


		 /// <summary>
		 /// Finds a binding by REGION_ID and returns the first match or null; when several bindings
		 /// share a region, only the first the query returns is used.
		 /// </summary>
		 public BAP_REPORT_DATA_BIND GetBAP_REPORT_DATA_BINDbyRegionID(string id) 
       {
            session=factory.OpenSession();
            // REGION_ID is bound as a string parameter, so the caller passes the Guid's text form.
            IList al=session.Find("from BAP_REPORT_DATA_BIND d where d.REGION_ID=?",id,NHibernateUtil.String);
            session.Close();
            if(al.Count>0)
               return (BAP_REPORT_DATA_BIND)al[0];
            else
               return null;
       }
	}
}
