/*
 * Gives access to Stat_RptNodePeriods in two ways. One is through NHibernate sessions that are
 * opened and closed inside each method. The other is through DataSource.ExecuteQuery, which
 * returns raw DataTables. Paging methods load the whole result, record the full row count in the
 * ref parameter, and then copy out one page of DataRows. Every caller value that reaches a query
 * string is escaped, parsed into a Guid or int, or matched against a pattern first. A mismatch
 * throws before the query runs.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Sql;																				
using System.Web;
using System.Text.RegularExpressions;
using System.Web.Security;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
namespace SolraDex.Stat.Data { 
    public class CopyOfStat_RptNodePeriodsDAO {
		private ISessionFactory factory;
		private ISession session;	
		public CopyOfStat_RptNodePeriodsDAO() {
			factory = DataSource.GetSessionFactory();		
		}
		
        public IList GetStat_RptNodePeriods() {
			session = factory.OpenSession();
			IList rList = session.Find("from Stat_RptNodePeriods");
			session.Close();
			return rList;
		}
        public DataTable GetStat_RptNodePeriodsTable() {
			return DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods");
		}
        /// <summary>
        /// Pages are zero-based. With pageno 2, pagesize 10 and 25 rows, i runs from 20 to 24, so
        /// total becomes 25 and 5 rows are returned. A page past the end returns an empty list.
        /// </summary>
        public IList GetPage(int pageno, int pagesize,ref int total) {
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods");
			total = dt.Rows.Count;			
			IList list = new ArrayList(pagesize);			
			for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++) 			
				list.Add(dt.Rows[i]);								
			return list;		
		}//--end GetPage().....	
		public IList GetPageStat_RptNodePeriodsSort(int pageno, int pagesize,ref int total,string orderby) {
			// Allows only bare or bracketed column names, each optionally followed by asc or desc,
			// separated by commas. For example, "[NodeId] desc, Pid" passes. Null or empty input
			// fails the pattern and throws.
			if(!Regex.IsMatch(orderby??"", @"^\s*\[?\w+\]?(\s+(asc|desc))?(\s*,\s*\[?\w+\]?(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods order by "+orderby);
			total = dt.Rows.Count;			
			IList list = new ArrayList(pagesize);			
			for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++) 			
				list.Add(dt.Rows[i]);								
			return list;		
		}

        public Stat_RptNodePeriods GetStat_RptNodePeriods(string id) {
           // new Guid throws for a null or malformed id, so bad input never reaches the query.
           return GetStat_RptNodePeriods(new Guid(id));
		}	
        public Stat_RptNodePeriods GetStat_RptNodePeriods(Guid id) {
			session = factory.OpenSession();
			// A Guid prints only hex digits and hyphens, so it needs no escaping. Only the first
			// match is returned, and null is returned when there is none.
			IList rList = session.Find("from Stat_RptNodePeriods d where d.Pid='"+id.ToString()+"'");
			session.Close();
			if(rList.Count>0)
				return (Stat_RptNodePeriods)rList[0];
			else
				return null;
		}	
        public Stat_RptNodePeriods Update(Stat_RptNodePeriods table,Guid id) {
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
        public Stat_RptNodePeriods Update(Stat_RptNodePeriods table,string id) {
           return Update(table,new Guid(id));
		}
        public void Delete(string id) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				// The HQL form of Delete loads every object the query matches and deletes each one
				// inside this transaction. The count it returns is discarded.
				session.Delete("from Stat_RptNodePeriods where Pid ='"+(id??"").Replace("'","''")+"'");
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
				// Each id in the comma list is re-quoted by QuoteGuidList, so the IN clause holds
				// only parsed Guid literals.
				session.Delete("from Stat_RptNodePeriods where Pid in (" + QuoteGuidList(idArray)+")");
				t.Commit();
				session.Close();
			} catch (Exception e) {				
				throw e;
			} finally {
				if(session!=null&&session.IsOpen) session.Close();
			}
		}
		/// <summary>
		/// For "a1b2..., 'c3d4...'", each piece is trimmed, stripped of surrounding quotes, parsed
		/// as a Guid, and rewritten in the standard hyphenated form inside single quotes. A null or
		/// empty input yields one empty piece, and the Guid parse throws on it.
		/// </summary>
		private static string QuoteGuidList(string idArray)
		{
			string[] parts = (idArray??"").Split(',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
			return string.Join(",", parts);
		}
		public IList GetStat_RptNodePeriodsSort(string orderby)
		{
			// The pattern is checked before a session opens, so a rejected clause leaves nothing
			// to close. It requires the clause to start with "order by", for example "order by Pid
			// desc".
			if((orderby??"")!="" && !Regex.IsMatch(orderby, @"^\s*order\s+by\s+[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			session = factory.OpenSession();
			IList rList;
			if((orderby??"")!="")
			    rList = session.Find("from Stat_RptNodePeriods "+orderby);
			else
			    rList = session.Find("from Stat_RptNodePeriods");
			session.Close();
			return rList;
		}	
        public Stat_RptNodePeriods Save(Stat_RptNodePeriods table) {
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
	
		public string GetSystemName(int SystemID)
		{
		    string result = "";
		    // SystemID is an int, so only digits are concatenated. The result is the first column
		    // of the first row, or an empty string when no row matches.
		    string sql = "select SystemName from JB_SystemID where SystemID = "+SystemID;
		    DataTable dtSystem = DataSource.ExecuteQuery(sql);
		    if(dtSystem.Rows.Count>0)
		        result = dtSystem.Rows[0][0].ToString();
		    return result;
		}		
		
		public IList GetPage(string NodeId,string SystemID) {
			// int.Parse throws on a non-numeric SystemID, so only a number is inserted. NodeId is
			// quote-escaped, and rows whose pid equals the one selected from Stat_RptNodeState are
			// left out.
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods where NodeId='"+(NodeId??"").Replace("'","''")+"' and SystemID = "+int.Parse(SystemID)+" and pid<>(select pid from Stat_RptNodeState)");
			int total = dt.Rows.Count;			
			IList list = new ArrayList(total);			
			for (int i = 0; i < total; i++) 			
				list.Add(dt.Rows[i]);										
			return list;		
		}//--end GetPage().....							
	}
}
