/*
 * Reads and writes the unit (node) tree either through a remote SSO web service or through the
 * local database. The IsSSO flag picks the source, and each method that checks it reads it at call
 * time. On the SSO path a UserCenterService client is built for each call. On the local path SQL
 * text runs through DataSource, or through SqlHelper and SqlConnection using the DBConStr app
 * setting. Get_Node turns a row from either source into a Z_NodeTreeSSO and is reused by name
 * lookup, search and child listing. Saves run duplicate checks on sibling names and logon names
 * before writing, and SaveLocalNode then copies the unit's users, roles and groups to the SSO side
 * through SynSSOBAP.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.User.Data.SSOWebService;
using NHibernate;
namespace SolraDex.User.Data
{
    /// <summary>
    /// Z_NodeTreeSSODAO-增加的扩展类主要是为SSO与本地数据库的切换提供支持
    /// </summary>
    public class Z_NodeTreeSSODAO_EXT : Z_NodeTreeDAO
    {
        /// <summary>
        /// Backs the Table property. SaveNode and GetChildrens take a parameter also named table,
        /// and inside them that parameter hides this field.
        /// </summary>
        private string table;
        /// <summary>
        /// False by default, so every method that checks this flag uses local SQL until a caller
        /// sets IsSSO to true.
        /// </summary>
        private bool IsSSOservice = false;
        public Z_NodeTreeSSODAO_EXT() { }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
        /// O'Neil becomes O''Neil. Null is returned as null, and string concatenation or
        /// string.Format then renders it as empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits on dots and brackets each part, doubling any closing bracket inside it. For
        /// example dbo.z_nodetree becomes [dbo].[z_nodetree] and a]b becomes [a]]b]. An empty part
        /// such as the middle of a..b becomes [], and a null value throws on Split.
        /// </summary>
        private static string QuoteTableName(string value)
        {
            string[] parts = value.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Callers set this before other calls, because Get_Node, SaveNode, Delete_Node,
        /// GetChildren and the other routed methods read it again on every call.
        /// </summary>
        public bool IsSSO
        {
            get { return IsSSOservice; }
            set { IsSSOservice = value; }
        }
        public string Table
        {
            get
            {
                return table;
            }
            set { table = value; }
        }
        /// <summary>
        /// 得到节点名称
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        public string Get_NodeName(string nodeID)
        {
            Z_NodeTreeSSO node = Get_Node(new Guid(nodeID));
            string nodename = "";
            if (node != null) nodename = node.Name;
            return nodename;
        }

        /// <summary>
        /// 得到节点本地标识
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public string GetIsLocal(Guid nodeid)
        {
            // The Guid is written in its default hyphenated form, which contains no quotes, so it
            // is put into the literal without escaping.
            string sql = "select isLocal from z_nodetree where nodeid='" + nodeid + "'";
            string islocal = DataSource.ExecuteScalar(sql).ToString();
            return islocal;
        }
        /// <summary>
        /// 保存节点
        /// </summary>
        /// <param name="table"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public string SaveNode(Z_NodeTreeSSO table, int sign,string adminUser, string CurrNode)
        {
            string ret = "";
            string strIsReg = "";
            // The registration flag becomes the text "1" or "0", because both the comma string and
            // the procedure arguments are built as text.
            if (table.IsRegisted) strIsReg = "1";
            else strIsReg = "0";
            //先验证部门名是否重复
            string sql = "";
            // The check covers only local units under the same parent. Unlike SaveZ_NodeTree, it
            // does not leave out the unit's own NodeID.
            string Strsql = string.Format("select * from z_NodeTree where  islocal=1 and parentid='{0}' and name='{1}'"
                , table.ParentID.ToString(), EscapeSql(table.Name));
            // The sibling-name check runs only when sign is above 0: callers pass 1 for a new unit
            // and 0 for an edit, so an edited unit skips it.
            if (sign > 0 && DataSource.ExecuteQuery(Strsql).Rows.Count > 0) return ret = "1";
            else
            {
                string sql_sub = "";
                // For an edited unit (sign 0), the logon-name check leaves out the unit's own
                // user_id, so its existing admin account does not count as a duplicate. A null
                // User_ID is compared as an empty string.
                if (sign == 0)//新增
                {
                    sql_sub = string.Format("select * from bap_user where logon_name='{0}' and user_id <> '{1}'", EscapeSql(table.Logon_Name.ToString()), EscapeSql(table.User_ID ?? ""));
                }
                else  //当是点击节点保存时
                {
                    // For a new unit, any existing account with this logon name blocks the save.
                    sql_sub = string.Format("select * from bap_user where logon_name='{0}'", EscapeSql(table.Logon_Name.ToString()));
                }
                //判断登录名是否重复
                int check_subinfo = DataSource.ExecuteQuery(sql_sub).Rows.Count;
                if (check_subinfo > 0)//没有唯一性约束时防止存在相同的登录名
                {
                    return ret = "2";  //存在相同的名称
                }
                else
                {
                    // The fields are joined with commas in the order the save expects. The SSO
                    // service receives this string as it stands, while the local branch passes
                    // each field as its own argument.
                    string datas = table.NodeID.ToString() + "," + table.ParentID.ToString() + "," + table.Name + "," +
                                       table.Password + "," + strIsReg + "," + table.Logon_Name + "," +
                                       table.AdminName + "," + table.ContactPhone + "," +
                                       table.Description + "," + table.PhysicalNodeID.ToString() + "," +
                                       table.ComputerID.ToString() + "," + table.NodeType.ToString() + "," +
                                       table.IsGBNode.ToString() + "," + table.IsDYNode.ToString() + "," + sign;
                    
                    // The service gets the single comma string and does its own checks. Its answer
                    // decides the code returned here, so this branch never reaches S_SaveNodeInfo.
                    if (IsSSOservice)
                    {
                        UserCenterService uc = new UserCenterService();
                        // Every SSO call builds a fresh client from the SSO_ServicePath app
                        // setting. If the setting is missing, AppSettings gives null and ToString
                        // throws NullReferenceException.
                        string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                        // The empty proxy makes the request go straight to the service instead of
                        // through the machine's default proxy.
                        uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                        uc.Url = sso_path;
                        // "1", "2" and "3" pass through unchanged, and any other answer, including
                        // null, maps to "g".
                        string gobal = uc.Save_Nodes(datas, adminUser, CurrNode);
                        if (gobal == "1") return ret = "1";
                        else if (gobal == "2") return ret = "2";//存在相同的名称
                        else if (gobal == "3") return ret = "3";
                        else return ret = "g";
                    }
                    else
                    {
                        // Appending "" turns null text fields into empty strings before EscapeSql
                        // and ToString run on them. The fifteen entries follow the same order as
                        // the comma string.
                        string[] dataarrary = new string[] {
                            table.NodeID.ToString(), table.ParentID.ToString(), table.Name + "",
                            table.Password + "", strIsReg, table.Logon_Name + "",
                            table.AdminName + "", table.ContactPhone + "",
                            table.Description + "", table.PhysicalNodeID.ToString(),
                            table.ComputerID.ToString(), table.NodeType.ToString(),
                            table.IsGBNode.ToString(), table.IsDYNode.ToString(), sign.ToString() };
                        // The loop produces exec S_SaveNodeInfo 'v1','v2',...,'v15', with a comma
                        // after every quoted value except the last, so each value is escaped and
                        // quoted the same way.
                        sql = "exec S_SaveNodeInfo ";
                        for (int i = 0; i < dataarrary.Length; i++)
                        {
                            if (i == dataarrary.Length - 1)
                                sql = sql + "'" + EscapeSql(dataarrary[i].ToString()) + "'";
                            else
                                sql = sql + "'" + EscapeSql(dataarrary[i].ToString()) + "',";
                        }
                        // Success is judged by the procedure returning at least one row. An empty
                        // result gives "g".
                        if (DataSource.ExecuteQuery(sql).Rows.Count > 0) return ret = "3";
                        else return ret = "g";
                    }
                }
            }
        }

        /// <summary>
        /// 保存单位到主单位数据库
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public string SaveZ_NodeTree(Z_NodeTreeSSO table)
        {
            // Unlike SaveNode, this method always goes to the SSO service, whatever IsSSO holds.
            // It returns "1" for a duplicate sibling name, "2" for a taken admin name, "3" when
            // the service accepts the statement and "5" when it does not.
            string ret = "";
            //先验证部门名是否重复
            string sql = string.Format("select * from z_NodeTree where islocal=1 and parentid='{0}' and name='{1}' and nodeid <>'{2}'"
                , table.ParentID.ToString(), EscapeSql(table.Name), table.NodeID.ToString());
            // The unit's own NodeID is left out here, so saving a unit under its current name does
            // not count as a duplicate.
            if (DataSource.ExecuteQuery(sql).Rows.Count > 0) return ret = "1";
            else
            {
                //验证ssoAdmin是否重复
                string str = string.Format("select * from bap_user where logon_name='{0}'", EscapeSql(table.AdminName.ToString()));
                // The unit's AdminName is checked against logon names already in the local
                // bap_user table.
                int check = DataSource.ExecuteQuery(str).Rows.Count;
                if (check > 0) return ret = "2";  //存在相同的名称
                else
                {
                    //sso口中的插入
                    string StrSql = "exec s_SSOAddZ_NodeTree ";
                    // Eleven quoted arguments with the registration flag fixed at 0. The Guids are
                    // unescaped because their text has no quotes, and no logon name or GB/DY flags
                    // are sent.
                    StrSql += "'" + table.NodeID.ToString() + "','" + table.ParentID.ToString() + "','" + EscapeSql(table.Name) + "','" +
                               EscapeSql(table.Password) + "','" + 0 + "','" + EscapeSql(table.AdminName) + "','" +
                               EscapeSql(table.ContactPhone) + "','" + EscapeSql(table.Description) + "','" +
                              table.PhysicalNodeID.ToString() + "','" + EscapeSql(table.ComputerID.ToString()) + "','" +
                              table.NodeType.ToString()+"'";

                    UserCenterService uc = new UserCenterService();
                    string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                    uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                    uc.Url = sso_path;
                    // The statement is built here but run through the service's SaveZ_Nodes, and
                    // only its boolean answer is used.
                    if (uc.SaveZ_Nodes(StrSql)) return "3"; 
                    else return "5";
                }
            }
        }
        /// <summary>
        /// 保存本地数据库节点
        /// </summary>
        /// <param name="table"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public void SaveLocalNode(Z_NodeTreeSSO table, int sign)
        {
            // Writes the unit locally through S_SaveNodeInfo with twelve arguments (no logon name
            // or GB/DY flags), then copies its accounts to the SSO side. The sync result is not
            // passed back to the caller.
            string ret = "";
            string strIsReg = "";
            if (table.IsRegisted) strIsReg = "1";
            else strIsReg = "0";
            string sql = "exec S_SaveNodeInfo ";

            sql += "'" + table.NodeID.ToString() + "','" + table.ParentID.ToString() + "','" + EscapeSql(table.Name) + "','" +
                               EscapeSql(table.Password) + "','" + strIsReg + "','" + EscapeSql(table.AdminName) + "','" +
                               EscapeSql(table.ContactPhone) + "','" + EscapeSql(table.Description) + "','" +
                              table.PhysicalNodeID.ToString() + "','" + EscapeSql(table.ComputerID.ToString()) + "','" +
                              table.NodeType.ToString() + "','" + sign.ToString()+"'";
            // The procedure's first result row must carry a NodeID column. An empty result makes
            // Rows[0] throw IndexOutOfRangeException before any sync happens.
            DataTable dt = DataSource.ExecuteQuery(sql);
            // The NodeID used for the sync is the one the procedure returns, not the one passed
            // in.
            bool sso=SynSSOBAP(dt.Rows[0]["NodeID"].ToString());
        }
        /// <summary>
        /// 把用户、角色 用户组 等mz数据库数据同步到sso库中
        /// </summary>
        /// <returns></returns>
        public bool SynSSOBAP(string NodeID)
        {
            // Rows are read with SqlHelper on the DBConStr connection string rather than through
            // DataSource.
            string conStr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"].ToString();
            string ret = "";
            bool check=false;
            // Escaped once here because the same value is pasted into all seven statements below.
            NodeID = EscapeSql(NodeID);

            //管理员节点同步(先清除sso口对应的nodeID节点中的user用户)
            string del_sso_nodes = "delete from bap_user where nodeid='" + NodeID + "'";
            //管理员
            string userSql = "select * from bap_user where nodeid='" + NodeID + "' and iscandel='1'";
            string roleSql = "select * from bap_role where nodeid='" + NodeID + "' and iscandel='1'";
            string groupSql = "select * from bap_groups where nodeid='" + NodeID + "'";
            // The = subqueries in this query and the two below expect at most one deletable role
            // and one deletable user per node. More than one makes SQL Server raise an error.
            string role_rSql = "select * from bap_role_function_r where roleid=(select role_id from bap_role where nodeid='" + NodeID + "' and iscandel='1')";
            string user_roleSql = "select * from bap_user_role where user_id=(select user_id from bap_user where nodeid='" + NodeID + "' and iscandel='1') and role_id=(select role_id from bap_role where nodeid='" + NodeID + "' and iscandel='1')";
            string user_rSql = "select * from bap_user_function_r where userid=(select user_id from bap_user where nodeid='" + NodeID + "' and iscandel='1')";

            //同步节点
            UserCenterService uc = new UserCenterService();
            string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
            uc.Url = sso_path;
            // The delete runs first so the users pushed afterwards do not meet the old rows on the
            // SSO side.
            check=uc.SaveZ_Nodes(del_sso_nodes);


            DataSet dsList = new DataSet();
            //这些都是用户所在节点的管理员及管理员角色
            dsList = SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text, groupSql);
            // Groups, then roles, then users, then the link tables that refer to them. Each call
            // gets the DataSet and the target table name, and ret collects the service's message
            // but is never returned.
            check = uc.SynSSOInfo(dsList, "bap_groups", ref ret);
            dsList = SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text, roleSql);
            check = uc.SynSSOInfo(dsList, "bap_role", ref ret);
            dsList = SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text, userSql);
            check = uc.SynSSOInfo(dsList, "bap_user", ref ret);
            dsList = SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text, role_rSql);
            check = uc.SynSSOInfo(dsList, "bap_role_function_r", ref ret);
            dsList = SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text, user_roleSql);
            check = uc.SynSSOInfo(dsList, "bap_user_role", ref ret);
            dsList = SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text, user_rSql);
            check = uc.SynSSOInfo(dsList, "bap_user_function_r", ref ret);
            // check is overwritten after each push, so only the result of the last one,
            // bap_user_function_r, reaches the caller.
            return check;
        }
        /// <summary>
        /// Returns null when nothing is found. The SSO path takes the first row if there is any,
        /// while the local path needs exactly one row, so two matches also give null.
        /// </summary>
        public Z_NodeTreeSSO Get_Node(Guid nodeID)
        {
            if (IsSSOservice)
            {
                UserCenterService uc = new UserCenterService();
                string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                uc.Url = sso_path;
                DataTable node = uc.GetNodes(nodeID.ToString()).Tables[0];
                if (node.Rows.Count > 0)
                {
                    Z_NodeTreeSSO nodetree = new Z_NodeTreeSSO();
                    nodetree.NodeID = new Guid(node.Rows[0]["NodeID"].ToString());
                    nodetree.ParentID = new Guid(node.Rows[0]["ParentID"].ToString());
                    nodetree.FullName = node.Rows[0]["FullName"].ToString();
                    nodetree.Name = node.Rows[0]["Name"].ToString();
                    nodetree.Password = node.Rows[0]["Password"].ToString();
                    // bool.Parse accepts only True or False text, so a null column, which renders
                    // as empty, throws FormatException here and on the other flag columns.
                    nodetree.IsRegisted = bool.Parse(node.Rows[0]["IsRegisted"].ToString());
                    nodetree.AdminName = node.Rows[0]["AdminName"].ToString();
                    nodetree.ContactPhone = node.Rows[0]["ContactPhone"].ToString();
                    nodetree.Description = node.Rows[0]["Description"].ToString();
                    nodetree.ComputerID = node.Rows[0]["ComputerID"].ToString();
                    nodetree.NodeType = byte.Parse(node.Rows[0]["NodeType"].ToString());
                    // The readable type name comes from a separate Z_NodeTreeDAO lookup keyed by
                    // the numeric NodeType.
                    nodetree.NodeName = new Z_NodeTreeDAO().GetNodeTypeName(nodetree.NodeType.ToString());
                    nodetree.IsGBNode = bool.Parse(node.Rows[0]["isgbnode"].ToString());
                    nodetree.IsDYNode = bool.Parse(node.Rows[0]["isdynode"].ToString());
                    // Only the SSO path marks the node as SSO-backed. The local path leaves the
                    // entity's default.
                    nodetree.IsSSO = true;
                    return nodetree;
                }
            }
            else
            {
                DataTable node = new Z_NodeTreeDAO().GetNodetree(nodeID.ToString());
                if (node.Rows.Count == 1)
                {
                    Z_NodeTreeSSO nodetree = new Z_NodeTreeSSO();
                    nodetree.NodeID = new Guid(node.Rows[0]["NodeID"].ToString());
                    nodetree.ParentID = new Guid(node.Rows[0]["ParentID"].ToString());
                    nodetree.FullName = node.Rows[0]["FullName"].ToString();
                    nodetree.Name = node.Rows[0]["Name"].ToString();
                    // The local row carries the password in userpassword, while the SSO row names
                    // it Password.
                    nodetree.Password = node.Rows[0]["userpassword"].ToString();
                    nodetree.IsRegisted = bool.Parse(node.Rows[0]["IsRegisted"].ToString());
                    nodetree.AdminName = node.Rows[0]["AdminName"].ToString();
                    nodetree.ContactPhone = node.Rows[0]["ContactPhone"].ToString();
                    nodetree.Description = node.Rows[0]["Description"].ToString();
                    nodetree.ComputerID = node.Rows[0]["ComputerID"].ToString();
                    nodetree.NodeType = byte.Parse(node.Rows[0]["NodeType"].ToString());
                    nodetree.NodeName = new Z_NodeTreeDAO().GetNodeTypeName(nodetree.NodeType.ToString());
                    nodetree.IsGBNode = bool.Parse(node.Rows[0]["isgbnode"].ToString());
                    nodetree.IsDYNode = bool.Parse(node.Rows[0]["isdynode"].ToString());
                    // Appending "" turns a null or DBNull logon name and user id into empty
                    // strings. SaveNode relies on this when it compares User_ID.
                    nodetree.Logon_Name = node.Rows[0]["Logon_name"] + "";
                    nodetree.User_ID = node.Rows[0]["User_ID"] + "";            
                    return nodetree;
                }
            }
            return null;
        }
        public Z_Node_ZZBDAO Get_NodeInTab(Guid nodeID, string DataTab)
        {
            // Reads the node from the table named by DataTab. The result has only id, parent, name
            // and the table name, and is null unless exactly one row matches.
            DataTable node = new Z_NodeTreeDAO().GetNodeInTab(nodeID.ToString(), DataTab);
            if (node.Rows.Count == 1)
            {
                Z_Node_ZZBDAO nodetree = new Z_Node_ZZBDAO();
                nodetree.NodeID = new Guid(node.Rows[0]["NodeID"].ToString());
                nodetree.ParentID = new Guid(node.Rows[0]["ParentID"].ToString());
                nodetree.FullName = node.Rows[0]["FullName"].ToString();
                nodetree.Name = node.Rows[0]["Name"].ToString();
                nodetree.Table = DataTab;
                return nodetree;
            }
            else return null;
        }
        //得到统一身份认证系统中的管理员用户名
        public string GetAdminName()
        {
            string adminName = "";
            // The SSO path asks the service's GetAdmin. The local path calls the scalar function
            // s_GetZenverexName.
            if (IsSSOservice)
            {
                UserCenterService uc = new UserCenterService();
                string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                uc.Url = sso_path;
                adminName = uc.GetAdmin();
            }
            else
            {
                adminName = DataSource.ExecuteScalar("select dbo.s_GetZenverexName()").ToString();
            }
            return adminName;
        }
        public bool DeletelocalNode(string nodeIDs)
        {
            // A comma at position zero counts as no comma, so such input is sent whole to the
            // single-node branch. For example a,b runs the delete procedure twice, while a,,b also
            // runs it once with an empty id.
            if (nodeIDs.IndexOf(",") > 0)
            { 
                //删除多个
                string[] node = nodeIDs.Split(',');
                for (int i = 0; i < node.Length; i++)
                {
                    string sql = "exec bdrj_DeleteNode '" + EscapeSql(node[i].ToString()) + "'";
                    DataSource.ExecuteNonQuery(sql);
                }
                // True is returned whenever no call throws. The procedure's own outcome is not
                // read.
                return true;
            }
            else
            {
                //单个
                string sql = "exec bdrj_DeleteNode '" + EscapeSql(nodeIDs) + "'";
                DataSource.ExecuteNonQuery(sql);
                return true;
            }
        }
        public ArrayList CheckDeleteNodes(string NodeIDs)
        {
            string[] ArrNodeIDs;
            ArrayList al = new ArrayList();
            // Same split rule as DeletelocalNode, so both methods see the same list of ids for the
            // same input.
            if (NodeIDs.IndexOf(",") > 0)
            {
                ArrNodeIDs = NodeIDs.Split(',');
            }
            else
            {
                string[] NodeArr = { NodeIDs };
                ArrNodeIDs = NodeArr;
            }
            SqlConnection conn;
            // One connection is opened for all checks. Close is reached only if no check throws,
            // because nothing catches errors here.
            conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            conn.Open();

            for (int i = 0; i < ArrNodeIDs.Length; i++)
            {
                //讲节点ID作为入口参数传入储存过程
                SqlCommand cmd = new SqlCommand("bdrj_CheckBeforeDeleteNode", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parm = cmd.Parameters.Add("@strNodeID", SqlDbType.UniqueIdentifier);
                // Each id must parse as a Guid, or the loop stops with FormatException.
                parm.Value = new Guid(ArrNodeIDs[i].ToString());
                parm = cmd.Parameters.Add("@outcheckInfo", SqlDbType.NVarChar, 4000);
                parm.Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // An output left null reads as DBNull, which renders as empty, so only nodes with
                // a non-empty message add an entry. An empty list means every node passed.
                if (cmd.Parameters["@outcheckInfo"].Value.ToString() != "")
                {
                    //返回节点中存在的不可删除信息
                    al.Add(cmd.Parameters["@outcheckInfo"].Value.ToString());
                }
            }
            conn.Close();
            return al;
        }
        public bool Delete_Node(string nodeIDs, string adminUser, string CurrNode)
        {
            if (IsSSOservice)
            {
                UserCenterService uc = new UserCenterService();
                string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                uc.Url = sso_path;
                // Only the exact answer success counts as deleted. The local path goes through
                // DeletelocalNode, which returns true whenever it does not throw.
                if (uc.delete_Nodes(nodeIDs, adminUser, CurrNode) == "success") return true;
                else return false;
            }

            else
            {
                return DeletelocalNode(nodeIDs);
            }
        }
        //根据节点名称得到子节点
        public IList GetNodeSearch(string name, string nodeid)
        {
            // results1 holds every name match, and results keeps those whose ancestor chain
            // reaches nodeid.
            IList results = new ArrayList();
            IList results1 = new ArrayList();
            DataTable nodes = null;
            if (IsSSOservice == true)
            {
                UserCenterService uc = new UserCenterService();
                string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                uc.Url = sso_path;
                nodes = uc.GetSSOAllNodeName(name).Tables[0];
            }
            else
            {
                // Only quotes are escaped, so % and _ typed in the name still act as LIKE
                // wildcards.
                string sql = "select * from z_nodetree where islocal=1 and name like '%" + EscapeSql(name) + "%'";
                nodes = DataSource.ExecuteQuery(sql);
            }
            for (int i = 0; i < nodes.Rows.Count; i++)
            {
                Z_NodeTreeSSO node = new Z_NodeTreeSSO();
                node.NodeID = new Guid(nodes.Rows[i]["NodeID"].ToString());
                node.ParentID = new Guid(nodes.Rows[i]["ParentID"].ToString());
                node.Name = nodes.Rows[i]["Name"].ToString();
                results1.Add(node);
            }
            // The ids compare as text. Guid.ToString gives lowercase hyphenated form, so nodeid
            // must use that form to match.
            foreach (Z_NodeTreeSSO node in results1)
            {
                string nodeID = node.NodeID.ToString();
                string parentID = node.ParentID.ToString();
                // This loop climbs from each match through its parents. It stops with a hit when
                // it reaches nodeid and with no hit when it reaches the all-zero Guid used as the
                // root parent, or a node whose parent is that Guid. Each step needs the parent row
                // to exist, or Rows[0] throws.
                do
                {
                    // Example: match C has parent B, and B has parent A, where A is nodeid. Step
                    // one fetches B, step two fetches A, and the third pass sees nodeID equal to A
                    // and adds C. A match that is nodeid itself is added on the first pass.
                    if (nodeID == nodeid)
                    {
                        results.Add(node);
                        break;
                    }
                    else if (nodeID == "00000000-0000-0000-0000-000000000000" || parentID == "00000000-0000-0000-0000-000000000000")
                    {
                        break;
                    }
                    else
                    {
                        DataTable childnode = null;
                        if (IsSSOservice == true)
                        {
                            UserCenterService uc = new UserCenterService();
                            string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                            uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                            uc.Url = sso_path;
                            childnode = uc.GetSSOAllNodeID(parentID).Tables[0];
                        }
                        else
                        {
                            string strSql = "select nodeid,parentid from z_nodetree where islocal=1 and nodeid='" + EscapeSql(parentID) + "'";
                            childnode = DataSource.ExecuteQuery(strSql);
                        }
                        // The parent's own id and parent replace the current pair, so the next
                        // pass looks one level higher.
                        nodeID = childnode.Rows[0]["nodeid"].ToString();
                        parentID = childnode.Rows[0]["parentid"].ToString();
                    }
                } while (nodeID != "00000000-0000-0000-0000-000000000000");
            }
            return results;
        }
        public IList Get_Nodesearch(string strname, string nodeID)
        {
            IList resultsSerach = new ArrayList();
            Z_NodeTreeSSO node;
            IList listSerach = new ArrayList();
            int i = 0;
            // The search covers the node and its Children only, not deeper levels.
            node = Get_Node(new Guid(nodeID));//获取主节点 
            if (node != null)
            {
                resultsSerach.Add(node);
                foreach (Z_NodeTreeSSO roleNode in node.Children)
                {
                    resultsSerach.Add(roleNode);
                }
                foreach (Z_NodeTreeSSO roleNode in resultsSerach)
                {
                    // The equality test adds nothing beyond the IndexOf test, which already covers
                    // an exact match. An empty strname matches every name, and a null Name throws.
                    if (roleNode.Name == strname || roleNode.Name.IndexOf(strname, 0) >= 0)
                    {
                        // Each match is fetched again through Get_Node, so the list holds fresh
                        // copies rather than the entries gathered above.
                        node = Get_Node(roleNode.NodeID);
                        listSerach.Add(node);
                        i++;
                    }
                }
            }
            // Null, not an empty list, when nothing matches.
            if (i > 0) return listSerach;
            else return null;
        }
        public IList GetChildren(Guid nodeID)
        {
            Z_NodeTreeSSO node;
            IList results = new ArrayList();
            int temp = 0;
            if (IsSSOservice)
            {
                UserCenterService uc = new UserCenterService();
                string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                uc.Url = sso_path;
                // Each child id the service returns costs one more Get_Node service call. A child
                // Get_Node cannot find is added as null.
                DataSet ds = uc.GetChildrenNodes(nodeID.ToString());
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        node = Get_Node(new Guid(ds.Tables[0].Rows[i]["NodeID"].ToString()));
                        results.Add(node);
                        temp++;
                    }
                }
            }
            else
            {
                // The local path loads the whole node list and filters it in memory. Self-parented
                // nodes are left out so a node is never its own child.
                IList nodes = GetZ_NodeTree();
                foreach (Z_NodeTree node_Temp in nodes)
                {
                    if (node_Temp.ParentID == nodeID && node_Temp.NodeID != nodeID)
                    {
                        node = Get_Node(node_Temp.NodeID);
                        results.Add(node);
                        temp++;
                    }
                }
            }
            // Null, not an empty list, when there are no children. Callers must check for null
            // before iterating.
            if (temp > 0) return results;
            else return null;
        }
        public IList GetChildrens(Guid nodeID, string table)
        {
            IList results = new ArrayList();
            Z_Node_ZZBDAO node = new Z_Node_ZZBDAO();
            int temp = 0;
            // Works like the local path of GetChildren but on the named table, with each child
            // built by Get_NodeInTab.
            IList nodes = GetZ_Node_ZENVEREX(table, nodeID.ToString());
            foreach (Z_Node_ZENVEREX node_Temp in nodes)
            {
                if (node_Temp.ParentID == nodeID && node_Temp.NodeID != nodeID)
                {
                    node = Get_NodeInTab(node_Temp.NodeID, table);
                    results.Add(node);
                    temp++;
                }
            }
            if (temp > 0) return results;
            else return null;
        }
        /// <summary>
        /// 根据当前节点的角色权限进行分页节点查询
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <returns>返回的是 DataRow集合</returns>
        public IList GetPageNodeByGroupID(int pageno, int pagesize, ref int total, string nodeid)
        {
            DataTable dt = new DataTable();
            IList itemList = null;
            if (IsSSOservice)
            {
                UserCenterService uc = new UserCenterService();
                string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                uc.Url = sso_path;
                // The service returns the node together with its children as one table. The paging
                // below is shared by both sources.
                DataSet intab_nodes = uc.GetParOrChildNodes(nodeid.ToString());//当前节点的父节点
                dt = intab_nodes.Tables[0];
            }
            else
            {
                string sql = "";
                // Returns the node and its direct local children, joined to their admin account.
                // DefaultPWD is 1 when the joined password equals a fixed stored value, and a
                // missing user counts as an empty password.
                sql = "select zn.*,bu.logon_name,case when isnull(bu.password,'') ='rqHOBOCxelwKwq8EMnO7IQ==' then 1 else 0 end as  DefaultPWD from Z_NodeTree zn left join bap_user bu on zn.[user_id] = bu.[user_id] and zn.nodeid =bu.nodeid where zn.islocal=1 and (zn.parentid='" + EscapeSql(nodeid) + "' or zn.nodeid='" + EscapeSql(nodeid) + "') order by zn.FullName";
                dt = DataSource.ExecuteQuery(sql);
            }    
            // total always gets the full row count, even though only one page is returned.
            total = dt.Rows.Count;
            if (total > 0)
            {
                itemList = new ArrayList(pagesize);
                // pageno counts from zero. For example pageno 2 with pagesize 10 takes rows 20 to
                // 29, and stops early at total. A page past the end comes back as an empty list,
                // while no rows at all gives null.
                for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                {
                    itemList.Add(dt.Rows[i]);
                }
            }
            return itemList;
        }

        /// <summary>
        /// 根据机构名称进行模糊查询，如果查询结果为空，则全部查询
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="nodeName"></param>
        /// <returns>返回的是 DataRow集合</returns>
        public IList GetPageNodeByNodeName(int pageno, int pagesize, ref int total, string nodeName)
        {
            DataTable dt = new DataTable();
            IList itemList = null;
            string strSql = "";
            // Always local, whatever IsSSO holds. The scope is the session's NODE_ID unit and its
            // direct children, so this needs a live HttpContext with NODE_ID set. top 15 caps
            // total at 15.
            strSql = "select top 15 zn.*,bu.logon_name,case when isnull(bu.password,'') ='rqHOBOCxelwKwq8EMnO7IQ==' then 1 else 0 end as  DefaultPWD from Z_NodeTree zn left join bap_user bu on zn.[user_id] = bu.[user_id] and zn.nodeid =bu.nodeid where zn.islocal=1 and zn.name like '%" + EscapeSql(nodeName) +
                "%' and (zn.parentid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or zn.nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "') order by zn.FullName";
            dt = DataSource.ExecuteQuery(strSql);
            total = dt.Rows.Count;
            if (total > 0)
            {
                itemList = new ArrayList(pagesize);
                for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                {
                    itemList.Add(dt.Rows[i]);
                }
            }
            return itemList;
        }
        public DataTable GetZENVEREX_Node(string nodeid, string table)
        {
            string sql = "";
            // The comparison ignores case. Any other table is joined to z_nodetree so that only
            // rows of local nodes are returned.
            if (table.ToLower() == "z_nodetree")
            {
                sql = "select * from " + QuoteTableName(table) + " where islocal=1 and nodeid='" + EscapeSql(nodeid) + "'";
            }
            else
            {
                sql = "select db.* from " + QuoteTableName(table) + " as db inner join z_nodetree zn on zn.nodeid=db.nodeid ";
                sql += " where zn.nodeid='" + EscapeSql(nodeid) + "'and  zn.islocal=1";
                
            }
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        public void UpdateZENVEREX_Node(string nodeid, string name, string parentid, string table)
        {
            // Renames and re-parents the node in the given table by NodeID. No check is made that
            // a row exists.
            string sql = "update " + QuoteTableName(table) + " set Name='" + EscapeSql(name) + "',ParentID='" + EscapeSql(parentid) + "' where NodeID='" + EscapeSql(nodeid) + "'";
            DataSource.ExecuteNonQuery(sql);
        }
        public string GetZZBNODE(string table, string nodeid)
        {
            string sql = "select name from " + QuoteTableName(table) + " where nodeid='" + EscapeSql(nodeid) + "'";
            // Appending "" turns a null scalar into an empty string, so a missing node gives "".
            return DataSource.ExecuteScalar(sql) + "";
        }
        /// <summary>
        /// Always asks the SSO service, whatever IsSSO holds. An empty answer makes Rows[0] throw.
        /// The type name and the GB/DY flags are not filled.
        /// </summary>
        public Z_NodeTreeSSO GetRegistedNodeTree(string nodeID)
        {
            UserCenterService uc = new UserCenterService();
            string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
            uc.Url = sso_path;
            DataTable node = uc.GetNodes(nodeID.ToString()).Tables[0];
            Z_NodeTreeSSO nodetree = new Z_NodeTreeSSO();
            nodetree.NodeID = new Guid(node.Rows[0]["NodeID"].ToString());
            nodetree.ParentID = new Guid(node.Rows[0]["ParentID"].ToString());
            nodetree.FullName = node.Rows[0]["FullName"].ToString();
            nodetree.Name = node.Rows[0]["Name"].ToString();
            nodetree.Password = node.Rows[0]["Password"].ToString();
            nodetree.IsRegisted = bool.Parse(node.Rows[0]["IsRegisted"].ToString());
            nodetree.AdminName = node.Rows[0]["AdminName"].ToString();
            nodetree.ContactPhone = node.Rows[0]["ContactPhone"].ToString();
            nodetree.Description = node.Rows[0]["Description"].ToString();
            nodetree.ComputerID = node.Rows[0]["ComputerID"].ToString();
            nodetree.NodeType = byte.Parse(node.Rows[0]["NodeType"].ToString());
            return nodetree;
        }
        public bool CheckLocalNode(string nodeid)
        {
            string sql = "select * from z_nodetree where islocal=1 and nodeid='" + EscapeSql(nodeid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0) return true;
            else return false;
        }
        /// <summary>
        /// 构建本地节点表
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public void SaveRegOrLocaionID(string nodeid, string url)
        {
            UserCenterService uc = new UserCenterService();
            string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
            uc.Url = sso_path;
            uc.UpdateIsReg(nodeid);

            string sql = "select * from Z_LocalNode where LocationURL='" + EscapeSql(url) + "'";
            DataTable dtlocal = DataSource.ExecuteQuery(sql);
            if (dtlocal.Rows.Count > 0)
            {   //已存在更新
                uc.InsertLocalNode(dtlocal.Rows[0]["nodeid"].ToString(), dtlocal.Rows[0]["LocationURL"].ToString(), nodeid);
            }
            else
            {
                //不存在生成
                string sqlstr = "insert into z_localnode select newid() as LocationID,'" + EscapeSql(url) + "' as LocationURL";
                DataSource.ExecuteNonQuery(sqlstr);
                // This reads the row filtered by this url, which is the row just inserted.
                string old_sql1 = "select * from z_localnode where LocationURL='" + EscapeSql(url) + "'";
                DataTable dt1 = DataSource.ExecuteQuery(old_sql1);
                bool addisLocaion = uc.InsertLocalNode(dt1.Rows[0]["nodeid"].ToString(), dt1.Rows[0]["LocationURL"].ToString(), nodeid);
            }
        }
        /// <summary>
        /// 把bap_user中的数据保存到sso数据源中
        /// </summary>
        public void SaveSSOUserR(string nodeid)
        {
            // Takes the first user of the node, as ExecuteScalar returns, and hands that id to the
            // service's associateUser. The answer is not used.
            string userid = "select user_id from bap_user where nodeid='" + EscapeSql(nodeid) + "'";
            string user = DataSource.ExecuteScalar(userid).ToString();
            UserCenterService uc = new UserCenterService();
            string sso_path = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
            uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
            uc.Url = sso_path;
            string check = uc.associateUser(user);

        }
        public IList GetSSO_NodeS(string userid)
        {
            IList nodes = null;
            DataTable dt = null;
            // Always local, whatever IsSSO holds. The = subquery expects one bap_user row for the
            // user id. The result is an empty list, not null, when nothing matches.
            string sql = "select * from z_nodetree where islocal=1 and nodeid=(select nodeid from bap_user where ";
            sql += "user_id ='" + EscapeSql(userid) + "')";
            dt = DataSource.ExecuteQuery(sql);
            nodes = new ArrayList(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
            { Z_NodeTreeSSO node = new Z_NodeTreeSSO();
                node.NodeID = new Guid(dt.Rows[i]["NodeID"].ToString());
                node.ParentID = new Guid(dt.Rows[i]["ParentID"].ToString());
                node.FullName = dt.Rows[i]["FullName"].ToString();
                node.Name = dt.Rows[i]["Name"].ToString();
                node.Password = dt.Rows[i]["Password"].ToString();
                node.IsRegisted = bool.Parse(dt.Rows[i]["IsRegisted"].ToString());
                node.AdminName = dt.Rows[i]["AdminName"].ToString();
                node.ContactPhone = dt.Rows[i]["ContactPhone"].ToString();
                node.Description = dt.Rows[i]["Description"].ToString();
                node.ComputerID = dt.Rows[i]["ComputerID"].ToString();
                node.NodeType = byte.Parse(dt.Rows[i]["NodeType"].ToString());
                node.NodeName = new Z_NodeTreeDAO().GetNodeTypeName(node.NodeType.ToString());
                // The flag is copied from IsSSO even though these rows were read locally.
                if (IsSSOservice == false)
                     node.IsSSO = false;
                else
                node.IsSSO = true;
                nodes.Add(node);
        }
            return nodes;
       }
        public string GetSSOKey()
        {
           
            // Only the SSO path asks the service. A missing SSO_ServicePath gives an empty URL
            // here instead of throwing, and the session must hold USER_ID. The key comes from the
            // first row, and an empty string is returned when there is none.
            if (IsSSO == true)
            {
                UserCenterService uc = new UserCenterService();
                string sso_path = ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
                uc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                uc.Url = sso_path;
                DataTable dt = uc.GET_USER_SYSTEM(HttpContext.Current.Session["USER_ID"].ToString()).Tables[0];
                string ssokey = "";
                if (dt.Rows.Count > 0)
                {
                    ssokey = dt.Rows[0]["ssokey"] + "";                
                }
                return ssokey;
            }
            else
            {
                return "";
            }

        }
    }
}
