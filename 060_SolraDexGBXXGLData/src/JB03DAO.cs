/*
 * Data access for JB03 records, addressed by a Dmcod together with a node id. Reads go through
 * NHibernate sessions, HQL run by DataSource.ExecuteHqlQuery, or plain SQL returning DataTable and
 * DataRow results. Inserts, updates and DeleteArray use a session transaction, while Delete sends
 * SQL through DataSource. GetMaxDmcod and GetMaxInpFrq compute the next value for a node from
 * numbers above 50, and the IsExist overloads check whether a DmCpt is already used at three
 * scopes.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SolraDex.GBXXGL.Data
{
	public class JB03DAO
	{
		private ISessionFactory factory;
		private ISession session;

		public JB03DAO() 
		{
			factory = DataSource.GetSessionFactory();
		}

		private static string Quote(string value)
		{
			return (value ?? "").Replace("'", "''");
		}

		private static readonly Regex SqlOrderPattern = new Regex(@"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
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
				// so it is not quoted twice: "01, '02'" yields '01','02'.
				if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
					id = id.Substring(1, id.Length - 2).Replace("''", "'");
				ids.Add("'" + Quote(id) + "'");
			}
			return string.Join(",", (string[])ids.ToArray(typeof(string)));
		}
		
		/// <summary>
		/// 获取表结构全局信息<br/>
		/// </summary>
		public IList GetJB03()
		{
			
			session=factory.OpenSession();
			IList tables=session.Find("from JB03");
			session.Close();
			return tables;
		}

        public DataTable GetJB03Table()
        {
            return DataSource.ExecuteQuery("SELECT * FROM JB03");
        }

        public string GetMaxDmcod(string nodeid)
        {
            // The cast makes codes compare as numbers, so "9" does not outrank "70", and codes at
            // or below 50 are ignored; with codes 51, 52 and 73 under the node the result is "74".
            string sql = "select MAX( CAST(jb03.dmcod AS int) ) from jb03 where nodeid='" + Quote(nodeid) + "' and dmcod>50 ";
            object value = DataSource.ExecuteScalar(sql);
            // A node with no qualifying codes yields no MAX. Both null and DBNull.Value become ""
            // when concatenated, so the base falls back to 50 and the first code is "51".
            if (value + "" == "")
                value = 50;
            int newvalue = Convert.ToInt32(value) + 1;

            if (newvalue + "" == "") return "51";
            if (newvalue < 10) return "0" + newvalue;
            return newvalue + "";

        }
        public int GetMaxInpFrq(string nodeid)
        {
            // Follows the same rule as GetMaxDmcod but on InpFrq, returning an int: existing
            // values 51 and 60 give 61, and a node with nothing above 50 gives 51.
            string sql = " select MAX(InpFrq) from jb03 where nodeid='" + Quote(nodeid) + "' and inpfrq>50 ";
            object value = DataSource.ExecuteScalar(sql);
            if (value + "" == "")
                value = 50;
            int newvalue = Convert.ToInt32(value) + 1;

            if (value == null) return 51;

            return newvalue;
        }
        /// <summary>
        /// Returns only the first JB03 row; an empty table gives an empty list.
        /// </summary>
        public IList GetNodeID()
        {
            // The query has no ORDER BY, so which row counts as first is left to the database.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM JB03");
            int count = dt.Rows.Count;
            IList list = new ArrayList();
            if (count > 0)
                list.Add(dt.Rows[0]);
            return list;
        }

        public bool IsExist(string DmCpt)
        {
            // Searches all nodes; the overloads below narrow the check to one node, and then to
            // one node minus the record with the given Dmcod.
            string sql = "from JB03 where DmCpt='" + Quote(DmCpt) + "'";
            IList tempTable = DataSource.ExecuteHqlQuery(sql);
            return tempTable.Count > 0;
        }
        public bool IsExist(string DmCpt, string nodeid)
        {
            string sql = "from JB03 where DmCpt='" + Quote(DmCpt) + "' and nodeid='" + Quote(nodeid) + "'";
            IList tempTable = DataSource.ExecuteHqlQuery(sql);
            return tempTable.Count > 0;
        }
        public bool IsExist(string DmCpt, string Dmcod, string nodeid)
        {
            // Excluding the given Dmcod lets a record keep its own DmCpt: only another record in
            // the node with the same DmCpt makes this true.
            string sql = "from JB03 where DmCpt='" + Quote(DmCpt) + "' and Dmcod != '" + Quote(Dmcod) + "' and nodeid ='" + Quote(nodeid) + "'";
            IList tempTable = DataSource.ExecuteHqlQuery(sql);
            return tempTable.Count > 0;
        }
		/// <summary>
		/// 通过分页方式获得表结构信息<br/>
		///   pageno改为从0开始<br/>
		/// </summary>
		public IList GetPage(int pageno, int pagesize, ref int total)
		{

            // Pages over every node's rows ordered by InpFrq; pageno 0 with pagesize 15 returns
            // rows 0 to 14, and total is the full count.
            DataTable table = DataSource.ExecuteQuery("SELECT jb03.* FROM JB03 order by inpfrq");
			total = table.Rows.Count;
			IList result=new ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);

			}

			return result;
		}
        public IList GetPage(int pageno, int pagesize, ref int total, string nodeid)
        {

            // Only the given node's rows are read. The extra num column holds each row's 1-based
            // position by InpFrq and sits before the JB03 columns, shifting their indexes by one.
            DataTable table = DataSource.ExecuteQuery("SELECT ROW_NUMBER() OVER (ORDER BY InpFrq) AS num,jb03.* FROM JB03 where nodeid='"+Quote(nodeid)+"' order by inpfrq ");
            total = table.Rows.Count;
            IList result = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                result.Add(table.Rows[i]);

            }

            return result;
        }


		/// <summary>
		/// 通过分页方式获得表结构信息<br/>
		///   pageno改为从0开始<br/>
		/// </summary>
		public IList GetPageJB03Sort(int pageno, int pagesize, ref int total,string orderby)
		{

            // orderby must pass SqlOrderPattern, or ArgumentException is thrown before the query;
            // the page is then cut from the sorted rows as in GetPage.
            DataTable table = DataSource.ExecuteQuery("SELECT jb03.* FROM JB03 order by " + OrderBy(orderby, SqlOrderPattern));
			total = table.Rows.Count;
			IList result=new ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				result.Add(table.Rows[i]);

			}

			return result;
		}
        /// <summary>
        /// 通过分页方式获得表结构信息<br/>
        ///   pageno改为从0开始<br/>
        /// </summary>
        public IList GetPageJB03Sort(int pageno, int pagesize, ref int total, string orderby,string nodeid)
        {

            DataTable table = DataSource.ExecuteQuery("SELECT jb03.* FROM JB03 where nodeid='"+Quote(nodeid)+"' order by " + OrderBy(orderby, SqlOrderPattern));
            total = table.Rows.Count;
            IList result = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                result.Add(table.Rows[i]);

            }

            return result;
        }

        public JB03 GetJB03(string id,string nodeid)
        {
            // Columns are read by position below, so this select list and the indexes 0 to 12 must
            // change together.
            string sql = "select dmcod,nodeid,dmgrp,dmcpt,dmlevcod,dmAbr1,dmAbr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse from jb03 where Dmcod='" + Quote(id) + "' and nodeid='"+Quote(nodeid)+"'";
            DataTable table = DataSource.ExecuteQuery(sql);
            if (table.Rows.Count > 0)
            {
                JB03 jb = new JB03();
                jb.Dmcod = table.Rows[0][0].ToString();
                jb.NodeID = new Guid(table.Rows[0][1].ToString());
                jb.DmGrp = table.Rows[0][2].ToString();
                jb.DmCpt = table.Rows[0][3].ToString();
                jb.DmLevCod = table.Rows[0][4].ToString();
                jb.DmAbr1 = table.Rows[0][5].ToString();
                jb.DmAbr2 = table.Rows[0][6].ToString();
                jb.InpAbr = table.Rows[0][7].ToString();
                jb.DmHnd = table.Rows[0][8].ToString();
                // These int.Parse calls throw FormatException when the column is null or not a
                // whole number, because its text is then empty or non-numeric.
                jb.InpFrq = int.Parse(table.Rows[0][9].ToString());
                jb.YesPrv = int.Parse(table.Rows[0][10].ToString());
                jb.Attribute = int.Parse(table.Rows[0][11].ToString());
                // IsCanUse is true only when the column text is exactly "1"; any other text gives
                // false.
                if (table.Rows[0][12].ToString() == "1")
                    jb.IsCanUse = true;
                else
                    jb.IsCanUse = false;
                return jb;
            }
            else
                return null;

        }

		#region 修改数据
		public JB03 Update(JB03 table,string id)
		{
			session=null;
			ITransaction transaction=null;
			try
			{
                session = factory.OpenSession();
				transaction=session.BeginTransaction();
				// The string id goes to session.Update as the identifier; on failure the exception
				// is rethrown after finally closes the open session.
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
		public void Delete(string id,string nodeid)
		{
			session=null;
			ITransaction transaction=null;
			try
			{
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Both Dmcod and node must match, and rows with Attribute 0 are kept. The removal
                // runs as SQL through DataSource.ExecuteNonQuery, not through the session opened
                // here.
                string sql = "delete from JB03 where Dmcod ='" + Quote(id) + "'and Attribute <> 0 and nodeid='" + Quote(nodeid) + "'";
				DataSource.ExecuteNonQuery(sql);               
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
                // Removes matching rows with nonzero Attribute from every node, since no node
                // filter is applied.
                session.Delete("from JB03 where Dmcod in (" + IdList(idArray) + ") and Attribute <> 0");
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

		public IList GetJB03Sort(string orderby)
		{
			session=factory.OpenSession();
			
			IList table;
			// Null or empty orderby gives unsorted rows. Otherwise the text must include order by
			// itself, e.g. "order by InpFrq desc", or ArgumentException is thrown.
			if ((orderby??"")!="")
				table=session.Find("from JB03 "+OrderBy(orderby, HqlOrderPattern));
			else
				table=session.Find("from JB03");

			session.Close();
			return table;
		}

		#region 插入数据
		public JB03 Save(JB03 table)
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
