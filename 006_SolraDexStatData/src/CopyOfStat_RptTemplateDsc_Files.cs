/*
 * Holds a file id, a file name and a byte buffer. Each new instance gets a fresh Guid, an empty
 * name, and FileDocData preallocated as a zero-filled 1,048,576-byte array that the setter
 * replaces.
 */
using System;
using System.Data.Sql;
using System.Web;
using System.Web.Security;


namespace SolraDex.Stat.Data {    
    public class CopyOfStat_RptTemplateDsc_Files{
		private System.Guid fileId = System.Guid.NewGuid();
		private string fileName = "";
		private byte[] fileDocData = new byte[1024* 1024];
		public CopyOfStat_RptTemplateDsc_Files(){
		
		}
		public Guid FileId {
			get { return this.fileId;}
			set { this.fileId = value;}
		}
		public string FileName {
			get { return this.fileName;}
			set { this.fileName = value;}
		}
		public byte[] FileDocData {
			get { return this.fileDocData;}
			set { this.fileDocData = value;}
		}
    }
}
