/*
 * Writes an object to an XML file and reads it back with XmlSerializer, with the type taken from
 * T. Serialize creates or overwrites the file. Deserilaze opens an existing file and casts the
 * result to T, so both calls need the same T for a round trip.
 */
using System.Xml.Serialization;
using System.IO;

namespace SolraDex.Framework.Util.Serialization
{
    public class XmlSerialization
    {
        public static void Serialize<T>(T p_tObject, string p_strFullName)
        {
            //创建序列化器，并指出要序列化对象类型
            XmlSerializer xsSerializer = new XmlSerializer(typeof(T));

            //创建文件流，用于存储序列化后的文件
            using (FileStream stream = new FileStream(p_strFullName, FileMode.Create, FileAccess.Write))
            {
                //序列化并保存文件
                xsSerializer.Serialize(stream, p_tObject);
            }
        }

        /// <summary>
        /// FileMode.Open throws if the file does not exist, and the cast throws if the XML holds
        /// another type.
        /// </summary>
        public static T Deserilaze<T>(string p_strFullName)
        {
            T tDeserilaze;

            //创建序列化器，并指出要反序列化对象类型
            XmlSerializer xsSerializer = new XmlSerializer(typeof(T));

            //打开文件流，用于读取序列化后的文件
            using (FileStream stream = new FileStream(p_strFullName, FileMode.Open, FileAccess.Read))
            {
                //读取文件并反序列化
                tDeserilaze = (T)xsSerializer.Deserialize(stream);
            }

            return tDeserilaze;
        }
    }
}
