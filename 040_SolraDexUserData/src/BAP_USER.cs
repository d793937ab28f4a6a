/*
 * Holds a user's data, and several property getters fetch related data by querying when they are
 * read. Plain fields cover identity, node, group, login name, password, contact details, sex,
 * sequence and flags, and a new instance gets a fresh User_ID. GroupName, RoleIDlst and RoleInfo
 * choose their source by the web session's SSOLOGON value: "Yes" means the SSO group class or the
 * UserCenterService web service, anything else means the local data classes or SQL. Node and Role
 * query the database on each read, so reading these properties costs round trips and, except Node,
 * needs a current HttpContext session.
 */
using System;
using System.Data;

namespace SolraDex.User.Data
{
	/// <summary>
	/// BAP_USER实体类
	/// </summary>
	public class BAP_USER
	{
        public BAP_USER()
        {
        }

        private Guid nodeID;
        private Guid groupID;
        private string groupname;
        private BAP_ROLE role;
        private Guid locationID;
        /// <summary>
        /// Each new instance gets a random id, which is also the key used by the role and group
        /// lookups below.
        /// </summary>
        private Guid user_ID = Guid.NewGuid();
        private string nAME = "";
        private string url = "";
        private string pASSWORD = "";
        private string lOGON_NAME = "";
        private string userKey = "";

        private string telePhone = "";
        private string relationPerson = "";
        private string strSex = "男";
        private int iSequence = 0;

        private int iRTXNumber = 0;

        /// <summary>
        /// Cache for RoleIDlst; it only holds across reads in SSO mode, because the local path
        /// recomputes it every time.
        /// </summary>
        private string strRoleIDlst = "";
        /// <summary>
        /// Cache for RoleInfo in both modes; it is filled on the first read while empty.
        /// </summary>
        private string strRoleInfo = "";

        private int iscandel = 0;
        private int ismustusekey = 0;
        #region BAP_USER成员

        /// <summary>
        /// 用户ID
        /// </summary>
        public Guid User_ID
        {
            get { return user_ID; }
            set { user_ID = value; }
        }

        /// <summary>
        /// 结点ID
        /// </summary>
        public Guid NodeID
        {
            get { return nodeID; }
            set { nodeID = value; }
        }

        /// <summary>
        /// 部门ID
        /// </summary>
        public Guid GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string GroupName
        {
            get
            {

                // Concatenating with "" turns a missing session value into an empty string, so it
                // counts as not SSO instead of throwing.
                if (System.Web.HttpContext.Current.Session["SSOLOGON"] + "" == "Yes")
                {
                    SSOBAP_GROUPSDAO groupdao = new SSOBAP_GROUPSDAO();
                    // Looks the group up on each read; an unknown GroupID gives an empty name
                    // rather than null.
                    BAP_GROUPS entity = groupdao.GetBAP_GROUPS(this.GroupID.ToString());
                    if (entity == null)
                        return "";
                    else
                        return entity.GroupName;
                }
                else
                {
                    BAP_GROUPSDAO groupdao = new BAP_GROUPSDAO();
                    // BAP_GROUPSDAO reads NODE_ID from the session in its constructor, so this
                    // branch also needs that value present.
                    BAP_GROUPS entity = groupdao.GetBAP_GROUPS(this.GroupID.ToString());
                    if (entity == null)
                    {
                        return "";
                    }
                    else
                    {
                        return entity.GroupName;
                    }
                }
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string NAME
        {
            get { return nAME; }
            set { nAME = value; }
        }

        /// <summary>
        /// 个人网页地址
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string PASSWORD
        {
            get { return pASSWORD; }
            set { pASSWORD = value; }
        }

        /// <summary>
        /// 登陆名
        /// </summary>
        public string LOGON_NAME
        {
            get { return lOGON_NAME; }
            set { lOGON_NAME = value; }
        }

        /// <summary>
        /// UserKey 用于与业务系统的单点登陆
        /// </summary>
        public string UserKey
        {
            get { return userKey; }
            set { userKey = value; }
        }

        /// <summary>
        /// 办公电话
        /// </summary>
        public string TelePhone
        {
            get { return telePhone; }
            set { telePhone = value; }
        }

        /// <summary>
        /// 关系联系人
        /// </summary>
        public string RelationPerson
        {
            get { return relationPerson; }
            set { relationPerson = value; }
        }

        /// <summary>
        /// 性别
        /// </summary>
        public string Sex
        {
            get { return strSex; }
            set { strSex = value; }
        }

        /// <summary>
        /// 用于排序的顺序号
        /// </summary>
        public int Sequence
        {
            get { return iSequence; }
            set { iSequence = value; }
        }

        public int RTXNumber
        {
            get { return iRTXNumber; }
            set { iRTXNumber = value; }
        }

        public string RoleIDlst
        {
            get
            {
                if (System.Web.HttpContext.Current.Session["SSOLOGON"] + "" == "Yes")
                {
                    // The web service is called only while the cache is empty, so an empty answer
                    // from it is fetched again on the next read.
                    if (strRoleIDlst == "")
                    {
                        SSOWebService.UserCenterService xt = new SSOWebService.UserCenterService();
                        // A missing SSO_ServicePath setting makes ToString throw
                        // NullReferenceException.
                        string urlRegister = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                        // An empty web proxy makes the call go directly to the service URL without
                        // any configured proxy.
                        xt.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                        xt.Url = urlRegister;
                        strRoleIDlst = xt.GetRoleIDList(this.User_ID.ToString());
                    }
                }
                else
                {
                    BAP_USER_ROLEDAO roleDAO = new BAP_USER_ROLEDAO();
                    // The local path queries on every read and overwrites the cached value each
                    // time.
                    strRoleIDlst = roleDAO.MakeRoleIDsByUserID(this.user_ID.ToString());
                }
                return strRoleIDlst;
            }
        }


        public string RoleInfo
        {
            get
            {
                if (System.Web.HttpContext.Current.Session["SSOLOGON"] + "" == "Yes")
                {
                    if (strRoleInfo == "")
                    {
                        SSOWebService.UserCenterService xt = new SSOWebService.UserCenterService();
                        string urlRegister = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                        xt.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                        xt.Url = urlRegister;
                        strRoleInfo = xt.GetRoleInfoList(this.User_ID.ToString());
                    }
                }
                else
                {
                    if (strRoleInfo == "")
                    {
                        DataRow row = null;
                        // A scalar function select returns one row, so Rows[0] is expected to
                        // exist and RoleInfo holds the function's text for this user.
                        string ssql = "select dbo.GetRoleInfoOfUser('" + this.user_ID.ToString() + "') as RoleInfo";
                        row = DataSource.ExecuteQuery(ssql).Rows[0];
                        strRoleInfo = row["RoleInfo"].ToString();
                    }
                }
                return strRoleInfo;
            }
        }

        public DataRow Node
        {
            get
            {
                string sqlStr = "select * from z_nodetree where nodeid = '" + nodeID + "'";
                // If no z_nodetree row matches nodeID, Rows[0] throws IndexOutOfRangeException.
                return DataSource.ExecuteQuery(sqlStr).Rows[0];
            }
        }
        public BAP_ROLE Role
        {
            get
            {
                // Looks up the user's role link on each read.
                BAP_USER_ROLE user_Role = new BAP_USER_ROLEDAO().GetBAP_USER_ROLEByUserID(this.user_ID);
                if (user_Role == null)
                {
                    // With no link, a fresh BAP_ROLE is returned rather than null, carrying its
                    // own new random ROLE_ID and empty name.
                    return new BAP_ROLE();
                }
                else
                {
                    // Role_ID + "" converts the id to text for the lookup, which returns null when
                    // no BAP_ROLE row has that id.
                    role = new BAP_ROLEDAO().GetBAP_ROLE(user_Role.Role_ID + "");
                    return role;
                }
            }
        }

        public int IsCanDel
        {
            get { return iscandel; }
            set { iscandel = value; }
        }

        public int isMustUseKey
        {
            get { return ismustusekey; }
            set { ismustusekey = value; }
        }

        public Guid LocationID
        {
            get { return locationID; }
            set { locationID = value; }
        }
        #endregion
	}
}
