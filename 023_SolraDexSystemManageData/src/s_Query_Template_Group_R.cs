namespace SolraDex.SystemManage.Data
{
	using System;


	/// <summary>
	/// Link row tying a query template to a group; RID identifies the link itself, not either side.
	/// </summary>
	public class s_Query_Template_Group_R
	{
		public s_Query_Template_Group_R()
		{
		}

///		<summary>
/// RID 关联ID (BAP_QUERY_TEMPLATE_GROUP_R.RID)
///		</summary>
		private Guid _RID;
		public Guid RID
		{
			set{ _RID=value;}
			get{return _RID;}
		}
///		<summary>
/// GroupID 组件ID (BAP_QUERY_TEMPLATE_GROUP_R.GROUPID)
///		</summary>
		private Guid _GroupID;
		public Guid GroupID
		{
			set{ _GroupID=value;}
			get{return _GroupID;}
		}
///		<summary>
/// QueryTemplateID 查询模板ID (BAP_QUERY_TEMPLATE_GROUP_R.QUERYTEMPLATEID)
///		</summary>
		private Guid _QueryTemplateID;
		/// <summary>
		/// Unset Guids read as Guid.Empty, so an incomplete link still looks like it has keys.
		/// </summary>
		public Guid QueryTemplateID
		{
			set{ _QueryTemplateID=value;}
			get{return _QueryTemplateID;}
		}
	}
}
