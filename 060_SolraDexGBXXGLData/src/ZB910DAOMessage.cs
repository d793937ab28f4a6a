/*
 * Data access for ZB910 records keyed by Dmcod. Entity reads and all writes use NHibernate
 * sessions, and DataTable and DataRow reads use DataSource SQL. Methods that use a session open it
 * in the shared field and close it before returning, so calls can come in any order. Caller text
 * is escaped by Quote, split and requoted by IdList, or checked against a sort pattern by OrderBy.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;
using System.Text.RegularExpressions;

namespace SolraDex.GBXXGL.Data
{

	public class ZB910DAOMessage
	{
		private ISessionFactory factory;
		private ISession session;

		public ZB910DAOMessage() 
		{
			factory = DataSource.GetSessionFactory();
		}

		private static string Quote(string value)
		{
			return (value ?? "").Replace("'", "''");
		}

		/// <summary>
		/// Accepts comma-separated column names of word characters, dots and brackets, each with
		/// optional asc or desc; e.g. "[Dmcod] desc, DmCpt" passes.
		/// </summary>
		private static readonly Regex SqlOrderPattern = new Regex(@"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Requires the words order by, optionally after one leading word, then dotted names with
		/// optional asc or desc, e.g. "z order by z.Dmcod".
		/// </summary>
		private static readonly Regex HqlOrderPattern = new Regex(@"^\s*(\w+\s+)?order\s+by\s+[\w\.]+(\s+(asc|desc))?(\s*,\s*[\w\.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);

		private static string OrderBy(string orderby, Regex pattern)
		{
			if (orderby == null || !pattern.IsMatch(orderby))
				throw new ArgumentException("orderby");
			return orderby;
		}

		private static string IdList(string idArray)
		{
			ArrayList ids = new ArrayList();
			foreach (string part in (idArray ?? "").Split(','))
			{
				string id = part.Trim();
				// Quoted parts are unwrapped first so they are not quoted twice: "x, 'y'" becomes
				// 'x','y'.
				if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
					id = id.Substring(1, id.Length - 2).Replace("''", "'");
				ids.Add("'" + Quote(id) + "'");
			}
			return string.Join(",", (string[])ids.ToArray(typeof(string)));
		}
		
		/// <summary>
		/// 获取表结构全局信息<br/>
		/// </summary>
		public IList GetZB910()
		{
			
			session=factory.OpenSession();
			IList tables=session.Find("from ZB910");
			session.Close();
			return tables;
		}

        public DataTable GetZB910Table(int Dmcod)
        {
            // Dmcod is an int, so its decimal text goes into the literal without escaping; only
            // the DmCpt column comes back.
            return DataSource.ExecuteQuery("SELECT DmCpt  FROM ZB910 where Dmcod='" + Dmcod + "'");
        }

        /// <summary>
        /// Returns only the first row of ZB910; an empty table gives an empty list.
        /// </summary>
        public IList GetNodeID()
        {
            // No ORDER BY is given, so which row comes first depends on the database.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM ZB910");
            int count = dt.Rows.Count;
            IList list = new ArrayList();
            if (count > 0)
                list.Add(dt.Rows[0]);
            return list;
        }

		/// <summary>
		/// 通过分页方式获得表结构信息<br/>
		///   pageno改为从0开始<br/>
		/// </summary>
		public IList GetPage(int pageno, int pagesize, ref int total)
		{

            // Pages without sorting: pageno 3 with pagesize 5 copies rows 15 to 19, or fewer if
            // total is smaller, and total is always the full count.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM ZB910");
            total = table.Rows.Count;
			IList result=new ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize&&i<total;i++)
			{
				result.Add(table.Rows[i]);

			}

			return result;
		}



		/// <summary>
		/// 通过分页方式获得表结构信息<br/>
		///   pageno改为从0开始<br/>
		/// </summary>
		public IList GetPageZB910Sort(int pageno, int pagesize, ref int total,string orderby)
		{

            // OrderBy checks orderby before the query, so a failing string throws
            // ArgumentException and reads nothing.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM ZB910 order by " + OrderBy(orderby, SqlOrderPattern));
			total = table.Rows.Count;
			IList result=new ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);

			}

			return result;
		}


		public ZB910 GetZB910(string id)
		{
			session=factory.OpenSession();
			IList tables=session.Find("from ZB910 d where d.Dmcod='"+Quote(id)+"'");
			session.Close();
			// Returns the first match as a ZB910, or null when no row has that Dmcod.
			if(tables.Count>0)
				return (ZB910)tables[0];
			else
				return null;
			
		}
		#region 修改数据
		public ZB910 Update(ZB910 table,string id)
		{
			session=null;
			ITransaction transaction=null;
			try
			{
                session = factory.OpenSession();
				transaction=session.BeginTransaction();
				// The id goes to session.Update as the identifier; if Update or Commit throws, the
				// exception is rethrown after finally closes the open session.
				session.Update(table,id);
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null&&session.IsOpen)
					session.Close();
			}
			return table;
		}
		#endregion

		#region 删除数据
		public void Delete(string id)
		{
			session=null;
			ITransaction transaction=null;
			try
			{
                session = factory.OpenSession();
                transaction = session.BeginTransaction();                
				session.Delete("from ZB910 where Dmcod ='"+Quote(id)+"'");
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null&&session.IsOpen)
					session.Close();
			}
		}
		#endregion

        #region 删除数据
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Every listed key goes into one delete inside one transaction; e.g. "5,'6'"
                // deletes rows with Dmcod '5' or '6'.
                session.Delete("from ZB910 where Dmcod in (" + IdList(idArray) + ")");
                transaction.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }
        #endregion

		public IList GetZB910Sort(string orderby)
		{
			session=factory.OpenSession();
			
			IList table;
			// Null or empty orderby returns unsorted rows; any other text must carry order by
			// itself to pass HqlOrderPattern.
			if ((orderby??"")!="")
				table=session.Find("from ZB910 "+OrderBy(orderby, HqlOrderPattern));
			else
				table=session.Find("from ZB910");

			session.Close();
			return table;
		}

		#region 插入数据
		public ZB910 Save(ZB910 table)
		{
			session=null;
			ITransaction transaction=null;
			try
			{
				session=factory.OpenSession();
				transaction=session.BeginTransaction();
				session.Save(table);
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null&&session.IsOpen)
					session.Close();
			}
			// Returns the same instance it was given, after the insert has been committed.
			return table;
		}
		#endregion

	}
}
