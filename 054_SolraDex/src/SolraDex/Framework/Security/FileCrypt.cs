/*
 * Encrypts and decrypts whole files with Triple DES. The key and IV are derived deterministically
 * from two strings, so a FileCrypt built with the same strings can decrypt what another encrypted.
 * Both methods stream the file in 1 MiB chunks through a CryptoStream. The cipher mode and padding
 * are the provider defaults.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SolraDex.Framework.Security
{
    /// <summary>
    /// 文件加密解密类
    /// </summary>
    public class FileCrypt
    {
        /// <summary>
        /// 三重DES加密服务提供程序,TripleDES 算法:由DES算法经过三次循环加密
        /// </summary><see href="http://msdn.microsoft.com/zh-cn/library/system.security.cryptography.tripledescryptoserviceprovider.aspx"/>
        private TripleDESCryptoServiceProvider tripleDes;

        /// <summary>
        /// 初始化<see cref="FileCrypt"/> class.
        /// </summary>
        /// <param name="key">密钥字符串</param>
        /// <param name="iv">向量字符串</param>
        public FileCrypt(string key, string iv)
        {
            //3DES：加密算法的密钥大小为64位，密钥的有效长度为8B，长度为128位的密钥长度为16B，长度为192位的密钥长度为24B.初始化向量的长度为8B
            //TripleDES 算法的密钥长度为128位或192位,获得密钥函数GenerateKey() ,获得初始化向量IV函数GenerateIV() .
            tripleDes = new TripleDESCryptoServiceProvider();

            // The key string becomes the SHA-1 hex text of the MD5 hex text of the input;
            // Hash.GetHashValue separates hex pairs with spaces, so SHA-1 gives 20 pairs and 19
            // spaces, 59 characters.
            key = Hash.GetHashValue(Hash.GetHashValue(key, Hash.algorithm.MD5), Hash.algorithm.SHA1);
            // The IV string goes SHA-1 then MD5, giving 16 pairs and 15 spaces, 47 characters.
            iv = Hash.GetHashValue(Hash.GetHashValue(iv, Hash.algorithm.SHA1), Hash.algorithm.MD5);

            // Reading Key and IV from a fresh provider yields randomly generated values; only
            // their lengths are used, to size the derived strings.
            byte[] k = tripleDes.Key;
            byte[] v = tripleDes.IV;
            //密钥长度重定位为默认密钥长度
            if (key.Length > k.Length)
            {
                // With the default 24-byte Triple DES key, the 59-character string is cut to its
                // first 24 characters; the IV string is likewise cut from 47 to 8.
                key = key.Substring(0, k.Length);
            }
            else
            {
                // Pads with spaces when the derived string is shorter than the required length.
                key = key.PadRight(k.Length, ' ');
            }

            //向量长度重定位为8
            if (iv.Length > v.Length)
            {
                iv = iv.Substring(0, v.Length);
            }
            else
            {
                iv = iv.PadRight(v.Length, ' ');
            }
            // The strings hold only hex digits and spaces, so ASCII maps each character to one
            // byte and the lengths match Key and IV exactly.
            tripleDes.Key = Encoding.ASCII.GetBytes(key);
            tripleDes.IV = Encoding.ASCII.GetBytes(iv);
        }

        /// <summary>
        /// 文件加密操作
        /// </summary>
        /// <param name="inputFilePath">未加密的文件名</param>
        /// <param name="outputFilePath">加密后保存的文件名</param>
        public void EncryptFile(string inputFilePath, string outputFilePath)
        {
            using (FileStream inputFile = new FileStream(inputFilePath, FileMode.Open, FileAccess.Read))
            {
                using (FileStream outputFile = new FileStream(outputFilePath, FileMode.Create, FileAccess.Write))
                {
                    //创建和3DES加密器兼容的加密变换
                    ICryptoTransform descyrptor = this.tripleDes.CreateEncryptor();
                    // Reads min(remaining, 1 MiB) per pass; a 2.5 MiB file is read as 1 MiB, 1
                    // MiB, then 0.5 MiB.
                    int bufferSize = 1024 * 1024;
                    byte[] buffer = new byte[bufferSize];//用于读取流的字数组
                    long filelength = inputFile.Length;
                    long restLen = 0; //记录已读取长度

                    using (BinaryReader reader = new BinaryReader(inputFile))
                    {
                        CryptoStream cryptostreamEncr = new CryptoStream(outputFile, descyrptor,
                            CryptoStreamMode.Write);
                        while (restLen < filelength)
                        {
                            buffer = reader.ReadBytes((int)((filelength - restLen > bufferSize) ? bufferSize : filelength - restLen));//读取的字节数组
                            restLen += buffer.Length;
                            cryptostreamEncr.Write(buffer, 0, buffer.Length);
                            cryptostreamEncr.Flush();
                        }
                        // Closing the CryptoStream writes the final padded block; the ciphertext
                        // grows to the next multiple of 8 bytes, adding 1 to 8 bytes, so a 10-byte
                        // file becomes 16 bytes.
                        cryptostreamEncr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 文件解密操作
        /// </summary>
        /// <param name="inputFilePath">欲解密的文件名</param>
        /// <param name="outputFilePath">解密后的文件名</param>
        public void DecryptFile(string inputFilePath, string outputFilePath)
        {
            using (FileStream fin = new FileStream(inputFilePath, FileMode.Open, FileAccess.Read))
            {
                //创建和3DES加密器兼容的解密变换
                ICryptoTransform decyrptor = this.tripleDes.CreateDecryptor();
                using (CryptoStream cryptostreamDecr = new CryptoStream(fin, decyrptor, CryptoStreamMode.Read))
                {
                    int bufferSize = 1024 * 1024;
                    byte[] buffer = new byte[bufferSize];//用于读取流的字数组
                    // This is the ciphertext length, which exceeds the plaintext length by the
                    // padding, so the loop cannot rely on it alone to stop.
                    long filelength = fin.Length;
                    long restLen = 0; //记录已读取长度


                    using (BinaryReader reader = new BinaryReader(cryptostreamDecr))
                    {
                        using (FileStream fout = new FileStream(outputFilePath, FileMode.Create, FileAccess.Write))
                        {
                            while (restLen < filelength)
                            {
                                buffer = reader.ReadBytes((int)((filelength - restLen > bufferSize) ? bufferSize : filelength - restLen));//读取的字节数组
                                // Stops once decrypted data runs out; for a 16-byte ciphertext of
                                // a 10-byte file the first read returns 10 bytes, and the next
                                // read returns 0 and breaks.
                                if (buffer.Length == 0) break;
                                restLen += buffer.Length;
                                fout.Write(buffer, 0, buffer.Length);
                                fout.Flush();
                            }
                            fout.Close();
                        }
                    }
                }
            }
        }
    }
}
