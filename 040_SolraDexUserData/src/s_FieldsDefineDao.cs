/*
 * Builds SQL text against the field-definition tables (s_GroupDefine, s_InfsetDefine,
 * s_FieldsDefine), the per-system link table S_FieldDefine_SysID, and the role and user right
 * tables, then runs it through DataSource. The read methods return DataTables, or table codes
 * joined with commas. The write methods either run a batch of delete or upsert statements
 * directly, or return an ArrayList of statements for a caller to run. Save_Role_FieldsDefine first
 * updates query-function rights through Qry_FunctionDao, then runs the field-level and group-level
 * statements together as one list. Every spliced value goes through SqlText, which quotes text, or
 * SqlNumber, which writes a plain number when the value parses.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Globalization;
using System.Collections;
using SolraDex.BAP.Util;

namespace SolraDex.User.Data
{
    /// <summary>
    /// s_FieldsDefineDao 的摘要说明
    /// </summary>
    public class s_FieldsDefineDao
    {
        /// <summary>
        /// The constructor overwrites this with the session's NODE_ID value, so the initializer
        /// only applies until then.
        /// </summary>
        string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";

        /// <summary>
        /// 构造函数
        /// </summary>
        public s_FieldsDefineDao()
        {
            // Requires a current HTTP context with a NODE_ID session entry; if either is missing,
            // ToString is called on null and the constructor throws.
            curNodeIDOfUser = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
        }

        /// <summary>
        /// Doubles every single quote so the value can be placed between '...' in the SQL text, for
        /// example O'Neil becomes O''Neil. A null value becomes an empty string, so the query
        /// compares against ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Trims the value and parses it as a long using the invariant culture. On success it
        /// writes the bare number, for example " 07 " becomes 7. Otherwise it falls back to a
        /// quoted literal, for example abc becomes 'abc'. Values outside the long range also fail
        /// the parse and come back quoted. A null value returns an empty string.
        /// </summary>
        private static string SqlNumber(string value)
        {
            if (value == null)
            {
                return "";
            }
            long number;
            if (long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "'" + SqlText(value) + "'";
        }

        /// <summary>
        /// 获取s_GroupDefine表中的全部数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetGroupDefine()
        {
            string strSql = "";
            DataTable dtbRet = null;

            // Returns every group with no filter, sorted by code.
            strSql = "select * from s_GroupDefine order by GrpCod";

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }
        public DataTable GetGroupDefine(string systemid)
        {
            string strSql = "";
            DataTable dtbRet = null;

            // A group qualifies when one of its tables has a field linked to systemid whose five
            // flags sum above zero. For example, flags 0,1,0,0,0 sum to 1, so the field counts.
            strSql = "select * from s_GroupDefine where grpcod in (select distinct GrpCod from s_InfsetDefine where tblcod in (select distinct tblcod from s_FieldsDefine  where id in (  select S_FieldDefineID   from S_FieldDefine_SysID  where (IsDisplayField+IsQryField +IsRCTJ +IsBatchEdit+ IsBatchAdd)>0 and SystemID =" + SqlNumber(systemid) + ")))";

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }
        /// <summary>
        /// 获取s_InfsetDefine表中的数据，根据GrpCod
        /// </summary>
        /// <param name="strGrpCod"></param>
        /// <returns></returns>
        public DataTable GetInfsetDefine(string strGrpCod)
        {
            string strSql = "";
            DataTable dtbRet = null;

            // A null or empty group code drops the filter and returns every info set.
            if ((strGrpCod == null) || (strGrpCod == ""))
            {
                strSql = "select * from s_InfsetDefine order by GrpCod,TblCod";
            }
            else
            {
                strSql = "select * from s_InfsetDefine where GrpCod = '" + SqlText(strGrpCod) + "' order by GrpCod,TblCod";
            }

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }
        public DataTable GetInfsetDefine(string strGrpCod,string systemid)
        {
            string strSql = "";
            DataTable dtbRet = null;

            // With no group code, systemid plays no part, and the query matches the one-argument
            // overload.
            if ((strGrpCod == null) || (strGrpCod == ""))
            {
                strSql = "select * from s_InfsetDefine order by GrpCod,TblCod";
            }
            else
            {
                // Keeps only the group's tables that contain at least one field linked to systemid
                // with a nonzero flag sum. Unlike the other branch, this query has no ORDER BY.
                strSql = "select * from s_InfsetDefine where tblcod in (select distinct tblcod from s_FieldsDefine where id in (select S_FieldDefineID  from S_FieldDefine_SysID where (IsDisplayField+IsQryField +IsRCTJ+IsBatchEdit+ IsBatchAdd)>0and SystemID =" + SqlNumber(systemid) + ")) and grpcod='" + SqlText(strGrpCod) + "'";
            }

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }


        /// <summary>
        /// 获取s_FieldsDefine表中的数据，根据TblCod
        /// </summary>
        /// <param name="strTblCod"></param>
        /// <returns></returns>
        public DataTable GetFieldsDefine(string strTblCod)
        {
            string strSql = "";
            DataTable dtbRet = null;

            // Every branch of this overload keeps only rows with QryEnable = 1.
            if ((strTblCod == null) || (strTblCod == ""))
            {
                strSql = "select * from s_FieldsDefine where QryEnable = 1 order by TblCod,FldCod";
            }
            else
            {
                strSql = "select * from s_FieldsDefine where QryEnable = 1 and TblCod = '" + SqlText(strTblCod) + "' order by TblCod,FldCod";
            }

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }


        /// <summary>
        /// 获取s_FieldsDefine表中的数据，根据TblCod
        /// </summary>
        /// <param name="strTblCod"></param>
        /// <returns></returns>
        public DataTable GetFieldsDefine(string strTblCod,string systemid)
        {
            string strSql = "";
            DataTable dtbRet = null;

            // An empty table code falls back to the QryEnable = 1 query for all tables, and
            // systemid is not used.
            if ((strTblCod == null) || (strTblCod == ""))
            {
                strSql = "select * from s_FieldsDefine where QryEnable = 1 order by TblCod,FldCod";
            }
            else
            {
                // This branch does not check QryEnable. A field qualifies through its
                // S_FieldDefine_SysID flags for systemid instead. The result is not ordered.
                strSql = "select * from s_FieldsDefine where id in ( select S_FieldDefineID from S_FieldDefine_SysID where (IsDisplayField+IsQryField +IsRCTJ+IsBatchEdit+ IsBatchAdd)>0 and SystemID ="+SqlNumber(systemid)+")  and  tblcod='" + SqlText(strTblCod) + "'";
            }

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }

        /// <summary>
        /// The left join returns every field of the table, whether or not the role has a row for
        /// it. Fields without a role row come back with a null RightValue.
        /// </summary>
        public DataTable GetFieldsDefine_Role_R(string strTblCod, string roleid)
        {
            string strSql = "";
            DataTable dtbRet = null;

            // Unlike the GetFieldsDefine overloads, an empty table code throws here instead of
            // returning all tables.
            if ((strTblCod == null) || (strTblCod == ""))
            {
                throw new Exception("请传入正确的信息集ID");
            }
            else
            {
                strSql = " select ID,TblCod,FldCod,FldCpt,RightValue from s_FieldsDefine  left join Bap_role_FieldsDefine_R  on Bap_role_FieldsDefine_R.FieldId=s_FieldsDefine.id  and Bap_role_FieldsDefine_R.roleid='" + SqlText(roleid) + "'  where tblcod='" + SqlText(strTblCod) + "' order by TblCod,FldCod ";
                dtbRet = DataSource.ExecuteQuery(strSql);
            }

            return dtbRet;
        }
         /// <summary>
         /// Role rights in this overload are keyed by S_FieldDefine_SysID.id, the per-system link,
         /// not by s_FieldsDefine.id. One result row is returned per flagged link of the table for
         /// systemid.
         /// </summary>
         public DataTable GetFieldsDefine_Role_R(string strTblCod, string roleid,string systemid)
        {
            string strSql = "";
            DataTable dtbRet = null;

            if ((strTblCod == null) || (strTblCod == ""))
            {
                throw new Exception("请传入正确的信息集ID");
            }
            else
            {
                // The CASE turns '1' into '1' and every other value, including the null from a
                // missing role row, into '0'. As a result, a field the role has never been given
                // reads as denied.
                strSql = " select s_FieldsDefine.ID,TblCod,FldCod,FldCpt,CASE RightValue  WHEN  '1' THEN '1' \telse '0'    END  as RightValue ,roleid    from S_FieldDefine_SysID inner join s_FieldsDefine    on  S_FieldDefine_SysID.S_FieldDefineID=s_FieldsDefine.id   and tblcod='" + SqlText(strTblCod) + "'  left join Bap_role_FieldsDefine_R   on  Bap_role_FieldsDefine_R.FieldID=  S_FieldDefine_SysID.id    and Bap_role_FieldsDefine_R.roleid='" + SqlText(roleid) + "'   and SystemID ="+ SqlNumber(systemid) + " where (IsDisplayField+IsQryField +IsRCTJ+IsBatchEdit+ IsBatchAdd)>0  and SystemID ="+SqlNumber(systemid);
                dtbRet = DataSource.ExecuteQuery(strSql);
            }

            return dtbRet;
        }

        /// <summary>
        /// Collects the distinct table codes where the role has at least one field row whose
        /// rightvalue is '0'. For example, rows A and B produce "A,B".
        /// </summary>
        public string GetTblDefine_Role_R(string roleid)
        {
            string strSql = "";
            DataTable dtbRet = null;
           
            strSql = " select distinct tblcod from Bap_role_FieldsDefine_R,s_FieldsDefine  where s_FieldsDefine.id=Bap_role_FieldsDefine_R.fieldid   and  rightvalue='0'  and  roleid='" + SqlText(roleid) + "'";
            dtbRet = DataSource.ExecuteQuery(strSql);
            string tblcod = "";
            for (int i = 0; i < dtbRet.Rows.Count; i++)
            {
                tblcod = tblcod + dtbRet.Rows[i]["tblcod"].ToString() + ",";
            }
            // Strips the trailing comma. With no rows the string is empty, and the method returns
            // "".
            if (tblcod.Trim().Length > 0)
            {
                return  tblcod.Substring(0, tblcod.Length - 1);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Unions two sources. The first gives tables with a flagged system field whose right for
        /// the role is not '1', which includes fields with no role row, through the CASE. The
        /// second gives tables of query functions the role holds with a right other than 1. The
        /// union also removes duplicate codes.
        /// </summary>
        public string GetTblDefine_Role_R(string roleid,string systemid)
        {
            string strSql = "";
            DataTable dtbRet = null;
            
            strSql = "select distinct tblcod  from (  select  TblCod ,CASE RightValue   WHEN  '1' THEN '1' \telse '0'    END  as RightValue ,roleid  from S_FieldDefine_SysID inner join s_FieldsDefine    on  S_FieldDefine_SysID.S_FieldDefineID=s_FieldsDefine.id    left join Bap_role_FieldsDefine_R      on  Bap_role_FieldsDefine_R.FieldID=S_FieldDefine_SysID.id   and Bap_role_FieldsDefine_R.roleid='" + SqlText(roleid) + "' and SystemID = " + SqlNumber(systemid) + " where (IsDisplayField+IsQryField +IsRCTJ+IsBatchEdit+ IsBatchAdd)>0   and SystemID =" + SqlNumber(systemid) + " ) a where a. RightValue<>'1'";

            strSql += " union ";

            // b.rightvalue<>1 sits in the WHERE clause, and a null comparison is not true. So
            // functions with no BAP_Role_Qry_Function_R row for the role drop out of this half,
            // unlike the field half above. A function is only considered when its DisplayEnable,
            // QryEnable and RCTJEnable sum above zero.
            strSql = strSql + " select distinct tblcod from  ( select a.*  ,b.rightvalue  from S_Qry_Function as a left join BAP_Role_Qry_Function_R as b   on a.FntID = b.FntID  and b.RoleID = '" + SqlText(roleid) + "'  left join s_Qry_Function_SystemID_R as c  on a.FntID = c.FntID and c.SystemID = '" + SqlText(systemid) + "'  where  b.rightvalue<>1  and a.FntID in ( select FntID  from S_Qry_Function  where (DisplayEnable+QryEnable +RCTJEnable)>0 )   ) a"; 


            dtbRet = DataSource.ExecuteQuery(strSql);
            string tblcod = "";
            for (int i = 0; i < dtbRet.Rows.Count; i++)
            {
                tblcod = tblcod + dtbRet.Rows[i]["tblcod"].ToString() + ",";
            }
            // Joins the codes the same way as the one-argument overload: the last comma is
            // removed, and no rows gives "".
            if (tblcod.Trim().Length > 0)
            {
                return tblcod.Substring(0, tblcod.Length - 1);
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 获取角色下所有信息项
        /// </summary>
        /// <param name="strRoleID"></param>
        /// <returns></returns>
        public DataTable GetFieldsOfRole(string strRoleID)
        {
            string strSql = "";
            DataTable dtbRet = null;

            // The inner join plus RightValue > 0 keeps only fields the role holds a positive right
            // on. Fields without a role row, or with 0, are left out.
            strSql = "select a.* ,b.RightValue from s_FieldsDefine as a inner join Bap_Role_FieldsDefine_R as b on a.ID = b.FieldID ";

            strSql = strSql + "where b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.TblCod,a.FldCod";

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }

        /// <summary>
        /// 获取用户自己的信息项
        /// </summary>
        /// <param name="strUserID"></param>
        /// <returns></returns>
        public DataTable GetFieldsOfUserSelf(string strUserID)
        {
            string strSql = "";
            DataTable dtbRet = null;

            strSql = "select a.* ,b.RightValue from s_FieldsDefine as a inner join Bap_User_FieldsDefine_R as b on a.ID = b.FieldID ";

            // Same pattern as GetFieldsOfRole, but against the user's own rows in
            // Bap_User_FieldsDefine_R.
            strSql = strSql + "where b.UserID = '" + SqlText(strUserID) + "' and b.RightValue > 0  order by a.TblCod,a.FldCod";

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }

        /// <summary>
        /// 获取用户所有信息项（包括角色关系）
        /// </summary>
        /// <param name="strUserID"></param>
        /// <returns></returns>
        public DataTable GetAllFieldsOfUser(string strUserID)
        {
            string strSql = "";
            string strRoleSql = "";
            string strUserSql = "";
            string strSumSql = "";
            DataTable dtbRet = null;

            strRoleSql = "select FieldID,RightValue from Bap_Role_FieldsDefine_R where ";
            // This uses "in" against a subquery, so rows of every role in Bap_User_Role for the
            // user are taken. Here a field's user-level row wins over the role row. Role
            // rows are kept even when their RightValue is 0, but user rows only when above 0.
            strRoleSql = strRoleSql + "RoleID in (select RoleID from Bap_User_Role where userid = '" + SqlText(strUserID) + "') ";
            // A field is excluded if the user has any row for it, even one with RightValue 0. Such
            // a field therefore vanishes completely: its role row is skipped here, and its user
            // row fails RightValue > 0 below.
            strRoleSql = strRoleSql + "and FieldID not in (select FieldID from Bap_User_FieldsDefine_R where UserID = '" + SqlText(strUserID) + "')";

            strUserSql = "select FieldID,RightValue from Bap_User_FieldsDefine_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";

            // UNION removes only identical (FieldID, RightValue) pairs. A field granted 1 by one
            // role and 2 by another yields two rows, and so appears twice in the result.
            strSumSql = strRoleSql + " union " + strUserSql;

            // The comma join with a.ID = b.FieldID acts as an inner join. Definition columns are
            // returned only for fields that have a merged right row.
            strSql = "select a.* ,b.RightValue from s_FieldsDefine as a,(" + strSumSql + ") as b ";

            strSql = strSql + "where a.ID = b.FieldID order by a.TblCod,a.FldCod";

            dtbRet = DataSource.ExecuteQuery(strSql);

            return dtbRet;
        }

        /// <summary>
        /// 删除角色下的授权定义
        /// </summary>
        /// <param name="strRoleID"></param>
        public void DeleteTemplateOfRole(string strRoleID, ref ArrayList arrFieldsLst)
        {
            string strSql = "";
            string strID = "";
            ArrayList arrSql = new ArrayList();
            // Builds one delete per list item, with the item's ToString used as the FieldID. The
            // ref list itself is never changed.
            for (int i = 0; i < arrFieldsLst.Count; i++)
            {
                strID = arrFieldsLst[i].ToString();

                strSql = "Delete from Bap_Role_FieldsDefine_R where RoleID = '" + SqlText(strRoleID) + "' and FieldID = '" + SqlText(strID) + "'";
                arrSql.Add(strSql);
            }
            // An empty list sends nothing to the database.
            if (arrSql.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arrSql);
            }
        }

        /// <summary>
        /// 删除用户下的授权定义
        /// </summary>
        /// <param name="strUserID"></param>
        public void DeleteTemplateOfUser(string strUserID, ref ArrayList arrFieldsLst)
        {
            string strSql = "";
            string strID = "";
            ArrayList arrSql = new ArrayList();
            // Mirrors DeleteTemplateOfRole, but against the user's rows in
            // Bap_User_FieldsDefine_R.
            for (int i = 0; i < arrFieldsLst.Count; i++)
            {
                strID = arrFieldsLst[i].ToString();

                strSql = "Delete from Bap_User_FieldsDefine_R where UserID = '" + SqlText(strUserID) + "' and FieldID = '" + SqlText(strID) + "'";
                arrSql.Add(strSql);
            }
            if (arrSql.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arrSql);
            }
        }

        /// <summary>
        /// 保存角色下的授权定义
        /// </summary>
        /// <param name="strRoleID"></param>
        /// <param name="arrFieldsLst"></param>
        public void SaveTemplateOfRole(string strRoleID, ref ArrayList arrFieldsLst)
        {
            string strSql = "";
            string strID = "";
            string fieldID = "";
            string rightValue = "";
            string value = "";
            string[] arrSplitRet;
            ArrayList arrSql = new ArrayList();
            for (int i = 0; i < arrFieldsLst.Count; i++)
            {
                // Each item must look like fieldID=rightValue. For example, "abc=2" writes
                // RightValue 2 for field abc. An item without '=' throws IndexOutOfRangeException
                // on the next lines, and any text after a second '=' is ignored.
                value = arrFieldsLst[i].ToString();
                arrSplitRet = value.Split('=');
                fieldID = arrSplitRet[0].ToString();
                rightValue = arrSplitRet[1].ToString();

                // A fresh Rid is generated for every item. It is only stored when the insert
                // branch runs.
                strID = System.Guid.NewGuid().ToString();

                // The if exists / update / else insert statement is one T-SQL batch. It gives an
                // upsert that keeps one row per role and field, as long as no duplicates existed
                // before.
                strSql = "if exists(select * from Bap_Role_FieldsDefine_R where RoleID = '" + SqlText(strRoleID) + "' and FieldID = '" + SqlText(fieldID) + "') ";
                strSql = strSql + " update Bap_Role_FieldsDefine_R  set RightValue = " + SqlNumber(rightValue) + " where RoleID = '" + SqlText(strRoleID) + "' and FieldID = '" + SqlText(fieldID) + "'";
                strSql = strSql + " else ";
                strSql = strSql + " insert into Bap_Role_FieldsDefine_R  (Rid,RoleID,FieldID,RightValue)  values ('" + strID + "','" + SqlText(strRoleID) + "','" + SqlText(fieldID) + "'," + SqlNumber(rightValue) + ")";
                arrSql.Add(strSql);
            }
            // The whole list is built first and then passed to DataSource in a single call.
            if (arrSql.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arrSql);
            }
        }

        /// <summary>
        /// 保存用户下的授权定义
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="arrFieldsLst"></param>
        public void SaveTemplateOfUser(string strUserID, ref ArrayList arrFieldsLst)
        {
            string strSql = "";
            string strID = "";
            string fieldID = "";
            string rightValue = "";
            string value = "";
            string[] arrSplitRet;
            ArrayList arrSql = new ArrayList();
            for (int i = 0; i < arrFieldsLst.Count; i++)
            {
                // Uses the same fieldID=rightValue format and upsert as SaveTemplateOfRole, keyed
                // by UserID instead of RoleID.
                value = arrFieldsLst[i].ToString();
                arrSplitRet = value.Split('=');
                fieldID = arrSplitRet[0].ToString();
                rightValue = arrSplitRet[1].ToString();

                strID = System.Guid.NewGuid().ToString();

                strSql = "if exists(select * from Bap_User_FieldsDefine_R where UserID = '" + SqlText(strUserID) + "' and FieldID = '" + SqlText(fieldID) + "') ";
                strSql = strSql + " update Bap_User_FieldsDefine_R  set RightValue = " + SqlNumber(rightValue) + " where UserID = '" + SqlText(strUserID) + "' and FieldID = '" + SqlText(fieldID) + "'";
                strSql = strSql + " else ";
                strSql = strSql + " insert into Bap_User_FieldsDefine_R  (Rid,UserID,FieldID,RightValue)  values ('" + strID + "','" + SqlText(strUserID) + "','" + SqlText(fieldID) + "'," + SqlNumber(rightValue) + ")";
                arrSql.Add(strSql);
            }
            if (arrSql.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arrSql);
            }
        }

        /// <summary>
        /// Returns the statements without running them. Fields in fields_true are upserted with
        /// RightValue 1, and fields in fields_false with 0. Either array may be null.
        /// </summary>
        public ArrayList Save_Role_FieldsDefineByFields(string[] fields_true, string[] fields_false, string roleid)
        {
            ArrayList arrSql = new ArrayList();

            string fieldID = "";
            string strID = "";
            string strSql = "";

            if (fields_true != null)
            {
                for (int i = 0; i < fields_true.Length; i++)
                {
                    fieldID = fields_true[i].ToString();
                    strID = System.Guid.NewGuid().ToString();
                    strSql = "if exists(select * from Bap_role_FieldsDefine_R where  roleid = '" + SqlText(roleid) + "' and fieldid = '" + SqlText(fieldID) + "') ";
                    strSql = strSql + " update Bap_role_FieldsDefine_R  set RightValue = 1 where roleid = '" + SqlText(roleid) + "' and fieldid = '" + SqlText(fieldID) + "'";
                    strSql = strSql + " else ";
                    strSql = strSql + " insert into Bap_role_FieldsDefine_R  (Rid,roleid,FieldID,RightValue)  values ('" + strID + "','" + SqlText(roleid) + "','" + SqlText(fieldID) + "',1)";
                    arrSql.Add(strSql);
                }
            }

            // The false loop is added after the true loop. A field listed in both arrays therefore
            // gets 1 first, and then 0 from the later statement.
            if (fields_false != null)
            {
                for (int i = 0; i < fields_false.Length; i++)
                {
                    fieldID = fields_false[i].ToString();
                    strID = System.Guid.NewGuid().ToString();
                    strSql = "if exists(select * from Bap_role_FieldsDefine_R where  roleid = '" + SqlText(roleid) + "' and fieldid = '" + SqlText(fieldID) + "') ";
                    strSql = strSql + " update Bap_role_FieldsDefine_R  set RightValue = 0 where roleid = '" + SqlText(roleid) + "' and fieldid = '" + SqlText(fieldID) + "'";
                    strSql = strSql + " else ";
                    strSql = strSql + " insert into Bap_role_FieldsDefine_R  (Rid,roleid,FieldID,RightValue)  values ('" + strID + "','" + SqlText(roleid) + "','" + SqlText(fieldID) + "',0)";
                    arrSql.Add(strSql);
                }
            }

            return arrSql;
        }

          /// <summary>
          /// Here each incoming fieldID is an s_FieldsDefine id, converted through
          /// S_FieldDefine_SysID to the link id for systemid. If no link exists, the insert ...
          /// select adds nothing.
          /// </summary>
          public ArrayList Save_Role_FieldsDefineByFields(string[] fields_true, string[] fields_false, string roleid,string systemid)
        {
            ArrayList arrSql = new ArrayList();

            string fieldID = "";
            string strID = "";
            string strSql = "";

            if (fields_true != null)
            {
                for (int i = 0; i < fields_true.Length; i++)
                {
                    fieldID = fields_true[i].ToString();
                    strID = System.Guid.NewGuid().ToString();
                    strSql = "if exists(select * from Bap_role_FieldsDefine_R where  roleid = '" + SqlText(roleid) + "' and fieldid = (select id from S_FieldDefine_SysID  where S_FieldDefine_SysID.S_FieldDefineID='" + SqlText(fieldID) + "' and SystemID="+SqlNumber(systemid)+")) ";
                    strSql = strSql + " update Bap_role_FieldsDefine_R  set RightValue = 1 where roleid = '" + SqlText(roleid) + "' and fieldid = (select id from S_FieldDefine_SysID  where S_FieldDefine_SysID.S_FieldDefineID='" + SqlText(fieldID) + "' and SystemID="+SqlNumber(systemid)+")";
                    strSql = strSql + " else ";
                    // The insert uses select so the stored FieldID is the link's id rather than
                    // the raw field id passed in.
                    strSql = strSql + " insert into Bap_role_FieldsDefine_R  (Rid,roleid,FieldID,RightValue)  select '" + strID + "','" + SqlText(roleid) + "',id ,1 from S_FieldDefine_SysID  where S_FieldDefine_SysID.S_FieldDefineID='" + SqlText(fieldID) + "' and SystemID="+SqlNumber(systemid);
                    arrSql.Add(strSql);
                }
            }

            if (fields_false != null)
            {
                for (int i = 0; i < fields_false.Length; i++)
                {
                    fieldID = fields_false[i].ToString();
                    strID = System.Guid.NewGuid().ToString();
                    strSql = "if exists(select * from Bap_role_FieldsDefine_R where  roleid = '" + SqlText(roleid) + "' and fieldid = (select id from S_FieldDefine_SysID  where S_FieldDefine_SysID.S_FieldDefineID='" + SqlText(fieldID) + "' and SystemID="+SqlNumber(systemid)+")) ";
                    strSql = strSql + " update Bap_role_FieldsDefine_R  set RightValue = 0 where roleid = '" + SqlText(roleid) + "' and fieldid = (select id from S_FieldDefine_SysID  where S_FieldDefine_SysID.S_FieldDefineID='" + SqlText(fieldID) + "' and SystemID="+SqlNumber(systemid)+")";
                    strSql = strSql + " else ";
                    strSql = strSql + " insert into Bap_role_FieldsDefine_R  (Rid,roleid,FieldID,RightValue)  select '" + strID + "','" + SqlText(roleid) + "',id ,0 from S_FieldDefine_SysID  where S_FieldDefine_SysID.S_FieldDefineID='" + SqlText(fieldID) + "' and SystemID="+SqlNumber(systemid);
                    arrSql.Add(strSql);
                }
            }

            return arrSql;
        }

          /// <summary>
          /// The Qry_FunctionDao save and delete run right away as separate calls. Only the field
          /// and group statements go into the batch executed below. Any exception from that batch
          /// turns into a false result. Exceptions from the Qry_FunctionDao calls, including those
          /// made while the group statements are built, are not caught here.
          /// </summary>
          public Boolean Save_Role_FieldsDefine(string[] group_true, string[] group_false, string[] fields_true, string[] fields_false, string[] queryfuncion_true, string[] queryfuncion_false, string roleid,string systemid)
        {
            new Qry_FunctionDao().SaveS_Qry_FunctionOfRole(roleid, ref queryfuncion_true);
            new Qry_FunctionDao().DeleteS_Qry_FunctionOfRole(roleid, ref queryfuncion_false);

            ArrayList arrSql = Save_Role_FieldsDefineByFields(fields_true, fields_false, roleid,systemid);



            // The group statements come after the field statements. A whole-table grant or removal
            // therefore overrides individual field choices for that table in the same save.
            arrSql.AddRange(Save_Role_FieldsDefineByGroup(group_true, group_false, roleid,systemid));
            try
            {
                DataSource.ExecuteNonQueryLst(ref arrSql);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

         /// <summary>
         /// Builds statements that give a role every field of each listed table code at once.
         /// group_false sets them to 0 and group_true sets them to 1. The false codes are handled
         /// before the true codes.
         /// </summary>
         public ArrayList Save_Role_FieldsDefineByGroup(string[] group_true, string[] group_false, string roleid,string systemid)
        {
            ArrayList arrSql = new ArrayList();
            string tblcod = "";
            string strID = "";
            string strSql = "";
            if (group_false != null)
            {
                for (int i = 0; i < group_false.Length; i++)
                {
                    tblcod = group_false[i].ToString();
                    strID = System.Guid.NewGuid().ToString();

                    // Adds a 0 row for each link of the table the role has no row for yet. This
                    // insert does not filter on SystemID, while the update below only touches
                    // links for systemid.
                    strSql = " insert into Bap_role_FieldsDefine_R  (Rid,roleid,FieldID,RightValue)  select newid() as rid,'" + SqlText(roleid) + "' as roleid,S_FieldDefine_SysID.id as FieldID ,0 as RightValue  from S_FieldDefine_SysID   left join S_FieldsDefine on S_FieldsDefine.id=S_FieldDefine_SysID.S_FieldDefineID  where  S_FieldsDefine. tblcod='" + SqlText(tblcod) + "' and S_FieldDefine_SysID.id not in (select FieldID from Bap_role_FieldsDefine_R where roleid='" + SqlText(roleid) + "')";
                    arrSql.Add(strSql);

                    strSql = " update Bap_role_FieldsDefine_R set RightValue=0  where  roleid='" + SqlText(roleid) + "' and FieldID in  (select S_FieldDefine_SysID.id from S_FieldDefine_SysID inner join s_FieldsDefine  on s_FieldsDefine.id =S_FieldDefine_SysID.S_FieldDefineID and s_FieldsDefine.tblcod='" + SqlText(tblcod) + "' and  S_FieldDefine_SysID.SystemID =" + SqlNumber(systemid) + ")";
                    arrSql.Add(strSql);
                    // Qry_FunctionDao is called while the list is still being built. Its changes
                    // happen before the caller executes the returned statements.
                    new Qry_FunctionDao().DeleteS_Qry_FunctionOfRole(roleid, systemid, tblcod);
                }
            }

            if (group_true != null)
            {
                for (int i = 0; i < group_true.Length; i++)
                {
                    tblcod = group_true[i].ToString();
                    strID = System.Guid.NewGuid().ToString();
                    // Deletes the role's rows for the table's links under systemid and then
                    // re-inserts them with 1. Every flagged or unflagged link of that table for
                    // the system ends up granted.
                    strSql = "  delete from  Bap_role_FieldsDefine_R   where  roleid='" + SqlText(roleid) + "' and FieldID in  (select S_FieldDefine_SysID.id from S_FieldDefine_SysID inner join s_FieldsDefine  on s_FieldsDefine.id =S_FieldDefine_SysID.S_FieldDefineID and s_FieldsDefine.tblcod='" + SqlText(tblcod) + "' and  S_FieldDefine_SysID.SystemID ="+SqlNumber(systemid)+")";
                    arrSql.Add(strSql);
                    // The not-in check skips links that still have a role row after the delete,
                    // such as links under another SystemID.
                    strSql = " insert into Bap_role_FieldsDefine_R  (Rid,roleid,FieldID,RightValue)  select newid() as rid,'" + SqlText(roleid) + "' as roleid,S_FieldDefine_SysID.id as FieldID ,1 as RightValue  from S_FieldDefine_SysID   left join S_FieldsDefine on S_FieldsDefine.id=S_FieldDefine_SysID.S_FieldDefineID  where  S_FieldsDefine. tblcod='" + SqlText(tblcod) + "' and S_FieldDefine_SysID.SystemID =" + SqlNumber(systemid) + " and S_FieldDefine_SysID.id not in (select FieldID from Bap_role_FieldsDefine_R where roleid='" + SqlText(roleid) + "')";
                    arrSql.Add(strSql);
                    new Qry_FunctionDao().SaveS_Qry_FunctionOfRole(roleid, systemid, tblcod);

                }
            }

            return arrSql;
        }
    }
}
