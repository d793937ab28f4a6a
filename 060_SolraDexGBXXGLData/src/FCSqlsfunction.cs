/*
 * Turns JSON text into .NET objects in two ways. The string extension reads a JSON array into a
 * List<T> with JavaScriptSerializer. Deserialize reads any data-contract type with
 * DataContractJsonSerializer, working over the UTF-8 bytes of the string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace SolraDex.GBXXGL.Data
{
    public static class FCSqlsfunction
    {
        public static List<T> JSONStringToList<T>(this string JsonStr)
        {
            JavaScriptSerializer Serializer = new JavaScriptSerializer();
            List<T> objList = Serializer.Deserialize<List<T>>(JsonStr);
            return objList;
        }

        public static T Deserialize<T>(string json)
        {
            // An instance is created only so that its runtime type can choose the serializer.
            // Activator.CreateInstance<T> needs T to have a public parameterless constructor.
            T obj = Activator.CreateInstance<T>();
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                return (T)serializer.ReadObject(ms);
            }
        }
        
    }
}
