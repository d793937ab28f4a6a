/*
 * Builds SQL subqueries that limit what the current session user may see, reading user, node and
 * system ids from the ASP.NET session. GetJB01Right produces the permitted JB01 codes.
 * GetUnitRight joins those codes to units, and GetJB02Right joins those units to JB02 codes. Each
 * method nests the previous one's text, and with no logged-in user each returns a query that
 * matches no rows.
 */
using System;
using System.Web;
namespace SolraDex.FormDesign.Data
{
	public class UserRight
	{
		
		public UserRight()
		{
		}
        /// <summary>
        /// Appending "" turns a missing session key into empty text rather than null;
        /// HttpContext.Current must be set, so these work only during a request.
        /// </summary>
        private static string userid
        {
            get
            {
                return HttpContext.Current.Session["USER_ID"] + "";
            }
        }
        private static string nodeid
        {
            get
            {
                return HttpContext.Current.Session["NODE_ID"] + "";
            }
        }
        private static string sysid
        {
            get
            {
                return HttpContext.Current.Session["SYSTEM_ID"] + "";
            }
        }
        public static string GetNodeId()
        {
            return nodeid;
        }

        /// <summary>
        /// Doubles single quotes; every input here comes from the session properties, which never
        /// return null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value.Replace("'", "''");
        }
        
        /// <summary>
        /// Returns SQL text, not rows: the B00 units linked to the permitted JB01 codes in the
        /// current node. With no user, the 1&lt;&gt;1 query keeps the same column with no rows, so
        /// callers can still join to it.
        /// </summary>
        public static string GetUnitRight()
        {
            string hql="select B00 from B01_JB01_r where 1<>1";
            if (userid != "")
            {
             hql = "select B01_JB01_r.B00 from B01_JB01_r inner join  ("+GetJB01Right()+") JB01_Right on B01_JB01_R.Dmcod=JB01_Right.Dmcod and B01_JB01_R.nodeid ='"+SqlText(nodeid)+"'";
            }
            return hql;
        }

        /// <summary>
        /// Codes reached through the user's roles in this node, minus codes the user has a
        /// RightValue '0' entry for, plus codes with a RightValue '1' entry for the user in this
        /// node. The union also removes duplicates.
        /// </summary>
        public static string GetJB01Right()
        {

            
                string hql=" select JB01.Dmcod from JB01 where 1<>1";
                if (userid != "")
                {
                    hql=
                        " select JB01.Dmcod from JB01  inner join ( select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + SqlText(userid) + "' and Bap_Role_JB01_R.NodeID='" + SqlText(nodeid) + "' ) JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='"+SqlText(nodeid)+"' and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + SqlText(userid) + "' ) union select JB01.Dmcod from JB01  inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + SqlText(nodeid) + "' and Bap_User_JB01_R.NodeID='" + SqlText(nodeid) + "' and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='" + SqlText(userid) + "' ";
                }
                return hql;
            
            
       }

        /// <summary>
        /// Nests GetUnitRight, which nests GetJB01Right, so b01_jb02_r codes are kept only for
        /// units the user can reach in this node.
        /// </summary>
        public static string GetJB02Right()
        {
            string hql = "select Dmcod from b01_jb02_r where 1<>1";
            if (userid != "")
            {
                hql = "select b01_jb02_r.Dmcod from b01_jb02_r  inner join (" + GetUnitRight() + ") JB02_Right on b01_jb02_r.b00=JB02_Right.b00  where b01_jb02_r.NodeID='" + SqlText(nodeid) + "'";


            }
            return hql;
        }
	}
}
