// SSO user-centre stand-in (stubs/SsoUserCenter): a plain ASMX service on the site itself (web/sso/UserCenterService.asmx)
// answering the operations the user sync calls, from this installation's own users and nodes.
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.Services;

namespace SsoUserCenter
{
    /// <summary>
    /// The user centre the project's UserCenterService proxy talks to (same SOAP namespace and actions),
    /// serving users and nodes from the site's own database (DBConStr).
    /// </summary>
    [WebService(Namespace = "http://203.0.113.10:106/SSOService.asmx")]
    [WebServiceBinding(Name = "UserCenterServiceSoap", Namespace = "http://203.0.113.10:106/SSOService.asmx")]
    public class UserCenterService : WebService
    {
        private static DataSet Query(string sql, params SqlParameter[] args)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(args);
                DataSet ds = new DataSet("NewDataSet");
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        /// <summary>All nodes for an empty nodeid, else that node.</summary>
        [WebMethod]
        public DataSet GetNodes(string nodeid)
        {
            if (string.IsNullOrEmpty(nodeid))
                return Query("select * from Z_NodeTree order by FullName");
            return Query("select * from Z_NodeTree where NodeID=@n", new SqlParameter("@n", new Guid(nodeid)));
        }

        /// <summary>
        /// The users of a node, optionally of one group and matching a name/logon-name search;
        /// orderby names a BAP_USER column (else the user centre's order, Sequence).
        /// </summary>
        [WebMethod]
        public DataSet GetPageBAP_USER(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid)
        {
            string sql = "select * from BAP_USER where NodeID=@n";
            if (!string.IsNullOrEmpty(strGroupID)) sql += " and GroupID=@g";
            if (!string.IsNullOrEmpty(searchdetail)) sql += " and (NAME like @s or LOGON_NAME like @s)";
            DataSet ds = Query(sql + " order by Sequence, LOGON_NAME",
                new SqlParameter("@n", new Guid(CurrentNodeID)),
                new SqlParameter("@g", string.IsNullOrEmpty(strGroupID) ? Guid.Empty : new Guid(strGroupID)),
                new SqlParameter("@s", "%" + searchdetail + "%"));
            if (!string.IsNullOrEmpty(orderby) && ds.Tables[0].Columns.Contains(orderby.Split(' ')[0]))
            {
                ds.Tables[0].DefaultView.Sort = orderby;
                DataTable sorted = ds.Tables[0].DefaultView.ToTable();
                ds.Tables.Clear();
                ds.Tables.Add(sorted);
            }
            return ds;
        }

        /// <summary>"SSOToLocal=nodeid": every user the centre holds for that node.</summary>
        [WebMethod]
        public DataSet getAllUsersByNodeId(string nodeid)
        {
            string[] arg = (nodeid ?? "").Split(new char[] { '=' }, 2);
            if (arg.Length < 2 || arg[0] != "SSOToLocal")
                throw new ArgumentException("unknown request: " + nodeid);
            return Query("select User_ID,NodeID,GroupID,NAME,PASSWORD,LOGON_NAME,TelePhone,RelationPerson,Url,UserKey,Sex,Sequence,RTXNumber from BAP_USER where NodeID=@n",
                new SqlParameter("@n", new Guid(arg[1])));
        }

        static readonly string[] SynTables = { "z_nodetree", "bap_groups", "bap_role", "bap_user", "bap_user_role",
            "bap_role_function_r", "bap_user_function_r", "nodeid_location_r" };

        /// <summary>
        /// Takes a node's local rows of one table (objectName; "LocalToSSO" sends bap_user) into the centre:
        /// rows whose key (the table's first column) the centre lacks are inserted. False, with the reason, on failure.
        /// </summary>
        [WebMethod]
        public bool SynSSOInfo(DataSet ds, string objectName, ref string errorinfo)
        {
            try
            {
                if (objectName == "LocalToSSO") objectName = "bap_user";
                if (Array.IndexOf(SynTables, (objectName ?? "").ToLower()) < 0)
                    throw new ArgumentException("unknown table: " + objectName);
                if (ds == null || ds.Tables.Count == 0) return true;
                DataTable t = ds.Tables[0];
                string cols = "", vals = "";
                foreach (DataColumn c in t.Columns)
                {
                    if (!System.Text.RegularExpressions.Regex.IsMatch(c.ColumnName, "^[A-Za-z_][A-Za-z0-9_]*$"))
                        throw new ArgumentException("bad column: " + c.ColumnName);
                    cols += (cols == "" ? "" : ",") + "[" + c.ColumnName + "]";
                    vals += (vals == "" ? "" : ",") + "@p" + c.Ordinal;
                }
                string key = t.Columns[0].ColumnName;
                foreach (DataRow row in t.Rows)
                {
                    if (Query("select 1 from [" + objectName + "] where [" + key + "]=@k", new SqlParameter("@k", row[0])).Tables[0].Rows.Count > 0)
                        continue;
                    SqlParameter[] args = new SqlParameter[t.Columns.Count];
                    for (int i = 0; i < args.Length; i++) args[i] = new SqlParameter("@p" + i, row[i]);
                    Query("insert into [" + objectName + "](" + cols + ") values(" + vals + ")", args);
                }
                return true;
            }
            catch (Exception e)
            {
                errorinfo = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Associates the listed users (comma-separated User_IDs) with single sign-on: a user without a
        /// UserKey gets one. Returns the ids the centre holds, "" when it holds none of them.
        /// </summary>
        [WebMethod]
        public string associateUser(string strUserList)
        {
            StringBuilder done = new StringBuilder();
            foreach (string item in (strUserList ?? "").Split(','))
            {
                Guid id;
                if (!Guid.TryParse(item.Trim(), out id)) continue;
                DataSet ds = Query("update BAP_USER set UserKey=@k where User_ID=@u and (UserKey is null or UserKey='');"
                    + " select User_ID from BAP_USER where User_ID=@u",
                    new SqlParameter("@k", Guid.NewGuid().ToString()), new SqlParameter("@u", id));
                if (ds.Tables.Count > 0 && ds.Tables[ds.Tables.Count - 1].Rows.Count > 0)
                    done.Append(done.Length > 0 ? "," : "").Append(id.ToString());
            }
            return done.ToString();
        }
    }
}
