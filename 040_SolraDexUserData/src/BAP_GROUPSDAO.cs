/*
 * Reads and writes BAP_GROUPS rows for the node id held in the web session. It mixes two paths:
 * HQL queries through an NHibernate session opened and closed inside each call, and raw SQL
 * through DataSource that returns DataTables or lists of DataRow. The constructor captures the
 * session factory and the session's NODE_ID once, and almost every list query filters on that
 * node. Static helpers quote strings, check order-by text against a pattern, and turn comma lists
 * into quoted GUIDs before the text goes into a query. Writes run in their own transaction and
 * close the session in finally, and Tree turns the flat node list into a parent-child hierarchy.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;

namespace SolraDex.User.Data
{
    public class BAP_GROUPSDAO
    {
        /// <summary>
        /// Obtained from DataSource in the constructor and reused by every HQL method of this
        /// instance.
        /// </summary>
        private ISessionFactory factory;
        /// <summary>
        /// Each method assigns a fresh session here and closes it before returning, so all calls on
        /// one instance share this single field.
        /// </summary>
        private ISession session;
        /// <summary>
        /// Node id copied from the web session at construction; later changes to Session["NODE_ID"]
        /// do not reach an existing instance.
        /// </summary>
        private string strCurNode = "";

        public BAP_GROUPSDAO()
        {
            factory = DataSource.GetSessionFactory();
            // Requires a current HttpContext whose session holds NODE_ID; if the value is missing,
            // ToString is called on null and throws NullReferenceException.
            strCurNode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
        }

        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted literal, and turns
            // null into an empty string; for example O'Neil becomes O''Neil.
            return (value ?? "").Replace("'", "''");
        }

        private static string CheckSort(string orderby, string prefix)
        {
            // Null or blank input is returned without a pattern check, as an empty string for null
            // or as the blank text itself.
            string s = orderby ?? "";
            // Accepts prefix followed by comma-separated names made of word characters and dots,
            // each with an optional asc or desc. With prefix "", "a.sequence desc, GroupName"
            // passes and "sequence(1)" throws ArgumentException.
            if (s.Trim() != "" && !Regex.IsMatch(s, @"^\s*" + prefix + @"[\w\.]+(\s+(asc|desc))?(\s*,\s*[\w\.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            return s;
        }

        private static string GuidList(string ids)
        {
            ArrayList parts = new ArrayList();
            // Each item is trimmed of spaces and single quotes and parsed by the Guid constructor.
            // A null input, an empty item or any non-GUID text throws FormatException before a
            // query is built.
            foreach (string part in (ids ?? "").Split(','))
                parts.Add("'" + new Guid(part.Trim().Trim('\'')) + "'");
            return string.Join(",", (string[])parts.ToArray(typeof(string)));
        }


        #region 返回集合

        /// <summary>
        /// Entities of the current node ordered by sequence; Tree builds on this list, so its order
        /// decides child order there.
        /// </summary>
        public IList GetBAP_GROUPS()
        {
            session = factory.OpenSession();
            IList result = session.Find("from BAP_GROUPS where NodeID = '" + strCurNode + "' order by sequence ");

            session.Close();

            return result;
        }


        public IList GetBAP_GROUPSRoot()
        {
            session = factory.OpenSession();
            // Returns only rows whose ParentID is the all-zero GUID, the same value that Tree
            // treats as Guid.Empty.
            IList result = session.Find("from BAP_GROUPS where ParentID='00000000-0000-0000-0000-000000000000' and NodeID = '" + strCurNode + "' order by sequence ");

            session.Close();

            return result;
        }

        public IList GetBAP_GROUPSSort(string orderby)
        {
            session = factory.OpenSession();

            IList result;
            // A non-empty orderby must begin with "order by", as in "order by sequence desc".
            // Anything else throws ArgumentException before the session runs a query.
            if ((orderby ?? "") != "")
                result = session.Find("from BAP_GROUPS where NodeID = '" + strCurNode + "' " + CheckSort(orderby, @"order\s+by\s+"));
            else
                result = session.Find("from BAP_GROUPS where NodeID = '" + strCurNode + "'");


            session.Close();

            return result;
        }

        public System.Data.DataTable GetBAP_GROUPSTable()
        {

            // GroupLevel is computed for each row by the database function dbo.GetBAP_Group_Level
            // from its GroupID.
            string strSql = "SELECT a.* ,dbo.GetBAP_Group_Level(a.GroupID) as GroupLevel FROM BAP_Groups as a where a.NodeID = '" + strCurNode + "' order by a.sequence";

            return DataSource.ExecuteQuery(strSql);
        }


        /// <summary>
        /// 获取主表某个外键下的子表数据
        /// </summary>
        /// <param name="ParentID">传递进来的子表外键在主表对应记录中的关键字库</param>
        /// <returns>数据表</returns>
        public System.Data.DataTable GetBAP_GroupsChildTable(string ParentID)
        {
            string strSql = "";

            // Null or empty ParentID selects the top level, matching both the braced all-zero GUID
            // and NULL parents.
            if ((ParentID ?? "") == "")
            {
                strSql = "SELECT * FROM BAP_Groups where NodeID = '" + strCurNode + "' and (ParentID = '{00000000-0000-0000-0000-000000000000}' or ParentID is Null) order by sequence";
            }
            else
            {
                strSql = "SELECT * FROM BAP_Groups where NodeID = '" + strCurNode + "' and ParentID = '" + EscapeSql(ParentID) + "' order by sequence";
            }

            return DataSource.ExecuteQuery(strSql);

        }

        public bool IsExist(string GroupName)
        {
            // Name check limited to the current node; the same name in another node does not
            // count.
            string ssql = "from BAP_GROUPS where NodeID = '" + strCurNode + "' and  GroupName = '" + EscapeSql(GroupName) + "'";
            IList lst = DataSource.ExecuteHqlQuery(ssql);

            return lst.Count > 0;
        }

        public bool IsExist(string GroupName, Guid GroupID)
        {
            // Excludes the record with GroupID, so renaming a group to its own current name does
            // not count as a clash.
            string ssql = "from BAP_GROUPS where NodeID = '" + strCurNode + "' and GroupName = '" + EscapeSql(GroupName) + "' and GroupID != '" + GroupID + "'";
            IList lst = DataSource.ExecuteHqlQuery(ssql);

            return lst.Count > 0;
        }




        public IList GetPageBAP_GROUPS(int pageno, int pagesize, ref int total)
        {
            string strSQL = "SELECT * FROM BAP_Groups  where NodeID = '" + strCurNode + "' order by sequence";

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            // total is set to the full row count of the node, not to the size of the returned
            // page.
            total = dt.Rows.Count;

            IList result = new ArrayList(pagesize);

            // pageno is zero-based and paging happens in memory. With pageno 2, pagesize 10 and 25
            // rows, i runs from 20 to 24 and the page holds five rows.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                result.Add(dt.Rows[i]);
            }

            return result;

        }

        public IList GetPageBAP_GROUPSSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // orderby is checked as a bare column list with no prefix, for example "GroupName
            // desc". Null or blank falls back to "sequence", and invalid text throws
            // ArgumentException.
            string strSQL = "SELECT * FROM BAP_Groups where NodeID = '" + strCurNode + "' order by " + (CheckSort(orderby, "").Trim() != "" ? orderby : "sequence");

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            total = dt.Rows.Count;

            IList result = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                result.Add(dt.Rows[i]);
            }

            return result;

        }

        #endregion

        #region 返回单个实体

        public BAP_GROUPS GetBAP_GROUPS(string id)
        {
            session = factory.OpenSession();

            // Matches on GroupID only, with no node filter; the result is the first match or null.
            IList result = session.Find("from BAP_GROUPS d where d.GroupID = '" + EscapeSql(id) + "'");


            session.Close();



            if (result.Count > 0)
                return (BAP_GROUPS)result[0];
            else
                return null;
        }

        public IList GetBAP_GROUPS_GroupName(string id)
        {
            session = factory.OpenSession();

            // Same query as the single-entity lookup, but the list is returned unwrapped, so an
            // unknown id gives an empty list.
            IList result = session.Find("from BAP_GROUPS d where d.GroupID = '" + EscapeSql(id) + "'");


            session.Close();

            return result;
        }

        public IList GetBAP_GROUPS_GroupID()
        {
            // Takes at most one row from the whole table, with no node filter and no ordering; the
            // result holds zero or one DataRow.
            DataTable dt = DataSource.ExecuteQuery("SELECT top 1 * FROM BAP_Groups ");

            int total = dt.Rows.Count;

            IList result = new ArrayList(total);
            if (total > 0)
                result.Add(dt.Rows[0]);
            return result;
        }
        #endregion


        #region 修改、删除、插入操作

        /// <summary>
        /// Updates the detached entity under the given identifier inside a transaction and returns
        /// the same object. If anything throws, the commit is skipped and the exception propagates.
        /// </summary>
        public BAP_GROUPS Update(BAP_GROUPS table, Guid id)
        {
            session = null;
            ITransaction tran = null;

            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();

                session.Update(table, id);

                tran.Commit();

                session.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

                // On success the session is already closed and IsOpen is false; this branch closes
                // it on the failure path.
                if (!(session == null) && session.IsOpen)
                    session.Close();
            }

            return table;

        }

        public BAP_GROUPS Update(BAP_GROUPS table, string id)
        {
            // A string that is not a GUID throws FormatException before any session is opened.
            return this.Update(table, new Guid(id));
        }

        public void Delete(string id)
        {
            session = null;
            ITransaction tran = null;

            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();

                // Parsing the trimmed, unquoted id as a Guid means only a canonical GUID reaches
                // the query. Session.Delete with HQL removes every entity the query matches.
                session.Delete("from BAP_GROUPS where GroupID = '" + new Guid((id ?? "").Trim().Trim('\'')) + "'");

                tran.Commit();

                session.Close();


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

                if (!(session == null) && session.IsOpen)
                    session.Close();
            }
        }

        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction tran = null;

            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();

                // GuidList runs inside the try after the transaction has begun, so one bad id
                // throws before any delete and nothing is committed.
                session.Delete("from BAP_GROUPS where GroupID in (" + GuidList(idArray) + ")");

                tran.Commit();

                session.Close();


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

                if (!(session == null) && session.IsOpen)
                    session.Close();
            }

        }

        public void SaveSSOGroup(BAP_GROUPS obj)
        {
            string ssql = "insert into BAP_Groups (GroupID,NodeID,GroupName,Description) values ('{0}','{1}','{2}','{3}')";
            // GUIDs format as their string form and only name and description are escaped; this
            // statement sets no other column.
            ssql = string.Format(ssql, obj.GroupID, obj.NodeID, EscapeSql(obj.GroupName), EscapeSql(obj.Description));

            ArrayList AccountSqlLst = new ArrayList();
            AccountSqlLst.Add(ssql);
            try
            {
                // The single statement is wrapped in a list because ExecuteNonQueryLst takes a
                // list by reference.
                DataSource.ExecuteNonQueryLst(ref AccountSqlLst);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public BAP_GROUPS Save(BAP_GROUPS table)
        {
            session = null;
            ITransaction tran = null;

            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();

                // Save inserts through the NHibernate mapping, using the GroupID already set on
                // the entity.
                session.Save(table);

                tran.Commit();

                session.Close();


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

                if (!(session == null) && session.IsOpen)
                    session.Close();
            }

            return table;
        }

        #endregion

        /// <summary>
        /// Makes two passes over the node's groups. The first indexes every group by GroupID and
        /// collects roots, and the second appends each non-root to its parent's Childs, so only
        /// roots are returned with descendants hanging below them.
        /// </summary>
        public IList Tree()
        {

            IList lt = new ArrayList();
            IList allLst = GetBAP_GROUPS();
            Hashtable tb = new Hashtable();
            foreach (object obj in allLst)
            {
                BAP_GROUPS mainMenu = (BAP_GROUPS)obj;
                // A duplicate GroupID in the list makes Hashtable.Add throw ArgumentException.
                tb.Add(mainMenu.GroupID, mainMenu);
                // A root either points to itself or has ParentID Guid.Empty. For example, a group
                // with ParentID equal to its own GroupID becomes a root and never appears in
                // another group's Childs.
                if (mainMenu.ParentID == mainMenu.GroupID || mainMenu.ParentID.Equals(Guid.Empty))
                {
                    lt.Add(mainMenu);
                }
            }

            foreach (BAP_GROUPS data in allLst)
            {

                // Roots are skipped here because their ParentID has no parent entry to attach to.
                if (lt.Contains(data))
                {
                    continue;
                }

                // The parent must be in the same loaded node list; otherwise the lookup gives null
                // and the next line throws NullReferenceException.
                BAP_GROUPS parentMenu = tb[data.ParentID] as BAP_GROUPS;

                parentMenu.Childs.Add(data);

            }
            return lt;

        }

    }
}
