/*
 * Plain data holder for one field definition: table and field codes, display name, type and
 * length, code group, constraint settings, defaults, and a set of integer flags. Every property
 * reads and writes its own backing field without checks. The integer fields start at 0, and the
 * string fields start as "", except tblCpt, which starts as null. The only behaviour is
 * Gets_InfsetDefine, which loads the table-set definition for the current TblCod through a new
 * s_InfsetDefineDAO.
 */
namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// 字段定义表
	/// </summary>
	public class s_FieldsDefine
	{
		/// <summary>
		/// 字段长度
		/// </summary>
		private int fieldLength;
		/// <summary>
		/// 展现宽度像素
		/// </summary>
		private int displayWidth;
		/// <summary>
		/// 是否是主码
		/// </summary>
		private int isPrim;
		/// <summary>
		/// 是否编码
		/// </summary>
		private int isHaveCode;
		/// <summary>
		/// 是否必填
		/// </summary>
		private int isMust;
		/// <summary>
		/// 是否密文
		/// </summary>
		private int isPass;
		/// <summary>
		/// 已使用总数
		/// </summary>
		private int useCnt;
		/// <summary>
		/// 是否启用
		/// </summary>
		private int userFntEnable;
		/// <summary>
		/// 是否可编辑
		/// </summary>
		private int editEnable;
		/// <summary>
		/// 是否可查询
		/// </summary>
		private int qryEnable;
		/// <summary>
		/// 是否只读
		/// </summary>
		private int readOnly;
		/// <summary>
		/// 是否设置缺省值
		/// </summary>
		private int userDefault;
		/// <summary>
		/// 是否可删除
		/// </summary>
		private int isCanDel;
		/// <summary>
		/// 信息项表中文
		/// </summary>
		private string tblCpt;

		/// <summary>
		/// 信息项表编码
		/// </summary>
		private string tblCod="";

		/// <summary>
		/// 信息项字段编码
		/// </summary>
		private string fldCod="";
		/// <summary>
		/// 码表组
		/// </summary>
		private string dmGrp="";
		/// <summary>
		/// 字段显示名称
		/// </summary>
		private string fldCpt="";
		/// <summary>
		/// 字段类型
		/// </summary>
		private string fldTyp="";
		/// <summary>
		/// 字段描述
		/// </summary>
		private string fieldDsc="";
		/// <summary>
		/// 约束类型
		/// </summary>
		private string cdtType="";
		/// <summary>
		/// 约束参数1
		/// </summary>
		private string cdtVal1="";
		/// <summary>
		/// 约束参数2
		/// </summary>
		private string cdtVal2="";
		/// <summary>
		/// 出错提示
		/// </summary>
		private string cdtErrInf="";
		/// <summary>
		/// 用户自定义规则
		/// </summary>
		private string userFnt="";
		/// <summary>
		/// 缺省值
		/// </summary>
		private string defaultValue="";
		/// <summary>
		/// 缺省码
		/// </summary>
		private string defaultCode="";

		/// <summary>
		/// 构造方法
		/// </summary>
		public s_FieldsDefine()
		{
		}
		/// <summary>
		/// 信息项表编码
		/// </summary>
		public string TblCod
		{
			// TblCod is the key Gets_InfsetDefine looks up, so it must be set before that call.
			get
			{
				return this.tblCod;
			}
			set
			{
				this.tblCod = value;
			}
		}

		/// <summary>
		/// 信息项字段编码
		/// </summary>
		public string FldCod
		{
			set{fldCod=value;}
			get{return fldCod;}
		}

		/// <summary>
		/// 码表组
		/// </summary>
		public string DmGrp
		{
			// An empty DmGrp is the same value BAP_QUERY_TEMPLATEDESC tests to decide whether a
			// field's values are plain text or code-table codes.
			set{dmGrp=value;}
			get{return dmGrp;}
		}

		/// <summary>
		/// 字段显示名称
		/// </summary>
		public string FldCpt
		{
			set{fldCpt=value;}
			get{return fldCpt;}
		}

		/// <summary>
		/// 字段类型
		/// </summary>
		public string FldTyp
		{
			set{fldTyp=value;}
			get{return fldTyp;}
		}

		/// <summary>
		/// 字段长度
		/// </summary>
		public int FieldLength
		{
			// Stored as given; no check ties it to FldTyp or to the column's actual size.
			set{fieldLength=value;}
			get{return fieldLength;}
		}

		/// <summary>
		/// 字段描述
		/// </summary>
		public string FieldDsc
		{
			set{fieldDsc=value;}
			get{return fieldDsc;}
		}

		/// <summary>
		/// 展现宽度像素
		/// </summary>
		public int DisplayWidth
		{
			set{displayWidth=value;}
			get{return displayWidth;}
		}

		/// <summary>
		/// 是否是主码
		/// </summary>
		public int IsPrim
		{
			// This and the other is/enable properties are plain ints that start at 0. The setter
			// accepts any integer, not only 0 and 1.
			set{isPrim=value;}
			get{return isPrim;}
		}

		/// <summary>
		/// 是否编码
		/// </summary>
		public int IsHaveCode
		{
			set{isHaveCode=value;}
			get{return isHaveCode;}
		}

		/// <summary>
		/// 是否必填
		/// </summary>
		public int IsMust
		{
			set{isMust=value;}
			get{return isMust;}
		}

		/// <summary>
		/// 是否密文
		/// </summary>
		public int IsPass
		{
			set{isPass=value;}
			get{return isPass;}
		}

		/// <summary>
		/// 约束类型
		/// </summary>
		public string CdtType
		{
			// CdtType, CdtVal1, CdtVal2 and CdtErrInf are stored and returned as set; no
			// validation in this class reads them.
			set{cdtType=value;}
			get{return cdtType;}
		}

		/// <summary>
		/// 约束参数1
		/// </summary>
		public string CdtVal1
		{
			set{cdtVal1=value;}
			get{return cdtVal1;}
		}

		/// <summary>
		/// 约束参数2
		/// </summary>
		public string CdtVal2
		{
			set{cdtVal2=value;}
			get{return cdtVal2;}
		}

		/// <summary>
		/// 出错提示
		/// </summary>
		public string CdtErrInf
		{
			set{cdtErrInf=value;}
			get{return cdtErrInf;}
		}

		/// <summary>
		/// 已使用总数
		/// </summary>
		public int UseCnt
		{
			set{useCnt=value;}
			get{return useCnt;}
		}

		/// <summary>
		/// 用户自定义规则
		/// </summary>
		public string UserFnt
		{
			set{userFnt=value;}
			get{return userFnt;}
		}

		/// <summary>
		/// 是否启用
		/// </summary>
		public int UserFntEnable
		{
			set{userFntEnable=value;}
			get{return userFntEnable;}
		}

		/// <summary>
		/// 是否可编辑
		/// </summary>
		public int EditEnable
		{
			set{editEnable=value;}
			get{return editEnable;}
		}

		/// <summary>
		/// 是否可查询
		/// </summary>
		public int QryEnable
		{
			set{qryEnable=value;}
			get{return qryEnable;}
		}

		/// <summary>
		/// 是否只读
		/// </summary>
		public int ReadOnly
		{
			set{readOnly=value;}
			get{return readOnly;}
		}

		/// <summary>
		/// 是否设置缺省值
		/// </summary>
		public int UserDefault
		{
			set{userDefault=value;}
			get{return userDefault;}
		}

		/// <summary>
		/// 缺省值
		/// </summary>
		public string DefaultValue
		{
			// DefaultValue and DefaultCode are independent strings; setting one does not change
			// the other or UserDefault.
			set{defaultValue=value;}
			get{return defaultValue;}
		}

		/// <summary>
		/// 缺省码
		/// </summary>
		public string DefaultCode
		{
			set{defaultCode=value;}
			get{return defaultCode;}
		}

		/// <summary>
		/// 是否可删除
		/// </summary>
		public int IsCanDel
		{
			set{isCanDel=value;}
			get{return isCanDel;}
		}

		/// <summary>
		/// 信息项表中文
		/// </summary>
		public string TblCpt
		{
			// Unlike the other strings, tblCpt starts as null, so callers reading it before it is
			// set get null rather than "".
			set{tblCpt=value;}
			get{return tblCpt;}
		}
        /// <summary>
        /// 获取表集定义
        /// </summary>
        /// <returns></returns>
        public s_InfsetDefine Gets_InfsetDefine()
        {
            // A new DAO is created on every call and nothing is cached, so each call queries
            // again.
            s_InfsetDefineDAO dao = new s_InfsetDefineDAO();
            // Whatever the DAO returns for the current TblCod is handed straight back to the
            // caller.
            return dao.Gets_InfsetDefine(this.TblCod);
        }
	}
}
