/*
 * Extension methods that copy an object array or a typed array into a new List. Later changes to
 * the list leave the array as it was.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Framework.Util.Extensions
{
    static public class Array
    {
        /// <summary>
        ///  object[]转化为List
        /// </summary>
        /// <param name="p_arToConvert"></param>
        /// <returns></returns>
        static public List<object> ToList(this object[] p_arToConvert)
        {
            return new List<object>(p_arToConvert);
        }

        static public List<T> ToList<T>(this T[] p_arToConvert)
        {
            return new List<T>(p_arToConvert);
        }
    }
}
