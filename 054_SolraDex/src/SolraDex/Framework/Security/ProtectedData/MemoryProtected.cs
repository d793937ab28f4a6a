/*
 * Protects a string with ProtectedMemory, which encrypts a byte array in place and needs a length
 * that is a multiple of 16. Encrypt pads with NUL characters, converts to ASCII, protects the
 * array and returns Base64. Decrypt reverses these steps and trims the padding. The same scope,
 * and for narrower scopes the same process or logon session, is needed to decrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolraDex.Framework.Security.ProtectedData
{
    /// <summary>
    /// 内存数据保护类型。
    /// </summary>
    public class MemoryProtected
    {
        #region 用于字符串加密的对称加密算法

        /// <summary>
        /// 不足16位补全操作时的字符串长度。
        /// </summary>
        private int lenght;

        /// <summary>
        /// 内存数据保护加密函数。
        /// </summary>
        /// <param name="toEncryptString">待加密的字符串。</param>
        /// <param name="scope">内存数据保护范围类型。</param>
        /// <returns>加密后的字符串。</returns>
        public string Encrypt(string toEncryptString, MemoryProtectionScope scope)
        {
            // 获得字符串的长度
            lenght = toEncryptString.Length;
            // 如果字符串的长度不是16的整数倍，以 ‘\0’ 补足
            // 这是由于該加密API加密时必须是16的整数倍
            if (lenght % 16 != 0)
            {
                // Pads to the next multiple of 16; a 20-character string becomes 20 + (16 - 4) =
                // 32 characters, while lengths 0 and 16 are left unchanged.
                toEncryptString = toEncryptString.PadRight(lenght + (16 - (lenght % 16)), '\0');
            }
            // ASCII gives one byte per character, keeping the padded length a multiple of 16;
            // non-ASCII characters become '?' and do not round-trip.
            byte[] toEncryptByte = Encoding.ASCII.GetBytes(toEncryptString);
            if (toEncryptByte.Length < 0) throw new ArgumentException("toEncryptByte");
            if (toEncryptByte == null) throw new ArgumentNullException("toEncryptByte");

            // 调用内存保护，即加密byte数组对象
            ProtectedMemory.Protect(toEncryptByte, scope);
            // Protect overwrote toEncryptByte with ciphertext, so that array is what gets encoded.
            return Convert.ToBase64String(toEncryptByte);
        }



        /// <summary>
        /// 内存数据保护解密函数。
        /// </summary>
        /// <param name="toDecryptString">待解密的字符串。</param>
        /// <param name="scope">内存数据保护范围类型。</param>
        /// <returns>解密后的字符串。</returns>
        public string Decrypt(string toDecryptString, MemoryProtectionScope scope)
        {
            byte[] toDecryptByte = Convert.FromBase64String(toDecryptString);
            if (toDecryptByte.Length < 0) throw new ArgumentException("toDecryptByte");
            if (toDecryptByte == null) throw new ArgumentNullException("toDecryptByte");
            // 调用内存保护，即解密byte数组对象
            ProtectedMemory.Unprotect(toDecryptByte, scope);
            // TrimEnd strips the padding, but also any NUL characters the original string ended
            // with.
            return Encoding.ASCII.GetString(toDecryptByte).TrimEnd('\0');
        }
        #endregion
    }
}
