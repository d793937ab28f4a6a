/*
 * Reads and writes Z_NodeTree records through NHibernate sessions, and reads the same table
 * through DataSource as raw DataRow lists for tables and paging. The session field is shared by
 * every method and holds whichever session the latest call opened. Each call opens it and closes
 * it before returning, and the write methods also close it in finally when a step throws. Caller
 * text that reaches a query string goes through CheckOrderBy for sorting, GuidList for bulk ids
 * and SqlEscape for single ids.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Data.SqlClient;
using NHibernate;
using System.Text.RegularExpressions;

namespace SolraDex.GBXXGL.Data
{
    public class Z_NodeTreeDAO
    {

        private ISessionFactory factory;
        private ISession session;

        public Z_NodeTreeDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only a comma-separated list of column names made of word characters, dots and
        /// square brackets, each optionally followed by asc or desc in any case. With withKeyword
        /// true the text must also begin with "order by". "Name desc, FullName" passes, while
        /// "Name; x", empty text or null throw ArgumentException.
        /// </summary>
        private static string CheckOrderBy(string orderby, bool withKeyword)
        {
            string item = @"[\w\.\[\]]+(\s+(asc|desc))?";
            string pattern = @"^\s*" + (withKeyword ? @"order\s+by\s+" : "") + item + @"(\s*,\s*" + item + @")*\s*$";
            if (orderby == null || !Regex.IsMatch(orderby, pattern, RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            return orderby;
        }

        /// <summary>
        /// Each comma-separated piece is trimmed of spaces and single quotes, parsed as a Guid and
        /// written back quoted in its hyphenated form. Any piece that is not a Guid makes the
        /// constructor throw FormatException before a query runs, and so does the single empty
        /// piece left by a null or empty argument.
        /// </summary>
        private static string GuidList(string idArray)
        {
            string[] ids = (idArray == null ? "" : idArray).Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                string id = ids[i].Trim().Trim('\'');
                ids[i] = "'" + new System.Guid(id).ToString() + "'";
            }
            return string.Join(",", ids);
        }

        public IList GetZ_NodeTree()
        {
            session = factory.OpenSession();
            IList list = session.Find("from Z_NodeTree");
            session.Close();
            return list;
        }

        public DataTable  GetZ_NodeTreeTable() 
        {
            return DataSource.ExecuteQuery("SELECT * FROM Z_NodeTree");
        }

        public IList GetPage()
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Z_NodeTree");
            int total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(total);           
            for (int i=0; i < total ; i ++)
            {                
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        //获取指定数据的标识
        public Z_NodeTree GetGuid()
        {
            // The where 1 = 1 clause filters nothing, so this gives the first entity the query
            // returns, or null on an empty table.
            session = factory.OpenSession();
            IList list = session.Find("from Z_NodeTree where 1 = 1");
            session.Close();
            if (list.Count > 0)
            { return list[0] as Z_NodeTree; }
            return null;
        }

        public IList GetPageZ_NodeTreeSort(int pageno, int pagesize, ref int total,string orderby)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Z_NodeTree order by " + CheckOrderBy(orderby, false));
            total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);
            // pageno is zero-based. With pagesize 10 and 25 rows, pageno 2 copies rows 20 to 24
            // and pageno 3 copies none, while total always receives the full row count.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public Z_NodeTree GetZ_NodeTree(string id)
        {
              // A null id throws ArgumentNullException and a malformed one throws FormatException,
              // before any session is opened.
              return GetZ_NodeTree(new Guid(id));
        }

        public Z_NodeTree GetZ_NodeTree(System.Guid id)
        {
            session = factory.OpenSession();
            IList list = session.Find("from Z_NodeTree d where d.NodeID='"+ id.ToString() +"'");
            session.Close();
            if(list.Count>0)
            {
                return (Z_NodeTree)list[0];
            }
            return null;
        }

        public Z_NodeTree Update(Z_NodeTree table, System.Guid id)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // The identifier is passed explicitly, so the row written is the one keyed by id,
                // whatever NodeID the object itself holds.
                session.Update(table, id);
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
            return table;
        }

        public Z_NodeTree Update(Z_NodeTree table, string id)
        {
            return Update(table, new System.Guid(id));
        }

        public void Delete(string id)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // Unlike the Guid overloads, this id is not parsed; its quotes are only doubled.
                // Every entity the query finds is deleted, so an id that matches no row deletes
                // nothing.
                session.Delete("from Z_NodeTree where NodeID ='"+SqlEscape(id)+"'");
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
        }

        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                session.Delete("from Z_NodeTree where NodeID in (" + GuidList(idArray) + ")");
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
        }

        public IList GetZ_NodeTreeSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            // A null or empty orderby falls back to the unsorted query. Any other text must start
            // with "order by", or CheckOrderBy throws.
            if ((orderby == null ? "" : orderby) != "")
                list = session.Find("from Z_NodeTree " + CheckOrderBy(orderby, true));
            else
                list = session.Find("from Z_NodeTree");
            session.Close();
            return list;
        }

        public Z_NodeTree Save(Z_NodeTree table)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // The identifier returned by Save is discarded; callers get back the same instance
                // they passed.
                session.Save(table);
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
            return table;
        }
    }
}
