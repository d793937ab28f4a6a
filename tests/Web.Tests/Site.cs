using System.IO;
using System.Net;

namespace Web.Tests
{
    /// <summary>The site helper (tests/Shared/Site.cs) without a standing session, and the checkout it serves.</summary>
    public static class Site
    {
        public static readonly string Url = global::Site.Url;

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
        public static CookieContainer LogOn() { return global::Site.LogOn(); }

        /// <summary>The page, or "redirect:" and its target; a POST when form is given.</summary>
        public static string Get(string path, CookieContainer cookies = null, string form = null)
        {
            return global::Site.Send(path, form, cookies ?? new CookieContainer());
        }
    }
}
