/*
 * Fills objects from request values by matching public property names against request keys and
 * converting each string through the Parse extension for that property's type. Empty or missing
 * values are skipped, so the property keeps its value. The overloads that take a map look up an
 * alternative key only when the property's own name gives no value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Web;

namespace SolraDex.ezWeb.Extentions
{
    public static class HttpRequestExtentions
    {
        public static object ParseToObject(this HttpRequest request, Type t)
        {
            // Type t needs a public parameterless constructor.
            object o = Activator.CreateInstance(t);
            PropertyInfo[] ps = t.GetProperties();
            foreach (PropertyInfo p in ps)
            {
                // The request indexer searches query string, form, cookies and server variables,
                // so any of them can set a property.
                if (!String.IsNullOrEmpty(request[p.Name]))
                {
                    object v = request[p.Name].Parse(p);
                    p.SetValue(o, v, null);
                }
            }
            return o;
        }

        public static object BindToObject(this HttpRequest request, object obj)
        {
            PropertyInfo[] ps = obj.GetType().GetProperties();
            foreach (PropertyInfo p in ps)
            {
                if (!String.IsNullOrEmpty(request[p.Name]))
                {
                    object v = request[p.Name].Parse(p);
                    p.SetValue(obj, v, null);
                }
            }
            return obj;
        }

        public static object BindToObject(this HttpRequest request, object obj,
            Dictionary<string, string> objFieldMap)
        {
            PropertyInfo[] ps = obj.GetType().GetProperties();
            foreach (PropertyInfo p in ps)
            {
                string fieldName = p.Name;
                if (String.IsNullOrEmpty(request[fieldName]))
                {
                    // Example: property UserName with map {UserName: uname} reads request["uname"]
                    // when request["UserName"] is empty.
                    if (objFieldMap.ContainsKey(fieldName))
                    {
                        fieldName = objFieldMap[fieldName];
                    }
                }
                if (!String.IsNullOrEmpty(request[fieldName]))
                {
                    object v = request[fieldName].Parse(p);
                    p.SetValue(obj, v, null);
                }
            }
            return obj;
        }

        public static object BindToObject(this HttpRequest request, object obj, NameValueCollection nvc)
        {
            PropertyInfo[] ps = obj.GetType().GetProperties();
            foreach (PropertyInfo p in ps)
            {
                string fieldName = p.Name;
                if (String.IsNullOrEmpty(request[fieldName]))
                {
                    // Takes the alternative key from nvc; the check below then tests that key.
                    fieldName = nvc[fieldName];
                }
                if (!String.IsNullOrEmpty(request[fieldName]))
                {
                    object v = request[fieldName].Parse(p);
                    p.SetValue(obj, v, null);
                }
            }
            return obj;
        }
    }
}
