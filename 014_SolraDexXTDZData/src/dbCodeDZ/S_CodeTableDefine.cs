/*
 * Holds one code table's metadata as plain get/set properties over private fields, with no
 * validation or derived values.
 */
namespace SolraDex.XTDZ.Data.dbCodeDZ
{
	/// <summary>
	///  代码表元数据
	/// </summary>
	public class S_CodeTableDefine
	{
		/// <summary>
		/// The string fields start as null and the int fields as 0 until they are assigned.
		/// </summary>
		private string  _dmgrp;
		private string  _bzcodgrp;
		private string  _codtbldsc;
		private int _levelnum;
		/// <summary>
		/// Stored as given; nothing here parses or checks the format shown on HIBERARCHY.
		/// </summary>
		private string  _hiberarchy;
		private int _attribute;
		/// <summary>
		/// Stored independently of DMGS and LEVELNUM; this class does not relate them.
		/// </summary>
		private int _dmcodelength;
		private int _dmgs;
		/// <summary>
		/// Leaves every field at its default; values arrive through the setters.
		/// </summary>
		public S_CodeTableDefine()
		{
		}	
			
		/// <summary>
		/// 代码组编号
		/// </summary>
		public string DMGRP
		{
			get { return _dmgrp; }
			set { _dmgrp = value; }
		}	
			
		/// <summary>
		/// 编制码代码组编号
		/// </summary>
		public string BZCODGRP
		{
			get { return _bzcodgrp; }
			set { _bzcodgrp = value; }
		}	
			
		/// <summary>
		/// 代码表描述
		/// </summary>
		public string CODTBLDSC
		{
			get { return _codtbldsc; }
			set { _codtbldsc = value; }
		}	
			
		/// <summary>
		/// 层数
		/// </summary>
		public int LEVELNUM
		{
			get { return _levelnum; }
			set { _levelnum = value; }
		}	
			
		/// <summary>
		/// A层级编码：
		///A1：01-02-03-05-09-11-11.01
		///A3：010203,020205,030209
		///B层级编码：
		///B1：01-01-01-02-01-03-01-00-01-01.01
		///B3：010101,010102,010103
		///有无层级编码
		/// </summary>
		public string HIBERARCHY
		{
			get { return _hiberarchy; }
			set { _hiberarchy = value; }
		}	
			
		/// <summary>
		/// 属性
		/// </summary>
		public int ATTRIBUTE
		{
			get { return _attribute; }
			set { _attribute = value; }
		}	
			
		/// <summary>
		/// 代码长度
		/// </summary>
		public int DMCODELENGTH
		{
			get { return _dmcodelength; }
			set { _dmcodelength = value; }
		}	
			
		/// <summary>
		/// 定义代码编码时的倍数（多少个数倍）
		/// </summary>
		public int DMGS
		{
			get { return _dmgs; }
			set { _dmgs = value; }
		}	
	}
}
