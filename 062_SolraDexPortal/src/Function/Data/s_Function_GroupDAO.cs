/*
 * Reads and maintains function groups (s_Function_Group) and lists the functions inside them.
 * Single-entity reads and writes open an NHibernate session from the portal DataSource factory,
 * keep it in the session field and close it again, so one instance should not serve concurrent
 * calls. Listing, paging and tree queries run as SQL and map DataRows by hand. A root group has a
 * null ParentID or one equal to its own GroupId. Functions attach to groups through
 * s_function_group_r, and per-user visibility comes either from the role and user right tables or
 * from the SSO system list.
 */
using System;
using System.Collections;
using System.Data ;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util.DB;
using NHibernate;
using NHibernate.Cfg;
using System.Web;

namespace SolraDex.Portal.Function.Data
{
	public class s_Function_GroupDAO
	{
        /// <summary>
        /// Fetched on every use, so it follows DataSource.GetSessionFactory, including a null
        /// factory while that is configured manually and not yet built.
        /// </summary>
        private ISessionFactory factory { get { return SolraDex.Portal.Data.DataSource.GetSessionFactory(); } }
			/// <summary>
			/// Overwritten by each method with a newly opened session, which that method closes
			/// when done.
			/// </summary>
			private ISession session;

			private log4net.ILog log;
			public s_Function_GroupDAO()
			{log = log4net.LogManager.GetLogger("s_Function_GroupDAO");
			}
			///<summary>
			///获取表中所有数据和记录
			///</summary>
			public System.Collections.IList Gets_Function_Group()
			{
				session = factory.OpenSession();
				System.Collections.IList result=session.Find("from s_Function_Group");
				session.Close();
				return result;				
			}
			public DataTable Gets_Function_GroupTable()
			{

				return SolraDex.BAP.Util.DB.DataSource.ExecuteQuery("SELECT * FROM s_Function_Group");

			}
			///<summary>
			///
			///</summary>
			///<param name="pageno">当前页面</param>
			///<param name="pagesize">指定每页显示的记录数</param>
			///<param name="total">返回查询记录总数</param>
			///<returns></returns>
			public IList GetPage(int pageno,int pagesize,ref int total)
			{
				// Pages in memory: the whole table is read, total gets the full row count, and
				// only one page of rows is copied. Example: pageno 2, pagesize 10, total 25 copies
				// rows 20 to 24, and a pageno past the end gives an empty list. The items are
				// DataRows, not entities.
				DataTable dt= SolraDex.BAP.Util.DB.DataSource.ExecuteQuery("SELECT * FROM s_Function_Group");
				total=dt.Rows.Count;
				IList resultList=new ArrayList(pagesize);
				for(int i=pageno *pagesize ; i <pageno*pagesize + pagesize && i<total;i++){
					resultList.Add(dt.Rows[i]);
				}
				return resultList ;
			}
			private static bool IsSafeOrderBy(string orderby)
			{
				// Accepts an optional leading order by, then comma-separated names of word
				// characters and dots, each optionally followed by asc or desc, ignoring case. For
				// example, order by Porder desc, GroupName passes, while Porder) fails. Null
				// becomes empty, which fails because at least one name is required.
				return Regex.IsMatch(orderby ?? "", @"^\s*(order\s+by\s+)?[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
			}
			public IList GetPages_Function_GroupSort(int pageno,int pagesize,ref int total,string orderby)
			{
				// order by is prepended below, so orderby carries just the column list, e.g.
				// Porder desc.
				if(!IsSafeOrderBy(orderby)) throw new ArgumentException("orderby");
				DataTable dt= SolraDex.BAP.Util.DB.DataSource.ExecuteQuery("SELECT * FROM s_Function_Group order by "+orderby);
				total=dt.Rows.Count;
				IList resultList=new ArrayList(pagesize);
				for(int i=pageno *pagesize ; i <pageno*pagesize + pagesize && i<total;i++){
					resultList.Add(dt.Rows[i]);
				}
				return resultList ;
			}
			///<summary>
			///<p>Table:s_Function_Group</p>
			///<p>功能描述：主键时，传入键值，获取特定键值的记录</p>
			///</summary>
			public s_Function_Group Gets_Function_Group(string id)
			{
			// new Guid throws on a null or malformed id instead of returning null.
			return Gets_Function_Group(new Guid(id));
			}
			///<summary>
			///<p>Table:s_Function_Group</p>
			///<p>功能描述：主键时，传入键值，获取特定键值的记录</p>
			///</summary>
			public s_Function_Group Gets_Function_Group(Guid id)
			{
				session = factory.OpenSession();
				// Returns the first match, or null when nothing matches.
				IList result=session.Find("from s_Function_Group d where d.GroupId='"+id.ToString()+"'");
				session.Close();
				if(result.Count>0)return (s_Function_Group)result[0];
					else return null;
				
			}

			/// <summary>
			/// Writes the entity under the given identifier in its own transaction and returns the
			/// same object. The finally block closes the session when Update or Commit threw before
			/// the explicit Close.
			/// </summary>
			public s_Function_Group Update(s_Function_Group table,Guid id){
			
			session=null;
			ITransaction tx=null;
			try{
			session=factory.OpenSession();				
			tx=session.BeginTransaction();
			session.Update(table,id);
			tx.Commit();
			session.Close();
			
			}catch(Exception e){
				throw e;
			}
			finally{
				if( session != null && session.IsOpen ) 
					session.Close();
			};
			return table;
			}

			public s_Function_Group  Update(s_Function_Group  table,String  id)
			{
				return Update(table,new Guid(id));
			}

			///<summary>
			///文件结点ID
			///</summary>
			public string GetNodeIdName(string id)
			{
				// Null or empty ids return an empty string without a query. Otherwise a missing
				// row gives null or DBNull, which the concatenation also turns into an empty
				// string.
				if((id ?? "") == "")return "";
				return DataSource.ExecuteScalar("Select NodeID from Z_NodeTree Where NodeID='"+id+"'") + "";
			}
			///<summary>
			///外键NodeID对应表
			///</summary>
			public object[] GetFkNodeIdPair()
			{
				// Returns two parallel lists, keys at index 0 and display values at index 1. Both
				// come from NodeID, so each pair holds the same value twice.
				string sqlStr = "Select NodeID,NodeID from Z_NodeTree";
				DataTable dt = DataSource.ExecuteQuery(sqlStr);
				IList keyList=new ArrayList() ;
				IList valueList=new ArrayList();
				foreach(DataRow dr in dt.Rows){
				keyList.Add(dr[0]);
				valueList.Add(dr[1]);
				}
				object[] returnValue=new Object[]{keyList,valueList};
				return returnValue;
			}
			///<summary>
			///系统ID
			///</summary>
			public string GetSystemIdName(string id)
			{
				if((id ?? "") == "")return "";
				return DataSource.ExecuteScalar("Select SystemID from JB_SystemID Where SystemID='"+id+"'") + "";
			}
			///<summary>
			///外键SystmID对应表
			///</summary>
			public object[] GetFkSystemIdPair()
			{
				// Same parallel key and value lists as GetFkNodeIdPair, both filled from SystemID.
				string sqlStr = "Select SystemID,SystemID from JB_SystemID";
				DataTable dt = DataSource.ExecuteQuery(sqlStr);
				IList keyList=new ArrayList() ;
				IList valueList=new ArrayList();
				foreach(DataRow dr in dt.Rows){
				keyList.Add(dr[0]);
				valueList.Add(dr[1]);
				}
				object[] returnValue=new Object[]{keyList,valueList};
				return returnValue;
			}
			///<summary>
			///<p>Table:s_Function_Group</p>
			///<p>功能描述：主键时，传入键值，删除特定键值的记录</p>
			///</summary>
			public void Delete(string id)
			{
				session=null;
				ITransaction tx=null;
				try{
					session=factory.OpenSession();
					tx=session.BeginTransaction();
					// The id is bound as a string parameter, and every group the query matches is
					// deleted within the transaction.
					session.Delete("from s_Function_Group where GroupId = ?", id, NHibernateUtil.String);
					tx.Commit();
					session.Close();
				}catch(Exception e){
					throw e;
				}
				finally{
					if( session != null && session.IsOpen ) 
						session.Close();
				}
			}
			///<summary>
			///
			///</summary>
			///<param name="idArray">如：'a','b','c'示例：数据类型为时间或字符类型时，使用单引号或双引号将每个传值的元素引起来</param>
			public void DeleteArray(string idArray)
			{
				session=null;
				ITransaction tx=null;
				try{
					session=factory.OpenSession();
					tx=session.BeginTransaction();
					session.Delete("from s_Function_Group where GroupId in ("+idArray+")");
					tx.Commit();
					session.Close();
				}catch(Exception e){
					throw e;
				}
				finally{
					if( session != null && session.IsOpen ) 
						session.Close();
				}
			}
			///<summary>
			///获取表中所有数据和记录 OrderBy name desc
			///</summary>
			public IList Gets_Function_GroupSort(string orderby)
			{
				// A null or empty orderby skips the check and returns rows unsorted. Otherwise the
				// text follows the entity name directly, so it must include its own order by, e.g.
				// order by Porder desc.
				if((orderby??"")!="" && !IsSafeOrderBy(orderby)) throw new ArgumentException("orderby");
				session = factory.OpenSession();
				System.Collections.IList result;
				if((orderby??"")!="") result=session.Find("from s_Function_Group "+orderby);
				else result = session.Find("from s_Function_Group");
				session.Close();
				return result;				
			}
			///<summary>
			///插入数据
			///</summary>
			public s_Function_Group Save(s_Function_Group table)
			{
				session=null;
				ITransaction tx=null;
				try{
					session=factory.OpenSession();
					
					tx=session.BeginTransaction();
					session.Save(table);
					tx.Commit();
					session.Close();
				}catch(Exception e){
					throw e;
				}
				finally{
					if( session != null && session.IsOpen ) 
						session.Close();
				}
				return table;
			}
			///<summary>
			///取得节点子节点
			///</summary>
			public IList GetChildrenGroup(Guid id)
			{
				
				try
				{
					IList result;

					// Selects the published children of id by Porder. The groupid != id test keeps
					// a root group, whose ParentID equals its own GroupId, from being listed as
					// its own child.
					string sql = "select * from s_function_group where parentid ='"+id+"' and  groupid != '"+id+"' and pubstaus = 1 order by Porder ";
                    DataTable dt = SolraDex.BAP.Util.DB.DataSource.ExecuteQuery(sql);
					result = new System.Collections.ArrayList(dt.Rows.Count);
					for (int i=0;i<dt.Rows.Count;i++ )
					{
						s_Function_Group temp = new s_Function_Group();
						temp.GroupId = new Guid(dt.Rows[i]["GroupId"].ToString());
						temp.GroupName = dt.Rows[i]["GroupName"].ToString();

						//取出图标路径
						if(dt.Columns.Contains("ICON_PATH"))
						{
							temp.ICON_PATH = dt.Rows[i]["ICON_PATH"]+"";
						}

						// A null ParentID concatenates to an empty string and new Guid throws,
						// which the catch below turns into a null result for the whole call.
						temp.ParentID=new Guid(dt.Rows[i]["ParentID"].ToString());
						temp.Description = dt.Rows[i]["Description"].ToString();
						temp.Porder =(int) dt.Rows[i]["Porder"];
						temp.PubStaus = int.Parse(dt.Rows[i]["PubStaus"].ToString());
                        temp.SystemId = (int)dt.Rows[i]["SystemId"];
						result.Add(temp);
					}
					
					
					
					return result;
				}
				catch(Exception err)
				{
					// Any query or mapping error is logged at Info level, and the caller gets null
					// instead of an empty list.
					log.Info("GetChildrenGroup:"+err.Message.ToString());
					return null;
				}
		
			}
			public IList GetChildFunction(Guid id)
			{
				// Lists published functions linked to the group through s_function_group_r,
				// ordered by Porder, and maps them with GetFunctionObjects.
				string sql = string.Format("select a.* from s_function a, s_function_group_r b where a.functionid=b.functionid and b.groupid='{0}' and a.pubstatus = 1 order by Porder",id);
				return GetFunctionObjects(sql);
			}
    /// <summary>
    /// 
    /// </summary>
    /// <param name="userid">userid为当前页面传过来的20个的字段，</param>
    /// <param name="gid">gid为节点编号</param>
    /// <returns></returns>
    public IList GetHasRightFunction(string userid, string gid)
    {
        IList returnlist = new ArrayList();
         

        string sql = null;
        if (string.IsNullOrEmpty(userid))
        {
            // An empty userid falls back to the USER_ID session value, which needs a current
            // request with session state.
            userid = HttpContext.Current.Session["USER_ID"] + string.Empty;
        }

        // Candidate functions are the published members of group @gid. A null gid is sent as
        // DBNull, which equals no groupid, so the result is then empty.
        string tmpSql1 = "select a.functionid from s_function a, s_function_group_r b where a.functionid=b.functionid and b.groupid=@gid and a.pubstatus = 1 ";

        // A role grant counts only when the user has no row of their own for that function, so a
        // user-level row overrides every role. Example: a role grants F with 1 and the user row
        // holds 0. F is then excluded here and by the RightValue > 0 test below, so it stays
        // hidden.
        string tmpRole1 = "select FunctionId from BAP_Role_Function_R where RoleID in (select Role_ID from Bap_User_Role where user_id = @userid) and BAP_Role_Function_R.RightValue>0 "
            + " and FunctionId in (" + tmpSql1 + ") and FunctionId not in (select FunctionId from BAP_User_Function_R where UserID = @userid)";

        string tmpUser1 = "select FunctionId from BAP_User_Function_R where UserID = @userid and FunctionId in (" + tmpSql1 + ") and RightValue > 0";
        
        // union drops duplicates, so a function granted by several roles appears once.
        string tmpTop = tmpRole1+" union "+tmpUser1;

        sql = "select a.* " + " from  s_Function as a,(" + tmpTop + ") as b where a.FunctionId = b.FunctionId order by a.porder ";

        // Each name is declared once, and every reference to it in the combined query binds to
        // that one parameter.
        SqlParameter[] parameterArray = new SqlParameter[]{
            new SqlParameter("@userid", SqlDbType.NVarChar) { Value = userid },
            new SqlParameter("@gid", SqlDbType.NVarChar) { Value = (object)gid ?? DBNull.Value }};
        DataTable dt = DataSource.ExecuteQuery(sql, CommandType.Text, parameterArray);
        foreach (DataRow dr in dt.Rows)
        {
            s_Function Function = new s_Function();
            Function.FunctionId = new Guid(dr["FunctionId"] + "");
            Function.FunctionName = dr["FunctionName"] + "";
            Function.InpAbr = dr["InpAbr"] + "";
            Function.Description = dr["Description"] + "";
            Function.Porder = int.Parse(dr["Porder"] + "");
            Function.PubStatus = int.Parse(dr["PubStatus"] + "");
            Function.CodeValue = dr["CodeValue"] + "";
            Function.ICON_PATH = dr["ICON_PATH"] + "";
            Function.URL = dr["URL"] + "";
            returnlist.Add(Function);
        }

        
        return returnlist;
    }
			///<summary>
			///取得节点子节点
			///</summary>
			public IList GetFunctionObjects(string sql)
			{				
					// The query must return FunctionId, FunctionName, InpAbr, Description, Porder,
					// PubStatus, CodeValue, ICON_PATH and URL. A missing column throws, null text
					// becomes an empty string, and a null FunctionId, Porder or PubStatus makes
					// the parse throw.
					IList result = new ArrayList();


					DataTable dt = DataSource.ExecuteQuery(sql);

					foreach(DataRow dr in dt.Rows)
					{
						s_Function Function = new s_Function();
						Function.FunctionId = new Guid(dr["FunctionId"] + "");
						Function.FunctionName = dr["FunctionName"] + "";
						Function.InpAbr = dr["InpAbr"] + "";
						Function.Description = dr["Description"] + "";
						Function.Porder = int.Parse(dr["Porder"] + "");
						Function.PubStatus = int.Parse(dr["PubStatus"] + "");
						Function.CodeValue = dr["CodeValue"] + "";
						Function.ICON_PATH = dr["ICON_PATH"] + "";
						Function.URL = dr["URL"] + "";
						result.Add(Function);
					}
					return result;
				
			}

			public IList GetRootGroup()
			{
				// Roots are published rows whose ParentID is null or equals their own GroupId,
				// ordered by Porder.
				return GetObjects("select * from s_Function_Group where (parentid=groupid or parentid is null) and pubstaus = 1  order by Porder");
			}
			public IList GetObjects(string sql)
			{
				IList result = new ArrayList();

					
					DataTable dt = DataSource.ExecuteQuery(sql);

					foreach(DataRow dr in dt.Rows)
					{
						s_Function_Group AGroup = new s_Function_Group();
						AGroup.GroupId = new Guid(dr["GroupId"]+"");
						AGroup.GroupName = dr["GroupName"]+"";
						AGroup.Description = dr["Description"]+"";
						// Here a null ParentID maps to Guid.Empty instead of throwing.
						AGroup.ParentID = dr["ParentID"] == DBNull.Value ? Guid.Empty : new Guid(dr["ParentID"]+"");
						AGroup.Porder = int.Parse(dr["Porder"]+"");
						AGroup.PubStaus = int.Parse(dr["PubStaus"]+"");
						AGroup.SystemId = int.Parse(dr["SystemId"]+"");
						result.Add(AGroup);
					}


				return result;
			}
			/// <summary>
			/// 取得用户可访问的系统及其根分组
			/// </summary>
			/// <param name="guidUserID">用户ID</param> 
			/// <param name="G_SystemList">系统列表</param>
			/// <returns> 用户角色表</returns>
			public IList GetRootGroupsByUserID(Guid guidUserID,ref IList G_SystemList)

			{
				IList result = new ArrayList();
				try
				{
					SqlParameter[] parameterArray ;
					SqlParameter p1 = new SqlParameter("@userid",guidUserID);
					parameterArray = new SqlParameter[]{p1};
					parameterArray[0].SqlDbType = System.Data.SqlDbType.UniqueIdentifier;
				    // The stored procedure returns one row per system the user may use, carrying
				    // both the system columns and that system's root group. Each row therefore
				    // adds one entry to G_SystemList and one group to the result.
				    DataTable dt = SolraDex.BAP.Util.DB.DataSource.ExecuteQuery("bjrj_GetSystemIDByUserID" ,
                     CommandType.StoredProcedure,parameterArray);
					
					//增加系统列表

					for(int i=0;i<dt.Rows.Count;i++)
					{
						SolraDex.Portal.Data.JB_SystemID sys = new SolraDex.Portal.Data.JB_SystemID();
						sys.SystemID = (int)dt.Rows[i]["systemid"];
						sys.SystemName = dt.Rows[i]["systemname"].ToString();
						sys.SysNavUrl = dt.Rows[i]["sysnavurl"].ToString();
						sys.Porder = (int) dt.Rows[i]["porder"];
						sys.SystemFullName = dt.Rows[i]["SystemFullName"].ToString();
						// G_SystemList must be non-null. Entries added before an error remain in
						// it even though the method then returns null.
						G_SystemList.Add(sys);

						s_Function_Group temp = new s_Function_Group();
						temp.SystemId = (int)dt.Rows[i]["systemid"] ;
						temp.PubStaus = 1;
						temp.Porder = ((int)dt.Rows[i]["porder"]);
						temp.ParentID=(Guid)dt.Rows[i]["parentid"];
						temp.NoRights=false;
						temp.GroupName = dt.Rows[i]["groupname"]+"";
						temp.GroupId = (Guid)dt.Rows[i]["groupid"];
						result.Add(temp);
					}

			
				}
				catch(Exception err)
				{
					log.Error(err.Message.ToString());
					return null;
				}

				return result;
			}

		/// <summary>
 /// SSO登陆
 /// 取得用户可以访问的通过SSO接入的系统
 /// </summary>
 /// <param name="userID">用户GUID</param>
 /// <param name="G_SystemList">SSO系统列表，返还给页面封装</param>
 /// <returns></returns>
 public IList SSO_GetRootGroupsByUserID(Guid userID, ref IList G_SystemList, string curnodeid, string curlocationid)
 {
     IList result = new ArrayList();
     try
     {
         SolraDex.User.Data.SSOBAP_USERDAO userDao=new SolraDex.User.Data.SSOBAP_USERDAO();
         // Each returned row carries a system together with its nodeid, locationid, SSO link
         // columns and root group columns.
         DataTable dt=userDao.GET_USER_SYSTEM(userID.ToString());
         int count = 0;
         //增加系统列表
                DataRow row=null;
                string nodeid = string.Empty; 
                string locationid = string.Empty ;
                int i = 0;
                for(i=0;i<dt.Rows.Count;i++)
                {
                    SolraDex.Portal.Data.Jb_SystemExt sys = new SolraDex.Portal.Data.Jb_SystemExt();
                    row = dt.Rows[i];
                    nodeid = row["nodeid"] + string.Empty ;
                    locationid = row["locationid"] + string.Empty; 
                    nodeid = nodeid.ToLower();                    
                    // Ids compare case-insensitively. A null curnodeid counts as empty, but a null
                    // curlocationid makes ToLower throw once any row exists, and the whole call
                    // then returns null.
                    curnodeid = (curnodeid ?? string.Empty).ToLower();
                    locationid=locationid.ToLower();
                    curlocationid=curlocationid.ToLower();
                    sys.SystemID = (int)row["systemid"];
                    sys.SystemName = row["systemname"].ToString();
                    sys.SysNavUrl = CombineSSOUrl(row);
                    sys.Porder = (int)row["porder"];
                    sys.LocationURL = row["locationurl"].ToString();//操作点URL

                    if (curnodeid == nodeid && curlocationid == locationid)
                    {
                        sys.IsLocal = true;
                     }
                     else
                     {

                            sys.IsLocal = false;

                     }
                    //去除重复的行政区划
                    //去除多余的黑龙江
                    if(count>0&&sys.SystemID==4011)
                    {
                     
                     }
                    else
                    {

                        G_SystemList.Add(sys);

                    }
         
                    // count rises only after the list check above, so the first 4011 row is added
                    // and only later ones are skipped.
                    if (sys.SystemID == 4011)//记录重复的黑龙江的个数
                     {
                        count++; 

                     }


                     // Groups are collected only for rows at the current node and location, so the
                     // result holds the local root groups while G_SystemList holds every system. A
                     // 4011 row left out of the list can still add its group here.
                     if (curnodeid == nodeid && curlocationid == locationid)
                     {
                             s_Function_Group temp = new s_Function_Group();

                             temp.SystemId = (int)row["systemid"];
                             temp.PubStaus = 1;
                             temp.Porder = ((int)row["groupporder"]);
                             temp.ParentID = (Guid)row["parentid"];
                             temp.GroupName = row["groupname"].ToString();
                             temp.GroupId = (Guid)row["groupid"];
                             result.Add(temp);
                     }
   
                }
   
   
         }
         catch (Exception err)
         {
             // On any error the result is null, while G_SystemList keeps the entries already
             // added.
             log.Error("SSO_INNERError，" + err.Message.ToString());
             result = null;

         }
         return result;
     }
     /// <summary>
     /// Builds the link that opens a system through its location's Default.aspx, passing the system
     /// path, SSO key, node id and location id in the query string.
     /// </summary>
     private string CombineSSOUrl(DataRow dr)
     {
         string fullurl = "";
         string sysnavurl = dr["sysnavurl"]+string.Empty;
         string nodeid = dr["nodeid"]+string.Empty;
         string locationid = dr["locationid"]+string.Empty;
         string locationurl = dr["locationurl"]+string.Empty;//该系统对应的操作中心URL   
         string ssokey=dr["ssokey"]+string.Empty;

         // Only sysnavurl is encoded, because it sits inside a query value; for example,
         // /sys/a.aspx becomes %2fsys%2fa.aspx. The other values are inserted as they are.
         sysnavurl = HttpUtility.UrlEncode(sysnavurl);
         
         if (locationurl.IndexOf("http://", 0) >= 0)
         {
             fullurl = string.Format("{0}/Default.aspx?system={1}&SSOKEY={2}&nodeid={3}&locationid={4}", locationurl, sysnavurl, ssokey, nodeid, locationid);
         }
         else
         {
             fullurl = string.Format("http://{0}/Default.aspx?system={1}&SSOKEY={2}&nodeid={3}&locationid={4}", locationurl, sysnavurl, ssokey, nodeid, locationid);
         }
         return fullurl;

     }

	}
}
