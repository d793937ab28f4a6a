/*
 * Entity pairing a template key with two strings, FieldXml and ParaXml, that both start empty;
 * TemplateID starts as a fresh Guid for each new instance.
 */
using System;
using System.Data.SqlClient;
using NHibernate;

namespace SolraDex.Query.Data
{
	public class BAP_QUERY_TEMPLATE_XML
	{
		private Guid   templateID=Guid.NewGuid();
	
		/// <summary>
		/// TemplateID
		/// </summary>
		public Guid TemplateID
		{
			set{  templateID=value; }
			get{ return templateID;}
		}
		private string fieldXml="";
		/// <summary>
		/// FieldXml
		/// </summary>
		public string FieldXml
		{
			set{  fieldXml=value; }
			get{ return fieldXml;}
		}
		private string paraXml="";
		/// <summary>
		/// ParaXml
		/// </summary>
		public string ParaXml
		{
			set{  paraXml=value; }
			get{ return paraXml;}
		}

	} 
}
