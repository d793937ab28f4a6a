using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using SolraDex.BAP.Util;

/// <summary>The started site (./start; SITE_URL overrides the address), linked into each test project;
/// a project adds its own members in its own part (Site.cs) and may open a page after log-in (Enter).</summary>
public static partial class Site
{
    public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
    public const string Form = "application/x-www-form-urlencoded";
    static CookieContainer admin;

    /// <summary>Headers and bytes of the last answer read.</summary>
    public static WebHeaderCollection LastHeaders;
    public static byte[] LastBytes;

    /// <summary>What a project's sessions open right after log-in (its module's entry page).</summary>
    static partial void Enter(CookieContainer jar);

    /// <summary>One session for all tests of a project, logged in as the seeded administrator.</summary>
    static CookieContainer Admin { get { return admin ?? (admin = LogOn()); } }

    /// <summary>A new session logged in with the given name and password.</summary>
    public static CookieContainer LogOn(string user = "admin", string password = "admin123")
    {
        CookieContainer jar = new CookieContainer();
        Send("/logon.do", "actionLogon=1&UserName=" + user + "&Password=" + password, jar);
        Enter(jar);
        return jar;
    }

    public static string Get(string path) { return Send(path, null, Admin); }

    public static string Get(string path, CookieContainer jar) { return Send(path, null, jar); }

    public static string Post(string path, string form) { return Send(path, form, Admin); }

    /// <summary>Posts name/value pairs, URL-encoded.</summary>
    public static string Post(string path, params string[] pairs)
    {
        StringBuilder b = new StringBuilder();
        for (int i = 0; i < pairs.Length; i += 2)
            b.Append(i == 0 ? "" : "&").Append(Uri.EscapeDataString(pairs[i])).Append('=').Append(Uri.EscapeDataString(pairs[i + 1]));
        return Send(path, b.ToString(), Admin);
    }

    /// <summary>The page, or "redirect:" and its target; a POST when form is given.</summary>
    public static string Send(string path, string form, CookieContainer jar, string referer = null)
    {
        return Text(Open(path, form == null ? null : Encoding.UTF8.GetBytes(form), Form, jar, referer));
    }

    /// <summary>multipart/form-data: the fields, then one file field.</summary>
    public static string Upload(string path, string field, string fileName, byte[] file, params string[] fields)
    {
        return Upload(path, field, fileName, file, Admin, fields);
    }

    public static string Upload(string path, string field, string fileName, byte[] file, CookieContainer jar, params string[] fields)
    {
        string b = "----t" + Guid.NewGuid().ToString("N");
        MemoryStream m = new MemoryStream();
        Action<string> w = t => { byte[] x = Encoding.UTF8.GetBytes(t); m.Write(x, 0, x.Length); };
        for (int i = 0; i + 1 < fields.Length; i += 2)
            w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
        w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
        m.Write(file, 0, file.Length);
        w("\r\n--" + b + "--\r\n");
        return Text(Open(path, m.ToArray(), "multipart/form-data; boundary=" + b, jar));
    }

    /// <summary>The answer to a GET, or to a POST of body (of the given type) when given; an error status is an answer too.</summary>
    public static HttpWebResponse Open(string path, byte[] body, string type, CookieContainer jar, string referer = null)
    {
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
        req.CookieContainer = jar;
        req.AllowAutoRedirect = false;
        req.Timeout = 300000;
        if (referer != null) req.Referer = Url + referer;
        if (body != null)
        {
            req.Method = "POST";
            req.ContentType = type;
            using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
        }
        try { return (HttpWebResponse)req.GetResponse(); }
        catch (WebException e) when (e.Response != null) { return (HttpWebResponse)e.Response; }
    }

    /// <summary>The page text, or "redirect:" and its target; headers and bytes stay in LastHeaders, LastBytes.</summary>
    public static string Text(HttpWebResponse res)
    {
        using (res)
        using (MemoryStream m = new MemoryStream())
        {
            res.GetResponseStream().CopyTo(m);
            LastHeaders = res.Headers;
            LastBytes = m.ToArray();
            int code = (int)res.StatusCode;
            return code == 301 || code == 302 ? "redirect:" + res.Headers["Location"] : new StreamReader(new MemoryStream(LastBytes)).ReadToEnd();
        }
    }
}

/// <summary>Test rows, through SqlClient and the SQL Server stand-in; a project adds its own builders.</summary>
public static partial class Db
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

    public static object Scalar(string sql, params object[] values) { return SqlHelper.ExecuteScalar(Conn, CommandType.Text, sql, Args(values)); }
}
