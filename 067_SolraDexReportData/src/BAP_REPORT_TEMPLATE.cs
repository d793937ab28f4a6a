/*
 * Holds one report template row, with each property reading and writing a private field. A new
 * instance already has a fresh TEMPLATE_ID and a CDATE of its construction time, with empty
 * strings for NAME and FILE_PATH, so it can be saved without setting a key.
 */
namespace SolraDex.Report.Data
{
	using System;

	/// <summary>
	/// BAP_REPORT_TEMPLATE.
	/// </summary>
	public class BAP_REPORT_TEMPLATE
	{
		private Guid tEMPLATE_ID=Guid.NewGuid();

	    /// <summary>
		/// TEMPLATE_ID
		/// </summary>
		public Guid TEMPLATE_ID
		{
			get{ return tEMPLATE_ID; }
			set{ tEMPLATE_ID = value; }
		}
		private Guid code_id;

	    /// <summary>
		/// code_id
		/// </summary>
		public Guid CODE_ID
		{
			get{ return code_id; }
			set{ code_id = value; }
		}
		private string nAME="";

	    /// <summary>
		/// NAME
		/// </summary>
		public string NAME
		{
			get{ return nAME; }
			set{ nAME = value; }
		}
		private string fILE_PATH="";

	    /// <summary>
		/// FILE_PATH
		/// </summary>
		public string FILE_PATH
		{
			get{ return fILE_PATH; }
			set{ fILE_PATH = value; }
		}
		private int cUSER;

	    /// <summary>
		/// CUSER
		/// </summary>
		public int CUSER
		{
			get{ return cUSER; }
			set{ cUSER = value; }
		}
		/// <summary>
		/// Local time at construction, not at save; a save keeps it unless the caller changes it.
		/// </summary>
		private DateTime cDATE=DateTime.Now;

	    /// <summary>
		/// CDATE
		/// </summary>
		public DateTime CDATE
		{
			get{ return cDATE; }
			set{ cDATE = value; }
		}

	}
}
