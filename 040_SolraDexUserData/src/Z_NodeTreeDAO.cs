/*
 * Reads and writes Z_NodeTree rows and node-type lookups. NHibernate sessions handle entity loads
 * and writes, and SqlClient and DataSource queries return DataTables or DataRows. Nearly every
 * query is limited to rows with islocal=1, so nodes not marked local are invisible to lookups.
 * Entity methods open a session, run one query or one transaction, and close it. IsObbevikType
 * reads a flag from s_constant and caches the answer in a static field.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using System.Collections;
using System.Configuration;
using System.Web;


namespace SolraDex.User.Data
{
	/// <summary>
	/// 用于查询或操作Z_NodeTree表的类
	/// </summary>
	public class Z_NodeTreeDAO
	{
		/// <summary>
		/// Obtained once per DAO from DataSource; each method opens its own session from it.
		/// </summary>
		private ISessionFactory factory ;
		private ISession session  ;
        /// <summary>
        /// Static, so the cached flag is shared by every instance in the process.
        /// </summary>
        private  static  bool IsObbevik;
        /// <summary>
        /// Per instance: each new DAO queries s_constant on its first IsObbevikType call and
        /// overwrites the shared flag.
        /// </summary>
        private bool initIsObbevik = false;
		public Z_NodeTreeDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

        /// <summary>
        /// Runs a parameterised query on a new DBConStr connection. Fill opens and closes the
        /// connection, and the using blocks dispose everything even on failure.
        /// </summary>
        private static DataTable QueryTable(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                DataTable dt = new DataTable();
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(dt);
                }
                return dt;
            }
        }

        /// <summary>
        /// Unlike QueryTable, this must open the connection itself because ExecuteScalar needs an
        /// open connection. It returns null when the query yields no row, and DBNull when the first
        /// column is NULL.
        /// </summary>
        private static object QueryScalar(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

		/// <summary>
		/// 获得Z_NodeTree表对应的所有对象
		/// </summary>
		/// <returns>Z_NodeTree对象的集合</returns>
		public IList GetZ_NodeTree()
		{
			session = factory.OpenSession();
			// HQL over the mapped class: only local nodes, sorted by FullName.
			IList z_nodetrees = session.Find("from Z_NodeTree where islocal=1 order by FullName");
			session.Close();
			return z_nodetrees;
		}

        /// <summary>
        /// 获得Z_NodeTree表对应的所有对象
        /// </summary>
        /// <returns>Z_NodeTree对象的集合</returns>
        public IList GetZ_Node_ZENVEREX(string table)
        {
            // Delegates with an empty parent ID, which means no parent filter.
            return GetZ_Node_ZENVEREX(table,"");
        }

        /// <summary>
        /// 获得Z_NodeTree表对应的所有对象
        /// </summary>
        /// <returns>Z_NodeTree对象的集合</returns>
        public IList GetZ_Node_ZENVEREX(string table, string parentID)
        {
            string sqlwhere = "";

            // A non-empty parentID puts "b.parentid = @parentid and" in front of the islocal test,
            // and an empty one leaves only the islocal test. The @parentid parameter is added
            // either way; SQL Server ignores a parameter the text does not use.
            if (parentID != "")
            {
                sqlwhere = "b.parentid = @parentid and";
            }
           
            IList list = null;
            string strSql = "";
            // table is concatenated into the SQL as a table name. For z_nodetree itself rows are
            // read directly. For any other table its nodeid, parentid, name and fullName are read
            // and joined to z_nodetree, so only nodes local there are returned.
            if (table.ToLower() == "z_nodetree")
            {
                strSql = "select nodeid,parentid,name,fullName from z_nodetree  b where " + sqlwhere + " islocal=1 order by b.FullName";
            }
            else
            {
                strSql = "select b.nodeid,b.parentid,b.name,b.fullName from " + table + " b inner join z_nodetree a on a.nodeid =b.nodeid where " + sqlwhere + "  a.islocal =1 order by b.FullName";
            }

            DataTable dt = QueryTable(strSql, new SqlParameter("@parentid", parentID ?? ""));
            list = new System.Collections.ArrayList(dt.Rows.Count);
            Z_Node_ZENVEREX node;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                node = new Z_Node_ZENVEREX();
                // Each row becomes a Z_Node_ZENVEREX. NodeID and ParentID must hold GUID text,
                // since a NULL converts to the empty string and new Guid then throws
                // FormatException.
                node.NodeID = new Guid(dt.Rows[i]["NodeID"].ToString());
                node.ParentID = new Guid(dt.Rows[i]["ParentID"].ToString());
                node.Name = dt.Rows[i]["Name"].ToString();
                node.FullName = dt.Rows[i]["FullName"].ToString();

                list.Add(node);
            }

            return list;
        }

		/// <summary>
		/// 获得所有单位类型
		/// </summary>
		/// <returns></returns>
		public IList GetZ_NodeTypeTable()
		{
	        // Rows of S_SCHEME_NODETYPE in ID order, as DataRow objects.
	        DataTable dt = DataSource.ExecuteQuery("select * from S_SCHEME_NODETYPE order by ID");
			int count = dt.Rows.Count;
			IList list = new System.Collections.ArrayList(count);
			for (int i = 0 ; i < dt.Rows.Count ; i++ )
				list.Add(dt.Rows[i]);
			return list;
		}
		/// <summary>
		/// 通过SQL语句获得Z_NodeTree对象
		/// </summary>
		/// <returns>DataTable数据集</returns>
		public DataTable GetZ_NodeTreeTable()
		{
            return DataSource.ExecuteQuery("SELECT * FROM Z_NodeTree where islocal=1 order by fullname");
		}
		
		/// <summary>
		/// 获得Z_NodeTree的简化数据集
		/// </summary>
		/// <returns>按条件排序的全部Z_NodeTree数据集</returns>
		public IList GetPage()
		{
			 
			// No paging despite the name: every local node is returned, ordered by fullname.
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Z_NodeTree where islocal=1 order by fullname");
			int count=dt.Rows.Count;
			 IList list = new System.Collections.ArrayList(count);
			 for (int i = 0 ;i < count ; i++ )
				list.Add(dt.Rows[i]);
			return list;
		}

        /// <summary>
        /// 通过系统全局设置得到当前节点
        /// </summary>
        /// <returns></returns>
        public Z_NodeTree GetGuid()
        {
            session = factory.OpenSession();
            // Returns the first local node, or null when none exists; the query has no ORDER BY,
            // so with several local nodes the database chooses.
            IList lst = session.Find("from Z_NodeTree  where islocal=1");
            session.Close();
            if (lst.Count > 0)
            {
                return lst[0] as Z_NodeTree;
            }
            else
                return null;
        }

        /// <summary>
        /// 根据父节点，获得节点信息
        /// </summary>
        /// <param name="parentid"></param>
        /// <returns></returns>
        public IList GetNodeByParentID(Guid parentid)
        {
            // Guid's default format gives the 36-character hyphenated text, placed inside quotes
            // for the parentID comparison.
            string sql = string.Format("select * from Z_NodeTree  where islocal=1 and parentID ='{0}'", parentid);
            DataTable dt = DataSource.ExecuteQuery(sql);
            IList lst = new ArrayList();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return lst;
        }

        /// <summary>
        /// 根据父节点，获得节点信息
        /// </summary>
        /// <param name="parentid"></param>
        /// <returns></returns>
        public DataTable GetNodeByParentIDTable(Guid parentid)
        {
            string sql = string.Format("select * from Z_NodeTree where islocal=1 and parentID='{0}'", parentid);
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 根据节点ID得到指定节点的信息
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public DataRow GetNode(string nodeid)
        {
            // Rows[0] throws IndexOutOfRangeException when no local node has this ID, so callers
            // get an exception rather than null.
            DataRow dr = QueryTable("select * from Z_NodeTree where  islocal=1 and NodeID = @nodeid",
                new SqlParameter("@nodeid", nodeid ?? "")).Rows[0];
            return dr;
        }
        /// <summary>
		/// 用分页方式获得Z_NodeTree的简化数据集
		/// </summary>
		/// <param name="pageno">页码</param>
		/// <param name="pagesize">每页大小</param>
		/// <param name="total">总记录数</param>
		/// <param name="orderby">排序字符串</param>
		/// <returns>按条件排序的全部Z_NodeTree数据集</returns>
		public IList GetPageZ_NodeTreeSort(int pageno, int pagesize, ref int total, string orderby)
		{
			 // orderby is appended as SQL text. Paging is then done in memory and is zero-based:
			 // pageno 1 with pagesize 20 takes rows 20–39, bounded by total.
			 DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Z_NodeTree where  islocal=1 order by " + orderby);
			 total = dt.Rows.Count;
			 IList list = new System.Collections.ArrayList(pagesize);
			 for (int i = pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
				list.Add(dt.Rows[i]);
			    return list;
		}
		
		/// <summary>
		/// 通过主键获得Z_NodeTree对象
		/// </summary>
		/// <param name="id">Z_NodeTree的主键</param>
		/// <returns>Z_NodeTree对象</returns>
		public Z_NodeTree GetZ_NodeTree(string id)
		{
			// new Guid throws ArgumentNullException on null and FormatException on text that is
			// not a GUID.
			return GetZ_NodeTree(new Guid(id));
		}
		public Z_NodeTree GetZ_NodeTree(Guid id)
		{
			session = factory.OpenSession();
			// The GUID text is inlined in the HQL in quotes; only local nodes are found, and no
			// match returns null.
			IList users = session.Find("from Z_NodeTree d where d.islocal=1 and d.NodeID='" + id.ToString() + "'");
			session.Close();
			if(users.Count>0)return (Z_NodeTree)users[0];
			else return null;
		}
		/// <summary>
		/// 通过对象更新一条Z_NodeTree记录
		/// </summary>
		/// <param name="table">Z_NodeTree对象</param>
		/// <returns>Z_NodeTree对象</returns>
		public Z_NodeTree Update(Z_NodeTree table,Guid id)
		{
		    session = null;
			ITransaction trans = null;
			try
			{

				session = factory.OpenSession();
				trans = session.BeginTransaction() ;

				// Makes table the persistent state for id, so commit overwrites that row; the
				// finally block closes the session when Update or Commit throws.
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
		/// 通过对象更新一条Z_NodeTree记录
		/// </summary>
		/// <param name="table">Z_NodeTree对象</param>
		/// <returns>Z_NodeTree对象</returns>
		public Z_NodeTree Update(Z_NodeTree table,string id)
		{
			// The string is parsed as in GetZ_NodeTree(string), so malformed text throws before
			// any session opens.
			return Update(table,new Guid(id));
		}

		/// <summary>
		/// 通过ID删除Z_NodeTree信息
		/// </summary>
		/// <param name="id">Z_NodeTree的主键</param>
		public void Delete(string id)
		{
		    session = null;
			ITransaction trans = null;
			try
			{

				session = factory.OpenSession();
				trans = session.BeginTransaction() ;

				// Only a local node matches. Rows are loaded, then deleted in the same
				// transaction, and an unknown id deletes nothing.
				IList items = session.CreateQuery("from Z_NodeTree where  islocal=1 and NodeID = :id")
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
		/// 通过ID数组删除Z_NodeTree信息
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

				// idArray goes into the HQL IN list as written, so it must already be a
				// comma-separated list of quoted IDs such as "'id1','id2'". This Delete overload
				// loads and deletes every match, and unlike Delete it has no islocal filter.
				session.Delete("from Z_NodeTree where NodeID in (" + idArray + ")");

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
		/// 获得多条数据集合
		/// </summary>
		/// <param name="orderby">排序语句</param>
		/// <returns>Z_NodeTree对象的集合</returns>
		public IList GetZ_NodeTreeSort(String orderby)
		{
			session = factory.OpenSession();
			IList z_nodetrees  ;
			// orderby is appended after "where islocal=1 ", so it may be an "order by" clause or
			// extra "and" conditions; empty or null returns local nodes unordered.
			if ((orderby ?? "") != "")
				z_nodetrees = session.Find("from Z_NodeTree where islocal=1 " + orderby) ;
			else
				z_nodetrees = session.Find("from Z_NodeTree where islocal=1") ;
			 
			session.Close();
			return z_nodetrees;
		}		

		/// <summary>
		/// 保存业务类对象
		/// </summary>
		/// <param name="table">要保存的对象</param>
		/// <returns>Z_NodeTree对象</returns>
		public Z_NodeTree Save(Z_NodeTree table)
		{
		    session = null;
			ITransaction trans = null;
			
			try
			{
				session = factory.OpenSession();
				trans = session.BeginTransaction() ;

				// Inserts the node on commit, with its identifier handled as the mapping defines.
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
        /// 得到单位的类型名称
        /// </summary>
        /// <param name="nodetype">单位类型【节点类型】</param>
        /// <returns></returns>
        public string GetNodeTypeName(string nodetype)
        {
            string strSql = "select nodename from s_scheme_nodetype where id = @id";
            // A type ID with no row makes QueryScalar return null, and ToString then throws
            // NullReferenceException; a NULL nodename returns the empty string.
            return QueryScalar(strSql, new SqlParameter("@id", nodetype ?? "")).ToString();
        }

        /// <summary>
        /// 得到节点树信息
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public DataTable GetNodetree(string nodeid)
        {
            // The administrator account is joined on both user_id and nodeid, so a user with that
            // ID under another node is not picked up, and with no match logon_name and
            // userpassword are NULL. The password column is aliased so it does not share a name
            // with zn's columns.
            string sql = "select zn.*,bu.logon_name,bu.password as userpassword  from z_nodetree zn left join bap_user bu on zn.user_id = bu.user_id and zn.nodeid = bu.nodeid where zn.islocal=1 and zn.nodeid = @nodeid";

            return QueryTable(sql, new SqlParameter("@nodeid", nodeid ?? ""));
        }

        /// <summary>
        /// 获得当前节点的所对应节点的相关数据
        /// </summary>
        /// <param name="nodeid">当前节点</param>
        /// <param name="DataTab">需查询的表名</param>
        /// <returns></returns>
        public DataTable GetNodeInTab(string nodeid, string DataTab)
        {
            string strSql = "";
            // DataTab is concatenated as a table name. For z_nodetree the node's own row is
            // returned; otherwise it returns DataTab's rows for that node, provided the node is
            // local.
            if (DataTab.ToLower() == "z_nodetree")
            {
                strSql = "select * from " + DataTab + " where islocal=1 and nodeid = @nodeid";
            }
            else
            {
                strSql = "select  db.* from " + DataTab + " as db inner join z_nodetree zn on zn.nodeid=db.nodeid ";
                strSql = strSql + " where zn.nodeid = @nodeid and  zn.islocal=1";
            }
            return QueryTable(strSql, new SqlParameter("@nodeid", nodeid ?? ""));
        }
        /// <summary>
        /// 判断是否启用IsZis架构
        /// </summary>
        /// <returns></returns>
        public bool IsObbevikType()
        {
            // A row comes back only when the IsObbevik constant equals '1', so a non-null scalar
            // means enabled.
            string strSql = "select cvalue from s_constant where cname='IsObbevik' and cvalue = '1'";

            // The first call on an instance queries and stores the answer; later calls on that
            // instance return the stored static value without querying.
            if (!initIsObbevik && DataSource.ExecuteScalar(strSql) != null)
            {
                IsObbevik = true;
                initIsObbevik = true;
            }
            else if (initIsObbevik)
            {
              
            }
            else
            {
                IsObbevik = false;
                initIsObbevik = true;
            }
        
            return IsObbevik;
        }
    }
}
