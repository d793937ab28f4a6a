/*
 * A plain record of code-table values: string codes and labels, an Attribute byte, a NodeID Guid,
 * a YesPrv flag, an InpFrq count and an IsCanUse flag. No property validates or derives anything.
 * A new instance holds null strings, zero numbers, Guid.Empty and false flags, so callers must
 * fill every field they read. It matches JB03 member for member except for the type of YesPrv.
 */
using System;

namespace SolraDex.User.Data
{
	/// <summary>
	/// BAP_GWYSJZD_ETC 的摘要说明。
	/// </summary>
	public class JB01
	{
		#region Attributes.
		private string _DmCpt;
		private string _DmLevCod;
		private string _InpAbr;
		/// <summary>
		/// The byte type limits Attribute to 0–255, so an int source such as 300 needs an explicit
		/// cast, which keeps only the low 8 bits (300 becomes 44).
		/// </summary>
		private byte _Attribute;
		private string _DmAbr2;
		private string _DmHnd;
		private string _DmAbr1;
		private string _Dmcod;
		private string _DmGrp;
		private System.Guid _NodeID;
		/// <summary>
		/// YesPrv is a bool here, while JB03 stores it as a byte.
		/// </summary>
		private bool _YesPrv;
		/// <summary>
		/// InpFrq starts at 0 until set.
		/// </summary>
		private int _InpFrq;
		private bool _IsCanUse;		
		#endregion
		#region Constructors.
		public JB01()
		{
		}
		#endregion

		#region Properties.
		public string DmCpt
		{
			get{return _DmCpt;}
			set{_DmCpt=value;}
		}
        
		public string DmLevCod
		{
			get{return _DmLevCod;}
			set{_DmLevCod=value;}
		}
        
		public string InpAbr
		{
			get{return _InpAbr;}
			set{_InpAbr=value;}
		}
        
		public byte Attribute
		{
			get{return _Attribute;}
			set{_Attribute=value;}
		}
        
		public string DmAbr2
		{
			get{return _DmAbr2;}
			set{_DmAbr2=value;}
		}
        
		public string DmHnd
		{
			get{return _DmHnd;}
			set{_DmHnd=value;}
		}
        
		public string DmAbr1
		{
			get{return _DmAbr1;}
			set{_DmAbr1=value;}
		}
        
		public string Dmcod
		{
			get{return _Dmcod;}
			set{_Dmcod=value;}
		}
        
		public string DmGrp
		{
			get{return _DmGrp;}
			set{_DmGrp=value;}
		}

		public System.Guid NodeID
		{
			get{return _NodeID;}
			set{_NodeID=value;}
		}
		
		public bool YesPrv
		{
			get{return _YesPrv;}
			set{_YesPrv=value;}
		}
		
		public int InpFrq
		{
			get{return _InpFrq;}
			set{_InpFrq=value;}
		}
		public bool IsCanUse
		{
			get{return _IsCanUse;}
			set{_IsCanUse=value;}
		}
        	#endregion
	}
}
