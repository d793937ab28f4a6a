/*
 * Encrypts and decrypts ASCII strings with Rijndael (AES, 128-bit block) under one static 32-byte
 * key and 16-byte IV, and carries the ciphertext as Base64 text. Encrypt and Decrypt each build a
 * fresh provider, stream the bytes through a CryptoStream over a MemoryStream, then release the
 * transform and provider. A string decrypts only if Encrypt produced it under the same saved key
 * and IV.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
namespace SolraDex.Security
{
    /// <summary>
    /// A cryptographic standard manager.
    /// </summary>
    public class CryptoString
    {
        /// <summary>
        /// Every member is static, so the private constructor stops any instance from being
        /// created.
        /// </summary>
        private CryptoString() { }

        /// <summary>
        /// Holds 32 bytes, which gives a 256-bit key, and both Encrypt and Decrypt read it.
        /// </summary>
        private static byte[] savedKey = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        //************************************
        // SHARED VECTOR KEY
        //************************************
        private static byte[] savedIV = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        //************************************//
        //CRYPTOGRAPHIC SERVICE PROVIDERS
        //************************************

        private static void RdGenerateSecretKey(RijndaelManaged rdProvider)
        {
            // This runs only when no key is saved, and the key it generates then stays in place
            // for every later call.
            if (CryptoString.savedKey == null)
            {
                rdProvider.KeySize = 256; // 256/8 = 32 bytes
                rdProvider.GenerateKey();
                CryptoString.savedKey = rdProvider.Key;
                foreach (byte t in rdProvider.Key)
                    Console.Write(t + ",");
            }
        }

        /// <summary>
        /// This keeps the provider's default IV size of 16 bytes, which matches the 128-bit block
        /// size.
        /// </summary>
        private static void RdGenerateSecretInitVector(RijndaelManaged rdProvider)
        {
            if (CryptoString.savedIV == null)
            {
                rdProvider.GenerateIV();
                CryptoString.savedIV = rdProvider.IV;
                Console.WriteLine("iv");
                foreach (byte t in rdProvider.IV)
                    Console.Write(t + ",");
            }
        }

        //-------------------------------------
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="originalStr">源字符</param>
        /// <returns></returns>
        public static String Encrypt(string originalStr)
        {
            // Decrypt also uses ASCII, so the two methods agree on how text maps to bytes.
            byte[] inputByteArray = Encoding.ASCII.GetBytes(originalStr);
            byte[] resultArray = new byte[0];

            MemoryStream mStream = new MemoryStream(inputByteArray.Length);
            RijndaelManaged rdProvider = new RijndaelManaged();

            // The provider is given its key and IV explicitly below, so these fields must hold
            // values before the encryptor is created.
            if (CryptoString.savedKey == null || CryptoString.savedIV == null)
            {
                CryptoString.RdGenerateSecretKey(rdProvider);
                CryptoString.RdGenerateSecretInitVector(rdProvider);
            }
            // The encryptor receives copies of the saved arrays, not the shared static arrays
            // themselves.
            ICryptoTransform cTransform = rdProvider.CreateEncryptor(
                (byte[])CryptoString.savedKey.Clone(),
                (byte[])CryptoString.savedIV.Clone()
            );
            CryptoStream cStream = new CryptoStream(
                mStream,
                cTransform,
                CryptoStreamMode.Write
            );
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            // This writes the final padded block, so "abc" (3 bytes) becomes 16 bytes of
            // ciphertext and then 24 Base64 characters.
            cStream.FlushFinalBlock();
            resultArray = mStream.ToArray();
            mStream.Close();
            cStream.Close();

            cTransform.Dispose();
            rdProvider.Clear();
            string encryptedStr = Convert.ToBase64String(resultArray);
            return encryptedStr;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="encryptedStr">密文</param>
        /// <returns></returns>
        public static String Decrypt(string encryptedStr)
        {
            // Bad Base64 input makes FromBase64String throw before any decryption is attempted.
            byte[] outputByteArray = Convert.FromBase64String(encryptedStr);
            // The buffer can hold the whole plaintext, because padding never makes the plaintext
            // longer than the ciphertext.
            byte[] resultArray = new byte[outputByteArray.Length];

            RijndaelManaged rdProvider = new RijndaelManaged();
            MemoryStream mStream = new MemoryStream(outputByteArray);
            // This throws instead of generating a key, because a new key could not decrypt text
            // that was encrypted earlier.
            if (CryptoString.savedKey == null || CryptoString.savedIV == null)
                throw new NullReferenceException("savedKey and savedIV must be non-null.");
            ICryptoTransform cTransform = rdProvider.CreateDecryptor(
                (byte[])CryptoString.savedKey.Clone(),
                (byte[])CryptoString.savedIV.Clone()
            );
            CryptoStream cStream = new CryptoStream(
                mStream,
                cTransform,
                CryptoStreamMode.Read
            );
            // Padding is removed during the read, so readCount is the plaintext length, for
            // example 3 for the 16-byte ciphertext of "abc".
            int readCount = cStream.Read(resultArray, 0, resultArray.Length);
            mStream.Close();
            cStream.Close();
            cTransform.Dispose();
            rdProvider.Clear();
            // Only the first readCount bytes are decoded, so the unused zero bytes at the end of
            // the buffer are left out of the result.
            string decryptedStr = Encoding.ASCII.GetString(resultArray, 0, readCount);
            return decryptedStr;
        }
        //-------------------------------------
    }
}
