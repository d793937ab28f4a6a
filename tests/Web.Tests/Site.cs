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

        public static string Get(string path, CookieContainer cookies = null)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = cookies ?? new CookieContainer();
            req.AllowAutoRedirect = false;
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
