/*
 * B01Virtual_A00 is a plain mapped record of code, caption, abbreviation, counter and flag fields
 * keyed by Dmcod and NodeID. B01Virtual_A00DAO handles it with the same pattern as the other DAOs.
 * NHibernate sessions from DataSource.GetSessionFactory serve entity lookups and writes, and
 * DataSource SQL helpers serve DataRow listings and paging. Every session is opened and closed
 * within one call. Paged reads fetch all rows for a nodeid, set total to their count and copy out
 * one zero-based page. Caller-supplied sort text is checked by CheckOrderBy before it is joined
 * into a query. DeleteArray turns a comma-separated id list into bound parameters.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Type;
using MySql.Data.MySqlClient;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Data
{

	/// <summary>
	/// String fields default to "", while int and bool fields default to 0 and false.
	/// </summary>
	public class B01Virtual_A00
	{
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

		public B01Virtual_A00()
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

    public class B01Virtual_A00DAO
    {
        private ISessionFactory factory;

        /// <summary>
        /// Each method replaces this field with a fresh session and closes it before returning.
        /// </summary>
        private ISession session;

        public B01Virtual_A00DAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// The pattern allows leading whitespace and an optional "order by", then comma-separated
        /// names, each with an optional asc or desc and trailing spaces. Matching ignores case.
        /// "InpFrq desc, DmCpt " passes, while "InpFrq desc;" or null throws ArgumentException. The
        /// text is returned unchanged, not trimmed.
        /// </summary>
        private static string CheckOrderBy(string orderby)
        {
            string item = @"[A-Za-z_][\w.]*(\s+(asc|desc))?\s*";
            if (!Regex.IsMatch(orderby ?? "", @"^\s*(order\s+by\s+)?" + item + @"(,\s*" + item + @")*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            return orderby;
        }

        /// <summary>
        /// Returns mapped objects, read fully before the session closes.
        /// </summary>
        public IList GetB01Virtual_A00()
        {

            session = factory.OpenSession();
            IList list = session.Find("from B01Virtual_A00 ");

            session.Close();

            return list;
        }


        /// <summary>
        /// Each DataRow of the raw table goes into a list presized to the row count. An empty table
        /// yields an empty list.
        /// </summary>
        public IList GetObject()
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM B01Virtual_A00");

            int n = dt.Rows.Count;

            IList list = new ArrayList(n);

            for (int i = 0; i < n; i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;

        }

        /// <summary>
        /// The result has at most one row. Without ORDER BY, which row that is depends on the
        /// database.
        /// </summary>
        public IList GetMinDmcod()
        {
            DataTable dt = DataSource.ExecuteQuery(" SELECT TOP 1  * FROM B01Virtual_A00 ");

            int n = dt.Rows.Count;

            IList list = new ArrayList(n);

            for (int i = 0; i < n; i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;

        }


        public DataTable GetB01Virtual_A00Table()
        {
            return DataSource.ExecuteQuery("SELECT * FROM B01Virtual_A00");
        }

        /// <summary>
        /// The nodeid is bound as a parameter, and null becomes "". Rows come sorted by InpFrq
        /// ascending before slicing.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total,string nodeid)
        {
            DataTable dt = DataSource.ExecuteQueryDs("SELECT * FROM B01Virtual_A00 where nodeid=?nodeid order by InpFrq asc",
                new MySqlParameter[] { new MySqlParameter("?nodeid", nodeid ?? "") }).Tables[0];

            // This is the full match count, which callers use for page totals.
            total = dt.Rows.Count;



            IList list = new ArrayList(pagesize);

            // pageno is zero-based. For 15 rows, pagesize 10 and pageno 1, i covers 10..14, giving
            // 5 rows. Any later page is empty.
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && (i < total); i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;
        }


        /// <summary>
        /// Here orderby must omit "order by", because the SQL already ends with it. CheckOrderBy
        /// throws on anything outside the allowed name list.
        /// </summary>
        public IList GetPageB01Virtual_A00Sort(int pageno, int pagesize, ref int total, string orderby,string nodeid)
        {
            DataTable dt = DataSource.ExecuteQueryDs("SELECT * FROM B01Virtual_A00 where nodeid=?nodeid order by " + CheckOrderBy(orderby),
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
        /// Both arguments are bound as strings, and nulls become "". The method returns the first
        /// match or null.
        /// </summary>
        public B01Virtual_A00 GetB01Virtual_A00(string id,string nodeid)
        {

            session = factory.OpenSession();

            IList list = session.Find(" from B01Virtual_A00 d where d.Dmcod=? and nodeid=?",
                new object[] { id ?? "", nodeid ?? "" }, new IType[] { NHibernateUtil.String, NHibernateUtil.String });

            session.Close();

            if (list.Count > 0)

                return (B01Virtual_A00)list[0];

            return null;

        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="table"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public B01Virtual_A00 Update(B01Virtual_A00 table, string id)
        {
            // The order is open, begin, update under the passed identifier, commit, close. The
            // same object is handed back.
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                session.Update(table, id);

                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // This closes the session only when an exception skipped the Close in the try
                // block.
                if ((session != null) && (session.IsOpen))

                    session.Close();
            }


            return table;
        }

        /// <summary>
        /// 根据个人ID删除该记录
        /// </summary>
        /// <param name="id"></param>
        public void Delete(string id)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                // Every row whose Dmcod equals the bound value is deleted. A null id binds "".
                session.Delete("from B01Virtual_A00 where Dmcod =?", id ?? "", NHibernateUtil.String);

                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && (session.IsOpen))

                    session.Close();
            }


        }
        //删除多个个人ID
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                // Null input becomes "", which splits into one empty id.
                string[] ids = (idArray ?? "").Split(',');
                object[] values = new object[ids.Length];
                IType[] types = new IType[ids.Length];
                string marks = "";
                for (int i = 0; i < ids.Length; i++)
                {
                    // Each piece is trimmed, stripped of surrounding single or double quotes, and
                    // trimmed again. For example, "'a', \"b\" " yields "a" and "b".
                    values[i] = ids[i].Trim().Trim('\'', '"').Trim();
                    types[i] = NHibernateUtil.String;
                    // Builds one placeholder per id, so "'x','y'" produces "in (?,?)" with x and y
                    // bound as strings.
                    marks += (i == 0 ? "?" : ",?");
                }
                session.Delete("from B01Virtual_A00 where Dmcod in (" + marks + ")", values, types);

                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && (session.IsOpen))

                    session.Close();
            }


        }

        public IList GetB01Virtual_A00Sort(string orderby)
        {

            session = factory.OpenSession();
            IList list;
            // Empty text gives the unsorted list. Otherwise the checked text follows the entity
            // name, so it must include "order by", for example "order by InpFrq".
            if ((orderby ?? "") != "")
                list = session.Find("from B01Virtual_A00 " + CheckOrderBy(orderby));
            else
                list = session.Find("from B01Virtual_A00");

            session.Close();

            return list;
        }


        /// <summary>
        /// 新增修改后的个人记录到数据库
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public B01Virtual_A00 Save(B01Virtual_A00 table)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                // Save registers the object, and the Commit writes it.
                session.Save(table);

                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && (session.IsOpen))

                    session.Close();
            }


            return table;
        }
    }
}
