/*
 * Builds SQL text for the group tree, group-to-resource links and role and user resource rights,
 * and runs it through DataSource. Read methods return the DataTable from DataSource.ExecuteQuery
 * as it comes. Write methods build one statement per list entry and pass the whole list to
 * DataSource.ExecuteNonQueryLst, and skip that call when no statements were built. Each string
 * argument placed inside quotes goes through SqlText, and right values from callers go through
 * SqlNumber. The constructor reads the user's node id from the web session, so an instance can
 * only be created during a request whose session has NODE_ID set.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;

namespace  SolraDex.User.Data
{
    public class s_CognosOption
    {
        private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";

        public s_CognosOption()
        {
            // HttpContext.Current is null outside a request, and the session indexer returns null
            // for a missing key, so construction throws NullReferenceException in either case.
            // GetCognosResourceOfGroup uses this value when it receives an empty node id.
            curNodeIDOfUser = HttpContext.Current.Session["NODE_ID"].ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value stays one T-SQL string literal once it is wrapped
        /// in quotes; for example, O'Neil becomes O''Neil. Null stays null, and concatenating null
        /// adds no text to the SQL.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the bare integer when int.TryParse accepts the value; for example, " 7" becomes
        /// 7 because surrounding whitespace is allowed. Any other value, such as abc or 2.5,
        /// becomes a quoted escaped literal such as 'abc'.
        /// </summary>
        private static string SqlNumber(string value)
        {
            int number;
            if (int.TryParse(value, out number))
            {
                return number.ToString();
            }
            return "'" + SqlText(value) + "'";
        }

        /// <summary>
        /// Returns the root groups, which are those whose ParentID equals their own GroupId, sorted
        /// by Porder. Each row gets two extra columns from database functions. An intSystemId of 0
        /// returns the roots of every system; any other value keeps only that system's roots.
        /// </summary>
        public DataTable GetCognosUrl_GroupRoot(string strNodeID,int intSystemId)
        {
            string strSQL = "";
            DataTable dtbResult = null;

            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }

            if (intSystemId == 0)
            {
                strSQL = "select a.* ,dbo.IsExistChildrenOfCognosGroup(a.GroupId) as IsExistChildrenOfCognos,dbo.IsExistCognos_Group(a.GroupId) as IsExistCognos_Group from s_Cognos_Group as a where 1=1  and ParentID = GroupId order by a.Porder";
            }
            else
            {
                strSQL = "select a.* ,dbo.IsExistChildrenOfCognosGroup(a.GroupId) as IsExistChildrenOfCognos,dbo.IsExistCognos_Group(a.GroupId) as IsExistCognos_Group from s_Cognos_Group as a where  ParentID = GroupId and SystemId = " + intSystemId.ToString() + " order by a.Porder";
            }

            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }


        /// <summary>
        /// Returns the direct children of strParentID: rows whose ParentID matches it but differs
        /// from their own GroupId. Without that second test, root R (ParentID = R) would be listed
        /// as its own child. The parent id is compared as quoted text, and an intSystemId of 0
        /// again means no system filter.
        /// </summary>
        public DataTable GetCognos_GroupChildren(string strNodeID, string strParentID, int intSystemId)
        {
            string strSQL = "";
            DataTable dtbResult = null;

            if (strNodeID == "")
            {
                strNodeID = curNodeIDOfUser;
            }

            if (intSystemId == 0)
            {
                strSQL = "select a.* ,dbo.IsExistChildrenOfCognosGroup(a.GroupId) as IsExistChildrenOfCognos,dbo.IsExistCognos_Group(a.GroupId) as IsExistCognos_Group from s_Cognos_Group as a where   ParentID <> GroupId and ParentID = '" + SqlText(strParentID) + "' order by a.Porder";
            }
            else
            {
                strSQL = "select a.* ,dbo.IsExistChildrenOfCognosGroup(a.GroupId) as IsExistChildrenOfCognos,dbo.IsExistCognos_Group(a.GroupId) as IsExistCognos_Group from s_Cognos_Group as a where  ParentID <> GroupId and ParentID = '" + SqlText(strParentID) + "' and SystemId = " + intSystemId.ToString() + " order by a.Porder";
            }
            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }


        /// <summary>
        /// Returns the resources linked to strGroupID through s_Cognos_Group_R. A resource is kept
        /// only when its id appears as value1 of a TYPE '0010' S_SCHEME_RESOURCE row that belongs
        /// to the fixed point id and is tied to strNodeID through S_SCHEME_NODE_R. An empty
        /// strNodeID is replaced by the session node id.
        /// </summary>
        public DataTable GetCognosResourceOfGroup(string strNodeID, string strGroupID,int systemid)
        {
            string strSQL = "";
            DataTable dtbResult = null;

            if (strNodeID == "")
            {
                strNodeID = curNodeIDOfUser;
            }

            strSQL = "select a.* from S_SCHEME_RESOURCE_Cognos  as a inner join s_Cognos_Group_R as b on a.cognosID = b.cognosID where b.GroupId = '" + SqlText(strGroupID) + "' and a.cognosID in (select S_SCHEME_RESOURCE.value1 from S_SCHEME_POINT_RESOURCE_R   inner join S_SCHEME_RESOURCE  on S_SCHEME_RESOURCE.ID=S_SCHEME_POINT_RESOURCE_R.resourceid  and TYPE='0010'  inner join S_SCHEME_NODE_R on S_SCHEME_NODE_R.point_resource=S_SCHEME_POINT_RESOURCE_R.rid  and S_SCHEME_NODE_R.nodeid='"+SqlText(strNodeID)+"' where pointid ='EB23240D-6238-4990-AB78-0AC3B0AACDCE'   )  order by a.Pindex";
           dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }

        /// <summary>
        /// Returns each resource for which the role has a RightValue above 0, adds that RightValue
        /// column, and orders the rows by Pindex. Rows with a value of 0 or below are left out.
        /// </summary>
        public DataTable GetCognosResourceOfRole(string strNodeID, string  strRoleID)
        {
            string strSQL = "";
            DataTable dtbResult = null;

            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }
            strSQL = "select a.* ,b.RightValue from S_SCHEME_RESOURCE_Cognos as a inner join BAP_Role_Cognos_R as b on a.cognosID = b.cognosID where   b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.Pindex";
            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }
        /// <summary>
        /// Works like the two-argument overload with two more conditions. The resource must belong
        /// to at least one group whose SystemID equals systemid, compared as quoted text. It must
        /// also appear as value1 of a TYPE '0010' resource under the fixed point id. The distinct
        /// subquery stops that group join from repeating a resource that sits in several of the
        /// system's groups.
        /// </summary>
        public DataTable GetCognosResourceOfRole(string strNodeID, string strRoleID,string systemid)
        {
            string strSQL = "";
            DataTable dtbResult = null;

            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }
            strSQL = "select a.* ,b.RightValue from S_SCHEME_RESOURCE_Cognos as a inner join (select distinct cognosID from s_Cognos_Group as p,s_Cognos_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '"+SqlText(systemid)+"') as  n ON a.cognosID = n.cognosID  inner join BAP_Role_Cognos_R as b on a.cognosID = b.cognosID where   a.CognosID in (select  S_SCHEME_RESOURCE.value1 from S_SCHEME_POINT_RESOURCE_R   inner join S_SCHEME_RESOURCE  on S_SCHEME_RESOURCE.ID=S_SCHEME_POINT_RESOURCE_R.resourceid  and TYPE='0010'  where pointid ='EB23240D-6238-4990-AB78-0AC3B0AACDCE'   )  and b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.Pindex";

            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }


        /// <summary>
        /// Uses the same system and role filters as the three-argument GetCognosResourceOfRole but
        /// drops the point and resource-type condition. It can therefore return resources that the
        /// other overload leaves out.
        /// </summary>
        public DataTable GetCognosResourceOfRoleAll(string strNodeID, string strRoleID, string systemid)
        {
            string strSQL = "";
            DataTable dtbResult = null;

            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }
            strSQL = "select a.* ,b.RightValue from S_SCHEME_RESOURCE_Cognos as a inner join (select distinct cognosID from s_Cognos_Group as p,s_Cognos_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "') as  n ON a.cognosID = n.cognosID  inner join BAP_Role_Cognos_R as b on a.cognosID = b.cognosID where   b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.Pindex";

            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }

        /// <summary>
        /// Computes a user's effective right for each resource. A role right counts only when the
        /// user has no own BAP_User_Cognos_R row for that resource, and the highest role value
        /// wins; the user's own rows count only when above 0. Example: roles give 1 and 3 on X and
        /// there is no user row, so X gets 3. A user row of 0 on X removes X from the role part and
        /// fails the &gt; 0 test, so X is not returned. A role maximum of 0 or less is still
        /// returned.
        /// </summary>
        public DataTable GetAllCognosResourceOfUser(string strUserID)
        {
            string strSQL = "";
            string inner1 = "";
            string inner2 = "";
            string inner3 = "";
            DataTable dtbResult = null;

            inner1 = "select cognosID ,max(rightvalue) RightValue from (" +
                          "   select cognosID,RightValue from BAP_Role_Cognos_R" +
                          "      where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" +
                          "      and cognosID not in (select cognosID from BAP_User_Cognos_R" +
                          "       where UserID = '" + SqlText(strUserID) + "')" +
                          "     ) aaa" +
                          "      group by aaa.CognosID";

            inner2 = "select cognosID,RightValue from BAP_User_Cognos_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";
            inner3 = inner1 + " union " + inner2;

            strSQL = "select a.* ,b.RightValue from S_SCHEME_RESOURCE_Cognos as a,(" + inner3 + ") as b where a.cognosID = b.cognosID  order by a.Pindex";

            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }

        /// <summary>
        /// Applies the same effective-right rules as the one-argument overload, limited to
        /// resources linked to a group whose SystemID equals systemid. The distinct subquery keeps
        /// a resource that is in several such groups to one row.
        /// </summary>
        public DataTable GetAllCognosResourceOfUser(string strNodeID, string strUserID,string systemid)
        {
            string strSQL = "";
            string inner1 = "";
            string inner2 = "";
            string inner3 = "";
            DataTable dtbResult = null;

            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }
            inner1 = "select cognosID ,max(rightvalue) RightValue from (" +
                          "   select cognosID,RightValue from BAP_Role_Cognos_R" +
                          "      where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" +
                          "      and cognosID not in (select cognosID from BAP_User_Cognos_R" +
                          "       where UserID = '" + SqlText(strUserID) + "')" +
                          "     ) aaa" +
                          "      group by aaa.CognosID";

            inner2 = "select cognosID,RightValue from BAP_User_Cognos_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";
            inner3 = inner1 + " union " + inner2;

            strSQL = "select a.* ,b.RightValue from S_SCHEME_RESOURCE_Cognos as a " +
                                " inner join (select distinct cognosID from s_Cognos_Group as p,s_Cognos_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "') as  n ON a.cognosID = n.cognosID " +
                                " ,(" + inner3 + ") as b " +
                              "where a.cognosID = b.cognosID  order by a.Pindex";

            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }

        /// <summary>
        /// Here the role rows and the user's positive rows are unioned first, and then the maximum
        /// is taken for each resource. This gives the same values as the other overloads, because
        /// the role part already skips resources that have a user row. The result is limited to
        /// strGroupID within systemid and carries that group's groupid and groupname columns.
        /// </summary>
        public DataTable GetAllCognosResourceOfUser(string strNodeID, string strUserID, string systemid,string strGroupID)
        {
            string strSQL = "";
            string inner1 = "";
            string inner2 = "";
            string inner3 = "";
            string inner4 = "";

            DataTable dtbResult = null;

            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }
            inner1 = " select cognosID,RightValue from BAP_Role_Cognos_R" +
                          " where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" +
                          " and cognosID not in (select cognosID from BAP_User_Cognos_R" +
                          " where UserID = '" + SqlText(strUserID) + "') ";
                          

            inner2 = " select cognosID,RightValue from BAP_User_Cognos_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0 ";
            inner4 = " inner join (select cognosID ,p.groupname ,p.groupid  from s_Cognos_Group as p,s_Cognos_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "' and p.groupid = '"+SqlText(strGroupID)+"') as  n ON a.cognosID = n.cognosID ";
            // This line wraps the earlier value of inner1, so it must stay after the assignments
            // of inner1 and inner2.
            inner1 = "select cognosID,max(RightValue) as RightValue from (" + inner1 + " union " + inner2 + ") as u group by cognosID ";
            inner3 = "select a.* ,b.RightValue,n.groupid,n.groupname  from S_SCHEME_RESOURCE_Cognos as a " +
                                " inner join (" + inner1 + ") as b on a.cognosID = b.cognosID " + inner4 + " order by a.Pindex";
            strSQL = inner3;

            dtbResult = DataSource.ExecuteQuery(strSQL);
            return dtbResult;
        }



        /// <summary>
        /// Removes the role's link to each listed resource id, one DELETE per entry, in a single
        /// batch. An empty list runs nothing. The list must not be null, because Count is read
        /// without a check.
        /// </summary>
        public void DeleteCognosResourceOfRole(string strRoleID, ref ArrayList arrCognosLst)
        {
            string strSQL = "";
            string strCognosID = "";
            ArrayList lstSQL = new ArrayList();

            for (int i = 0; i < arrCognosLst.Count; i++)
            {
                strCognosID = arrCognosLst[i].ToString();
                strSQL = "Delete from BAP_Role_Cognos_R where RoleID = '" + SqlText(strRoleID) + "' and CognosID = '" + SqlText(strCognosID) + "'";
                lstSQL.Add(strSQL);
            }

            if (lstSQL.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref lstSQL);
            }
        }

        /// <summary>
        /// Does the same as DeleteCognosResourceOfRole for the user's own rows in
        /// BAP_User_Cognos_R. Once a user row is removed, role rights apply again to that resource
        /// in GetAllCognosResourceOfUser.
        /// </summary>
        public void DeletCognosResourceOfUser(string strUserID, ref ArrayList arrCognosLst)
        {
            string strSQL = "";
            string strCognosID = "";
            ArrayList lstSQL = new ArrayList();

            for (int i = 0; i < arrCognosLst.Count; i++)
            {
                strCognosID = arrCognosLst[i].ToString();
                strSQL = "Delete from BAP_User_Cognos_R where UserID = '" + SqlText(strUserID) + "' and CognosID = '" + SqlText(strCognosID) + "'";
                lstSQL.Add(strSQL);
            }

            if (lstSQL.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref lstSQL);
            }
        }


        /// <summary>
        /// Each entry is text of the form id=right. For example, abc=2 updates the row for this
        /// role and abc to RightValue 2 if it exists, and inserts it otherwise. A null list writes
        /// nothing. An entry without '=' throws IndexOutOfRangeException, and any text after a
        /// second '=' is dropped.
        /// </summary>
        public void SaveCognosResourceOfRole(string strRoleID, ref ArrayList arrCognosLst)
        {
            string strSQL = "";
            string strRid = "";
            string strCognosID = "";
            string strRightValue = "";
            string strRows = "";
            string[] arrCognosRights;
            ArrayList lstSQL = new ArrayList();

            if (arrCognosLst != null)
            {
                for (int i = 0; i < arrCognosLst.Count; i++)
                {
                    strRows = arrCognosLst[i].ToString();
                    arrCognosRights = (strRows).Split('=');
                    strCognosID = SqlText(arrCognosRights[0].ToString());
                    // A right that is not an integer, such as high, is written as the quoted
                    // literal 'high', so the database decides how to convert it.
                    strRightValue = SqlNumber(arrCognosRights[1].ToString());
                    // A new Rid is made for every entry but is used only when the insert branch
                    // runs; an existing row keeps its Rid.
                    strRid = System.Guid.NewGuid().ToString();

                    // The if exists / update / else insert text forms one T-SQL batch per entry,
                    // so the database decides between update and insert without this code reading
                    // first.
                    strSQL = "if exists(select * from BAP_Role_Cognos_R where RoleID = '" + SqlText(strRoleID) + "' and CognosID = '" + strCognosID + "') ";
                    strSQL = strSQL + " update BAP_Role_Cognos_R  set RightValue = " + strRightValue + " where RoleID = '" + SqlText(strRoleID) + "' and CognosID = '" + strCognosID + "'";
                    strSQL = strSQL + " else ";
                    strSQL = strSQL + " insert into BAP_Role_Cognos_R  (Rid,RoleID,CognosID,RightValue)  values ('" + strRid + "','" + SqlText(strRoleID) + "','" + strCognosID + "'," + strRightValue + ")";

                    lstSQL.Add(strSQL);
                }
            }

            if (lstSQL.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref lstSQL);
            }
        }

        /// <summary>
        /// Performs the same upsert as SaveCognosResourceOfRole on the user's own rows in
        /// BAP_User_Cognos_R. These rows override role rights in GetAllCognosResourceOfUser, and a
        /// value of 0 or below hides the resource there.
        /// </summary>
        public void SaveCognosResourceOfUser(string strUserID, ref ArrayList arrCognosLst)
        {
            string strSQL = "";
            string strRid = "";
            string strCognosID = "";
            string strRightValue = "";
            string strRows = "";
            string[] arrCognosRights;
            ArrayList lstSQL = new ArrayList();

            if (arrCognosLst != null)
            {
                for (int i = 0; i < arrCognosLst.Count; i++)
                {
                    strRows = arrCognosLst[i].ToString();
                    arrCognosRights = (strRows).Split('=');
                    strCognosID = SqlText(arrCognosRights[0].ToString());
                    strRightValue = SqlNumber(arrCognosRights[1].ToString());
                    strRid = System.Guid.NewGuid().ToString();

                    strSQL = "if exists(select * from BAP_User_Cognos_R where UserID = '" + SqlText(strUserID) + "' and CognosID = '" + strCognosID + "') ";
                    strSQL = strSQL + " update BAP_User_Cognos_R  set RightValue = " + strRightValue + " where UserID = '" + SqlText(strUserID) + "' and CognosID = '" + strCognosID + "'";
                    strSQL = strSQL + " else ";
                    strSQL = strSQL + " insert into BAP_User_Cognos_R  (Rid,UserID,CognosID,RightValue)  values ('" + strRid + "','" + SqlText(strUserID) + "','" + strCognosID + "'," + strRightValue + ")";

                    lstSQL.Add(strSQL);
                }
            }

            if (lstSQL.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref lstSQL);
            }
        }

        /// <summary>
        /// Writes two kinds of user rows in one batch. Entries of arrfunction, in id=right form,
        /// are upserted with their right, and the plain ids in oldfunction are upserted with
        /// RightValue 0. A 0 row keeps that resource out of GetAllCognosResourceOfUser even when a
        /// role grants it. Either list may be null.
        /// </summary>
        public void SaveCognosResourceOfUser(string strUserID, ref ArrayList arrfunction, ref ArrayList oldfunction)
        {
            string strSQL = "";
            string strRid = "";
            ArrayList lstSQL = new ArrayList();

            string CognosID = "";
            string RightValue = "";
            if (arrfunction != null)
            {
                for (int i = 0; i < arrfunction.Count; i++)
                {
                    RightValue = SqlNumber(arrfunction[i].ToString().Split('=')[1].ToString());
                    CognosID = SqlText(arrfunction[i].ToString().Split('=')[0].ToString());
                    strRid = System.Guid.NewGuid().ToString();
                    strSQL = "if exists(select * from BAP_User_Cognos_R where UserID = '" + SqlText(strUserID) + "' and CognosID = '" + CognosID + "') ";
                    strSQL = strSQL + " update BAP_User_Cognos_R  set RightValue = " + RightValue + " where UserID = '" + SqlText(strUserID) + "' and CognosID = '" + CognosID + "'";
                    strSQL = strSQL + " else ";
                    strSQL = strSQL + " insert into BAP_User_Cognos_R  (Rid,UserID,CognosID,RightValue)  values ('" + strRid + "','" + SqlText(strUserID) + "','" + CognosID + "'," + RightValue + ")";
                    lstSQL.Add(strSQL);
                }
            }
            // The zero statements are added after the arrfunction statements, so if the batch runs
            // in list order, an id present in both lists ends with RightValue 0.
            if (oldfunction != null)
            {
                for (int i = 0; i < oldfunction.Count; i++)
                {
                    strRid = System.Guid.NewGuid().ToString();
                    strSQL = "if exists(select * from BAP_User_Cognos_R where UserID = '" + SqlText(strUserID) + "' and CognosID = '" + SqlText(oldfunction[i].ToString()) + "') ";
                    strSQL = strSQL + " update BAP_User_Cognos_R  set RightValue = 0 where UserID = '" + SqlText(strUserID) + "' and CognosID = '" + SqlText(oldfunction[i].ToString()) + "'";
                    strSQL = strSQL + " else ";
                    strSQL = strSQL + " insert into BAP_User_Cognos_R  (Rid,UserID,CognosID,RightValue)  values ('" + strRid + "','" + SqlText(strUserID) + "','" + SqlText(oldfunction[i].ToString()) + "',0)";
                    lstSQL.Add(strSQL);

                }
            }
            if (lstSQL.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref lstSQL);
            }
        }
    }
}
