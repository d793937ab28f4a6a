/*
 * Reads and writes display-column rows of BAP_QUERY_DISPLAY_COLUMNS in two ways: NHibernate HQL
 * queries that return mapped BAP_QUERY_DISPLAY_COLUMNS objects, and raw SQL through DataSource
 * that returns DataTables or lists of DataRows. Every query method opens a fresh session into the
 * shared session field and closes it before returning, so no session carries over between calls.
 * Writes wrap their single operation in a transaction and close the session in finally. Caller
 * text goes through EscapeQuote and id lists go through GuidList before being concatenated into a
 * query. Column lists for a display template come back ordered by PIndex.
 */
using System;
using System.Collections;
using System.Data;
using NHibernate;
namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// DAO class for the table [BAP_QUERY_DISPLAY_COLUMNS]
	/// </summary>
	public class BAP_QUERY_DISPLAY_COLUMNSDAO
	{
            /// <summary>
            /// Taken once from DataSource in the constructor and reused to open one session per
            /// call.
            /// </summary>
            private ISessionFactory factory;
            /// <summary>
            /// Reassigned by every method, so it only holds the session of the call in progress.
            /// </summary>
            private ISession session;
		public BAP_QUERY_DISPLAY_COLUMNSDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted literal, e.g. a'b becomes
        /// a''b; null becomes the empty string.
        /// </summary>
        private static string EscapeQuote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated id list into a quoted, comma-separated list for an IN clause.
        /// Each part is trimmed, stripped of surrounding single quotes and parsed as a Guid, then
        /// re-quoted in its canonical lower-case form. A malformed part throws FormatException
        /// before the query is built, and so does an empty input, which splits into one empty part.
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

		/// Get a collection of BAP_QUERY_DISPLAY_COLUMNS objects

		/// </summary>

		/// <returns></returns>

		public IList GetBAP_QUERY_DISPLAY_COLUMNS()
		{
            session = factory.OpenSession();
                IList li = session.Find("from BAP_QUERY_DISPLAY_COLUMNS");
                session.Close();
                return li;
		}
        public IList GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(string DisplayTemplateId)
        {
            session = factory.OpenSession();
            // Calling ToString on the id means a null id throws NullReferenceException here. When
            // nothing matches the method returns null rather than an empty list, so callers must
            // check for null.
            IList li = session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.DisplayTemplateId='" + EscapeQuote(DisplayTemplateId.ToString()) + "' order by PIndex ");
            session.Close(); 
            if (li.Count > 0)
                return li;
            else
                return null;
        }

        public IList GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(string DisplayTemplateId, bool hasColumnName)
        {
            session = factory.OpenSession();
            IList li;
            if (hasColumnName)
            {
                // Under SQL null rules a NULL ColumnName satisfies neither this comparison nor the
                // one in the else branch, whereas the DataTable overload below folds NULL into
                // empty with isnull.
                li = session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.DisplayTemplateId='" + EscapeQuote(DisplayTemplateId.ToString()) + "' and d.ColumnName<>'' order by PIndex ");
            }
            else
            {
                li = session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.DisplayTemplateId='" + EscapeQuote(DisplayTemplateId.ToString()) + "' and d.ColumnName='' order by PIndex ");
            }
            session.Close();
            if (li.Count > 0)
                return li;
            else
                return null;
        }
        public IList GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(string DisplayTemplateId,int visible)
        {
            session = factory.OpenSession();
            IList li;
            string sql = "";
            // Only 0 and 1 add a visibility filter; any other value, e.g. 2 or -1, leaves sql
            // empty and returns every column of the template.
            if (visible == 0)
            {
                sql = " and IsVisible=0";
            }
            else if (visible == 1)
            {
                sql = " and IsVisible=1";
            }
            // Unlike the other overloads the id is not passed through ToString, so a null id
            // becomes '' and matches rows with an empty DisplayTemplateId.
            li = session.Find("FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='" + EscapeQuote(DisplayTemplateId) + "' "+sql+" order by PIndex");
            session.Close();
            if (li.Count > 0)
                return li;
            else
                return null;
        }

        /// <summary>
        /// 得到BAP_QUERY_DISPLAY_COLUMNS表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(string DisplayTemplateId)
        {
            return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='" + EscapeQuote(DisplayTemplateId) + "' order by PIndex");
        }

        public System.Data.DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(string DisplayTemplateId, bool hasColumnName)
        {
            if (hasColumnName)
            {
                return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='" + EscapeQuote(DisplayTemplateId) + "' and isnull(columnname,'')<>'' order by PIndex");
            }
            else
            {
                return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='" + EscapeQuote(DisplayTemplateId) + "' and isnull(columnname,'') = '' order by PIndex");
            }
        }
        public System.Data.DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable_by_Filter(string DisplayTemplateId)
        {
            // Keeps only columns with a non-empty name, counting NULL as empty, whose isFilter
            // equals '1'.
            return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='" + EscapeQuote(DisplayTemplateId) + "' and isnull(columnname,'')<>'' and (isFilter='1') order by PIndex");
        }

        /// <summary>
        /// 得到BAP_QUERY_DISPLAY_COLUMNS表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS");
        }

        /// <summary>
        /// 分页得到BAP_QUERY_DISPLAY_COLUMNS表
        /// </summary>
        /// <param name="pageno">页索引</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">返回总数</param>
        /// <returns></returns>
		public IList GetPage(int pageno, int pagesize,ref int total)
		{
            // Loads the whole table and pages in memory. pageno is zero-based: with pageno 2,
            // pagesize 10 and 25 rows, n runs from 20 to 24, so five rows come back and total is
            // set to 25.
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS");
            total = dt.Rows.Count;

            // pagesize is only the initial capacity here, and a negative value makes the ArrayList
            // constructor throw.
            IList tableCollection = new ArrayList(pagesize);
            // A page past the end yields an empty list because n already starts at or above total.
            for (int n = pageno * pagesize; n < pageno * pagesize + pagesize && n < total; n++)
            {
                tableCollection.Add(dt.Rows[n]);
            }
            return tableCollection;
		}

        /// <summary>
        /// 分页得到BAP_QUERY_DISPLAY_COLUMNS表(排序)
        /// </summary>
        /// <param name="pageno">页索引</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">返回总数</param>
        /// <param name="orderby">排序字段</param>
        /// <returns></returns>

        public IList GetPageBAP_QUERY_DISPLAY_COLUMNSSort(int pageno, int pagesize, ref int total, string orderby)
        {
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS");
            if ((orderby ?? "") != "")
            {
                // orderby is a DataView sort expression such as "PIndex DESC". ToTable copies the
                // rows in that order, so indexing dt.Rows below follows the sort.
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

		/// Get a BAP_QUERY_DISPLAY_COLUMNS object by key

		/// </summary>

		public BAP_QUERY_DISPLAY_COLUMNS GetBAP_QUERY_DISPLAY_COLUMNS(string id)
		{
			// A string that is not a Guid throws FormatException from the Guid constructor.
			return GetBAP_QUERY_DISPLAY_COLUMNS(new Guid(id));
		}

		/// <summary>

		/// Get a BAP_QUERY_DISPLAY_COLUMNS object by key

		/// </summary>

		public BAP_QUERY_DISPLAY_COLUMNS GetBAP_QUERY_DISPLAY_COLUMNS(Guid id)
		{
            session = factory.OpenSession();
                // The Guid's canonical string needs no escaping. Only the first match is returned,
                // or null when there is none.
                IList li = session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.ColumnId='" + id.ToString() + "'");
                session.Close();
                if (li.Count > 0)
                    return (BAP_QUERY_DISPLAY_COLUMNS)li[0];
                else
                    return null;
		}

		/// <summary>

		/// Update an existing BAP_QUERY_DISPLAY_COLUMNS object

		/// </summary>

		/// <param name="table">object to be updated</param>

		public BAP_QUERY_DISPLAY_COLUMNS Update(BAP_QUERY_DISPLAY_COLUMNS table,Guid id)
		{
			session = null;
			ITransaction trans = null;
            
            
			try 
			{    
				session = factory.OpenSession(); 
				trans = session.BeginTransaction();                 
                
                // Applies the state of table to the stored row identified by id; the same instance
                // is returned to the caller.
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
				// Closes the session when an exception skipped the Close inside the try block.
				if (session != null && session.IsOpen)
					session.Close();
			}         
            return table;
		}

		public BAP_QUERY_DISPLAY_COLUMNS Update(BAP_QUERY_DISPLAY_COLUMNS table,string id)
		{
            return Update(table,new Guid(id));
		}
		/// <summary>/// 

		/// Deletes a BAP_QUERY_DISPLAY_COLUMNS object

		/// </summary>
        public void Delete(string id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                
                // Deletes every entity the query matches, so an id with no row deletes nothing.
                session.Delete("from BAP_QUERY_DISPLAY_COLUMNS where ColumnId ='"+ EscapeQuote(id) +"'");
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

		/// Deletes a BAP_QUERY_DISPLAY_COLUMNS object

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
                // opens and the finally block still closes it.
                session.Delete("from BAP_QUERY_DISPLAY_COLUMNS where ColumnId in (" + GuidList(idArray) +")");                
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
		public IList GetBAP_QUERY_DISPLAY_COLUMNSSort(string orderby)
		{
            // Only word characters, whitespace, commas and dots pass. orderby must therefore be a
            // whole clause such as "order by PIndex desc", appended after the entity name. Null or
            // empty passes the check and loads all rows unsorted.
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            session = factory.OpenSession();
                IList li;
                
                if( (orderby??"") != "" )
                    li = session.Find("from BAP_QUERY_DISPLAY_COLUMNS " + orderby);
                else
                    li = session.Find("from BAP_QUERY_DISPLAY_COLUMNS");
                session.Close();
                return li;
						
		}


		/// <summary>

		/// Save a new BAP_QUERY_DISPLAY_COLUMNS object

		/// </summary>

		/// <param name="table">object to be saved</param>

		public BAP_QUERY_DISPLAY_COLUMNS Save(BAP_QUERY_DISPLAY_COLUMNS table)
		{
			session = null;
			ITransaction trans = null;
            
            
			try 
			{    
				session = factory.OpenSession();                
				trans = session.BeginTransaction();                 
                
                // The object passed in is the one returned after the commit.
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
				if (session != null && session.IsOpen)
					session.Close();
			}         
            return table;
			
		}



	}
}
