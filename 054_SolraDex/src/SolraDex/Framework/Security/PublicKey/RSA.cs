/*
 * Performs raw RSA encryption and decryption of byte arrays, with the key given either as XML key
 * text or as RSAParameters. Each call builds a new provider from that key. Only
 * CryptographicException is caught; it is printed to the console and null is returned, and other
 * exception types reach the caller. The padding flag must be the same for encryption and
 * decryption.
 */
using System;
using System.Security.Cryptography;

namespace SolraDex.Framework.Security.PublicKey
{
    /// <summary>
    /// RSA非对称加密算法类
    /// 公开密钥(Public Key)与私有密钥(Private Key)是通过一种算法得到一个密钥对（即一个公钥和一个私钥），公开密钥是密钥对中公开的部分，私有密钥则是非公开的部分。
    /// 公开密钥与私有密钥在算法上是配对的，有一个加密，则另一个只能是解密，反之亦然。公开密钥和私钥的使用方法相当于你有一把钥匙和一把锁，把锁给别人，
    /// 当别人把重要的东西锁起来的时候，由于没有钥匙他也打不开，只有你自己用你的钥匙才能打开~
    /// 非对称算法的工作的机制是：用户A想收到用户B的加密信息，那么A和B都必须产生自己的密钥对，并且将它们的公开密钥传给对方，
    /// 私有密钥则自己留存。如果A想给B发送一个机密信件，那么A用B的的公开密钥进行加密，而B收到这封信后，自己的私有密钥解密。由于只有B拥有他的私有密钥，
    /// 因此信件只能由B一人解密出来。
    /// </summary>
    public class RSA
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="toEncryptString">待加密的字符串</param>
        /// <param name="XmlString">封装的对象XmlString</param>
        /// <param name="DoOAEPPadding">指定是否使用 OAEP 填充（只有运行 Microsoft Windows XP 或更高版本的计算机才支持 OAEP 填充）直接传入false</param>
        /// <returns></returns>
        public byte[] Encrypt(byte[] toEncryptString, string XmlString, bool DoOAEPPadding)
        {
            try
            {
                byte[] toEncryptArray = toEncryptString;
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                // Public-key XML is enough here; the decrypting side needs XML that includes
                // private parameters.
                rsa.FromXmlString(XmlString);
                // Input length is limited by the key size; without OAEP a 1024-bit key accepts at
                // most 128 - 11 = 117 bytes, and with OAEP 128 - 42 = 86. Longer input throws and
                // yields null, and the output is always 128 bytes for such a key.
                byte[] cipherbytes = rsa.Encrypt(toEncryptArray, DoOAEPPadding);
                return cipherbytes;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }


        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="toDecryptString">待解密字符串</param>
        /// <param name="XmlString">封装的对象XmlString</param>
        /// <param name="DoOAEPPadding">指定是否使用OAEP 填充（只有运行 Microsoft Windows XP 或更高版本的计算机才支持 OAEP 填充）  直接传入false</param>
        /// <returns></returns>
        public byte[] Decrypt(byte[] toDecryptString, string XmlString, bool DoOAEPPadding)
        {
            try
            {
                byte[] toDecryptArray = toDecryptString;
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                // Decryption needs the private parameters; a public-only key throws
                // CryptographicException, which becomes null.
                RSA.FromXmlString(XmlString);
                byte[] plainbytes = RSA.Decrypt(toDecryptArray, DoOAEPPadding);
                return plainbytes;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="toEncryptString">待加密的字符串</param>
        /// <param name="rsaKeyInfo">对象参数信息（RSA.ExportParameters(false);获取）</param>
        /// <param name="DoOAEPPadding">指定是否使用 OAEP 填充（只有运行 Microsoft Windows XP 或更高版本的计算机才支持 OAEP 填充）直接传入false</param>
        /// <returns></returns>

        public byte[] Encrypt(byte[] toEncryptString, RSAParameters rsaKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                byte[] toEncryptArray = toEncryptString;
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                // Parameters exported without private parts are enough to encrypt.
                rsa.ImportParameters(rsaKeyInfo);
                byte[] cipherbytes = rsa.Encrypt(toEncryptArray, DoOAEPPadding);
                return cipherbytes;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="toDecryptString">待解密的字符串</param>
        /// <param name="rsaKeyInfo">对象参数信息（RSA.ExportParameters(false);获取）</param>
        /// <param name="DoOAEPPadding">指定是否使用OAEP 填充（只有运行 Microsoft Windows XP 或更高版本的计算机才支持 OAEP 填充）  直接传入false</param>
        /// <returns></returns>
        public byte[] Decrypt(byte[] toDecryptString, RSAParameters rsaKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                byte[] toDecryptArray = toDecryptString;
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                // These parameters must include private parts, as from ExportParameters(true);
                // public-only parameters make Decrypt throw, and null is returned.
                RSA.ImportParameters(rsaKeyInfo);
                byte[] plainbytes = RSA.Decrypt(toDecryptArray, DoOAEPPadding);
                return plainbytes;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }
    }
}
