using System;
using System.IO;
using MySqlConnector;

/// <summary>FormDesign's part of the site helper (tests/Shared/Site.cs): rows straight through MariaDB and the site's folder (SITE_WEB overrides it).</summary>
public static partial class Site
{
    const string ConStr = "server=127.0.0.1;database=enterprise;uid=enterprise;pwd=enterprise";

    public static object Exec(string sql, params object[] args)
    {
        using (var c = new MySqlConnection(ConStr))
        {
            c.Open();
            var cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd.ExecuteScalar();
        }
    }

    /// <summary>The site's folder: the checkout's web/ (the test runs on the same machine).</summary>
    public static string Web
    {
        get
        {
            string env = Environment.GetEnvironmentVariable("SITE_WEB");
            if (!string.IsNullOrEmpty(env)) return env;
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "web/ReadMe.txt"))) d = d.Parent;
            return Path.Combine(d.FullName, "web");
        }
    }
}
