/*
 * Provides instance helpers for whole-file text and byte I/O whose bodies match FileBase's read
 * and write methods. The class holds no state, and its encoding-aware write relies on
 * FileBase.CreateFile.
 */
using System;
using System.Text;
using System.IO;

namespace SolraDex.Framework.IO
{
    public class TXT
    {
        /// <summary>
        /// 读取文本文件中的内容
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>字符串</returns>
        public string ReadFile(string path)
        {
            string content = "";
            // A missing file is created empty by OpenOrCreate and yields "". The reader uses
            // Encoding.Default unless the file begins with a byte order mark.
            FileStream fileStream = new FileStream(path, System.IO.FileMode.OpenOrCreate);
            // 构造一个读取器
            StreamReader sReader = new StreamReader(fileStream, System.Text.Encoding.Default);
            // 将内容读出
            content = sReader.ReadToEnd();
            sReader.Close();
            fileStream.Close();
            return content;
        }

        /// <summary>
        /// 将字符串写入文本文件中
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="content">要写入的字符串</param>
        /// <param name="append">true pend, false fresh</param>
        public void WriteFile(string path, string content, bool append = true)
        {
            FileStream fileStream;
            // An existing file is appended to or truncated depending on append, and a missing file
            // is made with CreateNew. StreamWriter writes UTF-8 without a byte order mark.
            if (File.Exists(path))
            {
                if (append == true)
                {
                    fileStream = new FileStream(path, System.IO.FileMode.Append);
                }
                else
                {
                    fileStream = new FileStream(path, System.IO.FileMode.Truncate);
                }
            }
            else
            {
                fileStream = new FileStream(path, System.IO.FileMode.CreateNew);
            }
            StreamWriter swriter = new StreamWriter(fileStream);
            swriter.Write(content);
            swriter.Close();
            fileStream.Close();
        }

        /// <summary>
        /// 将字符串写入文本文件中
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="content">要写入的字符串</param>
        /// <param name="encoding">编码</param>
        /// <remarks>
        /// 替换现有文件中的内容。
        /// UTF8 "utf8", CodePage 65001
        /// ASCII "us-ascii", CodePage 20127
        /// Unicode "utf-16", CodePage 1200
        /// </remarks>
        public void WriteFile(string path, string content, Encoding encoding)
        {
            // FileBase.CreateFile makes the file only if it is absent. WriteAllText then replaces
            // all content using the given encoding.
            FileBase.CreateFile(path);
            File.WriteAllText(path, content, encoding);
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fullName">带文件名全路径</param>
        /// <param name="content">写入的内容</param>
        public void CreateFile(string fullName, byte[] content)
        {
            // FileMode.Create empties an existing file first, so the array becomes the whole
            // content.
            using (FileStream sw = new FileStream(fullName, System.IO.FileMode.Create))
            {
                sw.Seek(0, SeekOrigin.Begin);
                sw.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fullName">带文件名全路径</param>
        /// <param name="content">写入的字符串</param>
        public void BeginWrite(string fullName, string content)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(content);

            FileStream fs = new FileStream(fullName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, 4096, true);

            IAsyncResult result = fs.BeginWrite(data, 0, data.Length, null, null);

            // EndWrite waits for the write begun above to finish, so the write completes before
            // the method returns despite the asynchronous API.
            fs.EndWrite(result);
            fs.Close();
        }
    }
}
