/*
 * Defines a node-period model, which links a Pid key to a SystemID number, a NodeId Guid, a
 * description and an OrderID, and a data-access class for Stat_RptNodePeriods. Generic reads and
 * writes follow the other DAOs, with Pid as the key: NHibernate sessions for entities and
 * transactional writes, DataSource.ExecuteQuery for SQL reads. Two more reads build SQL
 * themselves. GetSystemName looks a SystemID up in JB_SystemID. The two-string GetPage lists a
 * node's periods for one system, minus the period that Stat_RptNodeState holds for that node and
 * system.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Property bag; SystemID and OrderID are plain ints that start at 0, and only Pid is preset,
    /// to a new Guid.
    /// </summary>
    public class Stat_RptNodePeriods
    {
        public Stat_RptNodePeriods()
        { }

        #region Model
        private Guid pid = Guid.NewGuid();
        private int systemID;
        private Guid nodeId;
        private string description = "";
        private int orderID;

        public Guid Pid
        {
            set { pid = value; }
            get { return pid; }
        }
        public int SystemID
        {
            set { systemID = value; }
            get { return systemID; }
        }
        public Guid NodeId
        {
            set { nodeId = value; }
            get { return nodeId; }
        }
        public string Description
        {
            set { description = value; }
            get { return description; }
        }
        public int OrderID
        {
            set { orderID = value; }
            get { return orderID; }
        }
        #endregion Model
    }
    /// <summary>
    /// Every single-record query and delete here is keyed by Pid.
    /// </summary>
    public class Stat_RptNodePeriodsDAO
    {
        ISessionFactory factory;
        ISession session;
        public Stat_RptNodePeriodsDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public IList GetStat_RptNodePeriods()
        {
            // Returns mapped entities from a session that is closed before they are returned.
            session = factory.OpenSession();
            IList list=session.Find("from Stat_RptNodePeriods");
            session.Close();
            return list;
        }
        /// <summary>
        /// 获得数据表
        /// </summary>
        public DataTable GetStat_RptNodePeriodsTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods");
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Sliced in memory: pageno 0 with pagesize 15 over 40 rows returns rows 0 to 14, and
            // total becomes 40.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods");
            total = dt.Rows.Count;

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
        public IList GetPageStat_RptNodePeriodsSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // orderby must be a non-empty column list, since 'order by ' precedes it
            // unconditionally.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods order by " + SortClause(orderby));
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
        public Stat_RptNodePeriods GetStat_RptNodePeriods(string id)
        {
            // A null or malformed id throws from the Guid constructor.
            return GetStat_RptNodePeriods(new Guid(id));
        }
        /// <summary>
        /// 获得一个对象实体
        /// </summary>
        public Stat_RptNodePeriods GetStat_RptNodePeriods(Guid id)
        {
            session = factory.OpenSession();
            // Matches on Pid; the first hit is returned, or null when none matches.
            IList list= session.Find("from Stat_RptNodePeriods d where d.Pid='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0)
                return (Stat_RptNodePeriods)list[0];
            else
                return null;
        }
        /// <summary>
        /// 更新数据实体
        /// </summary>
        public Stat_RptNodePeriods Update(Stat_RptNodePeriods table, Guid id)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // The id argument decides which period is overwritten with table's state.
                session.Update(table, id);
                tran.Commit();
                // Success-path close; the finally block handles the failure path through IsOpen.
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
        public Stat_RptNodePeriods Update(Stat_RptNodePeriods table, string id)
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
                // id is quote-escaped, not parsed, and every matching period is loaded and
                // deleted.
                session.Delete("from Stat_RptNodePeriods where Pid ='"+Quote(id)+"'");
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
                // A malformed entry makes IdList throw FormatException before any period is
                // deleted.
                session.Delete("from Stat_RptNodePeriods where Pid in (" + IdList(idArray) + ")");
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
        public IList GetStat_RptNodePeriodsSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            if ((orderby ?? "") != "")
                list = session.Find("from Stat_RptNodePeriods " + SortClause(orderby));
            else
                list = session.Find("from Stat_RptNodePeriods");
            session.Close();
            return list;
        }
        /// <summary>
        /// 增加数据实体
        /// </summary>
        public Stat_RptNodePeriods Save(Stat_RptNodePeriods table)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // Save receives the period with the Pid its field initializer set.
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

        public string GetSystemName(int SystemID)
        {
            string str = "";
            // SystemID is an int, so its decimal text goes into the SQL without quotes.
            string sql = "select SystemName from JB_SystemID where SystemID = " + SystemID;
            DataTable dt = DataSource.ExecuteQuery(sql);
            // Only the first cell of the first row is read; with no matching row the empty string
            // is returned.
            if (dt.Rows.Count > 0)
                str = dt.Rows[0][0].ToString();
            return str;
        }

        //按节点和系统查询当前周期以外的周期
        public IList GetPage(string NodeId, string SystemID)
        {
            // int.Parse throws for SystemID that is null, empty or not numeric, which also keeps
            // the value numeric in the SQL. The node's current period for the system (its row in
            // Stat_RptNodeState) is excluded.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptNodePeriods where NodeId='" + Quote(NodeId) + "' and SystemID = " + int.Parse(SystemID.Trim()) + " and pid<>(select pid from Stat_RptNodeState where NodeId='" + Quote(NodeId) + "' and SystemID = " + int.Parse(SystemID.Trim()) + ")");
            // With no Stat_RptNodeState row for the node and system the subquery yields NULL,
            // pid<>NULL matches nothing and the list comes back empty; more than one state row
            // makes the scalar subquery fail.
            int total = dt.Rows.Count;

            // Unlike the paged methods every row is returned, and the list starts at exactly the
            // row count.
            IList list = new System.Collections.ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        private static string Quote(string value)
        {
            // Doubles single quotes so NodeId and ids stay inside their literals; null gives an
            // empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        private static string SortClause(string value)
        {
            if (value == null)
                return value;
            foreach (char c in value)
            {
                // Accepts letters, digits, whitespace, underscore, dot, comma and brackets, e.g.
                // 'OrderID desc'; anything else throws ArgumentException naming orderby.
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
