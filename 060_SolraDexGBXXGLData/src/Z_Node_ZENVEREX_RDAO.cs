/*
 * Entity reads and writes go through NHibernate sessions, while the table and paging methods read
 * raw DataRow lists through DataSource. The session field is shared by all methods and holds only
 * the session of the latest call. Each call opens it and closes it before returning, and the write
 * methods also close it in finally when a step throws. Caller-supplied sort text passes
 * CheckOrderBy, and bulk ids pass GuidList, before either is joined into query text.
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
    /// <summary>
    /// Same access pattern as the node tree DAO, applied to Z_Node_ZENVEREX_R and keyed by NodeID.
    /// </summary>
    public class Z_Node_ZENVEREX_RDAO
    {

        private ISessionFactory factory;
        private ISession session;

        public Z_Node_ZENVEREX_RDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Only comma-separated column names made of word characters, dots and square brackets
        /// pass, each with an optional asc or desc in any case. withKeyword true also demands a
        /// leading "order by". "[Name] asc, p.FullName" passes; null, empty text or "Name --" throw
        /// ArgumentException.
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
        /// Each comma-separated piece loses surrounding spaces and single quotes, is parsed as a
        /// Guid and is written back quoted in hyphenated form, so " 'x' , y" yields "'x','y'" when
        /// x and y are Guids. Null or empty input leaves one empty piece, which the Guid
        /// constructor rejects with FormatException, as it does any non-Guid piece.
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

        public IList GetZ_Node_ZENVEREX_R()
        {
            session = factory.OpenSession();
            IList list = session.Find("from Z_Node_ZENVEREX_R");
            session.Close();
            return list;
        }

        public DataTable GetZ_Node_ZENVEREX_RTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Z_Node_ZENVEREX_R");
        }

        public IList GetPage()
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Z_Node_ZENVEREX_R");
            int total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(total);
            for (int i=0; i < total ; i ++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        //获取指定数据的标识
        public Z_Node_ZENVEREX_R GetGuid()
        {
            session = factory.OpenSession();
            // There is no real filter: the result is the first entity returned, or null on an
            // empty table.
            IList list = session.Find("from Z_Node_ZENVEREX_R where 1 = 1");
            session.Close();
            if (list.Count > 0)
            { return list[0] as Z_Node_ZENVEREX_R; }
            return null;
        }

        public IList GetPageZ_Node_ZENVEREX_RSort(int pageno, int pagesize, ref int total,string orderby)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Z_Node_ZENVEREX_R order by " + CheckOrderBy(orderby, false));
            total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);
            // Up to pagesize rows are copied starting at pageno*pagesize, bounded by the row
            // count. With pagesize 20 and 45 rows, pageno 2 gives rows 40 to 44, and total is set
            // to all 45.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public Z_Node_ZENVEREX_R GetZ_Node_ZENVEREX_R(string id)
        {
            // A null id throws ArgumentNullException and a malformed one throws FormatException,
            // before any session is opened.
            return GetZ_Node_ZENVEREX_R(new Guid(id));
        }

        public Z_Node_ZENVEREX_R GetZ_Node_ZENVEREX_R(System.Guid id)
        {
            session = factory.OpenSession();
            IList list = session.Find("from Z_Node_ZENVEREX_R d where d.NodeID='"+ id.ToString() +"'");
            session.Close();
            // No match yields null; several matches yield the first.
            if(list.Count>0)
            {
                return (Z_Node_ZENVEREX_R)list[0];
            }
            return null;
        }

        public Z_Node_ZENVEREX_R Update(Z_Node_ZENVEREX_R table, System.Guid id)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // The explicit id decides which row is written, independent of the NodeID the
                // object holds.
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

        public Z_Node_ZENVEREX_R Update(Z_Node_ZENVEREX_R table, string id)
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
                // The id is not parsed as a Guid here; its quotes are doubled. Every entity the
                // query matches is deleted, and none if the id matches no row.
                session.Delete("from Z_Node_ZENVEREX_R where NodeID ='"+SqlEscape(id)+"'");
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
                session.Delete("from Z_Node_ZENVEREX_R where NodeID in (" + GuidList(idArray) + ")");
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

        public IList GetZ_Node_ZENVEREX_RSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            // Null or empty orderby reads unsorted. Other text must begin with "order by", or
            // CheckOrderBy throws.
            if ((orderby == null ? "" : orderby) != "")
                list = session.Find("from Z_Node_ZENVEREX_R " + CheckOrderBy(orderby, true));
            else
                list = session.Find("from Z_Node_ZENVEREX_R");
            session.Close();
            return list;
        }

        public Z_Node_ZENVEREX_R Save(Z_Node_ZENVEREX_R table)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // The identifier Save returns is dropped; the same instance comes back to the
                // caller.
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
