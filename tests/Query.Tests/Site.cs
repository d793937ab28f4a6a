using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;

namespace Query.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address), logged in as admin.</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";

        /// <summary>A logged-in session that has entered the query module (system 1011).</summary>
        public static CookieContainer LogOn()
        {
            CookieContainer jar = new CookieContainer();
            Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin123", jar);
            Send("/query/Guide.do", null, jar);
            return jar;
        }

        /// <summary>The page, or "redirect:" and its target; a POST when form is given.</summary>
        public static string Send(string path, string form, CookieContainer jar, string referer = null)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = jar;
            req.AllowAutoRedirect = false;
            if (referer != null) req.Referer = Url + referer;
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
                return (int)res.StatusCode == 302 ? "redirect:" + res.Headers["Location"] : text;
            }
        }
    }

    /// <summary>Test rows, through SqlClient and the SQL Server stand-in.</summary>
    public static class Db
    {
        public const string Root = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";
        public const string Template = "0a0e0001-0000-4000-8000-000000000001";     // seeded: persons by name
        public const string NameParam = "0a0e0003-0000-4000-8000-000000000001";    // its parameter 姓名
        public const string Display = "0a0e0002-0000-4000-8000-000000000001";      // seeded display template
        public const string RootUnit = "0a0e0009-0000-4000-8000-000000000001";     // seeded RootB00 unit
        public const string Review = "0a0e000c-0000-4000-8000-000000000001";       // seeded review

        public static object Exec(string sql, params object[] values)
        {
            using (SqlConnection c = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]))
            {
                SqlCommand cmd = new SqlCommand(sql, c);
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                c.Open();
                return cmd.ExecuteScalar();
            }
        }

        public static string Key() { return Guid.NewGuid().ToString(); }

        /// <summary>A person; birth may be null.</summary>
        public static void Person(string a00, string name, object birth)
        {
            Exec("insert into A01 (A00, A0101, A0104, A0107, BJXA0109) values (@p0, @p1, '1', @p2, '1')", a00, name, birth ?? DBNull.Value);
        }

        public static void DropPerson(string a00)
        {
            Exec("delete from BJJA23 where A00 = @p0", a00);
            Exec("delete from A01 where A00 = @p0", a00);
        }
    }
}
