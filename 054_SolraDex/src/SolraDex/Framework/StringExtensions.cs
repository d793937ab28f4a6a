/*
 * Extension methods that treat a string as a list of items joined by a separator, a comma unless
 * another is given. The membership test, sorting, minimum and maximum, first and last item, and
 * duplicate removal all split the text and work on the pieces; where they return a string, they
 * join the pieces back with the same separator. Those splits keep empty pieces, so "a,,b" has
 * three items, while ToArray and ToList drop them. The remaining methods are thin wrappers over
 * framework parsing for booleans, enums, dates, time spans and hexadecimal bytes, plus a WinForms
 * text-width measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace SolraDex.Framework
{
    public static class StringExtensions
    {
        /// <summary>
        /// 根据指定的分割字符判断字符串中是否包含子字符串（01-判断字符串是否含有包含）
        /// </summary>
        /// <param name="p_strToValidateString">需要操作的字符串</param>
        /// <param name="p_strToValidateSubString">字符串中需要判断可能包含的子字符串</param>
        /// <returns>布尔值是否符合条件</returns>
        public static bool Contains(this string p_strToValidateString, string p_strToValidateSubString)
        {
            return Contains(p_strToValidateString, p_strToValidateSubString, ",");
        }

        /// <summary>
        /// 根据指定的分割字符判断字符串中是否包含子字符串（01-判断字符串是否含有包含）
        /// </summary>
        /// <param name="p_strToValidateString">需要操作的字符串</param>
        /// <param name="p_strToValidateSubString">字符串中需要判断可能包含的子字符串</param>
        /// <param name="p_strSplitChar">指定的分割字符</param>
        /// <returns>布尔值是否符合条件</returns>
        public static bool Contains(this string p_strToValidateString, string p_strToValidateSubString, string p_strSplitChar)
        {
            // Only whole items match, using case-sensitive ordinal equality, so "a,bc,d" contains
            // "bc" but not "b" or "BC".
            string[] objTemp = p_strToValidateString.Split(new string[] { p_strSplitChar }, System.StringSplitOptions.None);
            foreach (string obj in objTemp)
            {
                if (obj == p_strToValidateSubString)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据指定的分隔字符对字符串中字符按字母顺序排序和重排（02-对字符串进行排序）
        /// </summary>
        /// <param name="p_strToSortString">需要操作的字符串</param>
        /// <param name="p_strSplitChar">指定的分割字符</param>
        /// <returns>字符串重排的结果字符串</returns>
        public static string Sort(this string p_strToSortString, string p_strSplitChar)
        {
            // Array.Sort uses the default culture-aware string comparison, so items are ordered as
            // text, not as numbers: "10,9,2" becomes "10,2,9", and empty items sort first.
            string[] objTemp = p_strToSortString.Split(new string[] { p_strSplitChar }, System.StringSplitOptions.None);
            System.Array.Sort(objTemp);
            // Joining reuses the original separator, so the output has the same item count as the
            // input.
            return string.Join(p_strSplitChar, objTemp);
        }

        /// <summary>
        /// 根据参数字符对字符串中字符按字母顺序排序和重排（02-对字符串进行排序）
        /// </summary>
        /// <param name="p_strToSortString">需要操作的字符串</param>
        /// <returns>字符串重排的结果字符串</returns>
        public static string Sort(this string p_strToSortString)
        {
            return Sort(p_strToSortString, ",");
        }

        /// <summary>
        /// 根据指定的分割字符比较两个字符串的大小，并取得字符串最大值（03-取得两个字符串最大值）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <param name="p_strSplitChar">指定的分割字符</param>
        /// <returns>比较后字符串最大值</returns>
        public static string Max(this string p_strToCompareString, string p_strSplitChar)
        {
            // The maximum is the last item after the textual sort, so "9,10" yields "9", not "10".
            string strTemp = Sort(p_strToCompareString, p_strSplitChar);
            return Last(strTemp, p_strSplitChar);
        }

        /// <summary>
        /// 根据指定的分割字符比较两个字符串的大小，并取得字符串最大值（03-取得两个字符串最大值）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <returns>比较后字符串最大值</returns>
        public static string Max(this string p_strToCompareString)
        {
            return Max(p_strToCompareString, ",");
        }

        /// <summary>
        /// 根据指定的分割字符比较两个字符串的大小，并取得字符串最小值（04-取得两个字符串最小值）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <param name="p_strSplitChar">指定的分割字符</param>
        /// <returns>比较后字符串最小值</returns>
        public static string Min(this string p_strToCompareString, string p_strSplitChar)
        {
            // The minimum is the first item after sorting, so an empty item, such as one left by a
            // trailing comma in "b,a,", is what gets returned.
            string strTemp = Sort(p_strToCompareString, p_strSplitChar);
            return First(strTemp, p_strSplitChar);
        }

        /// <summary>
        /// 根据指定的分割字符比较两个字符串的大小，并取得字符串最小值（04-取得两个字符串最小值）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <returns>比较后字符串最小值</returns>
        public static string Min(this string p_strToCompareString)
        {
            return Min(p_strToCompareString, ",");
        }

        /// <summary>
        /// 以指定分割字符比较字符串中各个子字符串，取得其最后一个字符串（05-取字符串中最后一个字符串）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <param name="p_strSplitChar">指定的分割字符</param>
        /// <returns>字符串中最后一个字符串</returns>
        public static string Last(this string p_strToCompareString, string p_strSplitChar)
        {
            string[] fruits = p_strToCompareString.Split(new string[] { p_strSplitChar }, System.StringSplitOptions.None);
            // Split with no options returns at least one element, so this index is valid even when
            // no separator occurs; the whole text is then returned. A trailing separator, as in
            // "a,b,", gives an empty last item.
            string result = fruits[fruits.Length - 1];
            return result;
        }

        /// <summary>
        /// 以分割符逗号","比较字符串中各个子字符串，取得其最后一个字符串（05-取字符串中最后一个字符串）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <returns>字符串中最后一个字符串</returns>
        public static string Last(this string p_strToCompareString)
        {
            return Last(p_strToCompareString, ",");
        }

        /// <summary>
        /// 以指定分割字符比较字符串中各个子字符串，取得其第一个字符串（06-取字符串中第一个字符串）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <param name="p_strSplitChar">指定的分割字符</param>
        /// <returns>字符串中第一个字符串</returns>
        public static string First(this string p_strToCompareString, string p_strSplitChar)
        {
            string[] fruits = p_strToCompareString.Split(new string[] { p_strSplitChar }, System.StringSplitOptions.None);
            // This returns the text before the first separator, so "x,y,z" gives "x", and text
            // without a separator comes back whole.
            string result = fruits[0];
            return result;
        }

        /// <summary>
        /// 以分割符逗号","比较字符串中各个子字符串，取得其第一个字符串（06-取字符串中第一个字符串）
        /// </summary>
        /// <param name="p_strToCompareString">需要操作的字符串</param>
        /// <returns>字符串中第一个字符串</returns>
        public static string First(this string p_strToCompareString)
        {
            return First(p_strToCompareString, ",");
        }

        /// <summary>
        /// 根据指定的分割字符去除字符串中各重复的子字符串（07-去除字符串中重复的子字符串）
        /// </summary>
        /// <param name="p_strToeliminateString">需要操作的字符串</param>
        /// <param name="p_strSplitChar">指定的分割字符</param>
        /// <returns>去除重复后的新字符串</returns>
        public static string EliminateDuplicate(this string p_strToeliminateString, string p_strSplitChar)
        {
            // Items compare case-sensitively, so "A" and "a" both survive.
            string[] objTemp = p_strToeliminateString.Split(new string[] { p_strSplitChar }, System.StringSplitOptions.None);
            List<string> listTemp = new List<string>();
            foreach (string str in objTemp)
            {
                // List.Contains is a linear scan, so the work grows with the square of the item
                // count. The first occurrence of each item keeps its place: "b,a,b,c,a" becomes
                // "b,a,c".
                if (!listTemp.Contains(str))
                {
                    listTemp.Add(str);
                }
            }
            string strResult = string.Join(p_strSplitChar, listTemp.ToArray());
            return strResult;
        }

        /// <summary>
        /// 根据分割字符逗号,去除字符串中各重复的子字符串（07-去除字符串中重复的子字符串）
        /// </summary>
        /// <param name="p_strToeliminateString">需要操作的字符串</param>
        /// <returns>去除重复后的新字符串</returns>
        public static string EliminateDuplicate(this string p_strToeliminateString)
        {
            return EliminateDuplicate(p_strToeliminateString, ",");
        }

        /// <summary>
        /// 取得字符串在指定设置下的绘制宽度（px）（08-取得字符串的像素宽度）
        /// </summary>
        /// <param name="p_strToMesureString">需要计算操作的字符串</param>
        /// <param name="p_strFamilyName">绘制字符串的字体名称</param>
        /// <param name="p_fltEmSize">绘制字符串的字体大小</param>
        /// <param name="p_fsStyle">绘制字符串的字体风格</param>
        /// <returns>指定属性的字符串长度（单位：px）</returns>
        public static double LengthInPixel(this string p_strToMesureString, string p_strFamilyName, float p_fltEmSize, FontStyle p_fsStyle)
        {
            // The Font takes its size in points by default. MeasureText returns whole pixels,
            // which are widened here to double.
            Font objFont = new Font(p_strFamilyName, p_fltEmSize, p_fsStyle);
            int nWidth = TextRenderer.MeasureText(p_strToMesureString, objFont).Width;
            return nWidth;
        }

        /// <summary>
        /// 取得字符串在指定设置下的绘制宽度（px）（08-取得字符串的像素宽度）
        /// </summary>
        /// <param name="p_strToMesureString">需要计算操作的字符串</param>
        /// <param name="p_strFamilyName">绘制字符串的字体名称</param>
        /// <param name="p_fltEmSize">绘制字符串的字体大小</param>
        /// <returns>指定属性的字符串长度（单位：px）</returns>
        public static double LengthInPixel(this string p_strToMesureString, string p_strFamilyName, float p_fltEmSize)
        {
            // This matches the overload above with the regular style, which the two-argument Font
            // constructor uses.
            Font objFont = new Font(p_strFamilyName, p_fltEmSize);
            int nWidth = TextRenderer.MeasureText(p_strToMesureString, objFont).Width;
            return nWidth;
        }

        public static string[] ToArray(this string p_strToConvert)
        {
            // Unlike the separator helpers above, this drops empty items, so "a,,b," gives "a" and
            // "b". Whitespace is kept, so "a, b" gives "a" and " b".
            string[] aryResult = p_strToConvert.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return aryResult;
        }

        public static string[] ToArray(this string p_strToConvert, char p_strSplitChar)
        {
            string[] aryResult = p_strToConvert.Split(new char[] { p_strSplitChar }, StringSplitOptions.RemoveEmptyEntries);
            return aryResult;
        }

        public static List<string> ToList(this string p_strToConvert)
        {
            // This is the same comma split as ToArray, with empty items removed, copied into a new
            // List.
            string[] aryResult = p_strToConvert.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return aryResult.ToList();
        }

        public static List<string> ToList(this string p_strToConvert, char p_strSplitChar)
        {
            string[] aryResult = p_strToConvert.Split(new char[] { p_strSplitChar }, StringSplitOptions.RemoveEmptyEntries);
            return aryResult.ToList();
        }

        public static bool ToBoolean(this string p_strToConvert)
        {
            // This accepts "true" or "false" in any letter case and ignores surrounding
            // whitespace. Null gives false, and any other text throws FormatException.
            return Convert.ToBoolean(p_strToConvert);
        }

        public static T ToEnum<T>(this string p_strToConvert)
        {
            // Enum.Parse is case-sensitive here and also accepts numeric text such as "2". Because
            // T is unconstrained, a non-enum T throws ArgumentException at run time.
            return (T)Enum.Parse(typeof(T), p_strToConvert);
        }

        public static DateTime ToDateTime(this string p_strToConvert)
        {
            // Text is parsed with the current culture's date formats, so the same text can yield
            // different dates on machines with different cultures. Null yields DateTime.MinValue.
            return Convert.ToDateTime(p_strToConvert);
        }

        public static TimeSpan ToTimeSpan(this string p_strToConvert)
        {
            // This expects forms like "1.02:03:04", meaning days.hours:minutes:seconds. A bare
            // number such as "5" is read as five days.
            return TimeSpan.Parse(p_strToConvert);
        }

        public static byte[] ToHexByte(this string p_strToConvert)
        {
            // Spaces are removed first, so grouped input like "0A 1F" and plain "0A1F" both give
            // the bytes 0x0A and 0x1F.
            p_strToConvert = p_strToConvert.Replace(" ", "");
            // An odd length is padded with one space so that it divides by two; the last pair then
            // holds a single digit followed by that space.
            if ((p_strToConvert.Length % 2) != 0)
                p_strToConvert += " ";
            byte[] returnBytes = new byte[p_strToConvert.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(p_strToConvert.Substring(i * 2, 2), 16);
            return returnBytes;
        }
    }
}
