/*
 * Data access for BJ015_ZB910 rows. Rows are looked up by BJ015Dmcod and deleted either by the
 * full BJ015Dmcod, ZB910Dmcod and ZB910NodeID triple or by ZB910Dmcod alone. Entity reads and all
 * writes use NHibernate sessions opened and closed within each call, and DataTable and DataRow
 * reads use DataSource SQL, so calls need no fixed order.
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

	public class BJ015_ZB910DAO
	{
		private ISessionFactory factory;
		private ISession session;

		public BJ015_ZB910DAO() 
		{
			factory = DataSource.GetSessionFactory();
		}

		private static string Quote(string value)
		{
			return (value ?? "").Replace("'", "''");
		}

		/// <summary>
		/// Allows only comma-separated column names of word characters, dots and brackets, each
		/// with optional asc or desc, e.g. "BJ015Dmcod, ZB910Dmcod desc"; anything else makes
		/// OrderBy throw ArgumentException.
		/// </summary>
		private static readonly Regex SqlOrderPattern = new Regex(@"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);

		private static string OrderBy(string orderby, Regex pattern)
		{
			if (orderby == null || !pattern.IsMatch(orderby))
				throw new ArgumentException("orderby");
			return orderby;
		}
		
		/// <summary>
		/// 获取表结构全局信息<br/>
		/// </summary>
		public IList GetBJ015_ZB910()
		{
			
			session=factory.OpenSession();
			IList tables=session.Find("from BJ015_ZB910");
			session.Close();
			return tables;
		}

        public DataTable GetBJ015_ZB910Table()
        {
            return DataSource.ExecuteQuery("SELECT * FROM BJ015_ZB910");
        }

		public IList GetByClassID(string BJ015Dmcod)
		
		{
			
			session=factory.OpenSession();
			// Returns every link for the given BJ015Dmcod as entities; an unmatched value gives an
			// empty list.
			IList tables=session.Find("from BJ015_ZB910 o where o.BJ015Dmcod= '"+Quote(BJ015Dmcod)+"'");
			session.Close();
			return tables;
		}

		public IList GetPage(string Dmcod)
		{

            // Uses the same filter as GetByClassID, but the rows come back as DataRow objects and
            // nothing is paged.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM BJ015_ZB910 where BJ015Dmcod='" + Quote(Dmcod) + "'");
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
		public IList GetPageBJ015_ZB910Sort(int pageno, int pagesize, ref int total,string orderby)
		{

            // With pageno 1 and pagesize 20 the loop copies rows 20 to 39 of the sorted table;
            // total receives the full row count, not the page size.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM BJ015_ZB910 order by " + OrderBy(orderby, SqlOrderPattern));
			total = table.Rows.Count;
			IList result=new ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);

			}

			return result;
		}


		public BJ015_ZB910 GetBJ015_ZB910(string id)
		{
			session=factory.OpenSession();
			IList tables=session.Find("from BJ015_ZB910 d where d.BJ015Dmcod='"+Quote(id)+"'");
			session.Close();
			// Several rows can share one BJ015Dmcod, and only the first of them is returned; null
			// means none.
			if(tables.Count>0)
				return (BJ015_ZB910)tables[0];
			else
				return null;
			
		}

		#region 修改数据
		public BJ015_ZB910 Update(BJ015_ZB910 table,string id)
		{
			// The text must parse as an int: "12" works, while "12a" throws FormatException before
			// any session opens.
			return Update(table,int.Parse(id));
		}
		public BJ015_ZB910 Update(BJ015_ZB910 table,int id)
		{
			session=null;
			ITransaction transaction=null;
			try
			{
                session = factory.OpenSession();
				transaction=session.BeginTransaction();
				// The integer is handed to session.Update as the identifier; on failure the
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
		/// <summary>
        /// 货比删选 以BJ015Dmcod，ZB910Dmcod，ZB910NodeID一起为主键，删除某条项目
        /// </summary>
        /// <param name="BJ015Dmcod">货比分析的Dmcod</param>
        /// <param name="ZB910Dmcod">左侧控件的dmcod</param>
        /// <param name="ZB910NodeID">左侧控件的NodeID</param>
		public void Delete(string BJ015Dmcod,string ZB910Dmcod,Guid ZB910NodeID)
		{
			session=null;
			ITransaction transaction=null;
			try
			{
                session = factory.OpenSession();
                transaction = session.BeginTransaction();                
				// All three values must match for a row to be removed. The Guid goes in as its
				// standard hyphenated text without Quote, and that form holds no quote characters.
				session.Delete("from BJ015_ZB910 where BJ015Dmcod ='"+Quote(BJ015Dmcod)+"' and ZB910Dmcod='"+Quote(ZB910Dmcod)+"'and ZB910NodeID='"+ZB910NodeID+"'");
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
        /// <summary>
        /// 货比删选 以ZB910Dmcod为条件，删除所有关联项。
        /// </summary>
        /// <param name="ZB910Dmcod">左侧目录的dmcod</param>
        public void Delete_Guanlian(string ZB910Dmcod)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Removes every link whose ZB910Dmcod matches, whatever its BJ015Dmcod or node.
                session.Delete("from BJ015_ZB910 where ZB910Dmcod='" + Quote(ZB910Dmcod) + "'");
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


		#region 插入数据
		public BJ015_ZB910 Save(BJ015_ZB910 table)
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
