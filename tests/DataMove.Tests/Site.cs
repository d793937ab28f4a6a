using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;

namespace DataMove.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address), one logged-in session per test.</summary>
    public class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        readonly CookieContainer jar = new CookieContainer();

        public Site(int systemId)
        {
            Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin123");
            Send("/datamove/Index.do?SystemId=" + systemId, null);
        }

        HttpWebRequest Request(string path)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = jar;
            req.AllowAutoRedirect = false;
            req.Timeout = 300000;
            return req;
        }

        static byte[] Read(HttpWebRequest req)
        {
            HttpWebResponse res;
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            using (res)
            using (MemoryStream m = new MemoryStream())
            {
                res.GetResponseStream().CopyTo(m);
                return m.ToArray();
            }
        }

        /// <summary>The page text; a POST when form is given.</summary>
        public string Send(string path, string form)
        {
            HttpWebRequest req = Request(path);
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            return Encoding.UTF8.GetString(Read(req));
        }

        /// <summary>Posts a file (multipart field "file") with the given plain fields.</summary>
        public string Upload(string path, string fileName, byte[] data, params string[] fields)
        {
            string b = "----dm" + Guid.NewGuid().ToString("N");
            MemoryStream m = new MemoryStream();
            Action<string> w = t => { byte[] x = Encoding.UTF8.GetBytes(t); m.Write(x, 0, x.Length); };
            for (int i = 0; i + 1 < fields.Length; i += 2)
                w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
            w("--" + b + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            m.Write(data, 0, data.Length);
            w("\r\n--" + b + "--\r\n");
            HttpWebRequest req = Request(path);
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + b;
            byte[] body = m.ToArray();
            using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            return Encoding.UTF8.GetString(Read(req));
        }

        /// <summary>A file the site serves, by its path under the web root (segments are escaped here).</summary>
        public byte[] Download(string path)
        {
            string[] parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length; i++) parts[i] = Uri.EscapeDataString(parts[i]);
            return Read(Request(string.Join("/", parts)));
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

    /// <summary>Test rows, through SqlClient and the SQL Server stand-in.</summary>
    public static class Db
    {
        public const string Root = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";
        static readonly string Conn = ConfigurationManager.AppSettings["DBConStr"];

        public static void Exec(string sql, params object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, sql, ps);
        }

        public static int Count(string sql, params object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            return Convert.ToInt32(SqlHelper.ExecuteScalar(Conn, CommandType.Text, sql, ps));
        }
    }
}
