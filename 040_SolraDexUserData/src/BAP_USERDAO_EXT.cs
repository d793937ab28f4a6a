/*
 * Extends the base user data-access class with local lookups by logon name or user key, and with
 * calls to a remote user-centre web service that run only while the IsSSO switch is on. The SSO
 * user lookups ask the service for a user ID and look it up in the local BAP_USER table. If the
 * user is absent, they copy the service's user row into a new local user and rewrite its role
 * links through BAP_USER_ROLEDAO.Update_SSO_User_Role. Each service method builds a fresh client
 * pointed at the SSO_ServicePath app setting with no proxy. The session and factory fields used
 * here are inherited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using NHibernate;
using System.Xml.Serialization;
using log4net;
using System.Configuration;
namespace SolraDex.User.Data
{
        public class BAP_USERDAO_EXT : BAP_USERDAO
        {
            /// <summary>
            /// Off by default, so every SSO method returns null without contacting the service
            /// until a caller sets IsSSO to true.
            /// </summary>
            private bool IsSSOservice=false;
            public BAP_USERDAO_EXT()
            { }
            /// <summary>
            /// 根据登录名查询用户
            /// </summary>
            /// <param name="user"></param>
            /// <returns></returns>
            public BAP_USER CheckUser(string user)
            {
                // Opens a new session and stores it in the inherited session field. The name is
                // bound as a query parameter, and a null name is sent as an empty string.
                session = factory.OpenSession();
                IList list = session.Find("from BAP_USER a where a.LOGON_NAME=?", user ?? "", NHibernateUtil.String);
                // If several users share the logon name, the first row returned is used; no match
                // gives null.
                if (list.Count>0)
                    return (BAP_USER)list[0];
                else
                    return null;
            }
            /// <summary>
            /// 根据用户key查询用户
            /// </summary>
            /// <param name="userKey"></param>
            /// <returns></returns>
            public BAP_USER CheckUserByUserkey(string userKey)
            {
                session = factory.OpenSession();
                // Same pattern as CheckUser, matching on UserKey instead of LOGON_NAME.
                IList list = session.Find("from BAP_USER a where a.UserKey=?", userKey ?? "", NHibernateUtil.String);
                if (list.Count > 0)
                    return (BAP_USER)list[0];
                else
                    return null;
            }
            /// <summary>
            /// 根据SSO UserID判断本系统准用户是否存在，存在的话返回此用户，不存在的话同步创建用户后返回
            /// </summary>
            /// <param name="nodeID"></param>
            /// <param name="ssokey"></param>
            /// <returns></returns>
            public BAP_USER CheckSSoUserID(string nodeID,string ssokey)
            {
                //添加采集点号为空的时候调用此接口，使其得到User_ID = "00000000-0000-0000-0000-000000000000"。不再抛错。
                string str_userid = "00000000-0000-0000-0000-000000000000";
                if (IsSSOservice == true)
                {
                    SolraDex.User.Data.SSOWebService.UserCenterService _ssoservice = new SolraDex.User.Data.SSOWebService.UserCenterService();
                    // AppSettings gives null for a missing key, so ToString throws a
                    // NullReferenceException when SSO_ServicePath is not configured.
                    string URL = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                    // An empty proxy makes the client connect straight to the service URL instead
                    // of going through the default proxy.
                    _ssoservice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                    _ssoservice.Url = URL;

                    str_userid = _ssoservice.SSO_GET_USER_ID(nodeID, ssokey);

                    // A reply that is null, empty or not exactly 36 characters (the length of a
                    // hyphenated GUID such as the fallback value) is replaced by the fallback ID
                    // before parsing.
                    if (string.IsNullOrEmpty(str_userid) || str_userid.Length != 36)
                    {
                        //添加采集点号为空的时候调用此接口，使其得到User_ID = "00000000-0000-0000-0000-000000000000"。不再抛错。
                        str_userid = "00000000-0000-0000-0000-000000000000";
                    }
                    session = factory.OpenSession();
                    IList list;
                    try
                    {
                        // A 36-character reply that is not valid GUID text still makes this
                        // constructor throw; the finally block closes the session before the
                        // exception reaches the caller.
                        Guid guser = new Guid(str_userid);
                        // The Guid is formatted into the HQL text in its hyphenated lower-case
                        // form, so it compares against User_ID as a quoted literal.
                        list = session.Find(string.Format("from BAP_USER a where a.User_ID='{0}'", guser));
                    }
                    finally
                    {
                        session.Close();
                    }
                    // An existing local user is returned as is, and the service is not asked for
                    // its details or roles.
                    if (list.Count > 0)
                        return (BAP_USER)list[0];
                    else
                    {
                        //如果本系统中该用户未保存过，取得用户信息，保存用户信息并创建用户角色关系
                        DataTable dt = _ssoservice.SSO_User_Relation(nodeID, ssokey).Tables[0];
                        // User fields come from the first row only; later rows contribute just
                        // their Role_ID. An empty table makes Rows[0] throw here, outside the try
                        // below, so the caller gets an exception rather than null.
                        DataRow dr = dt.Rows[0];

                        BAP_USER user = new BAP_USER();
                        BAP_USERDAO UserDao = new BAP_USERDAO();
                        BAP_USER_ROLEDAO UserRoleDao = new BAP_USER_ROLEDAO();
                        string _rolelist = "";

                        // These direct casts need the columns to hold Guid and int values. A
                        // DBNull or another type throws InvalidCastException, also outside the
                        // try.
                        user.GroupID = (Guid)dr["GroupID"];
                        user.User_ID = (Guid)dr["User_ID"];
                        user.LOGON_NAME = dr["LOGON_NAME"].ToString();
                        user.NAME = dr["NAME"].ToString();
                        user.NodeID = (Guid)dr["NodeID"];
                        user.PASSWORD = dr["PASSWORD"].ToString();
                        user.RelationPerson = dr["RelationPerson"].ToString();
                        user.RTXNumber = (int)dr["RTXNumber"];
                        user.Sequence = (int)dr["Sequence"];
                        user.Sex = dr["Sex"].ToString();
                        user.Url = dr["url"].ToString();
                        user.UserKey = dr["userKey"].ToString();
                        user.TelePhone = dr["TelePhone"].ToString();

                        // Placeholder only; it is replaced by the object UserDao.Save returns, and
                        // that object's User_ID is what the role links use.
                        BAP_USER _returnuser = new BAP_USER();
                        try
                        {
                            _returnuser = UserDao.Save(user);
                            // Joins every row's Role_ID with commas. For example, rows holding R1
                            // and R2 give "R1,R2," and TrimEnd turns this into "R1,R2".
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                _rolelist += dt.Rows[i]["Role_ID"].ToString() + ",";
                            }
                            // Deletes all existing role links for the saved user, then inserts one
                            // link per listed role.
                            UserRoleDao.Update_SSO_User_Role(_rolelist.TrimEnd(','), _returnuser.User_ID);
                        }
                        catch (Exception)
                        {
                            // Any exception from saving the user or writing its roles is
                            // swallowed, and the caller receives null.
                            return null;
                        }
                        return _returnuser;
                    }
                }
                else
                    return null;
            }


        /// <summary>
        /// 根据SSO UserID等参数判断本系统准用户是否存在，存在的话返回此用户，不存在的话同步创建用户后返回
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="ssokey"></param>
        /// <param name="locationid"></param>
        /// <returns></returns>
        public BAP_USER CheckSSoUserID(string nodeID, string ssokey, string locationid)
        { 
            //添加采集点号为空的时候调用此接口，使其得到User_ID = "00000000-0000-0000-0000-000000000000"。不再抛错。
            string str_userid = "00000000-0000-0000-0000-000000000000";
            // Follows the same flow as the two-argument overload. The difference is that both
            // service calls also pass the location ID, the new user gets a LocationID, and blank
            // role IDs are skipped.
            if (IsSSOservice == true)
            {
                SolraDex.User.Data.SSOWebService.UserCenterService _ssoservice = new SolraDex.User.Data.SSOWebService.UserCenterService();
                string URL = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                _ssoservice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                _ssoservice.Url = URL;

                // The service maps node, SSO key and location to a user ID string; the fallback
                // rule below is the same as in the other overload.
                str_userid = _ssoservice.GETUSER_IDAddLocationID(nodeID, ssokey, locationid);
                if (string.IsNullOrEmpty(str_userid) || str_userid.Length != 36)
                {
                    //添加采集点号为空的时候调用此接口，使其得到User_ID = "00000000-0000-0000-0000-000000000000"。不再抛错。
                    str_userid = "00000000-0000-0000-0000-000000000000";
                }
                session = factory.OpenSession();
                IList list;
                try
                {
                    Guid guser = new Guid(str_userid);
                    list = session.Find(string.Format("from BAP_USER a where a.User_ID='{0}'", guser));
                }
                finally
                {
                    session.Close();
                }
                if (list.Count > 0)
                    return (BAP_USER)list[0];
                else
                {
                    //如果本系统中该用户未保存过，取得用户信息，保存用户信息并创建用户角色关系
                    DataTable dt = _ssoservice.SSO_User_RelationAddlocationid(nodeID, ssokey, locationid).Tables[0];
                    DataRow dr = dt.Rows[0];
                    BAP_USER user = new BAP_USER();
                    BAP_USERDAO UserDao = new BAP_USERDAO();
                    BAP_USER_ROLEDAO UserRoleDao = new BAP_USER_ROLEDAO();
                    string _rolelist = "";

                    user.GroupID = (Guid)dr["GroupID"];
                    user.User_ID = (Guid)dr["User_ID"];
                    user.LOGON_NAME = dr["LOGON_NAME"].ToString();
                    user.NAME = dr["NAME"].ToString();
                    user.NodeID = (Guid)dr["NodeID"];
                    user.PASSWORD = dr["PASSWORD"].ToString();
                    user.RelationPerson = dr["RelationPerson"].ToString();
                    user.RTXNumber = (int)dr["RTXNumber"];
                    user.Sequence = (int)dr["Sequence"];
                    user.Sex = dr["Sex"].ToString();
                    user.Url = dr["url"].ToString();
                    user.UserKey = dr["userKey"].ToString();
                    user.TelePhone = dr["TelePhone"].ToString();
                    // Parses the column text, so a DBNull (which becomes an empty string) or
                    // malformed text throws FormatException outside the try.
                    user.LocationID = new Guid(dr["locationid"].ToString());

                    BAP_USER _returnuser = new BAP_USER();
                    try
                    {
                        _returnuser = UserDao.Save(user);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Convert.ToString turns a DBNull cell into an empty string, so rows
                            // without a role are filtered out by the check below.
                            string role_id = Convert.ToString(dt.Rows[i]["Role_ID"]);
                            if (!string.IsNullOrEmpty(role_id))
                            {
                                _rolelist += role_id + ",";
                            }
                        }
                        // When no row carries a role, Update_SSO_User_Role is not called, so it
                        // neither deletes nor inserts any role links.
                        if (!string.IsNullOrEmpty(_rolelist))
                        {
                            UserRoleDao.Update_SSO_User_Role(_rolelist.TrimEnd(','), _returnuser.User_ID);
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    return _returnuser;
                }
            }
            else
                return null;
        }
        /// <summary>
        /// 获取SSO系统中的可访问外部系统
        /// </summary>
        /// <returns></returns>
        public IList Get_OutnodeSystem(Guid userID,Guid nodeID)
        {
            if (IsSSOservice == true)
            {
                SolraDex.User.Data.SSOWebService.UserCenterService _ssoservice = new SolraDex.User.Data.SSOWebService.UserCenterService();
                string URL = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                _ssoservice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                _ssoservice.Url = URL;

                // The service is queried by user ID only; nodeID serves just as a filter on the
                // returned rows.
                DataSet ds = _ssoservice.GET_USER_SYSTEM(userID.ToString());
                // Stores the full, unfiltered table in the ASP.NET session under AliasName.
                // HttpContext.Current is null outside a web request, so this line throws there.
                System.Web.HttpContext.Current.Session["AliasName"] = ds.Tables[0];

                int _count = ds.Tables[0].Rows.Count;
                // An empty reply gives null, whereas a non-empty reply with no matching node gives
                // an empty list.
                if (_count > 0)
                {
                    IList il = new System.Collections.ArrayList(_count);
                    for (int i = 0; i < _count; i++)
                    {
                        // Compares text forms. A Guid-typed NodeID column matches nodeID.ToString
                        // exactly, while text in upper case or without hyphens would not.
                        if (ds.Tables[0].Rows[i]["NodeID"].ToString() == nodeID.ToString())
                        {
                            il.Add(ds.Tables[0].Rows[i]);
                        }
                    }
                    return il;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 根据位置ID从SSO取得可以跳转的系统信息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="nodeID"></param>
        /// <param name="locationid"></param>
        /// <returns></returns>
        public IList Get_OutnodeSystem(Guid userID, Guid nodeID,Guid locationid)
        {
            // Same as the overload above, except that rows are filtered on the locationid column;
            // nodeID is not used.
            if (IsSSOservice == true)
            {
                SolraDex.User.Data.SSOWebService.UserCenterService _ssoservice = new SolraDex.User.Data.SSOWebService.UserCenterService();
                string URL = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                _ssoservice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                _ssoservice.Url = URL;

                DataSet ds = _ssoservice.GET_USER_SYSTEM(userID.ToString());
                System.Web.HttpContext.Current.Session["AliasName"] = ds.Tables[0];

                int _count = ds.Tables[0].Rows.Count;
                if (_count > 0)
                {
                    IList il = new System.Collections.ArrayList(_count);
                    for (int i = 0; i < _count; i++)
                    {
                        // Match is by text form, as in the node filter above.
                        if (ds.Tables[0].Rows[i]["locationid"].ToString() == locationid.ToString())
                        {
                            il.Add(ds.Tables[0].Rows[i]);
                        }
                    }
                    return il;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 通过SSO系统检查用户密码状态，目前由外部系统进行SSO验证
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public IList SSO_CheckUser(string user, string pwd)
        {

            if (IsSSOservice == true)
            {
                SolraDex.User.Data.SSOWebService.UserCenterService _ssoservice = new SolraDex.User.Data.SSOWebService.UserCenterService();
                string URL = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                _ssoservice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                _ssoservice.Url = URL;

                // Passes the name and password to the service unchanged. Each row of the first
                // result table is returned as a DataRow, or null if there are none.
                DataSet ds = _ssoservice.CheckUser(user, pwd);

                int _count = ds.Tables[0].Rows.Count;
                if (_count > 0)
                {
                    IList il = new System.Collections.ArrayList(_count);
                    for (int i = 0; i < _count; i++)
                    {

                        il.Add(ds.Tables[0].Rows[i]);

                    }
                    return il;
                }
                else
                    return null;
            }
            else
                return null;
        }
        /// <summary>
        /// CA验证登录
        /// </summary>
        /// <param name="userkey"></param>
        /// <returns></returns>
        public IList CASSO_CheckUser(string userkey)
        {

            if (IsSSOservice == true)
            {
                SolraDex.User.Data.SSOWebService.UserCenterService _ssoservice = new SolraDex.User.Data.SSOWebService.UserCenterService();
                string URL = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                _ssoservice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                _ssoservice.Url = URL;

                // Sends only the user key to the service; the result is returned in the same
                // row-list form as SSO_CheckUser.
                DataSet ds = _ssoservice.CACheckUser(userkey);

                int _count = ds.Tables[0].Rows.Count;
                if (_count > 0)
                {
                    IList il = new System.Collections.ArrayList(_count);
                    for (int i = 0; i < _count; i++)
                    {

                        il.Add(ds.Tables[0].Rows[i]);

                    }
                    return il;
                }
                else
                    return null;
            }
            else
                return null;
        }


        /// <summary>
        /// 设置是否访问SSO接口
        /// </summary>
        public bool IsSSO
        {
            // Setting this turns every SSO method in this class on or off for this instance only.
            set { IsSSOservice = value; }
            get { return IsSSOservice; }
        }

    }

}
