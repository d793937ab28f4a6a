/*
 * Holds one query definition: name, description, URL, type, sort index and the ids of its query
 * template and display template. Only QueryID is a Guid, generated new for each instance.
 * TemplateID, DisplayTemplateID and TypeID are plain strings that default to empty.
 */
using System;
using SolraDex.BAP.Util;
namespace SolraDex.Query.Data
{
	public class BAP_QUERY_QUERYTEMPLATE
	{
		private int pIndex;
		private Guid queryID=Guid.NewGuid();
		private string queryName="";
		private string queryDesc="";
		private string templateID="";
		private string displayTemplateID="";
        private string uRL = "";
		private string typeID="";


		

 
		
	public BAP_QUERY_QUERYTEMPLATE()
		{}


      

		public System.Guid QueryID
		{
			get { return queryID; }
			set { queryID = value; }
		}
		public string QueryName
		{
			get { return queryName; }
			set { queryName = value; }
		}
		public string QueryDesc
		{
			get { return queryDesc; }
			set { queryDesc = value; }
		}
		public string TemplateID
		{
			get { return templateID; }
			set { templateID = value; }
		}
		public string DisplayTemplateID
		{
			get { return displayTemplateID; }
			set { displayTemplateID = value; }
		}
		public string URL
		{
			get { return uRL; }
			set { uRL = value; }
		}
		
		public string TypeID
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
