/*
 * Encrypts and decrypts strings with RijndaelManaged, using one stored key and IV shared by every
 * call. Encrypt passes the UTF-8 bytes through a CryptoStream and returns Base64, and Decrypt
 * reverses those steps, so only text produced with the same key and IV decrypts correctly. Both
 * methods clone the stored arrays before handing them to the provider and clear the provider
 * afterwards.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace SolraDex.ezWeb.Util {
    /// <summary>
    /// 用于加密解密的工具类
    /// </summary>
    public class CryptoString {
        /// <summary>
        /// Private so the class is used only through its static methods.
        /// </summary>
        private CryptoString() {
        }

        // 占位：请替换为实际的向量与密钥
        private static byte[] savedIV = new byte[16];
        /// <summary>
        /// 32 bytes is a 256-bit key, and the IV's 16 bytes match the 128-bit block size that
        /// RijndaelManaged uses by default.
        /// </summary>
        private static byte[] savedKey = new byte[32];

        #region Public methods

        /// <summary>
        /// 	解密字符串
        /// </summary>
        /// <param name="encryptedStr"></param>
        /// <returns></returns>
        public static string Decrypt(string encryptedStr) {
            // Throws FormatException if the input is not valid Base64.
            byte[] inputData = System.Convert.FromBase64String(encryptedStr);
            byte[] dataBuffer = new byte[inputData.Length];
            RijndaelManaged rdProvider = new RijndaelManaged();
            MemoryStream memStreamSource = new MemoryStream(inputData);
            if (savedKey == null || savedIV == null) {
                throw new NullReferenceException("savedKey and savedIV must be non-null.");
            }
            ICryptoTransform cryptor = rdProvider.CreateDecryptor(
                (byte[])savedKey.Clone(), (byte[])savedIV.Clone());
            CryptoStream cryptoStream = new CryptoStream(
                memStreamSource, cryptor, CryptoStreamMode.Read);
            // Removing the padding leaves the plaintext no longer than the ciphertext, so a buffer
            // of the input length is large enough, and readCount limits how many bytes are
            // decoded.
            int readCount = cryptoStream.Read(dataBuffer, 0, dataBuffer.Length);
            memStreamSource.Close();
            cryptoStream.Close();
            cryptor.Dispose();
            rdProvider.Clear();
            return Encoding.UTF8.GetString(dataBuffer, 0, readCount);
        }

        /// <summary>
        /// 	加密字符串
        /// </summary>
        /// <param name="originalStr"></param>
        /// <returns></returns>
        public static string Encrypt(string originalStr) {
            byte[] inputData = Encoding.UTF8.GetBytes(originalStr);
            byte[] dataBuffer = new byte[0];
            MemoryStream memStreamSource = new MemoryStream(inputData.Length);
            RijndaelManaged rdProvider = new RijndaelManaged();
            // New values are generated only for a null stored array, and each generator keeps what
            // it produces, so later calls reuse it.
            if (savedKey == null || savedIV == null) {
                RdGenerateSecretKey(rdProvider);
                RdGenerateSecretInitVector(rdProvider);
            }
            ICryptoTransform encryptor = rdProvider.CreateEncryptor(
                (byte[])savedKey.Clone(), (byte[])savedIV.Clone());
            CryptoStream cryptoStream = new CryptoStream(
                memStreamSource, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(inputData, 0, inputData.Length);
            // Writes the final padded block; without this call ToArray would miss the last block
            // of ciphertext.
            cryptoStream.FlushFinalBlock();
            dataBuffer = memStreamSource.ToArray();
            memStreamSource.Close();
            cryptoStream.Close();
            encryptor.Dispose();
            rdProvider.Clear();
            return Convert.ToBase64String(dataBuffer);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// 	RDVector的内部向量，可由默认的变换得出
        /// </summary>
        /// <param name="rdProvider"></param>
        private static void RdGenerateSecretInitVector(RijndaelManaged rdProvider) {
            if (savedIV == null) {
                rdProvider.GenerateIV();
                savedIV = rdProvider.IV;
                // Also prints the generated IV bytes to the console as a comma-separated list.
                System.Console.WriteLine("iv");
                foreach (byte bt in rdProvider.IV)
                    System.Console.Write(bt + ",");
            }
        }

        /// <summary>
        /// 	生成Rijndael/Rijndael算法的加密向量图
        /// </summary>
        /// <param name="rdProvider"></param>
        private static void RdGenerateSecretKey(RijndaelManaged rdProvider) {
            if (savedKey == null) {
                // Set before GenerateKey so the new key is 32 bytes, the same size as savedKey.
                rdProvider.KeySize = 256;
                rdProvider.GenerateKey();
                savedKey = rdProvider.Key;
            }
        }


        #endregion
    }
}
