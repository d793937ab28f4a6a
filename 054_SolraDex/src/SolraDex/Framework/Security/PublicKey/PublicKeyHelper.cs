/*
 * Generates one RSA key pair per instance and writes it as XML key text through XML.CreateXML. A
 * private-key file and a public-key file match only when both come from the same instance.
 */
using System.Security.Cryptography;
using SolraDex.Framework.IO;

namespace SolraDex.Framework.Security.PublicKey
{
    /// <summary>
    /// 公用密帮助类
    /// </summary>
    public class PublicKeyHelper
    {
        /// <summary>
        /// Created in the constructor and never replaced, so both methods export the same key pair.
        /// </summary>
        private RSACryptoServiceProvider rsa;

        /// <summary>
        /// 初始化PublicKeyHelper类的新实例，生成新的密钥对
        /// </summary>
        public PublicKeyHelper()
        {
            this.rsa = new RSACryptoServiceProvider();
        }

        /// <summary>
        /// 获取私钥文件
        /// </summary>
        /// <param name="fullName"></param>
        public void GetPrivateKeyWithXMLFile(string fullName)
        {
            XML.CreateXML(fullName, this.rsa.ToXmlString(true));
        }

        /// <summary>
        /// 获取公钥文件
        /// </summary>
        /// <param name="fullName"></param>
        public void GetPublicKeyWithXMLFile(string fullName)
        {
            XML.CreateXML(fullName, this.rsa.ToXmlString(false));
        }
    }
}
