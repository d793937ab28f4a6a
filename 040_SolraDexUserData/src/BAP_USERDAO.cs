/*
 * Reads and writes BAP_USER rows, either through NHibernate sessions opened from one shared
 * factory or through DataSource and SqlHelper SQL calls, and most list queries are limited to the
 * node id read from the web session when the object is built. Text arguments go into HQL or SQL
 * literals only after EscapeSql doubles their single quotes, and caller sort clauses must pass
 * CheckOrderBy before they are appended. The paging methods run the whole filtered query, report
 * the full row count through a ref parameter, and copy out only the slice for the requested page.
 * Each write opens its own session and transaction and closes the session in finally. The class
 * also links users to roles, finds a user's portal page, checks that user keys are unique and
 * imports or re-links users for SSO.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using SolraDex.BAP.Util;
using System.Configuration;
using System.Text.RegularExpressions;

namespace SolraDex.User.Data
{
	public class BAP_USERDAO
	{
		/// <summary>
		/// Set once by the constructor; every session-based method opens a fresh session from it.
		/// </summary>
		protected ISessionFactory factory = null;
		/// <summary>
		/// Reassigned by every session-based call, so it only ever refers to the latest call's
		/// session, which has already been closed when that call returns.
		/// </summary>
		protected ISession session = null;
		/// <summary>
		/// Stays empty when the web session has no NODE_ID, so the node-filtered queries then
		/// compare NodeID with an empty string.
		/// </summary>
		private string strCurNode = "";
		public BAP_USERDAO()
		{
			factory = DataSource.GetSessionFactory();
			// Construction needs a live ASP.NET request with session state, because
			// HttpContext.Current.Session is read directly.
			if (System.Web.HttpContext.Current.Session["NODE_ID"] != null)
			{
				// Read only once, so a later change to NODE_ID in the session does not affect an
				// existing instance.
				strCurNode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
			}
		}
        private static string EscapeSql(string value)
        {
            // Doubling quotes keeps the value inside a quoted literal, for example O'Brien becomes
            // O''Brien; null stays null, and concatenation then inserts nothing.
            return value == null ? null : value.Replace("'", "''");
        }
        private static string CheckOrderBy(string orderby)
        {
            // Accepts an optional leading "order by", then one or more comma-separated names made
            // of letters, digits, underscores and dots, each with optional asc or desc;
            // "LOGON_NAME desc, Sequence" passes, anything containing other punctuation throws,
            // and null also throws.
            if (orderby == null || !Regex.IsMatch(orderby, @"^\s*(order\s+by\s+)?[A-Za-z_][\w.]*(\s+(asc|desc))?(\s*,\s*[A-Za-z_][\w.]*(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            return orderby;
        }
        /// <summary>
        /// 判断是否存在用户名
        /// </summary>
        /// <param name="logonName">用户名</param>
        /// <returns></returns>
        public bool IsExist(string logonName) 
        {
            // Not limited by node, so a logon name in use on any node counts as taken.
            string hql = "from BAP_USER where LOGON_NAME = '" + EscapeSql(logonName) + "'";

            IList list = DataSource.ExecuteHqlQuery(hql) ;

            return (list.Count > 0);
        }
        /// <summary>
        /// 判断是否存在用户名
        /// </summary>
        /// <param name="logonName">用户名</param>
        /// <returns></returns>
        public bool IsExist(string logonName,Guid User_ID)
        {
            // Leaves out the row of the given user, so a record does not clash with its own logon
            // name.
            string hql = "from BAP_USER where LOGON_NAME = '" + EscapeSql(logonName) + "' and User_ID != '"+User_ID+"'";

            IList list = DataSource.ExecuteHqlQuery(hql);

            return (list.Count > 0);
        }
		public IList GetBAP_USER()
		{
			session = factory.OpenSession() ;
            IList retList = session.Find("from BAP_USER where NodeID = '" + strCurNode + "'");
			session.Close() ;
			return (retList) ;
		}
		public IList GetBAP_USERSort(string orderby)
		{
			session = factory.OpenSession() ;
			IList retList = null;
			// Null and empty are both treated as "no sorting".
			if((orderby ?? "")=="")
			{
				 retList = session.Find("from BAP_USER  where NodeID = '" + strCurNode + "'");
			}
            else
			{
                // The checked text is appended straight after the NodeID test, so here it must
                // carry its own keyword, as in "order by LOGON_NAME desc".
                retList = session.Find("from BAP_USER where NodeID = '" + strCurNode + "' " + CheckOrderBy(orderby));
			}
			
			session.Close() ;
			return (retList) ;
		}
		public DataTable GetBAP_USERTable()
		{
			string sql = "";
			DataTable dt = null;
            sql = "SELECT * FROM BAP_USER where NodeID = '" + strCurNode + "'";
			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}
		public DataTable GetBAP_USERByGroupID(string strGroupID)
		{
			string sql = "";
			DataTable dt = null;
            // RoleInfo is an extra column that dbo.GetRoleInfoOfUser computes for each row;
            // results are limited to the node and group and sorted by logon name.
            sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'"+ " and GroupID = '" + EscapeSql(strGroupID) + "' order by LOGON_NAME";
			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}
        public DataTable GetUserList()
        {
            string sql = "";
            DataTable dt = null;
            // No node filter, so this lists users from every node.
            sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a order by a.LOGON_NAME";
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
		public bool SaveUserToRole(string  userList,string roleid)
		{
			ArrayList lstOfsql=new ArrayList();
			// Ids are separated by underscores and may have them at both ends, for example "_a_b_"
			// is trimmed to "a_b" and split into a and b.
			string[] userids= userList.TrimStart('_').TrimEnd('_').Split('_');
			if(userids.Length>=1)
			{
				foreach(string userid in userids)
				{
					// Each statement inserts only when the role and user pair is missing, so
					// running it again with the same users adds no duplicates; the insert is
					// positional, giving a new id, then the user id, then the role id.
					lstOfsql.Add(string.Format("if not exists(select * from bap_user_role where role_id='{0}'and user_id='{1}')insert into bap_user_role values('{2}','{3}','{4}')",EscapeSql(roleid),EscapeSql(userid),Guid.NewGuid(),EscapeSql(userid),EscapeSql(roleid)));
				}
			}
			try
			{
				DataSource.ExecuteNonQueryLst(ref lstOfsql);
			}
			catch(Exception)
			{
				// Any failure in the batch is reported only as false; the exception is not passed
				// on.
				return false;
			}
			return true;
		}
        public IList GetPageUser(int pageno, int pagesize, ref int total)
        {
            string hql = "FROM BAP_USER where NodeID = '" + strCurNode + "'";
            IList list = DataSource.ExecuteHqlQuery(hql);
            total = list.Count;

            IList pageList = new ArrayList(pagesize);

            // Pages start at zero: with pageno 2, pagesize 10 and total 25 the loop copies indexes
            // 20 to 24, and a page past the end yields an empty list.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                pageList.Add(list[i]);
            }

            return pageList;
        }
        public IList GetPageUserSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // "order by " is already written here, so the orderby argument should hold only the
            // column list; if it also starts with the keyword, the keyword appears twice.
            string hql = "FROM BAP_USER where NodeID = '" + strCurNode + "' order by " + CheckOrderBy(orderby);
            IList list = DataSource.ExecuteHqlQuery(hql);
            total = list.Count;

            IList pageList = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                pageList.Add(list[i]);
            }

            return pageList;
        }

        public IList GetPageBAP_USERSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // Same paging as GetPageUserSort, but over a plain SQL query, so the list holds
            // DataRow objects instead of BAP_USER entities.
            string sql = "SELECT * FROM BAP_USER where NodeID = '" + strCurNode + "' order by " + CheckOrderBy(orderby);
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;

            IList pageList = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                pageList.Add(dt.Rows[i]);
            }

            return pageList;
        }
		/// <summary>
		/// Unlike the HQL paging methods, this returns null rather than an empty list when the
		/// query finds no rows, though a page past the end of a non-empty result still gives an
		/// empty list.
		/// </summary>
		public IList GetPageUserByGroupID(int pageno, int pagesize, ref int total,string strGroupID)
        {
			string sql = "";
			DataTable dt = null;
			IList pageList=null;
            if (strGroupID == null || strGroupID == "")
             {
                 sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "' order by LOGON_NAME";
             }
            else
             {
                 sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'"+ " and GroupID = '" + EscapeSql(strGroupID) + "' order by LOGON_NAME";
             }
			// Setting total first means a failing query leaves the caller's variable at 0, because
			// ref writes reach the caller straight away.
			total = 0;
            dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
			if(total>0)
			{
				pageList = new ArrayList(pagesize);
				for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
				{
					pageList.Add(dt.Rows[i]);
				}
			}
            return pageList;
        }
        /// <summary>
        /// The search text is trimmed and matched as a substring of name or logon_name; without a
        /// group id every group on the node is searched, and results are sorted by sequence.
        /// </summary>
        public IList GetPageUserByGroupID(int pageno, int pagesize, ref int total, string strGroupID,string searchdetail)
        {
            string sql = "";
            DataTable dt = null;
            IList pageList = null;
            if (strGroupID == null || strGroupID == "")
            {
                if(searchdetail != null && searchdetail.Trim() != "")
                {
                   sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'" + " and ( a.name like '%" + EscapeSql(searchdetail.Trim()) + "%' or a.logon_name like '%" + EscapeSql(searchdetail.Trim()) + "%' ) order by sequence";
                }
                else
                {
                   sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "' order by sequence";
                }
                 
            }
            else
            {
                if (searchdetail != null && searchdetail.Trim() != "")
                {
                    sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'" + " and  GroupID = '" + EscapeSql(strGroupID) + "'" + " and ( a.name like '%" + EscapeSql(searchdetail.Trim()) + "%' or a.logon_name like '%" + EscapeSql(searchdetail.Trim()) + "%' ) order by sequence";
                }
                else
                {
                    sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'" + " and GroupID = '" + EscapeSql(strGroupID) + "' order by sequence";
                }
                
            }
            total = 0;
            dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            if (total > 0)
            {
                pageList = new ArrayList(pagesize);
                for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                {
                    pageList.Add(dt.Rows[i]);
                }
            }
            return pageList;
        }
		/// <summary>
		/// Note the order of the arguments: orderby comes before strGroupID, unlike the group
		/// filter in the overloads above.
		/// </summary>
		public IList GetPageUserByGroupIDByorder(int pageno, int pagesize, ref int total,string orderby,string strGroupID)
		{
			string sql = "";
			DataTable dt = null;
			IList pageList=null;
            if (strGroupID == null || strGroupID == "")
             {
                 sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "' order by " + CheckOrderBy(orderby);
             }
             else
             {
                 sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'" + " and GroupID = '" + EscapeSql(strGroupID) + "' order by "+CheckOrderBy(orderby);
             }
			total = 0;
			dt = DataSource.ExecuteQuery(sql) ;
			total = dt.Rows.Count ;
			if(total>0)
			{
				pageList = new ArrayList(pagesize) ;

				for(int i= pageno * pagesize;i<pageno * pagesize + pagesize && i<total;i++)
				{
					pageList.Add(dt.Rows[i]) ;
				}
			}
            return pageList;
		}
        /// <summary>
        /// Builds the same four queries as the five-argument GetPageUserByGroupID, sorted by
        /// sequence, and pages them the same way, returning null when nothing matches.
        /// </summary>
        public IList GetPageUserByGroupIDByorder(int pageno, int pagesize, ref int total, string orderby, string strGroupID, string searchdetail)
        {
            string sql = "";
            DataTable dt = null;
            IList pageList = null;
            if (strGroupID == null || strGroupID == "")
            {
                if (searchdetail != null && searchdetail.Trim() != "")
                {
                    sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'" + " and ( a.name like '%" + EscapeSql(searchdetail.Trim()) + "%' or a.logon_name like '%" + EscapeSql(searchdetail.Trim()) + "%' ) order by sequence";
                }
                else
                {
                    sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "' order by sequence";
                }

            }
            else
            {
                if (searchdetail != null && searchdetail.Trim() != "")
                {
                    sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'" + " and GroupID = '" + EscapeSql(strGroupID) + "'" + " and ( a.name like '%" + EscapeSql(searchdetail.Trim()) + "%' or a.logon_name like '%" + EscapeSql(searchdetail.Trim()) + "%' ) order by sequence";
                }
                else
                {
                    sql = "SELECT a.* ,dbo.GetRoleInfoOfUser(a.User_ID) as RoleInfo FROM BAP_USER as a where NodeID = '" + strCurNode + "'" + " and GroupID = '" + EscapeSql(strGroupID) + "' order by sequence";
                }

            }
            total = 0;
            dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            if (total > 0)
            {
                pageList = new ArrayList(pagesize);
                for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                {
                    pageList.Add(dt.Rows[i]);
                }
            }
            return pageList;
        }
		/// <summary>
		/// Finds the user by id on any node and returns null when no row matches.
		/// </summary>
		public BAP_USER GetBAP_USER(string id)
        {
			session = factory.OpenSession() ;
			IList list = session.Find("from BAP_USER d where d.User_ID = '"+EscapeSql(id)+"'");
			session.Close() ;
			if(list.Count>0)
                return (BAP_USER) list[0];
			else
				return null ;
        }

        public string GetUserUrl(string userid)
        {
            // Reads the user's url, replaces an empty url with a fixed GUID, converts it to
            // uniqueidentifier and returns the description of the matching portal page; a missing
            // user or page gives an empty string, and a url that is not a GUID makes the
            // conversion fail.
            string strSql = "declare @url nvarchar(50);select @url=url from bap_user where user_id='" + EscapeSql(userid) + "';if len(@url)=0 begin  select @url = '00000000-0000-0000-0000-000000000000'; end select description from S_Portal_Page_Define where pageid=convert(uniqueidentifier,@url) ";

            DataTable dt = DataSource.ExecuteQuery(strSql);

            string strUrl = "";

            if (dt.Rows.Count > 0)
                strUrl = dt.Rows[0][0].ToString();
            return strUrl;
        }
        public bool CheckUserKey(Guid userid, string userKey)
        {
            string sql = "";           
            // Counts other users that already hold the same non-empty key; an empty userKey always
            // counts zero because of the last test, so it is always accepted.
            sql = "SELECT count(*) from bap_user where user_id<>'" + userid.ToString() + "'  and userkey ='" + EscapeSql(userKey) + "' and userkey <>''";

            if (System.Convert.ToInt32(DataSource.ExecuteScalar(sql)) > 0)
            {
                // A clash means the key is taken, so the method answers false.
                return false;
            }
            else
            {
                return true;
            }
        }
		/// <summary>
		/// The id text is parsed inside the try, so a malformed GUID raises FormatException, and
		/// the finally block still closes the session.
		/// </summary>
		public BAP_USER Update(BAP_USER table, string id)
		{
			session = null ;
			ITransaction transaction = null ;
			try
			{
				session = factory.OpenSession() ;
				transaction = session.BeginTransaction() ;
				session.Update(table, new Guid(id)) ;

				transaction.Commit() ;
				// Closed early on success; the IsOpen test in finally stops a second close.
				session.Close() ;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session != null && session.IsOpen)	session.Close() ;
			}
			return table;
		}

		/// <summary>
		/// Same flow as the Guid overload, for entities whose identifier is an int.
		/// </summary>
		public BAP_USER Update(BAP_USER table, int id)
		{
			session = null ;
			ITransaction transaction = null ;
			try
			{
				session = factory.OpenSession() ;
				transaction = session.BeginTransaction() ;
				session.Update(table, id) ;

				transaction.Commit() ;
				session.Close() ;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session != null && session.IsOpen)	session.Close() ;
			}
			return table;
		}

		public void Delete(string id)
		{
			session = null ;
			ITransaction transaction = null ;
			try
			{
				session = factory.OpenSession() ;
				transaction = session.BeginTransaction() ;

				// Deletes every entity that the HQL finds for this id inside the transaction; if
				// the id matches nothing, nothing is deleted.
				session.Delete("from BAP_USER where User_ID = '" + EscapeSql(id) + "'");

				transaction.Commit() ;
				session.Close() ;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session != null && session.IsOpen)	session.Close() ;
			}
		}
		public void DeleteArray(string idArray)
		{
			session = null ;
			ITransaction transaction = null ;
			try
			{
				session = factory.OpenSession() ;
				transaction = session.BeginTransaction() ;

				// idArray goes in unchanged between the parentheses, so the caller must pass a
				// ready list of quoted ids, for example 'id1','id2'.
				session.Delete("from BAP_USER where User_ID in (" + idArray + ")");

				transaction.Commit() ;
				session.Close() ;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session != null && session.IsOpen)	session.Close() ;
			}
		}
		public BAP_USER Save(BAP_USER table)
		{
			session = null ;
			ITransaction transaction = null ;
			try
			{
				session = factory.OpenSession() ;
				transaction = session.BeginTransaction() ;
				// Persists a new entity; the same object is returned, in the state NHibernate
				// leaves it after the commit.
				session.Save(table);

				transaction.Commit() ;
				session.Close() ;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session != null && session.IsOpen)	session.Close() ;
			}
			return table;
		}
        public DataSet ConvertObjectToDS(BAP_USER user)
        {
            // One row is fetched only to get the table's shape; if the table is empty a blank row
            // is added, so the returned DataSet always holds exactly one row describing this user.
            string strSql = "select top 1 * from bap_user where 1=1";
            DataSet ds = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, strSql);
            DataTable dtTemp = ds.Tables[0];

            if (dtTemp.Rows.Count == 0)
                dtTemp.Rows.Add(dtTemp.NewRow());
            // Only the columns set below take the user's values; any other column keeps what the
            // fetched row held, and nothing is written back to the database.
            dtTemp.Rows[0]["User_ID"] = user.User_ID.ToString();
            dtTemp.Rows[0]["NodeID"] = user.NodeID.ToString();
            dtTemp.Rows[0]["GroupID"] = user.GroupID.ToString();
            dtTemp.Rows[0]["NAME"] = user.NAME;
            dtTemp.Rows[0]["PASSWORD"] = user.PASSWORD;
            dtTemp.Rows[0]["LOGON_NAME"] = user.LOGON_NAME;
            dtTemp.Rows[0]["TelePhone"] = user.TelePhone;
            dtTemp.Rows[0]["RelationPerson"] = user.RelationPerson;
            dtTemp.Rows[0]["url"] = user.Url;
            dtTemp.Rows[0]["userKey"] = user.UserKey;

            dtTemp.Rows[0]["Sex"] = user.Sex;
            dtTemp.Rows[0]["Sequence"] = user.Sequence;
            dtTemp.Rows[0]["RTXNumber"] = user.RTXNumber;
            
            
            
            return ds;
        }

        /// <summary>
        /// 去SSO获取用户信息
        /// </summary>
        /// <param name="logonname"></param>
        /// <returns></returns>
        public BAP_USER GetUsers(string logonname)
        {
            // The service address comes from the SSO_ServicePath setting, and the empty proxy
            // makes the call skip any configured proxy.
            SSOWebService.UserCenterService sevice = new SolraDex.User.Data.SSOWebService.UserCenterService();
            string strURL = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            sevice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
            sevice.Url = strURL;
            DataTable dtSrc = sevice.GetUserS(logonname).Tables[0];
            BAP_USER user = null;
            if (dtSrc.Rows.Count > 0)
            {
                user = new BAP_USER();
                DataRow drAdmin = dtSrc.Rows[0];
                // Only node, password and logon name are copied from the first returned row; a
                // NodeID that is not a GUID throws, and no rows gives null.
                user.NodeID = new Guid(drAdmin["NodeID"].ToString());
                user.PASSWORD = drAdmin["Password"].ToString();
                user.LOGON_NAME = drAdmin["AdminName"].ToString();
            }
            return user;
        }
        /// <summary>
        /// 处理SSO传送过来的人员信息
        /// </summary>
        /// <param name="newUserID">原人员ID</param>
        /// <param name="oldUserID">更改后人员ID</param>
        /// <returns></returns>
        public bool SSO_CopyUserOpp(string newUserID, string oldUserID)
        {
            // If newUserID has no row on the node of oldUserID, its role links and its user row
            // are deleted; otherwise its role links are replaced by copies of oldUserID's roles,
            // each with a new id.
            string strSql = "if not exists (select user_id from bap_user where user_id='" + EscapeSql(newUserID) + "' and nodeid=(select nodeid from bap_user where user_id='" + EscapeSql(oldUserID) + "'))begin delete from bap_user_role where user_id='" + EscapeSql(newUserID) + "'  delete from bap_user   where user_id='" + EscapeSql(newUserID) + "'end    else  begin  delete from bap_user_role where user_id='" + EscapeSql(newUserID) + "'  insert into bap_user_role select newid(),'" + EscapeSql(newUserID) + "',role_id from  bap_user_role where user_id='" + EscapeSql(oldUserID) + "' end";
            try
            {
                DataSource.ExecuteNonQuery(strSql);
            }
            catch (Exception)
            {
                // Any database error is reported only as false, so callers cannot tell which
                // statement failed.
                return false;
            }
            return true;
        }
	}
}
