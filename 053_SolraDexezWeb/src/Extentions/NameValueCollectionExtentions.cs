/*
 * Fills objects from form-style name/value collections by reflection. Each public property of the
 * target is matched to the collection key with the same name, and any non-empty value is converted
 * to the property's type by Parse and then assigned. ParseToObject builds a fresh instance, while
 * both BindToObject overloads fill an existing one, and the map overload can fall back to an
 * alternate key. Properties whose key is missing or empty keep their current value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;

namespace SolraDex.ezWeb.Extentions
{
    public static class NameValueCollectionExtentions
    {
        /// <summary>
        /// Needs t to have a public parameterless constructor for Activator.CreateInstance;
        /// properties with no matching value keep whatever that constructor left.
        /// </summary>
        public static Object ParseToObject(this NameValueCollection nvc, Type t)
        {
            object objResult = Activator.CreateInstance(t);
            PropertyInfo[] pis = t.GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if (!string.IsNullOrEmpty(nvc[pi.Name]))
                {
                    object val = NameValueCollectionExtentions.Parse(nvc[pi.Name], pi);
                    pi.SetValue(objResult, val, null);
                }
            }
            return objResult;
        }

        /// <summary>
        /// Fills obj in place and returns the same instance, so the result can be ignored or
        /// chained.
        /// </summary>
        public static Object BindToObject(this NameValueCollection nvc, object obj)
        {
            PropertyInfo[] pis = obj.GetType().GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if (!string.IsNullOrEmpty(nvc[pi.Name]))
                {
                    object val = NameValueCollectionExtentions.Parse(nvc[pi.Name], pi);
                    pi.SetValue(obj, val, null);
                }
            }
            return obj;
        }

        /// <summary>
        /// objFieldMap maps a property name to an alternate collection key, used only when the key
        /// equal to the property name has no value. Example: for property UserName with
        /// nvc["UserName"] empty and a map of {UserName: uname}, the value is read from
        /// nvc["uname"]. The map must not be null if any property lacks a direct value.
        /// </summary>
        public static Object BindToObject(this NameValueCollection nvc, object obj, Dictionary<string, string> objFieldMap)
        {
            PropertyInfo[] pis = obj.GetType().GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                string nvcFieldName = pi.Name;
                if (string.IsNullOrEmpty(nvc[nvcFieldName]))
                {
                    if (objFieldMap.ContainsKey(nvcFieldName))
                    {
                        nvcFieldName = objFieldMap[nvcFieldName];
                    }
                }
                if (!string.IsNullOrEmpty(nvc[nvcFieldName]))
                {
                    object val = NameValueCollectionExtentions.Parse(nvc[nvcFieldName], pi);
                    pi.SetValue(obj, val, null);
                }
            }
            return obj;
        }
        /// <summary>
        /// Returns the value boxed as the underlying type, which SetValue also accepts for nullable
        /// properties; a failed numeric parse returns 0 because TryParse writes zero to its out
        /// argument on failure.
        /// </summary>
        internal static Object Parse(this string s, PropertyInfo pi)
        {
            if (pi.PropertyType == typeof(string))
            {
                return s;
            }
            else if (pi.PropertyType == typeof(short) || pi.PropertyType == typeof(short?))
            {
                short a = 0;
                short.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(int) || pi.PropertyType == typeof(int?))
            {
                int a = 0;
                int.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(long) || pi.PropertyType == typeof(long?))
            {
                long a = 0;
                long.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(float) || pi.PropertyType == typeof(float?))
            {
                float a = 0;
                float.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(double) || pi.PropertyType == typeof(double?))
            {
                double a = 0;
                double.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(decimal) || pi.PropertyType == typeof(decimal?))
            {
                decimal a = 0;
                decimal.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(bool) || pi.PropertyType == typeof(bool?))
            {
                bool a = false;
                // Only on, true or 1 in any letter case give true; every other text, such as off
                // or yes, gives false.
                s = s.ToLower();
                if (s == "on" || s == "true" || s == "1") s = "true";
                else s = "false";
                bool.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(string[]) || pi.PropertyType == typeof(Array))
            {
                // The collection indexer joins repeated keys with commas, so splitting recovers
                // them; for example, tags=a&tags=b gives [a, b].
                string[] a = s.Split(new char[] { ',' });
                return a;
            }
            else if (pi.PropertyType == typeof(DateTime) || pi.PropertyType == typeof(DateTime?))
            {
                DateTime a = DateTime.Now;
                // On a failed parse TryParse sets a to DateTime.MinValue, replacing the
                // DateTime.Now start value.
                DateTime.TryParse(s, out a);
                return a;
            }
            else if (pi.PropertyType == typeof(Guid) || pi.PropertyType == typeof(Guid?))
            {
                if (string.IsNullOrEmpty(s))
                    s = Guid.Empty.ToString();
                // Text that is not a valid Guid makes the constructor throw FormatException.
                return new Guid(s);
            }
            else if (pi.PropertyType == typeof(byte[]))
            {
                return null;
            }
            else
            {
                throw new Exception("不支持的类型解析");
            }
        }
    }
}
