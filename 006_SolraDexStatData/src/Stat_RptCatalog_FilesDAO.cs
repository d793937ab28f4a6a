/*
 * Reads and writes Stat_RptCatalog_Files records, using NHibernate sessions for objects and
 * DataSource's SQL helpers for DataTable and paged row lists. The session factory is fetched once
 * in the constructor, so DataSource must already be able to supply it by then. Every method opens
 * and closes its own session but keeps it in the shared session field, which each call overwrites.
 * Each write method runs in its own transaction and returns the object it was given.
 */
using System;
using System.Collections;
using System.Data;
using NHibernate;
using NHibernate.Cfg ;
using System.Text.RegularExpressions;


namespace SolraDex.Stat.Data
{
	/// <summary>
	/// DAO class for table Stat_RptCatalog_Files
	/// </summary>
	public class Stat_RptCatalog_FilesDAO
	{
		ISessionFactory factory;
		ISession session;
		
		public Stat_RptCatalog_FilesDAO()
		{
			// If ManualConfig is set before ConfigFactory has run, this stores null, and every
			// later session call then fails.
			factory =DataSource.GetSessionFactory() ;
		}

		/// <summary>
		/// Get all Stat_RptCatalog_Files list
		/// 
		/// </summary>
		public IList GetStat_RptCatalog_Files()
		{
			session=factory.OpenSession();
			// The session is closed before return, so the objects in the list are detached.
			IList list=session.Find("from Stat_RptCatalog_Files");

			session.Close();
			return list;
		}

		/// <summary>
		/// Get all Stat_RptCatalog_Files list's table
		/// 
		/// </summary>
		public DataTable GetStat_RptCatalog_FilesTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM Stat_RptCatalog_Files") ; 
		}

		/// <summary>
		/// get pager list
		/// 
		/// </summary>
        public IList GetPage(int pageno, int pagesize,ref int total)
        {
            // The whole table is loaded and the page is cut out in memory. With pageno 2, pagesize
            // 10 and 25 rows, rows 20 to 24 are returned and total reports all 25.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCatalog_Files");
            total=dt.Rows.Count ;

            IList list = new ArrayList(pagesize);
            for (int i=pageno*pagesize; i< pageno*pagesize + pagesize && (i<total) ;i++)
            {
                list.Add(dt.Rows[i]) ;
            }
            return list;
        }

		/// <summary>
		/// get pager list with sorting
		/// 
		/// </summary>
        public IList GetPageStat_RptCatalog_FilesSort(int pageno, int pagesize,ref int total,String orderby)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCatalog_Files");
            // orderby uses DataView sort syntax such as "FileName DESC". Rows are read from the
            // sorted view, and total counts the unfiltered table, which matches the view.
            dt.DefaultView.Sort = orderby;
            total=dt.Rows.Count ;

            IList list = new ArrayList(pagesize);
            for (int i=pageno*pagesize; i< pageno*pagesize + pagesize && (i<total) ;i++)
            {
                list.Add(dt.DefaultView[i].Row) ;
            }
            return list;
        }

		/// <summary>
		/// Get instance of Stat_RptCatalog_Files for the specific id
		/// 
		/// </summary>
		public Stat_RptCatalog_Files GetStat_RptCatalog_Files(string id)
		{
			// new Guid throws if the text is not a valid Guid.
			return GetStat_RptCatalog_Files(new Guid (id));
		}
		/// <summary>
		/// Get instance of Stat_RptCatalog_Files for the specific id
		/// 
		/// </summary>
		public Stat_RptCatalog_Files GetStat_RptCatalog_Files(Guid id)
		{
			IList list;

			session=factory.OpenSession();
			// Guid.ToString yields only hex digits and hyphens inside the quoted literal. The
			// first match is returned, or null when none is found.
			list=session.Find("from Stat_RptCatalog_Files d where d.FileId='"+id.ToString ()+"'");
			session.Close();
			if (list.Count>0) return (Stat_RptCatalog_Files)list[0];
			else return null;
		}
		
		/// <summary>
		/// Update  Stat_RptCatalog_Files Object
		/// 
		/// </summary>
		public Stat_RptCatalog_Files Update(Stat_RptCatalog_Files table, System.Guid id)
		{
			session=null ;
			ITransaction tx =null;

			try
			{
				session=factory.OpenSession();
				
				tx=session.BeginTransaction() ;
				// Update attaches the given object under the given id, and the commit writes it.
				session.Update (table,id);
				tx.Commit ();

				session.Close();		
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session!=null && session.IsOpen ) session.Close() ;
			}

			return table;
		}
		public Stat_RptCatalog_Files Update(Stat_RptCatalog_Files table, System.String id)
		{
			return Update (table,new System.Guid (id));
		}

		
		/// <summary>
		/// delete one Stat_RptCatalog_Files instance
		/// 
		/// </summary>
		public void Delete(String id)
		{
			session=null ;
			ITransaction tx =null;

			try
			{
				session=factory.OpenSession();
				
				tx=session.BeginTransaction() ;
				// The id is bound to the ? placeholder as a string rather than inserted into the
				// query text.
				session.Delete("from Stat_RptCatalog_Files where FileId =?", id, NHibernateUtil.String);
				tx.Commit ();

				session.Close();		
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session!=null && session.IsOpen ) session.Close() ;
			}
		}


		/// <summary>
		/// delete one or more Stat_RptCatalog_Files instance
		/// 
		/// </summary>
        public void DeleteArray(String idArray)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();

                tx = session.BeginTransaction();
                string[] ids = idArray.Split(',');
                object[] values = new object[ids.Length];
                NHibernate.Type.IType[] types = new NHibernate.Type.IType[ids.Length];
                string placeholders = "";
                for (int i = 0; i < ids.Length; i++)
                {
                    // Each id is trimmed of spaces and single quotes, so "a, 'b'" binds a and b
                    // against placeholders ?,?. All matches are deleted in one transaction.
                    values[i] = ids[i].Trim().Trim('\'').Trim();
                    types[i] = NHibernateUtil.String;
                    placeholders += (i == 0 ? "?" : ",?");
                }
                session.Delete("from Stat_RptCatalog_Files where FileId in (" + placeholders + ")", values, types);
                tx.Commit();

                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
        }


		/// <summary>
		/// search the Stat_RptCatalog_Files instance with sorted
		/// 
		/// </summary>
		public IList GetStat_RptCatalog_FilesSort(string orderby)
		{
			session=factory.OpenSession();
			IList list;

			// When given, orderby must be an optional alias word, then "order by", then
			// comma-separated property paths each with an optional asc or desc, for example "d
			// order by d.FileName desc". Anything else closes the session and throws
			// ArgumentException.
			if ((orderby??"")!="" && !Regex.IsMatch(orderby, @"^\s*(\w+\s+)?order\s+by\s+[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
			{
				session.Close();
				throw new ArgumentException("Invalid sort expression", "orderby");
			}
			if ((orderby??"")!="") list=session.Find("from Stat_RptCatalog_Files "+orderby);
			else list=session.Find("from Stat_RptCatalog_Files") ;

			session.Close();
			return list;
		}

		
		/// <summary>
		/// Save Stat_RptCatalog_Files instance to DB
		/// 
		/// </summary>
		public Stat_RptCatalog_Files Save(Stat_RptCatalog_Files table)
		{
			session=null ;
			ITransaction tx =null;

			try
			{
				session=factory.OpenSession();
				
				tx=session.BeginTransaction() ;
				session.Save (table);
				tx.Commit ();
				session.Close();		
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session!=null && session.IsOpen ) session.Close() ;
			}
			return table;
		}

	}
}
