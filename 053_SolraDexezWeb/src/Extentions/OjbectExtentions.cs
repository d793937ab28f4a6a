/*
 * Converts arbitrary objects into JSON text or into SolraDex.ezWeb.Ext.Object property bags by
 * reading each public property through its getter. ToExtObject does the copy, AddOrtherProperty
 * builds on it to attach one more key, and Apply merges the properties of two objects into one new
 * bag, adding o's values before t's.
 */
using System;
using System.Reflection;
using SolraDex.ezWeb.Ext;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Util;

namespace SolraDex.ezWeb.Extentions
{
    public static class OjbectExtentions
    {
        public static string ToJson(this object o)
        {
            string json = JsonHelper.ToJson(o);
            // Turns a quoted "\/Date(1700000000000)\/" token into the bare expression new
            // Date(1700000000000), so the output is JavaScript rather than strict JSON; only
            // unsigned digit runs with no offset match.
            json = new Regex("\"\\\\/(Date[(][0-9]+[)])\\\\/\"").Replace(json, @"new $1");
            return json;
        }

        public static SolraDex.ezWeb.Ext.Object ToExtObject(this object o)
        {
            SolraDex.ezWeb.Ext.Object extO = new SolraDex.ezWeb.Ext.Object();
            PropertyInfo[] pis = o.GetType().GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                extO.Add(pi.Name, pi.GetGetMethod().Invoke(o, null));
            }
            return extO;
        }

        public static SolraDex.ezWeb.Ext.Object AddOrtherProperty(this object o, string key, object value)
        {
            SolraDex.ezWeb.Ext.Object extO = null;
            // An existing Ext.Object is changed in place and returned, while any other object is
            // first copied into a new bag, leaving the original untouched.
            if (o is SolraDex.ezWeb.Ext.Object)
            {
                extO =o as SolraDex.ezWeb.Ext.Object;
                extO.Add(key, value);
            }
            else {
                extO = AddOrtherProperty(ToExtObject(o), key, value);
            }
            return extO;
        }

        public static SolraDex.ezWeb.Ext.Object Apply(this object o, object t)
        {
            SolraDex.ezWeb.Ext.Object extO = new SolraDex.ezWeb.Ext.Object();
            PropertyInfo[] pis = o.GetType().GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                extO.Add(pi.Name, pi.GetGetMethod().Invoke(o, null));
            }

            pis = t.GetType().GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                extO.Add(pi.Name, pi.GetGetMethod().Invoke(t, null));
            }
            return extO;
        }

    }
}
