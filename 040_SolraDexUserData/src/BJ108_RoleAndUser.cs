/*
 * Reads and updates a role's rights over B01 items as on/off flags. GetRoleAndB01 lists every
 * item, optionally limited to one BJXB0101 category, and wraps each in a B01AndRole that is
 * checked when the role's RightValue is 1. SaveRoleAndB01 sets the value to 1 for each given code,
 * and DeleteRoleAndB01 removes the rows. Caller values go into SQL text after EscapeSql and run
 * through DataSource, as in B01Dao.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using SolraDex.User;
using SolraDex.User.Data;

namespace SolraDex.User.Data
{
    /// <summary>
    /// 角色和字典项业务类。
    /// </summary>
    public class BJ108_RoleAndUser 
    {
        private string curNodeIDOfUser="{00000000-0000-0000-0000-000000000000}";
        private string curSystemID="1013";

        /// <summary>
        /// BJ108_RoleAndUser的构造函数。
        /// </summary>
        public BJ108_RoleAndUser()
        {
            // Requires a current HTTP request whose session holds NODE_ID; otherwise the
            // constructor throws.
            curNodeIDOfUser=HttpContext.Current.Session["NODE_ID"].ToString();	
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static string EscapeSql(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        /// <param name="roleid">角色id</param>
        /// <param name="bj108">字典项id,通过此字段过滤</param>
        /// <returns></returns>
        public IList GetRoleAndB01(string roleid,string bj108)
        {
            IList list=new ArrayList();
            // The role filter sits in the LEFT JOIN's ON clause, not in WHERE, so items with no
            // row for this role are still returned, with a null rightvalue.
            string sql="select b01.b00,b01.b0101,b01.bjxb0101 , bap_role_b01_r.rightvalue from b01 left join bap_role_b01_r on bap_role_b01_r.b00=b01.b00 and roleid='"+EscapeSql(roleid)+"' ";
            // A null or empty bj108 returns items from all categories.
            if(bj108!="" && bj108!=null)
                sql+=" where bjxb0101 ='"+EscapeSql(bj108)+"'";
            DataTable dt=DataSource.ExecuteQuery(sql);
            // With no rows the method returns an empty list, never null.
            if(dt.Rows.Count>0)
            {
                B01AndRole model=new B01AndRole();
                for(int i=0;i<dt.Rows.Count;i++)
                {
                    model=new B01AndRole();
                    model.Dmcod=dt.Rows[i]["B00"].ToString();
                    model.Dmcpt=dt.Rows[i]["B0101"].ToString();
                    // Only the text "1" counts as checked; a null rightvalue (DBNull gives an
                    // empty string), 0 or any other value gives false.
                    model.IfCheck=(dt.Rows[i]["rightvalue"].ToString()=="1")?true:false;
                    model.Roleid=roleid;
                    list.Add(model);
                }
            }
            return list;
        }
        
        public void UpdateRoleAndB01(string roleid,string bj01S)
        {
            
        }
        

        /// <summary>
        /// 删除角色操作权限表中的数据，同时删除角色操作权限表中的数据
        /// </summary>
        /// <param name="strRoleID">角色ID值</param>
        /// <param name="B01S">B01的数组</param>
        public void DeleteRoleAndB01(string strRoleID,ref ArrayList B01S)
        {
            string strSql = "";	
            string strRid = "";	
            string strB01="";
            string strValue = "";
            string strB01AndValue = "";
            string[] strArr;
            ArrayList arrData = new ArrayList();

            strRoleID = EscapeSql(strRoleID);

            // Entries are bare B00 codes. The method builds one DELETE per code, sends them as one
            // batch, and runs nothing for an empty list.
            for(int i=0;i<B01S.Count;i++)
            {
                strB01=EscapeSql(B01S[i].ToString());							
                strSql = "Delete from bap_role_b01_r where RoleID = '" +strRoleID + "' and  b00 = '"+strB01+"' ";						
                arrData.Add(strSql);				
            }
            if(arrData.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arrData);
            }		
        }
        /// <summary>
        /// 保存角色的操作权限
        /// </summary>
        /// <param name="strRoleID"></param>
        /// <param name="b00S"></param>
        public void SaveRoleAndB01(string strRoleID,ref ArrayList b00S)
        {
            string strSql = "";	
            string strRid = "";	
            string strB01 = "";
            string strValue = "";
            string strB01AndValue = "";
            string[] strArr;
            ArrayList arrData = new ArrayList();

            strRoleID = EscapeSql(strRoleID);

            // Unlike B01Dao.SaveB01OfRole, entries are bare B00 codes with no value. Every listed
            // item ends with RightValue 1: it is inserted with a new Rid if missing, or updated if
            // present.
            for(int i=0;i<b00S.Count;i++)
            {
                strB01 = EscapeSql(b00S[i].ToString());

                strRid = Guid.NewGuid().ToString();
                strSql = "if not exists(select * from bap_role_b01_r where RoleID = '" + 
                    strRoleID + "' and  b00 = '"+strB01+"') ";
                strSql+=" insert into bap_role_b01_r (Rid,RoleID,b00,RightValue)  values ('"+strRid+"','"+strRoleID+"','"+strB01+"',1)";
                strSql += " else  update  bap_role_b01_r  set rightvalue=1  where RoleID = '"+strRoleID+"' and  b00 = '" + strB01 + "' ";                        				
                arrData.Add(strSql);				
            }
            if(arrData.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arrData);
            }
        }

    }
}
