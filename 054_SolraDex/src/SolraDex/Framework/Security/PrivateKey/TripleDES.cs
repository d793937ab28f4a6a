/*
 * Encrypts and decrypts strings with Triple DES, producing and consuming Base64. It works in two
 * ways: with a key and IV fixed by the constructor or the Key and IV properties, or with key and
 * IV text passed to each call. Key and IV text is cut or space-padded to the provider's default
 * sizes of 24 and 8 bytes and then UTF-8 encoded. All methods share one provider field. The
 * per-call overloads replace it with a fresh provider, and every method sets Key and IV just
 * before creating a transform, so the two styles can be mixed on one instance. Any failure is
 * rethrown as a plain Exception with the original as its inner exception.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Security;

namespace SolraDex.Framework.Security.PrivateKey
{
    /// <summary>
    /// TripleDES 对称性加密算法
    /// </summary>
    public class TripleDES
    {
        /// <summary>
        /// This leaves the key and iv fields null, so Key and IV must be set before the
        /// one-argument Encrypt or Decrypt. Otherwise setting the provider's Key fails, and the
        /// error comes back wrapped.
        /// </summary>
        public TripleDES()
        {
            tripledesmanaged = new TripleDESCryptoServiceProvider();
        }
        /// <param name="key">密钥</param>
        /// <param name="iv">向量</param>
        public TripleDES(string key,string iv)
        {
            tripledesmanaged = new TripleDESCryptoServiceProvider();
            string strKey = key;
            string strIV = iv;
            // A new provider generates a random key and IV, but only their lengths (24 and 8 bytes
            // by default) are used, to size the text.
            byte[] btaryKey = tripledesmanaged.Key;
            byte[] btaryIV = tripledesmanaged.IV;
            //对IV密钥和加密密钥进行处理
            if (strKey.Length > btaryKey.Length)
            {
                strKey = strKey.Substring(0, btaryKey.Length);
            }
            else
            {
                // Text of exactly the right length passes through PadRight unchanged. For example,
                // key "secret" becomes "secret" plus 18 spaces.
                strKey = strKey.PadRight(btaryKey.Length, ' ');
            }
            if (strIV.Length > btaryIV.Length)
            {
                strIV = strIV.Substring(0, btaryIV.Length);
            }
            else
            {
                strIV = strIV.PadRight(btaryIV.Length, ' ');
            }
            
            this.key = Encoding.UTF8.GetBytes(strKey);
            // UTF-8 can give more than one byte per character, so the arrays are resized to
            // exactly 24 and 8 bytes, dropping any extra bytes.
            Array.Resize(ref this.key, btaryKey.Length);
            this.iv = Encoding.UTF8.GetBytes(strIV);
            Array.Resize(ref this.iv, btaryIV.Length);
        }
        /// <summary>
        /// This field is shared by every method, and the per-call overloads swap in a new instance.
        /// </summary>
        private SymmetricAlgorithm tripledesmanaged;
        private byte[] key;
        private byte[] iv;

        /// <summary>
        /// Setting Key replaces the bytes used by the one-argument Encrypt and Decrypt. The value
        /// must be a valid Triple DES key length, or those calls fail.
        /// </summary>
        public byte[] Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        /// <summary>
        /// This is the IV used by the one-argument overloads, and it must be 8 bytes to match the
        /// block size.
        /// </summary>
        public byte[] IV
        {
            get
            {
                return iv;
            }

            set
            {
                iv = value;
            }
        }
        
        #region 加密方法
        /// <summary>
        /// 加密方法
        /// </summary>
        /// <param name="toEncryptString">需要加密的字符串</param>
        /// <param name="key">加密密钥</param>
        /// <param name="iv">加密向量</param>
        /// <returns></returns>
        public string Encrypt(string toEncryptString,string key,string iv)
        {
            try
            {
                // Replacing the shared provider also affects later calls on this instance. Later
                // one-argument calls still use the stored key and iv, because they set them on
                // whichever provider is current.
                tripledesmanaged = new TripleDESCryptoServiceProvider();
                string strKey = key;
                string strIV = iv;
                byte[] btaryKey = tripledesmanaged.Key;
                byte[] btaryIV = tripledesmanaged.IV;
                //对IV密钥和加密密钥进行处理
                if (strKey.Length > btaryKey.Length)
                {
                    strKey = strKey.Substring(0, btaryKey.Length);
                }
                else
                {
                    strKey = strKey.PadRight(btaryKey.Length, ' ');
                }
                if (strIV.Length > btaryIV.Length)
                {
                    strIV = strIV.Substring(0, btaryIV.Length);
                }
                else
                {
                    strIV = strIV.PadRight(btaryIV.Length, ' ');
                }

                // Unlike the constructor, these bytes are not resized. Every character of the key
                // and IV text must therefore encode to one UTF-8 byte to reach 24 and 8 bytes.
                byte[] rgbKey = Encoding.UTF8.GetBytes(strKey);
                byte[] rgbIV = Encoding.UTF8.GetBytes(strIV);

                byte[] inputByteArray = Encoding.UTF8.GetBytes(toEncryptString);
                MemoryStream mStream = new MemoryStream();
                tripledesmanaged.Key = rgbKey;
                tripledesmanaged.IV = rgbIV;
                ICryptoTransform transform = tripledesmanaged.CreateEncryptor();
                CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock pads and writes the last 8-byte block. Empty input yields one
                // block, which is a 12-character Base64 string.
                cStream.FlushFinalBlock();
                mStream.Close();
                byte[] retByteArray = mStream.ToArray();
                
                return Convert.ToBase64String(retByteArray);
            }
            catch (Exception ex)
            {
                // The message includes the full text of the original exception, which is also kept
                // as the inner exception.
                throw new Exception("加密失败！错误信息：" + ex.ToString(), ex);
            }
        }
        public string Encrypt(string toEncryptString)
        {
            try
            {
                byte[] inputByteArray = Encoding.UTF8.GetBytes(toEncryptString);
                MemoryStream mStream = new MemoryStream();
                // Key and IV are set on every call because a per-call overload may have replaced
                // the provider and its key since construction.
                tripledesmanaged.Key = key;
                tripledesmanaged.IV = iv;
                ICryptoTransform transform = tripledesmanaged.CreateEncryptor();
                CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                mStream.Close();
                byte[] retByteArray = mStream.ToArray();

                return Convert.ToBase64String(retByteArray);
            }
            catch (Exception ex)
            {
                throw new Exception("加密失败！错误信息：" + ex.ToString(), ex);
            }
        }
        #endregion

        #region 解密方法
        /// <summary>
        /// 解密方法
        /// </summary>
        /// <param name="toDecryptString">要解密的字符串</param>
        /// <param name="key">解密密钥</param>
        /// <param name="iv">解密向量</param>
        /// <returns></returns>
        public string Decrypt(string toDecryptString,string key,string iv)
        {
            try
            {
                // The same sizing as in Encrypt applies, so the same key and IV text reproduces
                // the same bytes used to encrypt.
                tripledesmanaged = new TripleDESCryptoServiceProvider();
                string strKey = key;
                string strIV = iv;
                byte[] btaryKey = tripledesmanaged.Key;
                byte[] btaryIV = tripledesmanaged.IV;
                //对IV密钥和加密密钥进行处理
                if (strKey.Length > btaryKey.Length)
                {
                    strKey = strKey.Substring(0, btaryKey.Length);
                }
                else
                {
                    strKey = strKey.PadRight(btaryKey.Length, ' ');
                }
                if (strIV.Length > btaryIV.Length)
                {
                    strIV = strIV.Substring(0, btaryIV.Length);
                }
                else
                {
                    strIV = strIV.PadRight(btaryIV.Length, ' ');
                }

                byte[] rgbKey = Encoding.UTF8.GetBytes(strKey);
                byte[] rgbIV = Encoding.UTF8.GetBytes(strIV);

                // Non-Base64 input throws FormatException here, which the catch below wraps.
                byte[] inputByteArray = Convert.FromBase64String(toDecryptString);
                MemoryStream mStream = new MemoryStream(inputByteArray, 0, inputByteArray.Length);
                tripledesmanaged.Key = rgbKey;
                tripledesmanaged.IV = rgbIV;
                ICryptoTransform transform = tripledesmanaged.CreateDecryptor();
                CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Read);
                // StreamReader reads the decrypted bytes as UTF-8 by default, matching how Encrypt
                // encoded the text.
                StreamReader sr = new StreamReader(cStream);
                string decryptstr = sr.ReadToEnd();

                return decryptstr;
            }
            catch (Exception ex)
            {
                throw new Exception("解密失败！错误信息：" + ex.ToString(), ex);
            }
        }
        public string Decrypt(string toDecryptString)
        {
            try
            {
                byte[] inputByteArray = Convert.FromBase64String(toDecryptString);
                MemoryStream mStream = new MemoryStream(inputByteArray, 0, inputByteArray.Length);
                // This uses the key and iv fields from the constructor or the properties, not the
                // text passed to any earlier per-call method.
                tripledesmanaged.Key = key;
                tripledesmanaged.IV = iv;
                ICryptoTransform transform = tripledesmanaged.CreateDecryptor();
                CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Read);
                StreamReader sr = new StreamReader(cStream);
                string decryptstr = sr.ReadToEnd();

                return decryptstr;
            }
            catch (Exception ex)
            {
                throw new Exception("解密失败！错误信息：" + ex.ToString(), ex);
            }
        }
        #endregion
    }
}
