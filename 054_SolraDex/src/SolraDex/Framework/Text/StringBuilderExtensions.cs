/*
 * Trims a StringBuilder in place, removing at most one occurrence of a given character at the
 * start, the end or both, with a space as the default. Each method mutates the builder it is
 * called on and returns that same builder so calls chain. Trim runs TrimStart and then TrimEnd.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SolraDex.Framework.Text
{
    public static class StringBuilderExtensions
    {
        #region Trim(去掉指定的字符)
        /// <summary>
        /// 去掉指定的开头的字符
        /// </summary>
        /// <param name="p_sbToTrim"></param>
        /// <param name="p_chToTrimChar"></param>
        /// <returns></returns>
        public static StringBuilder TrimStart(this StringBuilder p_sbToTrim, char p_chToTrimChar)
        {

            // Only one leading character is removed: "xxa" with 'x' becomes "xa". An index of 0
            // means the first character matches.
            int index = p_sbToTrim.ToString().IndexOf(p_chToTrimChar);
            if (0 == index)
            {
                p_sbToTrim.Remove(0, 1);
            }

            return p_sbToTrim;
        }

        /// <summary>
        /// 去掉指定的结尾的字符
        /// </summary>
        /// <param name="p_sbToTrim"></param>
        /// <param name="p_chToTrimChar"></param>
        /// <returns></returns>
        public static StringBuilder TrimEnd(this StringBuilder p_sbToTrim, char p_chToTrimChar)
        {

            int length = p_sbToTrim.Length;
            int index = p_sbToTrim.ToString().LastIndexOf(p_chToTrimChar);
            // The last occurrence counts only when it is the final character, so "a,b," with ','
            // becomes "a,b" while "a,b" is unchanged. An empty builder gives -1, and nothing is
            // removed.
            if (index >= 0 && (length == index + 1))
            {
                p_sbToTrim.Remove(index, 1);
            }
            return p_sbToTrim;
        }
        /// <summary>
        /// 去掉指定的前后的字符
        /// </summary>
        /// <param name="p_sbToTrim"></param>
        /// <param name="p_chToTrimChar"></param>
        /// <returns></returns>
        public static StringBuilder Trim(this StringBuilder p_sbToTrim, char p_chToTrimChar)
        {
            return p_sbToTrim.TrimStart(p_chToTrimChar).TrimEnd(p_chToTrimChar);
        }

        /// <summary>
        /// 去掉空格(' ')开头
        /// </summary>
        /// <param name="p_sbToTrim"></param>
        /// <returns></returns>
        public static StringBuilder TrimStart(this StringBuilder p_sbToTrim)
        {
            return p_sbToTrim.TrimStart(' ');
        }

        /// <summary>
        /// 去掉空格(' ')开尾
        /// </summary>
        /// <param name="p_sbToTrim"></param>
        /// <returns></returns>
        public static StringBuilder TrimEnd(this StringBuilder p_sbToTrim)
        {
            return p_sbToTrim.TrimEnd(' ');
        }

        /// <summary>
        /// 去掉空格(' ') 开头或结尾
        /// </summary>
        /// <param name="p_sbToTrim"></param>
        /// <returns></returns>
        public static StringBuilder Trim(this StringBuilder p_sbToTrim)
        {
            return p_sbToTrim.Trim(' ');
        }
        #endregion
    }
}
