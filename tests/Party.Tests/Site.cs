using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using SolraDex.BAP.Util;

namespace Party.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address), logged in as the seeded admin.</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        static CookieContainer admin;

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
        static readonly string Conn = ConfigurationManager.AppSettings["DBConStr"];

        static SqlParameter[] Args(object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            return ps;
        }

        public static void Exec(string sql, params object[] values) { SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, sql, Args(values)); }

        public static DataTable Query(string sql, params object[] values) { return SqlHelper.ExecuteDataset(Conn, CommandType.Text, sql, Args(values)).Tables[0]; }

        public static string Id() { return Guid.NewGuid().ToString(); }

        /// <summary>An organisation of the root node, under parent (or a top one), of type d0121.</summary>
        public static string Organ(string name, string parent, string d0121)
        {
            string id = Id();
            Exec("insert into PartyMana (DmCod, DmCpt, DmAbr1, DmLevCod, InpFrq, CanMana) values (@p0, @p1, @p1, '999', 0, 1)", id, name);
            Exec("insert into D01 (D00, D0101, D0104, D0121) values (@p0, @p1, @p1, @p2)", id, name, d0121);
            Exec("insert into D01_Node_R (D00, NodeID) values (@p0, @p1)", id, Root);
            Exec("insert into PartyMana_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, @p2)", id, parent ?? Guid.Empty.ToString(), parent == null ? 0 : 1);
            return id;
        }

        /// <summary>A person of the root node, of class P1, in organisation organ.</summary>
        public static string Person(string name, string sex, string organ)
        {
            string id = Id();
            Exec("insert into A01 (A00, A0101, A0104, BJXA0111, BJXA0112, BJXA0198) values (@p0, @p1, @p2, 'P1', @p3, '2')", id, name, sex, organ ?? "");
            Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", id, Root);
            return id;
        }

        public static void Drop(params string[] ids)
        {
            foreach (string id in ids)
            {
                Exec("delete from A01_Node_R where A00 = @p0", id);
                Exec("delete from A01 where A00 = @p0", id);
                Exec("delete from PartyMana_Hiber where DmCod = @p0", id);
                Exec("delete from D01_Node_R where D00 = @p0", id);
                Exec("delete from D01 where D00 = @p0", id);
                Exec("delete from PartyMana where DmCod = @p0", id);
            }
        }
    }
}
