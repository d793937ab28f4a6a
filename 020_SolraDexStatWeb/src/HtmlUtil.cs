/*
 * Moves document bytes between memory, temporary files and the database. GetFromBuffer writes a
 * byte buffer to a new temp file and reads it back as gb2312 text through GetFromWord. The two
 * WriteFile overloads write text to disk with a given encoding. Write2DB copies a posted file's
 * bytes into a new Stat_RptTemplateDsc_Files record keyed by the given guid.
 */
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Util;
using SolraDex.Stat.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Stat.Web
{
	/// <summary>
	/// HtmlUtil 的摘要说明。
	/// </summary>
	public class HtmlUtil
	{
        public string GetFromBuffer(byte[] buffer)
        {
            // GetTempFileName already creates an empty file, so WriteFile must be called with
            // overwrite true; CreateNew would throw on the existing file.
            string path = System.IO.Path.GetTempFileName();

            WriteFile(path, buffer, true);

            return GetFromWord(path);
        }

        public string GetFromWord(string wordPath)
        {
            try
            {
                string path = wordPath;

                // Any read failure is caught and returned as an empty string, so callers cannot
                // tell a missing file from an empty one.
                return FileUtil.GetFile(wordPath, "gb2312");
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        
        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="buffer"></param>
        /// <param name="overwrite"></param>
        public static void WriteFile(string file, byte[] buffer, bool overwrite)
        {
            System.IO.FileStream fileStream = null;

            // With overwrite false, CreateNew throws if the file already exists instead of
            // replacing it.
            if (overwrite)
            {
                fileStream = new System.IO.FileStream(file, System.IO.FileMode.Create,
                    System.IO.FileAccess.Write, System.IO.FileShare.None);
            }
            else
            {
                fileStream = new System.IO.FileStream(file, System.IO.FileMode.CreateNew,
                    System.IO.FileAccess.Write, System.IO.FileShare.None);
            }

            // The bytes are decoded with the system default code page and re-encoded as gb2312, so
            // the written bytes match the input only when the two encodings agree.
            string content = System.Text.Encoding.Default.GetString(buffer);

            System.IO.StreamWriter writer = new System.IO.StreamWriter(fileStream, System.Text.Encoding.GetEncoding("gb2312"));
            writer.Write(content);
            writer.Close();

            fileStream.Close();
        }
        /// <summary>
        /// 保存数据到磁盘
        /// </summary>
        /// <param name="file">目标文件</param>
        /// <param name="content">数据</param>
        /// <param name="encode">编码方式</param>
        public static void WriteFile(string file, string content, string encode)
        {
            // SetAttributes throws if the file does not exist, so this overload only rewrites
            // existing files; clearing read-only lets FileMode.Create truncate it.
            System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
            System.IO.FileStream fileStream = null;
            System.IO.StreamWriter writer = null;


            fileStream = new System.IO.FileStream(file, System.IO.FileMode.Create,
                System.IO.FileAccess.Write, System.IO.FileShare.None);

            writer = new System.IO.StreamWriter(fileStream, System.Text.Encoding.GetEncoding(encode));
            writer.Write(content);
            writer.Close();
            fileStream.Close();
        }
        public void Write2DB(System.Web.HttpPostedFile postFile, string guid)
        {
            Stat_RptTemplateDsc_FilesDAO dao = new Stat_RptTemplateDsc_FilesDAO();

            Stat_RptTemplateDsc_Files file = new Stat_RptTemplateDsc_Files();
            // The guid text must parse as a Guid; otherwise the constructor throws before anything
            // is saved.
            file.FileId = new System.Guid(guid);
            file.FileName = guid;

            System.IO.StreamReader sr = new System.IO.StreamReader(postFile.InputStream);

            // The buffer is sized to the posted content length and filled from the upload stream,
            // then stored as the record's document data.
            byte[] postBuffer = new byte[postFile.ContentLength];
            postFile.InputStream.Read(postBuffer, 0, postFile.ContentLength);

            file.FileDocData = postBuffer;

            dao.Save(file);
        }
		public HtmlUtil()
		{
		}
	}
}
