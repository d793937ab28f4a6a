/*
 * Holds one region of a report template. REGION_ID gets a new GUID per instance, the position and
 * name strings start empty, and TEMPLATE_ID must be set by the caller to tie the region to its
 * template.
 */
namespace SolraDex.Report.Data
{
	using System;

	/// <summary>
	/// BAP_REPORT_TEMPLATE_DEFINE.
	/// </summary>
	public class BAP_REPORT_TEMPLATE_DEFINE
	{
		private Guid rEGION_ID=Guid.NewGuid();

	    /// <summary>
		/// REGION_ID
		/// </summary>
		public Guid REGION_ID
		{
			get{ return rEGION_ID; }
			set{ rEGION_ID = value; }
		}
		private string rEGION_POS_TYPE="";

	    /// <summary>
		/// REGION_POS_TYPE
		/// </summary>
		public string REGION_POS_TYPE
		{
			get{ return rEGION_POS_TYPE; }
			set{ rEGION_POS_TYPE = value; }
		}
		private string rEGION_POS_DEFINE="";

	    /// <summary>
		/// REGION_POS_DEFINE
		/// </summary>
		public string REGION_POS_DEFINE
		{
			get{ return rEGION_POS_DEFINE; }
			set{ rEGION_POS_DEFINE = value; }
		}
		/// <summary>
		/// REGION_NAME is the value that the DAO's lookup by position compares against.
		/// </summary>
		private string Region_name="";
		public string REGION_NAME
		{
			get{return Region_name;}
			set{Region_name=value;}
		}
		/// <summary>
		/// Not initialised here; the caller must assign it before the region is saved.
		/// </summary>
		private Guid tEMPLATE_ID;

	    /// <summary>
		/// TEMPLATE_ID
		/// </summary>
		public Guid TEMPLATE_ID
		{
			get{ return tEMPLATE_ID; }
			set{ tEMPLATE_ID = value; }
		}
	}
}
