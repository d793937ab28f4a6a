/*
 * Defines a cover-definition model whose key and text fields start filled (a new Guid, empty
 * strings, the construction time), and a data-access class that reads and writes Stat_RptCoverDfn
 * records. Entity reads and every write go through an NHibernate session opened from the factory
 * that the constructor takes from DataSource. Each such method opens its own session, and Save,
 * Update, Delete and DeleteArray each commit a transaction before the session closes. Table and
 * paged reads bypass the session, run SQL through DataSource.ExecuteQuery and return DataRow
 * objects rather than entities. Caller text reaches a query only through Quote, SortClause, IdList
 * or a Guid parse.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Plain property bag with no checks in any setter, so a caller can overwrite the empty-string
    /// defaults with null.
    /// </summary>
    public class CopyOfStat_RptCoverDfn
    {
        public CopyOfStat_RptCoverDfn()
        { }

        #region Model
        private Guid cid;
        /// <summary>
        /// Every new instance gets its own Gid before it is ever saved.
        /// </summary>
        private Guid gid = Guid.NewGuid();
        private string title1 = "";
        private string title2 = "";
        private string scope = "";
        private string unit1 = "";
        private string unit2 = "";
        /// <summary>
        /// Time1, Time2 and CmtTime each read the clock when the object is built, not when it is
        /// saved.
        /// </summary>
        private DateTime time1 = DateTime.Now;
        private DateTime time2 = DateTime.Now;
        private DateTime cmtTime = DateTime.Now;
        private string secret = "";

        public Guid Cid
        {
            set { cid = value; }
            get { return cid; }
        }
        public Guid Gid
        {
            set { gid = value; }
            get { return gid; }
        }
        public string Title1
        {
            set { title1 = value; }
            get { return title1; }
        }
        public string Title2
        {
            set { title2 = value; }
            get { return title2; }
        }
        public string Scope
        {
            set { scope = value; }
            get { return scope; }
        }
        public string Unit1
        {
            set { unit1 = value; }
            get { return unit1; }
        }
        public string Unit2
        {
            set { unit2 = value; }
            get { return unit2; }
        }
        public DateTime Time1
        {
            set { time1 = value; }
            get { return time1; }
        }
        public DateTime Time2
        {
            set { time2 = value; }
            get { return time2; }
        }
        public DateTime CmtTime
        {
            set { cmtTime = value; }
            get { return cmtTime; }
        }
        public string Secret
        {
            set { secret = value; }
            get { return secret; }
        }
        #endregion Model
    }
    /// <summary>
    /// One instance keeps one session factory; the session field is reassigned by each method that
    /// uses it and, on the normal path, closed before that method returns.
    /// </summary>
    public class Stat_RptCoverDfnDAO
    {
        ISessionFactory factory;
        ISession session;
        public Stat_RptCoverDfnDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public IList GetStat_RptCoverDfn()
        {
            // The HQL names the mapped entity and returns mapped objects; the session closes
            // straight after, so the objects come back detached.
            session = factory.OpenSession();
            IList list=session.Find("from Stat_RptCoverDfn");
            session.Close();
            return list;
        }
        /// <summary>
        /// 获得数据表
        /// </summary>
        public DataTable GetStat_RptCoverDfnTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptCoverDfn");
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Paging happens in memory: the whole table is loaded, total gets the full row count,
            // and only the requested slice is copied out.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCoverDfn");
            total = dt.Rows.Count;

            IList list = new System.Collections.ArrayList(pagesize);
            // pageno is zero-based. With pageno 2, pagesize 10 and 25 rows, i runs from 20 to 24
            // and five rows return; pageno 3 starts at 30, yields an empty list, and total still
            // reports 25.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }
        /// <summary>
        /// 分页排序查询
        /// </summary>
        public IList GetPageStat_RptCoverDfnSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // Here 'order by ' is always prefixed, so orderby must be a non-empty column list such
            // as 'Title1 desc'.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCoverDfn order by " + SortClause(orderby));
            total = dt.Rows.Count;

            IList list = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }
        /// <summary>
        /// 获得一个对象实体
        /// </summary>
        public Stat_RptCoverDfn GetStat_RptCoverDfn(string id)
        {
            // The Guid constructor throws on a null or malformed id, so only a well-formed Guid
            // reaches the query.
            return GetStat_RptCoverDfn(new Guid(id));
        }
        /// <summary>
        /// 获得一个对象实体
        /// </summary>
        public Stat_RptCoverDfn GetStat_RptCoverDfn(Guid id)
        {
            session = factory.OpenSession();
            // Guid text holds only hex digits and hyphens, so it goes into the literal without
            // Quote; the first match is returned, or null when there is none.
            IList list= session.Find("from Stat_RptCoverDfn d where d.Gid='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0)
                return (Stat_RptCoverDfn)list[0];
            else
                return null;
        }
        /// <summary>
        /// 更新数据实体
        /// </summary>
        public Stat_RptCoverDfn Update(Stat_RptCoverDfn table, Guid id)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // The id argument, not table.Gid, decides which record the commit overwrites.
                session.Update(table, id);
                tran.Commit();
                // This close covers success; the finally block closes only when an exception
                // skipped it, and IsOpen prevents a second close.
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
            // Returns the same instance that was passed in.
            return table;
        }
        /// <summary>
        /// 更新数据实体
        /// </summary>
        public Stat_RptCoverDfn Update(Stat_RptCoverDfn table, string id)
        {
            return Update(table, new Guid(id));
        }
        /// <summary>
        /// 删除数据记录
        /// </summary>
        public void Delete(string id)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // A query-string Delete loads every object the HQL matches and deletes each one;
                // id is only quote-escaped here, not parsed as a Guid.
                session.Delete("from Stat_RptCoverDfn where Gid ='"+Quote(id)+"'");
                tran.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }
        /// <summary>
        /// 删除数据记录
        /// </summary>
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // IdList parses every entry, so one malformed id throws FormatException before
                // anything is deleted.
                session.Delete("from Stat_RptCoverDfn where Gid in (" + IdList(idArray) + ")");
                tran.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }
        /// <summary>
        /// 排序获得数据实体
        /// </summary>
        public IList GetStat_RptCoverDfnSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            if ((orderby ?? "") != "")
                list = session.Find("from Stat_RptCoverDfn " + SortClause(orderby));
            else
                list = session.Find("from Stat_RptCoverDfn");
            session.Close();
            return list;
        }
        /// <summary>
        /// 增加数据实体
        /// </summary>
        public Stat_RptCoverDfn Save(Stat_RptCoverDfn table)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                session.Save(table);
                tran.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
            return table;
        }

        private static string Quote(string value)
        {
            // Doubling single quotes keeps the value inside a quoted literal: it's becomes it''s.
            // A null value becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        private static string SortClause(string value)
        {
            if (value == null)
                return value;
            foreach (char c in value)
            {
                // Only letters, digits, whitespace, underscore, dot, comma and square brackets
                // pass, so '[Title1] desc, Scope' is accepted while a quote, hyphen, parenthesis
                // or semicolon throws ArgumentException naming orderby.
                if (!(char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c == '_' || c == '.' || c == ',' || c == '[' || c == ']'))
                    throw new ArgumentException("Invalid sort expression.", "orderby");
            }
            return value;
        }

        private static string IdList(string idArray)
        {
            if (idArray == null)
                return "";
            string[] parts = idArray.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
            return string.Join(",", parts);
        }
    }
}
