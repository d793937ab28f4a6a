/*
 * Holds one Stat_RptAreaDfn row as plain properties that read and write their backing fields, with
 * no checks or derived values. The DAO classes load, save, update and delete instances of it
 * through NHibernate sessions.
 */
using System;
namespace SolraDex.Stat.Data
{
	/// <summary>
	/// 表Stat_RptAreaDfn实体类
	/// </summary>
	public class Stat_RptAreaDfn
	{
		/// <summary>
		/// Every new instance starts with its own random Guid; the integer fields default to zero
		/// and Caption to null until assigned.
		/// </summary>
		private System.Guid _tid=System.Guid.NewGuid();
		private int _relRid;
		private string _caption;
		private int _shId;
		private int _titleAbsRow;
		private int _titleAbsCol;
		private int _absRow;
		private int _absCol;
		private int _relRow;
		private int _relCol;
		private int _rowNum;
		private int _colNum;
		private int _extendType;
		private int _orderId;
        public System.Guid Tid{
			get{return _tid;}
			set{_tid=value;}
		}
        public int RelRid{
			get{return _relRid;}
			set{_relRid=value;}
		}
        public string Caption{
			get{return _caption;}
			set{_caption=value;}
		}
        public int ShId{
			get{return _shId;}
			set{_shId=value;}
		}
        public int TitleAbsRow{
			get{return _titleAbsRow;}
			set{_titleAbsRow=value;}
		}
        public int TitleAbsCol{
			get{return _titleAbsCol;}
			set{_titleAbsCol=value;}
		}
        public int AbsRow{
			get{return _absRow;}
			set{_absRow=value;}
		}
        public int AbsCol{
			get{return _absCol;}
			set{_absCol=value;}
		}
        public int RelRow{
			get{return _relRow;}
			set{_relRow=value;}
		}
        public int RelCol{
			get{return _relCol;}
			set{_relCol=value;}
		}
        public int RowNum{
			get{return _rowNum;}
			set{_rowNum=value;}
		}
        public int ColNum{
			get{return _colNum;}
			set{_colNum=value;}
		}
        public int ExtendType{
			get{return _extendType;}
			set{_extendType=value;}
		}
        public int OrderId{
			get{return _orderId;}
			set{_orderId=value;}
		}
	}
}
