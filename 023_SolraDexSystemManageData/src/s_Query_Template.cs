namespace SolraDex.SystemManage.Data
{
	using System;


	/// <summary>
	/// Plain data holder for one row of BAP_QUERY_TEMPLATE; every property is a bare field wrapper
	/// with no validation, so nulls and empty strings pass through unchanged.
	/// </summary>
	public class s_Query_Template
	{
		public s_Query_Template()
		{
		}

///		<summary>
/// ParamHtml 参数条件 (BAP_QUERY_TEMPLATE.PARAMHTML)
///		</summary>
		private string _ParamHtml;
		public string ParamHtml
		{
			set{ _ParamHtml=value;}
			get{return _ParamHtml;}
		}
///		<summary>
/// TemplateSQL 查询语句 (BAP_QUERY_TEMPLATE.TEMPLATESQL)
///		</summary>
		private string _TemplateSQL;
		/// <summary>
		/// Holds SQL text as stored; nothing here escapes or checks it, so whoever runs it must
		/// treat it as a raw statement.
		/// </summary>
		public string TemplateSQL
		{
			set{ _TemplateSQL=value;}
			get{return _TemplateSQL;}
		}
///		<summary>
/// IsAdvanced 是否高级 (BAP_QUERY_TEMPLATE.ISADVANCED)
///		</summary>
		private bool _IsAdvanced;
		/// <summary>
		/// A bool here, while BAP_QUERY_TEMPLATE in PointResource keeps the same column as a
		/// string, so moving values between the two classes needs a conversion.
		/// </summary>
		public bool IsAdvanced
		{
			set{ _IsAdvanced=value;}
			get{return _IsAdvanced;}
		}
///		<summary>
/// TemplateID 模板ID (BAP_QUERY_TEMPLATE.TEMPLATEID)
///		</summary>
		private Guid _TemplateID;
		/// <summary>
		/// Guid fields default to Guid.Empty when never set, so an unsaved template carries an
		/// all-zero key rather than null.
		/// </summary>
		public Guid TemplateID
		{
			set{ _TemplateID=value;}
			get{return _TemplateID;}
		}
///		<summary>
/// Porder 排序 (BAP_QUERY_TEMPLATE.PORDER)
///		</summary>
		private int _Porder;
		public int Porder
		{
			set{ _Porder=value;}
			get{return _Porder;}
		}
///		<summary>
/// GroupId 分组ID (BAP_QUERY_TEMPLATE.GROUPID)
///		</summary>
		private string _GroupId;
		/// <summary>
		/// GroupId is a string here but GroupID in s_Query_Template_Group_R is a Guid; comparing
		/// the two needs a parse or ToString.
		/// </summary>
		public string GroupId
		{
			set{ _GroupId=value;}
			get{return _GroupId;}
		}
///		<summary>
/// WhereSQL 查询条件 (BAP_QUERY_TEMPLATE.WHERESQL)
///		</summary>
		private string _WhereSQL;
		public string WhereSQL
		{
			set{ _WhereSQL=value;}
			get{return _WhereSQL;}
		}
///		<summary>
/// NodeID 节点ID (BAP_QUERY_TEMPLATE.NODEID)
///		</summary>
		private Guid _NodeID;
		public Guid NodeID
		{
			set{ _NodeID=value;}
			get{return _NodeID;}
		}
///		<summary>
/// MainTable 表名 (BAP_QUERY_TEMPLATE.MAINTABLE)
///		</summary>
		private string _MainTable;
		public string MainTable
		{
			set{ _MainTable=value;}
			get{return _MainTable;}
		}
///		<summary>
/// Template_Desc 备注 (BAP_QUERY_TEMPLATE.TEMPLATE_DESC)
///		</summary>
		private string _Template_Desc;
		public string Template_Desc
		{
			set{ _Template_Desc=value;}
			get{return _Template_Desc;}
		}
///		<summary>
/// TemplateName 模板名称 (BAP_QUERY_TEMPLATE.TEMPLATENAME)
///		</summary>
		private string _TemplateName;
		public string TemplateName
		{
			set{ _TemplateName=value;}
			get{return _TemplateName;}
		}
///		<summary>
/// JoinSQL 用于高级条件查询(联接表,视图等语句) (BAP_QUERY_TEMPLATE.JOINSQL)
///		</summary>
		private string _JoinSQL;
		/// <summary>
		/// Used only for advanced queries, per the column note, so it matters when IsAdvanced is
		/// true.
		/// </summary>
		public string JoinSQL
		{
			set{ _JoinSQL=value;}
			get{return _JoinSQL;}
		}
///		<summary>
/// MainField 主键字段名 (BAP_QUERY_TEMPLATE.MAINFIELD)
///		</summary>
		private string _MainField;
		public string MainField
		{
			set{ _MainField=value;}
			get{return _MainField;}
		}
///		<summary>
/// TypeID 模板类型 (BAP_QUERY_TEMPLATE.TYPEID)
///		</summary>
		private Guid _TypeID;
		public Guid TypeID
		{
			set{ _TypeID=value;}
			get{return _TypeID;}
		}
///		<summary>
/// Isflag 模板自动生成 (BAP_QUERY_TEMPLATE.ISFLAG)
///		</summary>
		private string _Isflag;
		/// <summary>
		/// Kept as a string, not a bool, so callers compare against whatever text the column
		/// stores.
		/// </summary>
		public string Isflag
		{
			set{ _Isflag=value;}
			get{return _Isflag;}
		}
	}
}
