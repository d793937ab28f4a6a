/*
 * Reads and writes per-user settings in Bap_Userconfig, where each row holds one ConfigKey and
 * ConfigValue for one Userid. Reads are raw SQL filtered by user and, in most methods, by a fixed
 * key such as 'gbsf', 'gblb' or 'DatabaseSelect', and they return DataRow objects. Save and Update
 * go through NHibernate sessions that are stored in the shared session field and closed in
 * finally.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Engine;
using System.Data;
namespace SolraDex.GBXXGL.Data 
{
	public class Bap_UserconfigDAOMessage  
	{
		private ISessionFactory factory;
		private ISession session;
		public Bap_UserconfigDAOMessage()
		{
			factory =  DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Returns every setting of every user as mapped objects.
		/// </summary>
		public IList GetBap_Userconfig()
		{
			session = factory.OpenSession();
			IList list = session.Find("from Bap_Userconfig");
			session.Close();
			return list;
		}

        public IList GetBap_UserconfigTable(int Userid)
        {	
            // Returns the ConfigKey column of each row for the given user id, one DataRow per
            // setting.
            DataTable dt =DataSource.ExecuteQuery("SELECT ConfigKey FROM Bap_Userconfig where Userid='"+Userid+"'");
            int total=dt.Rows.Count;
			
				
			IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
			{
				IRecords.Add(dt.Rows[i]);
			}
			return IRecords;
		}
        public IList GetBap_Usergbsf(string Userid)
        {
            // Returns a list rather than one value, so a user with several 'gbsf' rows gets all of
            // them, and a user with none gets an empty list.
            DataTable dt = DataSource.ExecuteQuery(" select ConfigValue from Bap_Userconfig where "+
                                                  " ConfigKey='gbsf' and "+
                                                  " Userid='" + SqlLiteral.Escape(Userid) + "'");
            int total = dt.Rows.Count;

            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }
        public IList GetBap_Usergblb(string Userid)
        {
            // Same lookup as GetBap_Usergbsf, but for key 'gblb'.
            DataTable dt = DataSource.ExecuteQuery(" select ConfigValue from Bap_Userconfig where "+
                                                  " ConfigKey='gblb' and "+
                                                  " Userid='" + SqlLiteral.Escape(Userid) + "'");
            int total = dt.Rows.Count;

            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }

        public IList GetBap_UserconfigValue(string Userid)
        {
            // The three 'DatabaseSelect' lookups differ only in their columns: all of them here,
            // ConfigValue in GetBap_UserconfigValueDmcod, and UserConfigID in
            // GetBap_UserUserConfigID.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Bap_Userconfig where ConfigKey='DatabaseSelect' and Userid='" + SqlLiteral.Escape(Userid) + "'");
            int total = dt.Rows.Count;

            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }
        public IList GetBap_UserconfigValueDmcod(string Userid)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT ConfigValue FROM Bap_Userconfig where ConfigKey='DatabaseSelect' and Userid='" + SqlLiteral.Escape(Userid) + "'");
            int total = dt.Rows.Count;

            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }

        public IList GetBap_UserUserConfigID(string Userid)
        {
            // The UserConfigID read here is the Guid that Update takes as the identifier of this
            // setting.
            DataTable dt = DataSource.ExecuteQuery("SELECT UserConfigID FROM Bap_Userconfig where ConfigKey='DatabaseSelect' and Userid='" + SqlLiteral.Escape(Userid) + "'");
            int total = dt.Rows.Count;
            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }



        public Bap_Userconfig Update(Bap_Userconfig table, Guid id)
		{
			session = null;
			ITransaction ts = null;

			try
			{
				session = factory.OpenSession();
				ts      = session.BeginTransaction();
				
				// id is passed to NHibernate as the identifier of the row being updated, and the
				// same object is returned.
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

        public Bap_Userconfig Save(Bap_Userconfig table)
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
