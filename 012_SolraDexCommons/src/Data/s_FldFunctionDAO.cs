/*
 * Loads all s_FldFunction entities through NHibernate: the constructor takes the shared factory
 * from DataSource, and GetAll opens a session, runs an HQL query built from the type's full name,
 * closes the session and returns the list.
 */
using System.Collections;
using System.Collections.Generic;
using NHibernate;

namespace SolraDex.Commons.Data
{
    /// <summary>
    /// Summary description for s_FldFunctionDAO.
    /// </summary>
    public class s_FldFunctionDAO
    {
        private ISessionFactory factory;

        private ISession session;

        public s_FldFunctionDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// 获取表s_FldFunction值
        /// </summary>
        /// <returns></returns>
        public IList GetAll()
        {
            session = factory.OpenSession();
            IList arr = session.Find("from " + typeof(s_FldFunction).FullName);
            session.Close();
            return arr;
        }
    }
}
