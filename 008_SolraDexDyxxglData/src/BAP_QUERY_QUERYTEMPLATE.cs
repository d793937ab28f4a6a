/*
 * Holds one saved query: a name and description, the ids of its query template and display
 * template kept as strings, a URL, a type id and an order index.
 */
using System;
namespace SolraDex.Dyxxgl.Data
{

	/// <summary>

	/// class table [BAP_QUERY_QUERYTEMPLATE]

	/// </summary>

	public class BAP_QUERY_QUERYTEMPLATE
	{
		private int pIndex;
		
		/// <summary>
		/// Starts as a fresh Guid. TemplateID and DisplayTemplateID below start empty and hold
		/// their ids as text rather than as Guid values.
		/// </summary>
		private Guid queryID = Guid.NewGuid();

		private String queryName = "";
			
		private String queryDesc = "";
			
		private String templateID = "";
			
		private String displayTemplateID = "";
			
		private String uRL = "";
		private String typeID = "";
			
		
		public BAP_QUERY_QUERYTEMPLATE()
		{
		}
		
		public Guid QueryID
			{
				get { return queryID; }
				set { queryID = value; }
			}

		public String QueryName
			{
				get { return queryName; }
				set { queryName = value; }
			}
			
		public String QueryDesc
			{
				get { return queryDesc; }
				set { queryDesc = value; }
			}
			
		public String TemplateID
			{
				get { return templateID; }
				set { templateID = value; }
			}
			
		public String DisplayTemplateID
			{
				get { return displayTemplateID; }
				set { displayTemplateID = value; }
			}
			
		public String URL
			{
				get { return uRL; }
				set { uRL = value; }
			}
		public String TypeID
		{
			get { return typeID; }
			set { typeID = value; }
		}

			
		public int PIndex
		{
			get { return pIndex; }
			set { pIndex = value; }
		}
			
	
	}
}
