/*
 * Reads a file's bytes in one call and decodes them as text, using UTF-8 or a given encoding.
 */
using System.IO;
using System.Text;

namespace SolraDex.ezWeb.Extentions
{
    public static class FileInfoExtentions
    {
        public static byte[] GetAllBytes(this FileInfo fi)
        {
            byte[] ret = File.ReadAllBytes(fi.FullName);
            return ret;
        }
        public static string GetAllText(this FileInfo fileInfo)
        {
            byte[] bytes = fileInfo.GetAllBytes();
            // A UTF-8 byte order mark at the start is kept in the string as the character U+FEFF.
            string ret = Encoding.UTF8.GetString(bytes);
            return ret;
        }
        public static string GetAllText(this FileInfo fileInfo, Encoding encod)
        {
            byte[] bytes = fileInfo.GetAllBytes();
            string ret = encod.GetString(bytes);
            return ret;
        }
    }
}
