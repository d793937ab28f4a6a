/*
 * Holds one function description as get/set properties: id, name, parameter count and types,
 * return type, description and a type flag. Values are stored without checks.
 */
namespace SolraDex.Commons.Data
{using System;
	/// <summary>
	/// classSolraDex.Commons.Data.s_FldFunctioncorrespondings_FldFunction。
	/// </summary>
	public class s_FldFunction
	{
		public s_FldFunction()
		{
		}

		#region propertysofs_FldFunction
		/// <summary>
		/// 函数id
		/// </summary>
		private int id;
		
		/// <summary>
		/// 函数名
		/// </summary>
		private string fntName ="";
		
		/// <summary>
		/// 函数参数个数
		/// </summary>
		private int fntParamNum;
		
		/// <summary>
		/// 函数参数类型(列表，用逗号分隔) (NULL为任意类型 )
		/// </summary>
		private string fntParamTyp ="";
		
		/// <summary>
		/// 函数返回类型
		/// </summary>
		private string fntRetTyp;
		
		/// <summary>
		/// 函数功能描述
		/// </summary>
		private string fntDesc ="";
		
		/// <summary>
		/// 函数类型 0,系统函数 1,用户函数 (默认为0)
		/// </summary>
		private int fntTyp;
		
		public int Id
		{
			get { return id; }
			set { id = value; }
		}
		
		/// <summary>
		/// The count is stored apart from FntParamTyp; nothing here keeps the number of
		/// comma-separated types equal to it.
		/// </summary>
		public int FntParamNum
		{
			get { return fntParamNum; }
			set { fntParamNum = value; }
		}
		
		public int FntTyp
		{
			get { return fntTyp; }
			set { fntTyp = value; }
		}
		
		public string FntName
		{
			get { return fntName; }
			set { fntName = value; }
		}
		
		public string FntParamTyp
		{
			get { return fntParamTyp; }
			set { fntParamTyp = value; }
		}
		
		public string FntDesc
		{
			get { return fntDesc; }
			set { fntDesc = value; }
		}
		
		/// <summary>
		/// Unlike the other string fields, its field has no "" initializer, so this returns null
		/// until set.
		/// </summary>
		public string FntRetTyp
		{
			get { return fntRetTyp; }
			set { fntRetTyp = value; }
		}
		#endregion
	}
}
