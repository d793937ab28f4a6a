/*
 * Builds SQL text, not results, describing which field definitions the current session user may
 * use in the current system; callers embed it as a subquery. The user and system ids are read from
 * the session on every access, so a live HttpContext with session state is required.
 */
using System;
using System.Linq;
using System.Web;

namespace SolraDex.Dyxxgl.Web.Controller
{
    public class UserRight
    {
       private static  string userid
        {
            get { 
                // Single quotes are doubled because the value is concatenated into SQL string
                // literals below.
                return string.Concat(HttpContext.Current.Session["USER_ID"]).Replace("'", "''");
            }
        }

       private static string nodeid
       {
           get
           {
               return string.Concat(HttpContext.Current.Session["NODE_ID"]);
           }
       }

       private static string sysid
       {
           get
           {
               return string.Concat(HttpContext.Current.Session["SYSTEM_ID"]).Replace("'", "''");
           }
       }

       /// <summary>
       /// 获得有权限的子集
       /// </summary>
       /// <returns>返回有权限的sql语句，构成一张表</returns>
       public static string GetFieldsRight()
        { 
            // With no user id this query matches nothing, because 1<>1 is always false, so joins
            // against it yield no fields.
            string sql = "select s_fieldsdefine.id from s_fieldsdefine where 1<>1";
            // For a signed-in user, the per-system rows allowed by GetFieldSysIDRight are mapped
            // to their field-definition ids, and distinct removes repeats.
            if (userid != "")
                sql = "select distinct s_fielddefine_sysid.S_FieldDefineID as sfdid from s_fielddefine_sysid " +
                 " inner join ( "+ GetFieldSysIDRight()
                 +" )  s_fieldsysid_R on s_fielddefine_sysid.id = s_fieldsysid_R.id ";

            return sql;
        }

       /// <summary>
       /// 获取有权限的字段
       /// </summary>
       /// <returns>返回有权限的sql语句，构成一张表</returns>
       public static string GetFieldSysIDRight(){
           string sql = "select s_fielddefine_sysid.id from s_fielddefine_sysid where 1<>1";
           // Rights are the union of two sets within the session's system. The first is fields
           // granted through any of the user's roles, minus fields the user is personally denied
           // with rightvalue '0'. The second is fields personally granted with rightvalue '1'. So
           // a personal denial overrides a role grant, and a personal grant adds to it.
           if (userid != "")
               sql = " select s_fielddefine_sysid.id as id from s_fielddefine_sysid  "
                    +" inner join " 
                    +" ( " 
                    +" select bap_role_fieldsdefine_r.fieldid from bap_role_fieldsdefine_r  " 
                    +" inner join bap_user_role on bap_role_fieldsdefine_r.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='"
                    + userid + "' and bap_role_fieldsdefine_r.RightValue='1 '" 
                    +" ) r1 "
                    +" on s_fielddefine_sysid.id= r1.fieldid" 
                    +" and s_fielddefine_sysid.systemid='" + sysid + "'"
                    +" where  s_fielddefine_sysid.id not in (select fieldid from bap_user_fieldsdefine_r where "
                    +" userid='" + userid + "' and rightvalue ='0') " 
                    +" union "
                    +" select s_fielddefine_sysid.id from s_fielddefine_sysid" 
                    +" inner join 		bap_user_fieldsdefine_r "
                    +" on s_fielddefine_sysid.id= bap_user_fieldsdefine_r.fieldid"
                    +" and bap_user_fieldsdefine_r.userid = '" + userid + "'" 
                    +" and bap_user_fieldsdefine_r.rightvalue='1'"
                    +"   and   s_fielddefine_sysid.systemid='" + sysid + "'";
               return sql;
        }
    }
}
