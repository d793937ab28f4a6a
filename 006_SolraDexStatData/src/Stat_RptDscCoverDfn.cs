/*
 * Data object for a cover definition record: two Guid keys, two titles, a scope, two units, three
 * timestamps and a Secret string, exposed as read-write properties with no checks.
 */
using System;
using System.Data.SqlClient ;
using NHibernate ;
using NHibernate.Cfg ;

namespace SolraDex.Stat.Data
{
	public class Stat_RptDscCoverDfn
	{
		/// <summary>
		/// Gid is fresh per instance, while Cid is left unset until assigned, and the strings start
		/// as empty text.
		/// </summary>
		private Guid gid =Guid.NewGuid ();
		private Guid cid ;
		private String title1="" ;
		private String title2="" ;
		private String scope="" ;
		private String unit1="" ;
		private String unit2="" ;
		/// <summary>
		/// Each DateTime field takes the local clock at construction, so an instance saved without
		/// assigning them carries its creation time.
		/// </summary>
		private DateTime time1=System.DateTime.Now ;
		private DateTime time2=System.DateTime.Now ;
		private DateTime cmtTime=System.DateTime.Now ;
		private String secret="" ;

		public Stat_RptDscCoverDfn()
		{
		}

		public Guid Cid
		{
			get { return cid; }
			set { cid=value; }
		}

		public Guid Gid
		{
			get { return gid; }
			set { gid=value; }
		}

		public String Title1
		{
			get { return title1; }
			set { title1=value; }
		}

		public String Title2
		{
			get { return title2; }
			set { title2=value; }
		}

		public String Scope
		{
			get { return scope; }
			set { scope=value; }
		}

		public String Unit1
		{
			get { return unit1; }
			set { unit1=value; }
		}

		public String Unit2
		{
			get { return unit2; }
			set { unit2=value; }
		}

		public DateTime Time1
		{
			get { return time1; }
			set { time1=value; }
		}

		public DateTime Time2
		{
			get { return time2; }
			set { time2=value; }
		}

		public DateTime CmtTime
		{
			get { return cmtTime; }
			set { cmtTime=value; }
		}

		public String Secret
		{
			get { return secret; }
			set { secret=value; }
		}
	}
}
