/*
 * Reads and writes rows of the BAP_USER_ROLE link table. It builds SQL or HQL text by
 * concatenation and passes it to DataSource helpers or a session from the shared factory. Write
 * methods take "userID=roleID" strings and escape single quotes with EscapeSql. They emit T-SQL
 * inserts guarded by "if not exists", so an existing pair is not duplicated. Update works out
 * which links to remove and which to add, then calls DeleteUser_Role_R before SaveUser_Role_R.
 * Update_SSO_User_Role instead clears all of a user's links and reinserts them from a
 * comma-separated list.
 */
using System;
using System.Collections;
using NHibernate;
using System.Collections.Generic;
using SolraDex.BAP.Util;

namespace SolraDex.User.Data
{
	/// <summary>
	/// 摘要：根据实体类BAP_USER_ROLE得到的用户角色数据访问对象,该类
	///       包含对实体类基本操作以及数据层访问逻辑
	/// </summary>
	/// 
	public class BAP_USER_ROLEDAO
	{
		protected ISessionFactory factory = null;
		/// <summary>
		/// Overwritten by each method that opens a session, so an instance holds only the most
		/// recent one.
		/// </summary>
		protected ISession session;
		public BAP_USER_ROLEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// 转义字符串中的单引号
		/// </summary>
		private static string EscapeSql(string value)
		{
			// Doubles each single quote so the value can sit inside a quoted SQL literal; for
			// example, O'Neil becomes O''Neil. A null value stays null.
			return value == null ? null : value.Replace("'", "''");
		}

        /// <summary>
        /// 保存用户所属角色信息
        /// </summary>
        /// <param name="arrRoleList">待保存角色信息队列</param>
        public void Save_SSO_User_Role(ref ArrayList arrRoleList)
        {
            
            string sql = string.Empty;
            string strUserID = "";
            string strRoleID = "";
            string assignGUID = "";
            string[] sArray ;
            string strNewGUID = "";
            ArrayList alSqls = new ArrayList();
            for (int i = 0; i < arrRoleList.Count; i++)
            {
                // Text before the first "=" is the user and the next part is the role. An entry
                // without "=" makes sArray[1] throw IndexOutOfRangeException, and anything after a
                // second "=" is ignored.
                sArray = arrRoleList[i].ToString().Split('=');
                
                strUserID = EscapeSql(sArray[0]);
                strRoleID = EscapeSql(sArray[1]);
                strNewGUID = Guid.NewGuid().ToString();
                // Inserts the pair with a new link ID only when that role and user pair is not
                // already present.
                sql = "if not exists(select * from BAP_USER_ROLE where Role_ID = '"
                    + strRoleID + "' and User_ID = '"
                    + strUserID + "') ";
                sql = sql + " insert into BAP_USER_ROLE  (User_role_id,Role_ID,User_ID)  values ('"
                    + strNewGUID + "','"
                    + strRoleID + "','"
                    + strUserID + "')";
                alSqls.Add(sql);
            }
            if (alSqls.Count > 0)
            {
                // All statements go to DataSource in one call, and nothing is executed when the
                // input list is empty.
                DataSource.ExecuteNonQueryLst(ref alSqls);
            }
        }

		/// <summary>
		/// 根据角色id得到属于该角色的用户string形式
		/// </summary>
		/// <param name="strRoleID">角色id</param>
		/// <returns>返回的用户string，以逗号分隔每个用户</returns>
		public string MakeUserIDsByRoleID(string strRoleID)
		{
			string strRet = "";
			string hql = "from BAP_USER_ROLE where Role_ID = '" + EscapeSql(strRoleID) + "'";

			IList list = DataSource.ExecuteHqlQuery(hql);
			foreach (BAP_USER_ROLE rol in list)
			{
				// For example, two matching links give "guidA,guidB"; no match gives an empty
				// string.
				strRet += rol.User_ID + ",";
			}
			return strRet.TrimEnd(',');
		}
		
		/// <summary>
		/// 根据用户id得到用户对应的角色string形式
		/// </summary>
		/// <param name="strUserID">用户id</param>
		/// <returns>返回的角色string，以,分隔每个角色</returns>
		public string MakeRoleIDsByUserID(string strUserID)
		{
			string strRet = "";
			string hql = "from BAP_USER_ROLE where User_ID = '" + EscapeSql(strUserID) + "'";

			IList list = DataSource.ExecuteHqlQuery(hql);            
            foreach (BAP_USER_ROLE rol in list)
			{
				strRet += rol.Role_ID + ",";
			}
			return strRet.TrimEnd(',');
		}

        /// <summary>
        /// 根据用户ID返回该用户所属角色的堆栈形式
        /// </summary>
        /// <param name="strUserID">用户ID</param>
        /// <returns>传入用户所属角色的堆栈ArrayList</returns>
        public ArrayList GetColRoleOfUser(string strUserID)
        {
            ArrayList arrRet = new ArrayList();

            string hql = "from BAP_USER_ROLE where User_ID = '" + EscapeSql(strUserID) + "'";

            IList list = DataSource.ExecuteHqlQuery(hql);
            foreach (BAP_USER_ROLE rol in list)
            {
                // Role IDs are added in Guid.ToString form, which Update compares against the new
                // role list.
                arrRet.Add(rol.Role_ID.ToString());
            }
            return arrRet;
        }
		/// <summary>
		/// 根据Guid的id得到用户角色对象
		/// </summary>
		/// <param name="id">用户角色idBAP_USER_ROLE对象的Guid的id</param>
		/// <returns>BAP_USER_ROLE数据对象</returns>
		public BAP_USER_ROLE GetBAP_USER_ROLE(string id)
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_USER_ROLE d where d.USER_ROLE_ID = '" + EscapeSql(id) + "'");
			// The session is closed before returning, so the returned entity is detached from it.
			session.Close();
			if (list.Count > 0)
				return (BAP_USER_ROLE)list[0];
			else
				return null;
		}

        /// <summary>
        /// 根据ID得到BAP_USER_ROLE数据
        /// </summary>        
        public BAP_USER_ROLE GetBAP_USER_ROLEByUserID(Guid userid)
        {
            session = factory.OpenSession();
            // A user with several roles has several rows, and only the first row returned is given
            // back.
            IList list = session.Find("from BAP_USER_ROLE where User_ID = '"+userid+"'");
            session.Close();
            if (list.Count > 0)
                return list[0] as BAP_USER_ROLE;
            else
                return null;
        }
		/// <summary>
		/// 更新选定用户对应的角色信息
		/// </summary>
		/// <param name="intActionTyp">1:为增添权限，选项 2：修改权限 选项</param>
		/// <param name="strUserID">被选定的用户Guid.ToString()</param> 
		/// <param name="strRoleLst">
		/// 1:被选定的用户增加角色List，以,分隔每个用户 2：该用户当前角色的List内容将完全替代为strRoleLst 选项
		/// </param>
		public void Update(int intActionTyp,string strUserID, string strRoleLst)
		{
			ArrayList arrRet = new ArrayList();
			ArrayList arrBefRet = new ArrayList();
			ArrayList arrlst = new ArrayList();
			ArrayList arrlstNew = new ArrayList();
			string[] strArr;
			
			// Type 1 takes a comma-separated list and only adds links. Type 2 takes an
			// "="-separated list that becomes the user's full role set. Any other type returns
			// without changes.
			if (intActionTyp == 1)
			{
				strArr = strRoleLst.Split(',');
			}
			else if (intActionTyp == 2)
			{
				strArr = strRoleLst.Split('=');
			}
			else
			{
				return;
			}			
			
			for(int i = 0; i< strArr.Length; i++)
			{
				arrlstNew.Add(strArr[i].ToString());
				// For example, user U with type 2 and "R1=R2" gives the entries "U=R1" and "U=R2".
				// An empty strRoleLst still yields one entry "U=" with an empty role.
				arrlst.Add(strUserID +"="  + strArr[i].ToString());
			}

			if (intActionTyp != 1)
			{
				// For type 2, current roles that the CollectionUtil check does not find in the new
				// list are queued for deletion. For example, current R1,R3 and new R1,R2 remove
				// U=R3, and the insert guard skips U=R1.
				arrBefRet = GetColRoleOfUser(strUserID);
				for (int i = 0; i < arrBefRet.Count; i++)
				{
					bool blnRet = false;
					blnRet = CollectionUtil.IsExistItemOfCol(ref arrlstNew, arrBefRet[i].ToString());
					if (blnRet == false)
					{
						arrRet.Add(strUserID +"="  + arrBefRet[i].ToString());
					}
				}
			}
			if (arrRet.Count > 0)
			{
				// Deletions run before inserts, and each step is skipped when it has nothing to
				// do.
				DeleteUser_Role_R(ref arrRet);
			}	
			if (arrlst.Count > 0)
			{
				SaveUser_Role_R(ref arrlst);
			}
		}

		/// <summary>
		/// 调动相应方法删除相应的关系
		/// </summary>
		/// <param name="arrRelationLst">被删除关系队列</param>
		public void DeleteUser_Role_R(ref ArrayList arrRelationLst)
		{
			string strSql = "";
			string strUserID = "";
			string strRoleID = "";
			string strRelation = "";
            string[] strArr;
			ArrayList arrlst = new ArrayList();
			for (int i =0; i < arrRelationLst.Count; i++)
			{
				strRelation = arrRelationLst[i].ToString();
				strArr = strRelation.Split('=');
				strUserID = EscapeSql(strArr[0].ToString());
				strRoleID = EscapeSql(strArr[1].ToString());
				// Removes every row for that user and role pair, whatever its link ID.
				strSql = "Delete from BAP_USER_ROLE where User_ID = '" + strUserID + "' and Role_ID = '" + strRoleID + "'";
				arrlst.Add(strSql);
			}
			
			if (arrlst.Count > 0)
			{
				DataSource.ExecuteNonQueryLst(ref arrlst);
			}
		}

		/// <summary>
		/// 调动相应方法保存相应的关系
		/// </summary>
		/// <param name="arrRelationLst">被保存关系队列</param>		
		public void SaveUser_Role_R(ref ArrayList arrRelationLst)
		{
			string strSql = "";
			string strUserID = "";
			string strRoleID = "";
			string strRelation = "";
			string strNewGUID = "";
			string[] strArr;
			ArrayList arrSqls = new ArrayList();
			for (int i =0; i < arrRelationLst.Count; i++)
			{
				strRelation = arrRelationLst[i].ToString();
				strArr = strRelation.Split('=');
				strUserID = EscapeSql(strArr[0].ToString());
				strRoleID = EscapeSql(strArr[1].ToString());
				strNewGUID = Guid.NewGuid().ToString();
				// Identical guarded insert to Save_SSO_User_Role, so re-saving an existing pair
				// has no effect.
				strSql = "if not exists(select * from BAP_USER_ROLE where Role_ID = '" + strRoleID + "' and User_ID = '"+ strUserID +"') ";
				strSql = strSql + " insert into BAP_USER_ROLE  (User_role_id,Role_ID,User_ID)  values ('" + strNewGUID + "','" + strRoleID + "','" + strUserID + "')";
				arrSqls.Add(strSql);
			}
			if (arrSqls.Count > 0)
			{
				DataSource.ExecuteNonQueryLst(ref arrSqls);
			}
		}
        /// <summary>
        ///  根据从SSO取得的用户ID，更新本地用户角色信息
        /// </summary>
        /// <param name="roleids"></param>
        /// <param name="User_ID"></param>
        public void Update_SSO_User_Role(string roleids, Guid User_ID)
        {
            string sql = "";


            // Deletes every existing link for the user first, so the given list fully replaces the
            // old role set.
            string del = "delete  bap_user_role where user_id='"+User_ID+"'";
            DataSource.ExecuteNonQuery(del);

            // Each comma-separated ID gets its own guarded insert. An empty roleids string still
            // yields one insert with an empty role ID.
            for (int i = 0; i < roleids.Split(',').Length; i++)
            {
                sql = "if not exists(select * from BAP_USER_ROLE where User_ID= '"
                    + User_ID + "' and Role_ID = '" + EscapeSql(roleids.Split(',')[i])
                    + "') ";
                sql = sql + "insert into BAP_USER_ROLE(USER_ROLE_ID,USER_ID,ROLE_ID) VALUES ('"
                    + Guid.NewGuid() + "','" + User_ID + "','" + EscapeSql(roleids.Split(',')[i]) + "')";
                // Statements run one by one, so a failure part-way through comes after the delete
                // and the earlier inserts have already been executed.
                DataSource.ExecuteNonQuery(sql);
            }
        }

       



	}//end BAP_USER_ROLEDAO
}
