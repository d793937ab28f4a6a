using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace DataMove.Tests
{
    /// <summary>One logged-in session per test, on the site helper (tests/Shared/Site.cs); pages come back as they are, redirects too.</summary>
    public class Site
    {
        readonly CookieContainer jar;

        public Site(int systemId)
        {
            jar = global::Site.LogOn();
            Send("/datamove/Index.do?SystemId=" + systemId, null);
        }

        /// <summary>The page text; a POST when form is given.</summary>
        public string Send(string path, string form)
        {
            global::Site.Send(path, form, jar);
            return Encoding.UTF8.GetString(global::Site.LastBytes);
        }

        /// <summary>Posts a file (multipart field "file") with the given plain fields.</summary>
        public string Upload(string path, string fileName, byte[] data, params string[] fields)
        {
            global::Site.Upload(path, "file", fileName, data, jar, fields);
            return Encoding.UTF8.GetString(global::Site.LastBytes);
        }

        /// <summary>A file the site serves, by its path under the web root (segments are escaped here).</summary>
        public byte[] Download(string path)
        {
            string[] parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length; i++) parts[i] = System.Uri.EscapeDataString(parts[i]);
            global::Site.Send(string.Join("/", parts), null, jar);
            return global::Site.LastBytes;
        }

        /// <summary>The text a generic view prints after "&lt;b&gt;key&lt;/b&gt;".</summary>
        public static string Value(string page, string key)
        {
            Match m = Regex.Match(page, "<b>" + key + "</b> ([^<\\r\\n]*)");
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        /// <summary>The text of one entry of a zip archive.</summary>
        public static string EntryText(byte[] zip, string name)
        {
            using (ZipArchive a = new ZipArchive(new MemoryStream(zip)))
            using (StreamReader r = new StreamReader(a.GetEntry(name).Open()))
                return r.ReadToEnd();
        }

        /// <summary>Names of the entries of a zip archive.</summary>
        public static string Entries(byte[] zip)
        {
            using (ZipArchive a = new ZipArchive(new MemoryStream(zip)))
            {
                StringBuilder sb = new StringBuilder();
                foreach (ZipArchiveEntry e in a.Entries) sb.Append(e.FullName).Append(';');
                return sb.ToString();
            }
        }
    }
}

/// <summary>DataMove's part of the test rows.</summary>
public static partial class Db
{
    public static int Count(string sql, params object[] values) { return System.Convert.ToInt32(Scalar(sql, values)); }
}
