/*
 * Reflection helpers for arbitrary objects: they list the property names of an object or type,
 * copy same-named members from one object to another, and turn a value or a sequence into JSON
 * text. Both copy entry points reach one private routine. That routine walks the source's runtime
 * type, copies matching public fields and then public properties into the destination, and returns
 * how many it set. The JSON method hands each value to the project's JsonSerializer and adds the
 * array brackets itself for sequences.
 */
using SolraDex.Framework.Text;
using SolraDex.Framework.Util.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SolraDex.Framework
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// 获取属性名称列表
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static List<string> GetPropertyNames(this object source)
        {
            //如果source对象为空，直接返回空列表
            if (source == null)
            {
                return new List<string>();
            }
            else
                return GetPropertyNames(source.GetType());
        }

        /// <summary>
        /// 获取属性名称列表
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static List<string> GetPropertyNames(this Type source)
        {
            // Declaration order is the default, because GetProperties on its own gives no
            // guaranteed order.
            return GetPropertyNames(source, true);
        }
        /// <summary>
        /// 获取默认属性名称列表，可按【aaa.OrderBy(p=>p.名称)可按的属性顺序】获取属性名称列表
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static List<string> GetPropertyNames(this Type source, bool declarationOrder)
        {
            //如果source对象为空，直接返回空列表
            if (source == null)
            {
                return new List<string>();
            }
            else
            {
                // GetProperties() without flags returns public instance and static properties,
                // inherited ones included.
                IQueryable<PropertyInfo> properties = source.GetProperties().AsQueryable();
                if (declarationOrder)
                {
                    // MetadataToken follows declaration order within a type, so sorting by it
                    // gives the order in which the properties were declared.
                    properties = properties.OrderBy(p => p.MetadataToken);
                }
                return properties.Select(o => o.Name).ToList();
            }
        }

        /// <summary>
        /// 从指定的源复制属值
        /// </summary>
        /// <param name="destination">复制目标</param>
        /// <param name="source">复制源</param>
        public static int CopyValueFrom(this object destination, object source)
        {
            return CopyValueFrom(destination, source, null);
        }

        /// <summary>
        /// 从指定的源复制属值
        /// </summary>
        /// <param name="destination">复制目标</param>
        /// <param name="source">复制源</param>
        /// <param name="excludeName">要忽略的属性名称集合</param>
        public static int CopyValueFrom(this object destination, object source, IEnumerable<string> excludeName)
        {
            //如果目标或源对象为空，则不复制
            if (destination == null || source == null)
            {
                return 0;
            }

            // The source's runtime type decides which members are read. The destination only needs
            // members with equal names and types, so the two classes may be unrelated.
            return Copy(destination, source, source.GetType(), excludeName);
        }

        /// <summary>
        /// 复制属值到指定的目标对象
        /// </summary>
        /// <param name="source">复制源</param>
        /// <param name="destination">复制目标</param>
        public static int CopyValueTo(this object source, object destination)
        {
            return CopyValueTo(source, destination, null);
        }

        /// <summary>
        /// 复制属值到指定的目标对象
        /// </summary>
        /// <param name="source">复制源</param>
        /// <param name="destination">复制目标</param>
        /// <param name="excludeName">要忽略的属性名称集合</param>
        public static int CopyValueTo(this object source, object destination, IEnumerable<string> excludeName)
        {
            //如果目标或源对象为空，则不复制
            if (destination == null || source == null)
            {
                return 0;
            }

            // This is the same call as CopyValueFrom, so a.CopyValueTo(b) and b.CopyValueFrom(a)
            // copy the same members.
            return Copy(destination, source, source.GetType(), excludeName);
        }

        public static string ToJson(this object obj)
        {
            // Any IEnumerable takes this path, not only arrays and lists, and each item is
            // serialized separately between the brackets.
            if (typeof(IEnumerable).IsAssignableFrom(obj.GetType()))
            {
                StringBuilder sb = new StringBuilder("[");
                foreach (object item in (IEnumerable)obj)
                {
                    sb.Append(JsonSerializer.Serialize(item));
                    sb.Append(",");
                }

                sb.TrimEnd(',');
                sb.Append("]");
                return sb.ToString();
            }
            else
                return JsonSerializer.Serialize(obj);
        }

        /// <summary>
        /// Members are matched by exact name and exact type, so an int property does not copy into
        /// a long or int? one. Members that only the destination has are left untouched.
        /// </summary>
        private static int Copy(object destination, object source, Type type, IEnumerable<string> excludeName)
        {
            //如果目标或源对象为空，则不复制
            if (destination == null || source == null)
            {
                return 0;
            }

            if (excludeName == null)
            {
                // An empty list spares null checks below. Names compare with default string
                // equality, so exclusion is case-sensitive.
                excludeName = new List<string>();
            }
            int cnt = 0;
            Type destType = destination.GetType();
            foreach (FieldInfo field in type.GetFields())
            {
                //跳过指定的字段
                if (excludeName.Contains(field.Name))
                {
                    continue;
                }

                // An exception on one member is swallowed so the remaining members still copy;
                // that member is not counted.
                try
                {
                    FieldInfo destField = destType.GetField(field.Name);
                    if (destField != null && destField.FieldType == field.FieldType)
                    {
                        destField.SetValue(destination, field.GetValue(source));
                        cnt++;
                    }
                } catch { }
            }

            foreach (PropertyInfo prop in type.GetProperties())
            {
                //跳过指定的属性
                if (excludeName.Contains(prop.Name))
                {
                    continue;
                }

                try
                {
                    PropertyInfo destProp = destType.GetProperty(prop.Name);
                    // This needs a destination setter and a source getter. An indexer fails in
                    // GetValue because no index is given, and it falls into the catch.
                    if (destProp != null && destProp.PropertyType == prop.PropertyType && destProp.CanWrite && prop.CanRead)
                    {
                        destProp.SetValue(destination, prop.GetValue(source, null), null);
                        cnt++;
                    }
                } catch { }
            }

            // For example, two classes sharing Id:int and Name:string properties, with Name
            // excluded, give 1.
            return cnt;
        }
    }
}
