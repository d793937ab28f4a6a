/*
 * Extension methods that treat a string as items separated by a delimiter, a comma unless one is
 * given. They test membership, sort, take the min, max, first or last item, and remove duplicates;
 * others measure pixel width or split into an array. Except ToArray, the delimited operations
 * split with StringSplitOptions.None, so empty items take part. Max and Min sort first and then
 * take the last or first item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraDex.Framework.Util.Extensions
{
    public static class String
    {
        /// <summary>
        /// 判断 当前字符串 是否包含 以逗号进行与的 子字符串
        /// </summary>
        /// <param name="p_strToValidateString">待判断字符串</param>
        /// <param name="p_strToValidateSubString">用于判断的子字符串</param>
        /// <returns></returns>
        public static bool Contains(this string p_strToValidateString, string p_strToValidateSubString)
        {
            // String already has an instance Contains(string), which method-call syntax binds to
            // ahead of this extension. This overload is therefore reached only through a static
            // call.
            return Contains(p_strToValidateString, p_strToValidateSubString, ",");
        }

        /// <summary>
        /// 判断 当前字符串 是否包含 以指定字符串进行与的 子字符串
        /// </summary>
        /// <param name="p_strToValidateString">待判断字符串</param>
        /// <param name="p_strToValidateSubString">用于判断的子字符串</param>
        /// <param name="p_strSplitChar">子字符串分隔符</param>
        /// <returns></returns>
        public static bool Contains(this string p_strToValidateString, string p_strToValidateSubString, string p_strSplitChar)
        {
            // Items are compared whole and case-sensitively, not as substrings. For "ab,cd", the
            // substring "cd" is found but "c" is not. In "a,,b", the empty item matches an empty
            // substring.
            string[] l_strArrayToValidate = p_strToValidateString.Split(new string[] { p_strSplitChar }, StringSplitOptions.None);
            foreach (string l_strToValidate in l_strArrayToValidate)
            {
                if (l_strToValidate == p_strToValidateSubString)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 对当前字符串根据指定的分隔符进行字符串升序排序
        /// </summary>
        /// <param name="p_strToSortString">待排序的字符串</param>
        /// <param name="p_strSplitChar">分隔符</param>
        /// <returns>排序后的字符串</returns>
        public static string Sort(this string p_strToSortString, string p_strSplitChar)
        {
            string[] l_strArrayToSort = p_strToSortString.Split(new string[] { p_strSplitChar }, StringSplitOptions.None);
            // The namespace's own Array class hides System.Array here, hence the full name. The
            // sort is textual, so "10,9,2" becomes "10,2,9", and Join restores the same delimiter.
            System.Array.Sort(l_strArrayToSort);
            return string.Join(p_strSplitChar, l_strArrayToSort);
        }

        /// <summary>
        /// 对当前字符串进行字符串升序排序
        /// </summary>
        /// <param name="p_strToSortString">待排序的字符串</param>
        /// <returns>排序后的字符串</returns>
        public static string Sort(this string p_strToSortString)
        {
            return Sort(p_strToSortString, ",");
        }

        /// <summary>
        /// 获得当前字符串根据指定的分隔符进行分割后的字符串数组中的最大值
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <param name="p_strSplitChar">分隔符</param>
        /// <returns></returns>
        public static string Max(this string p_strToCompareString, string p_strSplitChar)
        {
            // The result is the textual maximum: "10,9,2" gives "9". For Min, an empty item sorts
            // first, so "a,,b" gives an empty string.
            string l_strCompared = p_strToCompareString.Sort(p_strSplitChar);
            return Last(l_strCompared, p_strSplitChar);
        }

        /// <summary>
        /// 获得当前字符串根据101格式的","号进行分割后的字符串数组中的最大值
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <returns></returns>
        public static string Max(this string p_strToCompareString)
        {
            return Max(p_strToCompareString, ",");
        }

        /// <summary>
        /// 获得当前字符串根据指定的分隔符进行分割后的字符串数组中的最小值
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <param name="p_strSplitChar">分隔符</param>
        /// <returns></returns>
        public static string Min(this string p_strToCompareString, string p_strSplitChar)
        {
            string l_strCompared = p_strToCompareString.Sort(p_strSplitChar);
            return First(l_strCompared, p_strSplitChar);
        }

        /// <summary>
        /// 获得当前字符串根据101格式的","号进行分割后的字符串数组中的最小值
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <returns></returns>
        public static string Min(this string p_strToCompareString)
        {
            return Min(p_strToCompareString, ",");
        }

        /// <summary>
        /// 获得当前字符串根据指定的分隔符进行分割后的字符串数组中的最后一个元素
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <param name="p_strSplitChar">分隔符</param>
        /// <returns></returns>
        public static string Last(this string p_strToCompareString, string p_strSplitChar)
        {
            string[] l_arFieldKeys = p_strToCompareString.Split(new string[] { p_strSplitChar }, StringSplitOptions.None);
            // Split always returns at least one element, so this index is valid even without a
            // delimiter: "abc" gives "abc", and "a,b," gives an empty string.
            string strReturn = l_arFieldKeys[l_arFieldKeys.Length - 1];
            return strReturn;
        }

        /// <summary>
        /// 获得当前字符串根据101格式的","号进行分割后的字符串数组中的最后一个元素
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <returns></returns>
        public static string Last(this string p_strToCompareString)
        {
            return Last(p_strToCompareString, ",");
        }

        /// <summary>
        /// 获得当前字符串根据指定的分隔符进行分割后的字符串数组中的第1个元素
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <param name="p_strSplitChar">分隔符</param>
        /// <returns></returns>
        public static string First(this string p_strToCompareString, string p_strSplitChar)
        {
            string[] l_arFieldKeys = p_strToCompareString.Split(new string[] { p_strSplitChar }, StringSplitOptions.None);
            // Index 0 is always present for the same reason; ",a" gives an empty string.
            string strReturn = l_arFieldKeys[0];
            return strReturn;
        }

        /// <summary>
        /// 获得当前字符串根据101格式的","号进行分割后的字符串数组中的第1个元素
        /// </summary>
        /// <param name="p_strToCompareString">当前待比较的字符串</param>
        /// <returns></returns>
        public static string First(this string p_strToCompareString)
        {
            return First(p_strToCompareString, ",");
        }

        /// <summary>
        /// 将当前包含指定的分隔符的字符串消除重复元素
        /// </summary>
        /// <param name="p_strToeliminateString">待处理的字符串</param>
        /// <param name="p_strSplitChar">分隔符</param>
        /// <returns>消除重后的字符串</returns>
        public static string EliminateDuplicate(this string p_strToeliminateString, string p_strSplitChar)
        {
            string[] l_arStrToEliminate = p_strToeliminateString.Split(new string[] { p_strSplitChar }, StringSplitOptions.None);
            List<string> l_lstEliminated = new List<string>();
            foreach (string l_strEliminated in l_arStrToEliminate)
            {
                // The first occurrence of each item is kept in its original order, compared
                // case-sensitively: "b,a,b,A" becomes "b,a,A", and "a,,b," becomes "a,,b".
                if (!l_lstEliminated.Contains(l_strEliminated))
                {
                    l_lstEliminated.Add(l_strEliminated);
                }
            }
            string l_EliminatedString = string.Join(p_strSplitChar, l_lstEliminated.ToArray());
            return l_EliminatedString;
        }

        /// <summary>
        /// 将当前101格式的字符串消除重复元素
        /// </summary>
        /// <param name="p_strToeliminateString">待处理的字符串</param>
        /// <returns></returns>
        public static string EliminateDuplicate(this string p_strToeliminateString)
        {
            return EliminateDuplicate(p_strToeliminateString, ",");
        }

        /// <summary>
        /// 计算当前字符串的根据指定字体样式下的渲染长度
        /// </summary>
        /// <param name="p_strFamilyName">字体</param>
        /// <param name="p_fltEmSize">字号</param>
        /// <param name="p_fsStyle">字体样式</param>
        /// <returns></returns>
        public static double LengthInPixel(this string p_strToMesureString, string p_strFamilyName, float p_fltEmSize, System.Drawing.FontStyle p_fsStyle)
        {
            // The width comes from TextRenderer.MeasureText in pixels for the given family, point
            // size and style. It is returned as a double, though the value is a whole number.
            System.Drawing.Font l_fFont = new System.Drawing.Font(p_strFamilyName, p_fltEmSize, p_fsStyle);
            int iDisplayLength = System.Windows.Forms.TextRenderer.MeasureText(p_strToMesureString, l_fFont).Width;
            return iDisplayLength;
        }

        /// <summary>
        /// 计算当前字符串的根据指定字体样式下的渲染长度
        /// </summary>
        /// <param name="p_strFamilyName">字体</param>
        /// <param name="p_fltEmSize">字号</param>
        /// <returns></returns>
        public static double LengthInPixel(this string p_strToMesureString, string p_strFamilyName, float p_fltEmSize)
        {
            // Same measurement as above, with the font's regular style.
            System.Drawing.Font l_fFont = new System.Drawing.Font(p_strFamilyName, p_fltEmSize);
            int iDisplayLength = System.Windows.Forms.TextRenderer.MeasureText(p_strToMesureString, l_fFont).Width;
            return iDisplayLength;
        }

        /// <summary>  
        /// 分隔符拆分成数组 
        /// </summary>  
        /// <param name="p_strToConvert"></param>  
        /// <returns></returns>  
        public static string[] ToArray(this string p_strToConvert)
        {
            // Unlike the other helpers, empty items are dropped: "a,,b," gives ["a","b"], and an
            // empty string gives an empty array.
            string[] strArray = p_strToConvert.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return strArray;
        }

        public static string[] ToArray(this string p_strToConvert, char p_strSplitChar)
        {
            // Same split, with a single-character separator chosen by the caller.
            string[] strArray = p_strToConvert.Split(new char[] { p_strSplitChar }, StringSplitOptions.RemoveEmptyEntries);
            return strArray;
        }

    }
}
