/*
 * Reads and writes Stat_RptAreaDfnEdit entities through NHibernate sessions. The session factory
 * is fetched once in the constructor. Each method opens a session into the shared field, does one
 * find or one committed write, and closes it before returning, so results come back detached.
 * Caller text is either quote-escaped or matched against a sort pattern before it joins a query.
 */
using System;
using System.Collections;
using System.Data.Sql;																				
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
namespace SolraDex.Stat.Data { 
    public class Stat_RptAreaDfnEditDAO {
		private ISessionFactory factory;
		private ISession session;	
		public Stat_RptAreaDfnEditDAO() {
			factory = DataSource.GetSessionFactory();		
		}
		
        public IList GetStat_RptAreaDfnEditByTid(string tid) {
			session = factory.OpenSession();
			// Single quotes are doubled so the tid stays one literal. A null tid becomes an empty
			// literal.
			IList rList = session.Find("from Stat_RptAreaDfnEdit d where d.Tid='"+(tid??"").Replace("'","''")+"'");
			session.Close();
			return rList;
		}


        public Stat_RptAreaDfnEdit Update(Stat_RptAreaDfnEdit table,Guid id) {
		    session = null;
			ITransaction t = null;		
			try {
				session = factory.OpenSession();
				t = session.BeginTransaction();		
				// Attaches the passed object under the given id. Commit sends the update, and
				// finally closes the session on both paths.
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
        public Stat_RptAreaDfnEdit Update(Stat_RptAreaDfnEdit table,string id) {
           return Update(table,new Guid(id));
		}

		public IList GetStat_RptAreaDfnEditSort(string orderby)
		{
			// Validation runs before a session opens. It accepts an optional alias (optionally
			// preceded by "as") in front of "order by" and dotted names with asc or desc, for
			// example "as d order by d.RelRow, d.RelCol desc".
			if((orderby??"")!="" && !Regex.IsMatch(orderby, @"^\s*((as\s+)?\w+\s+)?order\s+by\s+[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
			    throw new ArgumentException("Invalid sort expression.", "orderby");
			session = factory.OpenSession();
			IList rList;
			if((orderby??"")!="")
			    rList = session.Find("from Stat_RptAreaDfnEdit "+orderby);
			else
			    rList = session.Find("from Stat_RptAreaDfnEdit");
			session.Close();
			return rList;
		}	
        public Stat_RptAreaDfnEdit Save(Stat_RptAreaDfnEdit table) {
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
	}
}
