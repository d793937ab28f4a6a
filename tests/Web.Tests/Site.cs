using System.IO;
using System.Net;

namespace Web.Tests
{
    /// <summary>The started site (./start) and the checkout it serves.</summary>
    public static class Site
    {
        public const string Url = "http://127.0.0.1:8080";

        public static string Root
        {
            get
            {
                DirectoryInfo d = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "web/ReadMe.txt"))) d = d.Parent;
                return d.FullName;
            }
        }

        /// <summary>A session logged in as the seeded administrator.</summary>
        public static CookieContainer LogOn()
        {
            CookieContainer jar = new CookieContainer();
            Get("/logon.do", jar, "actionLogon=1&UserName=admin&Password=admin123");
            return jar;
        }

        /// <summary>The page, or "redirect:" and its target; a POST when form is given.</summary>
        public static string Get(string path, CookieContainer cookies = null, string form = null)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = cookies ?? new CookieContainer();
            req.AllowAutoRedirect = false;
            if (form != null)
            {
                byte[] body = System.Text.Encoding.UTF8.GetBytes(form);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream()))
            {
                string body = r.ReadToEnd();
                return res.StatusCode == HttpStatusCode.Redirect || res.StatusCode == HttpStatusCode.Found
                    ? "redirect:" + res.Headers["Location"] : body;
            }
        }
    }
}
