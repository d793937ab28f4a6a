using System;
using System.IO;
using MySqlConnector;

/// <summary>Commons' part of the site helper (tests/Shared/Site.cs): rows straight through MariaDB, the checkout's web/ folder.</summary>
public static partial class Site
{
    const string ConStr = "server=127.0.0.1;database=enterprise;uid=enterprise;pwd=enterprise";

    /// <summary>multipart/form-data with one file field "file1" after the given fields.</summary>
    public static string Upload(string path, string fileName, byte[] file, params string[] nameValues) { return Upload(path, "file1", fileName, file, nameValues); }

    public static void Exec(string sql, params object[] args)
    {
        using (var c = new MySqlConnection(ConStr))
        {
            c.Open();
            var cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            cmd.ExecuteNonQuery();
        }
    }

    public static object Scalar(string sql, params object[] args)
    {
        using (var c = new MySqlConnection(ConStr))
        {
            c.Open();
            var cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd.ExecuteScalar();
        }
    }

    /// <summary>A bap_op_log row for user <paramref name="user"/>; returns its LOG_ID.</summary>
    public static string LogRow(string user, string opName = "Update", string opNew = "new value")
    {
        string id = Guid.NewGuid().ToString();
        Exec("insert into BAP_OP_LOG(LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,OP_USER_ID,OP_USER_NAME,OP_OLD,OP_NEW,SYSTEMID,USERIP) "
            + "values(@p0,now(),'database',@p1,'','A01','pk1',@p2,@p3,'old value',@p4,'1','127.0.0.1')", id, opName, Guid.NewGuid().ToString(), user, opNew);
        return id;
    }

    public static void DropLogs(string user) { Exec("delete from BAP_OP_LOG where OP_USER_NAME=@p0", user); }

    /// <summary>The checkout's web/ folder (the site's files; the test runs on the same machine).</summary>
    public static string Web
    {
        get
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "web/ReadMe.txt"))) d = d.Parent;
            return Path.Combine(d.FullName, "web");
        }
    }

    public static string User() { return "t" + Guid.NewGuid().ToString("N").Substring(0, 10); }
}
