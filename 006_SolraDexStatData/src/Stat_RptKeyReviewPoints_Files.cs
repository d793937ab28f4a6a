/*
 * Holds a file record: a Guid key assigned to a new value per instance, a file name starting as an
 * empty string, and a FileCellData byte array that stays null until set.
 */
using System;
using System.Data.Sql;
using System.Web;
using System.Web.Security;


namespace SolraDex.Stat.Data {    
    public class Stat_RptKeyReviewPoints_Files{
		private System.Guid fileId = System.Guid.NewGuid();
		private string fileName = "";
        private byte[] fileCellData;
		public Stat_RptKeyReviewPoints_Files(){
		
		}
		public Guid FileId {
			get { return this.fileId;}
			set { this.fileId = value;}
		}
		public string FileName {
			get { return this.fileName;}
			set { this.fileName = value;}
		}
		public byte[] FileCellData {
			get { return this.fileCellData;}
			set { this.fileCellData = value;}
		}
    }
}
