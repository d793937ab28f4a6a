using System;
using System.IO;
using System.Net;
using System.Text;
using MySqlConnector;

namespace FormDesign.Tests
{
    /// <summary>The started site (./start; SITE_URL and SITE_WEB override its address and folder) and its database.</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        const string ConStr = "server=127.0.0.1;database=enterprise;uid=enterprise;pwd=enterprise";
        static CookieContainer cookies;

        public static string Get(string path) { return Send(path, null, null); }

        public static string Post(string path, params string[] nameValues)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < nameValues.Length; i += 2)
                sb.Append(i == 0 ? "" : "&").Append(Uri.EscapeDataString(nameValues[i])).Append('=').Append(Uri.EscapeDataString(nameValues[i + 1]));
            return Send(path, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(sb.ToString()));
        }

        /// <summary>multipart/form-data: the fields, then one file field.</summary>
        public static string Upload(string path, string field, string fileName, byte[] file, params string[] nameValues)
        {
            string b = "----fd" + Guid.NewGuid().ToString("N");
            var ms = new MemoryStream();
            Action<string> w = s => { byte[] x = Encoding.UTF8.GetBytes(s); ms.Write(x, 0, x.Length); };
            for (int i = 0; i < nameValues.Length; i += 2)
                w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + nameValues[i] + "\"\r\n\r\n" + nameValues[i + 1] + "\r\n");
            w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            ms.Write(file, 0, file.Length);
            w("\r\n--" + b + "--\r\n");
            return Send(path, "multipart/form-data; boundary=" + b, ms.ToArray());
        }

        /// <summary>One session for all tests, logged in as the seeded administrator.</summary>
        static CookieContainer Session()
        {
            if (cookies == null)
            {
                cookies = new CookieContainer();
                Post("/logon.do", "UserName", "admin", "Password", "admin123", "actionLogon", "1");
            }
            return cookies;
        }

        static string Send(string path, string contentType, byte[] body)
        {
            var req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = Session();
            req.AllowAutoRedirect = false;
            req.Timeout = 120000;
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = contentType;
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse res;
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            using (res)
            using (var r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
            {
                int code = (int)res.StatusCode;
                return code == 301 || code == 302 ? "redirect:" + res.Headers["Location"] : r.ReadToEnd();
            }
        }

        public static object Exec(string sql, params object[] args)
        {
            using (var c = new MySqlConnection(ConStr))
            {
                c.Open();
                var cmd = new MySqlCommand(sql, c);
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>The site's folder: the checkout's web/ (the test runs on the same machine).</summary>
        public static string Web
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("SITE_WEB");
                if (!string.IsNullOrEmpty(env)) return env;
                var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "web/ReadMe.txt"))) d = d.Parent;
                return Path.Combine(d.FullName, "web");
            }
        }
    }
}
