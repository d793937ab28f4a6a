/*
 * Reads, pages, filters, inserts, updates and deletes rows of the BAP_OP_LOG operation-log table
 * in two ways. Entity work (load all, load by id, save, update, delete) goes through short-lived
 * NHibernate sessions opened from one lazily built session factory shared by the whole process.
 * Paged lists and filter lists run plain SQL through DataSource.ExecuteQuery and return DataRow
 * objects inside an IList. Each method opens and closes its own session, so no session outlives a
 * call and entities come back detached. BAP_OP_LOG is the mapped entity, and its defaults fill any
 * field the caller leaves unset before Save.
 */
using System;
using NHibernate;
using System.Collections;

using System.Data;
using SolraDex.BAP.Util.DB;

namespace SolraDex.DBLog.Data
{
	public class BAP_OP_LOGDAO
	{
		private static ISessionFactory sharedFactory;
		/// <summary>
		/// Built on first access from the mapping resources in the SolraDex.DBLog.Data assembly and
		/// kept in the static field, so configuration runs once and every DAO instance shares the
		/// result.
		/// </summary>
		private ISessionFactory factory { get { return sharedFactory ?? (sharedFactory = new NHibernate.Cfg.Configuration().AddAssembly("SolraDex.DBLog.Data").BuildSessionFactory()); } }
		/// <summary>
		/// Reassigned by every NHibernate method below; each call opens it, uses it and closes it
		/// before returning, so nothing is carried between calls.
		/// </summary>
		private ISession session;
		public BAP_OP_LOGDAO()
		{

		}

		#region 取得所有BAP_OP_LOG类
		/// <summary>
		/// 得到BAP_OP_LOG表的列表
		/// </summary>
		/// <returns>返回IList对象</returns>
		public IList GetBAP_OP_LOG()
		{
			session=factory.OpenSession();
	
			// Find runs the HQL and fills the list at once, which is why the session can be closed
			// before the list is returned; the entities it holds are detached.
			IList bapoplog=session.Find("from BAP_OP_LOG");

			session.Close();
			return bapoplog;
		}
		#endregion
    
		#region 返回DataTable
		public DataTable GetBAP_OP_LOGTable()
		{
			// Goes straight to SQL rather than NHibernate, so columns keep their database names
			// and no entity objects are built.
			return DataSource.ExecuteQuery("SELECT * FROM BAP_OP_LOG") ; 
		}

		#endregion
    
		#region
		public IList GetPage_Data(String sqlCondition,int pageno,int pagesize,ref int total)
		{
			String sql_data;
			String sql_total;
			// pageno is zero-based: 0 takes the newest pagesize rows, and a larger value skips
			// pagesize*pageno rows first.
			if(pageno>0)
			{
				if(sqlCondition=="")
				{
					// Skips earlier pages by key: the inner query takes the first pagesize*pageno
					// rows by log_id descending, and the outer query keeps rows whose Log_Id is
					// below their minimum. For pagesize 10 and pageno 2, the inner set is the 20
					// highest ids, its minimum is the 20th, and the outer query returns the next
					// 10, rows 21 to 30.
					sql_data="select top "+pagesize+" * from s_UnionUnitAndPersonOpLog where Log_id <(select min(Log_Id) from(select top "+pagesize*pageno+" * from s_UnionUnitAndPersonOpLog order by log_id desc,Log_Date desc) t1) order by log_date desc,log_id desc";	
					sql_total="select Count(*) from s_UnionUnitAndPersonOpLog";
				}
				else
				{
					// sqlCondition is spliced after where 1=1 in both the outer query and the
					// inner skip set, so it must begin with And (for example And log_type='url').
					// The same filter has to apply to both, or the skipped rows would differ from
					// the listed ones.
					sql_data="select top "+pagesize+" * from s_UnionUnitAndPersonOpLog where 1=1 "+sqlCondition+" And Log_Id <(select min(Log_Id) from(select top "+pagesize*pageno+" * from s_UnionUnitAndPersonOpLog where 1=1 "+sqlCondition+" order by log_id desc,Log_Date desc) t1) Order by log_date desc,log_id desc";	
					sql_total="select Count(*) from s_UnionUnitAndPersonOpLog where 1=1 "+sqlCondition;
				}        
			}
			else
			{
				if(sqlCondition=="")
				{
					sql_data="select top " + pagesize + " * from s_UnionUnitAndPersonOpLog order by log_date desc,log_id desc";
					sql_total="select Count(*) from s_UnionUnitAndPersonOpLog";
				}
				else
				{
					sql_data="select top "+pagesize+" * from s_UnionUnitAndPersonOpLog where 1=1 "+sqlCondition+" order by Log_Date desc,log_id desc";
					sql_total="select Count(*) from s_UnionUnitAndPersonOpLog where 1=1 "+sqlCondition;
				}
			}

			DataTable dt=DataSource.ExecuteQuery(sql_data);
			DataTable dttotal=DataSource.ExecuteQuery(sql_total);
			// total is overwritten only when the count query returns a row; otherwise the caller's
			// value stays.
			if(dttotal.Rows.Count>0)
			{
				total=int.Parse(dttotal.Rows[0][0]+"");
			}
     
			IList list=new System.Collections.ArrayList(dt.Rows.Count);              
			// Edits go into a copy while the original is read, so each op_name is cut from its
			// unaltered value.
			DataTable dtTmp = dt.Copy();
			for(int i=0;i<dtTmp.Rows.Count;i++)
			{
				// Drops a query string from op_name, so page.aspx?id=5 becomes page.aspx. A DBNull
				// op_name turns into an empty string here and is left as it is.
				if(dt.Rows[i]["op_name"].ToString().IndexOf('?')!=-1)
				{
					dtTmp.Rows[i]["op_name"]=dt.Rows[i]["op_name"].ToString().Substring(0,dt.Rows[i]["op_name"].ToString().IndexOf('?'));
				}
			}
			for(int i=0;i<dtTmp.Rows.Count;i++)
			{
				list.Add(dtTmp.Rows[i]);
			}
			return list;
		}
		#endregion
    
		#region
		/// <summary>
		/// Pages entries from bap_op_log and renames op_type to FUNCTION_NAME and OP_OLD to IP, so
		/// callers read those column names. It uses the same zero-based pageno and min(Log_Id)
		/// skipping as GetPage_Data.
		/// </summary>
		public IList GetPage_Function(String sqlCondition,int pageno,int pagesize,ref int total)
		{
			String sql_data;
			String sql_total;
			if(pageno>0)
			{
				if(sqlCondition=="")
				{
					sql_data="select top "+pagesize+" a.LOG_ID As LOG_ID,a.LOG_DATE As LOG_DATE,a.LOG_TYPE As LOG_TYPE,a.OP_USER_NAME As OP_USER_NAME,a.op_type as FUNCTION_NAME,a.OP_OLD As IP  from bap_op_log a Where a.Log_id <(select min(Log_Id) from(select top "+pagesize*pageno+" * from bap_op_log where log_type='url' order by log_id desc,Log_Date desc) t1) order by a.log_date desc,a.log_id desc";	
					sql_total="select Count(*) from bap_op_log where log_type='url'";
				}
				else
				{
					// Here sqlCondition follows a bare where, so it is a full predicate without a
					// leading And, such as log_type='url'. It is applied both to the skip set and
					// to the outer rows.
					sql_data="select top "+pagesize+" a.LOG_ID As LOG_ID,a.LOG_DATE As LOG_DATE,a.LOG_TYPE As LOG_TYPE,a.OP_USER_NAME As OP_USER_NAME,a.op_type as FUNCTION_NAME,a.OP_OLD As IP from bap_op_log a Where a.Log_Id <(select min(Log_Id) from(select top "+pagesize*pageno+" * from bap_op_log where "+sqlCondition+" order by log_id desc,Log_Date desc) t1) And "+sqlCondition+" order by a.log_date desc,a.log_id desc";	
					sql_total="select Count(*) from bap_op_log  where "+sqlCondition;
				}        
			}
			else
			{
				if(sqlCondition=="")
				{
					sql_data="select top " + pagesize + "  a.LOG_ID As LOG_ID,a.LOG_DATE As LOG_DATE,a.LOG_TYPE As LOG_TYPE,a.OP_USER_NAME As OP_USER_NAME,a.op_type as FUNCTION_NAME,a.OP_OLD As IP from bap_op_log a order by a.log_date desc,a.log_id desc";
					sql_total="select Count(*) from bap_op_log";
				}
				else
				{
					sql_data="select top "+pagesize+"  a.LOG_ID As LOG_ID,a.LOG_DATE As LOG_DATE,a.LOG_TYPE As LOG_TYPE,a.OP_USER_NAME As OP_USER_NAME,a.op_type as FUNCTION_NAME,a.OP_OLD As IP from bap_op_log a  where "+sqlCondition+" order by a.log_date desc,a.log_id desc";
					sql_total="select Count(*) from bap_op_log  where "+sqlCondition;
				}
			}
			

			DataTable dt=DataSource.ExecuteQuery(sql_data);
			DataTable dttotal=DataSource.ExecuteQuery(sql_total);
			// As in GetPage_Data, total keeps the caller's value if the count query returns no
			// row.
			if(dttotal.Rows.Count>0)
			{
				total=int.Parse(dttotal.Rows[0][0]+"");
			}
     
			IList list=new System.Collections.ArrayList(dt.Rows.Count);              
			for(int i=0;i<dt.Rows.Count;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		#endregion

		#region 得到数据在第几页
		/// <summary>
		/// 得到数据在第几页
		/// </summary>
		/// <param name="sqlCondition">查询条件</param>
		/// <param name="pageno">页码</param>
		/// <param name="pagesize">每页数</param>
		/// <param name="total">总记录数</param>
		/// <param name="orderby">排序</param>
		/// <returns></returns>
		public IList GetPageBAP_OP_LOGSort(String sqlCondition,int pageno,int pagesize,ref int total,String orderby)
		{
			// Loads every matching row and pages in memory. sqlCondition is placed right after the
			// table name, so it must carry its own where keyword or be empty. orderby must name at
			// least one column for the statement to parse.
			DataTable dt=DataSource.ExecuteQuery("SELECT * FROM BAP_OP_LOG "+sqlCondition+" order by "+ orderby);
			total=dt.Rows.Count;
			IList list=new System.Collections.ArrayList(pagesize);
			int i;
			// Zero-based page: with 25 rows and pagesize 10, pageno 2 yields rows 20 to 24. When
			// the page start is at or beyond total, as with pageno 3 here, every row is returned
			// instead of an empty list.
			if(total>pageno*pagesize)
			{
				for(i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
				{
					list.Add(dt.Rows[i]);
				}
			}
			else
			{
				for(i=0;i<total;i++)
				{
					list.Add(dt.Rows[i]);
				}
			}
			return list;
		}
		#endregion
    
		#region 根据id取得BAP_OP_LOG类
		/// <summary>
		/// 根据id取得BAP_OP_LOG类
		/// </summary>
		/// <param name="id">日志id</param>
		/// <returns>BAP_OP_LOG类</returns>  
		public BAP_OP_LOG GetBAP_OP_LOG(string id)
		{
			session=factory.OpenSession();
	
			// Single quotes in id are doubled so it stays one string literal. A null id becomes an
			// empty literal, which matches nothing and leads to the null return.
			IList bapoplog=session.Find("from BAP_OP_LOG d where d.LOG_ID='"+(id??"").Replace("'","''")+"'");

			session.Close();
      
			// Only the first match is returned; null means no row had that LOG_ID.
			if(bapoplog.Count>0) return (BAP_OP_LOG) bapoplog[0];
			else return null;
		}

		/// <summary>
		/// 更新表
		/// </summary>
		/// <param name="table">表对象</param>
		/// <returns>表对象</returns>
		public BAP_OP_LOG Update(BAP_OP_LOG table, string id)
		{
			// int.Parse throws for a null, empty or non-numeric id before any session is opened.
			return Update(table,int.Parse(id));
		}
		#endregion

    
		#region 更新表
		/// <summary>
		/// 更新表
		/// </summary>
		/// <param name="table">表对象</param>
		/// <returns>表对象</returns>
		public BAP_OP_LOG Update(BAP_OP_LOG table, int id)
		{
			// Cleared first so the finally block closes only a session opened by this call; if
			// OpenSession throws, it stays null and nothing is closed.
			session=null;
			ITransaction tx = null;//申明并创建一个事物		
			try 
			{
				session=factory.OpenSession();
				tx= session.BeginTransaction(); //指明开始一个事物
				// Attaches the detached object under the given identifier, and its mapped fields
				// are written when the transaction commits.
				session.Update(table,id);
				tx.Commit();
				session.Close();
			}
			catch(Exception e) 
			{
				throw e;
			}
			finally 
			{
				// Reached on both paths. After success the session is already closed and IsOpen is
				// false; after a failure it closes the session left open while the exception
				// propagates.
				if(session!=null && session.IsOpen) session.Close();
			}
			return table;
		}
		#endregion

		#region 删除表
		/// <summary>
		/// 删除表
		/// </summary>
		/// <param name="id">ID name</param>
		public void Delete(string id)
		{
			session=null;
			ITransaction tx = null;//申明并创建一个事物		
			try 
			{
				session=factory.OpenSession(); 
				tx= session.BeginTransaction(); //指明开始一个事物
				// The HQL delete removes each BAP_OP_LOG with that LOG_ID inside the transaction;
				// if no row matches, nothing is deleted.
				session.Delete("from BAP_OP_LOG where LOG_ID ='" + (id??"").Replace("'","''") + "'");
				tx.Commit();
				session.Close();
			}
			catch(Exception e) 
			{
				throw e;
			}
			finally 
			{
				if(session!=null && session.IsOpen) session.Close();
			}
		}
		#endregion

		#region 删除表，删除多条
		/// <summary>
		/// 删除表，删除多条
		/// </summary>
		/// <param name="idArray">以逗号分隔的ID</param>
		public void DeleteArray(string idArray)
		{
			session = null;
			ITransaction tx = null;
			try 
			{
				session=factory.OpenSession();
				tx= session.BeginTransaction(); //指明开始一个事物
				// The id list is built while the transaction is open, so a bad id throws here and
				// the finally block still closes the session.
				session.Delete("from BAP_OP_LOG where LOG_ID in (" + ToIdList(idArray) + ")");
				tx.Commit();
				session.Close();
			}
			catch(Exception e) 
			{
				throw e;
			}
			finally 
			{
				if(session!=null && session.IsOpen) session.Close();
			}
		}

		/// <summary>
		/// Turns a comma-separated id string into a list of integers: the input  '3', 12 ,,'7'
		/// becomes 3,12,7. Blank parts are skipped. Every other part must parse as an int in the
		/// invariant culture or FormatException or OverflowException is thrown, so only
		/// re-formatted numbers reach the query.
		/// </summary>
		private static string ToIdList(string idArray)
		{
			ArrayList ids = new ArrayList();
			foreach(string part in (idArray??"").Split(','))
			{
				// Trims spaces, then surrounding single quotes, then spaces again, so both 5 and '
				// 5 ' are accepted.
				string p = part.Trim().Trim('\'').Trim();
				if(p.Length > 0) ids.Add(int.Parse(p, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			return String.Join(",", (string[])ids.ToArray(typeof(string)));
		}
		#endregion
    
		#region 排序
		/// <summary>
		/// 排序
		/// </summary>
		/// <param name="orderby"></param>
		/// <returns></returns>
		public IList GetBAP_OP_LOGSort(string orderby)
		{
			session=factory.OpenSession();
			IList bapoplog;
			// orderby is appended to the HQL as it is, so it must be a whole clause such as order
			// by LOG_DATE desc. Null or empty returns all rows unsorted.
			if((orderby??"") != "")
				bapoplog=session.Find("from BAP_OP_LOG "+orderby);
			else 
				bapoplog=session.Find("from BAP_OP_LOG");

			session.Close();
			return bapoplog;
		}
		#endregion

		#region 添加表
		/// <summary>
		/// 添加表
		/// </summary>
		/// <param name="table">表对象</param>
		/// <returns>表位对象</returns>
		public BAP_OP_LOG Save(BAP_OP_LOG table)
		{
			session=null;
			ITransaction tx = null;
			try 
			{
				session=factory.OpenSession();
				tx= session.BeginTransaction(); //指明开始一个事物
				// Save inserts the object, and the same instance passed in is returned after
				// commit.
				session.Save(table);
				tx.Commit();
				session.Close();
			}
			catch(Exception e) 
			{
				throw e;
			}
			finally 
			{
				if(session!=null && session.IsOpen) session.Close();
			}
			return table;
		}

		#endregion

		/// <summary>
		/// 取操作类型
		/// </summary>
		/// <returns></returns>
		public IList Get_BAP_LOG_TYPE()
		{
			// Each entry is a DataRow with a single Log_Type column, one per distinct value, in
			// whatever order the database returns.
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT distinct Log_Type FROM BAP_OP_LOG");
			int num=dt.Rows.Count;
			IList list=new System.Collections.ArrayList(num);
			for(int i=0;i<num;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}

		/// <summary>
		/// 数据库表操作方法
		/// </summary>
		/// <returns></returns>
		public IList Get_BAP_OP_NAME()
		{
			// Only rows whose log_type is database contribute op_name values.
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT distinct op_name FROM BAP_OP_LOG where log_type='database'");
			int num=dt.Rows.Count;
			IList list=new System.Collections.ArrayList(num);
			for(int i=0;i<num;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}

		/// <summary>
		/// 访问功能模块
		/// </summary>
		/// <returns></returns>
		public IList Get_BAP_FUNCTION()
		{
			// Pairs each distinct url op_type with the name of the oa_navigation_link row whose
			// url equals it. The left join combined with b.name is not null drops op_types without
			// a named link, and empty op_type values are excluded. The embedded line breaks are
			// only whitespace in the SQL.
			System.Data.DataTable dt=DataSource.ExecuteQuery("select distinct a.op_type as op_type,b.name as Name from bap_op_log a left join \r\noa_navigation_link b on a.op_type = b.url where a.log_type='url'\r\nand a.op_type <> '' and b.name is not null");
			int num=dt.Rows.Count;
			IList list=new System.Collections.ArrayList(num);
			for(int i=0;i<num;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}

		/// <summary>
		/// 相关表
		/// </summary>
		/// <returns></returns>
		public IList Get_BAP_OP_TABLE(string logtype)
		{
			// The inner join keeps only tables whose code appears in S_InfSetDefine, and TableDsc
			// comes back as OP_TABLE_NAME. logtype has its single quotes doubled before it is
			// quoted.
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT distinct b.TableDsc AS OP_TABLE_NAME,a.OP_TABLE AS OP_TABLE FROM BAP_OP_LOG a inner join S_InfSetDefine b on a.Op_Table = b.TblCod where log_type='"+(logtype??"").Replace("'","''")+"'");
			int num=dt.Rows.Count;
			IList list=new System.Collections.ArrayList(num);
			for(int i=0;i<num;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}

		/// <summary>
		/// 操作类型
		/// </summary>
		/// <returns></returns>
		public IList Get_BAP_OP_TYPE(string logtype)
		{
			// Same quoting of logtype as Get_BAP_OP_TABLE; each row holds one distinct OP_TYPE.
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT distinct OP_TYPE FROM BAP_OP_LOG where log_type='"+(logtype??"").Replace("'","''")+"'");
			int num=dt.Rows.Count;
			IList list=new System.Collections.ArrayList(num);
			for(int i=0;i<num;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}

		/// <summary>
		/// IP地址
		/// </summary>
		/// <returns></returns>
		public IList Get_BAP_OP_OLD(string logtype)
		{
			// GetPage_Function exposes this same OP_OLD column as IP, so for url entries these are
			// the values shown there.
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT distinct OP_OLD FROM BAP_OP_LOG where log_type='"+(logtype??"").Replace("'","''")+"'");
			int num=dt.Rows.Count;
			IList list=new System.Collections.ArrayList(num);
			for(int i=0;i<num;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
	}

	/// <summary>
	/// 日志表
	/// </summary>
	public class BAP_OP_LOG
	{
		/// <summary>
		/// Stays 0 until a caller sets it or NHibernate fills it when loading a row.
		/// </summary>
		private int lOG_ID;
		/// <summary>
		/// Set when the object is constructed, so a log saved without an explicit date carries its
		/// creation time. The string fields start empty rather than null.
		/// </summary>
		private System.DateTime lOG_DATE = System.DateTime.Now;
		private string lOG_TYPE = "";
		private string oP_NAME = "";
		private string oP_TYPE = "";
		private string oP_TABLE = "";
		private string oP_PK_VALUE = "";
		private string oP_USER_NAME = "";
		private int oP_USER_ID;
		private string oP_OLD = "";
		private string oP_NEW = "";
		private string oP_DIFF = "";
		private string oP_CLASS = "";


		#region 构造方法
		/// <summary>
		/// NHibernate creates loaded entities through a parameterless constructor.
		/// </summary>
		public BAP_OP_LOG()
		{
		
		}
		#endregion
		
		#region 属性
		/// <summary>
		///日志在DB中的标识
		/// </summary>
		public int LOG_ID
		{
			set
			{
				lOG_ID = value;
			}
			get
			{
				return lOG_ID;
			}
		}

		/// <summary>
		///日志操作时间
		/// </summary>
		public System.DateTime LOG_DATE
		{
			set
			{
				lOG_DATE = value;
			}
			get
			{
				return lOG_DATE;
			}
		}

		/// <summary>
		///日志类型(database,url,class)
		/// </summary>
		public string LOG_TYPE
		{
			set
			{
				lOG_TYPE = value;
			}
			get
			{
				return lOG_TYPE;
			}
		}

		/// <summary>
		///类型为database时方法名称，类型为url时URL地址，否则不设置
		/// </summary>
		public string OP_NAME
		{
			set
			{
				oP_NAME = value;
			}
			get
			{
				return oP_NAME;
			}
		}

		/// <summary>
		///数据库操作类型(insert,update,delte)
		/// </summary>
		public string OP_TYPE
		{
			set
			{
				oP_TYPE = value;
			}
			get
			{
				return oP_TYPE;
			}
		}

		/// <summary>
		///被操作的表编码
		/// </summary>
		public string OP_TABLE
		{
			set
			{
				oP_TABLE = value;
			}
			get
			{
				return oP_TABLE;
			}
		}

		/// <summary>
		///被操作的主表记录主键值(以逗号分隔)
		/// </summary>
		public string OP_PK_VALUE
		{
			set
			{
				oP_PK_VALUE = value;
			}
			get
			{
				return oP_PK_VALUE;
			}
		}

		/// <summary>
		///操作人姓名
		/// </summary>
		public string OP_USER_NAME
		{
			set
			{
				oP_USER_NAME = value;
			}
			get
			{
				return oP_USER_NAME;
			}
		}

		/// <summary>
		///操作人ID
		/// </summary>
		public int OP_USER_ID
		{
			set
			{
				oP_USER_ID = value;
			}
			get
			{
				return oP_USER_ID;
			}
		}

		/// <summary>
		///操作前记录(如有)
		/// </summary>
		public string OP_OLD
		{
			set
			{
				oP_OLD = value;
			}
			get
			{
				return oP_OLD;
			}
		}

		/// <summary>
		///操作后记录(如有)
		/// </summary>
		public string OP_NEW
		{
			set
			{
				oP_NEW = value;
			}
			get
			{
				return oP_NEW;
			}
		}

		/// <summary>
		///OLD与NEW记录的SQL比较语句(如有，非系统生成)
		/// </summary>
		public string OP_DIFF
		{
			set
			{
				oP_DIFF = value;
			}
			get
			{
				return oP_DIFF;
			}
		}

		/// <summary>
		///类型为class时操作类型(session,...即以后类方法操作要记录的类型)
		/// </summary>
		public string OP_CLASS
		{
			set
			{
				oP_CLASS = value;
			}
			get
			{
				return oP_CLASS;
			}
		}

		#endregion


	}
}
