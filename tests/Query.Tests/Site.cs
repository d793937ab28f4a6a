using System;
using System.Net;

/// <summary>Query's part of the site helper (tests/Shared/Site.cs): its sessions enter the query module (system 1011).</summary>
public static partial class Site
{
    static partial void Enter(CookieContainer jar) { Send("/query/Guide.do", null, jar); }
}

namespace Query.Tests
{
    /// <summary>Test rows (tests/Shared/Site.cs); Exec here gives back the first value of its answer.</summary>
    public static class Db
    {
        public const string Root = global::Db.Root;
        public const string Template = "0a0e0001-0000-4000-8000-000000000001";     // seeded: persons by name
        public const string NameParam = "0a0e0003-0000-4000-8000-000000000001";    // its parameter 姓名
        public const string Display = "0a0e0002-0000-4000-8000-000000000001";      // seeded display template
        public const string RootUnit = "0a0e0009-0000-4000-8000-000000000001";     // seeded RootB00 unit
        public const string Review = "0a0e000c-0000-4000-8000-000000000001";       // seeded review

        public static object Exec(string sql, params object[] values) { return global::Db.Scalar(sql, values); }

        public static string Key() { return Guid.NewGuid().ToString(); }

        /// <summary>A person; birth may be null.</summary>
        public static void Person(string a00, string name, object birth)
        {
            Exec("insert into A01 (A00, A0101, A0104, A0107, BJXA0109) values (@p0, @p1, '1', @p2, '1')", a00, name, birth ?? DBNull.Value);
        }

        public static void DropPerson(string a00)
        {
            Exec("delete from BJJA23 where A00 = @p0", a00);
            Exec("delete from A01 where A00 = @p0", a00);
        }
    }
}
