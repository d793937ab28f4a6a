/*
 * Handles Stat_RptTemplate_Files rows along two paths. NHibernate sessions from the factory serve
 * entity reads, saves, updates and deletes, and DataSource.ExecuteQuery runs raw SQL that returns
 * DataTables. String input reaches query text only through one of three helpers: SafeSql doubles
 * quotes, CheckSort admits only a column list with directions, and QuoteIdList parses each id as a
 * Guid. Paging loads the whole table and slices rows in memory. Each write opens a session,
 * commits a transaction and closes the session in finally.
 */
using System;
using NHibernate;
using System.Collections;

using System.Data;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Stat_RptTemplate_FilesDAO 的摘要说明。
    /// </summary>
    public class Stat_RptTemplate_FilesDAO
    {
        private ISessionFactory factory;
        private ISession session;

        #region Stat_RptTemplate_FilesDAO
        public Stat_RptTemplate_FilesDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        #endregion

        /// <summary>
        /// 转义查询字符串中的单引号
        /// </summary>
        private static string SafeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Accepts comma-separated names made of word characters, dots and brackets, each with
        /// optional asc or desc, plus an optional leading "order by"; "order by FileName desc,
        /// FileId" matches, while any semicolon, quote or parenthesis fails.
        /// </summary>
        private static readonly Regex SortPattern = new Regex(
            @"^\s*(order\s+by\s+)?[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// 校验排序子句只包含列名及排序方向
        /// </summary>
        private static string CheckSort(string orderby)
        {
            // A null or non-matching clause throws ArgumentException before any query text is
            // built.
            if (orderby == null || !SortPattern.IsMatch(orderby))
                throw new ArgumentException("orderby");
            return orderby;
        }

        /// <summary>
        /// 将以逗号分隔的Guid列表整理为带引号的列表
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] parts = idArray.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                // Each part is trimmed of spaces and surrounding single quotes and then parsed as
                // a Guid, so " 'id' " is accepted. A part that is not a Guid, an empty part or a
                // trailing comma throws FormatException.
                parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
            }
            return string.Join(",", parts);
        }

        #region "Stat_RptTemplate_Files"方法

        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplate_Files");
            // total gets the full row count before slicing, so callers can work out the number of
            // pages.
            total = dt.Rows.Count;			//总记录数

            IList list = new ArrayList(pagesize);		//数据列

            // pageno is zero-based: with pageno 2 and pagesize 10 over 25 rows, i runs from 20 to
            // 24 and the page holds 5 rows; a page past the end returns an empty list.
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public IList GetPageStat_RptTemplate_FilesSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // The optional leading "order by" is stripped after validation, because this query
            // already writes those words.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplate_Files order by " + Regex.Replace(CheckSort(orderby), @"^\s*order\s+by\s+", "", RegexOptions.IgnoreCase));
            total = dt.Rows.Count;			//总记录数

            IList list = new ArrayList(pagesize);		//数据列

            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public IList GetStat_RptTemplate_Files()
        {
            session = factory.OpenSession();
            IList list = session.Find("from Stat_RptTemplate_Files");
            session.Close();
            return list;
        }

        public DataTable GetStat_RptTemplate_FilesTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplate_Files");
        }

        public Stat_RptTemplate_Files GetStat_RptTemplate_Files(string id)
        {
            return GetStat_RptTemplate_Files(new Guid(id));
        }

        public Stat_RptTemplate_Files GetStat_RptTemplate_Files(Guid id)
        {
            session = factory.OpenSession();
            // The id text comes from a Guid, so it can hold no quote and is not escaped.
            IList list = session.Find("from Stat_RptTemplate_Files d where d.FileId='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0) return (Stat_RptTemplate_Files)(list[0]);
            return null;
        }

        public Stat_RptTemplate_Files Update(Stat_RptTemplate_Files table, Guid id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Update attaches the given object under the supplied identifier, so id must be
                // the key of the row to overwrite.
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

        public Stat_RptTemplate_Files Update(Stat_RptTemplate_Files table, string id)
        {
            return Update(table, new Guid(id));
        }

        public void Delete(string id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Here the id is escaped but not parsed as a Guid, so any string is accepted.
                session.Delete("from Stat_RptTemplate_Files where FileId ='" + SafeSql(id) + "'");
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
                session.Delete("from Stat_RptTemplate_Files where FileId in (" + QuoteIdList(idArray) + ")");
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

        public IList GetStat_RptTemplate_FilesSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            // Null and empty orderby both give the unsorted query; any other value must pass
            // CheckSort and is appended unchanged after the entity name.
            if ((orderby ?? "") != "")
                list = session.Find("from Stat_RptTemplate_Files " + CheckSort(orderby));
            else
                list = session.Find("from Stat_RptTemplate_Files");
            session.Close();
            return list;
        }

        public Stat_RptTemplate_Files Save(Stat_RptTemplate_Files table)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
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
        #endregion
    }
}
