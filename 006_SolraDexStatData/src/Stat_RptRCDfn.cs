/*
 * Entity holding one row/column definition. It has a Guid key, integer coordinates and flags, and
 * string pieces of query text, all exposed as plain get/set properties. Nothing is initialised in
 * the constructor. The key starts as the default Guid, the integers as 0, and the strings as null,
 * so callers must fill every value they rely on before saving. Stat_RptRCDfnDAO returns these
 * objects in lists filtered on a single key.
 */
using System;
using System.Data.Sql;
using System.Web;
using System.Web.Security;
namespace SolraDex.Stat.Data {    
	public class Stat_RptRCDfn{
		private System.Guid _tid;
		private int _relrid;
		private int _rowid;
		private int _colid;
		private string _joinstr;
		private string _cdtstr;
		private string _sqldesc;
		private string _crtcdt;
		private int _othercdt;
		private int _sqltyp;
		private string _fldtjfnt;
		private string _fldtjfntdsc;
		private int _joinid;
		private int _issql;
		public Stat_RptRCDfn()
		{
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
		public string JOINSTR
		{
			get { return this._joinstr; }
			set { this._joinstr = value; }
		}
		public string CDTSTR
		{
			get { return this._cdtstr; }
			set { this._cdtstr = value; }
		}
		public string SQLDESC
		{
			get { return this._sqldesc; }
			set { this._sqldesc = value; }
		}
		public string CRTCDT
		{
			get { return this._crtcdt; }
			set { this._crtcdt = value; }
		}
		public int OTHERCDT
		{
			get { return this._othercdt; }
			set { this._othercdt = value; }
		}
		public int SQLTYP
		{
			get { return this._sqltyp; }
			set { this._sqltyp = value; }
		}
		public string FLDTJFNT
		{
			get { return this._fldtjfnt; }
			set { this._fldtjfnt = value; }
		}
		public string FLDTJFNTDSC
		{
			get { return this._fldtjfntdsc; }
			set { this._fldtjfntdsc = value; }
		}
		public int JOINID
		{
			get { return this._joinid; }
			set { this._joinid = value; }
		}
		public int ISSQL
		{
			get { return this._issql; }
			set { this._issql = value; }
		}
	}
}
