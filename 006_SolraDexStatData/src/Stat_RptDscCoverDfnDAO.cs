/*
 * Reads and writes Stat_RptDscCoverDfn records, using NHibernate sessions for objects and
 * DataSource SQL helpers for DataTable results and in-memory paging. Each write runs in one
 * transaction. The factory is fetched once at construction, and the session field is shared and
 * overwritten by every call.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using NHibernate;
using NHibernate.Cfg ;


namespace SolraDex.Stat.Data
{
	public class Stat_RptDscCoverDfnDAO
	{
		ISessionFactory factory;
		ISession session;
		
		public Stat_RptDscCoverDfnDAO()
		{
			factory =DataSource.GetSessionFactory() ;
		}
		public IList GetStat_RptCoverDfn()
		{
			session=factory.OpenSession();
			IList list=session.Find("from Stat_RptDscCoverDfn");

			session.Close();
			return list;
		}


		public DataTable GetStat_RptCoverDfnTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM Stat_RptDscCoverDfn") ; 
		}
        public IList GetPage(int pageno, int pagesize,ref int total)
        {
            // All rows are loaded and the page is taken in memory. pageno is zero-based, so pageno
            // 1 with pagesize 20 copies rows 20 to 39, or fewer if the table ends sooner.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptDscCoverDfn");
            total=dt.Rows.Count ;

            IList list = new ArrayList(pagesize);
            for (int i=pageno*pagesize; i< pageno*pagesize + pagesize && (i<total) ;i++)
            {
                list.Add(dt.Rows[i]) ;
            }
            return list;
        }

        public IList GetPageStat_RptCoverDfnSort(int pageno, int pagesize,ref int total,String orderby)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptDscCoverDfn");
            // Sorting happens in the DataView using DataView syntax, and page rows are read from
            // the view, not from the table.
            dt.DefaultView.Sort = orderby;

            total=dt.Rows.Count ;

            IList list = new ArrayList(pagesize);
            for (int i=pageno*pagesize; i< pageno*pagesize + pagesize && (i<total) ;i++)
            {
                list.Add(dt.DefaultView[i].Row) ;
            }
            return list;
        }
		public Stat_RptDscCoverDfn GetStat_RptCoverDfn(string id)
		{
			return GetStat_RptCoverDfn(new Guid (id));
		}

		public Stat_RptDscCoverDfn GetStat_RptCoverDfn(Guid id)
		{
			IList list;

			session=factory.OpenSession();
			// The Guid text holds only hex digits and hyphens inside the quoted literal. The first
			// match is returned, or null when nothing matches.
			list=session.Find("from Stat_RptDscCoverDfn d where d.Gid='"+id.ToString ()+"'");
			session.Close();
			if (list.Count>0) return (Stat_RptDscCoverDfn)list[0];
			else return null;
		}
		
		public Stat_RptDscCoverDfn Update(Stat_RptDscCoverDfn table, System.Guid id)
		{
			session=null ;
			ITransaction tx =null;

			try
			{
				session=factory.OpenSession();
				
				tx=session.BeginTransaction() ;
				// Attaches the object under the given id, and the commit writes it before the
				// session is closed.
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
		public Stat_RptDscCoverDfn Update(Stat_RptDscCoverDfn table, System.String id)
		{
			return Update (table,new System.Guid (id));
		}

		public void Delete(String id)
		{
			session=null ;
			ITransaction tx =null;

			try
			{
				session=factory.OpenSession();
				
				tx=session.BeginTransaction() ;
				// The id is bound as a string parameter to the placeholder.
				session.Delete("from Stat_RptDscCoverDfn where Gid =?", id, NHibernateUtil.String);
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
                    // Spaces and single quotes are stripped from each id, and one ? is added per
                    // id, so three ids give in (?,?,?).
                    values[i] = ids[i].Trim().Trim('\'').Trim();
                    types[i] = NHibernateUtil.String;
                    placeholders += (i == 0 ? "?" : ",?");
                }
                session.Delete("from Stat_RptDscCoverDfn where Gid in (" + placeholders + ")", values, types);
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


		public IList GetStat_RptCoverDfnSort(string orderby)
		{
			session=factory.OpenSession();
			IList list;

			// An orderby that is empty or fails the pattern is not an error here; the list simply
			// comes back unsorted. A valid one, such as "d order by d.Title1 asc", is appended to
			// the query.
			if ((orderby??"")!="" && Regex.IsMatch(orderby, @"^\s*(\w+\s+)?order\s+by\s+[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase)) list=session.Find("from Stat_RptDscCoverDfn "+orderby);
			else list=session.Find("from Stat_RptDscCoverDfn") ;

			session.Close();
			return list;
		}
		
		public Stat_RptDscCoverDfn Save(Stat_RptDscCoverDfn table)
		{
			session=null ;
			ITransaction tx =null;

			try
			{
				session=factory.OpenSession();
				
				tx=session.BeginTransaction() ;
				// Save persists the object as a new record in its own transaction, and the same
				// instance is returned.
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
