using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MySqlConnector;

namespace Commons.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address) and its database.</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        const string ConStr = "server=127.0.0.1;database=enterprise;uid=enterprise;pwd=enterprise";

        /// <summary>Body, or "redirect:" + Location for a redirect; headers of the last answer in LastHeaders.</summary>
        public static string Get(string path) { return Send(path, null, null); }

        public static string Post(string path, params string[] nameValues)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < nameValues.Length; i += 2)
                sb.Append(i == 0 ? "" : "&").Append(Uri.EscapeDataString(nameValues[i])).Append('=').Append(Uri.EscapeDataString(nameValues[i + 1]));
            return Send(path, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(sb.ToString()));
        }

        /// <summary>multipart/form-data with one file field "file1" after the given fields.</summary>
        public static string Upload(string path, string fileName, byte[] file, params string[] nameValues)
        {
            string b = "----commons" + Guid.NewGuid().ToString("N");
            var ms = new MemoryStream();
            Action<string> w = s => { byte[] x = Encoding.UTF8.GetBytes(s); ms.Write(x, 0, x.Length); };
            for (int i = 0; i < nameValues.Length; i += 2)
                w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + nameValues[i] + "\"\r\n\r\n" + nameValues[i + 1] + "\r\n");
            w("--" + b + "\r\nContent-Disposition: form-data; name=\"file1\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            ms.Write(file, 0, file.Length);
            w("\r\n--" + b + "--\r\n");
            return Send(path, "multipart/form-data; boundary=" + b, ms.ToArray());
        }

        public static WebHeaderCollection LastHeaders;
        public static byte[] LastBytes;

        static CookieContainer cookies;

        /// <summary>One session for all tests, logged in as the seeded administrator (the site's login gate).</summary>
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
            {
                var ms = new MemoryStream();
                res.GetResponseStream().CopyTo(ms);
                LastHeaders = res.Headers;
                LastBytes = ms.ToArray();
                int code = (int)res.StatusCode;
                return code == 301 || code == 302 ? "redirect:" + res.Headers["Location"] : Encoding.UTF8.GetString(LastBytes);
            }
        }

        public static void Exec(string sql, params object[] args)
        {
            using (var c = new MySqlConnection(ConStr))
            {
                c.Open();
                var cmd = new MySqlCommand(sql, c);
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (var c = new MySqlConnection(ConStr))
            {
                c.Open();
                var cmd = new MySqlCommand(sql, c);
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>A bap_op_log row for user <paramref name="user"/>; returns its LOG_ID.</summary>
        public static string LogRow(string user, string opName = "Update", string opNew = "new value")
        {
            string id = Guid.NewGuid().ToString();
            Exec("insert into BAP_OP_LOG(LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,OP_USER_ID,OP_USER_NAME,OP_OLD,OP_NEW,SYSTEMID,USERIP) "
                + "values(@p0,now(),'database',@p1,'','A01','pk1',@p2,@p3,'old value',@p4,'1','127.0.0.1')", id, opName, Guid.NewGuid().ToString(), user, opNew);
            return id;
        }

        public static void DropLogs(string user) { Exec("delete from BAP_OP_LOG where OP_USER_NAME=@p0", user); }

        /// <summary>The checkout's web/ folder (the site's files; the test runs on the same machine).</summary>
        public static string Web
        {
            get
            {
                var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "web/ReadMe.txt"))) d = d.Parent;
                return Path.Combine(d.FullName, "web");
            }
        }

        public static string User() { return "t" + Guid.NewGuid().ToString("N").Substring(0, 10); }
    }
}
