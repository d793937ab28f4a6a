using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using SolraDex.BAP.Util;

namespace Report.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address), logged in as admin.</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        static CookieContainer jar;

        static HttpWebResponse Request(string path, string form)
        {
            if (jar == null)
            {
                jar = new CookieContainer();
                Request("/logon.do", "actionLogon=1&UserName=admin&Password=admin123").Close();
            }
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = jar;
            req.AllowAutoRedirect = false;
            req.Timeout = 120000;
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            try { return (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { return (HttpWebResponse)e.Response; }
        }

        /// <summary>The page text, or "redirect:" and its target; a POST when form is given.</summary>
        public static string Send(string path, string form = null)
        {
            using (HttpWebResponse res = Request(path, form))
            using (StreamReader r = new StreamReader(res.GetResponseStream()))
            {
                string text = r.ReadToEnd();
                return (int)res.StatusCode == 302 ? "redirect:" + res.Headers["Location"] : text;
            }
        }

        /// <summary>The answer's bytes (a download or a file under /modules/).</summary>
        public static byte[] Bytes(string path, string form = null)
        {
            using (HttpWebResponse res = Request(path, form))
            using (MemoryStream m = new MemoryStream())
            {
                res.GetResponseStream().CopyTo(m);
                return m.ToArray();
            }
        }

        public static string Enc(string s) { return Uri.EscapeDataString(s); }
    }

    /// <summary>Test rows, through SqlClient and the SQL Server stand-in.</summary>
    public static class Db
    {
        static readonly string Conn = ConfigurationManager.AppSettings["DBConStr"];

        static SqlParameter[] Args(object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            return ps;
        }

        public static void Exec(string sql, params object[] values) { SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, sql, Args(values)); }

        public static object Scalar(string sql, params object[] values) { return SqlHelper.ExecuteScalar(Conn, CommandType.Text, sql, Args(values)); }
    }
}
