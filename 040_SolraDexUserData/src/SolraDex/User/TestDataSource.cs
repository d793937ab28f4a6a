/*
 * Session-factory accessor that always returns null and builds nothing.
 */
using NHibernate;

namespace SolraDex.User
{
    public class TestDataSource
    {
        public static ISessionFactory GetSessionFactory()
        {
            return null;
        }
    }
}
