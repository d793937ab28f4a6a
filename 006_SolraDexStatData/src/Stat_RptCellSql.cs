/*
 * Entity holding a cell's position and SQL text: two Guid keys, three integer coordinates, and six
 * string slots named SQL through SQL5. All of them are plain get/set properties. Unlike the other
 * entity classes, nothing here is initialised. Both Guids start at the default value, the integers
 * at 0, and every string at null until assigned, so a new instance carries no key of its own.
 */
using System;
using System.Data.Sql;
using System.Web;
using System.Web.Security;
namespace SolraDex.Stat.Data {    
	public class Stat_RptCellSql{
		private System.Guid _id;
		private System.Guid _tid;
		private int _relrid;
		private int _rowid;
		private int _colid;
		private string _sql;
		private string _sql1;
		private string _sql2;
		private string _sql3;
		private string _sql4;
		private string _sql5;
		public Stat_RptCellSql()
		{
		}


		public System.Guid ID
		{
			get { return this._id; }
			set { this._id = value; }
		}
		public System.Guid TID
		{
			get { return this._tid; }
			set { this._tid = value; }
		}
		public int RELRID
		{
			get { return this._relrid; }
			set { this._relrid = value; }
		}
		public int ROWID
		{
			get { return this._rowid; }
			set { this._rowid = value; }
		}
		public int COLID
		{
			get { return this._colid; }
			set { this._colid = value; }
		}
		public string SQL
		{
			get { return this._sql; }
			set { this._sql = value; }
		}
		public string SQL1
		{
			get { return this._sql1; }
			set { this._sql1 = value; }
		}
		public string SQL2
		{
			get { return this._sql2; }
			set { this._sql2 = value; }
		}
		public string SQL3
		{
			get { return this._sql3; }
			set { this._sql3 = value; }
		}
		public string SQL4
		{
			get { return this._sql4; }
			set { this._sql4 = value; }
		}
		public string SQL5
		{
			get { return this._sql5; }
			set { this._sql5 = value; }
		}
	}
}
