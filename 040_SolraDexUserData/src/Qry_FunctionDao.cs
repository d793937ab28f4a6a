/*
 * Reads and writes the query-function permission links for roles and users, building each SQL
 * statement as a string and running it through DataSource. Read methods join S_Qry_Function to its
 * system mapping and to the role or user link tables. Write methods turn lists of "FntID" or
 * "FntID=value" items into one statement per item and send the batch to
 * DataSource.ExecuteNonQueryLst only when it is non-empty. Role links are switched on and off
 * through RightValue 1 or 0 instead of being deleted, so a link row stays once created. The user's
 * node id comes from the web session when the object is built, which needs a live HttpContext.
 */
using System;
using System.Data;
using System.Collections;

namespace SolraDex.User.Data
{
	/// <summary>Qry_FunctionDao 界面</summary>
	public class Qry_FunctionDao
	{
        /// <summary>
        /// Default node id, replaced in the constructor by the session value.
        /// </summary>
        private  string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";
        /// <summary>
        /// Fixed system filter for the overloads that take no system id.
        /// </summary>
        private string curSystemID = "1011";
        public Qry_FunctionDao()
        {
            // Needs a current HttpContext with a "NODE_ID" session entry; if the entry is missing,
            // ToString on null throws and the object is never built.
            curNodeIDOfUser = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and string concatenation turns it into an empty
        /// literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the functions mapped to curSystemID, sorted by name.
        /// </summary>
        public DataTable GetQry_Function(string strNodeID)
        {
            string sqlText = "";
            DataTable dt = null;
            if (strNodeID == null)
            {
                strNodeID = this.curNodeIDOfUser;
            }

            sqlText = "select a.*  from S_Qry_Function as a,s_Qry_Function_SystemID_R as b where a.FntID = b.FntID  and b.SystemID = '" + curSystemID + "' order by a.FntName";
            dt = DataSource.ExecuteQuery(sqlText);
            return dt;
        }

    
        //得到某系统的的功能列表
        public   DataTable GetQry_Function(string strNodeID,string Systemid)
        {
            string sqlText = "";
            DataTable dt = null;
            if (strNodeID == null)
            {
                strNodeID = this.curNodeIDOfUser;
            }

            // Same query as the overload above, but filtered on the given system id.
            sqlText = "select a.*  from S_Qry_Function as a,s_Qry_Function_SystemID_R as b where a.FntID = b.FntID  and b.SystemID = '" + EscapeSql(Systemid) + "' order by a.FntName";
            dt = DataSource.ExecuteQuery(sqlText);
            return dt;
        }

        public DataTable GetS_Qry_FunctionOfRole(string strNodeID, string strRoleID)
        {
            string sqlText = "";
            DataTable dt = null;
            if (strNodeID == null)
            {
                strNodeID = this.curNodeIDOfUser;
            }

            sqlText = "select a.*  from S_Qry_Function as a,BAP_Role_Qry_Function_R as b,s_Qry_Function_SystemID_R as c";
            // Inner joins keep only functions the role is linked to and that are mapped to
            // curSystemID. Any RightValue counts here, including 0.
            sqlText = sqlText + " where a.FntID = b.FntID  and a.FntID = c.FntID  and b.RoleID = '" + EscapeSql(strRoleID) + "' and c.SystemID = '" + curSystemID + "' order by a.FntName";
            dt = DataSource.ExecuteQuery(sqlText);
            return dt;
        }

        public DataTable GetS_Qry_FunctionOfRole(string strNodeID, string strRoleID, string systemid, string tblcode)
        {
            string sqlText = "";
            DataTable dt = null;
            // Unlike the other overloads, a blank or whitespace node id also falls back to the
            // session value.
            if (strNodeID == null || strNodeID.Trim() == "")
            {
                strNodeID = this.curNodeIDOfUser;
            }

            //2010/6/23如果没有在此时没有用户的权限而放弃查询表中已经存在的功能会造成数据不一致
            //这样会无法选中此前用户已经拥有的权限
            sqlText = "select a.*   "
                    + ",b.rightvalue  "
                    + "from   s_Qry_Function_SystemID_R as c "
                    + "  left join S_Qry_Function as a  on a.FntID = c.FntID and c.SystemID = '" + EscapeSql(systemid) + "'"
                    + "  left join BAP_Role_Qry_Function_R as b on a.FntID = b.FntID    and b.RoleID = '" + EscapeSql(strRoleID) + "'"
                    + "   where   tblcod ='"
                    + EscapeSql(tblcode) + "'";
            // c is the driving table, so every mapping row that matches tblcod is returned.
            // Columns from a are null where the system id does not match, and b.rightvalue is null
            // where the role has no link, so callers can tell linked from unlinked functions.
            dt = DataSource.ExecuteQuery(sqlText);
            return dt;
        }

        public DataTable GetS_Qry_FunctionOfUserSelf(string strNodeID, string strUserID)
        {
            string sqlText = "";
            DataTable dt = null;
            if (strNodeID == null)
            {
                strNodeID = this.curNodeIDOfUser;
            }

            sqlText = "select a.*  from S_Qry_Function as a,BAP_User_Qry_Function_R as b,s_Qry_Function_SystemID_R as c";
            // Lists only the user's own links, not those inherited through roles, for curSystemID.
            sqlText = sqlText + " where a.FntID = b.FntID  and a.FntID = c.FntID  and b.UserID = '" + EscapeSql(strUserID) + "' and c.SystemID = '" + curSystemID + "' order by a.FntName";
            dt = DataSource.ExecuteQuery(sqlText);
            return dt;
        }

        public DataTable GetAllS_Qry_FunctionOfUser(string strNodeID, string strUserID)
        {
            string sqlText = "";
            string sql1 = "";
            string sql2 = "";
            string sql3 = "";
            DataTable dt = null;
            if (strNodeID == null)
            {
                strNodeID = this.curNodeIDOfUser;
            }

            // Role grants for the user's roles with RightValue > 0, reported as 1, skipping any
            // function that has a user-level row of any value.
            sql1 = "select distinct FntID,RightValue = 1 from BAP_Role_Qry_Function_R where  RightValue > 0 and RoleID in (select Role_ID from Bap_User_Role where userid = '" + EscapeSql(strUserID) + "')";
            sql1 = sql1 + " and FntID not in (select FntID from BAP_User_Qry_Function_R where  UserID = '" + EscapeSql(strUserID) + "')";
            // User-level grants keep their own RightValue. A user row with RightValue 0 is dropped
            // here and also blocks the role grant above. Example: a role grants F1 and the user
            // row for F1 has RightValue 0, so F1 is left out entirely.
            sql2 = "select FntID,RightValue from BAP_User_Qry_Function_R where UserID = '" + EscapeSql(strUserID) + "' and  RightValue > 0";
            // UNION also removes duplicate rows, e.g. one function granted by two roles.
            sql3 = sql1 + " union " + sql2;
            // The merged grants are joined back to the function rows and limited to curSystemID.
            sqlText = "select a.* ,b.RightValue from s_Qry_Function as a,(" + sql3 + ") as b";
            sqlText = sqlText + " ,s_Qry_Function_SystemID_R as c where  a.FntID = b.FntID and a.FntID = c.FntID and c.SystemID = '" + curSystemID + "' order by a.FntName";
            dt = DataSource.ExecuteQuery(sqlText);
            return dt;
        }



        public void DeleteS_Qry_FunctionOfUser(string strUserID, ref ArrayList arrS_Qry_FunctionLst)
        {
            string sqlText = "";
            string strRowStatus = "";
            string keyVal = "";
            string postData = "";
            string[] arrTmp;
            ArrayList SqlList = new ArrayList();
            //只添加用户自己的权限
            for (int i = 0; i < arrS_Qry_FunctionLst.Count; i++)
            {
                // Items are "FntID=value" strings, and only the text before the first '=' is used.
                // An item without '=' is taken whole.
                postData = arrS_Qry_FunctionLst[i].ToString();
                arrTmp = postData.Split('=');
                keyVal = arrTmp[0].ToString();

                // This removes user-level rows outright, so inherited role grants for those
                // functions become effective again. Unlike the role methods, an empty key is not
                // skipped.
                sqlText = "Delete from BAP_User_Qry_Function_R where UserID = '" + EscapeSql(strUserID) + "' and  FntID = '" + EscapeSql(keyVal) + "' ";
                SqlList.Add(sqlText);
            }
                 
            
            if (SqlList.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref SqlList);
            }
        }



        public void SaveS_Qry_FunctionOfRole(string strRoleID, string systemid, string tblcode)
        {
            DataTable dt;
            string postData = "";

            // Collects the function ids mapped to this system and tblcod, with the same join as
            // the four-argument GetS_Qry_FunctionOfRole.
            dt = DataSource.ExecuteQuery("select a.*  from s_Qry_Function_SystemID_R as c   left join S_Qry_Function as a on a.FntID = c.FntID and c.SystemID = '" + EscapeSql(systemid) + "'  where  tblcod ='" + EscapeSql(tblcode) + "'");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // With the left join, a non-matching row gives DBNull, whose ToString is "". That
                // item is then skipped by the empty-key check in the array overload.
                postData = postData + dt.Rows[i]["fntid"].ToString()+ ",";
            }
            if (postData.Length > 0)
            {
                // Strips the trailing comma the loop always adds, e.g. "F1,F2," becomes "F1,F2",
                // which splits to F1 and F2. With no rows, postData stays "" and Split yields one
                // empty item, so nothing is written.
                if (postData.LastIndexOf(',') == postData.Length - 1)
                {
                    postData = postData.Substring(0 , postData.Length - 1);
                }
            }

            string[] arrS_Qry_FunctionLst = postData.Split(',');

            
           // Grants every function of the system and tblcod to the role.
           SaveS_Qry_FunctionOfRole(strRoleID, ref arrS_Qry_FunctionLst);


        }

        public void DeleteS_Qry_FunctionOfRole(string strRoleID, string systemid, string tblcode)
        {
            DataTable dt;
            string postData = "";

            // Same id collection as SaveS_Qry_FunctionOfRole(roleID, systemid, tblcode), then
            // passed to the array overload to switch the links off.
            dt = DataSource.ExecuteQuery("select a.*  from  s_Qry_Function_SystemID_R as c  left join S_Qry_Function as a  on a.FntID = c.FntID and c.SystemID = '"+EscapeSql(systemid)+"'  where   tblcod ='" + EscapeSql(tblcode) + "'");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                postData = postData + dt.Rows[i]["fntid"].ToString() + ",";
            }
            if (postData.Length > 0)
            {
                if (postData.LastIndexOf(',') == postData.Length - 1)
                {
                    postData = postData.Substring(0, postData.Length - 1);
                }
            }

            string[] arrS_Qry_FunctionLst = postData.Split(',');

            DeleteS_Qry_FunctionOfRole(strRoleID, ref arrS_Qry_FunctionLst);


        }



        public void SaveS_Qry_FunctionOfRole(string strRoleID, ref string[] arrS_Qry_FunctionLst)
        {
            string sqlText = "";
            string RecordID = "";
            string strRowStatus = "";
            string keyVal = "";
            string postData = "";
            string[] arrTmp;
            ArrayList SqlList = new ArrayList();

            if (arrS_Qry_FunctionLst != null)
            {

                for (int i = 0; i < arrS_Qry_FunctionLst.Length; i++)
                {
                    postData = arrS_Qry_FunctionLst[i].ToString();
                    arrTmp = postData.Split('=');
                    keyVal = arrTmp[0].ToString();
                    // Empty keys come from blank items or empty joined lists and produce no
                    // statement.
                    if (keyVal != "") 
                    {
                        // A new Rid is made for each item but is only used on the insert branch.
                        RecordID = Guid.NewGuid().ToString();
                        // One T-SQL IF/ELSE per item inserts the link with RightValue 1, or sets
                        // an existing link back to 1, so repeated saves do not duplicate rows.
                        sqlText = "if not exists(select * from BAP_Role_Qry_Function_R where RoleID = '" + EscapeSql(strRoleID) + "' and  FntID = '" + EscapeSql(keyVal) + "') ";
                        sqlText = sqlText + " insert into BAP_Role_Qry_Function_R (Rid,RoleID,FntID,RightValue)  values ('" + RecordID + "','" + EscapeSql(strRoleID) + "','" + EscapeSql(keyVal) + "',1)";
                        sqlText = sqlText + " else "; 
                        sqlText = sqlText + " update BAP_Role_Qry_Function_R set rightvalue=1 where RoleID = '" + EscapeSql(strRoleID) + "' and  FntID = '" + EscapeSql(keyVal) + "' ";

                        SqlList.Add(sqlText);
                    }

                }
            }
            if (SqlList.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref SqlList);
            }
        }

        public void DeleteS_Qry_FunctionOfRole(string strRoleID, ref string[] arrS_Qry_FunctionLst)
        {
            string sqlText = "";
            string RecordID = "";
            string strRowStatus = "";
            string keyVal = "";
            string postData = "";
            string[] arrTmp;
            ArrayList SqlList = new ArrayList();

            if (arrS_Qry_FunctionLst != null)
            {

                for (int i = 0; i < arrS_Qry_FunctionLst.Length; i++)
                {
                    postData = arrS_Qry_FunctionLst[i].ToString();
                    arrTmp = postData.Split('=');
                    keyVal = arrTmp[0].ToString();
                    if (keyVal != "")
                    {
                        RecordID = Guid.NewGuid().ToString();
                        // Sets RightValue to 0 instead of deleting, so the row stays and later
                        // saves update it. Links that do not exist are left uncreated.
                        sqlText = "if  exists(select * from BAP_Role_Qry_Function_R where RoleID = '" + EscapeSql(strRoleID) + "' and  FntID = '" + EscapeSql(keyVal) + "') ";
                        sqlText = sqlText + " update BAP_Role_Qry_Function_R set rightvalue=0 where RoleID = '" + EscapeSql(strRoleID) + "' and  FntID = '" + EscapeSql(keyVal) + "' ";
                        SqlList.Add(sqlText);
                    }

                }
            }
            if (SqlList.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref SqlList);
            }
        }

        public void SaveS_Qry_FunctionOfUser(string strUserID, ref string[] arrS_Qry_FunctionLst)
        {
            string sqlText = "";
            string RecordID = "";
            string strRowStatus = "";
            string keyVal = "";
            string postData = "";
            string RightValue = "";
            string[] arrTmp;
            ArrayList SqlList = new ArrayList();

            if (arrS_Qry_FunctionLst != null)
            {
                //只添加用户自己的权限
                for (int i = 0; i < arrS_Qry_FunctionLst.Length; i++)
                {
                    postData = arrS_Qry_FunctionLst[i].ToString();
                    arrTmp = postData.Split('=');
                    keyVal = arrTmp[0].ToString();
                    // Each item must contain '=', because arrTmp[1] is read unconditionally. An
                    // item without '=' throws IndexOutOfRangeException before any SQL runs.
                    RightValue = arrTmp[1].ToString();
                    int parsedRightValue;
                    // The value is reduced to an integer so it can be placed unquoted in the SQL.
                    // For example, "F7= 2 " gives 2, while "F7=x" or "F7=" gives 0.
                    RightValue = int.TryParse(RightValue.Trim(), out parsedRightValue) ? parsedRightValue.ToString() : "0";
                    if (keyVal != "")
                    {
                        RecordID = Guid.NewGuid().ToString();
                        //只允许有独占权限时才能变更
                        sqlText = "if exists(select * from BAP_User_Qry_Function_R where UserID = '" + EscapeSql(strUserID) + "' and  FntID = '" + EscapeSql(keyVal) + "') ";
                        sqlText = sqlText + " update BAP_User_Qry_Function_R  set RightValue = " + RightValue + " where UserID = '" + EscapeSql(strUserID) + "' and  FntID = '" + EscapeSql(keyVal) + "' ";
                        sqlText = sqlText + " else "; 
                        sqlText = sqlText + " insert into BAP_User_Qry_Function_R  (Rid,UserID,FntID,RightValue)  values ('" + RecordID + "','" + EscapeSql(strUserID) + "','" + EscapeSql(keyVal) + "'," + RightValue + ")";
                        SqlList.Add(sqlText);
                    }

                }
            }
            if (SqlList.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref SqlList);
            }
        }
	}
}
