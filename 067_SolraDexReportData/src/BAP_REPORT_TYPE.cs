/*
 * Holds one report type code row. Each property reads and writes a private field. A new instance
 * gets a fresh CODE_ID, empty strings for CODE_NAME, CODE_VALUE, DESC, TYPE and EXT, and zero for
 * PARENT_ID and PINDEX, so a saved object carries these defaults for anything the caller leaves
 * unset.
 */
namespace SolraDex.Report.Data
{
	using System;

	/// <summary>
	/// BAP_REPORT_TYPE.
	/// </summary>
	public class BAP_REPORT_TYPE
	{
		private Guid cODE_ID=Guid.NewGuid();

	    /// <summary>
		/// CODE_ID
		/// </summary>
		public Guid CODE_ID
		{
			get{ return cODE_ID; }
			set{ cODE_ID = value; }
		}
		private string cODE_NAME="";

	    /// <summary>
		/// CODE_NAME
		/// </summary>
		public string CODE_NAME
		{
			get{ return cODE_NAME; }
			set{ cODE_NAME = value; }
		}
		private string cODE_VALUE="";

	    /// <summary>
		/// CODE_VALUE
		/// </summary>
		public string CODE_VALUE
		{
			get{ return cODE_VALUE; }
			set{ cODE_VALUE = value; }
		}
		/// <summary>
		/// An int, unlike the Guid key CODE_ID; defaults to 0.
		/// </summary>
		private int pARENT_ID;

	    /// <summary>
		/// PARENT_ID
		/// </summary>
		public int PARENT_ID
		{
			get{ return pARENT_ID; }
			set{ pARENT_ID = value; }
		}
		/// <summary>
		/// Defaults to 0 when not set.
		/// </summary>
		private int pINDEX;

	    /// <summary>
		/// PINDEX
		/// </summary>
		public int PINDEX
		{
			get{ return pINDEX; }
			set{ pINDEX = value; }
		}
		private string dESC="";

	    /// <summary>
		/// DESC
		/// </summary>
		public string DESC
		{
			get{ return dESC; }
			set{ dESC = value; }
		}
		private string tYPE="";

	    /// <summary>
		/// TYPE
		/// </summary>
		public string TYPE
		{
			get{ return tYPE; }
			set{ tYPE = value; }
		}
		private string eXT="";

	    /// <summary>
		/// EXT
		/// </summary>
		public string EXT
		{
			get{ return eXT; }
			set{ eXT = value; }
		}
	}
}
