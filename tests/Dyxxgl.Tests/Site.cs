using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Dyxxgl.Tests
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

        /// <summary>Posts name/value pairs, URL-encoded.</summary>
        public static string Post(string path, params string[] pairs)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
                b.Append(i == 0 ? "" : "&").Append(pairs[i]).Append('=').Append(HttpUtility.UrlEncode(pairs[i + 1]));
            return Send(path, b.ToString(), Admin);
        }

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
        public const string Node = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";
        static readonly string Conn = ConfigurationManager.AppSettings["DBConStr"];

        static SqlCommand Cmd(SqlConnection c, string sql, object[] values)
        {
            SqlCommand cmd = new SqlCommand(sql, c);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        public static void Exec(string sql, params object[] values)
        {
            using (SqlConnection c = new SqlConnection(Conn)) { c.Open(); Cmd(c, sql, values).ExecuteNonQuery(); }
        }

        public static DataTable Query(string sql, params object[] values)
        {
            using (SqlConnection c = new SqlConnection(Conn))
            {
                DataTable t = new DataTable();
                new SqlDataAdapter(Cmd(c, sql, values)).Fill(t);
                return t;
            }
        }

        public static object Scalar(string sql, params object[] values)
        {
            DataTable t = Query(sql, values);
            return t.Rows.Count == 0 ? null : t.Rows[0][0];
        }

        /// <summary>Saves an organisation through /dyxxgl/Manage/Organ/UpdateD01.do and returns its id.</summary>
        public static string Organ(string name, string type, string code, string parent = "")
        {
            string page = Site.Post("/dyxxgl/Manage/Organ/UpdateD01.do", "allinfo",
                "?organid=&nodeid=" + Node + "&strd01values=D0101￡" + name + "ЖD0104￡" + name + "ЖD0121￡" + type +
                "&strpartymanavalues=DmCpt￡" + name + "ЖDmAbr1￡" + name + "ЖDmLevCod￡" + code +
                "&parentid=" + parent + "&strunitids=&JointPartybranchMainUnitId=");
            int i = page.IndexOf("organid=") + 8;
            return page.Substring(i, 36);
        }

        /// <summary>Saves a member of an organisation through UpdateA01.do and returns the person's id.</summary>
        public static string Person(string name, string organ)
        {
            string page = Site.Post("/dyxxgl/Manage/PartyPerson/UpdateA01.do", "allinfo",
                "?personid=&nodeid=" + Node + "&organid=" + organ + "&organname=&stra01values=A0101￡" + name +
                "ЖA0104￡1ЖA0107￡1980-01-02&stra37values=&stra39values=&strc02values=&strbjja99values=" +
                "&strsuperxuelivalues=&strsuperxueweivalues=&strsuperzhichengvalues=&strBJJC09Values=");
            int i = page.IndexOf("personid=") + 9;
            return page.Substring(i, 36);
        }

        public static void DropOrgan(string id)
        {
            foreach (string t in new[] { "D01", "D01_Function", "D01_Node_R", "D03", "D01_B01_R", "B01_D01_R" }) Exec("delete from " + t + " where D00 = @p0", id);
            Exec("delete from PartyMana where DmCod = @p0", id);
            Exec("delete from PartyMana_Hiber where DmCod = @p0", id);
        }

        public static void DropPerson(string id)
        {
            foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A37", "A39", "C01", "C02", "C03", "C04", "C05", "BJJA99" }) Exec("delete from " + t + " where A00 = @p0", id);
        }
    }
}
