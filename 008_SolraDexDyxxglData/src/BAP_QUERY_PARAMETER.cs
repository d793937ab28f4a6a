/*
 * Holds one query parameter: its order index, names and description, type, default value and
 * code-table settings. It also records the template it belongs to, both as a Guid and as a
 * BAP_QUERY_TEMPLATE reference. Strings start empty and the key starts as a fresh Guid.
 */
using System;
namespace SolraDex.Dyxxgl.Data
{

	/// <summary>

	/// class table [BAP_QUERY_PARAMETER]

	/// </summary>

	public class BAP_QUERY_PARAMETER
	{
		private Guid paraID = Guid.NewGuid();
			
		private int pIndex;
		
		private String cName = "";
			
		private String paraName = "";
			
		private String paraDesc = "";
			
		private String paraType = "";
			
		private String defaultValue = "";
			
		private String codeTableName = "";
			
		private String codeType = "";
			
		private String codeEnumXML = "";
			
		/// <summary>
		/// Stays Guid.Empty until set. It is stored separately from ParentBAP_QUERY_TEMPLATE, so
		/// setting one does not change the other.
		/// </summary>
		private Guid templateID;
			
		/// <summary>
		/// Null until a caller assigns it.
		/// </summary>
		private BAP_QUERY_TEMPLATE parentBAP_QUERY_TEMPLATE;
		
		public BAP_QUERY_PARAMETER()
		{
		}
		
		public Guid ParaID
			{
				get { return paraID; }
				set { paraID = value; }
			}
			
		public int PIndex
			{
				get { return pIndex; }
				set { pIndex = value; }
			}
			
		public String CName
			{
				get { return cName; }
				set { cName = value; }
			}
			
		public String ParaName
			{
				get { return paraName; }
				set { paraName = value; }
			}
		public String ParaDesc
			{
				get { return paraDesc; }
				set { paraDesc = value; }
			}
			
		public String ParaType
			{
				get { return paraType; }
				set { paraType = value; }
			}
			
		public String DefaultValue
			{
				get { return defaultValue; }
				set { defaultValue = value; }
			}
			
		public String CodeTableName
			{
				get { return codeTableName; }
				set { codeTableName = value; }
			}
			
		public String CodeType
			{
				get { return codeType; }
				set { codeType = value; }
			}
		
		public String CodeEnumXML
			{
				get { return codeEnumXML; }
				set { codeEnumXML = value; }
			}

		public Guid TemplateID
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
