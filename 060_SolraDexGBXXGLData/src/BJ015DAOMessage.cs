/*
 * Reads and writes code table BJ015, keyed by Dmcod. Whole-object reads and writes go through
 * NHibernate sessions that are opened into the shared session field and closed on every call,
 * while lists for display come from raw SQL as DataRow objects. Text from callers passes through
 * SqlLiteral.Escape, QuoteIdList or CheckOrderBy before it is joined into a query string.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Engine;
using System.Data;
using System.Text.RegularExpressions;
namespace SolraDex.GBXXGL.Data 
{
	public class BJ015DAOMessage  
	{
		private ISessionFactory factory;
		private ISession session;
		public BJ015DAOMessage()
		{
			factory =  DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Null becomes a single empty literal ''. Each part is trimmed, loses one pair of wrapping
		/// quotes if it has them, and is then escaped, so 7, '8' gives '7','8'. Inner doubled
		/// quotes are not collapsed first, so 'a''b' becomes 'a''''b'.
		/// </summary>
		private static string QuoteIdList(string idArray)
		{
			string[] parts = (idArray ?? "").Split(',');
			for (int i = 0; i < parts.Length; i++)
			{
				string p = parts[i].Trim();
				if (p.Length >= 2 && p.StartsWith("'") && p.EndsWith("'"))
					p = p.Substring(1, p.Length - 2);
				parts[i] = "'" + SqlLiteral.Escape(p) + "'";
			}
			return string.Join(",", parts);
		}

		/// <summary>
		/// Lets null through and otherwise throws ArgumentException unless every character is a
		/// word character, whitespace, comma, dot or square bracket. So "order by DmCpt desc"
		/// passes, and text with quotes, parentheses or dashes does not.
		/// </summary>
		private static string CheckOrderBy(string orderby)
		{
			if (orderby != null && !Regex.IsMatch(orderby, @"^[\w\s,\.\[\]]*$"))
				throw new ArgumentException("orderby");
			return orderby;
		}

		public IList GetBJ015()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BJ015");
			session.Close();
			return list;
		}
	
		public IList GetBJ015Table()
		{
            // Returns only the DmCpt column, one DataRow per code, in the order the database
            // yields them.
            DataTable dt = DataSource.ExecuteQuery("SELECT DmCpt  FROM BJ015 ");
            int total = dt.Rows.Count;
           
            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
		}

        public IList GetGBLB(string idArray)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT DmCpt  FROM BJ015 where Dmcod in (" + QuoteIdList(idArray) + ")");
            int total = dt.Rows.Count;

            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }

		//
        // 分页查询
		//
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt =DataSource.ExecuteQuery("SELECT * FROM BJ015");
			total = dt.Rows.Count;
				
			IList IRecords = new ArrayList(pagesize);
			// Zero-based in-memory paging over the full table: pageno 1 with pagesize 20 gives
			// rows 20 to 39, or fewer if total is smaller.
			for(int i=pageno*pagesize;(i<(pageno * pagesize + pagesize))&&(i< total) ;i++)
			{
				IRecords.Add(dt.Rows[i]);
			}
			
			return IRecords;
		}
	

        //
		// 分页查询(含排序功能)
		//
        public IList GetPageBJ015Sort(int pageno, int pagesize, ref int total, String orderby)
        {
            // CheckOrderBy runs while the query text is being built, so bad sort text throws
            // before any database call.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BJ015 order by " + CheckOrderBy(orderby));
            total = dt.Rows.Count;
 
            IList IRecords = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < (pageno * pagesize + pagesize)) && (i < total); i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }


		public BJ015 GetBJ015(string id)
		{
			session = factory.OpenSession();
			IList objs = session.Find("from BJ015 d where d.Dmcod='" + SqlLiteral.Escape(id) +"'");
			session.Close();
			if(objs.Count>0)
				return (BJ015)objs[0];
			else
				return null;
		}

		/// <summary>
		/// The int overload only forwards its id as a string, so both overloads end in the same
		/// session.Update call.
		/// </summary>
		public BJ015 Update(BJ015 table,int id)
		{
			return  Update(table,id.ToString());
		}
		
		public BJ015 Update(BJ015 table,string id)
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
				
				session.Delete("from BJ015 where Dmcod ='" + SqlLiteral.Escape(id) +"'");	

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
				
				// Every listed code is removed by one HQL delete inside one transaction.
				session.Delete("from BJ015 where Dmcod in (" + QuoteIdList(idArray) + ")");		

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
		public IList GetBJ015Sort(string orderby)
		{
			session = factory.OpenSession();
			IList list; 
			// The sort text follows "from BJ015 " directly, so it must include the order by words
			// itself, and CheckOrderBy still screens it.
			if((orderby??"")!="")
				list = session.Find("from BJ015 " + CheckOrderBy(orderby));
			else
				list = session.Find("from BJ015");
			session.Close();
			return list;
		}

		public BJ015 Save(BJ015 table)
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
