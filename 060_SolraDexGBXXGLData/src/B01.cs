/*
 * Holds one unit record as a plain mutable object: every value sits in a private field with a
 * default and is read and written through a matching property with no checks, conversion or side
 * effects, so any validation has to happen in the code that fills or reads it.
 */
using System;
namespace SolraDex.GBXXGL.Data
{
	/// <summary>
	/// B01:B01
	/// </summary>
	public class B01
	{
		/// <summary>
		/// The constructor sets nothing itself; every field starts from its initializer, so string
		/// values begin as empty strings, the two DateTime values as the moment of construction,
		/// and the int values as 0.
		/// </summary>
		public B01()
		{}
		#region Model
		/// <summary>
		/// String fields start as the empty string, so a freshly built object returns "" rather
		/// than null from every string property until a caller assigns null explicitly, which the
		/// setters accept without complaint.
		/// </summary>
		private string b00="";
		private string b0101A="";
		private string b0101B="";
		private string b0104="";
		private string b0107="";
		private string b0111="";
		private string b0114="";
		private string b0117="";
		private string b0121="";
		private string b0124="";
		private string b0127="";
		private string b0131="";
		private string b0134="";
		private string b0137="";
		private string b0141="";
		private string b0144A="";
		private string b0144B="";
		private string b0147="";
		private string b0151A="";
		private string b0151B="";
		private string b0154A="";
		private string b0154B="";
		private string b0157A="";
		private string b0157B="";
		private string b0161="";
		/// <summary>
		/// Defaults to the local clock time when the object is created rather than to
		/// DateTime.MinValue, so an unset date cannot be told apart from a real one recorded at
		/// that instant, and two objects built moments apart carry different defaults.
		/// </summary>
		private DateTime b0164=DateTime.Now;
		private string b0167="";
		private string b0171A="";
		private string b0171B="";
		private string b0174="";
		private string b0177="";
		/// <summary>
		/// Gets the same construction-time default as b0164, but DateTime.Now is evaluated
		/// separately for each initializer, so the two dates may differ by a few ticks even when
		/// neither is ever set.
		/// </summary>
		private DateTime b0181=DateTime.Now;
		private string b0184="";
		private string b0187A="";
		private string b0187B="";
		private string b0188A="";
		private string b0188B="";
		private string b0190="";
		/// <summary>
		/// The four int fields have no initializer and start at 0, so an unset position or order
		/// value reads the same as an explicit 0.
		/// </summary>
		private int b0191;
		private int b0192;
		private int b0193;
		private int b0194;
		private string b0195="";
		private string b0196="";
		/// <summary>
		/// The fields from here down default to "" or 0 like the rest and carry nothing beyond
		/// storage.
		/// </summary>
		private string b01PY="";
		private string t0100="";
		private string t0100A="";
		private string t0157B="";
		private string b01P01="";
		private int cP0188;
		private int cP89;
		private string bJJXB0101="";
		/// <summary>
		/// The string properties store whatever they are given, including null or text of any
		/// length; no trimming or length check is applied, so limits enforced elsewhere do not hold
		/// here.
		/// </summary>
		public string B00
		{
			set{ b00=value;}
			get{return b00;}
		}
		/// <summary>
		/// 机构简称
		/// </summary>
		public string B0101A
		{
			set{ b0101A=value;}
			get{return b0101A;}
		}
		/// <summary>
		/// 机构名称
		/// </summary>
		public string B0101B
		{
			set{ b0101B=value;}
			get{return b0101B;}
		}
		/// <summary>
		/// 机构曾用名
		/// </summary>
		public string B0104
		{
			set{ b0104=value;}
			get{return b0104;}
		}
		/// <summary>
		/// 机构代码
		/// </summary>
		public string B0107
		{
			set{ b0107=value;}
			get{return b0107;}
		}
		/// <summary>
		/// 机构信用代码
		/// </summary>
		public string B0111
		{
			set{ b0111=value;}
			get{return b0111;}
		}
		/// <summary>
		/// 机构电子代码
		/// </summary>
		public string B0114
		{
			set{ b0114=value;}
			get{return b0114;}
		}
		/// <summary>
		/// 机构层级
		/// </summary>
		public string B0117
		{
			set{ b0117=value;}
			get{return b0117;}
		}
		/// <summary>
		/// 属性一民政单位标识码
		/// </summary>
		public string B0121
		{
			set{ b0121=value;}
			get{return b0121;}
		}
		/// <summary>
		/// 属性二部署程度
		/// </summary>
		public string B0124
		{
			set{ b0124=value;}
			get{return b0124;}
		}
		/// <summary>
		/// 属性三部门类别
		/// </summary>
		public string B0127
		{
			set{ b0127=value;}
			get{return b0127;}
		}
		/// <summary>
		/// 属性四单位性质
		/// </summary>
		public string B0131
		{
			set{ b0131=value;}
			get{return b0131;}
		}
		/// <summary>
		/// 经费来源
		/// </summary>
		public string B0134
		{
			set{ b0134=value;}
			get{return b0134;}
		}
		/// <summary>
		/// 是否参公
		/// </summary>
		public string B0137
		{
			set{ b0137=value;}
			get{return b0137;}
		}
		/// <summary>
		/// 是否选调生任职单位
		/// </summary>
		public string B0141
		{
			set{ b0141=value;}
			get{return b0141;}
		}
		/// <summary>
		///   上级机构简称
		/// </summary>
		public string B0144A
		{
			set{ b0144A=value;}
			get{return b0144A;}
		}
		/// <summary>
		///   上级机构名称
		/// </summary>
		public string B0144B
		{
			set{ b0144B=value;}
			get{return b0144B;}
		}
		/// <summary>
		/// 主管部门代码
		/// </summary>
		public string B0147
		{
			set{ b0147=value;}
			get{return b0147;}
		}
		/// <summary>
		///   主管部门简称
		/// </summary>
		public string B0151A
		{
			set{ b0151A=value;}
			get{return b0151A;}
		}
		/// <summary>
		///   主管部门名称
		/// </summary>
		public string B0151B
		{
			set{ b0151B=value;}
			get{return b0151B;}
		}
		/// <summary>
		///   管理机构代码
		/// </summary>
		public string B0154A
		{
			set{ b0154A=value;}
			get{return b0154A;}
		}
		/// <summary>
		///   管理机构名称
		/// </summary>
		public string B0154B
		{
			set{ b0154B=value;}
			get{return b0154B;}
		}
		/// <summary>
		///   隶属机构简称
		/// </summary>
		public string B0157A
		{
			set{ b0157A=value;}
			get{return b0157A;}
		}
		/// <summary>
		///   隶属机构名称
		/// </summary>
		public string B0157B
		{
			set{ b0157B=value;}
			get{return b0157B;}
		}
		/// <summary>
		/// 有下级机构
		/// </summary>
		public string B0161
		{
			set{ b0161=value;}
			get{return b0161;}
		}
		/// <summary>
		/// 批准成立日期
		/// </summary>
		public DateTime B0164
		{
			// Setting this replaces the construction-time default; nothing records whether a real
			// date was ever assigned.
			set{ b0164=value;}
			get{return b0164;}
		}
		/// <summary>
		/// 批准机关代码
		/// </summary>
		public string B0167
		{
			set{ b0167=value;}
			get{return b0167;}
		}
		/// <summary>
		///   批准机关简称
		/// </summary>
		public string B0171A
		{
			set{ b0171A=value;}
			get{return b0171A;}
		}
		/// <summary>
		///   批准机关名称
		/// </summary>
		public string B0171B
		{
			set{ b0171B=value;}
			get{return b0171B;}
		}
		/// <summary>
		/// 批准文号
		/// </summary>
		public string B0174
		{
			set{ b0174=value;}
			get{return b0174;}
		}
		/// <summary>
		/// 法人代表代码
		/// </summary>
		public string B0177
		{
			set{ b0177=value;}
			get{return b0177;}
		}
		/// <summary>
		/// 地址生效日期
		/// </summary>
		public DateTime B0181
		{
			set{ b0181=value;}
			get{return b0181;}
		}
		/// <summary>
		/// 邮政编码
		/// </summary>
		public string B0184
		{
			set{ b0184=value;}
			get{return b0184;}
		}
		/// <summary>
		///   电话区号
		/// </summary>
		public string B0187A
		{
			set{ b0187A=value;}
			get{return b0187A;}
		}
		/// <summary>
		///   电话号码
		/// </summary>
		public string B0187B
		{
			set{ b0187B=value;}
			get{return b0187B;}
		}
		/// <summary>
		///   传真区码
		/// </summary>
		public string B0188A
		{
			set{ b0188A=value;}
			get{return b0188A;}
		}
		/// <summary>
		///   传真号码
		/// </summary>
		public string B0188B
		{
			set{ b0188B=value;}
			get{return b0188B;}
		}
		/// <summary>
		/// 电子邮箱
		/// </summary>
		public string B0190
		{
			set{ b0190=value;}
			get{return b0190;}
		}
		/// <summary>
		/// 机构序号
		/// </summary>
		public int B0191
		{
			// The int setters accept any value, including negatives, with no range check.
			set{ b0191=value;}
			get{return b0191;}
		}
		/// <summary>
		/// 同级序号1
		/// </summary>
		public int B0192
		{
			set{ b0192=value;}
			get{return b0192;}
		}
		/// <summary>
		/// 同级序号2
		/// </summary>
		public int B0193
		{
			set{ b0193=value;}
			get{return b0193;}
		}
		/// <summary>
		/// 排序码
		/// </summary>
		public int B0194
		{
			set{ b0194=value;}
			get{return b0194;}
		}
		/// <summary>
		/// 父节点
		/// </summary>
		public string B0195
		{
			// B0195 and B0196 are independent strings; nothing here keeps them consistent with
			// each other or with B00, so changing one leaves the others as they were.
			set{ b0195=value;}
			get{return b0195;}
		}
		/// <summary>
		/// 树路径
		/// </summary>
		public string B0196
		{
			set{ b0196=value;}
			get{return b0196;}
		}
		public string B01PY
		{
			set{ b01PY=value;}
			get{return b01PY;}
		}
		public string T0100
		{
			set{ t0100=value;}
			get{return t0100;}
		}
		public string T0100A
		{
			set{ t0100A=value;}
			get{return t0100A;}
		}
		public string T0157B
		{
			set{ t0157B=value;}
			get{return t0157B;}
		}
		public string B01P01
		{
			set{ b01P01=value;}
			get{return b01P01;}
		}
		/// <summary>
		/// CP0188 and CP89 are ints defaulting to 0; nothing in this class links them to B0188A or
		/// B0188B.
		/// </summary>
		public int CP0188
		{
			set{ cP0188=value;}
			get{return cP0188;}
		}
		public int CP89
		{
			set{ cP89=value;}
			get{return cP89;}
		}

        /// <summary>
        /// 机构简码
        /// </summary>
        public string BJJXB0101
        {
            // Assigns without validation like every setter in the class; a null assigned here is
            // returned as null.
            set { bJJXB0101 = value; }
            get { return bJJXB0101; }
        }
		#endregion Model

	}
}
