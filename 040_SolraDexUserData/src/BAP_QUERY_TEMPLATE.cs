/*
 * Holds one query template record as plain get/set properties with no logic. It stores the id,
 * name, description, type, node, group and ordering index, the template SQL with its join and
 * where parts, the main table and field, the parameter HTML and an advanced flag. Every field
 * keeps its type default (null, Guid.Empty, 0 or false) until set.
 */
using System;

namespace SolraDex.User.Data
{
    public class BAP_QUERY_TEMPLATE
    {
        
		
        
        private string _ParamHtml;
		private string _TemplateSQL;
		private bool _IsAdvanced;
		private Guid _TemplateID;
		private int _PIndex;
		/// <summary>
		/// GroupId is a string, while the other ids here are Guid values.
		/// </summary>
		private string _GroupId;
		private string _WhereSQL;
		private Guid _NodeID;
		private string _MainTable;
		private string _Template_Desc;
		private string _TemplateName;
		private string _JoinSQL;
		private string _MainField;
		private Guid _TypeID;

		public string ParamHtml { 
			 get{return _ParamHtml;}
			set{ _ParamHtml = value;}
		}
		public string TemplateSQL { 
			 get{return _TemplateSQL;}
			set{ _TemplateSQL = value;}
		}
		public bool IsAdvanced { 
			 get{return _IsAdvanced;}
			set{ _IsAdvanced = value;}
		}
		public Guid TemplateID { 
			 get{return _TemplateID;}
			set{ _TemplateID = value;}
		}
		public int PIndex { 
			 get{return _PIndex;}
			set{ _PIndex = value;}
		}
		public string GroupId { 
			 get{return _GroupId;}
			set{ _GroupId = value;}
		}
		public string WhereSQL { 
			 get{return _WhereSQL;}
			set{ _WhereSQL = value;}
		}
		public Guid NodeID { 
			 get{return _NodeID;}
			set{ _NodeID = value;}
		}
		public string MainTable { 
			 get{return _MainTable;}
			set{ _MainTable = value;}
		}
		public string Template_Desc { 
			 get{return _Template_Desc;}
			set{ _Template_Desc = value;}
		}
		public string TemplateName { 
			 get{return _TemplateName;}
			set{ _TemplateName = value;}
		}
		public string JoinSQL { 
			 get{return _JoinSQL;}
			set{ _JoinSQL = value;}
		}
		public string MainField { 
			 get{return _MainField;}
			set{ _MainField = value;}
		}
		public Guid TypeID { 
			 get{return _TypeID;}
			set{ _TypeID = value;}
		}

    }
}
