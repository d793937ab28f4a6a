/*
 * B01Virtual is a plain mapped record, and B01VirtualDAO reads and writes it by two routes. HQL
 * lookups, saves, updates and deletes go through NHibernate sessions from
 * DataSource.GetSessionFactory. The listing and paging reads run SQL through DataSource and return
 * DataRow objects. Each DAO method opens a session, finishes its work and closes it before
 * returning, so no session outlives a call. Paged reads load every matching row, report the full
 * count through the ref parameter, and copy out only the requested slice. SetPagerData can then
 * turn that count into pager values.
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
	/// String fields start as empty strings, so unset codes read as "" rather than null. Guid and
	/// int fields keep their defaults, Guid.Empty and 0.
	/// </summary>
	public class B01Virtual
	{
		private System.Guid b00V;
		private System.Guid nodeID;
		private string name = "";
		
		
		/// <summary>
		/// Sort key for GetPage, which orders the joined rows by PIndex ascending.
		/// </summary>
		private int pindex;
		private string JB01dmcod = "";
		private string JB02dmcod = "";

		public B01Virtual()
		{}


		public System.Guid B00V
		{
			get{return b00V;}
			set{b00V = value;}
		}
      
		public string Name
		{
			get{return name;}
			set{name = value;}
		}

		public System.Guid NodeID
		{
			get{return nodeID;}
			set{nodeID = value;}
		}


		public string JB01Dmcod
		{
			get{return JB01dmcod;}
			set{JB01dmcod = value;}
		}

		public string JB02Dmcod
		{
			get{return JB02dmcod;}
			set{JB02dmcod = value;}
		}


		public int PIndex
		{
			get{return pindex;}
			set{pindex = value;}
		}


    }

    public class B01VirtualDAO
    {
        private ISessionFactory factory;

        /// <summary>
        /// Every method overwrites this field with its own session, so overlapping calls on one DAO
        /// instance share the same slot.
        /// </summary>
        private ISession session;

        public B01VirtualDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// The text is trimmed, then must be an optional leading "order by" followed by
        /// comma-separated names, each with an optional asc or desc. Names must start with a letter
        /// or underscore and may contain dots. Matching ignores case. For example, "PIndex desc,
        /// B01Virtual.Name" passes, while "PIndex;" or a null (which becomes "") throws
        /// ArgumentException.
        /// </summary>
        private static string SafeOrderBy(string orderby)
        {
            string text = (orderby ?? "").Trim();
            if (!Regex.IsMatch(text, @"^(order\s+by\s+)?[A-Za-z_][\w\.]*(\s+(asc|desc))?(\s*,\s*[A-Za-z_][\w\.]*(\s+(asc|desc))?)*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            return text;
        }

        /// <summary>
        /// Returns mapped B01Virtual objects. The list is filled before the session is closed.
        /// </summary>
        public IList GetB01Virtual()
        {

            session = factory.OpenSession();
            IList list = session.Find("from B01Virtual ");

            session.Close();

            return list;
        }


        /// <summary>
        /// Copies each row of the raw table into an ArrayList sized to the row count. An empty
        /// table gives an empty list.
        /// </summary>
        public IList GetObject()
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM B01Virtual");

            int n = dt.Rows.Count;

            IList list = new ArrayList(n);

            for (int i = 0; i < n; i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;

        }

        /// <summary>
        /// The list holds zero or one DataRow. With no ORDER BY, which row comes first is left to
        /// the database.
        /// </summary>
        public IList GetMinDmcod()
        {
            DataTable dt = DataSource.ExecuteQuery(" SELECT TOP 1  * FROM B01Virtual ");

            int n = dt.Rows.Count;

            IList list = new ArrayList(n);

            for (int i = 0; i < n; i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;

        }



        /// <summary>
        /// The value is bound as a string parameter, and null becomes "". Only the first match is
        /// returned, and the "as" cast yields null if that object is not a B01Virtual.
        /// </summary>
        public B01Virtual GetById(string B00V)
        {

            session = factory.OpenSession();
            IList list = session.Find("from B01Virtual where B00V=?",
                                            new object[] { B00V ?? "" }, new IType[] { NHibernateUtil.String });

            session.Close();

            if (list.Count > 0)
            {
                return list[0] as B01Virtual;
            }

            return null;
        }


        public DataTable GetB01VirtualTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM B01Virtual");
        }


        /// <summary>
        /// The inner joins keep only rows whose two codes both have a jb01/jb02 row under the same
        /// nodeid. The query adds the captions as JB01Dmcpt and JB02Dmcpt.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total,string nodeid)
        {
            DataTable dt = DataSource.ExecuteQueryDs("SELECT *,Jb01.Dmcpt as JB01Dmcpt,Jb02.Dmcpt as JB02Dmcpt FROM B01Virtual inner join jb02  on jb02.Dmcod=B01Virtual.JB02Dmcod  and JB02.nodeid=B01Virtual.nodeid inner join jb01 on jb01.Dmcod=B01Virtual.JB01Dmcod  and JB01.nodeid=B01Virtual.nodeid where B01Virtual.nodeid=?nodeid order by PIndex asc",
                new MySqlParameter[] { new MySqlParameter("?nodeid", nodeid ?? "") }).Tables[0];
             
            // total is the count of all matching rows, not the page length.
            total = dt.Rows.Count;



            IList list = new ArrayList(pagesize);

            // pageno is zero-based. With 23 rows, pagesize 10 and pageno 2, i runs 20..22 and
            // returns 3 rows. A page past the end returns an empty list while total stays 23.
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && (i < total); i++)
            {

                list.Add(dt.Rows[i]);

            }

            return list;
        }


        /// <summary>
        /// orderby must be a bare column list such as "PIndex desc", because the SQL already
        /// supplies "order by". Validation runs before the query, so bad text throws before the
        /// database is touched.
        /// </summary>
        public IList GetPageB01VirtualSort(int pageno, int pagesize, ref int total, string orderby,string nodeid)
        {
            DataTable dt = DataSource.ExecuteQueryDs("SELECT *,Jb01.Dmcpt as JB01Dmcpt,Jb02.Dmcpt as JB02Dmcpt FROM B01Virtual inner join jb02  on jb02.Dmcod=B01Virtual.JB02Dmcod  and JB02.nodeid=B01Virtual.nodeid inner join jb01 on jb01.Dmcod=B01Virtual.JB01Dmcod  and JB01.nodeid=B01Virtual.nodeid where B01Virtual.nodeid=?nodeid  order by " + SafeOrderBy(orderby),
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
        /// Both values are bound as string parameters, and nulls become "". The method returns the
        /// first match or null. The direct cast throws if the element is not a B01Virtual.
        /// </summary>
        public B01Virtual GetB01Virtual(string id,string nodeid)
        {

            session = factory.OpenSession();

            IList list = session.Find(" from B01Virtual d where d.Dmcod=? and nodeid=?",
                new object[] { id ?? "", nodeid ?? "" }, new IType[] { NHibernateUtil.String, NHibernateUtil.String });

            session.Close();

            if (list.Count > 0)

                return (B01Virtual)list[0];

            return null;

        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="table"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public B01Virtual Update(B01Virtual table, string id)
        {
            // The steps run in order: open, begin, Update with the given identifier, commit,
            // close. The same object is returned.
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
                // This covers the case where an exception left the session open before the Close
                // in the try block ran.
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

                // The one string parameter matches codes exactly. A null id becomes "", so only
                // rows with an empty code would be removed.
                session.Delete("from B01Virtual where Dmcod =?", id ?? "", NHibernateUtil.String);
            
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

                // idArray goes into the IN list verbatim, so the caller must pass ready literals,
                // for example "'a','b'".
                session.Delete("from B01Virtual where Dmcod in ("+ idArray  +")");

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

        public IList GetB01VirtualSort(string orderby)
        {

            session = factory.OpenSession();
            IList list;
            // Null or empty text returns the unsorted list. Otherwise the text follows the entity
            // name directly, so it must begin with "order by", for example "order by PIndex desc".
            if ((orderby ?? "") != "")
                list = session.Find("from B01Virtual " + SafeOrderBy(orderby));
            else
                list = session.Find("from B01Virtual");

            session.Close();

            return list;
        }


        /// <summary>
        /// 新增修改后的个人记录到数据库
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public B01Virtual Save(B01Virtual table)
        {
            session = null;
            ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();

                // Save registers the new object, and the Commit below writes it.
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
