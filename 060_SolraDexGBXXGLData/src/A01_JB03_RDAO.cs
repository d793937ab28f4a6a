/*
 * Reads A01_JB03_R data in two ways: as NHibernate results through a session opened and closed
 * inside the call, or as raw SQL results from DataSource. String arguments pass through Quote
 * before they go inside quoted literals.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;
using System.Collections.Generic;


namespace SolraDex.GBXXGL.Data
{
	public class A01_JB03_RDAO
	{
		private ISessionFactory factory;
		private ISession session;

		public A01_JB03_RDAO() 
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Doubles each single quote, so O'Neil becomes O''Neil; a null argument becomes an empty
		/// literal.
		/// </summary>
		private static string Quote(string value)
		{
			return (value ?? "").Replace("'", "''");
		}
		
		/// <summary>
		/// 获取表结构全局信息<br/>
		/// </summary>
		public IList GetA01_JB03_R()
		{
			
			session=factory.OpenSession();
			IList tables=session.Find("from A01_JB03_R");
			session.Close();
			return tables;
		}

        public DataTable GetA01_JB03_RTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM A01_JB03_R");
        }

		public IList GetPage(string Dmcod)
		{

            // No paging is done here: every row with this Dmcod is returned as a DataRow.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM A01_JB03_R where Dmcod='" + Quote(Dmcod) + "'");
            int count = table.Rows.Count;
			IList result=new ArrayList(count);

			for(int i=0;i<count;i++){
                result.Add(table.Rows[i]);
			}

			return result;
		}
        public string CheckDmcod(string Dmcod,string nodeid)
        {
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM A01_JB03_R where Dmcod='" + Quote(Dmcod) + "' and nodeid='"+Quote(nodeid)+"'");
            int count = table.Rows.Count;
            // Gives "1" when any row matches both the Dmcod and the nodeid, otherwise "0".
            if (count>0)
                return "1";
            return "0";
        }

	}
}
