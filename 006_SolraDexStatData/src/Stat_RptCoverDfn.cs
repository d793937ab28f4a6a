/*
 * Entity for one row of Stat_RptCoverDfn, holding a cover definition for a catalog: two titles, a
 * scope, two unit fields, two times, a commit time and a secret field. The defaults make a new
 * instance ready to save: Gid is a fresh Guid, the strings are empty, and the three times are
 * taken from the clock at construction.
 */
using System;

namespace SolraDex.Stat.Data
{
	/// <summary>
	/// 该对象映射Stat_RptCoverDfn表。
	/// 2007-7-31 12:04:53
	/// </summary>
	public class Stat_RptCoverDfn{
		public Stat_RptCoverDfn(){
		}
		/// cid of table Stat_RptCoverDfn
		private Guid cid;
		/// gid of table Stat_RptCoverDfn
		private System.Guid gid = System.Guid.NewGuid();
		public System.Guid Cid{
			get{return cid;}
			set{cid=value;}
		}
		public System.Guid Gid{
			get{return gid;}
			set{gid=value;}
		}
		private string title1="";	// title1 of table Stat_RptCoverDfn
		public string Title1{
			get{return title1;}
			set{title1=value;}
		}
		private string title2="";	// title2 of table Stat_RptCoverDfn
		public string Title2{
			get{return title2;}
			set{title2=value;}
		}
		private string scope="";	// scope of table Stat_RptCoverDfn
		public string Scope{
			get{return scope;}
			set{scope=value;}
		}
		private string unit1="";	// unit1 of table Stat_RptCoverDfn
		public string Unit1{
			get{return unit1;}
			set{unit1=value;}
		}
		private string unit2="";	// unit2 of table Stat_RptCoverDfn
		public string Unit2{
			get{return unit2;}
			set{unit2=value;}
		}
		private DateTime time1=DateTime.Now;	// time1 of table Stat_RptCoverDfn
		public DateTime Time1{
			get{return time1;}
			set{time1=value;}
		}
		private DateTime time2=DateTime.Now;	// time2 of table Stat_RptCoverDfn
		public DateTime Time2{
			get{return time2;}
			set{time2=value;}
		}
		private DateTime cmtTime=DateTime.Now;	// cmtTime of table Stat_RptCoverDfn
		public DateTime CmtTime{
			get{return cmtTime;}
			set{cmtTime=value;}
		}
		private string secret="";	// secret of table Stat_RptCoverDfn
		public string Secret{
			get{return secret;}
			set{secret=value;}
		}
	}
}
