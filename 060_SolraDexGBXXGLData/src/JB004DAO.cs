/*
 * Reads and writes JB004 records. Entity queries go through NHibernate, while scalar, table and
 * paged reads send raw SQL through DataSource. Each method opens its own session from the shared
 * factory, uses it for one query or one transaction, and closes it before returning, so the
 * objects it returns are detached. The records before and after a given one are found by InpFrq.
 * New key values are the column maximum plus one. Sort text from callers passes through
 * CheckOrderBy before it is joined into a query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using SolraDex.BAP.Util;
using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.Type;
using SolraDex.ezWeb;
using System.Text.RegularExpressions;



namespace SolraDex.GBXXGL.Data
{
	public class JB004DAO
	{
#region 基本方法
		
       

		/// <summary>
		/// Obtained once in the constructor and reused by every call on this instance.
		/// </summary>
		private ISessionFactory factory;
		
		/// <summary>
		/// Holds only the session of the latest call. Each method reassigns it and closes it before
		/// returning.
		/// </summary>
		private ISession session;

		public JB004DAO()
		{
            factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Accepts a comma-separated list of names made of letters, digits, underscores and dots,
		/// each optionally followed by asc or desc, in any case. With allowPrefix, a leading "order
		/// by" is also accepted. Null, or any other text, throws ArgumentException. Example:
		/// "InpFrq desc, Dmcod" passes and "InpFrq; x" does not.
		/// </summary>
		private static void CheckOrderBy(string orderby, bool allowPrefix)
		{
			string item = @"[\w.]+(\s+(asc|desc))?";
			string pattern = @"^\s*" + (allowPrefix ? @"(order\s+by\s+)?" : "") + item + @"(\s*,\s*" + item + @")*\s*$";
			if (orderby == null || !Regex.IsMatch(orderby, pattern, RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
		}

		#region 查询指定对象
        /// <summary>
        /// 获取所有的后备批次对象
        /// </summary>
        /// <returns></returns>
        public IList GetJB004()
        {
            session = factory.OpenSession();
            IList list = session.Find("from JB004");
            session.Close();
            return list;
        }

        public JB004 GetById(string Dmcod)
        {
            session = factory.OpenSession();
            // The code is bound as a string parameter. When several rows match, only the first is
            // returned; when none match, the result is null.
            IList list = session.Find("from JB004 where Dmcod=?", Dmcod, NHibernateUtil.String);
            session.Close();
            if (list.Count > 0)
            {
                return list[0] as JB004;
            }
            return null;
        }

        /// <summary>
        /// Finds the record just before p by InpFrq: it keeps rows with a smaller InpFrq, sorts
        /// them descending and takes the first. The scalar from that row is used as a Dmcod and
        /// reloaded through GetById, so the object comes from a second query.
        /// </summary>
        public JB004 GetPreHouBeiPiCi(JB004 p)
        {
            string Dmcod = p.Dmcod.ToString();           
            string maxsql = "select top 1 * from JB004 p where p.InpFrq<" + p.InpFrq
                    + " order by p.InpFrq desc";
            object m = DataSource.ExecuteScalar(maxsql);
 
            // A null scalar and a database null both concatenate to an empty string, which means
            // no earlier record exists.
            if ("" + m == "")
            {
                return null;
              
            }
            else
            {
                return this.GetById(m.ToString());
            }
           
        }

        /// <summary>
        /// Works like GetPreHouBeiPiCi but takes the smallest InpFrq greater than p's. First p is
        /// reloaded by Dmcod, and indexing [0] throws when no row has that code.
        /// </summary>
        public JB004 GetNextHouBeiPiCi(JB004 p)
        {

           

            session = factory.OpenSession();
            JB004 temp = session.Find("from JB004 where Dmcod=?", p.Dmcod, NHibernateUtil.String)[0] as JB004;
            session.Close();

            string Dmcod = temp.Dmcod.ToString();
            string minsql = "select top 1 * from JB004 p where  p.InpFrq>" + p.InpFrq
                    + " order by p.InpFrq asc";
            object n = DataSource.ExecuteScalar(minsql);
            if ("" + n == "")
            {
                return null;                
                
            }
            else
            {
                return this.GetById(n.ToString());
            }
            
        }
        #endregion


        #region 获取指定对象集合
        /// <summary>
        /// Returns MAX(Dmcod) plus one as text, padded to two digits when below 10. Example: a
        /// maximum of "07" gives 8 and then "08", and 12 gives "13". On an empty table the maximum
        /// is NULL, it is replaced by -1, and the result is "00".
        /// </summary>
        public string GetMaxDmcod()
        {
            string  maxsql = " SELECT MAX(Dmcod) FROM JB004";
            object o = DataSource.ExecuteScalar(maxsql);
            if ("" + o == "") o = -1;
            int i = Convert.ToInt32(o) + 1;
            if ("" + i == "") return "01";
            if (i < 10) return "0" + i;
            return i.ToString();
        }

        /// <summary>
        /// Returns MAX(InpFrq) plus one, so a maximum of 5 gives 6. On an empty table the NULL
        /// maximum becomes -1, so the result is 0.
        /// </summary>
        public int GetMaxInpFrq()
        {
            string maxsql = " SELECT MAX(InpFrq) FROM JB004";
            object o = DataSource.ExecuteScalar(maxsql);
            if ("" + o == "") o = -1;
            int i = Convert.ToInt32(o) + 1;
            if (o == null) return 1;
            return i;
        }

        
        /// <summary>
        /// Same derivation as GetMaxInpFrq, on the DmOrder column. An empty table gives 0.
        /// </summary>
        public int GetMaxDmOrder()
        {
            string maxsql = " SELECT MAX(DmOrder) FROM JB004";
            object o = DataSource.ExecuteScalar(maxsql);
            if ("" + o == "") o = -1;
            int i = Convert.ToInt32(o) + 1;
            if (o == null) return 1;
            return i;
        }

        /// <summary>
        /// True when any record already carries this DmCpt.
        /// </summary>
        public bool IsExist(string DmCpt)
        {
            session = factory.OpenSession();
            IList list = session.Find("from JB004 where DmCpt=?", DmCpt, NHibernateUtil.String);
            session.Close();
            return list.Count > 0;
        }
        public bool IsExistDmcod(string Dmcod)
        {
            session = factory.OpenSession();
            IList list = session.Find("from JB004 where Dmcod=?", Dmcod, NHibernateUtil.String);
            session.Close();
            return list.Count > 0;
        }

        /// <summary>
        /// Same test, but the record with the given Dmcod is left out, so a record being edited is
        /// not counted as a duplicate of itself.
        /// </summary>
        public bool IsExist(string DmCpt, string Dmcod)
        {
            session = factory.OpenSession();
            IList list = session.Find("from JB004 where DmCpt=? and Dmcod != ?",
                new object[] { DmCpt, Dmcod },
                new IType[] { NHibernateUtil.String, NHibernateUtil.String });
            session.Close();
            return list.Count > 0;
        }

        public DataTable GetJB004Table()
        {
            return DataSource.ExecuteQuery("SELECT * FROM JB004");
        }

		/// <summary>
		/// Loads the whole table ordered by InpFrq and returns one page of DataRow objects. pageno
		/// is zero-based. Example: pageno 2 with pagesize 10 returns rows 20 to 29, or fewer when
		/// total is smaller. total is always the full row count, not the page length.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,out int total)
		{
			string sql="SELECT * FROM JB004 order by InpFrq asc";
			DataTable  table=DataSource.ExecuteQuery(sql);
			total=table.Rows.Count;
			IList result=new System.Collections.ArrayList(pagesize );
			int begin=pageno*pagesize ;
			
			for(int i=begin;i<begin+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);
			}

			return result;
		}
		public IList GetPageJB004Sort(int pageno,int pagesize,out int total,string orderby)
		{
			// Checked without the prefix because the SQL already contains "order by".
			CheckOrderBy(orderby, false);
			string sql="SELECT * FROM JB004 order by "+orderby;
			DataTable  table=DataSource.ExecuteQuery(sql);
			total=table.Rows.Count;
			IList result=new System.Collections.ArrayList(pagesize );
			int begin=pageno*pagesize ;
			
			for(int i=begin;i<begin+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);
			}

			return result;
		}



		#endregion

		public JB004 GetJB004(string id)
		{
			session=factory.OpenSession();
			IList list=	session .Find("from JB004 d where d.Dmcod=?", id, NHibernateUtil.String);
			session.Close();
			if(list.Count>0)
				return (JB004)list[0];
			return null;
		}
		#region 插入
		/// <summary>
		/// 更新指定实体到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>更新后的对象</returns>
		public JB004 Update(JB004 table,string id)
		{
			// Updates the entity under the given identifier inside one transaction, commits it and
			// returns the same instance. On failure the exception is rethrown, and finally closes
			// the session if it is still open.
			session=null;
			ITransaction tran=null;
			try
			{
				session=factory.OpenSession();
				//开始事务
				tran=session.BeginTransaction();
				session.Update(table,id);

				// Successful: commit the tran.
				tran.Commit();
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

        public void Delete(string id)
        {
            
            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                //开始事务
                tran = session.BeginTransaction();
                
                // Deletes through an HQL query with the code bound as a string. When no row
                // matches, nothing is removed.
                session.Delete("from JB004 where Dmcod = ?", id, NHibernateUtil.String);

                // Successful: commit the tran.
                tran.Commit();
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

        public void DeleteArray(string idArray)
        {

            session = null;
            ITransaction tran = null;
            try
            {
                session = factory.OpenSession();
                //开始事务
                tran = session.BeginTransaction();

                // Each id is trimmed of spaces and single quotes. Example: "'01', '02'" becomes
                // the values "01" and "02" with the placeholders "?,?". Every value is bound as a
                // string parameter, not written into the query text.
                string[] ids = idArray.Split(',');
                object[] values = new object[ids.Length];
                IType[] types = new IType[ids.Length];
                string marks = "";
                for (int i = 0; i < ids.Length; i++)
                {
                    values[i] = ids[i].Trim().Trim('\'').Trim();
                    types[i] = NHibernateUtil.String;
                    marks += (i > 0 ? "," : "") + "?";
                }
                session.Delete("from JB004 where Dmcod in (" + marks + ")", values, types);

                // Successful: commit the tran.
                tran.Commit();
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


		public IList GetJB004Sort(string orderby)
		{
			session = factory.OpenSession();
			IList list;
			// A null or empty orderby returns the records unsorted. Otherwise the caller's clause,
			// including its "order by", is appended after the entity name once CheckOrderBy
			// accepts it.
			if((orderby ?? "") != "")
			{
				CheckOrderBy(orderby, true);
				list=	session .Find("from JB004 "+orderby);
			}
			else list=	session .Find("from JB004");
			session.Close();
			return list;
		}
		#endregion 

		#region 插入
		/// <summary>
		/// 指定实体插入到数据库
		/// </summary>
		/// <param name="table"></param>
		/// <returns>插入后的对象</returns>
		public JB004 Save(JB004 table)
		{
			// Inserts the entity inside one transaction and returns the same instance. The session
			// is closed in finally on every path.
			session=null;
			ITransaction tran=null;
			try
			{
				session=factory.OpenSession();
				//开始事务
				tran=session.BeginTransaction();
				session.Save(table);

				// Successful: commit the tran.
				tran.Commit();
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
		
#endregion
	}
}
