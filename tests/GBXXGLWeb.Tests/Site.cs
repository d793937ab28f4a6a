using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;

namespace GBXXGLWeb.Tests
{
    /// <summary>The started site (./start; SITE_URL overrides the address), logged in as admin.</summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";

        public static CookieContainer LogOn()
        {
            CookieContainer jar = new CookieContainer();
            Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin123", jar);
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
                return (int)res.StatusCode == 302 ? "redirect:" + res.Headers["Location"] : text;
            }
        }
    }

    /// <summary>Test rows, through SqlClient and the SQL Server stand-in.</summary>
    public static class Db
    {
        public const string Root = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";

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

        /// <summary>A unit of the root node: B01, ZB02, its place under parent (or at the top), in 归口 gk when given.</summary>
        public static void Unit(string b00, string name, string parent, string gk)
        {
            Exec("insert into B01 (B00, B0101, B0104, BJXB0199) values (@p0, @p1, @p1, '1')", b00, name);
            Exec("insert into ZB02 (DmCod, DmCpt, DmAbr1, DmLevCod, InpFrq) values (@p0, @p1, @p1, '', 1)", b00, name);
            Exec("insert into ZB02_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, @p2)", b00, parent ?? "00000000-0000-0000-0000-000000000000", parent == null ? 0 : 1);
            Exec("insert into B01_Node_R (B00, NodeID) values (@p0, @p1)", b00, Root);
            if (gk != null) Exec("insert into B01_JB02_R (RID, B00, NodeID, Dmcod) values (@p0, @p1, @p2, @p3)", Key(), b00, Root, gk);
        }

        public static void DropUnit(string b00)
        {
            foreach (string t in new[] { "B01", "ZB02", "B01_Node_R", "B01_JB02_R", "B01Virtual_B00" }) Exec("delete from " + t + " where " + (t == "ZB02" ? "DmCod" : "B00") + " = @p0", b00);
            Exec("delete from ZB02_Hiber where DmCod = @p0 or DmParentCod = @p0", b00);
        }
    }
}
