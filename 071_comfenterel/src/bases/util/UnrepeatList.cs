/*
 * An ArrayList whose Add skips a value already present (by Contains) and returns that value's
 * existing index instead.
 */
using System;

namespace com.fenterel.bases.util
{
	
	/// <summary> Class UnrepeatList 
	/// 
	/// </summary>
	public class UnrepeatList:System.Collections.ArrayList
	{
		public override int Add(System.Object value)
		{
			if (base.Contains(value))
				return base.IndexOf(value);
			else
				return base.Add(value);
		}
	}
}
