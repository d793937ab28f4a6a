/*
 * Reads and writes Stat_RptCellSql records through NHibernate, where a cell is found by its four
 * values TID, RELRID, ROWID and COLID. Each public method opens its own session from the factory
 * set up in the constructor and closes it before returning. While a call runs, that session sits
 * in the shared session field. Save first calls IsExists, which goes through Get on a separate
 * short session, and then picks update or insert inside a transaction.
 */
using System;
using NHibernate;
using System.Collections;
namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Stat_RptCellSqlDAO 的摘要说明。
    /// </summary>
    public class Stat_RptCellSqlDAO
    {
        private ISessionFactory factory;
        private ISession session;

        #region Stat_RptCellSqlDAO
        public Stat_RptCellSqlDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        #endregion

        /// <summary>
        /// 转义查询字符串中的单引号
        /// </summary>
        private static string SafeSql(string value)
        {
            // Doubling each quote keeps the value inside its quoted HQL literal, e.g. O'Neil
            // becomes O''Neil; null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        public void Delete(string id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // The string overload of ISession.Delete runs the HQL query and deletes every
                // object it returns, so an ID that matches nothing deletes nothing.
                session.Delete("from Stat_RptCellSql where ID ='" + SafeSql(id) + "'");
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the session when Commit or Delete threw before the Close inside try was
                // reached.
                if (session != null && session.IsOpen) session.Close();
            }
        }

        public Stat_RptCellSql Get(string tID,string relRid,string rowID,string colID)
        {
            this.session = null;
            session = factory.OpenSession();
            string sqlWhere = "from Stat_RptCellSql " +
                "where TID='{0}' and RELRID='{1}' and ROWID='{2}' and COLID='{3}'";

            sqlWhere = string.Format(
                sqlWhere,
                SafeSql(tID), SafeSql(relRid), SafeSql(rowID), SafeSql(colID));
            IList list = session.Find(sqlWhere);
            session.Close();
            // Only the first match is returned and any further rows with the same four keys are
            // ignored; the "as" cast gives null if the element is not a Stat_RptCellSql.
            if (list.Count > 0)
            {

                return list[0] as Stat_RptCellSql;
            }
            return null;
        }

        public bool IsExists(Stat_RptCellSql table)
        {
            return Get(table.TID.ToString(),
                    table.RELRID.ToString(),
                    table.ROWID.ToString(),
                    table.COLID.ToString()) != null;
        }

        public Stat_RptCellSql Save(Stat_RptCellSql table)
        {
            bool isExit = IsExists(table);
            ITransaction transaction = null;
            session = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                if (isExit)
                {
                    session.Update(table, table.ID);
                }
                else
                {
                    session.Save(table);
                }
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
    }
}
