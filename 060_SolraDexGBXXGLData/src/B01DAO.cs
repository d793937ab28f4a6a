/*
 * Reads and writes the B01 table, using NHibernate sessions for entity work and DataSource queries
 * for DataTable results. The constructor takes the session factory, and each method opens a fresh
 * session and closes it before returning, so returned objects are no longer attached to a session.
 * Writes run in a transaction that is committed before the session closes. The finally blocks
 * close any session still open after a failure. The paging methods load every row and then copy
 * out one page.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Engine;
using System.Data;
namespace SolraDex.GBXXGL.Data 
{
	public class B01DAO  
	{
		private ISessionFactory factory;
		/// <summary>
		/// Reassigned by every call, so it only ever refers to the latest call's session.
		/// </summary>
		private ISession session;

		public B01DAO()
		{
			factory =  DataSource.GetSessionFactory();
		}

		public IList GetB01()
		{
			session = factory.OpenSession();
			IList list = session.Find("from B01");
			session.Close();
			return list;
		}
	
		//
		// 获取表中所有数据，并返回表结构的DataTable
		//
		public DataTable GetB01Table()
		{	
			return DataSource.ExecuteQuery("SELECT * FROM B01");
		}
	
        //
		// 分页查询
		//
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt =DataSource.ExecuteQuery("SELECT * FROM B01");
			// The total is the full row count, not the size of the page.
			total = dt.Rows.Count;
				
			IList IRecords = new ArrayList(pagesize);
			// Pages are zero-based: with pageno 2, pagesize 10 and 25 rows, this copies rows 20 to
			// 24 and returns 5 rows. A page past the end returns an empty list.
			for(int i=pageno*pagesize;(i<(pageno * pagesize + pagesize))&&(i< total) ;i++)
			{
				IRecords.Add(dt.Rows[i]);
			}
			return IRecords;
		}
	

        //
		// 分页查询(含排序功能)
		//
        public IList GetPageB01Sort(int pageno, int pagesize, ref int total, String orderby)
        {
            // The orderby text is appended unchanged after "order by".
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM B01 order by " + orderby);
            total = dt.Rows.Count;
 
            IList IRecords = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < (pageno * pagesize + pagesize)) && (i < total); i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }


		public B01 GetB01(string id)
		{
			session = factory.OpenSession();
			IList objs = session.Find("from B01 d where d.B00='" + SqlLiteral.Escape(id) +"'");
			session.Close();
			// Returns the first entity whose B00 matches, or null when none does.
			if(objs.Count>0)
				return (B01)objs[0];
			else
				return null;
		}

		public B01 Update(B01 table,string id)
		{
			session = factory.OpenSession();
			try
			{
				ITransaction ts = session.BeginTransaction();
				// The id is passed as the identifier of the entity to update.
				session.Update(table,id);
				ts.Commit();
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}
			return table;
		}
		
		public B01 Update(B01 table,int id)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
				
				session.Update(table,id);	

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}

			return table;
		}

		public void Delete(string id)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
				
				// The escaped id is quoted, and every B01 row whose B00 equals it is deleted.
				session.Delete("from B01 where B00 ='" + SqlLiteral.Escape(id) +"'");	

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}
		}

		public void DeleteArray(string idArray)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
				
				// idArray becomes the body of the IN list as given, so its values must already be
				// formatted as literals, for example 'a','b'.
				session.Delete("from B01 where B00 in (" + idArray + ")");		

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}
		}
		public IList GetB01Sort(string orderby)
		{
			// A null orderby counts as empty. A value containing anything but word characters,
			// whitespace, commas or dots throws before any session opens.
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");

			session = factory.OpenSession();
			IList list; 
			// A non-empty orderby is appended as a whole clause, such as "order by B00 desc".
			if((orderby??"")!="")
				list = session.Find("from B01 " + orderby);
			else
				list = session.Find("from B01");
			session.Close();
			return list;
		}

		public B01 Save(B01 table)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();

				session.Save(table);

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}

			return table;
		}
	}
}
