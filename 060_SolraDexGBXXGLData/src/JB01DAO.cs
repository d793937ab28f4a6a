/*
 * Manages JB01 code entries, each identified by Dmcod within a NodeID. Listings and single reads
 * use raw SQL through DataSource, while saves, updates and DeleteArray use short NHibernate
 * sessions that are kept in the shared session field and closed in finally. Helpers compute the
 * next Dmcod and InpFrq for a node and test for duplicate names.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Engine;
using System.Data;
using System.Text.RegularExpressions;
namespace SolraDex.GBXXGL.Data 
{
	public class JB01DAO  
	{
		private ISessionFactory factory;
		private ISession session;
        private ISession session1;
        private ISession session2;

        /// <summary>
        /// One or more comma-separated column names, each with an optional asc or desc, matched
        /// case-insensitively. SqlOrderBy accepts just that list, as in "InpFrq desc, Dmcod", while
        /// HqlOrderBy also requires a leading "order by".
        /// </summary>
        private const string OrderByItems = @"[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*";
        private static readonly Regex SqlOrderBy = new Regex(@"^\s*" + OrderByItems + @"\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex HqlOrderBy = new Regex(@"^\s*order\s+by\s+" + OrderByItems + @"\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Each part is trimmed, stripped of all leading and trailing quote characters, escaped and
        /// quoted again, so 01, '02' gives '01','02'. Null turns into a single ''.
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] ids = (idArray ?? "").Split(',');
            for (int i = 0; i < ids.Length; i++)
                ids[i] = "'" + SqlLiteral.Escape(ids[i].Trim().Trim('\'')) + "'";
            return string.Join(",", ids);
        }

		public JB01DAO()
		{
			factory =  DataSource.GetSessionFactory();
		}

		public IList GetJB01()
		{
			session = factory.OpenSession();
			IList list = session.Find("from JB01");
			session.Close();
			return list;
		}
	
		//
		// 获取表中所有数据，并返回表结构的DataTable
		//
		public DataTable GetJB01Table()
		{	
			return DataSource.ExecuteQuery("SELECT * FROM JB01");
		}
	
        //
		// 分页查询
		//
        public IList GetPage(int pageno, int pagesize, ref int total, string nodeid)
		{
            // Filters to one node and sorts by InpFrq, and the extra num column numbers the rows
            // from 1 in that order. The rows are then sliced in memory with a zero-based pageno.
            DataTable dt = DataSource.ExecuteQuery("SELECT ROW_NUMBER() OVER (ORDER BY InpFrq) AS num,* FROM JB01 where nodeid='" + SqlLiteral.Escape(nodeid) + "' order by InpFrq");
			total = dt.Rows.Count;
				
			IList IRecords = new ArrayList(pagesize);
			for(int i=pageno*pagesize;(i<(pageno * pagesize + pagesize))&&(i< total) ;i++)
			{
				IRecords.Add(dt.Rows[i]);
			}
			return IRecords;
		}
	

        //
		// 分页查询(含排序功能)
		//
        public IList GetPageJB01Sort(int pageno, int pagesize, ref int total, String orderby,string nodeid)
        {
            // Null or any sort text outside the SqlOrderBy pattern throws ArgumentException before
            // the query runs.
            if (orderby == null || !SqlOrderBy.IsMatch(orderby))
                throw new ArgumentException("orderby");
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM JB01 where nodeid ='" + SqlLiteral.Escape(nodeid) + "' order by " + orderby);
            total = dt.Rows.Count;
 
            IList IRecords = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < (pageno * pagesize + pagesize)) && (i < total); i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }

        public string GetMaxDmcod(string  nodeid)
        {
            // Casts Dmcod to int in the database, so every Dmcod of the node must be numeric text
            // for the query to succeed.
            string hql = " SELECT MAX(CAST(Dmcod AS int)) FROM JB01 where nodeid='"+SqlLiteral.Escape(nodeid)+"'";
            object result = DataSource.ExecuteScalar(hql);
            // A node with no entries yields null or DBNull, and both of these become an empty
            // string here, so the maximum counts as 0.
            if ((result+"") == "")
                result =0;
            // Codes below 10 are zero-padded to two digits: max 0 gives "01", max 8 gives "09",
            // and max 41 gives "42".
            int num = Convert.ToInt32(result) + 1;
            if ((num + "") == "")
                return "01";
            else if (num < 10)
                return "0"+num;
            else
                return num.ToString();
        }
        public int GetMaxInpFrq(string nodeid)
        {
            string hql = " SELECT MAX(InpFrq) FROM JB01 where nodeid='" + SqlLiteral.Escape(nodeid) + "'";
            object result =  DataSource.ExecuteScalar(hql);
            // With no entries, result becomes -1, so num is 0 and the method returns 0. A maximum
            // of 5 returns 6.
            if ((result + "") == "")
                result = -1;
            int num = Convert.ToInt32(result) + 1;
            if (result == null)
                return 1;
            else
                return num;
        }
  		public JB01 GetJB01(string id,string nodeid)
		{
            // The column order in this select list fixes the ordinals read below, so any change
            // here must be matched in the index reads.
            string sql = "select dmcod,nodeid,dmgrp,dmcpt,dmlevcod,dmAbr1,dmAbr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse from JB01 where Dmcod='" + SqlLiteral.Escape(id) + "' and nodeid='" + SqlLiteral.Escape(nodeid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                JB01 jb01 = new JB01();
                jb01.Dmcod = dt.Rows[0][0].ToString();
                jb01.NodeID = new Guid(dt.Rows[0][1].ToString());
                jb01.DmGrp = dt.Rows[0][2].ToString();
                jb01.DmCpt = dt.Rows[0][3].ToString();
                jb01.DmLevCod = dt.Rows[0][4].ToString();
                jb01.DmAbr1 = dt.Rows[0][5].ToString();
                jb01.DmAbr2 = dt.Rows[0][6].ToString();
                jb01.InpAbr = dt.Rows[0][7].ToString();
                jb01.DmHnd = dt.Rows[0][8].ToString();
                // A null in InpFrq, YesPrv or Attribute becomes an empty string and makes
                // int.Parse throw FormatException. A nodeid that is not a Guid makes the Guid
                // constructor above throw.
                jb01.InpFrq = int.Parse(dt.Rows[0][9].ToString());
                jb01.YesPrv = int.Parse(dt.Rows[0][10].ToString());
                jb01.Attribute = int.Parse(dt.Rows[0][11].ToString());
                if (dt.Rows[0][12].ToString() == "1")
                    jb01.IsCanUse = true;
                else
                    jb01.IsCanUse = false;
                return jb01;
            }
            else
                return null;
		}
        public bool IsExist(string DmCpt ,string nodeid)
        {
            string hql = "from JB01 where DmCpt='" + SqlLiteral.Escape(DmCpt) + "' and nodeid ='" + SqlLiteral.Escape(nodeid) + "'";
            IList list = DataSource.ExecuteHqlQuery(hql);
            return list.Count > 0;
        }
        /// <summary>
        /// Leaves out the entry with the given Dmcod, so an edit checks its name only against the
        /// other entries of the node.
        /// </summary>
        public bool IsExist(string DmCpt, string Dmcod, string nodeid)
        {
            string hql = "from JB01 where DmCpt='" + SqlLiteral.Escape(DmCpt) + "' and Dmcod != '" + SqlLiteral.Escape(Dmcod) + "' and nodeid ='" + SqlLiteral.Escape(nodeid) + "'";
            IList list = DataSource.ExecuteHqlQuery(hql);
            return list.Count > 0;
        }
		public JB01 Update(JB01 table,string id)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
				
				session.Update(table,id);	

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}

			return table;
		}

        public void Delete(string id, string nodeid)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
                // Unlike DeleteArray, this deletes with plain SQL through
                // DataSource.ExecuteNonQuery and matches both Dmcod and nodeid.
                string sql = "delete from JB01 where Dmcod ='" + SqlLiteral.Escape(id) + "' and nodeid='" + SqlLiteral.Escape(nodeid) + "'";
				DataSource.ExecuteNonQuery(sql);	

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}
		}

		public void DeleteArray(string idArray)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
				
				// Matches on Dmcod only, so the listed codes are removed from every node that has
				// them.
				session.Delete("from JB01 where Dmcod in (" + QuoteIdList(idArray) + ")");		

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}
		}
		public IList GetJB01Sort(string orderby)
		{
			session = factory.OpenSession();
			IList list; 
			if((orderby??"")!="")
			{
				// Closes the session before throwing, because this path leaves the method without
				// reaching the close at the end.
				if (!HqlOrderBy.IsMatch(orderby))
				{
					session.Close();
					throw new ArgumentException("orderby");
				}
				list = session.Find("from JB01 " + orderby);
			}
			else
				list = session.Find("from JB01");
			session.Close();
			return list;
		}

		public JB01 Save(JB01 table)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();

				session.Save(table);

				ts.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if( session!=null && session.IsOpen) session.Close();
			}

			return table;
		}
	}
}
