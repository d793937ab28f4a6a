/*
 * Holds one display template record as plain get/set properties with no logic. It stores the
 * select, join, where and order-by SQL fragments, the template and column-filter HTML, the
 * template XML, and its id, name, description, node, group and ordering values.
 * BAP_Query_Display_Template_Group.FunctionChildren creates instances but fills only
 * DisplayTemplateID, DisplayTemplateName and GroupId.
 */
using System;

namespace SolraDex.User.Data
{
    public class BAP_QUERY_DISPLAY_TEMPLATE
    {
		public BAP_QUERY_DISPLAY_TEMPLATE()
		{ 
		} 
    
        private int _PIndex;
		private string _SqlWhere;
		private string _SqlJoin;
		private string _ColumnFilterHtml;
		private string _TemplateHtml;
		private string _SqlSelect;
		private Guid _DisplayTemplateID;
		private string _TemplateXML;
		private string _DisplayTemplateName;
		private Guid _NodeID;
		private string _SqlOrderBy;
		private string _DisplayTemplateDesc;
		/// <summary>
		/// KeyCount is a short, so an int value must be cast explicitly and must lie between -32768
		/// and 32767.
		/// </summary>
		private short  _KeyCount;
		private string _GroupId;

		public int PIndex { 
			 get{return _PIndex;}
			set{ _PIndex = value;}
		}
		public string SqlWhere { 
			 get{return _SqlWhere;}
			set{ _SqlWhere = value;}
		}
		public string SqlJoin { 
			 get{return _SqlJoin;}
			set{ _SqlJoin = value;}
		}
		public string ColumnFilterHtml { 
			 get{return _ColumnFilterHtml;}
			set{ _ColumnFilterHtml = value;}
		}
		public string TemplateHtml { 
			 get{return _TemplateHtml;}
			set{ _TemplateHtml = value;}
		}
		public string SqlSelect { 
			 get{return _SqlSelect;}
			set{ _SqlSelect = value;}
		}
		public Guid DisplayTemplateID { 
			 get{return _DisplayTemplateID;}
			set{ _DisplayTemplateID = value;}
		}
		public string TemplateXML { 
			 get{return _TemplateXML;}
			set{ _TemplateXML = value;}
		}
		public string DisplayTemplateName { 
			 get{return _DisplayTemplateName;}
			set{ _DisplayTemplateName = value;}
		}
		public Guid NodeID { 
			 get{return _NodeID;}
			set{ _NodeID = value;}
		}
		public string SqlOrderBy { 
			 get{return _SqlOrderBy;}
			set{ _SqlOrderBy = value;}
		}
		public string DisplayTemplateDesc { 
			 get{return _DisplayTemplateDesc;}
			set{ _DisplayTemplateDesc = value;}
		}
		public short KeyCount { 
			 get{return _KeyCount;}
			set{ _KeyCount = value;}
		}
		public string GroupId { 
			 get{return _GroupId;}
			set{ _GroupId = value;}
		}
    }
}
