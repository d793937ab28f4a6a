/*
 * Manages BJ015_ZB910 rows, which pair a BJ015Dmcod with a ZB910Dmcod and a ZB910NodeID. Lookups
 * by BJ015Dmcod run either as HQL through a short session kept in the shared session field or as
 * raw SQL that returns DataRow objects. The sorted page checks its sort text against a strict
 * pattern before it builds any SQL. Each write commits one operation per session and closes the
 * session in finally.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Engine;
using System.Data;
using System.Text.RegularExpressions;
namespace SolraDex.GBXXGL.Data 
{
	public class BJ015_ZB910DAOMessage  
	{
		private ISessionFactory factory;
		private ISession session;
		public BJ015_ZB910DAOMessage()
		{
			factory =  DataSource.GetSessionFactory();
		}

		public IList GetBJ015_ZB910()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BJ015_ZB910");
			session.Close();
			return list;
		}
	
		//
		// 获取表中所有数据，并返回表结构的DataTable
		//
		public DataTable GetBJ015_ZB910Table()
		{	
			return DataSource.ExecuteQuery("SELECT * FROM BJ015_ZB910");
		}

        /// <summary>
        /// Returns every mapped row whose BJ015Dmcod matches, while GetBJ015_ZB910 below runs the
        /// same filter and keeps only the first hit.
        /// </summary>
        public IList GetByClassID(string BJ015Dmcod)
        {
            session = factory.OpenSession();
            IList list = session.Find("from BJ015_ZB910 o where o.BJ015Dmcod= '" + SqlLiteral.Escape(BJ015Dmcod) + "'");
            session.Close();
            return list;
        }
        /// <summary>
        /// Returns all rows for the given BJ015Dmcod as DataRow objects, with no page slicing.
        /// </summary>
        public IList GetPage(string Dmcod)
       {
           DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BJ015_ZB910 where BJ015Dmcod='"+SqlLiteral.Escape(Dmcod)+"'");
           int total = dt.Rows.Count;

           IList IRecords = new ArrayList(total);
           for (int i = 0; i < total; i++)
           {
               IRecords.Add(dt.Rows[i]);
           }
           return IRecords;
       }

        //
        // 分页查询(含排序功能)
        //
        public IList GetPageBJ015_ZB910Sort(int pageno, int pagesize, ref int total, String orderby)
        {
            // orderby must be one or more comma-separated column names, each optionally followed
            // by asc or desc in any case, such as "ZB910Dmcod DESC, BJ015Dmcod". Null or any other
            // text throws ArgumentException before the query runs.
            if (orderby == null || !Regex.IsMatch(orderby, @"^\s*[\w.\[\]]+(\s+(asc|desc))?\s*(,\s*[\w.\[\]]+(\s+(asc|desc))?\s*)*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BJ015_ZB910 order by " + orderby);
            total = dt.Rows.Count;

            IList IRecords = new ArrayList(pagesize);
            // Slices the sorted result in memory, so pageno 0 with pagesize 15 gives rows 0 to 14.
            for (int i = pageno * pagesize; (i < (pageno * pagesize + pagesize)) && (i < total); i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }


		public BJ015_ZB910 GetBJ015_ZB910(string id)
		{
            session = factory.OpenSession();
            IList objs = session.Find("from BJ015_ZB910 d where d.BJ015Dmcod='" + SqlLiteral.Escape(id) + "'");
			session.Close();
			if(objs.Count>0)
				return (BJ015_ZB910)objs[0];
			else
				return null;
		}

		public BJ015_ZB910 Update(BJ015_ZB910 table,string id)
		{
			// Parses the string id to an int, so a non-numeric id throws FormatException before
			// any session opens.
			return  Update(table,int.Parse(id));
		}
		
		public BJ015_ZB910 Update(BJ015_ZB910 table,int id)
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

        public void Delete(string BJ015Dmcod,string ZB910Dmcod, Guid ZB910NodeID)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
				
                // Removes only the row that matches all three parts of the pairing, with the Guid
                // written in its default hyphenated form.
                session.Delete("from BJ015_ZB910 where BJ015Dmcod ='" + SqlLiteral.Escape(BJ015Dmcod) + "' and ZB910Dmcod='" + SqlLiteral.Escape(ZB910Dmcod) + "'and ZB910NodeID='" + ZB910NodeID + "'");	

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

        public BJ015_ZB910 Save(BJ015_ZB910 table)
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
