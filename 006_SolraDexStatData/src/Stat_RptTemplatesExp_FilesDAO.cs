/*
 * Serves Stat_RptTemplatesExp_Files through NHibernate for entity operations and through
 * DataSource.ExecuteQuery for DataTable listings. Each method opens its own session and closes it
 * before returning, and writes run inside one committed transaction. Paging loads the whole table,
 * reports the total row count through the ref parameter, and copies out one page. Sort text passes
 * through CheckOrderBy, and id lists pass through QuoteIdList, before they are concatenated into a
 * query.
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
    public class Stat_RptTemplatesExp_FilesDAO {
		private ISessionFactory factory;
		private ISession session;	
		public Stat_RptTemplatesExp_FilesDAO() {
			factory = DataSource.GetSessionFactory();		
		}
		
        public IList GetStat_RptTemplatesExp_Files() {
			session = factory.OpenSession();
			IList rList = session.Find("from Stat_RptTemplatesExp_Files");
			session.Close();
			return rList;
		}
        public DataTable GetStat_RptTemplatesExp_FilesTable() {
			return DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplatesExp_Files");
		}
        /// <summary>
        /// Zero-based paging. With pageno 1, pagesize 10 and 14 rows, i runs from 10 to 13, so
        /// total is 14 and 4 rows are returned.
        /// </summary>
        public IList GetPage(int pageno, int pagesize,ref int total) {
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplatesExp_Files");
			total = dt.Rows.Count;			
			IList list = new ArrayList(pagesize);			
			for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++) 			
				list.Add(dt.Rows[i]);								
			return list;		
		}//--end GetPage().....	
		public IList GetPageStat_RptTemplatesExp_FilesSort(int pageno, int pagesize,ref int total,string orderby) {
			// A sort clause with any disallowed character throws before the query runs. For
			// example, "FileName desc" is accepted.
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplatesExp_Files order by "+CheckOrderBy(orderby));
			total = dt.Rows.Count;			
			IList list = new ArrayList(pagesize);			
			for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++) 			
				list.Add(dt.Rows[i]);								
			return list;		
		}

		public string GetFileIdName(string id) {
			if((id??"")=="")
				return "";
		    return DataSource.ExecuteScalar("Select StyleFile from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='"+id.Replace("'","''")+"'")+"";
		}
		public object[] GetFkFileIdPair()
		{
		    string sql = "Select StyleFile,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
		    DataTable dt = DataSource.ExecuteQuery(sql);
		    IList infoList = new ArrayList();
		    IList idList = new ArrayList();
		    foreach(DataRow dr in dt.Rows)
		    {
			    infoList.Add(dr[0]);
			    idList.Add(dr[1]);
		    }
		    object[] pair = new object[2];
		    pair[0] =infoList;
		    pair[1] = idList;
		    return pair;
		}
		

        public Stat_RptTemplatesExp_Files GetStat_RptTemplatesExp_Files(string id) {
           // new Guid throws on a null or malformed id before any session is opened.
           return GetStat_RptTemplatesExp_Files(new Guid(id));
		}	
        public Stat_RptTemplatesExp_Files GetStat_RptTemplatesExp_Files(Guid id) {
			session = factory.OpenSession();
			// The Guid prints only hex digits and hyphens, so it is safe to concatenate as-is.
			// Returns the first match or null.
			IList rList = session.Find("from Stat_RptTemplatesExp_Files d where d.FileId='"+id.ToString()+"'");
			session.Close();
			if(rList.Count>0)
				return (Stat_RptTemplatesExp_Files)rList[0];
			else
				return null;
		}	
        public Stat_RptTemplatesExp_Files Update(Stat_RptTemplatesExp_Files table,Guid id) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				// Attaches the detached object under the given id. Commit writes it, and finally
				// closes the session even when a step throws.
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
        public Stat_RptTemplatesExp_Files Update(Stat_RptTemplatesExp_Files table,string id) {
           return Update(table,new Guid(id));
		}
        public void Delete(string id) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				// Doubling quotes keeps the id inside the literal. HQL Delete loads and removes
				// every matching object within the transaction.
				session.Delete("from Stat_RptTemplatesExp_Files where FileId ='"+(id??"").Replace("'","''")+"'");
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
				// QuoteIdList parses every id first, so one malformed id throws and nothing is
				// deleted.
				session.Delete("from Stat_RptTemplatesExp_Files where FileId in (" + QuoteIdList(idArray)+")");
				t.Commit();
				session.Close();
			} catch (Exception e) {				
				throw e;
			} finally {
				if(session!=null&&session.IsOpen) session.Close();
			}
		}
		/// <summary>
		/// Without a sort the whole table is returned unordered. With one, the checked text is
		/// appended straight after the entity name.
		/// </summary>
		public IList GetStat_RptTemplatesExp_FilesSort(string orderby)
		{
			session = factory.OpenSession();
			IList rList;
			if((orderby??"")!="")
			    rList = session.Find("from Stat_RptTemplatesExp_Files "+CheckOrderBy(orderby));
			else
			    rList = session.Find("from Stat_RptTemplatesExp_Files");
			session.Close();
			return rList;
		}	
        public Stat_RptTemplatesExp_Files Save(Stat_RptTemplatesExp_Files table) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				// Save inserts the object, and Commit writes it. The same instance is returned to
				// the caller.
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
		/// Rejects any character other than letters, digits, underscore, dot, comma, space and
		/// square brackets by throwing. Null passes through unchanged.
		/// </summary>
		private static string CheckOrderBy(string orderby) {
			foreach (char c in (orderby??""))
				if (!(char.IsLetterOrDigit(c) || c=='_' || c=='.' || c==',' || c==' ' || c=='[' || c==']'))
					throw new ArgumentException("orderby");
			return orderby;
		}
		/// <summary>
		/// For "id1,'id2'", each piece is trimmed, unquoted, parsed as a Guid, and re-quoted in the
		/// standard hyphenated form. Empty input fails at the parse.
		/// </summary>
		private static string QuoteIdList(string idArray) {
			string[] parts = (idArray??"").Split(',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
			return string.Join(",", parts);
		}
	}
}
