/*
 * Wraps System.Xml.Serialization to write an object to an XML file and to read a typed object back
 * from a file path, an XML string or an open FileStream. Every read goes through an XmlReader
 * built by CreateReaderSettings, so all three read paths share the same DTD and resolver settings.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SolraDex.Framework.Util.Serialization
{
	/// <summary>
	/// Xml序列化和反序列化辅助类
	/// </summary>
	public class XmlSerializer
	{
		/// <summary>
		/// 指定文件名序列化
		/// </summary>
		public static void Serialize<T>( object p_objObject, string p_strFilePath )
		{
			using ( StreamWriter sr = new StreamWriter( p_strFilePath ) )
			{
				// The serializer is built for T rather than for the object's runtime type, so a
				// derived type it does not know makes Serialize throw.
				System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer( typeof( T ) );
				x.Serialize( sr, p_objObject );
			}
		}

		/// <summary>
		/// 自动判断参数是文件名还是要反序列化的字符串序列化为指定泛型对象
		/// </summary>
		public static T Deserialize<T>( string p_strFilePathOrToDeserializeString )
		{
			// A path to an existing file is read from disk; any other string, such as "<Item/>",
			// is parsed as XML text.
			return File.Exists( p_strFilePathOrToDeserializeString ) ? DeserializeFormFile<T>( p_strFilePathOrToDeserializeString ) : DeserializeFromString<T>( p_strFilePathOrToDeserializeString );
		}

		/// <summary>
		/// FileStream数据流序列化
		/// </summary>
		public static T Deserialize<T>( FileStream p_fsFile )
		{
			// Disposing the StreamReader also closes the caller's FileStream.
			using ( StreamReader sr = new StreamReader( p_fsFile ) )
			{
				System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer( typeof( T ) );
				T value = (T)reader.Deserialize( XmlReader.Create( sr, CreateReaderSettings() ) );
				return value;
			}
		}

		/// <summary>
		/// 指定文件名反序列化为指定泛型对象
		/// </summary>
		private static T DeserializeFormFile<T>( string p_strFilePath )
		{
			if ( !File.Exists( p_strFilePath ) )
			{
				return default( T );
			}

			using ( StreamReader sr = new StreamReader( p_strFilePath ) )
			{
				System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer( typeof( T ) );
				T value = (T)reader.Deserialize( XmlReader.Create( sr, CreateReaderSettings() ) );
				return value;
			}
		}

		/// <summary>
		/// 序列化字符串为对象
		/// </summary>
		private static T DeserializeFromString<T>( string p_strToDeserializeString )
		{
			using ( StringReader sr = new StringReader( p_strToDeserializeString ) )
			{
				System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer( typeof( T ) );
				T value = (T)reader.Deserialize( XmlReader.Create( sr, CreateReaderSettings() ) );
				return value;
			}
		}

		private static XmlReaderSettings CreateReaderSettings()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			// With DTDs prohibited, a document that contains a DOCTYPE makes the reader throw, and
			// the null resolver fetches no external resources.
			settings.XmlResolver = null;
			return settings;
		}
	}
}
