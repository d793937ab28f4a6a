/*
 * Thin wrapper over Newtonsoft.Json that turns objects into JSON text, in memory or in a file, and
 * turns JSON text back into a typed object.
 */
using Newtonsoft.Json;
using System.IO;

namespace SolraDex.Framework.Util.Serialization
{
	/// <summary>
	/// JSON序列化和反序列化辅助类
	/// </summary>
	public class JsonSerializer
	{
		/// <summary>
		/// JSON序列化
		/// </summary>
		public static string Serialize( object p_objObject )
		{
			return JsonConvert.SerializeObject( p_objObject );
		}

		/// <summary>
		/// 指定文件名序列化
		/// </summary>
		public static void Serialize( object p_objObject, string p_strFilePath )
		{
			Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();

			// The StreamWriter creates or overwrites the file, and disposing the writers flushes
			// the JSON to disk.
			using ( StreamWriter sw = new StreamWriter( p_strFilePath ) )
			{
				using ( JsonWriter writer = new JsonTextWriter( sw ) )
				{
					serializer.Serialize( writer, p_objObject );
				}
			}
		}

		/// <summary>
		/// JSON反序列化
		/// </summary>
		public static T Deserialize<T>( string p_strFilePathOrToDeserializeString )
		{
			// The argument is parsed as JSON text itself.
			return JsonConvert.DeserializeObject<T>( p_strFilePathOrToDeserializeString );
		}
	}
}
