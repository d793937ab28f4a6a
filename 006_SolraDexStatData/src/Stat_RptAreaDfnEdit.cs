/*
 * Entity mapped by Stat_RptAreaDfnEditDAO, made of one Guid key plus a caption and nine integer
 * properties that are simple get/set pairs. The constructor leaves every integer at 0 and the
 * caption null. The key is assigned a new Guid in each instance, so objects are distinct before
 * they are saved. Update and save calls pass these objects in and return the same instance.
 */
using System;
using System.Data.Sql;
using System.Web;
using System.Web.Security;


namespace SolraDex.Stat.Data {    
    public class Stat_RptAreaDfnEdit{
		private System.Guid tid = System.Guid.NewGuid();
		public Stat_RptAreaDfnEdit(){
		
		}
		public Guid Tid {
			get { return this.tid;}
			set { this.tid = value;}
		}
		private int relRid;
		public int RelRid {
			get { return this.relRid;}
			set { this.relRid = value;}
		}
		private string caption;
		public string Caption {
			get { return this.caption;}
			set { this.caption = value;}
		}
		private int shId;
		public int ShId {
			get { return this.shId;}
			set { this.shId = value;}
		}
		private int absRow;
		public int AbsRow {
			get { return this.absRow;}
			set { this.absRow = value;}
		}
		private int absCol;
		public int AbsCol {
			get { return this.absCol;}
			set { this.absCol = value;}
		}
		private int relRow;
		public int RelRow {
			get { return this.relRow;}
			set { this.relRow = value;}
		}
		private int relCol;
		public int RelCol {
			get { return this.relCol;}
			set { this.relCol = value;}
		}
		private int rowNum;
		public int RowNum {
			get { return this.rowNum;}
			set { this.rowNum = value;}
		}
		private int colNum;
		public int ColNum {
			get { return this.colNum;}
			set { this.colNum = value;}
		}
		private int orderId;
		public int OrderId {
			get { return this.orderId;}
			set { this.orderId = value;}
		}
    }
}
