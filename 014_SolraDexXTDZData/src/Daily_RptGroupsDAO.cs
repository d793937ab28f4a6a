/*
 * Data access for Daily_RptGroups. It uses NHibernate sessions for entity loads and writes, and
 * raw SQL through DataSource.ExecuteQuery for joined or paged tables. Caller text is escaped with
 * EscapeQuote, checked with CheckOrderBy or quoted with QuoteIdList before it is spliced into
 * queries. Paging methods read every matching row, copy one page of DataRows into a list, and
 * report the full count through total. The remaining queries list groups by catalog and unit
 * through Daily_rptunitrptrelate and count the templates that reference a group.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;
using NHibernate.Criterion;
using System.Data.SqlClient;
using SolraDex.BAP.Util;
namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// Daily_RptGroupsDAO 的摘要说明。
    /// </summary>
    public class Daily_RptGroupsDAO
    {
        /// <summary>
        /// Session factory fetched once in the constructor and shared by every method.
        /// </summary>
        private ISessionFactory factory;
        /// <summary>
        /// Reassigned by each method that opens a session; no method relies on a value left by an
        /// earlier call.
        /// </summary>
        private ISession session;

        public Daily_RptGroupsDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted literal; null stays null.
        /// </summary>
        private static string EscapeQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Allows only letters, digits, underscore, period, comma, space and square brackets, and
        /// throws ArgumentException otherwise. Only the space character is accepted as a separator,
        /// so a tab throws. Null is returned unchanged.
        /// </summary>
        private static string CheckOrderBy(string value)
        {
            if (value == null) return null;
            foreach (char c in value)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == ',' || c == ' ' || c == '[' || c == ']'))
                    throw new ArgumentException("orderby");
            }
            return value;
        }

        private static string QuoteIdList(string idArray)
        {
            // Splits on commas, then trims spaces and surrounding quotes from each id, escapes it
            // and requotes it, so "a, 'b'" becomes 'a','b'. A null idArray throws
            // NullReferenceException.
            string[] ids = idArray.Split(',');
            for (int i = 0; i < ids.Length; i++)
                ids[i] = "'" + EscapeQuote(ids[i].Trim().Trim('\'')) + "'";
            return string.Join(",", ids);
        }

        /// <summary>
        /// 取得Daily_RptGroups
        /// </summary>
        /// <returns></returns>
        public IList GetDaily_RptGroups()
        {
            // Returns every group with no ordering.
            session = factory.OpenSession();
            IList list = session.Find("from Daily_RptGroups");
            session.Close();
            return list;
        }

        public DataTable GetDaily_RptGroupsTable()
        {
            // Left joins the catalog relation to groups, restricted to catalogs tied to the pid
            // from Daily_RptNodeDailye. The pid subquery is compared with "=", so SQL Server
            // raises an error if it returns more than one row. A gid with no group row comes back
            // with null name and cmpodr.
            return DataSource.ExecuteQuery("select a.gid,b.[name],b.cmpodr from Daily_RptGroupsCatalog_R as a left join Daily_RptGroups b on a.gid=b.gid where cid in (select cid from Daily_RptPeriodsCatalog_R where pid=(select pid from Daily_RptNodeDailye))");
        }

        /// <summary>
        /// 加载第pageno页
        /// </summary>
        /// <param name="pageno">页码。0,1,2</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">发回记录总数</param>
        /// <returns>一页数据</returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // The whole table is loaded, then rows from pageno*pagesize up to the next page
            // boundary are copied. With pageno 2, pagesize 10 and 25 rows, total is 25 and rows 20
            // to 24 are returned. A page past the end gives an empty list.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Daily_RptGroups");
            total = dt.Rows.Count;
            IList empList = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                empList.Add(dt.Rows[i]);
            }
            return empList;
        }
        /// <summary>
        /// 加载第pageno页
        /// </summary>
        /// <param name="pageno">页码。0,1,2</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">发回记录总数</param>
        /// <returns>一页数据</returns>
        public IList GetPageDaily_RptGroupsSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // orderby follows "order by" directly, so it must name at least one column and pass
            // CheckOrderBy.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Daily_RptGroups order by " + CheckOrderBy(orderby));
            total = dt.Rows.Count;
            IList empList = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                empList.Add(dt.Rows[i]);
            }
            return empList;
        }

        /// <summary>
        /// 取得一特定标示的Daily_RptGroups实体类
        /// </summary>
        /// <param name="id">标示</param>
        /// <returns>无数据时返回null</returns>
        public Daily_RptGroups GetDaily_RptGroups(string id)
        {
            // Guid parsing throws FormatException for malformed text and ArgumentNullException for
            // null.
            return GetDaily_RptGroups(new System.Guid(id));
        }

        /// <summary>
        /// 取得一特定标示的Daily_RptGroups实体类
        /// </summary>
        /// <param name="id">标示</param>
        /// <returns>无数据时返回null</returns>
        public Daily_RptGroups GetDaily_RptGroups(Guid id)
        {
            session = factory.OpenSession();
            // The Guid's string form holds no quotes, so it is spliced in without escaping; the
            // first match or null is returned.
            IList list = session.Find("from Daily_RptGroups d where d.Gid='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0) return (Daily_RptGroups)list[0];
            else
                return null;
        }
        /// <summary>
        /// Reattaches the entity under id and commits. On failure the exception is rethrown after
        /// finally closes the session.
        /// </summary>
        public Daily_RptGroups Update(Daily_RptGroups table, Guid id)
        {
            session = null;
            ITransaction transaction = null;

            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                session.Update(table, id);
                transaction.Commit();
                session.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }

            return table;
        }
        public Daily_RptGroups Update(Daily_RptGroups table, string id)
        {
            return Update(table, new System.Guid(id));
        }
        public void Delete(string id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Removes every group whose Gid matches the escaped id.
                session.Delete("from Daily_RptGroups where Gid ='" + EscapeQuote(id) + "'");
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
        }
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // QuoteIdList turns the comma-separated ids into a quoted in list, and all matches
                // are deleted in one committed transaction.
                session.Delete("from Daily_RptGroups where Gid in (" + QuoteIdList(idArray) + ")");
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
        }

        public IList GetDaily_RptGroupsSort(string orderby)
        {
            session = factory.OpenSession();
            // Text is appended after the entity name, so the caller must include "order by", e.g.
            // "order by Name". Null or empty returns all groups unsorted.
            IList list = (orderby ?? "") != "" ? session.Find("from Daily_RptGroups " + CheckOrderBy(orderby)) : session.Find("from Daily_RptGroups");
            session.Close();
            return list;
        }

        public Daily_RptGroups Save(Daily_RptGroups table)
        {
            session = null;
            ITransaction transaction = null;

            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Inserts the instance in its own committed transaction and returns the same
                // object.
                session.Save(table);
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }

            return table;
        }

        /// <summary>
        /// 加载第pageno页
        /// </summary>
        /// <param name="pageno">页码。0,1,2</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">发回记录总数</param>
        /// <returns>一页数据</returns>
        public IList GetPage(int pageno, int pagesize, ref int total,string curCid)
        {
            // The where clause on the joined relation's cid drops groups with no matching relation
            // row, so the left join acts as an inner join. Columns of both tables are returned,
            // and paging works as in the unfiltered GetPage.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Daily_RptGroups left join Daily_RptGroupsCatalog_R on Daily_RptGroups.gid = Daily_RptGroupsCatalog_R.gid  where Daily_RptGroupsCatalog_R.cid='" + EscapeQuote(curCid) + "'");
            total = dt.Rows.Count;
            IList empList = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                empList.Add(dt.Rows[i]);
            }
            return empList;
        }
        /// <summary>
        /// 加载第pageno页
        /// </summary>
        /// <param name="pageno">页码。0,1,2</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">发回记录总数</param>
        /// <returns>一页数据</returns>
        public IList GetPageDaily_RptGroupsSort(int pageno, int pagesize, ref int total, string sort, string curCid)
        {
            // Same filter as the catalog GetPage; sort must be a non-empty column list that passes
            // CheckOrderBy.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Daily_RptGroups left join Daily_RptGroupsCatalog_R on Daily_RptGroups.gid = Daily_RptGroupsCatalog_R.gid  where Daily_RptGroupsCatalog_R.cid='" + EscapeQuote(curCid) + "' order by " + CheckOrderBy(sort));
            total = dt.Rows.Count;
            IList empList = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                empList.Add(dt.Rows[i]);
            }
            return empList;
        }

        /// <summary>
        /// 获取Daily_RptGroups表
        /// </summary>
        /// <returns></returns>
        public DataTable GetDaily_RptGroupsTableByCid(string curCid)
        {
            // Returns all columns of the matching group and relation rows, without paging or
            // ordering.
            return DataSource.ExecuteQuery("SELECT * FROM Daily_RptGroups left join Daily_RptGroupsCatalog_R on Daily_RptGroups.Gid=Daily_RptGroupsCatalog_R.Gid where Daily_RptGroupsCatalog_R.Cid='" + EscapeQuote(curCid) + "'");
        }

        public DataTable GetGroupsByCid(string curCid)
        {
            // distinct collapses duplicate relation rows for the same group, catalog and unit.
            // Null description, GrpType and cmpodr become '', 0 and 999, so groups without cmpodr
            // sort after any lower value.
            string sql = "select distinct R.Gid as [GID],"
                        + "R.Cid as [CID],"
                        + "R.Uid as [UID],"
                        + "G.name as [name],"
                        + "isnull(G.description,'') as [description], "
                        + "isnull(G.GrpType,0) as [grptype],"
                        + "isnull(G.cmpodr,999) as [cmpodr]  "
                        + "from Daily_rptgroups as G inner join Daily_rptunitrptrelate as R on R.Gid=G.Gid "
                        + "where R.Cid='" + EscapeQuote(curCid) + "' order by cmpodr ";
            return DataSource.ExecuteQuery(sql);
        }

        public DataTable GetGroupsByCidAndUid(string curUid, string curCid)
        {
            // Like GetGroupsByCid, but also filtered by unit and returning only group columns, so
            // distinct yields one row per group.
            string sql = "select distinct G.Gid as [GID],"
                        + "G.name as [name],"
                        + "isnull(G.description,'') as [description], "
                        + "isnull(G.GrpType,0) as [grptype],"
                        + "isnull(G.cmpodr,999) as [cmpodr]  "
                        + "from Daily_rptgroups as G inner join Daily_rptunitrptrelate as R on R.Gid=G.Gid "
                        + "where R.Cid='" + EscapeQuote(curCid) + "' and R.uid='" + EscapeQuote(curUid) + "' order by cmpodr ";
            return DataSource.ExecuteQuery(sql);
        }

        public string IsParent(string Gid)
        {
            // Counts the templates that refer to the group; the first cell of the single result
            // row holds the count.
            DataTable dt = DataSource.ExecuteQuery("SELECT Count(*) FROM Daily_RptTemplates where Gid = '" + EscapeQuote(Gid) + "'");
            int num = Int32.Parse(dt.Rows[0][0].ToString());
            // Returns the string "0" when at least one template references the group, and "1" when
            // none does.
            if (num > 0)
                return "0";
            else
                return "1";
        }

        public bool hasChildren(string Uid, string Cid, string Gid)
        {
            // Counts relation rows for the unit, catalog and group that join to an existing
            // template; relation rows whose Tid has no template are not counted.
            string sql= "select count(*) from Daily_rptunitrptrelate as R inner join Daily_rpttemplates as T on R.Tid=T.Tid where "
                        + "R.uid='" + EscapeQuote(Uid) + "' and R.cid='" + EscapeQuote(Cid) + "' and R.gid='" + EscapeQuote(Gid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            int num = Int32.Parse(dt.Rows[0][0].ToString());
            // True for any count above zero.
            if (num > 0)
                return true;
            else
                return false;
        }
    }
}
