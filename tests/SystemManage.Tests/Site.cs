using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using SolraDex.BAP.Util;

namespace SystemManage.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address), logged in as the seeded admin.</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        static CookieContainer admin;

        public static string Root
        {
            get
            {
                DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "web/ReadMe.txt"))) d = d.Parent;
                return d.FullName;
            }
        }

        static CookieContainer Admin
        {
            get
            {
                if (admin == null)
                {
                    admin = new CookieContainer();
                    Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin123", admin);
                }
                return admin;
            }
        }

        public static string Get(string path) { return Send(path, null, Admin); }

        public static string Post(string path, string form) { return Send(path, form, Admin); }

        /// <summary>The page, or "redirect:" and its target.</summary>
        static string Send(string path, string form, CookieContainer cookies)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = cookies;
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
                return (int)res.StatusCode == 302 ? "redirect:" + res.Headers["Location"] : text;
            }
        }
    }

    /// <summary>Test rows, through SqlClient and the SQL Server stand-in.</summary>
    public static class Db
    {
        public const string Root = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";
        public const string AdminUser = "33333333-3333-3333-3333-333333333333";
        public const string AdminRole = "22222222-2222-2222-2222-222222222222";
        static readonly string Conn = ConfigurationManager.AppSettings["DBConStr"];

        static SqlParameter[] Args(object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            return ps;
        }

        public static void Exec(string sql, params object[] values) { SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, sql, Args(values)); }

        public static DataTable Query(string sql, params object[] values) { return SqlHelper.ExecuteDataset(Conn, CommandType.Text, sql, Args(values)).Tables[0]; }

        /// <summary>A node of type 0 under the system-management root.</summary>
        public static string Node(string name)
        {
            string id = Guid.NewGuid().ToString();
            Exec("insert into Z_NodeTree (NodeID, ParentID, FullName, Name, IsRegisted, NodeType, IsGBNode, IsDYNode, islocal) values (@p0, @p1, @p2, @p2, 1, 0, 1, 1, 1)", id, Root, name);
            return id;
        }

        public static void DropNode(string id)
        {
            Exec("delete from S_NODE_CONSTANT_R where NODEID = @p0", id);
            Exec("delete from S_SCHEME_NODE_R where NODEID = @p0", id);
            Exec("delete from Z_Node_ZENVEREX_R where NodeID = @p0", id);
            Exec("delete from Z_NodeTree where NodeID = @p0", id);
        }
    }
}
