/*
 * Reads S_CodeTableDefine data in three ways: every entity through HQL, the whole table as a
 * DataTable through plain SQL in DataSource.ExecuteQuery, or one entity by DMGRP. Each NHibernate
 * read opens and closes its own session.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using NHibernate;
using System.Data;

namespace  SolraDex.XTDZ.Data.dbCodeDZ
{

    public class S_CodeTableDefineDAO
    {
        ISessionFactory factory;
        ISession session;

        public S_CodeTableDefineDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
       
        public IList GetS_CodeTableDefine()
        {

           session = factory.OpenSession();
            IList list = session.Find("from S_CodeTableDefine");
            session.Close();
            return list;
        }

        public DataTable GetS_CodeTableDefineTable()
        {
            return (DataSource.ExecuteQuery("SELECT * FROM S_CodeTableDefine"));
        }

		public S_CodeTableDefine Get(String dmGrp)
		{
			session = factory.OpenSession();

            // DMGRP is bound as a String parameter. Only the first match is returned, or null when
            // there is none.
            IList list = session.Find("from S_CodeTableDefine d where d.DMGRP=?", dmGrp, NHibernateUtil.String);
			session.Close();
			if (list.Count > 0)
                return ((S_CodeTableDefine)list[0]);
			else
				return null;
		}

    }


}
