/*
 * Reads and writes BAP_QUERY_DISPLAY_TEMPLATE rows through NHibernate HQL for mapped objects and
 * through DataSource SQL for DataTables. Each call opens its own session into the shared field and
 * closes it, and writes run in a single transaction. Besides CRUD and in-memory paging, the class
 * answers cross-table questions: which query templates belong to a group with their default
 * display template, the leading character of a query template's MainField, and the group a display
 * template belongs to. The two static helpers use DataSource directly and need no instance.
 */
using System;
using System.Collections;
using System.Data;
using NHibernate;

namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// DAO class for the table [BAP_QUERY_DISPLAY_TEMPLATE]
	/// </summary>
	public class BAP_QUERY_DISPLAY_TEMPLATEDAO
	{
            private ISessionFactory factory;
            private ISession session;
		public BAP_QUERY_DISPLAY_TEMPLATEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

        /// <summary>
        /// Doubles single quotes so text stays inside a quoted literal; null becomes empty.
        /// </summary>
        private static string EscapeQuote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Parses each comma-separated part as a Guid, after trimming it and stripping single
        /// quotes, then re-quotes it, so the IN list holds only canonical Guid strings. A bad or
        /// empty part throws FormatException.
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

		/// Get a collection of BAP_QUERY_DISPLAY_TEMPLATE objects

		/// </summary>

		/// <returns></returns>

		public IList GetBAP_QUERY_DISPLAY_TEMPLATE()
		{
            session = factory.OpenSession();
                IList li = session.Find("from BAP_QUERY_DISPLAY_TEMPLATE");
                session.Close();
                return li;
		}

        /// <summary>
        /// 得到BAP_QUERY_DISPLAY_TEMPLATE表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetBAP_QUERY_DISPLAY_TEMPLATETable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_TEMPLATE");
        }


        /// <summary>
        /// 分页得到BAP_QUERY_DISPLAY_TEMPLATE表
        /// </summary>
        /// <param name="pageno">页索引</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">返回总数</param>
        /// <returns></returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Pages in memory over the full table. pageno is zero-based, so pageno 1 with pagesize
            // 20 returns rows 20 to 39, or fewer when total is smaller.
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_TEMPLATE");
            total = dt.Rows.Count;

            IList tableCollection = new ArrayList(pagesize);
            for (int n = pageno * pagesize; n < pageno * pagesize + pagesize && n < total; n++)
            {
                tableCollection.Add(dt.Rows[n]);
            }
            return tableCollection;
        }

        /// <summary>
        /// 分页得到BAP_QUERY_DISPLAY_TEMPLATE表(排序)
        /// </summary>
        /// <param name="pageno">页索引</param>
        /// <param name="pagesize">页大小</param>
        /// <param name="total">返回总数</param>
        /// <param name="orderby">排序字段</param>
        /// <returns></returns>

        public IList GetPageBAP_QUERY_DISPLAY_TEMPLATESort(int pageno, int pagesize, ref int total, string orderby)
        {
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_TEMPLATE");
            if ((orderby ?? "") != "")
            {
                // This is a DataView sort expression. ToTable copies the rows in sorted order, so
                // the index loop below reads them sorted.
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


        public System.Data.DataTable GetPageBAP_QUERY_DISPLAY_TEMPLATETable_by_GroupId(string GroupId)
        {
            // Picks the query templates linked to the group through BAP_Query_Template_Group_R. It
            // keeps only relation rows with isdefault = 1 and only templates that have an
            // s_scheme_resource row whose VALUE1 is the template id as text, then groups per
            // template. Taking max over the id converted to nvarchar yields exactly one display
            // template id per query template, chosen by string order when several are default.
            // Rows come back ordered by the template's Pindex.
            System.Data.DataTable dt = DataSource.ExecuteQuery("select BAP_QUERY_TEMPLATE_RELATION.templateid,   max(convert(nvarchar(50),displaytemplateid)) as displaytemplateid,   BAP_QUERY_TEMPLATE.templatename,BAP_QUERY_TEMPLATE.groupid  from BAP_Query_Template_Group_R,BAP_QUERY_TEMPLATE_RELATION,BAP_QUERY_TEMPLATE ,s_scheme_resource  where BAP_QUERY_TEMPLATE.templateid=BAP_Query_Template_Group_R.querytemplateid   and BAP_Query_Template_Group_R.groupid='" + EscapeQuote(GroupId) + "'   and BAP_QUERY_TEMPLATE_RELATION.templateid=BAP_QUERY_TEMPLATE.templateid and isdefault = 1 AND s_scheme_resource.VALUE1 = CONVERT(NVARCHAR(50), BAP_QUERY_TEMPLATE.templateid)  group by BAP_QUERY_TEMPLATE_RELATION.templateid, BAP_QUERY_TEMPLATE.templatename , BAP_QUERY_TEMPLATE.Pindex,BAP_QUERY_TEMPLATE.groupid  order by BAP_QUERY_TEMPLATE.Pindex asc");
            return dt;
        }

		/// <summary>

		/// Get a BAP_QUERY_DISPLAY_TEMPLATE object by key

		/// </summary>

		public BAP_QUERY_DISPLAY_TEMPLATE GetBAP_QUERY_DISPLAY_TEMPLATE(string id)
		{
			return GetBAP_QUERY_DISPLAY_TEMPLATE(new Guid(id));
		}

		/// <summary>

		/// Get a BAP_QUERY_DISPLAY_TEMPLATE object by key

		/// </summary>

		public BAP_QUERY_DISPLAY_TEMPLATE GetBAP_QUERY_DISPLAY_TEMPLATE(Guid id)
		{
            session = factory.OpenSession();
                // Returns the first match or null; the Guid string needs no escaping.
                IList li = session.Find("from BAP_QUERY_DISPLAY_TEMPLATE d where d.DisplayTemplateID='" + id.ToString() + "'");
                session.Close();
                if (li.Count > 0)
                    return (BAP_QUERY_DISPLAY_TEMPLATE)li[0];
                else
                    return null;
		}

		/// <summary>

		/// Update an existing BAP_QUERY_DISPLAY_TEMPLATE object

		/// </summary>

		/// <param name="table">object to be updated</param>

		public BAP_QUERY_DISPLAY_TEMPLATE Update(BAP_QUERY_DISPLAY_TEMPLATE table,Guid id)
		{
			session = null;
			ITransaction trans = null;
            
            
			try 
			{    
				session = factory.OpenSession(); 
				trans = session.BeginTransaction();                 
                
                // Applies the state of table to the row with the given id, and the caller gets the
                // same instance back.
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

		public BAP_QUERY_DISPLAY_TEMPLATE Update(BAP_QUERY_DISPLAY_TEMPLATE table,string id)
		{
            return Update(table,new Guid(id));
		}
		/// <summary>/// 

		/// Deletes a BAP_QUERY_DISPLAY_TEMPLATE object

		/// </summary>
        public void Delete(string id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                
                // Deletes every matching entity, so an unknown id deletes nothing.
                session.Delete("from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID ='"+ EscapeQuote(id) +"'");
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
        public IList GetArray(string idArray)
        {
            session = factory.OpenSession();
            // Loads every template whose id is in the list; a malformed id throws FormatException
            // from GuidList.
            IList li = session.Find("from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID in(" + GuidList(idArray) + ")");
            session.Close();
            return li;
        }
		/// <summary>/// 

		/// Deletes a BAP_QUERY_DISPLAY_TEMPLATE object

		/// </summary>
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                session.Delete("from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID in (" + GuidList(idArray) +")");                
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
		public IList GetBAP_QUERY_DISPLAY_TEMPLATESort(string orderby)
		{
            // Accepts only word characters, whitespace, commas and dots. orderby is a full clause
            // appended after the entity name, and null or empty loads everything unsorted.
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            session = factory.OpenSession();
                IList li;
                
                if( (orderby??"") != "" )
                    li = session.Find("from BAP_QUERY_DISPLAY_TEMPLATE " + orderby);
                else
                    li = session.Find("from BAP_QUERY_DISPLAY_TEMPLATE");
                session.Close();
                return li;
						
		}


        public static string getTypeOfData(string id)
        {
            // Reads BAP_QUERY_TEMPLATE rather than the display table, and returns the first
            // character of that template's MainField upper-cased.
            string dw = DataSource.ExecuteScalar("select SUBSTRING (MainField,1,1)  from BAP_QUERY_TEMPLATE where TemplateID ='" + EscapeQuote(id) + "'").ToString();
            return dw.ToUpper();
        }

        public static string getGroupOfQUERY_DISPLAY_TEMPLATE(string id)
        {
            // Looks up the group of a display template in BAP_Query_Display_Template_Group_R and
            // upper-cases it, so a Guid group id comes back in upper-case hex.
            string dw = DataSource.ExecuteScalar("select GroupID  from BAP_Query_Display_Template_Group_R where DisplayTemplateID ='" + EscapeQuote(id) + "'").ToString();
            return dw.ToUpper();
        }

		/// <summary>

		/// Save a new BAP_QUERY_DISPLAY_TEMPLATE object

		/// </summary>

		/// <param name="table">object to be saved</param>

		public BAP_QUERY_DISPLAY_TEMPLATE Save(BAP_QUERY_DISPLAY_TEMPLATE table)
		{
			session = null;
			ITransaction trans = null;
            
            
			try 
			{    
				session = factory.OpenSession();                
				trans = session.BeginTransaction();                 
                
                // The same instance is returned after the commit.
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
