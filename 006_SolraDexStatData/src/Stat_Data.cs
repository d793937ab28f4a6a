/*
 * Plain data holders for permission flags and a report check condition, with no logic of their
 * own. RightNode and Right carry the same error text and permission flags, and Right adds
 * canTuoguan. The two types are unrelated, so code moving values between them has to copy each
 * property. Every flag is false and every string null until a caller sets it.
 */
using NHibernate;
using NHibernate.Cfg ;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Data
{
	/// <summary>
	/// RightNode 的摘要说明。
	/// </summary>
	public class RightNode
	{
		public RightNode()
		{
		}

		/// <summary>
		/// Nothing here derives these flags; they hold whatever the caller last assigned.
		/// </summary>
		private string m_err ; // 错误
		private bool m_canInspect ;  // 可否复核
		private bool m_canRetrieve ;  // 可否收回
		private bool m_canCancel ;  // 可否撤消
		private bool m_isHiber ; // 可否激活
		private bool m_hasRight;  // 是否有权限查看-父表格中是否有该节点（包括分表）
		private bool m_canCheck;  // 是否有检验权限
		private bool m_canSubmit; // 是否有呈报权限
		private bool m_addUnit;   // 是否增加单位
		private bool m_canChexiao; // 是否有撤销审批权限

		public string err
		{
			get{ return m_err ;}
			set{ m_err=value ;}
		}
		public bool canInspect
		{
			get{ return m_canInspect ;}
			set{ m_canInspect=value ;}
		}
		public bool canRetrieve
		{
			get{ return m_canRetrieve ;}
			set{ m_canRetrieve=value ;}
		}
		public bool canCancel
		{
			get{ return m_canCancel ;}
			set{ m_canCancel=value ;}
		}
		public bool isHiber
		{
			get{ return m_isHiber ;}
			set{ m_isHiber=value ;}
		}
		public bool hasRight
		{
			get{ return m_hasRight ;}
			set{ m_hasRight=value ;}
		}
		/// <summary>
		/// The property is named hasCheck but reads and writes m_canCheck, the check-permission
		/// flag.
		/// </summary>
		public bool hasCheck
		{
			get{ return m_canCheck ;}
			set{ m_canCheck=value ;}
		}
		public bool canSubmit
		{
			get{ return m_canSubmit ;}
			set{ m_canSubmit=value ;}
		}
		public bool AddUnit
		{
			get{ return m_addUnit ;}
			set{ m_addUnit=value ;}
		}
		public bool canChexiao
		{
			get{ return m_canChexiao ;}
			set{ m_canChexiao=value ;}
		}
	}

	/// <summary>
	/// Right 的摘要说明。该类与RightNode的区别：新增加canTuoguan属性。
	/// </summary>
	public class Right
	{
		public Right()
		{
		}

		private string m_err ; // 错误
		private bool m_canInspect ;  // 可否复核
		private bool m_canRetrieve ;  // 可否收回
		private bool m_canCancel ;  // 可否撤消
		private bool m_isHiber ; // 可否激活
		private bool m_hasRight;  // 是否有权限查看-父表格中是否有该节点（包括分表）
		private bool m_canCheck;  // 是否有检验权限
		private bool m_canSubmit; // 是否有呈报权限
		private bool m_addUnit;   // 是否增加单位
		private bool m_canChexiao; // 是否有撤销审批权限
		/// <summary>
		/// This is the one field Right has beyond RightNode, and it is false unless set.
		/// </summary>
		private bool m_canTuoguan; // 待扩展的托管权限

		public string err
		{
			get{ return m_err ;}
			set{ m_err=value ;}
		}
		public bool canInspect
		{
			get{ return m_canInspect ;}
			set{ m_canInspect=value ;}
		}
		public bool canRetrieve
		{
			get{ return m_canRetrieve ;}
			set{ m_canRetrieve=value ;}
		}
		public bool canCancel
		{
			get{ return m_canCancel ;}
			set{ m_canCancel=value ;}
		}
		public bool isHiber
		{
			get{ return m_isHiber ;}
			set{ m_isHiber=value ;}
		}
		public bool hasRight
		{
			get{ return m_hasRight ;}
			set{ m_hasRight=value ;}
		}
		/// <summary>
		/// As in RightNode, hasCheck is the public name for m_canCheck.
		/// </summary>
		public bool hasCheck
		{
			get{ return m_canCheck ;}
			set{ m_canCheck=value ;}
		}
		public bool canSubmit
		{
			get{ return m_canSubmit ;}
			set{ m_canSubmit=value ;}
		}
		public bool AddUnit
		{
			get{ return m_addUnit ;}
			set{ m_addUnit=value ;}
		}
		public bool canChexiao
		{
			get{ return m_canChexiao ;}
			set{ m_canChexiao=value ;}
		}
		public bool canTuoguan
		{
			get{ return m_canTuoguan ;}
			set{ m_canTuoguan=value ;}
		}
	}


	/// <summary>
	/// RptCheckCondition 的摘要说明。
	/// </summary>
	public class RptCheckCdt
	{
		public RptCheckCdt()
		{
		}

		/// <summary>
		/// checkType and checkScope default to 0 and the two strings to null, and no values are
		/// checked or constrained here.
		/// </summary>
		private int m_checkType ;
		private int m_checkScope ;
		private string m_checkCdt ;
		private string m_checkDsc ;

		public int checkType
		{
			get{ return m_checkType ;}
			set{ m_checkType=value; }
		}
		public int checkScope
		{
			get{ return m_checkScope ;}
			set{ m_checkScope =value;}
		}
		public string checkCdt
		{
			get{ return m_checkCdt ;}
			set{ m_checkCdt=value;}
		}
		public string checkDsc
		{
			get{ return m_checkDsc ;}
			set{ m_checkDsc =value;}
		}
	}
}
