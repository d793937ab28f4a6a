/*
 * Reads and changes groups through a remote user-center web service, and keeps copies of group
 * rows in a local bap_groups table. Every service-backed method creates a new UserCenterService
 * and points it at the SSO_ServicePath app setting with an empty proxy. It then calls one service
 * operation and turns the first result table, or a status string, into the return value. The list
 * methods take the current user from the web session key USER_ID, so they need a live HTTP
 * context. Save and DeleteLocal touch only the local table through DataSource, so callers must
 * pair them with the service calls to keep both stores in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolraDex.User.Data.SSOWebService;
using System.Data;
using System.Configuration;
using System.Net;

namespace SolraDex.User.Data
{
    public class SSOBAP_GROUPSDAO
    {
        public SSOBAP_GROUPSDAO()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, and turns
        /// null into an empty string; for example O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Normalizes a group id for a local delete: it trims spaces and stray single quotes,
        /// parses the rest as a Guid and wraps the Guid's canonical text in quotes. Input that is
        /// not a Guid, null included (it becomes ""), makes the Guid constructor throw, so only a
        /// parsed id ever reaches the SQL text.
        /// </summary>
        private static string GroupIdLiteral(string value)
        {
            return "'" + new Guid((value ?? "").Trim().Trim('\'')).ToString() + "'";
        }

        /// <summary>
        /// 根据节点ID及当前员工取得组列表
        /// </summary>
        /// <param name="strNodeID"></param>
        /// <param name="strLocationID"></param>
        /// <returns></returns>
        public DataTable GetSortGroupsAddLocationID(String strNodeID, String strLocationID)
        {
            // Returns every group under the node for the given location, sorted by sequence and
            // limited to what the session user may see.
            UserCenterService strv = new UserCenterService();
            // The indexer returns null when SSO_ServicePath is missing, so ToString throws here;
            // the child-table methods further down fall back to an empty string instead.
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            // An empty web proxy makes the client connect straight to the service, whatever proxy
            // the machine has configured.
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            // Appending "" turns a missing session value into an empty string rather than null;
            // HttpContext.Current itself must not be null.
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

            System.Data.DataTable dt = strv.GetPageBAP_GROUPSSortAddLocationID(strNodeID, " sequence ", usr, strLocationID).Tables[0];
            return dt;
        }

        /// <summary>
        /// 根据节点ID及当前员工取得组列表
        /// </summary>
        /// <param name="strNodeID"></param>
        /// <returns></returns>
        public DataTable GetSortGroups(String strNodeID)
        {
            // Same as the location overload above, but with no location filter.
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

            System.Data.DataTable dt = strv.GetPageBAP_GROUPSSort(strNodeID, " sequence ", usr).Tables[0];
            return dt;

        }

        /// <summary>
        /// Fetches the whole sorted list from the service and pages it in memory. total is set to
        /// the full row count, and the loop copies rows from pageno*pagesize until either the next
        /// page begins or the rows run out. Pages are zero-based: pageno 2 with pagesize 10 over 25
        /// rows returns rows 20 to 24 and sets total to 25. A page past the end gives an empty
        /// list, not null.
        /// </summary>
        public IList SSOGetPageBAP_GROUPSSort(int pageno, int pagesize, ref int total, string orderby, string nodeid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";

            System.Data.DataTable dt = strv.GetPageBAP_GROUPSSort(nodeid, orderby, usr).Tables[0];

            total = dt.Rows.Count;
            IList retList = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                retList.Add(dt.Rows[i]);

            }
            return retList;

        }

        /// <summary>
        /// Pages in memory exactly like the overload above; the only difference is that the service
        /// call is also filtered by locationid.
        /// </summary>
        public IList SSOGetPageBAP_GROUPSSort(int pageno, int pagesize, ref int total, string orderby, string nodeid, string locationid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string usr = System.Web.HttpContext.Current.Session["USER_ID"] + "";


            System.Data.DataTable dt = strv.GetPageBAP_GROUPSSortAddLocationID(nodeid, orderby, usr, locationid).Tables[0];
            total = dt.Rows.Count;
            IList retList = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                retList.Add(dt.Rows[i]);

            }
            return retList;
        }

        /// <summary>
        /// Asks the service to create the group and fills obj.GroupID from the id it returns. A
        /// null or empty id means the service did not create the group, so the method returns null.
        /// A non-empty id that is not a Guid makes the Guid constructor throw.
        /// </summary>
        public BAP_GROUPS AddSSOGroups(BAP_GROUPS obj, string userid, string locationid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;


            string groupid = strv.AddGroupsAddLocationID(obj.GroupName, obj.Description, obj.NodeID.ToString(), obj.ParentID.ToString(), userid, locationid);
            if ((groupid ?? "") == "")
            {
                return null;
            }
            else
            {
                obj.GroupID = new Guid(groupid);
                return obj;
            }
        }

        /// <summary>
        /// Same as the overload above, but creates the group without a location.
        /// </summary>
        public BAP_GROUPS AddSSOGroups(BAP_GROUPS obj, string userid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;

            string groupid = strv.AddGroups(obj.GroupName, obj.Description, obj.NodeID.ToString(), obj.ParentID.ToString(), userid);
            if ((groupid ?? "") == "")
            {
                return null;
            }
            else
            {
                obj.GroupID = new Guid(groupid);
                return obj;
            }
        }

        /// <summary>
        /// Success is judged by text alone: a reply that contains lowercase "error" returns null,
        /// and any other reply returns obj unchanged. The ids are passed as Guids, while LocationID
        /// is sent as its string form.
        /// </summary>
        public BAP_GROUPS UpdateSSOGroups(BAP_GROUPS obj, string adminUser)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string returnvalue = strv.UpdateGroups(obj.GroupName, obj.Description, obj.GroupID, obj.ParentID, obj.NodeID, adminUser, obj.LocationID.ToString());
            if (returnvalue.IndexOf("error") != -1)//if update false,return null
            {
                return null;
            }
            else
                return obj;
        }

        /// <summary>
        /// Builds a BAP_GROUPS from the first row only, or returns null when the service finds no
        /// row. Each column is concatenated with "", so DBNull becomes empty text, which the Guid
        /// constructor then rejects.
        /// </summary>
        public BAP_GROUPS GetBAP_GROUPS(String id)
        {
            
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            System.Data.DataTable dt = strv.GetBAP_GROUPS(id).Tables[0];
            int total = dt.Rows.Count;
            if (total > 0)
            {
                BAP_GROUPS obj = new BAP_GROUPS();
                obj.GroupID = new Guid(dt.Rows[0]["groupid"] + "");
                obj.GroupName = dt.Rows[0]["groupname"] + "";
                obj.NodeID = new Guid(dt.Rows[0]["nodeid"] + "");
                obj.ParentID = new Guid(dt.Rows[0]["parentid"] + "");
                obj.LocationID = new Guid(dt.Rows[0]["locationid"] + "");
                obj.Description = dt.Rows[0]["description"] + "";
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Sends null as the location. The result is true unless the service reply contains
        /// "error".
        /// </summary>
        public bool Delete(String id, String nodeid, String adminUser)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string returnvalue = strv.DeleteGroup(id, nodeid, adminUser, null);
            if (returnvalue.IndexOf("error") != -1)
                return false;
            return true;
        }


        /// <summary>
        /// Same as the overload above, but passes locationid through to the service.
        /// </summary>
        public bool Delete(String id, String nodeid, String adminUser, String locationid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            string returnvalue = strv.DeleteGroup(id, nodeid, adminUser, locationid);
            if (returnvalue.IndexOf("error") != -1)
                return false;
            return true;
        }
        #region 保存（修改或插入）组建
        /// <summary>
        /// Replaces the local copy of a group in two steps: it deletes any row with this groupid,
        /// then inserts the current values. Both statements go to ExecuteNonQueryLst as one list,
        /// and the delete must come first; if the order were swapped, the delete would remove the
        /// row just inserted.
        /// </summary>
        public void Save(BAP_GROUPS obj)
        {
            string strSql = "";
            ArrayList list = new ArrayList();
            //delete duplication 
            strSql = "delete from bap_groups where groupid='" + obj.GroupID.ToString() + "'";
            list.Add(strSql);

            strSql = "insert into bap_groups (groupid,nodeid,groupname,description,parentid,locationid) values ('"
                + obj.GroupID.ToString()
                + "','"
                + obj.NodeID.ToString()
                + "','"
                + EscapeSql(obj.GroupName) + "','"
                + EscapeSql(obj.Description) + "','"
                + obj.ParentID + "','"
                + obj.LocationID + "')";
            list.Add(strSql);
            DataSource.ExecuteNonQueryLst(ref list);

        }
        #endregion


        /// <summary>
        /// Accepts one id or a comma-separated list and deletes each id with its own statement.
        /// Because the statements run one by one, an id that fails to parse throws only after the
        /// earlier ids have already been deleted.
        /// </summary>
        public void DeleteLocal(String groupid)
        {
            if (groupid.IndexOf(",") > 0)
            {
                string[] groupIDs = groupid.Split(',');
                for (int i = 0; i < groupIDs.Length; i++)
                {
                    string strSql = string.Format("delete from BAP_Groups where GroupID={0}", GroupIdLiteral(groupIDs[i]));
                    DataSource.ExecuteNonQuery(strSql);

                }
            }
            else
            {
                string strSql = string.Format("delete from BAP_Groups where GroupID={0}", GroupIdLiteral(groupid));
                DataSource.ExecuteNonQuery(strSql);

            }
        }

        /// <summary>
        /// 取得组织树的下级组，未指定组时取根节点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public DataTable GetBAP_GroupsChildTable(String nodeid, String groupid)
        {

            // This empty table is only a placeholder; both branches below replace it with the
            // service result.
            DataTable dt = new DataTable();

            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            // A null or empty groupid selects the node's root groups; otherwise the method returns
            // the direct children of groupid.
            if ((groupid ?? "") != "")
            {
                dt = strv.GetBAP_GroupsChildTable(nodeid, groupid).Tables[0];
            }
            else
            {
                dt = strv.GetBAP_GROUPSRoot(nodeid).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Same root-or-children choice as the overload above, with both service calls also
        /// filtered by locationID.
        /// </summary>
        public DataTable GetBAP_GroupsChildTable(String nodeid, String groupid, String locationID)
        {

            DataTable dt = new DataTable();
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            if ((groupid ?? "") != "")
            {
                dt = strv.GetBAP_GroupsChildTableAddLocationID(nodeid, groupid, locationID).Tables[0];
            }
            else
            {
                dt = strv.GetBAP_GROUPSRootAddLocationID(nodeid, locationID).Tables[0];
            }
            return dt;
        }
        public String GetNodeName(string nodeid)
        {
            UserCenterService strv = new UserCenterService();
            string selfServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
            strv.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            strv.Url = selfServicePath;
            // Takes the name from the first row of the node lookup, so an empty result throws
            // instead of returning null.
            DataRow dr = strv.GetNodes(nodeid).Tables[0].Rows[0];
            return dr["name"].ToString();
        }
    }
}
