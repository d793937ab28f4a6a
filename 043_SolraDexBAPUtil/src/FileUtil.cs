/*
 * File and path helpers: timestamp file names, reading and writing whole files, deleting and
 * copying, splitting and normalizing path strings, counting lines and listing files. Writes and
 * deletes first reset a file's attributes to Normal, so a read-only file does not block them. The
 * splitting and cleaning helpers work on strings only and switch between backslash and forward
 * slash separators.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Diagnostics;

using log4net;

namespace SolraDex.BAP.Util
{
    /// <summary>
    /// 文件操作
    /// </summary>
    public class FileUtil
    {

        public FileUtil()
        {
        }

        private static readonly ILog logger = LogManager.GetLogger(typeof(FileUtil));

        #region 按当前时间生成无重名文件名
        /// <summary>
        /// 生成一个当前时间的yyyyMMddhhmmss名字无扩展名文件名
        /// </summary>
        /// <returns>文件名</returns>
        public static string NowName()
        {
            DateTime n = System.DateTime.Now;
            // The parts are zero-padded. For example, 2024-01-05 03:04:09 gives "20240105030409".
            // Names made within the same second always match.
            string myfile = n.ToString("yyyyMMddHHmmss");
            return myfile;
        }
        /// <summary>
        /// 生成一个当前时间加上扩展名的无重名文件名
        /// </summary>
        /// <param name="extendName">扩展名，注意不含点，如 "jpg" </param>
        /// <returns></returns>
        public static string NowName(string extendName)
        {
            // A null or empty extension gives the bare timestamp with no trailing dot.
            if ((extendName ?? "") != String.Empty)
            {
                return NowName() + "." + extendName;
            }
            else
            {
                return NowName();
            }
        }
        #endregion

        #region 存储POST上传文件
        /// <summary>
        /// 处理request中上传的文件
        /// </summary>
        /// <param name="request">由caller上下文传入的request</param>
        /// <param name="fh">文件保存器</param>
        public static void SaveHttpPostFile(HttpRequest request, IFileHandler fh)
        {
            // Each posted file is handed to fh in request order, and saving is left entirely to
            // the handler.
            if (request.Files.Count == 0)
            {
                //无文件post 
                return;
            }
            HttpFileCollection hfc = request.Files;
            for (int i = 0; i < request.Files.Count; i++)
            {
                HttpPostedFile hpf = request.Files[i];
                fh.Process(hpf);
            }
        }
        #endregion

        #region 读文件
        /// <summary>
        /// 读文件(ansi)
        /// </summary>
        /// <param name="file">文件</param>
        /// <returns>文件内容</returns>
        public static string GetFile(string file)
        {
            return GetFile(file, null);
        }

        /// <summary>
        /// 读文件 
        /// </summary>
        /// <param name="file">文件</param>
        /// <param name="encode">编码</param>
        /// <returns>文件内容</returns>
        public static string GetFile(string file, string encode)
        {
            logger.Debug("getFile content:" + file);
            // A missing file reads as an empty string instead of failing, so GetFileLineCount
            // reports 0 for it.
            if (!File.Exists(file))
            {
                return "";
            }
            FileStream m_FileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
            StreamReader m_StreamReader = null;
            // Without an encoding name, the reader detects a byte order mark and otherwise decodes
            // as UTF-8.
            if ((encode ?? "") != "")
                m_StreamReader = new StreamReader(m_FileStream, System.Text.Encoding.GetEncoding(encode));
            else
                m_StreamReader = new StreamReader(m_FileStream, true);

            string result = m_StreamReader.ReadToEnd();
            m_FileStream.Close();
            return result;
        }
        #endregion
        #region 写入和删除文件
        public static void WriteFile(string file, byte[] buffer, bool overwrite)
        {
            //保证要写入的文件是可写的
            ChangeFileAttributesToWritable(file);
            FileStream fs = null;
            //打开方式由overwrite决定，如果允许覆盖，则为create,否则为createnew
            if (overwrite)
            {
                // Create truncates an existing file, and CreateNew throws an IOException if the
                // file already exists. FileShare.None keeps other openers out until Close.
                fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            else
            {
                fs = new FileStream(file, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            fs.Write(buffer, 0, buffer.Length);
            fs.Close();
        }

        /// <summary>
        /// 用写入文件内容
        /// </summary>
        /// <param name="file">文件绝对路径名</param>
        /// <param name="content">写入文件的内容</param>
        /// <param name="overwrite">重名文件是否允许覆盖</param>
        public static void WriteFile(string file, string content, bool overwrite)
        {
            //保证要写入的文件是可写的
            ChangeFileAttributesToWritable(file);
            FileStream fs = null;
            StreamWriter sw = null;
            //打开方式由overwrite决定，如果允许覆盖，则为create,否则为createnew
            if (overwrite)
            {
                fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            else
            {
                fs = new FileStream(file, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            // Encoding.UTF8 writes a byte order mark at the start of the file, which the detection
            // in GetFile recognizes when the file is read back.
            sw = new StreamWriter(fs, Encoding.UTF8);
            sw.Write(content);
            sw.Close();
            fs.Close();
        }

        public static void DeleteFile(string file)
        {
            if (File.Exists(file))
            {
                // Clearing the attributes lets a read-only file be deleted. A missing file is
                // silently ignored.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
        }
        #endregion
        #region 文件拷贝
        public static void FileCopy(string srcpath, string despath, bool overwrite)
        {
            // A missing source is skipped without error. File.Copy throws if despath exists and
            // overwrite is false.
            if (File.Exists(srcpath))
            {
                File.Copy(srcpath, despath, overwrite);
            }

        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 把文件属性修改为可写以后才能对文件进行padwrite操作
        /// </summary>
        /// <param name="file">文件绝对路径名</param>
        private static void ChangeFileAttributesToWritable(string file)
        {
            if (File.Exists(file))
            {
                FileInfo myFile = new FileInfo(file);
                myFile.Attributes = FileAttributes.Normal;
            }
        }
        #endregion

        #region 切分文件路径
        /// <summary>
        /// 由文件名获取所在目录路径
        /// </summary>
        /// <param name="file">文件名</param>
        /// <returns>目录名</returns>
        public static string GetFilePath(string file)
        {
            // SafePath first gives the path a leading slash. Example: "a\b.txt" becomes
            // "/a/b.txt", then "\a\b.txt", and the result is "\a". A bare name such as "b.txt"
            // becomes "\b.txt", whose only separator is at index 0, so it is returned whole.
            file = SafePath(file, false);
            file = file.Replace("/", "\\");

            int i = file.LastIndexOf("\\");
            if (i > 0)
            {
                return file.Substring(0, i);
            }
            else
                return file;
        }

        /// <summary>
        /// 取上层目录路径
        /// </summary>
        /// <param name="path">当前目录</param>
        /// <returns>上层目录</returns>
        public static string GetParentPath(string path)
        {
            path = path.Replace("/", "\\");
            if (path.EndsWith("\\"))
            {
                // Appending "," and then removing "\," drops a trailing backslash. For example,
                // "C:/a/b/" becomes "C:\a\b", and its parent is "C:\a".
                path += ",";
                path = path.Replace("\\,", "");
            }

            int iIdx = path.LastIndexOf("\\");
            if (iIdx > 0)
            {
                return path.Substring(0, iIdx);
            }
            else
            {
                // Null means there is no separator after the first character, as with "C:" or
                // "\a".
                return null;
            }
        }
        /// <summary>
        /// 递归方式创建目录
        /// </summary>
        /// <param name="path">目录名</param>
        public static void RecursiveCreateDirectory(string path)
        {
            //文件目录路径
            if (!Directory.Exists(path))
            {
                // Directory.CreateDirectory, reached through CreateDirectory, builds any missing
                // intermediate directories itself.
                CreateDirectory(path);
            }
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path">目录名</param>
        public static void CreateDirectory(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);   // the platform's separator (Windows: \\)
            // Collapses one level of doubled backslashes. A leading "\\" UNC prefix is kept.
            bool unc = path.StartsWith("\\\\");
            path = path.Replace("\\\\", "\\");
            if (unc)
                path = "\\" + path;

            // Removes one trailing backslash with the same "," step as GetParentPath. On a
            // platform whose separator is "/", no backslashes remain after the first replacement,
            // so this step and the doubled-separator step change nothing.
            if (path.EndsWith("\\"))
            {
                path += ",";
                path = path.Replace("\\,", "");
            }
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                // Any failure is rethrown as an ApplicationException whose message is the path
                // followed directly by the original exception's text.
                throw new ApplicationException(path + e);
            }
        }

        /// <summary>
        /// 清理目录路径
        /// </summary>
        /// <param name="path">目录</param>
        /// <param name="dir">是否显式以"/"结尾</param>
        /// <returns>清理结果</returns>
        public static string SafePath(string path, bool dir)
        {
            // Null or empty input returns "" before any other rule applies.
            if ((path ?? "") == "")
                return "";

            // 先把\\换成/
            path = path.Replace("\\", "/");

            // 如果是/开头，则视为从虚根开始
            if (path.StartsWith("/") == false)
            {
                // A path with no leading slash is rooted with "/" unless it contains ":", so a
                // drive path such as "C:\dir" becomes "C:/dir".
                if (path.IndexOf(":") < 0)
                {
                    path = "/" + path;
                }
            }

            // 强制目录结尾
            if (dir && path.EndsWith("/") == false)
                path += "/";

            // Collapses runs of slashes, longest first. For example, "a//b" ends as "/a/b", and a
            // UNC path "\\srv\x" ends as "/srv/x".
            path = path.Replace("////", "/");
            path = path.Replace("///", "/");
            path = path.Replace("//", "/");
            return path;
        }


        /// <summary>
        /// 格式化文件路径
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>格式化后的文件路径</returns>
        public static string SafeFilePath(string path)
        {
            if ((path ?? "") == "")
                return "";
            // The loop tests only the first doubled backslash and runs while that pair starts
            // after index 1. So "C:\a\\b" becomes "C:\a\b", while a path that begins with a
            // doubled pair, such as a UNC name, is returned unchanged.
            while (path.IndexOf("\\\\") > 1)
                path = path.Replace("\\\\", "\\");
            return path;
        }

        public static int GetFileLineCount(string path)
        {
            string fileContent = GetFile(path);
            // Splits on CRLF or LF. A trailing line break does not count as an extra line.
            string[] lines = fileContent.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            // Example: "a\nb\n" splits into three parts, the last one empty, and counts 2; "a\nb"
            // also counts 2; an empty or missing file counts 0.
            int count = (fileContent.Length == 0 || fileContent.EndsWith("\n")) ? lines.Length - 1 : lines.Length;
            return count;
        }



        #endregion
        #region 一次性遍历目录及子目录下所有文件
        /// <summary>
        /// 获取指定目录及子目录下的所有文件
        /// </summary>
        /// <param name="path">输入要遍历的路径名</param>
        /// <returns>目录下所有文件名</returns>
        public static string[] GetAllFile(string path)
        {
            //用字符串数组保存该目录下的所有文件名
            return Directory.GetFiles(Path.GetFullPath(path),
                "*.*", SearchOption.AllDirectories);
        }
        /// <summary>
        /// 获取路径文件名后缀
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>文件后缀名</returns>
        public static string WipeFilePostfix(string path)
        {
            // Returns the text from the last dot, including the dot, or "" when there is no dot.
            // For example, "x/b.tar.gz" gives ".gz".
            int i = path.LastIndexOf(".");
            if (i < 0)
            {
                return "";
            }
            return path.Substring(i);
        }
        #endregion
    }
}
