/*
 * Reads B01_JB02_R rows as NHibernate objects for the whole table, as a raw DataTable, or filtered
 * through MySQL parameters. The session-based read opens a fresh session into the shared field and
 * closes it before returning.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Data.SqlClient;
using NHibernate;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Data
{
    public class B01_JB02_RDAO
    {

        private ISessionFactory factory;
        private ISession session;

        public B01_JB02_RDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public IList GetB01_JB02_R()
        {
            session = factory.OpenSession();
            IList list = session.Find("from B01_JB02_R");
            session.Close();
            return list;
        }

        public DataTable GetB01_JB02_RTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM B01_JB02_R");
        }

        //根据dmcod查询对应的codename
        public IList GetPage(string Dmcod)
        {
            // A null Dmcod is bound as an empty string, so it matches rows whose Dmcod is empty
            // instead of failing. Each matching DataRow is copied into the returned list in table
            // order.
            DataTable dt = DataSource.ExecuteQueryDs("SELECT * FROM B01_JB02_R where Dmcod=?dmcod",
                new MySqlParameter[] { new MySqlParameter("?dmcod", Dmcod ?? "") }).Tables[0];
            int total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        //判断节点下是否存在该代码
        public string CheckDmcod(string Dmcod,string nodeid)
        {
            // Returns the string "1" when at least one row has both the given Dmcod and nodeid,
            // and "0" when none does. Null arguments are bound as empty strings.
            DataTable dt = DataSource.ExecuteQueryDs("SELECT * FROM B01_JB02_R where Dmcod=?dmcod and nodeid=?nodeid",
                new MySqlParameter[] { new MySqlParameter("?dmcod", Dmcod ?? ""), new MySqlParameter("?nodeid", nodeid ?? "") }).Tables[0];
            int total = dt.Rows.Count;
            if(total >0)
                return "1";
            return "0";
        }

    }
}
