/*
 * Defines a report-group model and a data-access class that, besides the usual Stat_RptGroups
 * reads and writes, answers queries tying groups to catalogs and to per-user report records. The
 * generic part matches the other DAOs: short-lived NHibernate sessions from DataSource's factory,
 * each write in its own committed transaction, and SQL reads through DataSource.ExecuteQuery. The
 * Cid-based methods join Stat_RptGroupsCatalog_R or stat_rptunitrptrelate and return DataTables or
 * DataRow pages. IsParent and hasChildren count related template rows to answer a yes-or-no
 * question. Each caller string first passes Quote, SortClause, IdList or a Guid parse.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Property bag; the text fields default to empty strings and Gid to a new Guid per instance.
    /// </summary>
    public class Stat_RptGroups
    {
        public Stat_RptGroups()
        { }

        #region Model
        private Guid gid = Guid.NewGuid();
        private string name = "";
        private string description = "";
        private string grpType = "";
        /// <summary>
        /// Held as text in the model; GetGroupsByCid substitutes 999 in SQL when the column is
        /// null.
        /// </summary>
        private string cmpodr = "";

        public Guid Gid
        {
            set { gid = value; }
            get { return gid; }
        }
        public string Name
        {
            set { name = value; }
            get { return name; }
        }
        public string Description
        {
            set { description = value; }
            get { return description; }
        }
        public string GrpType
        {
            set { grpType = value; }
            get { return grpType; }
        }
        public string Cmpodr
        {
            set { cmpodr = value; }
            get { return cmpodr; }
        }
        #endregion Model
    }
    /// <summary>
    /// Generic data access as in the other DAOs, plus queries scoped by catalog id and user id.
    /// </summary>
    public class Stat_RptGroupsDAO
    {
        ISessionFactory factory;
        ISession session;
        public Stat_RptGroupsDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public IList GetStat_RptGroups()
        {
            session = factory.OpenSession();
            IList list=session.Find("from Stat_RptGroups");
            session.Close();
            return list;
        }
        /// <summary>
        /// 获得数据表
        /// </summary>
        public DataTable GetStat_RptGroupsTable()
        {
            // Reads catalog links rather than the group table alone: each gid from
            // Stat_RptGroupsCatalog_R with its group's name and cmpodr, limited to catalogs that
            // Stat_RptPeriodsCatalog_R ties to the pid in Stat_RptNodeState. The left join keeps a
            // link whose group row is missing, with null name and cmpodr. The '=' subquery expects
            // Stat_RptNodeState to yield a single pid.
            return DataSource.ExecuteQuery("select a.gid,b.[name],b.cmpodr from Stat_RptGroupsCatalog_R as a left join Stat_RptGroups b on a.gid=b.gid where cid in (select cid from Stat_RptPeriodsCatalog_R where pid=(select pid from Stat_RptNodeState))");
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Unfiltered paging over every group, sliced in memory like the other GetPage methods.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptGroups");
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
        public IList GetPageStat_RptGroupsSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // 'order by ' is always appended here, so orderby must be a non-empty column list.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptGroups order by " + SortClause(orderby));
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
        public Stat_RptGroups GetStat_RptGroups(string id)
        {
            // The Guid constructor throws on a null or malformed id before the lookup runs.
            return GetStat_RptGroups(new Guid(id));
        }
        /// <summary>
        /// 获得一个对象实体
        /// </summary>
        public Stat_RptGroups GetStat_RptGroups(Guid id)
        {
            session = factory.OpenSession();
            // Matches on Gid and returns the first group, or null when none matches.
            IList list= session.Find("from Stat_RptGroups d where d.Gid='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0)
                return (Stat_RptGroups)list[0];
            else
                return null;
        }
        /// <summary>
        /// 更新数据实体
        /// </summary>
        public Stat_RptGroups Update(Stat_RptGroups table, Guid id)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // The record changed is the one named by id, whatever table.Gid holds.
                session.Update(table, id);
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
        /// <summary>
        /// 更新数据实体
        /// </summary>
        public Stat_RptGroups Update(Stat_RptGroups table, string id)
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
                // id is quote-escaped, not parsed; every group the HQL matches is loaded and
                // deleted.
                session.Delete("from Stat_RptGroups where Gid ='"+Quote(id)+"'");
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
                // IdList parses every entry, so one bad Gid throws before the delete runs.
                session.Delete("from Stat_RptGroups where Gid in (" + IdList(idArray) + ")");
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
        public IList GetStat_RptGroupsSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            if ((orderby ?? "") != "")
                list = session.Find("from Stat_RptGroups " + SortClause(orderby));
            else
                list = session.Find("from Stat_RptGroups");
            session.Close();
            return list;
        }
        /// <summary>
        /// 增加数据实体
        /// </summary>
        public Stat_RptGroups Save(Stat_RptGroups table)
        {
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();
                // The group is saved with the Gid set by its field initializer.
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
        /// <summary>
        /// Returns groups linked to catalog curCid. Because the where clause tests a
        /// Stat_RptGroupsCatalog_R column, groups without a link drop out despite the left join,
        /// and each row carries the columns of both tables.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string curCid)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptGroups left join Stat_RptGroupsCatalog_R on Stat_RptGroups.gid = Stat_RptGroupsCatalog_R.gid  where Stat_RptGroupsCatalog_R.cid='" + Quote(curCid) + "'");
            total = dt.Rows.Count;

            IList list = new System.Collections.ArrayList(pagesize);
            // Example: pageno 1 and pagesize 20 over 45 linked rows copies rows 20 to 39, and
            // total reports 45.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }
        public IList GetPageStat_RptGroupsSort(int pageno, int pagesize, ref int total, string sort, string curCid)
        {
            // Same catalog filter as the curCid GetPage, with the sort placed after 'order by'
            // unconditionally.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptGroups left join Stat_RptGroupsCatalog_R on Stat_RptGroups.gid = Stat_RptGroupsCatalog_R.gid  where Stat_RptGroupsCatalog_R.cid='" + Quote(curCid) + "' order by " + SortClause(sort));
            total = dt.Rows.Count;

            IList list = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }
        public DataTable GetStat_RptGroupsTableByCid(string curCid)
        {
            // Unpaged form of the same join: one row per link between a group and curCid.
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptGroups left join Stat_RptGroupsCatalog_R on Stat_RptGroups.Gid=Stat_RptGroupsCatalog_R.Gid where Stat_RptGroupsCatalog_R.Cid='" + Quote(curCid) + "'");
        }
        //获取curCid下所有的组
        public DataTable GetGroupsByCid(string curCid)
        {
            // Yields one row per distinct group, cid and uid in stat_rptunitrptrelate, so a group
            // related to two users appears twice. isnull fills in '' for description, 0 for
            // grptype and 999 for cmpodr, and the sort uses that defaulted cmpodr, so a group with
            // no cmpodr is sorted and returned as 999.
            string sql = "select distinct R.Gid as [GID],R.Cid as [CID],R.Uid as [UID],G.name as [name],isnull(G.description,'') as [description], isnull(G.GrpType,0) as [grptype],isnull(G.cmpodr,999) as [cmpodr]  from stat_rptgroups as G inner join stat_rptunitrptrelate as R on R.Gid=G.Gid where R.Cid='"+Quote(curCid)+"' order by cmpodr ";
            return DataSource.ExecuteQuery(sql);
        }
        //获取用户curUid和报表周期curCid下的组
        public DataTable GetGroupsByCidAndUid(string curUid,string curCid)
        {
            // Adds the uid filter and leaves Cid and Uid out of the select list, so distinct
            // leaves one row per group however many relate records link it.
            string sql = "select distinct G.Gid as [GID],G.name as [name],isnull(G.description,'') as [description], isnull(G.GrpType,0) as [grptype],isnull(G.cmpodr,999) as [cmpodr]  from stat_rptgroups as G inner join stat_rptunitrptrelate as R on R.Gid=G.Gid where R.Cid='" + Quote(curCid) + "' and R.uid='"+Quote(curUid)+"' order by cmpodr ";
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// 判断节点是不是叶节点，叶节点标志是isparent为0
        /// </summary>
        public string IsParent(string Gid)
        {
            // Any template with this Gid gives "0" and none gives "1", e.g. 3 matching templates
            // return "0"; the answer is a string, not a bool.
            DataTable dt = DataSource.ExecuteQuery("SELECT Count(*) FROM Stat_RptTemplates where Gid = '" + Quote(Gid) + "'");
            // The count is the single cell of the single row, parsed from its text.
            int count = int.Parse(dt.Rows[0][0].ToString());
            if (count > 0)
                return "0";
            else
                return "1";
        }
        //判断组Gid是否有单位报表记录
        public bool hasChildren(string Uid,string Cid,string Gid)
        {
            // Counts relate records for this user, catalog and group whose Tid matches a template;
            // the inner join skips records with no matching template, so those alone give false.
            string sql = "select count(*) from stat_rptunitrptrelate as R inner join stat_rpttemplates as T on R.Tid=T.Tid where R.uid='"+Quote(Uid)+"' and R.cid='"+Quote(Cid)+"' and R.gid='"+Quote(Gid)+"'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            int count = int.Parse(dt.Rows[0][0].ToString());
            // Any count above 0 gives true.
            if (count > 0)
                return true;
            else
                return false;
        }

        private static string Quote(string value)
        {
            // Keeps curCid, Uid, Gid and the other ids inside their quoted literals by doubling
            // single quotes; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        private static string SortClause(string value)
        {
            if (value == null)
                return value;
            foreach (char c in value)
            {
                // A sort such as '[name] desc, cmpodr' passes; any character outside letters,
                // digits, whitespace, underscore, dot, comma and brackets throws.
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
