/*
 * Hashes a string's UTF-8 bytes with MD5 or SHA-1 and returns the digest as uppercase hex text.
 * The two methods differ only in the separator between hex pairs. FileCrypt uses the spaced form
 * to derive its key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolraDex.Framework.Security
{
    /// <summary>
    /// Hash加密算法类
    /// </summary>
    public static class Hash
    {
        /// <summary>
        /// 所支持的散列函数算法.
        /// </summary>
        public enum algorithm
        {
            /// <summary>MD5</summary>
            MD5,
            /// <summary>SHA1</summary>
            SHA1
        }

        /// <summary>
        /// 获取hash值
        /// </summary>
        /// <param name="toHashString">待加密的字符串</param>
        /// <param name="al">Hash加密算法</param>
        /// <returns></returns>
        public static string GetHashValue(string toHashString, algorithm al)
        {
            byte[] toHash = Encoding.UTF8.GetBytes(toHashString);
            // The enum member's name is passed to HashAlgorithm.Create as the algorithm name, so
            // member names must stay equal to names the platform recognizes.
            HashAlgorithm ha = System.Security.Cryptography.HashAlgorithm.Create(al.ToString());
            byte[] hash = ha.ComputeHash(toHash);

            // BitConverter yields pairs such as "AB-CD"; replacing dashes with spaces gives 47
            // characters for MD5 and 59 for SHA-1.
            string hashhasString = BitConverter.ToString(hash).Replace("-", " ");
            return hashhasString;
        }

        /// <summary>
        /// 获取hash值
        /// </summary>
        /// <param name="toHashString">待加密的字符串</param>
        /// <param name="al">Hash加密算法</param>
        /// <returns></returns>
        public static string GetHashValueWithTrim(string toHashString, algorithm al)
        {
            byte[] toHash = Encoding.UTF8.GetBytes(toHashString);
            HashAlgorithm ha = System.Security.Cryptography.HashAlgorithm.Create(al.ToString());
            byte[] hash = ha.ComputeHash(toHash);

            // Without separators an MD5 digest is 32 characters and a SHA-1 digest 40.
            string hashhasString = BitConverter.ToString(hash).Replace("-", "");
            return hashhasString;
        }
    }
}
