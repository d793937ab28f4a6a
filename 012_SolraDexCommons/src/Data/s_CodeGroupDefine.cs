/*
 * Holds one code-group definition (group name, level count, description and attribute) as get/set
 * properties that store values without checks.
 */
namespace SolraDex.Commons.Data
{using System;
	/// <summary>
	/// classSolraDex.Commons.Data.s_CodeGroupDefinecorrespondings_CodeGroupDefine。
	/// </summary>
	public class s_CodeGroupDefine
	{
		public s_CodeGroupDefine()
		{
		}

		#region propertysofs_CodeGroupDefine
		/// <summary>
		/// exprotypeID
		/// </summary>
		private string dmGrp = "";

		/// <summary>
		/// 等级
		/// </summary>
		private int levelNum;

		/// <summary>
		/// 描述
		/// </summary>
		private string codeGroupDsc = "";

		/// <summary>
		/// 属性(bit不为null)
		/// </summary>
		private int attribute;

		/// <summary>
		/// The string fields start as "", so a new object returns "" rather than null until a
		/// setter is given null.
		/// </summary>
		public string DmGrp
		{
			get { return dmGrp; }
			set { dmGrp = value; }
		}

		public int LevelNum
		{
			get { return levelNum; }
			set { levelNum = value; }
		}
		public string CodeGroupDsc
		{
			get { return codeGroupDsc; }
			set { codeGroupDsc = value; }
		}
		public int Attribute
		{
			get { return attribute; }
			set { attribute = value; }
		}
		#endregion
	}
}
