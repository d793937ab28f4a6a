/*
 * Entity linking a query template to one display template, with a flag marking the default pairing
 * and references to both parent objects.
 */
using System;
using NHibernate;
namespace SolraDex.Query.Data
{ 
	#region BAP_QUERY_TEMPLATE_RELATION类
	///<summary>
	///BAP_QUERY_TEMPLATE_RELATION实体类
	///</summary>
	public class BAP_QUERY_TEMPLATE_RELATION
	{
		#region BAP_QUERY_TEMPLATE_RELATION例程变量
		/// <summary>
		/// Each new link gets a fresh key, so it can be saved without assigning one.
		/// </summary>
		private Guid relationID=Guid.NewGuid();
		private Guid templateID;
		private Guid displayTemplateID;
		/// <summary>
		/// GetDefaultDisplayTemplateID in the DAO selects the link whose IsDefault column is 1 for
		/// a template.
		/// </summary>
		private bool isDefault;

		/// <summary>
		/// These parent objects are held alongside the plain TemplateID and DisplayTemplateID
		/// values, and nothing in this class keeps the two in step.
		/// </summary>
		private BAP_QUERY_TEMPLATE parentBAP_QUERY_TEMPLATE;
		private BAP_QUERY_DISPLAY_TEMPLATE parentBAP_QUERY_DISPLAY_TEMPLATE;
		#endregion
		#region BAP_QUERY_TEMPLATE_RELATION构造函数
		public BAP_QUERY_TEMPLATE_RELATION(){
		}
		#endregion

		#region BAP_QUERY_TEMPLATE_RELATION属性定义
		/// <summary>
		/// RelationID
		/// </summary>
		public Guid RelationID
		{
			set{  relationID=value; }
			get{ return relationID;}
		}
		
		/// <summary>
		/// TemplateID
		/// </summary>
		public Guid TemplateID
		{
			set{  templateID=value; }
			get{ return templateID;}
		}
		
		/// <summary>
		/// DisplayTemplateID
		/// </summary>
		public System.Guid DisplayTemplateID
		{
			set{  displayTemplateID=value; }
			get{ return displayTemplateID;}
		}
		
		/// <summary>
		/// IsDefault
		/// </summary>
		public bool IsDefault
		{
			set{  isDefault=value; }
			get{ return isDefault;}
		}
		public BAP_QUERY_TEMPLATE ParentBAP_QUERY_TEMPLATE
		{
			set { parentBAP_QUERY_TEMPLATE = value; }
			get{ return parentBAP_QUERY_TEMPLATE;}
		}
		public BAP_QUERY_DISPLAY_TEMPLATE ParentBAP_QUERY_DISPLAY_TEMPLATE
		{
			set { parentBAP_QUERY_DISPLAY_TEMPLATE = value; }
			get{ return parentBAP_QUERY_DISPLAY_TEMPLATE;}
		}
		#endregion

	} 
	#endregion
}
