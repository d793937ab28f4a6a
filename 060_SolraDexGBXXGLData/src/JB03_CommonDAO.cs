/*
 * Read-only access to JB03_Common. It returns all records as NHibernate entities, all rows as a
 * DataTable, or one record built by hand from a SQL row chosen by Dmcod. The entity read opens and
 * closes its session within the call.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.GBXXGL.Data
{

	public class JB03_CommonDAO
	{
		private ISessionFactory factory;
		private ISession session;

		public JB03_CommonDAO() 
		{
			factory = DataSource.GetSessionFactory();
		}

		private static string Quote(string value)
		{
			return (value ?? "").Replace("'", "''");
		}
		
		/// <summary>
		/// 获取表结构全局信息<br/>
		/// </summary>
		public IList GetJB03_Common()
		{
			
			session=factory.OpenSession();
			IList tables=session.Find("from JB03_Common");
			session.Close();
			return tables;
		}

        public DataTable GetJB03_CommonTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM JB03_Common");
        }
        public JB03_Common GetJB03_Common(string id)
        {
            // Columns are mapped by position below, so this list and the indexes 0 to 11 must
            // change together; if several rows share the Dmcod, only the first is used.
            string sql = "select dmcod,dmgrp,dmcpt,dmlevcod,dmAbr1,dmAbr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse from JB03_Common where Dmcod='" + Quote(id) + "' ";
            DataTable table = DataSource.ExecuteQuery(sql);
            if (table.Rows.Count > 0)
            {
                JB03_Common jb = new JB03_Common();
                jb.Dmcod = table.Rows[0][0].ToString();
                jb.DmGrp = table.Rows[0][1].ToString();
                jb.DmCpt = table.Rows[0][2].ToString();
                jb.DmLevCod = table.Rows[0][3].ToString();
                jb.DmAbr1 = table.Rows[0][4].ToString();
                jb.DmAbr2 = table.Rows[0][5].ToString();
                jb.InpAbr = table.Rows[0][6].ToString();
                jb.DmHnd = table.Rows[0][7].ToString();
                // int.Parse throws FormatException when the column is null, because its text is
                // then empty.
                jb.InpFrq = int.Parse(table.Rows[0][8].ToString());
                jb.YesPrv = int.Parse(table.Rows[0][9].ToString());
                jb.Attribute = int.Parse(table.Rows[0][10].ToString());
                // Any text other than exactly "1" leaves IsCanUse false.
                if (table.Rows[0][11].ToString() == "1")
                    jb.IsCanUse = true;
                else
                    jb.IsCanUse = false;
                return jb;
            }
            else
                return null;

        }
    

	   
	}
}
