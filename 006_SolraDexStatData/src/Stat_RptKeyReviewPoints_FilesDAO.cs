/*
 * Serves Stat_RptKeyReviewPoints_Files through NHibernate for entity reads and writes, and through
 * DataSource.ExecuteQuery for DataTable listings. Every method opens and closes its own session,
 * so returned entities are detached. Paging loads the whole table, reports the full count through
 * the ref parameter, and slices one page of DataRows. Two private helpers, CheckOrderBy and
 * QuoteIdList, filter sort text and id lists before they are concatenated into SQL or HQL.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Sql;																				
using System.Web;
using System.Web.Security;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
namespace SolraDex.Stat.Data { 
    public class Stat_RptKeyReviewPoints_FilesDAO {
		private ISessionFactory factory;
		private ISession session;	
		public Stat_RptKeyReviewPoints_FilesDAO() {
			factory = DataSource.GetSessionFactory();		
		}
		
        public IList GetStat_RptKeyReviewPoints_Files() {
			session = factory.OpenSession();
			IList rList = session.Find("from Stat_RptKeyReviewPoints_Files");
			session.Close();
			return rList;
		}
        public DataTable GetStat_RptKeyReviewPoints_FilesTable() {
			return DataSource.ExecuteQuery("SELECT * FROM Stat_RptKeyReviewPoints_Files");
		}
        /// <summary>
        /// Zero-based paging. With pageno 0 and pagesize 20 over 7 rows, total is 7 and all 7 rows
        /// are returned.
        /// </summary>
        public IList GetPage(int pageno, int pagesize,ref int total) {
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptKeyReviewPoints_Files");
			total = dt.Rows.Count;			
			IList list = new ArrayList(pagesize);			
			for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++) 			
				list.Add(dt.Rows[i]);								
			return list;		
		}//--end GetPage().....	
		public IList GetPageStat_RptKeyReviewPoints_FilesSort(int pageno, int pagesize,ref int total,string orderby) {
			// CheckOrderBy throws before the query if the clause holds any character outside its
			// allowed set.
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptKeyReviewPoints_Files order by "+CheckOrderBy(orderby));
			total = dt.Rows.Count;			
			IList list = new ArrayList(pagesize);			
			for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++) 			
				list.Add(dt.Rows[i]);								
			return list;		
		}

        public Stat_RptKeyReviewPoints_Files GetStat_RptKeyReviewPoints_Files(string id) {
           return GetStat_RptKeyReviewPoints_Files(new Guid(id));
		}	
        public Stat_RptKeyReviewPoints_Files GetStat_RptKeyReviewPoints_Files(Guid id) {
			session = factory.OpenSession();
			// Guid.ToString yields only hex digits and hyphens, so no escaping is needed. The
			// first match is returned, or null.
			IList rList = session.Find("from Stat_RptKeyReviewPoints_Files d where d.FileId='"+id.ToString()+"'");
			session.Close();
			if(rList.Count>0)
				return (Stat_RptKeyReviewPoints_Files)rList[0];
			else
				return null;
		}	
        public Stat_RptKeyReviewPoints_Files Update(Stat_RptKeyReviewPoints_Files table,Guid id) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				session.Update(table,id);
				t.Commit();
				session.Close();
			} catch (Exception e) {				
				throw e;
			} finally {
				if(session!=null&&session.IsOpen) session.Close();
			}
			return table;
		}
        public Stat_RptKeyReviewPoints_Files Update(Stat_RptKeyReviewPoints_Files table,string id) {
           return Update(table,new Guid(id));
		}
        public void Delete(string id) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				// The quote-escaped id stays inside the literal. HQL Delete removes every matching
				// object in this transaction.
				session.Delete("from Stat_RptKeyReviewPoints_Files where FileId ='"+(id??"").Replace("'","''")+"'");
				t.Commit();
				session.Close();
			} catch (Exception e) {				
				throw e;
			} finally {
				if(session!=null&&session.IsOpen) session.Close();
			}
		}
		public void DeleteArray(string idArray) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				// QuoteIdList rebuilds the list from parsed Guids, so a bad id throws before
				// anything is deleted.
				session.Delete("from Stat_RptKeyReviewPoints_Files where FileId in (" + QuoteIdList(idArray)+")");
				t.Commit();
				session.Close();
			} catch (Exception e) {				
				throw e;
			} finally {
				if(session!=null&&session.IsOpen) session.Close();
			}
		}
		public IList GetStat_RptKeyReviewPoints_FilesSort(string orderby)
		{
			session = factory.OpenSession();
			IList rList;
			if((orderby??"")!="")
			    rList = session.Find("from Stat_RptKeyReviewPoints_Files "+CheckOrderBy(orderby));
			else
			    rList = session.Find("from Stat_RptKeyReviewPoints_Files");
			session.Close();
			return rList;
		}	
        public Stat_RptKeyReviewPoints_Files Save(Stat_RptKeyReviewPoints_Files table) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				session.Save(table);
				t.Commit();
				session.Close();
			} catch (Exception e) {				
				throw e;
			} finally {
				if(session!=null&&session.IsOpen) session.Close();
			}
			return table;
		}
		/// <summary>
		/// Allows letters, digits, underscore, dot, comma, space and square brackets, so
		/// "[FileName] desc" passes while quotes, dashes or parentheses throw. A null value passes
		/// unchanged.
		/// </summary>
		private static string CheckOrderBy(string orderby) {
			foreach (char c in (orderby??""))
				if (!(char.IsLetterOrDigit(c) || c=='_' || c=='.' || c==',' || c==' ' || c=='[' || c==']'))
					throw new ArgumentException("orderby");
			return orderby;
		}
		/// <summary>
		/// Splits on commas, strips spaces and single quotes from each piece, parses it as a Guid,
		/// and re-wraps it in quotes. An empty or null list throws when the empty piece is parsed.
		/// </summary>
		private static string QuoteIdList(string idArray) {
			string[] parts = (idArray??"").Split(',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
			return string.Join(",", parts);
		}
	}
}
