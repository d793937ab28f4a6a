/*
 * Holds one query parameter: display and parameter names, description, type, default value,
 * code-table settings and an XML enumeration. It links to its owning template both as TemplateID
 * and as a ParentBAP_QUERY_TEMPLATE reference. Strings default to empty and ParaID to a new random
 * Guid, the key that BAP_QUERY_PARAMETERDAO uses to find and delete single parameters.
 */
using System;
using SolraDex.BAP.Util;
namespace SolraDex.Query.Data
{
	public class BAP_QUERY_PARAMETER
	{
		private int pIndex;
		private Guid paraID=Guid.NewGuid();
		private Guid templateID;
		private string cName="";
		private string paraName="";
		private string paraDesc="";
		private string paraType="";
		private string defaultValue="";
		private string codeTableName="";
		private string codeType="";
        private string codeEnumXML = "";
		/// <summary>
		/// Assigning this reference leaves TemplateID unchanged, and the DAO's by-template queries
		/// filter on TemplateID.
		/// </summary>
		private BAP_QUERY_TEMPLATE parentBAP_QUERY_TEMPLATE;

       


		public BAP_QUERY_PARAMETER()
		{}
		
					

		public System.Guid ParaID
		{
			get { return paraID; }
			set { paraID = value; }
		}
		public int PIndex
		{
			get { return pIndex; }
			set { pIndex = value; }
		}
		public string CName
		{
			get { return cName; }
			set { cName = value; }
		}
		public string ParaName
		{
			get { return paraName; }
			set { paraName = value; }
		}
		public string ParaDesc
		{
			get { return paraDesc; }
			set { paraDesc = value; }
		}
		public string ParaType
		{
			get { return paraType; }
			set { paraType = value; }
		}
		public string DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
		public string CodeTableName
		{
			get { return codeTableName; }
			set { codeTableName = value; }
		}
		public string CodeType
		{
			get { return codeType; }
			set { codeType = value; }
		}

        public string CodeEnumXML
        {
            get { return codeEnumXML; }
            set { codeEnumXML = value; }
        }
		public System.Guid TemplateID
		{
			get { return templateID; }
			set { templateID = value; }
		}
		public BAP_QUERY_TEMPLATE ParentBAP_QUERY_TEMPLATE
		{
			get { return parentBAP_QUERY_TEMPLATE; }
			set { parentBAP_QUERY_TEMPLATE = value; }
		}
		
	}
}
