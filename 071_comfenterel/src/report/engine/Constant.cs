/*
 * Holds a fixed value that calculate and getValue return unchanged, whatever dispValue is. The
 * node counts as Extended only when that value is an IList, and optimize returns the node itself.
 */
using System;
namespace com.fenterel.report.engine
{
	public class Constant:Node, Variable
	{
		override protected internal bool Extended
		{
			get
			{
				if (value_Renamed is System.Collections.IList)
					return true;
				else
					return false;
			}
			
		}
		override public System.String Exp
		{
			get
			{
				return Variant2.getExp(value_Renamed);
			}
			
		}
		protected internal System.Object value_Renamed;
		public Constant(System.Object value_Renamed)
		{
			this.value_Renamed = value_Renamed;
		}
		public override System.Object calculate()
		{
			return value_Renamed;
		}
		public virtual System.Object getValue(bool dispValue)
		{
			return value_Renamed;
		}
		protected internal override Node optimize()
		{
			return this;
		}
	}
}
