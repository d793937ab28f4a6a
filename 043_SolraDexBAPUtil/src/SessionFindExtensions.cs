using System.Collections;
using NHibernate.Type;

namespace NHibernate
{
    /// <summary>
    /// ISession.Find of NHibernate 1.x, which the data assemblies call about 420 times; NHibernate 5
    /// answers the same HQL through CreateQuery with positional parameters.
    /// </summary>
    public static class SessionFindExtensions
    {
        public static IList Find(this ISession session, string query)
        {
            return session.CreateQuery(query).List();
        }

        public static IList Find(this ISession session, string query, object value, IType type)
        {
            return session.CreateQuery(query).SetParameter(0, value, type).List();
        }

        public static IList Find(this ISession session, string query, object[] values, IType[] types)
        {
            IQuery q = session.CreateQuery(query);
            for (int i = 0; i < values.Length; i++)
            {
                q.SetParameter(i, values[i], types[i]);
            }
            return q.List();
        }
    }
}
