/*
 * Manages users through the UserCenterService web service: it lists, reads, adds, updates and
 * deletes them. It also keeps a local bap_user table and its BAP_USER_ROLE links in step by
 * running SQL directly. Service calls follow one pattern: a new client pointed at SSO_ServicePath
 * with no proxy, and for lists the current user taken from session USER_ID. Lists are fetched
 * whole and paged in memory. ConvertObjectToDS shapes a BAP_USER as a one-row DataSet in the local
 * table's layout, and that DataSet is what add and update send to the service. Save writes the
 * local row first, then copies the user's role ids from the service into the local role table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SolraDex.BAP.Util;
using System.Configuration;
using SolraDex.User.Data.SSOWebService;
using System.Net;

namespace SolraDex.User.Data
{
    public class SSOBAP_USERDAO
    {
        public SSOBAP_USERDAO()
        {
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL or DataTable literal, and turns null
        /// into an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns every user of the group within the node, sorted by sequence, with no search
        /// text, limited to what the session user may see.
        /// </summary>
        public DataTable GetSortUserList(string strGroupID, string strNodeID)
        {
            DataTable dt = null;
            IList templist = null;
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

            dt = strv.GetPageBAP_USER(" sequence ", strGroupID, "", strNodeID, usr).Tables[0];
            return dt;
        }

        /// <summary>
        /// Same as the overload above, with the service call also filtered by location.
        /// </summary>
        public DataTable GetSortUserList(string strGroupID, string strNodeID, string strLocationID)
        {
            DataTable dt = null;
            IList templist = null;
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

            dt = strv.GetPageBAP_USERAddLocationID(" sequence ", strGroupID, "", strNodeID, usr, strLocationID).Tables[0];
            return dt;
        }
        /// <summary>
        /// 分页取得用户列表
        /// </summary>
        /// <param name="pageno">第几页</param>
        /// <param name="pagesize">每页几笔</param>
        /// <param name="total">总笔数</param>
        /// <param name="orderby">排序</param>
        /// <returns></returns>
        public IList GetPageUserByGroupID(int pageno, int pagesize, ref int total, string strGroupID, string strNodeID, string searchdetail, string orderby)
        {
            // Pages in memory from a zero-based pageno: pageno 0 with pagesize 20 over 7 rows
            // returns all 7 and sets total to 7. Unlike the group paging, this returns null rather
            // than an empty list when the service finds no users, though total is still set to 0.
            string func = "";
            DataTable dt = null;
            IList templist = null;
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

            dt = strv.GetPageBAP_USER(orderby, strGroupID, searchdetail, strNodeID, usr).Tables[0];
            total = dt.Rows.Count;
            if (total > 0)
            {
                templist = new ArrayList(pagesize);
                for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                {
                    templist.Add(dt.Rows[i]);
                }
            }

            return templist;
        }


        /// <summary>
        /// Same paging and null-on-empty result as the overload above, with the service query also
        /// filtered by locationid.
        /// </summary>
        public IList GetPageUserByGroupID(int pageno, int pagesize, ref int total, string strGroupID, string strNodeID, string searchdetail, string orderby, string locationid)
        {
            String func = "";
            DataTable dt = null;
            IList templist = null;
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

            dt = strv.GetPageBAP_USERAddLocationID(orderby, strGroupID, searchdetail, strNodeID, usr, locationid).Tables[0];
            total = dt.Rows.Count;
            if (total > 0)
            {
                templist = new ArrayList(pagesize);
                for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                {
                    templist.Add(dt.Rows[i]);
                }
            }

            return templist;
        }

        /// <summary>
        /// 调整顺序中使用，特殊处理
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="strGroupID"></param>
        /// <param name="strNodeID"></param>
        /// <param name="searchdetail"></param>
        /// <param name="orderby"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public IList GetPageUserByGroupID(int pageno, int pagesize, ref int total, string strGroupID, string strNodeID, string searchdetail, string orderby, string filter, String locationid)
        {
            // Serves the reorder screen. With a non-empty filter, the user whose User_ID equals
            // filter is dropped, and both total and the paging count only the remaining rows: 11
            // rows with one match gives total 10. With no filter, the call goes to the
            // eight-argument overload unchanged. Both paths return null when no rows remain.
            IList templist = null;
            if ((filter ?? "") != "")
            {
                String func = "";
                DataTable dt = null;
                IList oldlist = null;
                UserCenterService strv = new UserCenterService();
                string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
                strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                strv.Url = selfServicePath;
                string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

                dt = strv.GetPageBAP_USERAddLocationID(orderby, strGroupID, searchdetail, strNodeID, usr, locationid).Tables[0];
                // filter is escaped because it is placed inside a quoted literal of a
                // DataTable.Select expression, where a bare quote would break the expression.
                DataRow[] dr = dt.Select("User_ID<>'" + EscapeSql(filter) + "'");
                total = dr.Length;
                if (total > 0)
                {
                    templist = new ArrayList(pagesize);
                    for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                    {
                        templist.Add(dr[i]);
                    }
                }

            }
            else
            {
                templist = this.GetPageUserByGroupID(pageno, pagesize, ref total, strGroupID, strNodeID, searchdetail, orderby, locationid);
            }
            return templist;
        }

        /// <summary>
        /// Maps the first row to a BAP_USER, or returns null when the service finds no user.
        /// IsCanDel and isMustUseKey become 1 only when the column text is exactly "1"; any other
        /// value, empty included, gives 0.
        /// </summary>
        public BAP_USER GetBAP_USER(String id)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            System.Data.DataTable dt = strv.GetBAP_USER(id).Tables[0];
            if (dt.Rows.Count > 0)
            {
                BAP_USER obj = new BAP_USER();
                obj.User_ID = new Guid(dt.Rows[0]["User_ID"].ToString());
                obj.NodeID = new Guid(dt.Rows[0]["NodeID"].ToString());
                obj.GroupID = new Guid(dt.Rows[0]["GroupID"].ToString());
                obj.NAME = dt.Rows[0]["NAME"].ToString();
                obj.PASSWORD = dt.Rows[0]["PASSWORD"].ToString();
                obj.LOGON_NAME = dt.Rows[0]["LOGON_NAME"].ToString();
                obj.TelePhone = dt.Rows[0]["TelePhone"].ToString();
                obj.RelationPerson = dt.Rows[0]["RelationPerson"].ToString();
                obj.Url = dt.Rows[0]["url"].ToString();
                obj.UserKey = dt.Rows[0]["userKey"].ToString();
                obj.Sex = dt.Rows[0]["Sex"].ToString();
                obj.Sequence = (int)dt.Rows[0]["Sequence"];
                obj.RTXNumber = (int)dt.Rows[0]["RTXNumber"];
                if (dt.Rows[0]["IsCanDel"].ToString() == "1")
                {
                    obj.IsCanDel = 1;
                }
                else
                {
                    obj.IsCanDel = 0;
                }
                if (dt.Rows[0]["isMustUseKey"].ToString() == "1")
                {
                    obj.isMustUseKey = 1;
                }
                else
                {
                    obj.isMustUseKey = 0;
                }
                obj.LocationID = new Guid(dt.Rows[0]["LocationID"].ToString());
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Builds a DataSet in the local bap_user layout by reading the top row from the database
        /// named by the DBConStr setting, so this needs that database even though the data goes to
        /// the service. If the table is empty, one new row is added. Row 0 then receives each
        /// listed field of user, overwriting whatever was read, and the whole DataSet is returned.
        /// </summary>
        public DataSet ConvertObjectToDS(BAP_USER user)
        {
            string sqlconn = "select top 1 * from bap_user where 1=1";
            System.Data.DataSet dt = SqlHelper.ExecuteDataset(ConfigurationManager.AppSettings["DBConStr"], CommandType.Text, sqlconn);
            DataTable dtable = dt.Tables[0];
            if (dtable.Rows.Count == 0)
                dtable.Rows.Add(dtable.NewRow());
            dtable.Rows[0]["User_ID"] = user.User_ID.ToString();
            dtable.Rows[0]["NodeID"] = user.NodeID.ToString();
            dtable.Rows[0]["GroupID"] = user.GroupID.ToString();
            dtable.Rows[0]["NAME"] = user.NAME;
            dtable.Rows[0]["PASSWORD"] = user.PASSWORD;
            dtable.Rows[0]["LOGON_NAME"] = user.LOGON_NAME;
            dtable.Rows[0]["TelePhone"] = user.TelePhone;
            dtable.Rows[0]["RelationPerson"] = user.RelationPerson;
            dtable.Rows[0]["url"] = user.Url;
            dtable.Rows[0]["userKey"] = user.UserKey;
            dtable.Rows[0]["Sex"] = user.Sex;
            dtable.Rows[0]["Sequence"] = user.Sequence;
            dtable.Rows[0]["RTXNumber"] = user.RTXNumber;
            dtable.Rows[0]["IsCanDel"] = user.IsCanDel;
            dtable.Rows[0]["isMustUseKey"] = user.isMustUseKey;
            dtable.Rows[0]["LocationID"] = user.LocationID;

            return dt;
        }

        /// <summary>
        /// 检查KEY是否可用
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="userKey"></param>
        /// <returns></returns>
        public bool CheckUserKey(Guid userid, string userKey)
        {
            // Counts other users (different user_id) that hold the same non-empty key, and returns
            // true only when the count is zero. The key userkey <>'' condition means an empty
            // userKey never matches, so an empty key is always reported as usable.
            string sql = "";
            sql = @"SELECT count(*) from bap_user where user_id<>'"
                + userid.ToString() + @"'  and userkey ='"
                + EscapeSql(userKey)
                + @"' and userkey <>''";
            if (Convert.ToInt32(DataSource.ExecuteScalar(sql)) > 0)
            {
                //用户密钥已经被使用 不可用
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Sends the user as a DataSet, together with the role list and admin user. An empty reply
        /// returns null; any other reply returns obj unchanged.
        /// </summary>
        public BAP_USER AddSSOUser(BAP_USER obj, string roleList, String adminUser)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string returnvalue = strv.InsertSSOUser(ConvertObjectToDS(obj), roleList, adminUser);
            if (returnvalue == "")
            {
                return null;
            }
            else
                return obj;

        }

        /// <summary>
        /// Returns the service's role-name list text for the user as is.
        /// </summary>
        public String GetNodeNameList(String userid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string str = strv.GetNodeRoleNameLst(userid);
            return str;
        }

        /// <summary>
        /// Queries the service with "url=" + userid and returns the first column of the first row,
        /// or an empty string when no row comes back.
        /// </summary>
        public string GetUserUrl(string userid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string result = "";
            System.Data.DataTable dt = strv.getAllUsersByNodeId("url=" + userid).Tables[0];
            if (dt.Rows.Count > 0) result = strv.getAllUsersByNodeId("url=" + userid).Tables[0].Rows[0][0].ToString();
            return result;
        }

        /// <summary>
        /// The reply is read as "flag,message", and IsSuccess is true only when the flag is "1".
        /// For example, "1,saved" gives true and "saved". A reply that does not split into exactly
        /// two parts, such as a message that itself contains a comma, leaves the defaults of false
        /// and "".
        /// </summary>
        public UserOption UpdateSSOUser(BAP_USER obj, string roleList, String adminUser)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string returnvalue = strv.UpdateSSOUser(ConvertObjectToDS(obj), roleList, adminUser);

            UserOption option = new UserOption();
            if (returnvalue.Split(new char[] { ',' }).Length == 2)
            {
                option.IsSuccess = (returnvalue.Split(new char[] { ',' })[0] == "1" ? true : false);
                option.OpMess = returnvalue.Split(new char[] { ',' })[1];
            }
            return option;

        }
        /// <summary>
        /// Forwards ids to the service unchanged and returns true unless the reply contains
        /// "error".
        /// </summary>
        public Boolean DeleteSSOUser(string ids, string nodeid, String adminUser, String locationid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string returnvalue = strv.DELETE_BAP_USERAddLocationID(ids, adminUser, nodeid, locationid);
            if (returnvalue.IndexOf("error") != -1)
                return false;
            return true;

        }
        #region 保存组员属性
        /// <summary>
        /// Upserts the local row in one T-SQL batch: it inserts when no row with this User_ID
        /// exists, and otherwise updates every column. Text fields are escaped, while Guids and
        /// numbers are written directly. Afterwards it asks the service for the user's role ids and
        /// rebuilds the local role links from them.
        /// </summary>
        public void Save(BAP_USER table)
        {
            ArrayList mySqlList = new ArrayList();

            string strSql = "";
            {
                //add
                strSql = "if not exists(select * from bap_user where user_id='" + table.User_ID + "') begin "
                    + "insert into bap_user(User_id,NodeID,Groupid,NAME,PASSWORD,LOGON_NAME,TelePhone,RelationPerson,url,userKey,Sex,Sequence,RTXNumber,isCanDel,isMustUseKey,locationid) "
                    + "values('" + table.User_ID + "','" + table.NodeID + "','" + table.GroupID + "','" + EscapeSql(table.NAME) + "'"
                    + ",'" + EscapeSql(table.PASSWORD) + "','" + EscapeSql(table.LOGON_NAME) + "','" + EscapeSql(table.TelePhone) + "','" + EscapeSql(table.RelationPerson)
                    + "','" + EscapeSql(table.Url) + "','" + EscapeSql(table.UserKey) + "','" + EscapeSql(table.Sex) + "'," + table.Sequence + "," + table.RTXNumber + "," + table.IsCanDel + "," + table.isMustUseKey + ",'" + table.LocationID + "') "
                    + "end else begin "
                    + "update bap_user set nodeid ='" + table.NodeID + "',GroupID ='" + table.GroupID + "', name = '" + EscapeSql(table.NAME) + "',password='" + EscapeSql(table.PASSWORD) + "'"
                    + ",logon_name='" + EscapeSql(table.LOGON_NAME) + "', telephone='" + EscapeSql(table.TelePhone) + "',RelationPerson='" + EscapeSql(table.RelationPerson) + "',url='" + EscapeSql(table.Url) + "'"
                    + ", userkey = '" + EscapeSql(table.UserKey) + "',sex = '" + EscapeSql(table.Sex) + "',sequence='" + table.Sequence + "'"
                    + ", rtxnumber=" + table.RTXNumber + ",iscandel =" + table.IsCanDel + ",ismustusekey=" + table.isMustUseKey + ",locationid ='" + table.LocationID + "'"
                    + " where user_id ='" + table.User_ID + "' end ";
                mySqlList.Add(strSql);
                DataSource.ExecuteNonQueryLst(ref mySqlList);

                UserCenterService sso = new UserCenterService();
                string serviceurl = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
                sso.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                sso.Url = serviceurl;
                // The trailing comma is trimmed before the split so that no empty role id is
                // inserted. An empty reply skips the rebuild, so any existing local role links are
                // left as they are.
                string roleids = sso.GetBAP_USER_ROLE(table.User_ID.ToString());
                if (roleids != "")
                    Update_SSO_User_Role(roleids.TrimEnd(','), table.User_ID);
            }

        }

        /// <summary>
        /// Deletes all of the user's local role rows, then inserts one row per role id, each with a
        /// fresh USER_ROLE_ID. All statements run as one list with the delete first. The
        /// if-not-exists guard skips an id repeated in the list: "a,b,a" yields two rows.
        /// </summary>
        public void Update_SSO_User_Role(string roleids, Guid User_ID)
        {
            string pk = "";
            ArrayList mySqlList = new ArrayList();
            string strSql = "delete  bap_user_role where user_id='" + User_ID + "'";
            mySqlList.Add(strSql);
            //add new roles
            string[] str = roleids.Split(',');

            for (int i = 0; i < str.Length; i++)
            {
                pk = "if not exists(select * from BAP_USER_ROLE where User_ID= '" + User_ID + "' and Role_ID = '" + EscapeSql(str[i]) + "') ";
                strSql = pk + "insert into BAP_USER_ROLE(USER_ROLE_ID,USER_ID,ROLE_ID) VALUES ('" + System.Guid.NewGuid() + "','" + User_ID + "','" + EscapeSql(str[i]) + "')";
                mySqlList.Add(strSql);

            }

            DataSource.ExecuteNonQueryLst(ref mySqlList);
        }
        #endregion

        /// <summary>
        /// 删除本地员工数据
        /// </summary>
        /// <param name="ids">员工ID，多个时为逗号隔开</param>
        public void Delete(String ids)
        {
            // Takes one user id or a comma-separated list and deletes each id with its own escaped
            // statement.
            if (ids.IndexOf(",") > 0)
            {
                string[] userIDs = ids.Split(',');
                for (int i = 0; i < userIDs.Length; i++)
                {
                    string strSql = string.Format("delete from BAP_user where user_ID='{0}'", EscapeSql(userIDs[i]));
                    DataSource.ExecuteNonQuery(strSql);

                }
            }
            else
            {
                string strSql = string.Format("delete from BAP_user where user_id='{0}'", EscapeSql(ids));
                DataSource.ExecuteNonQuery(strSql);
            }
        }
        public DataTable GET_USER_SYSTEM(string sessionUSER)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            // Returns the first table of the service's system list for the given session user.
            System.Data.DataTable dt = strv.GET_USER_SYSTEM(sessionUSER).Tables[0];
            return dt;

        }
    }

    /// <summary>
    /// Holds the result of UpdateSSOUser. It stays false with an empty message unless the reply
    /// parses as a flag and message pair.
    /// </summary>
    public class UserOption
    {
        private bool _issuccess = false;
        private string _opmess = "";
        public Boolean IsSuccess
        {
            get { return this._issuccess; }
            set { this._issuccess = value; }
        }
        public String OpMess
        {
            get { return this._opmess; }
            set { this._opmess = value; }
        }
        public UserOption()
        { }
    }
}
