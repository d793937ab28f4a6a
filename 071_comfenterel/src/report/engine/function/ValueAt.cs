/*
 * Implements valueat, which returns the element at a 1-based position of an ArrayList argument.
 */
using System;
using System.Collections;

using com.fenterel.bases.util;
using com.fenterel.report.usermodel;
using com.fenterel.report.usermodel.impl;

namespace com.fenterel.report.engine.function
{

	/// <summary>
	/// valueat 返回集合参数的第n个成员
	/// </summary>
	public class ValueAt:Function
	{
		public ValueAt(): base()
		{
		}

		public override System.Object calculate()
		{
			if (paramList.Count < 2)
			{
				throw new ReportError("valueat函数参数太少");
			}
			Expression exp1 = (Expression) paramList[0];
			Expression exp2 = (Expression) paramList[1];
			System.Object value_Renamed = Variant2.getValue(exp1.calculate());
			System.Object pos = Variant2.getValue(exp2.calculate());
			// n stays -1 unless the position is an Int32, SByte or Int64, so any other type
			// returns null. An Int64 is cast down to int.
			int n = - 1;
			if (pos is System.Int32)
			{
				n = (System.Int32) pos;
			}
			else if (pos is System.SByte)
			{
				n = (System.SByte) pos;
			}
			else if (pos is System.Int64)
			{
				n = (System.Int32) ((System.Int64) pos);
			}
			
			// Positions are 1-based, so n = 1 reads index 0. A value of 0, a negative value, a
			// value beyond Count, or a value that is not an ArrayList gives null.
			if (value_Renamed is ArrayList && n > 0 && n <=((ArrayList) value_Renamed).Count)
			{
				return ((ArrayList) value_Renamed)[n - 1];
			}
			else
				return null;
		}
	}
}
