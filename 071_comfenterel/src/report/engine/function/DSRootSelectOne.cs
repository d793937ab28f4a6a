/*
 * Picks one record of a data set for a cell. calculate selects a row from the root group rather
 * than the current group and makes it the data set's current row. It then calculates the value
 * expression and stores that value on the row.
 */
using com.fenterel.report;
using com.fenterel.report.dataset;
using com.fenterel.report.engine;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// 从根组中选择一行数据集记录返回。
	/// <title>select_one(myvalue,filter)</title>
	/// <outline>dataset</outline>
	/// <syntax>select_one(expression,filter)</syntax>
	/// <para>
	/// <function-label>select_one</function-label>函数从数据集中挑出一行记录，
	/// <function-parameter>filter</function-parameter>参数用来筛选数据集中的记录，与
	/// <function-ref>filter</function-ref>函数不同的是，虽然<function-label>select_one</function-label>函数
	/// 返回的是一个布尔型的值，但是<function-parameter>filter</function-parameter>
	/// 参数中可以出现布尔表达式；极像SQL中的where子句。<function-parameter>filter</function-parameter>可以
	/// 没有，如果没有，那么返回的是数据集的第一行记录。<function-parameter>expression</function-parameter>是
	/// 非布尔型表达式，求出记录中的值之后，将值赋给<function-parameter>expression</function-parameter>所代表
	/// 的单元格。比如有一个数据集，其中包含两个字段，一个是学生名name，一个是成绩grade，数据集以rs为名字。
	/// 如果我们想要记录的日期从数据集中取出的情况下，该记录的姓名是"张三"，成绩是90，可以在单元格A1
	/// 中输入：<function-example>select_one( !date(data(rs,grade)) , data(rs,name)=="张三" && data(rs,grade)==90" </function-example>
	/// 循环执行过程中，将该记录的date赋给A1单元格。
	/// </para>
	/// </summary>
	public class DSRootSelectOne : DSFunction
	{
		
		/// <summary>
		/// 指示是否是扩展函数
		/// </summary>
		/// <returns>是否是扩展函数</returns>
		protected internal override bool Extended
		{
			get
			{
				return true;
			}
			
		}
		
		public DSRootSelectOne() : base()
		{
		}
		
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("select_one函数参数列表为空");
			}
			
			com.fenterel.report.engine.Expression val_exp, bool_exp;
			com.fenterel.report.engine.Expression val_exp_Chk;
			val_exp_Chk = ((com.fenterel.report.engine.Expression) paramList[0]);
			val_exp = val_exp_Chk;
			bool_exp = null;
			if (paramList.Count > 1)
			{
				bool_exp = ((com.fenterel.report.engine.Expression) paramList[1]);
			}
			
			// RootGroup means the selection is not limited to the group the caller is currently
			// in. A missing second argument passes a null filter to select1.
			Group group = ds.RootGroup;
			
			Row row = group.select1(bool_exp);
			// The row is made current before the value expression is calculated, so that
			// calculation runs while this row is ds.CurrentRow.
			ds.CurrentRow = row;
			row.setValue(val_exp.calculate());
			// Returns the row itself rather than the value; the value is what setValue stored on
			// it.
			return row;
		}

	} //public class DSRootSelectOne
}
