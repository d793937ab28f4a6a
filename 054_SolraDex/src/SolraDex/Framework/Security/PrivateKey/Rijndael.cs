/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV fixed at construction from two
 * strings, each cut or space-padded to the sizes the algorithm generates by default. Encrypt turns
 * UTF-8 text into Base64 ciphertext and Decrypt reverses it. Both set the stored key and IV on the
 * one shared algorithm instance before building a transform.
 */
using System.Security.Cryptography;
using System.Text;
using System.Security;
using System.IO;

namespace SolraDex.Framework.Security.PrivateKey
{
    /// <summary>
    /// 数据加密(Rijndael实现)
    /// </summary>
    public class Rijndael
    {
        private SymmetricAlgorithm msmtcalgrthm;
        private byte[] key;
        private byte[] iv;

        /// <param name="skey">密钥字符</param>
        /// <param name="siv">向量字符</param>
        public Rijndael(string skey,string siv)
        {
            msmtcalgrthm = new RijndaelManaged();
            string pwd = skey;
            //将输入的字符串截断或补齐成与密钥向量长度一致的字符,并写入二进制数组
            msmtcalgrthm.GenerateKey();
            // Only the length of the generated key (32 bytes by default for RijndaelManaged) is
            // used. For example, skey "abc" is padded with 29 spaces to 32 characters.
            byte[] btaryKey = msmtcalgrthm.Key;
            if (pwd.Length > btaryKey.Length)
            {
                pwd = pwd.Substring(0, btaryKey.Length);
            }
            else if (pwd.Length < btaryKey.Length)
            {
                pwd = pwd.PadRight(btaryKey.Length, ' ');
            }
            // ASCII gives one byte per character, with non-ASCII characters becoming '?', so the
            // array has exactly the key length.
            key = Encoding.ASCII.GetBytes(pwd);

            string vector = siv;
            //init.IV向量截断或补齐，并写入二进制数组
            msmtcalgrthm.GenerateIV();
            // The generated IV is 16 bytes, the default 128-bit block, and again only its length
            // matters.
            byte[] btaryIV = msmtcalgrthm.IV;
            int ls_ivnum = btaryIV.Length;
            if (vector.Length > ls_ivnum)
                vector = vector.Substring(0, ls_ivnum);
            else if (vector.Length < ls_ivnum)
                vector = vector.PadRight(ls_ivnum, ' ');
            iv = Encoding.ASCII.GetBytes(vector);
        }
   
        /// <summary>
        /// 加密算法
        /// </summary>
        /// <param name="pToEncrypt">待加密的字符串</param>
        /// <returns>加密后的密文</returns>
        public string Encrypt(string pToEncrypt)
        {
            byte[] inputdata = Encoding.UTF8.GetBytes(pToEncrypt);
            MemoryStream ms = new MemoryStream();
            msmtcalgrthm.Key = key;
            msmtcalgrthm.IV = iv;
            ICryptoTransform transform = msmtcalgrthm.CreateEncryptor();
            CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
            cs.Write(inputdata, 0, inputdata.Length);
            // FlushFinalBlock writes the padded last block. Empty input still yields one 16-byte
            // block, which is a 24-character Base64 string.
            cs.FlushFinalBlock();
            ms.Close();
            // ToArray still returns the buffer after Close.
            byte[] stream = ms.ToArray();
            
            return System.Convert.ToBase64String(stream);
        }
        /// <summary>
        /// 解密算法
        /// </summary>
        /// <param name="pToDecrypt">待解密字符串</param>
        /// <returns>原始数据</returns>
        public string Decrypt(string pToDecrypt)
        {
            // Non-Base64 input throws FormatException here, before any decryption.
            byte[] inputdatabuffer = System.Convert.FromBase64String(pToDecrypt);
            MemoryStream ms = new MemoryStream(inputdatabuffer, 0, inputdatabuffer.Length);
            msmtcalgrthm.Key = key;
            msmtcalgrthm.IV = iv;
            ICryptoTransform transform = msmtcalgrthm.CreateDecryptor();
            CryptoStream cs = new CryptoStream(ms, transform, System.Security.Cryptography.CryptoStreamMode.Read);
            // StreamReader decodes the plaintext as UTF-8 by default, matching how Encrypt encoded
            // it.
            StreamReader sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }
    }
}
