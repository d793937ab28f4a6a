/*
 * Holds one display template: name, description, SQL fragments for select, where, order by and
 * join, HTML and XML template text, group, key count, sort index, main table and an advanced flag.
 * Strings start empty and DisplayTemplateID starts as a new random Guid, so a fresh instance has
 * no null strings and a unique id until one is assigned.
 */
using System;
using SolraDex.BAP.Util;
namespace SolraDex.Query.Data
{
	public class BAP_QUERY_DISPLAY_TEMPLATE
	{
		private bool isAdvanced;
		private int keyCount;
		private int pIndex;
		/// <summary>
		/// Overwritten when the DAO loads a row. An instance returned for a missing row keeps this
		/// random value.
		/// </summary>
		private Guid displayTemplateID=Guid.NewGuid();
		private string displayTemplateName="";
		private string displayTemplateDesc="";
		private string sqlSelect="";
		private string sqlWhere="";
		private string sqlOrderBy="";
		private string sqlJoin="";
		private string templateHtml="";
		private string templateXML="";
		private string groupId="";
		/// <summary>
		/// Sql_Desc and IsAdvanced are not read by the DAO's row-based lookup, so they keep their
		/// defaults on objects it builds.
		/// </summary>
		private string sql_Desc="";
		private string mainTable="";



		public BAP_QUERY_DISPLAY_TEMPLATE()
		{}
		
					

		public System.Guid DisplayTemplateID
		{
			get { return displayTemplateID; }
			set { displayTemplateID = value; }
		}
		public string DisplayTemplateName
		{
			get { return displayTemplateName; }
			set { displayTemplateName = value; }
		}
		public string DisplayTemplateDesc
		{
			get { return displayTemplateDesc; }
			set { displayTemplateDesc = value; }
		}
		public string SqlSelect
		{
			get { return sqlSelect; }
			set { sqlSelect = value; }
		}
		public string SqlWhere
		{
			get { return sqlWhere; }
			set { sqlWhere = value; }
		}
		public string SqlOrderBy
		{
			get { return sqlOrderBy; }
			set { sqlOrderBy = value; }
		}
		public string SqlJoin
		{
			get { return sqlJoin; }
			set { sqlJoin = value; }
		}
		public string TemplateHtml
		{
			get { return templateHtml; }
			set { templateHtml = value; }
		}
		public string TemplateXML
		{
			get { return templateXML; }
			set { templateXML = value; }
		}
		public string GroupId
		{
			get { return groupId; }
			set { groupId = value; }
		}
		public int KeyCount
		{
			get { return keyCount; }
			set { keyCount = value; }
		}
		public int PIndex
		{
			get { return pIndex; }
			set { pIndex = value; }
		}
		public string Sql_Desc
		{
			get { return sql_Desc; }
			set { sql_Desc = value; }
		}
		public string MainTable
		{
			get { return mainTable; }
			set { mainTable = value; }
		}
		public bool IsAdvanced
		{
			get { return isAdvanced; }
			set { isAdvanced = value; }
		}	
		
		
	}
}
