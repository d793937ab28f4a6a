/*
 * Reads and writes Daily_RptRecordInterface records, mostly through NHibernate sessions that are
 * opened per call from the shared factory and closed before returning. One read bypasses
 * NHibernate and fetches the whole table as a DataTable through DataSource.ExecuteQuery. Writes
 * commit inside a transaction, and a finally block closes any session an exception left open. The
 * sorted read screens its caller-supplied text before appending it to the query.
 */
using System;
using System.Data;
using System.Collections.Generic;
using NHibernate;

namespace SolraDex.XTDZ.Data
{
    public class Daily_RptRecordInterfaceDAO
    {
        private ISessionFactory factory;
        /// <summary>
        /// Replaced on every call, so it only ever refers to the latest session.
        /// </summary>
        private ISession session;
        public Daily_RptRecordInterfaceDAO()
        {
            factory = SolraDex.XTDZ.DataSource.GetSessionFactory();//由系统统一生成
        }
        /// <summary>
        /// Returns every record with no ordering; the list is fully loaded before the session
        /// closes.
        /// </summary>
        public System.Collections.IList GetDaily_RptRecordInterface()
        {
            session = factory.OpenSession();
            System.Collections.IList list = session.Find("from Daily_RptRecordInterface");
            session.Close();
            return list;
        }
        public System.Data.DataTable GetDaily_RptRecordInterfaceTable()
        {
            // Runs raw SQL over the configured DBConStr connection, so the column names follow the
            // database table, not the mapped properties.
            return SolraDex.XTDZ.DataSource.ExecuteQuery("SELECT * FROM Daily_RptRecordInterface");
        }
        public Daily_RptRecordInterface GetDaily_RptRecordInterface(string id)
        {
            return GetDaily_RptRecordInterface(new Guid(id));
        }
        public Daily_RptRecordInterface GetDaily_RptRecordInterface(Guid id)
        {
            session = factory.OpenSession();
            // Matches the ID property against the Guid in its hyphenated text form. The first
            // match wins, and no match gives null.
            System.Collections.IList list = session.Find("from Daily_RptRecordInterface d where d.ID='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0)
                return (Daily_RptRecordInterface)list[0];
            else
                return null;
        }
        public Daily_RptRecordInterface Update(Daily_RptRecordInterface table, Guid id)
        {
            session = null;
            ITransaction t = null;
            try
            {
                session = factory.OpenSession();
                t = session.BeginTransaction();

                session.Update(table, id);

                t.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                {
                    session.Close();
                }
            }
            return table;
        }
        public Daily_RptRecordInterface Update(Daily_RptRecordInterface table, string id)
        {
            return Update(table, new Guid(id));
        }
        public void Delete(string id)
        {
            session = null;
            ITransaction t = null;
            try
            {
                session = factory.OpenSession();
                t = session.BeginTransaction();
                // Doubling single quotes keeps the id inside its HQL string literal.
                session.Delete("from Daily_RptRecordInterface where ID ='" + (id == null ? null : id.Replace("'", "''")) + "'");

                t.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                {
                    session.Close();
                }
            }
        }

        /// <summary>
        /// 独立使用的删除含义：根据传入的字符串删除物理表中符合条件的记录,字符串中的记录Id用逗号隔开
        /// </summary>
        /// <param name="idArray">比如:"1,2,3,4"这样的数据</param>
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction t = null;
            try
            {
                session = factory.OpenSession();
                t = session.BeginTransaction();
                session.Delete("from Daily_RptRecordInterface where ID in (" + QuoteIdList(idArray) + ")");

                t.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                {
                    session.Close();
                }
            }
        }
        /// <summary>
        /// Builds the quoted list for the in clause; for example, "a, 'b'" becomes "'a','b'".
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] ids = idArray.Split(',');
            for (int i = 0; i < ids.Length; i++)
                ids[i] = "'" + ids[i].Trim().Trim('\'').Replace("'", "''") + "'";
            return string.Join(",", ids);
        }
        /// <summary>
        /// Accepts only letters, digits, whitespace, underscore, comma, dot and square brackets. So
        /// "order by Name desc" passes, while any quote, parenthesis or semicolon throws
        /// ArgumentException; null passes through unchanged.
        /// </summary>
        private static string CheckOrderBy(string value)
        {
            foreach (char c in value ?? "")
                if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c) && c != '_' && c != ',' && c != '.' && c != '[' && c != ']')
                    throw new ArgumentException("orderby");
            return value;
        }
        /// <summary>
        /// The orderby text is appended right after the entity name, so it must carry its own
        /// clause keywords. Null or empty returns the unsorted list.
        /// </summary>
        public System.Collections.IList GetDaily_RptRecordInterfaceSort(string orderby)
        {
            session = factory.OpenSession();
            System.Collections.IList list;
            if (orderby != null && orderby != "")
                list = session.Find("from Daily_RptRecordInterface " + CheckOrderBy(orderby));
            else
                list = session.Find("from Daily_RptRecordInterface");
            session.Close();
            return list;
        }
        public Daily_RptRecordInterface Save(Daily_RptRecordInterface table)
        {
            session = null;
            ITransaction t = null;
            try
            {
                session = factory.OpenSession();
                t = session.BeginTransaction();

                // Inserts the new object inside the transaction; the same instance is returned
                // once the commit succeeds.
                session.Save(table);
                t.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                {
                    session.Close();
                }
            }
            return table;
        }

    }
}
