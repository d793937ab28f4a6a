/*
 * Reads and writes BAP_QUERY_PARAMETER rows through NHibernate for mapped objects and through
 * DataSource SQL for DataTables. It also answers questions keyed by the owning query template:
 * whether the template has parameters, what its parameter list is, and how to delete all of them.
 * Every call opens its own session into the shared session field and closes it before returning.
 * Writes run one operation inside a transaction, with the session closed in finally. The class
 * also reads BAP_QUERY_TEMPLATE to feed lookups: a single id check and key/value lists for
 * choosing a template.
 */
using System;
using System.Collections;
using NHibernate;
using System.Data;
namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// DAO class for the table [BAP_QUERY_PARAMETER]
	/// </summary>
	public class BAP_QUERY_PARAMETERDAO
	{
            /// <summary>
            /// Obtained once from DataSource and used to open one session per call.
            /// </summary>
            private ISessionFactory factory;
            /// <summary>
            /// Overwritten by each method with the session of the current call.
            /// </summary>
            private ISession session;
		public BAP_QUERY_PARAMETERDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

        /// <summary>
        /// Doubles single quotes so text stays inside a quoted literal, e.g. a'b becomes a''b; null
        /// becomes empty.
        /// </summary>
        private static string EscapeQuote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Builds an IN list. Each comma-separated part is trimmed, stripped of single quotes,
        /// parsed as a Guid and re-quoted in canonical form. A malformed or empty part throws
        /// FormatException.
        /// </summary>
        private static string GuidList(string idArray)
        {
            string[] parts = (idArray ?? "").Split(',');
            string[] ids = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                ids[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
            }
            return string.Join(",", ids);
        }

		/// <summary>

		/// Get a collection of BAP_QUERY_PARAMETER objects

		/// </summary>

		/// <returns></returns>

		public IList GetBAP_QUERY_PARAMETER()
		{
            session = factory.OpenSession();
                IList li = session.Find("from BAP_QUERY_PARAMETER");
                session.Close();
                return li;
		}

        /// <summary>
        /// 得到BAP_QUERY_PARAMETER表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetBAP_QUERY_PARAMETERTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER");
        }


        /// <summary>
        /// 分页得到BAP_QUERY_PARAMETER表
        /// </summary>
        /// <param name="pageno">页索引</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">返回总数</param>
        /// <returns></returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Pages in memory. pageno is zero-based, e.g. pageno 0 and pagesize 15 over 40 rows
            // returns rows 0 to 14 and sets total to 40.
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER");
            total = dt.Rows.Count;

            IList tableCollection = new ArrayList(pagesize);
            for (int n = pageno * pagesize; n < pageno * pagesize + pagesize && n < total; n++)
            {
                tableCollection.Add(dt.Rows[n]);
            }
            return tableCollection;
        }

        /// <summary>
        /// 分页得到BAP_QUERY_PARAMETER表(排序)
        /// </summary>
        /// <param name="pageno">页索引</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">返回总数</param>
        /// <param name="orderby">排序字段</param>
        /// <returns></returns>

        public IList GetPageBAP_QUERY_PARAMETERSort(int pageno, int pagesize, ref int total, string orderby)
        {
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER");
            if ((orderby ?? "") != "")
            {
                // Sorting through DefaultView and copying with ToTable makes dt.Rows follow the
                // requested order.
                dt.DefaultView.Sort = orderby;
                dt = dt.DefaultView.ToTable();
            }
            total = dt.Rows.Count;

            IList tableCollection = new ArrayList(pagesize);
            for (int n = pageno * pagesize; n < pageno * pagesize + pagesize && n < total; n++)
            {
                tableCollection.Add(dt.Rows[n]);
            }
            return tableCollection;
        }

		/// <summary>

		/// Get a BAP_QUERY_PARAMETER object by key

		/// </summary>

		public BAP_QUERY_PARAMETER GetBAP_QUERY_PARAMETER(string id)
		{
			return GetBAP_QUERY_PARAMETER(new Guid(id));
		}

		/// <summary>

		/// Get a BAP_QUERY_PARAMETER object by key

		/// </summary>

		public BAP_QUERY_PARAMETER GetBAP_QUERY_PARAMETER(Guid id)
		{
            session = factory.OpenSession();
                // Returns the first match, or null when there is none.
                IList li = session.Find("from BAP_QUERY_PARAMETER d where d.ParaID='" + id.ToString() + "'");
                session.Close();
                if (li.Count > 0)
                    return (BAP_QUERY_PARAMETER)li[0];
                else
                    return null;
		}
        public bool HasParam_by_TemplateID(string tempid)
        {
            session = factory.OpenSession();
            // Loads every matching parameter only to test the count, and returns true when at
            // least one references the template.
            IList li = session.Find("from BAP_QUERY_PARAMETER d where d.TemplateID='" + EscapeQuote(tempid) + "'");
            session.Close();
            if (li.Count>0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get BAP_QUERY_PARAMETER objects by TemplateID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IList GetBAP_QUERY_PARAMETER_by_TemplateID(string id)
        {
            // A malformed id throws FormatException before any session opens.
            return GetBAP_QUERY_PARAMETER_by_TemplateID(new Guid(id));
        }

        /// <summary>
        /// Get BAP_QUERY_PARAMETER objects by TemplateID
        /// </summary>
        /// <param name="TemplateID"></param>
        /// <returns></returns>
        public IList GetBAP_QUERY_PARAMETER_by_TemplateID(Guid TemplateID)
        { 
            session = factory.OpenSession();
                IList li = session.Find("from BAP_QUERY_PARAMETER d where d.TemplateID='" + TemplateID.ToString() + "'");
                session.Close();
                // Returns null rather than an empty list when the template has no parameters, so
                // callers must check for null.
                if (li.Count > 0) return li;
                else 
                    return null;
        }
        /// <summary>
        /// 得到BAP_QUERY_PARAMETER表by TemplateID
        /// </summary>
        /// <param name="TemplateID"></param>
        /// <returns></returns>
        public System.Data.DataTable GetBAP_QUERY_PARAMETERTable_by_TemplateID(string TemplateID)
        {
            // Unlike the Guid overloads this one takes raw text, escapes it and returns all
            // columns.
            return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER where TemplateID ='" + EscapeQuote(TemplateID) + "'");
        }

		/// <summary>

		/// Update an existing BAP_QUERY_PARAMETER object

		/// </summary>

		/// <param name="table">object to be updated</param>

		public BAP_QUERY_PARAMETER Update(BAP_QUERY_PARAMETER table,Guid id)
		{
			session = null;
			ITransaction trans = null;          
            
			try 
			{    
				session = factory.OpenSession(); 
				trans = session.BeginTransaction();                 
                
                // Applies the state of table to the row with that id, and the same instance is
                // returned.
                session.Update(table,id);
				trans.Commit();
                session.Close();
			}
			catch(Exception e) 
			{
				throw e;
			}
			finally 
			{
				if (session != null && session.IsOpen)
					session.Close();
			}         
            return table;
		}

		public BAP_QUERY_PARAMETER Update(BAP_QUERY_PARAMETER table,string id)
		{
            return Update(table,new Guid(id));
		}


        public string GetTemplateIDName(string id)
        {
            // Null or empty returns "" without querying. Otherwise the template's own TemplateID
            // is read back, and prefixing "" turns the scalar into a string, with null becoming
            // empty.
            if ((id ?? "") == "")
                return "";
            else

                return "" + DataSource.ExecuteScalar("Select TemplateID from BAP_QUERY_TEMPLATE Where TemplateID='" + EscapeQuote(id) + "'");
        }

        //外键键值对
        public object[] GetFkTemplateIDPair()
        {
            // Both selected columns are TemplateID, so the key list and the display list hold the
            // same values.
            string sql = "Select TemplateID,TemplateID from BAP_QUERY_TEMPLATE";
            DataTable dt = DataSource.ExecuteQuery(sql);

            IList ls = new ArrayList();
            IList lsv = new ArrayList();
            foreach (DataRow dr in dt.Rows)
            {
                ls.Add(dr[0]);
                lsv.Add(dr[1]);
            }
            // Returns two parallel lists, keys first and display values second, in the query's row
            // order.
            return new object[] { ls, lsv };
        }
            
        /// <summary>

		/// Deletes a BAP_QUERY_PARAMETER object

		/// </summary>
        public void Delete(string id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                
                // Deletes every parameter with that ParaID, so an unknown id deletes nothing.
                session.Delete("from BAP_QUERY_PARAMETER where ParaID ='"+ EscapeQuote(id) +"'");
                trans.Commit();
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

        public void DeletebyTempId(string id)
        {
            // The string form throws FormatException on a malformed id before opening a session.
            DeletebyTempId(new Guid(id));
        }

        public void DeletebyTempId(Guid id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // Removes all parameters of the template in one transaction; the Guid's string
                // needs no escaping.
                session.Delete("from BAP_QUERY_PARAMETER where TemplateID ='" + id + "'");
                trans.Commit();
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

		/// <summary>/// 

		/// Deletes a BAP_QUERY_PARAMETER object

		/// </summary>
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // GuidList is evaluated inside the try, so a malformed id throws after the session
                // opens and finally still closes it.
                session.Delete("from BAP_QUERY_PARAMETER where ParaID in (" + GuidList(idArray) +")");                
                trans.Commit();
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

        /// <summary>/// 

		/// Get a IList ordered by the given clause

		/// </summary>
		public IList GetBAP_QUERY_PARAMETERSort(string orderby)
		{
            // Only word characters, whitespace, commas and dots are allowed. orderby is a whole
            // clause appended after the entity name, and null or empty loads all rows.
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            session = factory.OpenSession();
                IList li;
                
                if( (orderby??"") != "" )
                    li = session.Find("from BAP_QUERY_PARAMETER " + orderby);
                else
                    li = session.Find("from BAP_QUERY_PARAMETER");
                session.Close();
                return li;
						
		}


		/// <summary>

		/// Save a new BAP_QUERY_PARAMETER object

		/// </summary>

		/// <param name="table">object to be saved</param>

		public BAP_QUERY_PARAMETER Save(BAP_QUERY_PARAMETER table)
		{
			session = null;
			ITransaction trans = null;
            
            
			try 
			{    
				session = factory.OpenSession();                
				trans = session.BeginTransaction();                 
                
                session.Save(table);
				trans.Commit();
                session.Close();
			}
			catch(Exception e) 
			{
				throw e;
			}
			finally 
			{
				// Closes the session when an exception skipped the Close inside the try block.
				if (session != null && session.IsOpen)
					session.Close();
			}         
            return table;
			
		}



	}
}
