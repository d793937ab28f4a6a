/*
 * Defines a model holding an ID key, a Cid, the text fields Dsc, TblName, FldName and Pos and
 * nullable PosSheet, PosRow and PosCol numbers, plus a data-access class for Stat_RptCoverPos
 * records keyed by ID. The class follows the cover-definition DAO: entities and transactional
 * writes go through a short-lived NHibernate session from DataSource's factory, SQL reads go
 * through DataSource.ExecuteQuery and come back as DataRow pages, and caller text passes Quote,
 * SortClause, IdList or a Guid parse before it joins a query. Only its sorted page method leaves
 * the order clause out when no sort is given.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Property bag with no validation; the three Pos* cell numbers are auto-properties outside the
    /// backed fields and start as null.
    /// </summary>
    public class Stat_RptCoverPos
    {
        public Stat_RptCoverPos()
        { }

        #region Model
        private Guid cid;
        /// <summary>
        /// The key here is ID rather than Gid, preset to a new Guid for each instance.
        /// </summary>
        private Guid iD = Guid.NewGuid();
        private string dsc = "";
        private string tblName = "";
        private string fldName = "";
        private string pos = "";

        public Guid ID
        {
            set { iD = value; }
            get { return iD; }
        }
        public Guid Cid
        {
            set { cid = value; }
            get { return cid; }
        }
        public string Dsc
        {
            set { dsc = value; }
            get { return dsc; }
        }
        public string TblName
        {
            set { tblName = value; }
            get { return tblName; }
        }
        public string FldName
        {
            set { fldName = value; }
            get { return fldName; }
        }
        public string Pos
        {
            set { pos = value; }
            get { return pos; }
        }
        /// <summary>The cell the field is shown in (sheet, row, column), as the cover preview reads it.</summary>
        public int? PosSheet { get; set; }
        public int? PosRow { get; set; }
        public int? PosCol { get; set; }
        #endregion Model
    }
    /// <summary>
    /// Same layout as Stat_RptCoverDfnDAO, with ID as the key in every single-record query.
    /// </summary>
    public class Stat_RptCoverPosDAO
    {
        ISessionFactory factory;
        ISession session;
        public Stat_RptCoverPosDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public IList GetStat_RptCoverPos()
        {
            // Returns mapped entities read in a session that is closed before they are handed
            // back.
            session = factory.OpenSession();
            IList list=session.Find("from Stat_RptCoverPos");
            session.Close();
            return list;
        }
        /// <summary>
        /// 获得数据表
        /// </summary>
        public DataTable GetStat_RptCoverPosTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptCoverPos");
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // The whole table is loaded and sliced in memory; pageno 0 with pagesize 50 over 12
            // rows returns all 12, and total becomes 12.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCoverPos");
            total = dt.Rows.Count;

            // The capacity is only a starting size, but a negative pagesize makes this constructor
            // throw ArgumentOutOfRangeException.
            IList list = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }
        /// <summary>
        /// 分页排序查询
        /// </summary>
        public IList GetPageStat_RptCoverPosSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // A null or whitespace-only orderby (checked after Trim) leaves the query unsorted;
            // otherwise the untrimmed text is validated by SortClause and placed after 'order by'.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCoverPos" + ((orderby ?? "").Trim() != "" ? " order by " + SortClause(orderby) : ""));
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
        public Stat_RptCoverPos GetStat_RptCoverPos(string id)
        {
            // A null or malformed id throws from the Guid constructor before any session opens.
            return GetStat_RptCoverPos(new Guid(id));
        }
        /// <summary>
        /// 获得一个对象实体
        /// </summary>
        public Stat_RptCoverPos GetStat_RptCoverPos(Guid id)
        {
            session = factory.OpenSession();
            // Matches on the ID property and returns the first hit, or null.
            IList list = session.Find("from Stat_RptCoverPos d where d.ID='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0)
                return (Stat_RptCoverPos)list[0];
            else
                return null;
        }
        /// <summary>
        /// 更新数据实体
        /// </summary>
        public Stat_RptCoverPos Update(Stat_RptCoverPos table, Guid id)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // The id argument, not table.ID, names the record whose state is replaced.
                session.Update(table, id);
                tran.Commit();
                // Success-path close; on failure the finally block closes the session if IsOpen
                // still reports it open.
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
        /// <summary>
        /// 更新数据实体
        /// </summary>
        public Stat_RptCoverPos Update(Stat_RptCoverPos table, string id)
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
                // Deletes through an HQL query, so every matching object is loaded and removed; id
                // is quote-escaped, not parsed.
                session.Delete("from Stat_RptCoverPos where ID ='"+Quote(id)+"'");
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
                // Every ID is parsed as a Guid first, so a bad entry aborts with FormatException
                // and nothing is removed.
                session.Delete("from Stat_RptCoverPos where ID in (" + IdList(idArray) + ")");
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
        public IList GetStat_RptCoverPosSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            if ((orderby ?? "") != "")
                list = session.Find("from Stat_RptCoverPos " + SortClause(orderby));
            else
                list = session.Find("from Stat_RptCoverPos");
            session.Close();
            return list;
        }
        /// <summary>
        /// 增加数据实体
        /// </summary>
        public Stat_RptCoverPos Save(Stat_RptCoverPos table)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // Save receives the entity with the ID that its field initializer already set.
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
            // Escapes by doubling quotes, e.g. a'b becomes a''b; null gives an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        private static string SortClause(string value)
        {
            if (value == null)
                return value;
            foreach (char c in value)
            {
                // 'Pos desc' or '[FldName], ID' passes, while 'Pos;' or 'Pos-1' throws
                // ArgumentException.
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
