/*
 * Loads, saves, updates and deletes Daily_RptRecordSet entities through NHibernate. The
 * constructor gets the session factory from DataSource, and each method opens its own session from
 * it and closes that session before it returns. Lookups return the first match or null. Writes run
 * inside a transaction that is committed before the close, and a finally block closes the session
 * again if a failure left it open. The string overloads turn their text into a Guid with new
 * Guid(...), which throws on null or badly formed text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using NHibernate;
using NHibernate.Type;
using SolraDex.XTDZ.Data.dbTableDZ;

namespace SolraDex.XTDZ.Data
{
    public class Daily_RptRecordSetDAO
    {
        private ISessionFactory factory;
        /// <summary>
        /// Every method reassigns this one field, so calls on the same instance must not overlap,
        /// or one call would replace or close another call's session.
        /// </summary>
        private ISession session;

        public Daily_RptRecordSetDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        public Daily_RptRecordSet GetDaily_RptRecordSet(string id)
        {
            return GetDaily_RptRecordSet(new Guid(id));
        }
        public Daily_RptRecordSet GetDaily_RptRecordSet(Guid id)
        {
            session = factory.OpenSession();

            // The Guid's text has only hex digits and hyphens, so it fits inside the quoted HQL
            // literal. The session is closed before the entity is returned, so any association
            // mapped as lazy can't be loaded from it afterwards.
            IList list = session.Find("from Daily_RptRecordSet d where d.ID='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0)
                return ((Daily_RptRecordSet)list[0]);
            else
                return null;

        }

        public Daily_RptRecordSet GetDaily_RptRecordSetByTid(Guid Tid)
        {
            session = factory.OpenSession();

            // The match is on TID, not on ID. If several rows share a TID, only the first one in
            // list order is returned.
            IList list = session.Find("from Daily_RptRecordSet d where d.TID='" + Tid.ToString() + "'");
            session.Close();
            if (list.Count > 0)
                return ((Daily_RptRecordSet)list[0]);
            else
                return null;
        }
        public Daily_RptRecordSet GetDaily_RptRecordSetByTid(string Tid)
        {
            return GetDaily_RptRecordSetByTid(new Guid(Tid));
        }

        public Daily_RptRecordSet Update(Daily_RptRecordSet table, Guid id)
        {

            session = null;
            ITransaction tx = null;

            try
            {

                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // Update attaches the detached object to this session under the given identifier.
                // The changes reach the database only when the commit on the next line runs.
                session.Update(table, id);

                tx.Commit();
                session.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) { session.Close(); }
            }

            // The same instance that was passed in is returned.
            return table;

        }

        public Daily_RptRecordSet Update(Daily_RptRecordSet table, string id)
        {
            return Update(table, new Guid(id));
        }

        public void Delete(string id)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                // This deletes every Daily_RptRecordSet whose TID equals id, passed as a String
                // parameter. The argument is matched against TID, not ID. If no row matches,
                // nothing is removed, and the transaction still commits.
                session.Delete("from Daily_RptRecordSet where TID = ?", id, NHibernateUtil.String);

                tx.Commit();
                session.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) { session.Close(); }
            }

        }

        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                List<object> values = new List<object>();
                List<IType> types = new List<IType>();
                List<string> placeholders = new List<string>();
                // Null input is treated as an empty string. Each comma-separated item has spaces
                // and single quotes trimmed, and empty items are skipped. For example, "'a',
                // b,,'c'" gives the values a, b and c with the placeholders "?,?,?".
                foreach (string item in (idArray ?? string.Empty).Split(','))
                {
                    string tid = item.Trim().Trim('\'').Trim();
                    if (tid.Length == 0)
                        continue;
                    values.Add(tid);
                    types.Add(NHibernateUtil.String);
                    placeholders.Add("?");
                }

                // When no usable TID is left, no delete is issued, but the empty transaction still
                // commits.
                if (values.Count > 0)
                {
                    session.Delete("from Daily_RptRecordSet where TID in (" + string.Join(",", placeholders) + ")", values.ToArray(), types.ToArray());
                }

                tx.Commit();
                session.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) { session.Close(); }
            }


        }
        public Daily_RptRecordSet Save(Daily_RptRecordSet table)
        {
            session = null;
            ITransaction tx = null;

            try
            {

                session = factory.OpenSession();
                tx = session.BeginTransaction();

                // Save inserts the entity. The method returns the same instance it was given.
                session.Save(table);

                tx.Commit();
                session.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) { session.Close(); }
            }
            return table;

        }
    }
}
