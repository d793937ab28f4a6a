/*
 * Protects strings with the Windows data protection API through ProtectedData, using the
 * constructor's key as additional entropy. Output is Base64 text. Decrypting needs the same key
 * string and scope, and for CurrentUser scope the same user account. Text is converted as ASCII
 * both ways.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolraDex.Framework.Security.ProtectedData
{
    /// <summary>
    /// 数据流保护类型。
    /// </summary>
    public class StreamProtected
    {
        /// <summary>
        /// 用于数据加密的 byte[] 密钥。
        /// </summary>
        private byte[] key;
        
        /// <summary>
        /// 带密钥的构建方法
        /// </summary>
        /// <param name="key">数据加密密钥</param>
        public StreamProtected(string key)
        {
            // These bytes are the optional entropy; Unprotect fails with CryptographicException
            // unless given the same bytes used by Protect.
            byte[] bytes = Encoding.ASCII.GetBytes(key);
            this.key = bytes;
        }
        
        /// <summary>
        /// 数据流保护加密方法。
        /// </summary>
        /// <param name="toEncryptString">待加密的数据流。</param>
        /// <param name="scope">数据保护范围类型。</param>
        /// <returns>加密后的数据流。</returns>
        public string Encrypt(string toEncryptString, DataProtectionScope scope)
        {
            // 原始数据由字符串转化为byte数据对象
            byte[] originalDatas = Encoding.ASCII.GetBytes(toEncryptString);

            // 配置加密引擎
            byte[] encryptedDatas = System.Security.Cryptography.ProtectedData.Protect(originalDatas, key, scope);

            // 以 base64 编码加密结果，得到可保存的字符串
            string encryptedStringData = Convert.ToBase64String(encryptedDatas);

            // The Base64 text is what Decrypt expects back.
            return encryptedStringData;
        }

        /// <summary>
        /// 数据流保护解密函数。
        /// </summary>
        /// <param name="toDecryptString">待解密的数据流。</param>
        /// <param name="scope">数据保护的范围类型。</param>
        /// <returns>解密后的数据流。</returns>
        public string Decrypt(string toDecryptString, DataProtectionScope scope)
        {
            // 数据转换
            byte[] encryptedDatas = System.Convert.FromBase64String(toDecryptString);

            // 配置解密引擎。
            byte[] decryptedDatas = System.Security.Cryptography.ProtectedData.Unprotect(encryptedDatas, key, scope);

            // Non-ASCII characters were already turned into '?' when encrypting, so only ASCII
            // text returns unchanged.
            string decryptedStringData = Encoding.ASCII.GetString(decryptedDatas);

            return decryptedStringData;
        }
    }
}
