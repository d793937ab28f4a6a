/*
 * Holds one display template row: its name and description, SQL fragment texts for select, where,
 * order by and join, HTML and XML template text, a group id, and a main table and field. It also
 * carries two integer settings. Every string starts empty and the key starts as a fresh Guid, so a
 * new instance never holds null until a caller sets one.
 */
using System;
namespace SolraDex.Dyxxgl.Data
{

	/// <summary>

	/// class table [BAP_QUERY_DISPLAY_TEMPLATE]

	/// </summary>

	public class BAP_QUERY_DISPLAY_TEMPLATE
	{
        private int keyCount;
		private int pIndex;
		
		/// <summary>
		/// Each new instance gets its own key at construction, before any save.
		/// </summary>
		private  Guid displayTemplateID = Guid.NewGuid();

		private String displayTemplateName = "";
			
		private String displayTemplateDesc = "";
			
		private String sqlSelect = "";
			
		private String sqlWhere = "";
			
		private String sqlOrderBy = "";
		private String sqlJoin = "";
			
		private String templateHtml = "";
			
		private String templateXML = "";
			
		private String groupId = "";
        private String mtable = "";
        private String mfield = "";  

		public BAP_QUERY_DISPLAY_TEMPLATE()
		{
		}
		
		public Guid DisplayTemplateID
			{
				get { return displayTemplateID; }
				set { displayTemplateID = value; }
			}

		public String DisplayTemplateName
			{
				get { return displayTemplateName; }
				set { displayTemplateName = value; }
			}
			
		public String DisplayTemplateDesc
			{
				get { return displayTemplateDesc; }
				set { displayTemplateDesc = value; }
			}
			
		public String SqlSelect
			{
				get { return sqlSelect; }
				set { sqlSelect = value; }
			}
			
		public String SqlWhere
			{
				get { return sqlWhere; }
				set { sqlWhere = value; }
			}
			
		public String SqlOrderBy
			{
				get { return sqlOrderBy; }
				set { sqlOrderBy = value; }
			}
			
		public String SqlJoin
			{
				get { return sqlJoin; }
				set { sqlJoin = value; }
			}
		
		public String TemplateHtml
			{
				get { return templateHtml; }
				set { templateHtml = value; }
			}
			
		public String TemplateXML
			{
				get { return templateXML; }
				set { templateXML = value; }
			}
			
		public String GroupId
			{
				get { return groupId; }
				set { groupId = value; }
			}

        /// <summary>
        /// Defaults to 0, as does PIndex.
        /// </summary>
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

        /// <summary>
        /// Exposes the mtable field; MainField below exposes mfield.
        /// </summary>
        public String MainTable
        {
            get { return mtable; }
            set { mtable = value; }
        }
        public String MainField
        {
            get { return mfield; }
            set { mfield = value; }
        }
	
	}
}
