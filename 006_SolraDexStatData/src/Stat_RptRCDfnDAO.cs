/*
 * Read-only access to Stat_RptRCDfn through NHibernate. The one query opens a session, finds the
 * rows whose key matches the given text, and closes the session before returning.
 */
using System;
using System.Collections;
using System.Data.Sql;
using System.Web;
using System.Web.Security;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
namespace SolraDex.Stat.Data {
	public class Stat_RptRCDfnDAO {
		private ISessionFactory factory;
		private ISession session;
		public Stat_RptRCDfnDAO() {
			factory = DataSource.GetSessionFactory();
		}
		public IList GetStat_RptRCDfnByTid(string tid) {
			session = factory.OpenSession();
			// Single quotes are doubled so the value cannot end the literal, and a null tid is
			// queried as an empty literal.
			IList rList = session.Find("from Stat_RptRCDfn d where d.Tid='" + (tid ?? "").Replace("'", "''") + "'");
			session.Close();
			return rList;
		}
	}
}
