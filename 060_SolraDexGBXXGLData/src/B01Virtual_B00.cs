/*
 * Maps the B01Virtual_B00 table to a plain entity and gives a data-access class that reads and
 * deletes its rows. Reads come back in two forms: NHibernate queries return entity objects, and
 * raw MySQL queries through DataSource return DataTables or lists of DataRows. Both paging methods
 * fetch every matching row first and then slice out the page in memory. NHibernate methods open
 * the shared session field at the start of each call and close it before returning.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using NHibernate;
using NHibernate.Type;
using MySql.Data.MySqlClient;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Data
{

	/// <summary>
	/// Entity holding one row; every property reads and writes its own backing field with no
	/// checks.
	/// </summary>
	public class B01Virtual_B00
	{
		/// <summary>
		/// Strings start empty rather than null, so an unset property reads as "".
		/// </summary>
		private string dmcod = "";
		private System.Guid nodeID;
		private string dmGrp = "";
		private string dmCpt = "";
		private string dmLevCod = "";
		private string dmAbr1 = "";
		private string dmAbr2 = "";
		private string inpAbr = "";
		private string dmHnd = "";
		private int inpFrq;
		private int yesPrv;
		private int attribute;
		private bool isCanUse;

		public B01Virtual_B00()
		{}


		public string Dmcod
		{
			get{return dmcod;}
			set{dmcod = value;}
		}
      
		public System.Guid NodeID
		{
			get{return nodeID;}
			set{nodeID = value;}
		}

		public string DmGrp
		{
			get{return dmGrp;}
			set{dmGrp = value;}
		}

      
		public string DmCpt
		{
			get{return dmCpt;}
			set{dmCpt = value;}
		}

		public string DmLevCod
		{
			get{return dmLevCod;}
			set{dmLevCod = value;}
		}
      
		public string DmAbr1
		{
			get{return dmAbr1;}
			set{dmAbr1 = value;}
		}

		public string DmAbr2
		{
			get{return dmAbr2;}
			set{dmAbr2 = value;}
		}
      
		public string InpAbr
		{
			get{return inpAbr;}
			set{inpAbr = value;}
		}

		public string DmHnd
		{
			get{return dmHnd;}
			set{dmHnd = value;}
		}
      
		public int InpFrq
		{
			get{return inpFrq;}
			set{inpFrq = value;}
		}

      
		public int YesPrv
		{
			get{return yesPrv;}
			set{yesPrv = value;}
		}

		public int Attribute
		{
			get{return attribute;}
			set{attribute = value;}
		}

		public bool IsCanUse
		{
			get{return isCanUse;}
			set{isCanUse = value;}
		}


    }

    public class B01Virtual_B00DAO
    {
        /// <summary>
        /// Taken once from DataSource in the constructor and reused by every NHibernate call.
        /// </summary>
        private ISessionFactory factory;

        /// <summary>
        /// Shared by all NHibernate methods; each call overwrites it with a newly opened session.
        /// </summary>
        private ISession session;

        public B01Virtual_B00DAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        public IList GetB01Virtual_B00()
        {

            session = factory.OpenSession();
            // HQL over the mapped entity, so the list holds B01Virtual_B00 objects rather than
            // DataRows.
            IList list = session.Find("from B01Virtual_B00 ");

            session.Close();

            return list;
        }


        public IList GetObject()
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM B01Virtual_B00");

            int n = dt.Rows.Count;

            // Rows are copied as DataRow objects; the list is sized to the row count up front.
            IList list = new ArrayList(n);

            for (int i = 0; i < n; i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;

        }


        public DataTable GetB01Virtual_B00Table()
        {
            return DataSource.ExecuteQuery("SELECT * FROM B01Virtual_B00");
        }

        public DataTable GetB01Virtual_B00Table(string B00V)
        {
            // A null argument is sent as "", so it matches only rows whose B00V is empty.
            return DataSource.ExecuteQueryDs("SELECT * FROM B01Virtual_B00 where B00V=?b00v",
                new MySqlParameter[] { new MySqlParameter("?b00v", B00V ?? "") }).Tables[0];
        }

        public IList GetPage(int pageno, int pagesize, ref int total,string nodeid)
        {
            DataTable dt = DataSource.ExecuteQueryDs("SELECT * FROM B01Virtual_B00 where nodeid=?nodeid order by InpFrq asc",
                new MySqlParameter[] { new MySqlParameter("?nodeid", nodeid ?? "") }).Tables[0];

            // The total reports every row for the node, not just the rows on the returned page.
            total = dt.Rows.Count;



            IList list = new ArrayList(pagesize);

            // pageno is zero-based; pageno 2 with pagesize 10 and 25 rows yields rows 20 to 24,
            // and a page past the end yields an empty list.
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && (i < total); i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;
        }


        public IList GetPageB01Virtual_B00Sort(int pageno, int pagesize, ref int total, string orderby,string nodeid)
        {
            // Accepts only comma-separated names of word characters and dots, each with optional
            // asc or desc, such as "InpFrq desc, DmCpt". Anything else throws before the text is
            // joined into the SQL.
            if (!Regex.IsMatch(orderby ?? "", @"^\s*[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            DataTable dt = DataSource.ExecuteQueryDs("SELECT * FROM B01Virtual_B00 where nodeid=?nodeid order by " + orderby,
                new MySqlParameter[] { new MySqlParameter("?nodeid", nodeid ?? "") }).Tables[0];

            total = dt.Rows.Count;

            IList list = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && (i < total); i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;
        }

       


        /// <summary>
        /// 根据个人ID删除该记录
        /// </summary>
        /// <param name="id"></param>
        public void Delete(string B00V)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                // The HQL delete runs inside the transaction, so rows are removed only when Commit
                // succeeds.
                session.Delete("from B01Virtual_B00 where B00V =?", B00V ?? "", NHibernateUtil.String);

                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes the session when Commit or Delete threw before the close inside the try
                // ran.
                if ((session != null) && (session.IsOpen))

                    session.Close();
            }


        }


        public IList GetB01Virtual_B00Sort(string orderby)
        {

            // Allows only word characters, whitespace, commas and dots. The text is appended right
            // after the entity name, so the caller passes the whole clause, such as "order by
            // InpFrq".
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            session = factory.OpenSession();
            IList list;
            // A null or empty orderby gives the plain unsorted query.
            if ((orderby ?? "") != "")
                list = session.Find("from B01Virtual_B00 " + orderby);
            else
                list = session.Find("from B01Virtual_B00");

            session.Close();

            return list;
        }

    }
}
