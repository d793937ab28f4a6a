/*
 * Entity for one BAP_S_FieldsDefine row, holding string codes, a Guid type reference and an
 * integer order. Each property only reads or writes its backing field, with no validation.
 */
using System;
using log4net;
using NHibernate;

namespace SolraDex.Query.Data
{
	/// <summary>
	///	用途： BAP_S_FieldsDefine（字段定义信息表）数据对象类;
	/// 过程用途：是对表的作用和用途的描述;* 开发版本号：5.000;
	/// </summary>
	/// <history>
	/// 日期：2011-6-1	定制化源代码生成工具自动生成 v1.0
	/// </history>
	public class BAP_S_FieldsDefine
	{
		#region BAP_S_FieldsDefine of Private Fields
		/// <summary>
		/// Each new instance gets a fresh random Guid, so an object built in code already has an ID
		/// before it is saved.
		/// </summary>
		private System.Guid  iD = System.Guid.NewGuid();
		/// <summary>
		/// The string fields start empty rather than null.
		/// </summary>
		private string  tblCod="";
		private string  fldCod="";
		private string  fldTyp="";
		private string  dmGrp="";
		private string  fldCpt="";
		private string  defaultValue="";
		private string  defaultCode="";
		/// <summary>
		/// Unlike ID, typeId has no initializer and keeps Guid's default value until it is set;
		/// pOrder likewise starts at 0.
		/// </summary>
		private System.Guid  typeId;
		private int  pOrder;
		#endregion
		/// <summary>
		/// ID
		/// </summary>
		public System.Guid  ID
		{
			set{ iD = value; }
			get{ return iD; }
		}

		/// <summary>
		/// TblCod
		/// </summary>
		public string  TblCod
		{
			set{ tblCod = value; }
			get{ return tblCod; }
		}

		/// <summary>
		/// FldCod
		/// </summary>
		public string  FldCod
		{
			set{ fldCod = value; }
			get{ return fldCod; }
		}

		/// <summary>
		/// FldTyp
		/// </summary>
		public string  FldTyp
		{
			set{ fldTyp = value; }
			get{ return fldTyp; }
		}

		/// <summary>
		/// DmGrp
		/// </summary>
		public string  DmGrp
		{
			set{ dmGrp = value; }
			get{ return dmGrp; }
		}

		/// <summary>
		/// FldCpt
		/// </summary>
		public string  FldCpt
		{
			set{ fldCpt = value; }
			get{ return fldCpt; }
		}

		/// <summary>
		/// DefaultValue
		/// </summary>
		public string  DefaultValue
		{
			set{ defaultValue = value; }
			get{ return defaultValue; }
		}

		/// <summary>
		/// DefaultCode
		/// </summary>
		public string  DefaultCode
		{
			set{ defaultCode = value; }
			get{ return defaultCode; }
		}

		/// <summary>
		/// TypeId
		/// </summary>
		public System.Guid  TypeId
		{
			set{ typeId = value; }
			get{ return typeId; }
		}

		/// <summary>
		/// POrder
		/// </summary>
		public int  POrder
		{
			set{ pOrder = value; }
			get{ return pOrder; }
		}

	}
}
