/*
 * Data object for a stored report file: a Guid key, a file name and three optional byte payloads,
 * exposed as read-write properties with no checks.
 */
using System;
using System.Data.SqlClient ;
using NHibernate ;
using NHibernate.Cfg ;

namespace SolraDex.Stat.Data
{
	/// <summary>
	/// Stat_RptCatalog_Files ,VO class
	/// 
	/// </summary>
	public class Stat_RptCatalog_Files
	{
		/// <summary>
		/// Each new instance gets a fresh Guid. The name starts as an empty string, and the three
		/// byte arrays stay null until set.
		/// </summary>
		private Guid fileId =Guid.NewGuid ();
		private String fileName="" ;
		private Byte[] fileExcelData;
		private Byte[] fileCellData;
		private Byte[] fileOtherData;

		public Stat_RptCatalog_Files()
		{
		}

		public Guid FileId
		{
			get { return fileId; }
			set { fileId=value; }
		}

		public String FileName
		{
			get { return fileName; }
			set { fileName=value; }
		}

		public Byte[] FileExcelData
		{
			get { return fileExcelData; }
			set { fileExcelData=value; }
		}

		public Byte[] FileCellData
		{
			get { return fileCellData; }
			set { fileCellData=value; }
		}

		public Byte[] FileOtherData
		{
			get { return fileOtherData; }
			set { fileOtherData=value; }
		}
	}
}
