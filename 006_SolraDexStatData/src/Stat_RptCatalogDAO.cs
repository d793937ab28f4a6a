/*
 * Reads and writes Stat_RptCatalog rows in two ways. NHibernate sessions from
 * DataSource.GetSessionFactory serve entity lists, lookups, Save, Update and Delete, while raw SQL
 * through DataSource.ExecuteQuery returns DataTable views that join catalogs with periods, node
 * states, units and groups. Every session method opens a session in the shared session field and
 * closes it before returning; writes run inside a transaction that is committed before the close.
 * Inputs placed in query text pass through Escape, QuoteIdList or an orderby pattern check first.
 * Paging loads the whole table and then slices the rows in memory.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Transform;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Stat_RptCatalog相关数据的操作方法，包括Stat_RptCatalog数据的增加（Save）、删除（Delete）
    ///、修改（Update）、查询（Get）
    /// </summary>
    public class Stat_RptCatalogDAO
    {
        // 通过在这里定义Session以保证任何一个使用Stat_RptCatalogDAO类的方法同属于一个Session
        private ISessionFactory factory = null;
        private ISession session = null;

        //返回定义的对象
        public Stat_RptCatalogDAO()
        {
            // The factory is fetched once per DAO instance and reused by every method.
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted literal; for example, O'Neil
        /// becomes O''Neil, and null stays null.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma list such as "a, 'b'" into quoted canonical Guids, stripping spaces and
        /// single quotes from each part. Any part that is not a Guid throws FormatException; this
        /// includes the single empty part produced by an empty or null list.
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] parts = (idArray ?? "").Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
            return string.Join(",", parts);
        }

        /// <summary>
        /// 取得所有的Stat_RptCatalog记录。
        /// </summary>
        /// <returns>Stat_RptCatalog对象集合。</returns>
        public IList GetStat_RptCatalog()
        {
            // Returns entity objects, unlike the DataTable and DataRow results of the SQL-based
            // methods.
            session = factory.OpenSession();
            IList result = session.Find("from Stat_RptCatalog");
            session.Close();

            return result;
        }

        //取得所有的Stat_RptCatalog记录，返回DataTable
        public DataTable GetStat_RptCatalogTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptCatalog");
        }

        /// <summary>
        /// 获得表Stat_RptCatalog中的前 pagesize 条记录，记录集通过 total 返回。pageno指定第几页记录,
        /// </summary>
        /// <param name="pageno">第几页</param>
        /// <param name="pagesize">页长度</param>
        /// <param name="total">返回记录总数</param>
        /// <returns>Stat_RptCatalog集合</returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            DataTable DT = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCatalog");
            // The whole table is read, so total is the full row count and the slicing below
            // happens in memory.
            total = DT.Rows.Count;
            IList list = new ArrayList(pagesize);

            // pageno is zero-based. With pagesize 10 and 25 rows, page 2 copies indices 20 to 24;
            // a page past the end returns an empty list while total still reports 25. The items
            // are DataRow objects, not Stat_RptCatalog entities.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                list.Add(DT.Rows[i]);

            return list;
        }

        /// <summary>
        /// 获得表Stat_RptCatalog中的记录集（带排序功能），记录集通过 total 返回。pageno指定第几页记录
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="orderby"></param>
        /// <returns> Stat_RptCatalog集合</returns>
        public IList GetPageStat_RptCatalogSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // Accepts only comma-separated column names made of word characters, dots and
            // brackets, each optionally followed by asc or desc, such as "orderid desc, name".
            // Anything else, including null or empty, throws ArgumentException before the query is
            // built.
            if (!Regex.IsMatch(orderby ?? "", @"^\s*[\w.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            DataTable DT = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCatalog order by " + orderby);
            total = DT.Rows.Count;
            IList list = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                list.Add(DT.Rows[i]);

            return list;
        }

        /// <summary>
        /// 取得指定ID的Stat_RptCatalog（string类型）
        /// </summary>
        /// <param name="Id">Stat_RptCatalog的ID</param>
        /// <returns>Stat_RptCatalog对象</returns>
        public Stat_RptCatalog GetStat_RptCatalog(string id)
        {
            // A malformed string throws FormatException and null throws ArgumentNullException,
            // both before any session is opened.
            return GetStat_RptCatalog(new Guid(id));
        }

        /// <summary>
        /// 取得指定ID的Stat_RptCatalog（Guid类型）
        /// </summary>
        /// <param name="Id">Stat_RptCatalog的ID</param>
        /// <returns>Stat_RptCatalog对象</returns>
        public Stat_RptCatalog GetStat_RptCatalog(Guid id)
        {
            session = factory.OpenSession();
            // Guid.ToString gives the hyphenated form, so no quote can appear in the query. A
            // missing id returns null rather than throwing.
            IList result = session.Find("from Stat_RptCatalog d where d.Cid='" + id.ToString() + "'");
            session.Close();

            if (result.Count > 0)
                return (Stat_RptCatalog)result[0];
            else return null;
        }

        #region 修改Table
        /// <summary>
        /// 修改Stat_RptCatalog对象
        /// </summary>
        /// <param name="Table">Stat_RptCatalog对象</param>
        /// <param name="Id">Stat_RptCatalog的ID（Guid类型）</param>
        public Stat_RptCatalog Update(Stat_RptCatalog table, Guid id)
        {
            session = null;
            ITransaction trans = null;

            try
            {
                // session.Update applies the object's current values to the row with the supplied
                // id, and the commit writes them; the same object is returned.
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // 修改记录
                session.Update(table, id);
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                // Also reached after a successful Close. The IsOpen test skips a second close, so
                // only a session left open by an exception is closed here.
                if (session != null && session.IsOpen)
                    session.Close();
            }

            return table;
        }
        public Stat_RptCatalog Update(Stat_RptCatalog table, string id)
        {
            return Update(table, new Guid(id));
        }

        #endregion

        #region 删除Table

        /// <summary>
        /// 删除指定ID的Stat_RptCatalog对象
        /// </summary>
        /// <param name="Id">Stat_RptCatalog的ID</param>
        public void Delete(string id)
        {
            session = null;
            ITransaction trans = null;

            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // Removes every catalog whose Cid equals the escaped id; an id that matches
                // nothing deletes nothing and raises no error.
                session.Delete("from Stat_RptCatalog where Cid ='" + Escape(id) + "'");
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }

        /// <summary>
        /// 根据条件删除表Stat_RptCatalog的对象
        /// </summary>
        /// <param name="idArray"></param>
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction trans = null;

            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // QuoteIdList runs before the delete executes, so one malformed id throws and no
                // row is removed; the finally block then closes the opened session.
                session.Delete("from Stat_RptCatalog where Cid in (" + QuoteIdList(idArray) + ")");
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }
        #endregion

        /// <summary>
        /// 获得表Stat_RptCatalog的列表
        /// </summary>
        /// <param name="orderby">排序语句</param>
        /// <returns>Stat_RptCatalog集合</returns>
        public IList GetStat_RptCatalogSort(string orderby)
        {
            // A non-empty orderby must be an HQL order-by tail, optionally after an alias, for
            // example "d order by d.OrderId desc". It is appended to the from clause, and anything
            // else throws ArgumentException.
            if ((orderby ?? "") != "" && !Regex.IsMatch(orderby, @"^\s*((as\s+)?\w+\s+)?order\s+by\s+[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            session = factory.OpenSession();
            IList result;
            if ((orderby ?? "") != "")
                result = session.Find("from Stat_RptCatalog " + orderby);
            else
                result = session.Find("from Stat_RptCatalog");
            session.Close();

            return result;
        }

        #region 往库里增加表数据

        /// <summary>
        /// 存储一条（或修改一条）Stat_RptCatalog的资料
        /// </summary>
        /// <param name="table">Stat_RptCatalog对象</param>
        public Stat_RptCatalog Save(Stat_RptCatalog table)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Inserts the object under its current Cid, which the entity fills with a new Guid
                // on construction.
                session.Save(table);
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }

            return table;
        }
        #endregion

        /// <summary>
        /// 判别所传递参数是否为父親目录，如果是，返回0 ，非0返回1,
        /// </summary>
        /// <param name="CID"></param>
        /// <returns></returns>
        public string IsParent(string CID)
        {
            // Returns "0" when at least one group link exists for the catalog and "1" when none
            // does; for example, 3 matching rows give "0".
            DataTable dt = DataSource.ExecuteQuery("SELECT Count(*) FROM Stat_RptGroupsCatalog_R where cid = '" + Escape(CID) + "'");
            int i = int.Parse(dt.Rows[0][0].ToString());
            if (i > 0)
                return "0";
            else 
                return "1";
        }

        public string IsChecked(string cid, string cids)
        {
            // A plain substring test that returns "1" whenever cid occurs anywhere in cids, such
            // as inside a longer comma list. A null cids throws NullReferenceException.
            if (cids.IndexOf(cid) >= 0)
                return "1";
            else
                return "0";
        }
        /// <summary>
        /// 根据报表体系的子节点选择获得对应目录
        /// </summary>
        /// <param name="NodeId"></param>
        /// <param name="SystemID"></param>
        /// <returns></returns>
        public DataTable GetStat_RptCatalogByPid(string NodeId, string SystemID)
        {
            //根据报表系统的NodeId找到对应的PeriodId
            string Sql = "select Pid from Stat_RptNodeState where NodeId='" + Escape(NodeId) + "' and SystemID = '" + Escape(SystemID) + "'";
            DataTable dt = DataSource.ExecuteQuery(Sql);

            if (dt.Rows.Count > 0)
            {
                // Only the first matching node state row is used to pick the period.
                string pid = dt.Rows[0][0].ToString();
                Sql = "select * from Stat_RptCatalog where Cid in (select Cid from Stat_RptPeriodsCatalog_R where Pid='" + pid + "')";
                return DataSource.ExecuteQuery(Sql);
            }
            else
            {
                // Returns null rather than an empty table when the node has no state row, so
                // callers must test for null.
                return null;
            }
        }
        /// <summary>
        /// 添加树形目录菜单左边节点select节点重写
        /// </summary>
        /// <param name="NodeId"></param>
        /// <param name="SystemID"></param>
        /// <returns></returns>
        public DataTable GetStat_CatalogTableByPid(string NodeId, string SystemID)
        {
            // The where clause on pid turns the left join into a match on that one period. The
            // subquery must return at most one Pid; when it returns none, no catalogs come back.
            // Rows are ordered by the catalog's orderid.
            string Sql = "select s.cid as [CID],s.name as [Name],s.description as [description],r.pid as [PID] from Stat_RptCatalog as s " +
                            " left outer join stat_rptperiodscatalog_r as r on s.cid=r.cid " +
                        " where pid=(select Pid from Stat_RptNodeState where NodeId='" + Escape(NodeId) + "' and SystemID = '" + Escape(SystemID) + "') order by s.orderid ";
            return DataSource.ExecuteQuery(Sql);
        }
        public DataTable GetCatalogTableByUid(string curUID)
        {
            // distinct collapses a catalog linked to the unit more than once into a single row.
            string Sql = "select distinct C.Cid as [CID],C.name as [name]," +
                "C.description as [description] from stat_rptcatalog as C inner join stat_rptunitrptrelate as R on R.CID=C.CID where R.Uid='" + Escape(curUID) + "'";
            return DataSource.ExecuteQuery(Sql);
        }

        /// <summary>
        /// 获取单元部门中的目录信息
        /// </summary>
        /// <param name="NodeId"></param>
        /// <param name="SystemID"></param>
        /// <returns></returns>
        public DataTable GetCatalogByPid(string NodeId, string SystemID)
        {
            // Runs the same query as GetStat_CatalogTableByPid, so both return identical tables.
            string Sql = "select s.cid as [CID],s.name as [Name],s.description as [description],r.pid as [PID] from Stat_RptCatalog as s " +
                            " left outer join stat_rptperiodscatalog_r as r on s.cid=r.cid " +
                        " where pid=(select Pid from Stat_RptNodeState where NodeId='" + Escape(NodeId) + "' and SystemID = '" + Escape(SystemID) + "') order by s.orderid ";
            return DataSource.ExecuteQuery(Sql);
        }
        //取目录树根据LEVEL开始节点(select)获取
        public DataTable GetCatalogByDefalutUid(string nodeid, string systemid)
        {
            Stat_RptUnitsDAO dao = new Stat_RptUnitsDAO();
            // The unit comes from Stat_RptUnitsDAO.GetCurrentUnits, and only the uid column of its
            // first row is used.
            DataTable dt = dao.GetCurrentUnits(nodeid, systemid);
            // With no current unit, the method returns null instead of a table.
            if (dt.Rows.Count > 0)
            {
                string curUID = dt.Rows[0]["uid"].ToString();
                string Sql = "select distinct R.cid as [CID],R.uid as [UID],C.name as [name]," +
                            "C.description as [description],C.orderid as [orderid] " +
                            " from stat_rptcatalog as C inner join stat_rptunitrptrelate as R on C.CID=R.CID" +
                            " where R.Uid='" + curUID + "' order by C.orderid ";
                return DataSource.ExecuteQuery(Sql);
            }
            else
                return null;
        }
        //取目录树子节点
        public DataTable GetCatalogByUid(string curUID)
        {
            // Same shape as the second query in GetCatalogByDefalutUid but for a given unit;
            // distinct keeps a catalog to one row even when it is linked to the unit more than
            // once.
            string Sql = "select distinct R.Cid as [CID],R.Uid as [UID],C.name as [name]," +
                "C.description as [description],C.orderid as [orderid] " +
                " from stat_rptcatalog as C inner join stat_rptunitrptrelate as R " +
                " on R.CID=C.CID where R.Uid='" + Escape(curUID) + "' order by orderid ";
            return DataSource.ExecuteQuery(Sql);
        }
        public bool hasChildren(string Uid, string Cid)
        {
            // The inner join counts only links whose group id exists in stat_rptgroups, so the
            // result is true when the unit reaches this catalog through at least one existing
            // group.
            string Sql = "select count(*) from stat_rptunitrptrelate as R inner join stat_rptgroups as G on G.gid=R.gid where R.uid='" + Escape(Uid) + "' and R.cid='" + Escape(Cid) + "'";
            DataTable dt = DataSource.ExecuteQuery(Sql);
            int count = int.Parse(dt.Rows[0][0].ToString());
            if (count > 0) return true; else return false;
        }
    }
}
