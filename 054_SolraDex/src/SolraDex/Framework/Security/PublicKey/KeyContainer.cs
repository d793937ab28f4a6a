/*
 * Manages RSA key pairs stored in named CSP key containers. Constructing an
 * RSACryptoServiceProvider with a container name loads the pair stored under that name, or creates
 * and persists a new one if none exists. Each method therefore works only through that
 * construction step. The delete method is the one that turns persistence off.
 */
using System.Security.Cryptography;

namespace SolraDex.Framework.Security.PublicKey
{
    /// <summary>
    /// 密钥容器类
    /// </summary>
    public class KeyContainer
    {

        /// <summary>
        /// 公钥和私钥是成对出现,它们是加密和解密的约定，
        /// 公钥加密的内容可以用私钥解密（反过来亦可），另外保管私钥的一方还可以用它对内容进行数字签名，
        /// 这就是法律上通常所说的签名，因为私钥只有一方拥有，所以签名与证书有同样的作用。只不过这样对文件、数据的签名是一种电子商务中的电子签名技术。
        /// </summary>
        /// <param name="containerName">秘钥容器名称</param>
        public void GenerateKeySaveInContainer(string containerName)
        {
            //卸载和装载密钥仅用于 RSA 和 DSA 算法,系统安全 -〉加密文件系统
            CspParameters parm = new CspParameters() { KeyContainerName = containerName };
            // Construction alone creates and persists the key pair; the object is not used
            // afterwards.
            RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider(parm);
        }

        /// <summary>
        /// 在密钥容器里获取密钥
        /// </summary>
        /// <param name="containerName">密钥容器名称</param>
        public string GetKeyFromContainer(string containerName)
        {
            CspParameters parm = new CspParameters() { KeyContainerName = containerName };
            RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider(parm);
            // true includes the private parameters, so the returned XML can both sign and decrypt.
            string keyValue = rsaCsp.ToXmlString(true); //获取公匙和私匙
            return keyValue;
        }

        /// <summary>
        /// 获取容器中公钥
        /// </summary>
        /// <param name="containerName">密钥容器名称</param>
        /// <returns></returns>
        public string GetPublicKeyFromContainer(string containerName)
        {
            CspParameters parm = new CspParameters() { KeyContainerName = containerName };
            RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider(parm);
            // false exports only the public modulus and exponent.
            string keyValue = rsaCsp.ToXmlString(false); //只获取公匙(false表示不获取私钥)
            return keyValue;
        }

        /// <summary>
        /// 密钥容器不再使用要删除它
        /// </summary>
        /// <param name="containerName">密钥容器名称</param>
        public void DeleteKeyFromContainer(string containerName)
        {
            CspParameters parm = new CspParameters() { KeyContainerName = containerName };
            RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider(parm);
            // Turning persistence off and then calling Clear removes the container; a later access
            // with the same name creates a different key pair.
            rsaCsp.PersistKeyInCsp = false; //删除容器
            rsaCsp.Clear();
        }

    }
}
