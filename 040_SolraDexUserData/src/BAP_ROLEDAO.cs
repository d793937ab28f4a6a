/*
 * Reads and writes BAP_ROLE rows for the node id held in the web session. HQL queries go through
 * an NHibernate session opened and closed per call, and raw SQL goes through DataSource, which
 * returns DataTables or DataRow lists. The constructor captures the session factory and NODE_ID,
 * and most list queries filter on that node. Saving a role through NHibernate or through the SSO
 * path is followed by the stored procedure s_IniRoleInfo for the new role id. Copying a role's
 * rights runs s_CopyRoleInfo and reports any failure as false.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;


namespace SolraDex.User.Data
{
	/// <summary>
	/// BAP_ROLE的数据访问类
	/// </summary>
	public class BAP_ROLEDAO
	{
        private ISessionFactory factory;
        private ISession session;
        /// <summary>
        /// Node id copied from the web session at construction and used by every node-filtered
        /// query of this instance.
        /// </summary>
        private string strCurNode = "";


        public BAP_ROLEDAO()
        {
            factory = DataSource.GetSessionFactory();
            // Requires a current HttpContext whose session holds NODE_ID; a missing value makes
            // ToString throw NullReferenceException.
            strCurNode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes and turns null into an empty string, so "Bob's" becomes
            // "Bob''s".
            return (value ?? "").Replace("'", "''");
        }


        #region 返回集合

        public IList GetBAP_ROLE()
        {
            session = factory.OpenSession();
            IList result = session.Find("from BAP_ROLE where NodeID = '" + strCurNode + "'");

            session.Close();

            return result;
        }

        public IList GetBAP_ROLESort(string orderby)
        {
            session = factory.OpenSession();

            IList result;
            // orderby is appended after the node filter exactly as given, so it must be a full
            // clause such as "order by NAME".
            if ((orderby ?? "") != "")
                result = session.Find("from BAP_ROLE where NodeID = '" + strCurNode + "' " + orderby);
            else
                result = session.Find("from BAP_ROLE where NodeID = '" + strCurNode + "'");


            session.Close();

            return result;
        }

        public System.Data.DataTable GetBAP_ROLETable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM BAP_ROLE where NodeID = '" + strCurNode + "'");
        }

        public bool IsExist(string strRoleName)
        {
            // Name check limited to the current node.
            string ssql = "from BAP_ROLE where NodeID = '" + strCurNode + "' and NAME = '" + EscapeSql(strRoleName) + "'";
            IList lst = DataSource.ExecuteHqlQuery(ssql);

            return lst.Count > 0;
        }

        public bool IsExist(string rolename, Guid ROLE_ID)
        {
            // Excludes ROLE_ID so an existing role can keep its own name on update.
            string ssql = "from BAP_ROLE where NodeID = '" + strCurNode + "' and NAME = '" + EscapeSql(rolename) + "' and ROLE_ID != '" + ROLE_ID + "'";
            IList lst = DataSource.ExecuteHqlQuery(ssql);

            return lst.Count > 0;
        }
        /// <summary>
        /// 取一个单位下的所有角色
        /// </summary>
        public IList GetPage(Guid strCurNodeRole)
        {
            // Uses the node id passed in rather than the session node, and returns every row as a
            // DataRow with no paging.
            string strSQL = "SELECT * FROM BAP_ROLE where NodeID = '" + strCurNodeRole + "'";
            DataTable dt = DataSource.ExecuteQuery(strSQL);

            IList result = new ArrayList();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                result.Add(dt.Rows[i]);
            }

            return result;
        }

        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            string strSQL = "SELECT * FROM BAP_ROLE where NodeID = '" + strCurNode + "'";

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            // total receives the whole row count. With no order by clause, row order and therefore
            // page contents follow whatever order the database returns.
            total = dt.Rows.Count;

            IList result = new ArrayList(pagesize);

            // Zero-based in-memory paging: pageno 1 with pagesize 20 and 30 rows yields rows 20 to
            // 29.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                result.Add(dt.Rows[i]);
            }

            return result;

        }

        public IList GetPage()
        {
            // Same rows as the paged overload, all returned at once.
            string strSQL = "SELECT * FROM BAP_ROLE where NodeID = '" + strCurNode + "'";


            DataTable dt = DataSource.ExecuteQuery(strSQL);

            IList result = new ArrayList();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                result.Add(dt.Rows[i]);
            }
            return result;
        }


        public IList GetPageBAP_ROLESort(int pageno, int pagesize, ref int total, string orderby)
        {
            // orderby follows "order by" directly, so it must be a non-empty column list such as
            // "NAME desc".
            string strSQL = "SELECT * FROM BAP_ROLE where NodeID = '" + strCurNode + "' order by " + orderby;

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

        public BAP_ROLE GetBAP_ROLE(string id)
        {
            session = factory.OpenSession();

            // Matches on ROLE_ID only, with no node filter; the result is the first match or null.
            IList result = session.Find("from BAP_ROLE d where d.ROLE_ID = '" + EscapeSql(id) + "'");


            session.Close();


            if (result.Count > 0)
                return (BAP_ROLE)result[0];
            else
                return null;
        }

        public IList GetBAP_ROLE_NAME(string id)
        {
            session = factory.OpenSession();

            // Same lookup, returned as a list that is empty when the id is unknown.
            IList result = session.Find("from BAP_ROLE d where d.ROLE_ID = '" + EscapeSql(id) + "'");


            session.Close();

            return result;
        }

        public IList GetBAP_ROLE_ID()
        {


            string strSQL = "";
            // At most one row of the current node, with no ordering.
            strSQL = "SELECT top 1 * FROM BAP_ROLE where NodeID = '" + strCurNode + "'";
            DataTable dt = DataSource.ExecuteQuery(strSQL);

            int total = dt.Rows.Count;

            IList result = new ArrayList(total);
            if (total > 0)
                result.Add(dt.Rows[0]);
            return result;
        }
        #endregion


        #region 修改、删除、插入操作

        public BAP_ROLE Update(BAP_ROLE table,string id)
        {
            // A non-GUID string throws FormatException before any session is opened.
            return this.Update(table, new Guid(id));
        }

        public BAP_ROLE Update(BAP_ROLE table, Guid id)
        {

            session = null;
            ITransaction tran = null;

            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();

                // Updates the detached entity under id inside a transaction; the finally block
                // closes the session if a failure left it open.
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

                if (!(session == null) && session.IsOpen)
                    session.Close();
            }

            return table;

        }

        public void Delete(string id)
        {
            session = null;
            ITransaction tran = null;

            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();

                // id is placed inside in (...) as given, so it must already be quoted GUIDs
                // separated by commas, like "'…','…'".
                session.Delete("from BAP_ROLE where ROLE_ID in (" + id + ")");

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

                // Same statement as Delete; all listed roles are removed in one transaction.
                session.Delete("from BAP_ROLE where ROLE_ID in (" + idArray + ")");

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

        public BAP_ROLE Save(BAP_ROLE table)
        {
            session = null;
            ITransaction tran = null;

            try
            {
                session = factory.OpenSession();
                tran = session.BeginTransaction();

                // The entity already carries its ROLE_ID from construction, which the procedure
                // call below relies on.
                session.Save(table);

                tran.Commit();

                session.Close();

                // Runs after the commit and after the session closes, outside the NHibernate
                // transaction. If the procedure throws, the role row stays saved and the exception
                // propagates.
                DataSource.ExecuteNonQuery("exec s_IniRoleInfo @RoleID= '" + table.ROLE_ID.ToString() + "'");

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


        public System.Data.DataSet SaveSSORole(BAP_ROLE obj)
        {

            string ssql = "insert into BAP_ROLE (Role_ID,NodeID,NAME,ROLE_DESC,locationid) values('{0}','{1}','{2}','{3}','{4}')";
            // The GUIDs format as strings, and only name and description are escaped.
            ssql = string.Format(ssql, obj.ROLE_ID, obj.NodeID, EscapeSql(obj.NAME), EscapeSql(obj.ROLE_DESC), obj.LocationID);

            string ssql2 = string.Format("exec s_IniRoleInfo @RoleID='{0}'", obj.ROLE_ID.ToString());

            string ssql3 = string.Format("select * from BAP_Role_Function_R where RoleID='{0}'", obj.ROLE_ID.ToString());

            ArrayList AccountSqlLst = new ArrayList();
            AccountSqlLst.Add(ssql);
            // The insert is queued before the procedure call, so both run in that order through
            // one ExecuteNonQueryLst call.
            AccountSqlLst.Add(ssql2);
            try
            {
                DataSource.ExecuteNonQueryLst(ref AccountSqlLst);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            try
            {
                // A missing DBConStr setting yields an empty connection string instead of throwing
                // at this line.
                string xt_conn = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"] == null ? "" : System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString();
                // Returns the BAP_Role_Function_R rows for the new role, read over a connection
                // built from DBConStr.
                return SolraDex.BAP.Util.SqlHelper.ExecuteDataset(new System.Data.SqlClient.SqlConnection(xt_conn), CommandType.Text, ssql3);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        //复制角色权限
        public bool CopyRoleFunction(string newRoleId, string roleid)
        {
            // Any exception from the call is caught and reported as false. True only means
            // ExecuteNonQuery returned without throwing.
            string ssql2 = string.Format("exec s_CopyRoleInfo @NewRoleID='{0}',@RoleID='{1}'", EscapeSql(newRoleId), EscapeSql(roleid));
            try
            {
                DataSource.ExecuteNonQuery(ssql2);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion


        //复制角色权限时,选择角色
        public IList GetRoleListToCopy(string roleid)
        {
            string strSQL = "";
            // An empty roleid returns null rather than an empty list; otherwise the result is
            // every role of the node except that one.
            if (roleid != "")
            {

                strSQL = "SELECT * FROM BAP_ROLE where NodeID = '" + strCurNode + "'and role_id <>'" + EscapeSql(roleid.Trim()) + "'";

                DataTable dt = DataSource.ExecuteQuery(strSQL);

                int total = dt.Rows.Count;

                IList result = new ArrayList(total);
                for (int i = 0; i < total; i++)
                {
                    result.Add(dt.Rows[i]);
                }
                return result;
            }
            else
            {
                return null;
            }
        }
    }
}
