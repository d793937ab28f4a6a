using System;

namespace SolraDex.BAP.Util
{
	/// <summary>
	/// BindItem 绑定类
	/// </summary>
	public class BindItem
	{
		private string table;
		private string field;
		private int order;
		private string marker;
		/// <summary>
		/// Each item gets a new Guid unless Id is assigned, and BindData keys its map on this Id.
		/// </summary>
		private Guid id = Guid.NewGuid();
		/// <summary>
		/// 构建 BindItem
		/// </summary>
		/// <param name="table">表</param>
		/// <param name="field">字段</param>
		public BindItem(string table, string field)
		{
			this.table = table;
			this.field = field;
		}
		/// <summary>
		/// 构建BindItem
		/// </summary>
		/// <param name="table">表</param>
		/// <param name="field">字段</param>
		/// <param name="marker">标识</param>
		public BindItem(string table, string field, string marker)
		{
			this.table = table;
			this.field = field;
			this.marker = marker;
		}
		/// <summary>
		/// 编号
		/// </summary>
		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// 表名
		/// </summary>
		public string Table
		{
			get { return table; }
			set { table = value; }
		}
		/// <summary>
		/// 字段
		/// </summary>
		public string Field
		{
			get { return field; }
			set { field = value; }
		}

		/// <summary>
		/// 记录顺序
		/// </summary>
		public int Order
		{
			get
			{
				return order;
			}
			set { order = value; }
		}
		/// <summary>
		/// 记录的标识
		/// </summary>
		public string Marker
		{
			get { return marker; }
			set { marker = value; }
		}
	}
}
