using System.Net;

namespace User.Tests
{
    /// <summary>The site helper (tests/Shared/Site.cs) with the answer's content type before each page.</summary>
    public static class Site
    {
        public static readonly string Url = global::Site.Url;

        /// <summary>A new session logged in with the given name and password.</summary>
        public static CookieContainer LogOn(string user = "admin", string password = "admin123") { return global::Site.LogOn(user, password); }

        /// <summary>The page, or "redirect:" and its target; a POST when form is given.</summary>
        public static string Send(string path, string form, CookieContainer jar)
        {
            string text = global::Site.Send(path, form, jar);
            return text.StartsWith("redirect:") ? text : global::Site.LastHeaders["Content-Type"] + "\n" + text;
        }
    }
}

/// <summary>User's part of the test rows: the seeded administrator.</summary>
public static partial class Db
{
    public const string Admin = "33333333-3333-3333-3333-333333333333";
}
