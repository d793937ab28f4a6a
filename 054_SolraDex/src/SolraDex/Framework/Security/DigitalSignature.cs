/*
 * Signs data with an RSA private key over a SHA-1 hash and verifies such signatures with the
 * matching public key. Keys are passed as RSA XML key strings, such as those produced by
 * ToXmlString. The string overloads encode text as UTF-8 and carry the signature as Base64. The
 * byte overloads work on raw arrays. Every failure inside the try is printed to the console and
 * reported as null or false.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolraDex.Framework.Security
{
    /// <summary>
    /// <para>数字签名类</para>
    /// <para>
    /// 公钥和私钥是成对出现,它们是加密和解密的约定，
    /// 公钥加密的内容可以用私钥解密（反过来亦可），另外保管私钥的一方还可以用它对内容进行数字签名，
    /// 这就是法律上通常所说的签名，因为私钥只有一方拥有，所以签名与证书有同样的作用。只不过这样对文件、
    /// 数据的签名是一种电子商务中的电子签名技术。
    /// </para>
    /// </summary>
    public class DigitalSignature
    {
        /// <summary>
        /// 生成数字签名
        /// </summary>
        /// <param name="toSignString">准备签名的字符串</param>
        /// <param name="privateKeyXml">私钥</param>
        /// <returns></returns>
        public string hashAndSign(string toSignString, string privateKeyXml)
        {
            // UTF-8 is also used by the string validateSignature; both sides must encode
            // identically or verification fails.
            byte[] toSign = Encoding.UTF8.GetBytes(toSignString);
            try
            {
                RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider();
                // The XML must contain private parameters; with a public-only key SignData throws,
                // and the catch returns null.
                rsaCsp.FromXmlString(privateKeyXml);
                byte[] signed = rsaCsp.SignData(toSign, new SHA1CryptoServiceProvider());

                // Base64 makes the signature storable as text; the string validateSignature
                // decodes it back.
                string signedString = Convert.ToBase64String(signed);
                return signedString;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="toValidateString">待验证的字符串</param>
        /// <param name="signedString">数字签名</param>
        /// <param name="publicKeyXml">公钥</param>
        /// <returns></returns>
        public bool validateSignature(string toValidateString, string signedString, string publicKeyXml)
        {
            // This decoding sits outside the try, so malformed Base64 throws FormatException to
            // the caller instead of returning false.
            byte[] signed = Convert.FromBase64String((signedString));
            byte[] toValidate = Encoding.UTF8.GetBytes(toValidateString);
            try
            {
                RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider();
                rsaCsp.FromXmlString(publicKeyXml);

                // Returns false when data, signature or key do not match; exceptions such as a
                // malformed key also end as false.
                return rsaCsp.VerifyData(toValidate, new SHA1CryptoServiceProvider(), signed);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }


        /// <summary>
        /// 生成数字签名
        /// </summary>
        /// <param name="toSignByte">准备签名的数据</param>
        /// <param name="privateKeyXml">私钥</param>
        /// <returns></returns>
        public byte[] hashAndSign(byte[] toSignByte, string privateKeyXml)
        {
            byte[] toSign = toSignByte;
            try
            {
                RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider();
                rsaCsp.FromXmlString(privateKeyXml);
                // Same as the string overload but without text encoding or Base64, returning the
                // raw signature bytes.
                byte[] signed = rsaCsp.SignData(toSign, new SHA1CryptoServiceProvider());
                return signed;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="toValidateByte">待验证的数据</param>
        /// <param name="signedByte">数字签名</param>
        /// <param name="publicKeyXml">公钥</param>
        /// <returns></returns>
        public bool validateSignature(byte[] toValidateByte, byte[] signedByte, string publicKeyXml)
        {
            byte[] signed = signedByte;
            byte[] toValidate = toValidateByte;
            try
            {
                RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider();
                rsaCsp.FromXmlString(publicKeyXml);

                // Expects the raw bytes produced by the byte overload of hashAndSign and the
                // matching public key.
                return rsaCsp.VerifyData(toValidate, new SHA1CryptoServiceProvider(), signed);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }
    }
}
