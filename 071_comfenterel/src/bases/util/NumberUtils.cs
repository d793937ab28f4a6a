/*
 * Static helpers for boxed numeric values. isNumber decides whether an object counts as a number,
 * and format applies a .NET numeric format string to such a value. Only nine types count: the
 * signed and unsigned 16-, 32- and 64-bit integers plus Decimal, Single and Double; Byte, SByte
 * and Char do not.
 */
using System;

namespace com.fenterel.bases.util {
	
	///<summary>用来处理数学表达式的工具类
	///</summary>
	public class NumberUtils {

    /// <summary>
    /// Each is-test matches one exact boxed type, so a null argument returns false.
    /// </summary>
    public static bool isNumber(Object AObject) {
            return ((AObject is System.Int16) || (AObject is System.UInt16)|| (AObject is System.Int32)
                    || (AObject is System.UInt32) || (AObject is System.Int64)|| (AObject is System.UInt64) 
                    || (AObject is Decimal)|| (AObject is System.Single)|| (AObject is System.Double));
	}
    
    /// <summary>
    /// The value is unboxed to its own type so that type's ToString(format) applies; for example,
    /// 3.14159 with "0.00" gives "3.14" under a culture that uses a dot separator. Any other object
    /// ignores format and uses plain ToString, and a null obj throws NullReferenceException there.
    /// </summary>
    public static string format(object obj, string format) {
            if (obj is System.Double)
                return ((double)obj).ToString(format);
            else if (obj is System.Int32)
                return ((int)obj).ToString(format);
            else if (obj is System.UInt32)
                return ((uint)obj).ToString(format);
            else if (obj is System.Int64)
                return ((long)obj).ToString(format);
            else if (obj is ulong)
                return ((System.UInt64)obj).ToString(format);
            else if (obj is System.Single)
                return ((System.Single)obj).ToString(format);
            else if (obj is System.Decimal)
                return ((System.Decimal)obj).ToString(format);
            else if (obj is System.Int16)
                return ((Int16)obj).ToString(format);
            else if (obj is System.UInt16)
                return ((System.UInt16)obj).ToString(format);
            else return obj.ToString();
    }
	}
}
