/*
 * Encrypts and decrypts strings with DES, deriving the key and IV from two strings cut or padded
 * to the algorithm's sizes. Encrypt takes UTF-8 text and gives ciphertext as Base64, and Decrypt
 * reverses that, so both sides must build the instance from the same key and iv strings.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Security.Cryptography;



namespace SolraDex.Framework.Security.PrivateKey
{
    public class DES
    {
        /// <summary>
        /// The provider's random Key and IV are only read for their lengths (8 bytes each for DES),
        /// and both are overwritten before every operation.
        /// </summary>
        SymmetricAlgorithm desmanaged = new DESCryptoServiceProvider();	//进行加密算法的对象
        byte[] key;			//密钥
        byte[] iv;			//初始化向量
        public DES(string key, string iv)
        {
            //为密钥和初始化向量赋值
            string key1 = key;
            string iv1 = iv;
            byte[] keybyte = desmanaged.Key;
            byte[] ivbyte = desmanaged.IV;
            // Key and IV are first fitted to 8 characters by cutting or padding with spaces, so
            // "abc" becomes "abc" followed by five spaces.
            if (key1.Length > keybyte.Length)
            {
                key1 = key1.Substring(0, keybyte.Length);
            }
            else
            {
                key1 = key1.PadRight(keybyte.Length, ' ');
            }
            if (iv1.Length > ivbyte.Length)
            {
                iv1 = iv1.Substring(0, ivbyte.Length);
            }
            else
            {
                iv1 = iv1.PadRight(ivbyte.Length, ' ');
            }
            //UTF8编码
            this.key = System.Text.Encoding.UTF8.GetBytes(key1);
            this.iv = System.Text.Encoding.UTF8.GetBytes(iv1);
            // Multi-byte UTF-8 characters can make more than 8 bytes, so the arrays are cut to 8
            // here. For example, two Chinese characters padded with six spaces encode to 12 bytes
            // and are trimmed to the first 8.
            Array.Resize(ref this.key, keybyte.Length);
            Array.Resize(ref this.iv, ivbyte.Length);
        }

        /// <summary>
        /// 加密函数
        /// </summary>
        /// <param name="toEncryptString"></param>
        /// <returns></returns>
        public string Encrypt(string toEncryptString)
        {
            //转换字符串为字节流
            byte[] plainStreamBytes = System.Text.Encoding.UTF8.GetBytes(toEncryptString);
            //内存流
            MemoryStream ms = new MemoryStream();
            //初始化对象的密钥和初始化矢量
            desmanaged.Key = key;
            // Key and IV are set again before each call because the one provider instance is
            // shared by Encrypt and Decrypt.
            desmanaged.IV = iv;
            //创建加密器
            ICryptoTransform encrypto = desmanaged.CreateEncryptor();
            //加密流
            CryptoStream cs = new CryptoStream(ms, encrypto, CryptoStreamMode.Write);
            //向加密流中写入一个字节数组
            cs.Write(plainStreamBytes, 0, plainStreamBytes.Length);
            //刷新缓冲区
            cs.FlushFinalBlock();
            //关闭内存流
            ms.Close();
            //得到加密后的字节流数组
            byte[] cipherBytes = ms.ToArray();
            //转换加密的字节流数据为64编码的字符串
            return System.Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// 解密函数
        /// </summary>
        /// <param name="toDecryptString">给定64编码的加密字符串</param>
        /// <returns></returns>
        public string Decrypt(string toDecryptString)
        {
            // Input that is not valid Base64 throws FormatException before any decryption starts.
            byte[] cipherText = System.Convert.FromBase64String(toDecryptString);
            MemoryStream ms = new MemoryStream(cipherText, 0, cipherText.Length);
            desmanaged.Key = key;
            desmanaged.IV = iv;
            ICryptoTransform encrypto = desmanaged.CreateDecryptor();
            CryptoStream cs = new CryptoStream(ms, encrypto, CryptoStreamMode.Read);
            System.IO.StreamReader sr = new StreamReader(cs);
            // The reader decodes the plaintext as UTF-8 by default, matching Encrypt. With a
            // mismatched key or IV, the padding check can throw CryptographicException or return
            // garbled text.
            return sr.ReadToEnd();
        }
    }
}
