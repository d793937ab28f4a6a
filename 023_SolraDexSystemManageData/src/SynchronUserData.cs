/*
 * Moves user and permission data between a local database, reached through SqlHelper with the
 * DBConStr connection string, and a remote SSOWebService.UserCenterService whose URL comes from
 * the SSO_ServicePath setting. Each public method builds its own service client, sets an empty
 * proxy and the configured URL, then makes one or more calls. The two GetCurrentNodeOfUser
 * overloads pick local queries from a type keyword. They either hand the result sets to the
 * service table by table or, for SSOToLocal, pull the node's users from the service and write
 * updates and inserts into bap_user. The remaining methods read nodes and users from the service
 * or forward a user list to it.
 */
namespace SolraDex.SystemManage.Data {
    using System.Data;
    using System;
    using SolraDex.BAP.Util;
    using System.Configuration;
    using System.Net;
    using System.Text;
    using System.Collections;
    using System.Net.NetworkInformation;
    
    
    /// <summary>
    /// Holds no state: every call reads configuration afresh and builds a new service client.
    /// </summary>
    public class SynchronUserData {
        public SynchronUserData() { }

        /// <summary>
        /// Prepares text for a quoted literal by doubling each single quote, so O'Neil becomes
        /// O''Neil, and turns null into an empty string. It is used both for SQL sent to SqlHelper
        /// and for DataTable.Select filter expressions, which follow the same doubled-quote rule.
        /// </summary>
        private static string SqlText(string value) {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns true when the requested sync succeeds. LocalToSSO, a single table keyword or all
        /// passes local rows to the service, while SSOToLocal copies the node's users from the
        /// service into bap_user. nodeid filters only the bap_user, bap_role and bap_groups
        /// queries.
        /// </summary>
        public bool GetCurrentNodeOfUser(string nodeid, string type) {
            string selectstr = "";
            // Calling ToString on the looked-up value throws NullReferenceException when the
            // DBConStr key is missing, unlike the + "" form used by the read methods below.
            string ConnSting = ConfigurationManager.AppSettings["DBConStr"].ToString();

            //获取错误信息
            string markinfo = "";
            DataSet dsbap = new DataSet();

            ArrayList tlist = new ArrayList();

            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            // An empty proxy makes the client connect to the service directly, and the configured
            // URL replaces the address the generated client would otherwise use.
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;

            // For single-table keywords the type string itself is later passed to the service as
            // the table name, so the keyword doubles as that name.
            switch (type) {
                case "LocalToSSO":
                    selectstr = "select * from bap_user where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "SSOToLocal":
                    selectstr = "select * from bap_user where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "z_nodetree":
                    selectstr = "select * from z_nodetree";
                    break;
                case "bap_user":
                    selectstr = "select * from bap_user where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "bap_role":
                    selectstr = "select * from bap_role where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "bap_groups":
                    selectstr = "select * from bap_groups where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "bap_user_role":
                    selectstr = "select * from bap_user_role";
                    break;
                case "bap_role_function_r":
                    selectstr = "select * from bap_role_function_r";
                    break;
                case "bap_user_function_r":
                    selectstr = "select * from bap_user_function_r";
                    break;
                case "nodeid_location_r":
                    selectstr = "select * from nodeid_location_r";
                    break;
                // Each entry packs a query and its table name as query,table. For nodeid N1 the
                // groups entry is select * from bap_groups where nodeid='N1',bap_groups.
                case "all":
                    tlist.Add("select * from z_nodetree,z_nodetree");
                    tlist.Add("select * from bap_groups where nodeid='" + SqlText(nodeid) + "',bap_groups");
                    tlist.Add("select * from bap_role where nodeid='" + SqlText(nodeid) + "',bap_role");
                    tlist.Add("select * from bap_user where nodeid='" + SqlText(nodeid) + "',bap_user");
                    tlist.Add("select * from bap_user_role,bap_user_role");
                    tlist.Add("select * from bap_role_function_r,bap_role_function_r");
                    tlist.Add("select * from bap_user_function_r,bap_user_function_r");
                    tlist.Add("select * from nodeid_location_r,nodeid_location_r");
                    break;
            }

            bool isexe = false;
            // Only the all keyword fills tlist, so this loop runs for it alone and every other
            // keyword takes the else branch.
            if (tlist.Count > 0) {
                foreach (string sql in tlist) {
                    // Splitting the groups entry gives bap_groups as type and the filtered select
                    // as selectstr. type is overwritten here, so its original all value is gone
                    // after the first pass.
                    type = sql.Split(',')[1];
                    selectstr = sql.Split(',')[0];
                    dsbap = SqlHelper.ExecuteDataset(ConnSting, CommandType.Text, selectstr);
                    //不返回信息

                    isexe = UserService.SynSSOInfoAddLocationID(dsbap, type, ref markinfo);
                    // Stops at the first table the service rejects. Tables later in the list are
                    // then not sent, while earlier ones have already been sent.
                    if (!isexe)
                        return false;
                }
            }
            else {
                // SSOToLocal flows the other way: remote users for the node are compared with
                // local bap_user rows of the same node, and only the differences are written.
                if (type == "SSOToLocal") {
                    //根据节点得到所有的用户信息
                    DataSet dsToLocal = UserService.getAllUsersByNodeId("SSOToLocal=" + nodeid);
                    dsbap = SqlHelper.ExecuteDataset(ConnSting, CommandType.Text, selectstr);
                    StringBuilder sql = new StringBuilder();
                    foreach (DataRow row in dsToLocal.Tables[0].Rows) {
                        // For each remote user, a local row with the same user_id and an empty
                        // userkey gets only its userkey updated. A user with no local row gets a
                        // full insert of thirteen columns, and a local row with a non-empty
                        // userkey is left untouched. Example: remote U1 with key K1 and local U1
                        // with an empty key yields update bap_user set userkey = 'K1' where
                        // user_id='U1';
                        if (dsbap.Tables[0].Select("user_id='" + SqlText(row["user_id"].ToString()) + "'and userkey = ''").Length > 0)
                            sql.Append("update bap_user set userkey = '" + SqlText(row["userkey"].ToString()) + "' where user_id='" + SqlText(row["user_id"].ToString()) + "';");
                        else if (dsbap.Tables[0].Select("user_id='" + SqlText(row["user_id"].ToString()) + "'").Length == 0)
                            sql.Append("insert into bap_user(user_id,nodeid,groupid,name,password,logon_name,telephone,relationperson,url,userkey,sex,sequence,rtxnumber) values('" + SqlText(row["user_id"].ToString()) + "','" + SqlText(row["nodeid"].ToString()) + "','" + SqlText(row["groupid"].ToString()) + "','" + SqlText(row["name"].ToString()) + "','" + SqlText(row["password"].ToString()) + "','" + SqlText(row["logon_name"].ToString()) + "','" + SqlText(row["telephone"].ToString()) + "','" + SqlText(row["relationperson"].ToString()) + "','" + SqlText(row["url"].ToString()) + "','" + SqlText(row["userkey"].ToString()) + "','" + SqlText(row["sex"].ToString()) + "','" + SqlText(row["sequence"].ToString()) + "','" + SqlText(row["rtxnumber"].ToString()) + "');");
                        else ;
                    }

                    try {
                        // All statements run as one batch separated by semicolons; with no rows
                        // nothing is run, and any failure returns false with no detail.
                        if (sql.Length > 0)
                            SqlHelper.ExecuteNonQuery(ConnSting, CommandType.Text, sql.ToString());
                    }
                    catch (Exception ex) {
                        return false;
                    }
                    // Reaching here means the batch ran or there was nothing to write, including
                    // when the service returned no users.
                    return true;
                }
                else {

                    dsbap = SqlHelper.ExecuteDataset(ConnSting, CommandType.Text, selectstr);
                    //不返回信息
                    isexe = UserService.SynSSOInfo(dsbap, type, ref markinfo);
                }
            }


            // Holds the last service result. For all it is true only if every table was accepted;
            // for a single keyword it is that one call's outcome.
            return isexe;
        }

        /// <summary>
        /// Follows the same steps as the two-argument overload, except that the all loop sends each
        /// table through SynSSOInfo rather than SynSSOInfoAddLocationID.
        /// </summary>
        public bool GetCurrentNodeOfUser(string nodeid, string type, string locationid) {
            string selectstr = "";
            string ConnSting = ConfigurationManager.AppSettings["DBConStr"].ToString();

            //获取错误信息
            string markinfo = "";
            DataSet dsbap = new DataSet();

            ArrayList tlist = new ArrayList();

            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;

            switch (type) {
                case "LocalToSSO":
                    selectstr = "select * from bap_user where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "SSOToLocal":
                    selectstr = "select * from bap_user where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "z_nodetree":
                    selectstr = "select * from z_nodetree";
                    break;
                case "bap_user":
                    selectstr = "select * from bap_user where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "bap_role":
                    selectstr = "select * from bap_role where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "bap_groups":
                    selectstr = "select * from bap_groups where nodeid='" + SqlText(nodeid) + "'";
                    break;
                case "bap_user_role":
                    selectstr = "select * from bap_user_role";
                    break;
                case "bap_role_function_r":
                    selectstr = "select * from bap_role_function_r";
                    break;
                case "bap_user_function_r":
                    selectstr = "select * from bap_user_function_r";
                    break;
                case "nodeid_location_r":
                    selectstr = "select * from nodeid_location_r";
                    break;
                case "all":
                    tlist.Add("select * from z_nodetree,z_nodetree");
                    tlist.Add("select * from bap_groups where nodeid='" + SqlText(nodeid) + "',bap_groups");
                    tlist.Add("select * from bap_role where nodeid='" + SqlText(nodeid) + "',bap_role");
                    tlist.Add("select * from bap_user where nodeid='" + SqlText(nodeid) + "',bap_user");
                    tlist.Add("select * from bap_user_role,bap_user_role");
                    tlist.Add("select * from bap_role_function_r,bap_role_function_r");
                    tlist.Add("select * from bap_user_function_r,bap_user_function_r");
                    tlist.Add("select * from nodeid_location_r,nodeid_location_r");
                    break;
            }

            bool isexe = false;
            if (tlist.Count > 0) {
                foreach (string sql in tlist) {
                    type = sql.Split(',')[1];
                    selectstr = sql.Split(',')[0];
                    dsbap = SqlHelper.ExecuteDataset(ConnSting, CommandType.Text, selectstr);
                    //不返回信息
                    isexe = UserService.SynSSOInfo(dsbap, type, ref markinfo);
                    if (!isexe)
                        return false;
                }
            }
            else {
                if (type == "SSOToLocal") {
                    //根据节点得到所有的用户信息
                    DataSet dsToLocal = UserService.getAllUsersByNodeId("SSOToLocal=" + nodeid);
                    dsbap = SqlHelper.ExecuteDataset(ConnSting, CommandType.Text, selectstr);
                    StringBuilder sql = new StringBuilder();
                    foreach (DataRow row in dsToLocal.Tables[0].Rows) {
                        if (dsbap.Tables[0].Select("user_id='" + SqlText(row["user_id"].ToString()) + "'and userkey = ''").Length > 0)
                            sql.Append("update bap_user set userkey = '" + SqlText(row["userkey"].ToString()) + "' where user_id='" + SqlText(row["user_id"].ToString()) + "';");
                        else if (dsbap.Tables[0].Select("user_id='" + SqlText(row["user_id"].ToString()) + "'").Length == 0)
                            sql.Append("insert into bap_user(user_id,nodeid,groupid,name,password,logon_name,telephone,relationperson,url,userkey,sex,sequence,rtxnumber) values('" + SqlText(row["user_id"].ToString()) + "','" + SqlText(row["nodeid"].ToString()) + "','" + SqlText(row["groupid"].ToString()) + "','" + SqlText(row["name"].ToString()) + "','" + SqlText(row["password"].ToString()) + "','" + SqlText(row["logon_name"].ToString()) + "','" + SqlText(row["telephone"].ToString()) + "','" + SqlText(row["relationperson"].ToString()) + "','" + SqlText(row["url"].ToString()) + "','" + SqlText(row["userkey"].ToString()) + "','" + SqlText(row["sex"].ToString()) + "','" + SqlText(row["sequence"].ToString()) + "','" + SqlText(row["rtxnumber"].ToString()) + "');");
                        else ;
                    }

                    try {
                        if (sql.Length > 0)
                            SqlHelper.ExecuteNonQuery(ConnSting, CommandType.Text, sql.ToString());
                    }
                    catch (Exception ex) {
                        return false;
                    }
                    return true;
                }
                else {
                    dsbap = SqlHelper.ExecuteDataset(ConnSting, CommandType.Text, selectstr);
                    //不返回信息
                    isexe = UserService.SynSSOInfo(dsbap, type, ref markinfo);
                }
            }


            return isexe;
        }

        /// <summary>
        /// Returns the first table of the service's GetNodes result, called with an empty argument.
        /// </summary>
        public DataTable GetNodeList() {
            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;

            DataTable dt = UserService.GetNodes("").Tables[0];
            return dt;
        }

        /// <summary>
        /// Looks up the node among the systems the service lists for userid. The filter matches the
        /// NodeID column exactly. When no row matches, indexing [0] on the empty result array
        /// throws IndexOutOfRangeException; with several matches only the first is returned.
        /// </summary>
        public DataRow GetNode(string nodeid, string userid) {

            //从统一身份认证者得到它有权限访问的节点信息
            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            // Appending an empty string turns a missing SSO_ServicePath key into an empty URL
            // instead of an exception.
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"] + "";
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;
            DataTable dt = UserService.GET_USER_SYSTEM(userid).Tables[0];
            DataRow dr = dt.Select("NodeID='" + SqlText(nodeid) + "'")[0];
            return dr;
        }

        /// <summary>
        /// Makes the same service call and applies the same filter as the two-argument GetNode.
        /// </summary>
        public DataRow GetNode(string nodeid, string userid, string locationid) {

            //从统一身份认证者得到它有权限访问的节点信息
            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"] + "";
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;
            DataTable dt = UserService.GET_USER_SYSTEM(userid).Tables[0];
            DataRow dr = dt.Select("NodeID='" + SqlText(nodeid) + "'")[0];
            return dr;
        }

        public DataTable GetUserList(string nodeid, string search) {
            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"] + "";
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;
            // Passes search and nodeid as the third and fourth arguments, leaves the other three
            // empty, and returns the first table of the result.
            DataTable dt = UserService.GetPageBAP_USER("", "", search, nodeid, "").Tables[0];
            return dt;

        }

        /// <summary>
        /// Same as the two-argument GetUserList, but calls the AddLocationID variant of the service
        /// with locationid as a sixth argument.
        /// </summary>
        public DataTable GetUserList(string nodeid, string search, string locationid) {
            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"] + "";
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;
            DataTable dt = UserService.GetPageBAP_USERAddLocationID("", "", search, nodeid, "", locationid).Tables[0];
            return dt;

        }

        /// <summary>
        /// Forwards userList unchanged to the service and reports success from its reply text.
        /// </summary>
        public bool associateUser(string userList) {

            SSOWebService.UserCenterService UserService = new SolraDex.SystemManage.Data.SSOWebService.UserCenterService();
            string path = ConfigurationManager.AppSettings["SSO_ServicePath"] + "";
            UserService.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            UserService.Url = path;
            string info = UserService.associateUser(userList);
            // Only an empty reply means failure. Any other text returns true, and so does a null
            // reply, since null does not equal "".
            if (info == "")
                return false;
            else
                return true;

        }
    }
}
