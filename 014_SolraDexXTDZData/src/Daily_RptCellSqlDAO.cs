/*
 * Data access for Daily_RptCellSql rows keyed by TID, RELRID, ROWID and COLID. Get finds a row by
 * those four values, and IsExists wraps Get. Save uses IsExists to choose between updating the row
 * under the caller's ID and inserting a new one, and Delete removes rows by ID. Every method opens
 * and closes its own session from the shared factory.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// Daily_RptCellSqlDAO 的摘要说明。
    /// </summary>
    public class Daily_RptCellSqlDAO
    {
        private ISessionFactory factory;
        private ISession session;
        public Daily_RptCellSqlDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// Doubles single quotes so values stay inside quoted HQL literals; null stays null.
        /// </summary>
        private static string EscapeQuote(string value)
        {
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
                // Removes every row whose ID matches the escaped text.
                session.Delete("from Daily_RptCellSql where ID ='" + EscapeQuote(id) + "'");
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

        public Daily_RptCellSql Get(string tID, string relRid, string rowID, string colID)
        {
            session = null;
            session = factory.OpenSession();
            // All four values, including the integer coordinates, are written as quoted literals.
            // The first match is returned, and null when there is none.
            string sql = "from Daily_RptCellSql where TID='{0}' and RELRID='{1}' and ROWID='{2}' and COLID='{3}'";
            sql = string.Format(sql, EscapeQuote(tID), EscapeQuote(relRid), EscapeQuote(rowID), EscapeQuote(colID));
            IList list = session.Find(sql);
            session.Close();

            if (list.Count > 0)
            {
                return list[0] as Daily_RptCellSql;
            }

            return null;
        }

        public bool IsExists(Daily_RptCellSql table)
        {
            // Formats the integer coordinates with ToString to match Get's string parameters.
            return (null != Get(table.TID.ToString(), table.RELRID.ToString(), table.ROWID.ToString(), table.COLID.ToString()));
        }

        public Daily_RptCellSql Save(Daily_RptCellSql table)
        {
            // The existence check runs in its own session and completes before the write session
            // opens.
            bool isExists = IsExists(table);
            ITransaction transaction = null;
            session = null;

            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                if (isExists)
                {
                    // An existing row is updated under table.ID, so the caller's ID must be the
                    // stored row's ID for the update to reach it.
                    session.Update(table, table.ID);
                }
                else
                {
                    session.Save(table);
                }
                transaction.Commit();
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
