/*
 * Reads and changes the BJ108 table and the B01 unit links around it. It mixes NHibernate sessions
 * from DataSource's factory with raw ADO.NET commands on the DBConStr connection string. The
 * constructor reads the logged-in user's node ID from the web session, and the "zenverex" branches
 * of the unit queries filter by that node and a system ID. NHibernate methods open a session into
 * the shared session field on each call, and the write methods commit a transaction before closing
 * it. The raw SQL writes use a SqlTransaction that is rolled back on error, and the paging methods
 * load the whole ordered table and slice its rows in memory.
 */
using NHibernate;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Configuration;
using System.Text.RegularExpressions;

using System.Web;

namespace SolraDex.User.Data
{

	/// <summary>
	/// 用于查询或操作BJ108表的类
	/// </summary>
	public class BJ108DAO
	{
		private ISessionFactory factory ;
		/// <summary>
		/// Holds the session most recently opened by any method; each call overwrites it, so one
		/// instance should not serve concurrent calls.
		/// </summary>
		private ISession session  ;

        private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";
		/// <summary>
		/// Needs a live HttpContext with a NODE_ID session entry; if the entry is missing, ToString
		/// on null throws NullReferenceException.
		/// </summary>
		public BJ108DAO()
		{
			factory = DataSource.GetSessionFactory();

            //所登录的用户的节点ID
            curNodeIDOfUser = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
		}

        /// <summary>
        /// Runs a parameterised SELECT on its own connection and returns the filled table; with no
        /// matching rows the result is an empty table that still has its columns.
        /// </summary>
        private static DataTable QueryTable(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                // Parameters bind by name, so each @name in the SQL must have a matching
                // SqlParameter.
                cmd.Parameters.AddRange(parameters);
                DataTable dt = new DataTable();
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                {
                    // Fill opens the closed connection itself and closes it afterwards, so no
                    // explicit Open is needed.
                    adapter.Fill(dt);
                }
                return dt;
            }
        }
        /// <summary>
        /// 得到右键单位信息
        /// </summary>
        /// <param name="dmcod"></param>
        /// <returns></returns>
        public DataTable GetDanwi(string dmcod, string roleid, string bjxb0101,string systemid)
        {
            session = factory.OpenSession();

            DataTable dt = new DataTable();
            string strSql = "";
            // "zenverex" asks for top-level units: units linked to the user's node and system,
            // minus any unit whose zb02_hiber parent has the same bjxb0101, so only the topmost
            // unit of each chain within a group is listed.
            if (dmcod == "zenverex")
            {

                strSql = " select distinct b01.b00 as dmcod ,b01.b0101 as dmcpt,b01.BJXB0101,zb02.dmlevcod ,zb02.inpfrq ,rightvalue " +
                    " ,zb02_hiber.dmparentcod " +
                    "from b01 " +
                    "  inner join s_SystemID_B01_R on b01.b00 = s_SystemID_B01_R.B00 " +
                    "   and  nodeid = @nodeid" +
                    "   and systemID = @systemid" +
                    " inner join zb02 on b01.b00=zb02.dmcod " +
                      " left join  bap_role_b01_r on bap_role_b01_r.b00=b01.b00 and roleid=@roleid " +
                     " left join zb02_hiber on zb02_hiber.dmcod=b01.b00 " +
                     "  where b01.b00 not in (select a.dmcod from " +
                         "  (select dmcod,bjxb0101 ,dmparentcod from zb02_hiber,b01 where  b01.b00=dmcod) a, " +
                        "  (select dmcod,bjxb0101 from zb02_hiber,b01 where  b01.b00=dmcod) b   " +
                        "   where a.dmparentcod=b.dmcod and a.bjxb0101=b.bjxb0101)  " +
                       "  and  bjxb0101=@bjxb0101" +
                       " order by zb02.inpfrq ";

                // Null arguments are sent as empty strings. rightvalue comes from a left join on
                // the role, so it is null for units the role has no link to.
                dt = QueryTable(strSql,
                    new SqlParameter("@nodeid", curNodeIDOfUser ?? ""),
                    new SqlParameter("@systemid", systemid ?? ""),
                    new SqlParameter("@roleid", roleid ?? ""),
                    new SqlParameter("@bjxb0101", bjxb0101 ?? ""));
            }
            else
            {
                // Any other dmcod lists its direct children (dmparentlev = 1) in the same bjxb0101
                // group, ordered by zb02.inpfrq.
                strSql = " select B01.B00 as dmcod ,B01.B0101 as dmcpt,b01.BJXB0101,zb02.dmlevcod ,rightvalue " +
                    "  ,zb02_hiber.dmparentcod " +
                  " FROM B01 " +
                  " inner join zb02_hiber s on b01.b00=s.dmcod and s.dmparentcod=@dmcod " +
                  " inner join zb02 on b01.b00=zb02.dmcod " +
                   " left join  bap_role_b01_r on bap_role_b01_r.b00=b01.b00 and roleid=@roleid " +
                  " left join zb02_hiber on zb02_hiber.dmcod=b01.b00 " +
                  " where s.dmparentlev=1 and  bjxb0101=@bjxb0101" +
                  " order by zb02.inpfrq";
                dt = QueryTable(strSql,
                    new SqlParameter("@dmcod", dmcod ?? ""),
                    new SqlParameter("@roleid", roleid ?? ""),
                    new SqlParameter("@bjxb0101", bjxb0101 ?? ""));
            }
            return dt;
        }

        /// <summary>
        /// 得到右键单位信息 根据用户
        /// </summary>
        /// <param name="dmcod"></param>
        /// <returns></returns>
        public DataTable GetDanwiByUser(string dmcod, string userid, string bjxb0101, string systemid)
        {
            session = factory.OpenSession();

            DataTable dt = new DataTable();
            string strSql = "";
            if (dmcod == "zenverex")
            {

                // Rights are merged per unit: role rights apply only where the user has no
                // Bap_User_B01_R row, and the user's own rows are added when rightvalue > 0.
                // Example: a role gives unit X value 1 and the user row for X has 0, so the role
                // row is excluded, the user row fails > 0, and X shows a null rightvalue.
                strSql = " select * from  " +
                "  (select distinct b01.b00 as dmcod ,b01.b0101 as dmcpt, b01.BJXB0101,zb02.dmlevcod ,zb02.inpfrq ,r.rightvalue " +
                ", zb02_hiber.dmparentcod " +
                  "  from b01 " +
                  " inner join s_SystemID_B01_R on b01.b00 = s_SystemID_B01_R.B00 " +
                    "   and  nodeid = @nodeid" +
                    "   and systemID = @systemid" +
                  " inner join zb02 on b01.b00=zb02.dmcod " +
                 " left join zb02_hiber on zb02_hiber.dmcod=b01.b00 " +
                  " left join ( " +
                  " select b00,bap_role_b01_r.RightValue from bap_role_b01_r where RoleID in " +
                  " (select Role_ID from Bap_User_Role where user_id = @userid) and b00 not in (select b00 from Bap_User_B01_R where UserID = @userid) " +
                  "  union  select b00,Bap_User_B01_R.RightValue from Bap_User_B01_R where UserID = @userid and rightvalue>0" +
                  " ) r  on r.b00=b01.b00 ) as aaa " +
                  " where bjxb0101=@bjxb0101" +
                   " and aaa.dmcod not in " +
                    " (select a.dmcod from   (select dmcod,bjxb0101 ,dmparentcod from zb02_hiber,b01 where b01.b00 = dmcod) a, " +
                 " (select dmcod,bjxb0101 from zb02_hiber,b01 where  b01.b00=dmcod) b   where a.dmparentcod=b.dmcod and a.bjxb0101=b.bjxb0101)  " +
                 " order by inpfrq";

                // Same top-level filter as GetDanwi, with user rights in place of one role's
                // rights.
                dt = QueryTable(strSql,
                    new SqlParameter("@nodeid", curNodeIDOfUser ?? ""),
                    new SqlParameter("@systemid", systemid ?? ""),
                    new SqlParameter("@userid", userid ?? ""),
                    new SqlParameter("@bjxb0101", bjxb0101 ?? ""));
            }
            else
            {
                // Unlike the zenverex branch, the user rows here are not filtered by rightvalue >
                // 0, so a user row with 0 shows as 0. If two roles give one unit different values,
                // the union keeps both, and the join returns that unit twice.
                strSql = " select B01.B00 as dmcod ,B01.B0101 as dmcpt,b01.BJXB0101,zb02.dmlevcod ,rightvalue, zb02_hiber.dmparentcod  " +
                  "FROM B01 " +
                  " inner join zb02_hiber s on b01.b00=s.dmcod and s.dmparentcod=@dmcod " +
                  " inner join zb02 on b01.b00=zb02.dmcod " +
                  " left join  " +
                  "  ( select b00,RightValue" +
                  "   from bap_role_b01_r " +
                  "   where RoleID in (select Role_ID" +
                  "   from Bap_User_Role " +
                  "   where user_id = @userid) " +
                  "   and b00 not in (select b00" +
                  "   from Bap_User_B01_R " +
                  "   where UserID = @userid) " +
                  "  union " +
                  "  select b00,RightValue" +
                  "   from Bap_User_B01_R " +
                  "   where UserID = @userid" +
                  "   ) r  " +
                  "  on r.b00=b01.b00 " +
                  " left join zb02_hiber on zb02_hiber.dmcod=b01.b00 " +
                  "  where s.dmparentlev=1 and  bjxb0101=@bjxb0101" +
                  " order by zb02.inpfrq";
                dt = QueryTable(strSql,
                    new SqlParameter("@dmcod", dmcod ?? ""),
                    new SqlParameter("@userid", userid ?? ""),
                    new SqlParameter("@bjxb0101", bjxb0101 ?? ""));
            }
            return dt;
        }

        /// <summary>
        /// 修改闺口字典编目与B01关联的字段
        /// </summary>
        /// <param name="dmcod"></param>
        /// <param name="guikouDmcod"></param>
        public void UpdataB01(string dmcod, string guikouDmcod)
        {
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);

            conn.Open();

            SqlTransaction trans;

            //开始一个事物
            SqlCommand sqlcom = new SqlCommand();
            sqlcom.Connection = conn;
            trans = conn.BeginTransaction();
            sqlcom.Transaction = trans;
            // Unlinks every B01 row now assigned to guikouDmcod before linking the new set, so the
            // call replaces the set instead of adding to it. Example: A and C were linked and
            // dmcod is "A,B", so afterwards A and B are linked and C is null.
            string sql = " update b01 set bjxb0101=null where bjxb0101=@guikouDmcod ";
            string[] arrDmcod;
            string query;
            try
            {
                sqlcom.CommandText = sql;
                sqlcom.Parameters.AddWithValue("@guikouDmcod", guikouDmcod ?? "");
                sqlcom.ExecuteNonQuery();

                // Split does not trim, so "A, B" looks up " B". An empty dmcod gives one empty
                // code, and a null dmcod throws, which rolls back the unlink as well.
                arrDmcod = dmcod.Split(',');

                for (int i = 0; i < arrDmcod.Length; i++)
                {
                    query = " update b01 set bjxb0101=@guikouDmcod where b00=@b00 ";
                    sqlcom.CommandText = query;
                    // The command is reused, so the old parameters must be cleared before the same
                    // names are added again.
                    sqlcom.Parameters.Clear();
                    sqlcom.Parameters.AddWithValue("@guikouDmcod", guikouDmcod ?? "");
                    sqlcom.Parameters.AddWithValue("@b00", arrDmcod[i]);
                    sqlcom.ExecuteNonQuery();
                }

                // The unlink and every link commit together; any failure rolls them all back.
                sqlcom.Transaction.Commit();
            }
            catch (Exception ex)
            {
                sqlcom.Transaction.Rollback();
               throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

		/// <summary>
		/// 获得BJ108表对应的所有对象
		/// </summary>
		/// <returns>BJ108对象的集合</returns>
		public IList GetBJ108()
		{
			session = factory.OpenSession();
            // HQL on the mapped BJ108 entity; the objects are returned after their session is
            // closed.
            IList bj108 = session.Find("from BJ108 order by InpFrq asc");
			session.Close();
			return bj108;
		}

        /// <summary>
        /// 获得编目对应的所有对象
        /// </summary>
        /// <returns>BJ108对象的集合</returns>
        public IList GetObject()
        {
            // Returns raw DataRows rather than BJ108 entities, in InpFrq order.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BJ108 order by InpFrq asc");
            int count = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(count);
            for (int i = 0; i < count; i++)
                list.Add(dt.Rows[i]);
            return list;
        }

        /// <summary>
        /// 获得编目对应的所有对象
        /// </summary>
        /// <returns>BJ108对象的集合</returns>
        public IList GetGuikoDmcod()
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BJ108 order by InpFrq asc ");
            int count = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(count);
            
            // Keeps only the first row by InpFrq, so the list holds zero or one DataRow.
            if (count > 0)
                list.Add(dt.Rows[0]);
            return list;
        }
        /// <summary>
        /// 获得编目代码最小的对象
        /// </summary>
        /// <returns>BJ108对象的集合</returns>
        public IList GetMinDmcod()
        {
            // The list holds at most one DataRow.
            DataTable dt = DataSource.ExecuteQuery(" SELECT TOP 1  * FROM BJ108 ");
            int count = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(count);
            for (int i = 0; i < count; i++)
                list.Add(dt.Rows[i]);
            return list;
        }

		/// <summary>
		/// 通过主键获得BJ108对象
		/// </summary>
		/// <param name="Dmcod">BJ108的主键</param>
		/// <returns>BJ108对象</returns>
		public BJ108 GetById(string Dmcod)
		{
			session = factory.OpenSession();
			// Returns the first match or null; a null Dmcod is searched as an empty string.
			IList users = session.CreateQuery("from BJ108 where Dmcod = :dmcod")
				.SetString("dmcod", Dmcod ?? "")
				.List();
			session.Close();
			if (users.Count>0)
			{
				return users[0] as BJ108;
			}
			else
				return null;
		}
        /// <summary>
        /// 获取闺口前一个字典项对象
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public BJ108 GetPreGuiKou(BJ108 p)
        {
            string dmcod = p.Dmcod.ToString();
            // Picks the nearest row with a lower InpFrq. Example: InpFrq values 1, 3 and 7 with p
            // at 3 give the row at 1; p at 1 gives none. InpFrq is written into the SQL as its
            // numeric text.
            string sql = " select top 1 Dmcod from BJ108 p where p.InpFrq<" + p.InpFrq + " order by p.InpFrq desc";


            object o = DataSource.ExecuteScalar(sql);

            // A null result and DBNull both turn into "" here, and both mean there is no earlier
            // row.
            if ((o + "") == "")
                return null;

            // Reloads the found code as a full entity through GetBJ108.
            return this.GetBJ108(o.ToString());
        }
        /// <summary>
        /// 获取闺口后一个字典对象
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public BJ108 GetNextGuiKou(BJ108 p)
        {
            // Mirror of GetPreGuiKou: the nearest row with a higher InpFrq, or null when p is
            // last.
            string sql = " select top 1 Dmcod from BJ108 p where  p.InpFrq>" + p.InpFrq + " order by p.InpFrq asc";
            object o = DataSource.ExecuteScalar(sql);

            if ((o + "") == "")
                return null;

            return this.GetBJ108(o.ToString());
        }
        /// <summary>
        /// 获取编码最大值
        /// </summary>
        /// <returns></returns>
        public string GetMaxDmcod()
        {
            // Only codes not starting with a letter count. MAX compares them as text, and the
            // result must parse as an integer or Convert.ToInt32 throws.
            string sql = " SELECT MAX(Dmcod) FROM BJ108 where dmcod like '[^a-z]%'";

            object o = DataSource.ExecuteScalar(sql);

            if (o == null || o == DBNull.Value)
                return "01";

            // Example: max "07" gives 8, returned as "08"; max "12" gives "13". An empty table
            // gives "01".
            int i = Convert.ToInt32(o)+1;

            if ((i+"")=="")
               return "01";
            // Pads single digits to two characters so new codes match the existing two-digit form.
            if(i<10)
                return "0"+i;
            return i.ToString();

            
        }

        public string GetMaxDmcodCode()
        {
            string sql = " SELECT MAX(Dmcod) FROM BJ108 ";

            object o = DataSource.ExecuteScalar(sql);

            // On an empty table MAX yields NULL, and DBNull's ToString gives "".
            return o.ToString();


        }

        /// <summary>
        /// 获取排序最大值
        /// </summary>
        /// <returns></returns>
        public int GetMaxInpFrq()
        {
            // isnull counts rows with no InpFrq as 0. Example: a maximum of 5 returns 6, and an
            // empty table returns 1, so a new row sorts last.
            string sql = " SELECT MAX(isnull(InpFrq,0)) FROM BJ108";

            object o = DataSource.ExecuteScalar(sql);
            
            if (o == null || o == DBNull.Value)
                return 1;

            int i = Convert.ToInt32(o) + 1;


            return i;

        }
        /// <summary>
        /// 判断指定名称的编目对象是否存在
        /// </summary>
        /// <param name="DmCpt"></param>
        /// <returns></returns>
        public bool IsExist(string DmCpt)
        {
            session = factory.OpenSession();
            // True when any row already uses this caption; a null name is searched as "".
            IList bj108 = session.CreateQuery("from BJ108 where DmCpt = :dmCpt")
                .SetString("dmCpt", DmCpt ?? "")
                .List();
            session.Close();
            return (bj108.Count > 0);

        }
        /// <summary>
        /// 判断指定名称的编目对象是否存在
        /// </summary>
        /// <param name="DmCpt"></param>
        /// <returns></returns>
        public bool IsExist(string DmCpt, string Dmcod)
        {
            session = factory.OpenSession();
            // Same check, but ignores the row with the given Dmcod, so an edited record does not
            // clash with its own caption.
            IList bj108 = session.CreateQuery("from BJ108 where DmCpt = :dmCpt and Dmcod != :dmcod")
                .SetString("dmCpt", DmCpt ?? "")
                .SetString("dmcod", Dmcod ?? "")
                .List();
            session.Close();
            return (bj108.Count > 0);

        }

		/// <summary>
		/// 获得BJ108表的全部数据
		/// </summary>
		/// <returns>DataTable数据集</returns>
		public DataTable GetBJ108Table()
		{
		    return DataSource.ExecuteQuery("SELECT * FROM BJ108");
		}
		
		/// <summary>
		/// 用分页方式获得BJ108的简化数据集
		/// </summary>
		/// <param name="pageno">页码</param>
		/// <param name="pagesize">每页大小</param>
		/// <param name="total">总记录数</param>
		/// <returns>按条件排序的全部BJ108数据集</returns>
		public IList GetPage(int pageno, int pagesize, ref int total)
		{
			 // Loads the whole table, so total is the full row count whatever page is asked for.
			 DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BJ108 order by Inpfrq asc");
			 total = dt.Rows.Count;
			 IList list = new System.Collections.ArrayList(pagesize);
			 // pageno is zero-based: pageno 2 with pagesize 10 takes rows 20–29, cut short at
			 // total. A negative pageno indexes below zero and throws.
			 for (int i = pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
				list.Add(dt.Rows[i]);
			    return list;
		}

		/// <summary>
		/// 用分页方式获得BJ108的简化数据集
		/// </summary>
		/// <param name="pageno">页码</param>
		/// <param name="pagesize">每页大小</param>
		/// <param name="total">总记录数</param>
		/// <param name="orderby">排序字符串</param>
		/// <returns>按条件排序的全部BJ108数据集</returns>
		public IList GetPageBJ108Sort(int pageno, int pagesize, ref int total, string orderby)
		{
			 // Accepts only comma-separated column names, optionally bracketed or table-qualified,
			 // each with an optional asc/desc. For example "InpFrq desc, [Dmcod]" passes and
			 // "InpFrq; x" fails; null or a failing value throws ArgumentException before any
			 // query runs.
			 if (orderby == null || !Regex.IsMatch(orderby, @"^\s*\[?\w+\]?(\.\[?\w+\]?)?(\s+(asc|desc))?(\s*,\s*\[?\w+\]?(\.\[?\w+\]?)?(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			 DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BJ108 order by " + orderby);
			 total = dt.Rows.Count;
			 IList list = new System.Collections.ArrayList(pagesize);
			 for (int i = pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
				list.Add(dt.Rows[i]);
			    return list;
		}

		/// <summary>
		/// 通过主键获得BJ108对象
		/// </summary>
		/// <param name="id">BJ108的主键</param>
		/// <returns>BJ108对象</returns>
		public BJ108 GetBJ108(string id)
		{
			session = factory.OpenSession();
			// Same lookup as GetById, but a hard cast, so a non-BJ108 result throws instead of
			// giving null.
			IList users = session.CreateQuery("from BJ108 d where d.Dmcod = :id")
				.SetString("id", id ?? "")
				.List();
			session.Close();
			if(users.Count>0)return (BJ108)users[0];
			else return null;
		}
		/// <summary>
		/// 通过对象更新一条BJ108记录
		/// </summary>
		/// <param name="table">BJ108对象</param>
		/// <returns>BJ108对象</returns>
		public BJ108 Update(BJ108 table,string id)
		{
		    session = null;
			ITransaction trans = null;
            
			try
			{

				session = factory.OpenSession();
				trans = session.BeginTransaction() ;

				// Updates by the given identifier; the entity must not already be attached in
				// another open session for this to succeed.
				session.Update(table,id);

				trans.Commit();
				session.Close();
			}
			catch (Exception err)
			{
				throw err;
				
			}
			finally
			{
				
				//释放可能未释放的对象
				if(! (session == null || !session.IsOpen)) 
					session.Close() ;
			}
			return table;
		}

		/// <summary>
		/// 通过ID删除BJ108信息
		/// </summary>
		/// <param name="id">BJ108的主键</param>
		public void Delete(string id)
		{
		    session = null;
			ITransaction trans = null;
			try
			{

				session = factory.OpenSession();
				trans = session.BeginTransaction() ;

				// Loads the matching entities and deletes each one, so NHibernate's mapping rules
				// apply per entity. When nothing matches, the empty transaction still commits.
				IList items = session.CreateQuery("from BJ108 where Dmcod = :id")
					.SetString("id", id ?? "")
					.List();
				foreach (object item in items)
					session.Delete(item);

				trans.Commit();
				session.Close();

			}
			catch (Exception err)
			{
					throw err;
			
			}
			finally
			{
				if(! (session == null || !session.IsOpen)) 
					session.Close() ;
			}
		}
		
		/// <summary>
		/// 通过ID数组删除BJ108信息
		/// </summary>
		/// <param name="idArray">id集合字符串</param>
		public void DeleteArray(string idArray)
		{
            session = null;
			ITransaction trans = null;
			try
			{
				session = factory.OpenSession();
				trans = session.BeginTransaction() ;

				// Trims spaces and single quotes, so "'a', 'b'" becomes a and b.
				string[] ids = idArray.Split(',');
				for (int i = 0; i < ids.Length; i++)
					ids[i] = ids[i].Trim().Trim('\'');
				// SetParameterList expands the array into one bound IN list.
				IList items = session.CreateQuery("from BJ108 where Dmcod in (:ids)")
					.SetParameterList("ids", ids)
					.List();
				foreach (object item in items)
					session.Delete(item);

				trans.Commit();
				session.Close();

			}catch (Exception err)
			{
					throw err;
			
			}
			finally
			{
				
				if(! (session == null || !session.IsOpen)) 
					session.Close() ;
			}
		}

		/// <summary>
		/// 获得多条数据集合
		/// </summary>
		/// <param name="orderby">排序语句</param>
		/// <returns>BJ108对象的集合</returns>
		public IList GetBJ108Sort(String orderby)
		{
			// Allows only word characters, spaces, commas and dots. The text follows "from BJ108 "
			// directly, so callers must include "order by" themselves, e.g. "order by InpFrq
			// desc"; null or empty means no ordering.
			if (!Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			session = factory.OpenSession();
			IList users  ;
			if ((orderby ?? "") != "")
				users = session.Find("from BJ108 " + orderby) ;
			else
				users = session.Find("from BJ108") ;
			 
			session.Close();
			return users;
		}		

        /// <summary>
        /// 保存业务类对象
        /// </summary>
        /// <param name="table">要保存的对象</param>
        /// <returns>BJ108对象</returns>
		public BJ108 Save(BJ108 table)
		{
		    session = null;
			ITransaction trans = null;
			
			try
			{
				session = factory.OpenSession();
				trans = session.BeginTransaction() ;

				// Save assigns or uses the identifier as the mapping defines; the same object
				// comes back, with any generated key set.
				session.Save(table);

				trans.Commit();
				session.Close();
			}
			catch (Exception err)
			{
					throw err;
			}
			finally
			{
				
				if(! (session == null || !session.IsOpen)) session.Close() ;
				
			}
			return table;

		}

        /// <summary>
        /// 保存用户闺口数据
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="arrfunction"></param>
        /// <param name="oldfunction"></param>
        public void SaveBJ108OfUser(string strUserID, ref ArrayList arrfunction, ref ArrayList oldfunction)
		{
			// Nothing to write, so no connection is opened.
			if (arrfunction.Count + oldfunction.Count == 0)
				return;

			// Upsert per unit: it updates an existing user–unit row, otherwise inserts one; @rid
			// is used only by the insert.
			string sql = "if exists(select * from Bap_User_B01_R  where UserID = @userid and b00 = @b00) " +
				" update Bap_User_B01_R  set RightValue = @rightvalue where UserID = @userid and b00 = @b00" +
				" else " +
				" insert into Bap_User_B01_R  (Rid,UserID,B00,RightValue)  values (@rid,@userid,@b00,@rightvalue)";

			SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
			conn.Open();
			SqlCommand sqlcom = new SqlCommand(sql, conn);
			sqlcom.Transaction = conn.BeginTransaction();
			try
			{
				// Walks both lists as one range: indexes below arrfunction.Count grant (1), the
				// rest revoke (0). Example: two new and one old give i = 0 and 1 at 1, then i = 2
				// as oldfunction[0] at 0.
				for (int i = 0; i < arrfunction.Count + oldfunction.Count; i++)
				{
					bool isNew = i < arrfunction.Count;
					object b00 = isNew ? arrfunction[i] : oldfunction[i - arrfunction.Count];
					sqlcom.Parameters.Clear();
					sqlcom.Parameters.AddWithValue("@userid", strUserID ?? "");
					sqlcom.Parameters.AddWithValue("@b00", b00.ToString());
					sqlcom.Parameters.AddWithValue("@rightvalue", isNew ? 1 : 0);
					// A fresh GUID each pass gives every inserted row its own Rid. A unit in both
					// lists is written twice, and the later revoke wins.
					sqlcom.Parameters.AddWithValue("@rid", System.Guid.NewGuid().ToString());
					sqlcom.ExecuteNonQuery();
				}
				sqlcom.Transaction.Commit();
			}
			catch
			{
				// Undoes every upsert in this call before rethrowing.
				sqlcom.Transaction.Rollback();
				throw;
			}
			finally
			{
				conn.Close();
			}

		}    
	}
}
