using System;
using Xunit;

// The SQL-file queries QueryBase and QueryExt, reached from the query result page.
namespace Commons.Tests
{
    public class SqlFileQueryTests
    {
        [Fact]
        public void SqlFileQueryRunsThroughQueryBaseAndQueryExt()
        {
            string page = Site.Get("/commons/QueryBase4User.do?sqlFile=modules/commons/sql/OpLog.vm&start=0&limit=1&sort=LOG_DATE&dir=desc");
            Assert.Contains("action=\"/commons/QueryBase.do\"", page);
            Assert.Contains("action=\"/commons/QueryExt.do\"", page);
            string user = "qry" + Guid.NewGuid().ToString("N").Substring(0, 6), id = Guid.NewGuid().ToString();
            Site.Exec("insert into BAP_OP_LOG (LOG_ID, LOG_DATE, OP_NAME, OP_USER_NAME) values (@p0, '2999-01-01', 'qry', @p1)", id, user);
            try
            {
                foreach (string a in new[] { "QueryBase", "QueryExt" })
                {
                    string found = Site.Post("/commons/" + a + ".do", "sqlFile", "modules/commons/sql/OpLog.vm", "start", "0", "limit", "1", "page", "", "sort", "LOG_DATE", "dir", "desc");
                    Assert.Contains(user, found);
                    Assert.DoesNotContain(user, Site.Post("/commons/" + a + ".do", "sqlFile", "modules/commons/sql/OpLog.vm", "start", "0", "limit", "1", "page", "2", "sort", "LOG_DATE", "dir", "desc"));
                }
            }
            finally { Site.Exec("delete from BAP_OP_LOG where LOG_ID = @p0", id); }
        }

        [Fact]
        public void SqlFileQueryWithoutSortListsTheRows()
        {
            string user = "qry" + Guid.NewGuid().ToString("N").Substring(0, 6), id = Guid.NewGuid().ToString();
            Site.Exec("insert into BAP_OP_LOG (LOG_ID, LOG_DATE, OP_NAME, OP_USER_NAME) values (@p0, '2999-01-01', 'qry', @p1)", id, user);
            try
            {
                foreach (string a in new[] { "QueryBase4User", "QueryBase", "QueryExt" })
                {
                    string found = Site.Post("/commons/" + a + ".do", "sqlFile", "modules/commons/sql/OpLog.vm", "username", user, "start", "0", "limit", "20", "page", "", "sort", "", "dir", "");
                    Assert.Contains("共 1 条", found);
                    Assert.Contains(user, found);
                }
            }
            finally { Site.Exec("delete from BAP_OP_LOG where LOG_ID = @p0", id); }
        }
    }
}
