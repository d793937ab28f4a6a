/*
 * Holds one stored file record: a Guid key assigned fresh for each instance, a name that defaults
 * to empty, and three byte-array payloads that stay null until set. Each property reads and writes
 * its field directly, with no checks.
 */
using System;
using NHibernate.Criterion;
namespace SolraDex.Stat.Data{
	public class Stat_RptPostil_Files{
		private System.Guid fileId=System.Guid.NewGuid();
		private string fileName="";
		private byte[] fileExcelData;
		private byte[] fileCellData;
		private byte[] fileOtherData;
		public Stat_RptPostil_Files(){
		}

		public System.Guid FileId{
		  get{return fileId;}
		  set{fileId=value;}
		}
		public string FileName{
		  get{return fileName;}
		  set{fileName=value;}
		}
		public byte[] FileExcelData{
		  get{return fileExcelData;}
		  set{fileExcelData=value;}
		}
		public byte[] FileCellData{
		  get{return fileCellData;}
		  set{fileCellData=value;}
		}
		public byte[] FileOtherData{
		  get{return fileOtherData;}
		  set{fileOtherData=value;}
		}
	}
}
