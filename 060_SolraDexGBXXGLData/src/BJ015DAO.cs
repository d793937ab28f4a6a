/*
 * Data access for BJ015 records. Entity reads and every insert, update and delete go through
 * NHibernate sessions, and DataTable and DataRow reads go through DataSource SQL. Methods that use
 * a session open it in the shared field and close it before returning, so no call order is
 * required. Caller text is escaped by Quote, split and requoted by IdList, or checked by OrderBy
 * against a fixed sort pattern.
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

	public class BJ015DAO
	{
		private ISessionFactory factory;
		private ISession session;

		public BJ015DAO() 
		{
			factory = DataSource.GetSessionFactory();
		}

		private static string Quote(string value)
		{
			return (value ?? "").Replace("'", "''");
		}

		/// <summary>
		/// Accepts comma-separated column names made of word characters, dots and square brackets,
		/// each optionally followed by asc or desc, e.g. "DmLevCod desc, InpFrq".
		/// </summary>
		private static readonly Regex SqlOrderPattern = new Regex(@"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Requires the words order by, optionally after one leading word such as an alias, then
		/// dotted names with optional asc or desc, e.g. "d order by d.InpFrq desc"; brackets are
		/// not allowed.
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
				// A part already wrapped in quotes is unwrapped and its doubled quotes collapsed,
				// so it is not quoted twice: "a, 'b''c'" yields 'a','b''c'.
				if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
					id = id.Substring(1, id.Length - 2).Replace("''", "'");
				ids.Add("'" + Quote(id) + "'");
			}
			return string.Join(",", (string[])ids.ToArray(typeof(string)));
		}
		
		/// <summary>
		/// 获取表结构全局信息<br/>
		/// </summary>
		public IList GetBJ015()
		{
			
			session=factory.OpenSession();
			IList tables=session.Find("from BJ015");
			session.Close();
			return tables;
		}

        public DataTable GetBJ015Table()
        {
            return DataSource.ExecuteQuery("SELECT * FROM BJ015");
        }

		public IList GetPage()
		{

            DataTable table = DataSource.ExecuteQuery("SELECT * FROM BJ015");
            int count = table.Rows.Count;
			IList result=new ArrayList(count);

			for(int i=0;i<count;i++){
                result.Add(table.Rows[i]);
			}

			return result;
		}


		/// <summary>
		/// 通过分页方式获得表结构信息<br/>
		///   pageno改为从0开始<br/>
		/// </summary>
		public IList GetPageBJ015Sort(int pageno, int pagesize, ref int total,string orderby)
		{

            // Loads the whole sorted table and sets total to its row count, then copies one page.
            // With pageno 2 and pagesize 10 the loop takes rows 20 to 29, and with total 25 it
            // stops after row 24.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM BJ015 order by " + OrderBy(orderby, SqlOrderPattern));
			total = table.Rows.Count;
			IList result=new ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);

			}

			return result;
		}


		public BJ015 GetBJ015(string id)
		{
			session=factory.OpenSession();
			IList tables=session.Find("from BJ015 d where d.Dmcod='"+Quote(id)+"'");
			session.Close();
			// Only the first match is returned; null means no row had that Dmcod.
			if(tables.Count>0)
				return (BJ015)tables[0];
			else
				return null;
			
		}

		#region 修改数据
		/// <summary>
		/// The string id is passed to the session as the Dmcod key.
		/// </summary>
		public BJ015 Update(BJ015 table,string id)
		{
			// If Update or Commit throws, the exception is rethrown and finally closes the
			// still-open session; on success the try has already closed it, so the IsOpen check
			// skips a second Close.
			session=null;
			ITransaction transaction=null;
			try
			{
				session = factory.OpenSession();
				transaction=session.BeginTransaction();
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
		public BJ015 Update(BJ015 table,int id)
		{
			return Update(table,id.ToString());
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
				session.Delete("from BJ015 where Dmcod ='"+Quote(id)+"'");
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
                session.Delete("from BJ015 where Dmcod in (" + IdList(idArray) + ")");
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

		public IList GetBJ015Sort(string orderby)
		{
			session=factory.OpenSession();
			
			IList table;
			// Null or empty orderby returns the rows unsorted. Any other text must pass
			// HqlOrderPattern, so it has to contain order by itself, not just the column list.
			if ((orderby??"")!="")
				table=session.Find("from BJ015 "+OrderBy(orderby, HqlOrderPattern));
			else
				table=session.Find("from BJ015");

			session.Close();
			return table;
		}

		#region 插入数据
		public BJ015 Save(BJ015 table)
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
			return table;
		}
		#endregion

	}
}
