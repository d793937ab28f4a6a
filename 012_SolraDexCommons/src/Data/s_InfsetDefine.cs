/*
 * Holds one data-set definition as get/set properties, and fetches the group it belongs to through
 * s_GroupDefineDAO, keyed by GrpCod.
 */
using System;


namespace SolraDex.Commons.Data
{
	/// <summary>
	/// s_InfsetDefine 谈判资料集体结构定义表。
	/// </summary>
	public class s_InfsetDefine
	{

		public s_InfsetDefine()
		{
		}

		#region propertiesofs_InfsetDefine
		//资料集体编码
		private String tblCod="";
		public String TblCod
		{
			set{tblCod=value;}
			get{return tblCod;}
		}
		//资料类型编码
		private String grpCod="";
		public String GrpCod
		{
			set{grpCod=value;}
			get{return grpCod;}
		}
		//资料集体描述。
		private String tableDsc="";
		public String TableDsc
		{
			set{tableDsc=value;}
			get{return tableDsc;}
		}
		//为1则是单条类型。
		private int isSingleRecord=0;
		/// <summary>
		/// The flag properties are plain ints; any value, not only 0 or 1, is stored as given.
		/// </summary>
		public int IsSingleRecord
		{
			set{isSingleRecord=value;}
			get{return isSingleRecord;}
		}
		//类型属性
		private int tableProp=0;
		public int TableProp
		{
			set{tableProp=value;}
			get{return tableProp;}
		}
		//0,不使用\n 1,使用
		private int isUseCnt=0;
		public int IsUseCnt
		{
			set{isUseCnt=value;}
			get{return isUseCnt;}
		}
		//0,不能删除\n 1,能够删除
		private int isCanDel=0;
		public int IsCanDel
		{
			set{isCanDel=value;}
			get{return isCanDel;}
		}
		#endregion

		#region 获取资料组信息
		public s_GroupDefine Gets_GroupDefine()
		{
			// A new DAO is created on every call and queried with the current GrpCod, so nothing
			// is cached and a changed GrpCod changes the group returned.
			s_GroupDefineDAO groupDefineDAO = new s_GroupDefineDAO();
			return groupDefineDAO.Gets_GroupDefine(this.GrpCod);
		}
		#endregion

	}
}
