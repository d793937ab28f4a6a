using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using SolraDex.BAP.Util;

namespace User.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address).</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";

        /// <summary>A new session logged in with the given name and password.</summary>
        public static CookieContainer LogOn(string user = "admin", string password = "admin123")
        {
            CookieContainer jar = new CookieContainer();
            Send("/logon.do", "actionLogon=1&UserName=" + user + "&Password=" + password, jar);
            return jar;
        }

        /// <summary>The page, or "redirect:" and its target; a POST when form is given.</summary>
        public static string Send(string path, string form, CookieContainer jar)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = jar;
            req.AllowAutoRedirect = false;
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse res;
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            using (res)
            using (StreamReader r = new StreamReader(res.GetResponseStream()))
            {
                string text = r.ReadToEnd();
                return (int)res.StatusCode == 302 ? "redirect:" + res.Headers["Location"] : res.ContentType + "\n" + text;
            }
        }
    }

    /// <summary>Test rows, through SqlClient and the SQL Server stand-in.</summary>
    public static class Db
    {
        public const string Root = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";
        public const string Admin = "33333333-3333-3333-3333-333333333333";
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
