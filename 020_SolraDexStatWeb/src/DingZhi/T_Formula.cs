/*
 * Holds one upper and lower limit check rule for the formula dialog, as public fields with no
 * behaviour.
 */
using System.Web;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// 报表计算公式 formulaDialog.vm  
	/// </summary>
	public class T_Formula
	{
		public int typeid; // 检查规则类型
		public bool H;		//上限检查
		public int HNum;    //上限数值
		public bool HCmp;    //上限数值类型
		public bool L;		//下限检查
		public int LNum;    //下限数值
		public bool LCmp;   //下限数值类型
		public T_Formula()
		{ 
		}
	}
}
