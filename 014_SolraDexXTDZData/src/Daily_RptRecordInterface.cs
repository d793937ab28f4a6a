/*
 * Plain data holder for a record interface entry with an ID, name, description and content. The
 * constructor sets nothing, so ID starts as Guid.Empty and the strings as null until they are
 * assigned.
 */
using System;

namespace SolraDex.XTDZ.Data
{
	public class Daily_RptRecordInterface
	{
		
		public Daily_RptRecordInterface()
		{
		}
		
		private System.Guid _id;
		private string _name;
		private string _desc;
		private string _content;
		
		/// <summary>
		/// 唯一标识
		/// </summary>
		public System.Guid ID
		{
			get { return _id; }
			set { _id = value; }
		}
		/// <summary>
		/// 名称
		/// </summary>
		public string NAME
		{
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// 描述
		/// </summary>
		public string DESC
		{
			get { return _desc; }
			set { _desc = value; }
		}
		/// <summary>
		/// 内容
		/// </summary>
		public string CONTENT
		{
			get { return _content; }
			set { _content = value; }
		}
	}
}
