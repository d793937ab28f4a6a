/*
 * Serves the BAP_Role_Data_Zb910 links. The lookups read the ZB910 code table by raw SQL and
 * return its DataRow objects, while Save and Update persist link records through short NHibernate
 * sessions that are opened into the shared session field and closed in finally. GetGBSF relies on
 * QuoteIdList to turn a comma-separated code list into quoted literals for its IN clause.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Engine;
using System.Data;
namespace SolraDex.GBXXGL.Data 
{
	public class BAP_Role_Data_Zb910DAOMessage  
	{
		private ISessionFactory factory;
		private ISession session;
		public BAP_Role_Data_Zb910DAOMessage()
		{
			factory =  DataSource.GetSessionFactory();
		}

		public IList GetBAP_Role_Data_Zb910()
		{
            // Reads ZB910 rather than the link table, and each list item is a DataRow holding
            // DmCpt and then Dmcod.
            DataTable dt = DataSource.ExecuteQuery("select ZB910.DmCpt,ZB910.Dmcod from ZB910  ");
            int total = dt.Rows.Count;
           
            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
		}

        public IList GetGBSF(string idArray)
        {
            DataTable dt = DataSource.ExecuteQuery("select ZB910.DmCpt from ZB910  where Dmcod in (" + QuoteIdList(idArray) + ")");
            int total = dt.Rows.Count;
           
            IList IRecords = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                IRecords.Add(dt.Rows[i]);
            }
            return IRecords;
        }

        /// <summary>
        /// Splits on commas and trims each part. It then unwraps one pair of surrounding quotes and
        /// collapses the doubled quotes inside before escaping and quoting again, so a, 'b''c'
        /// becomes 'a','b''c'. A null idArray makes Split throw, and an empty one yields ''.
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] parts = idArray.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i].Trim();
                if (p.Length >= 2 && p.StartsWith("'") && p.EndsWith("'"))
                {
                    p = p.Substring(1, p.Length - 2).Replace("''", "'");
                }
                parts[i] = "'" + p.Replace("'", "''") + "'";
            }
            return string.Join(",", parts);
        }

		//
		// 获取表中所有数据，并返回表结构的DataTable
		//
		public DataTable GetBAP_Role_Data_Zb910Table()
		{	
			// Unlike the lookups above, this reads the link table itself, with all of its columns.
			return DataSource.ExecuteQuery("SELECT * FROM BAP_Role_Data_Zb910");
		}
		
		public BAP_Role_Data_Zb910 Update(BAP_Role_Data_Zb910 table,string id)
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

        public BAP_Role_Data_Zb910 Save(BAP_Role_Data_Zb910 table)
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
