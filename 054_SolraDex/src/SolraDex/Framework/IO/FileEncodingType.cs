/*
 * Guesses a file's text encoding from its first three bytes. A byte-order mark selects UTF-8,
 * big-endian UTF-16 or little-endian UTF-16, and anything else falls back to Encoding.Default. The
 * path overload opens the file and passes the stream to the stream overload.
 */
using System;
using System.Text;

using System.IO;

namespace SolraDex.Framework.IO
{
    public class FileEncodingType
    {
        /// <summary>
        /// 给定文件的路径，读取文件的二进制数据，判断文件的编码类型
        /// </summary>
        /// <param name="FILE_NAME">文件路径</param>
        /// <returns>文件的编码类型</returns>
        public static System.Text.Encoding GetEncoding(string FILE_NAME)
        {
            FileStream fs = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read);
            Encoding r = GetEncoding(fs);
            fs.Close();
            return r;
        }


        /// <summary>
        /// 通过给定的文件流，判断文件的编码类型
        /// </summary>
        /// <param name="fs">文件流</param>
        /// <returns>文件的编码类型</returns>
        public static System.Text.Encoding GetEncoding(FileStream fs)
        {
            // Closing the reader also closes the stream it wraps, so the stream passed in can't be
            // read afterwards.
            BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
            byte[] ss = r.ReadBytes(3);
            r.Close();
            if (ss.Length < 3)
            {
                // Files shorter than three bytes are padded with zeros so the index checks below
                // stay in range. A zero first byte then falls to Encoding.Default.
                System.Array.Resize(ref ss, 3);
            }
            if (ss[0] >= 0xEF)  //Default编码是Unicode或以上 
            {
                if (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF)
                {
                    return System.Text.Encoding.UTF8;
                }
                else if (ss[0] == 0xFE && ss[1] == 0xFF)
                {
                    return System.Text.Encoding.BigEndianUnicode;
                }
                else if (ss[0] == 0xFF && ss[1] == 0xFE)
                {
                    return System.Text.Encoding.Unicode;
                }
                else
                {
                    return System.Text.Encoding.Default;
                }
            }

            else
            {
                return System.Text.Encoding.Default;
            }
        }

    }
}
