/*
 * Static database helpers that work two ways: an NHibernate session factory for mapped objects,
 * and ADO.NET calls that take raw SQL text against the connection string from the DBConStr app
 * setting. The factory is built lazily on first request unless ManualConfig is set, in which case
 * ConfigFactory has to supply it first. Most query helpers wrap failures in an
 * ApplicationException whose message starts with the SQL text. The class also pushes paging values
 * into a template context and builds quoted SQL fragments from lists of values.
 */
using System;
using System.Data ;
using System.Data.SqlClient ;
using System.Text;
using System.Configuration ;
using System.Collections ;

//NH
using NHibernate ;
using NHibernate.Cfg ;
using SolraDex.BAP.Util ;
using SolraDex.ezWeb.Action ;
using NVelocity ;

namespace SolraDex.Stat
{
	public class DataSource
	{
		private static ISessionFactory factory;
		private static bool manualConfig = false;
        private static NHibernate.Cfg.Configuration cfg = new NHibernate.Cfg.Configuration();

		public DataSource()
		{
		}

		/// <summary>
		/// The double-checked lock on cfg keeps several threads from building the factory at once.
		/// With ManualConfig true and no earlier ConfigFactory call this returns null, and once any
		/// factory exists it is returned unchanged.
		/// </summary>
		public static ISessionFactory GetSessionFactory()
		{
			if (factory == null && !manualConfig)
			{
				lock (cfg)
				{
					if (factory == null && !manualConfig)
					{
                        
						if (!cfg.Properties.ContainsKey("SolraDex.Stat.Data"))
						{
                            cfg.AddAssembly("SolraDex.Stat.Data");
						}

						factory = cfg.BuildSessionFactory();
					}
				}
			}
			return factory;
		}

		/// <summary>
		/// Builds a separate SQL Server configuration through the SqlClient driver from the given
		/// server, database and credentials, then replaces the shared factory outright. Sessions
		/// opened afterwards use this database.
		/// </summary>
		public static void ConfigFactory(string server,string user,string pwd,string db)
		{
			NHibernate.Cfg.Configuration conf=new NHibernate.Cfg.Configuration() ;
			conf.SetProperty("hibernate.show_sql","false") ;
			conf.SetProperty("hibernate.connection.provider","NHibernate.Connection.DriverConnectionProvider");
			conf.SetProperty("hibernate.dialect","NHibernate.Dialect.MsSql2000Dialect");
			conf.SetProperty("hibernate.connection.driver_class","NHibernate.Driver.SqlClientDriver");

			conf.SetProperty("hibernate.connection.connection_string",string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}",user,pwd,db,server));

			conf.AddAssembly("SolraDex.Stat.Data");
			
			factory=conf.BuildSessionFactory();
		}

		public static bool ManualConfig
		{
			get{ return manualConfig ;}
			set{ manualConfig=value; }
		}

		public static int ExecuteNonQuery(string sql)
		{
			SqlConnection conn=new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]) ;
			conn.Open() ;
			try
			{
				SqlCommand cmd=conn.CreateCommand() ;
				cmd.CommandText=sql ;
				// A timeout of zero lets the command run without a time limit.
				cmd.CommandTimeout =0 ;
				int ret=cmd.ExecuteNonQuery() ;
				return ret ;
			}
			finally
			{
				conn.Close() ;
			}
		}

		public static DataSet ExecuteDataset(string sql)
		{
			DataSet ds=null ;
			try
			{
				ds=SqlHelper.ExecuteDataset(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql) ;
			}
			catch(Exception ex)
			{
				// The message is the SQL text followed by the original exception's text, so the
				// failing statement stays visible.
				throw new ApplicationException(sql+ex) ;
			}
			return ds ;
		}
		public static DataTable ExecuteQuery(string sql)
		{
			DataTable tbl=null ;
			try
			{
				// Only the first result table is returned, and any further result sets from the
				// batch are dropped.
				tbl=SqlHelper.ExecuteDataset(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql).Tables[0] ;
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex) ;
			}
			return tbl ;
		}

		public static object ExecuteScalar(string sql)
		{
			object o=null;
			try
			{
				o=SqlHelper.ExecuteScalar (ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql);
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);
			}
			return o;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="form">ActionForm对象，用于设置月表的分页数据</param>
		/// <param name="total">总记录数</param>
		/// <param name="pagesize">页大小</param>
		/// <param name="pageno">当前页码</param>
		public static void SetPagerData(ActionForm form,int total,int pagesize,int pageno)
		{
			int pageCount =1 ;
			// pageCount is ceiling division and at least 1. A total of 25 with pagesize 10 gives
			// 3, a total of 20 gives 2, and any total up to pagesize gives 1. pagesize must be
			// positive whenever total exceeds it.
			if (total >pagesize )
				pageCount =(total%pagesize ==0? total/pagesize : Convert.ToInt32(total/pagesize)+1) ;
			
			// pageno is zero-based while currentPageno is one-based. For pageno 0 of 3 pages the
			// context gets currentPageno 1, nextPageno 1 and pageLast 2, and no prePageno.
			form.Ctx.Put("currentPageno"  , pageno + 1);

			if (pageno > 0)			form.Ctx.Put("prePageno", pageno - 1);
			if (pageno < pageCount -1)  	form.Ctx.Put("nextPageno", pageno + 1);
			
			form.Ctx.Put("pageCount", pageCount);
			form.Ctx.Put("pageLast"   , pageCount-1);
			form.Ctx.Put("pageno"   , pageno);
		}

		/// <summary>
		/// 从连接池中获取一个数据库连接
		/// </summary>
		/// <returns></returns>
		public static SqlConnection getConnection()
		{
			// The connection comes back already open, and the caller owns it and must close it.
			SqlConnection conn=new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
			conn.Open();
			return conn;
		}

		/// <summary>
		/// 执行一条不返回结果的SQL语句，使用指定的SqlCommand对象
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="cmd"></param>
		public static int ExecuteNonQuery(string sql,SqlCommand cmd)
		{
			// Overwrites the caller's command text and runs it on whatever connection and
			// transaction the command already carries.
			cmd.CommandText =sql ;
			return cmd.ExecuteNonQuery() ;
		}

		/// <summary>
		/// 使用事务执行一列不返回结果的SQL语句
		/// </summary>
		/// <param name="arrSQLst"></param>
		public static void ExecuteNonQueryLst(ref ArrayList arrSQLst )
		{
            

			SqlConnection conn=new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
			SqlTransaction tran=null;
			try
			{
				conn.Open();
				tran=conn.BeginTransaction();


				// All statements run in list order inside one transaction. If any one fails, the
				// whole batch is rolled back and the exception passed on, so either every
				// statement applies or none does.
				for(int i=0;i<arrSQLst.Count ;i++)
				{
					SqlCommand cmd=new SqlCommand(arrSQLst[i].ToString(),conn,tran) ;
					cmd.ExecuteNonQuery() ;
				}
				tran.Commit();
			}
			catch(Exception ex)
			{
				if (tran!=null)
					tran.Rollback() ;
				
                throw ex;
			}
			finally
			{
				if (conn.State ==ConnectionState.Open)
					conn.Close() ;
			}
		}

		/// <summary>
		/// 使用指定的连接执行SELECT语句 
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="conn"></param>
		/// <returns></returns>
		public static DataTable ExecuteQuery(string sql,SqlConnection conn)
		{
			DataTable tbl=null ;
			try
			{
				tbl=SqlHelper.ExecuteDataset(conn, CommandType.Text, sql).Tables[0] ;
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex) ;
			}
			return tbl ;
		}

		public static int UpdateTableField(string tableName,string updateField,Byte[] arr,string condition)
		{
			// The table name is wrapped in brackets, and the field and condition are inserted as
			// text. Only the byte array travels as a VarBinary parameter.
			string sql="update [{0}] set {1}=@ExtendedAttributes where {2}" ;
			sql=string.Format (sql,tableName,updateField,condition) ;
			SqlParameter[] parameters=new SqlParameter[1]  ;
		
			parameters[0]= new SqlParameter("@ExtendedAttributes", SqlDbType.VarBinary); 
			parameters[0].Value =arr ; 
			return SqlHelper.ExecuteNonQuery (ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text, sql,parameters);
		}

		public static IList ExecuteHQuery(Type t)
		{
			string hql="from {0}" ;
			// Queries every persisted instance of the mapped class by its full type name.
			hql=string.Format (hql,t.FullName);
			return ExecuteHQuery (hql);
		}

		public static IList ExecuteHQuery(string hql)
		{
			ISessionFactory factory=DataSource.GetSessionFactory () ;
			ISession session=factory.OpenSession();
			try
			{
				// The session is closed before the caller sees the list, so the returned objects
				// are detached from it.
				IList list=session.Find (hql);
				return list;
			}
			finally
			{
				session.Close ();
			}
		}

		public void Save(object o)
		{
			ISessionFactory factory =DataSource.GetSessionFactory () ; 
			ISession session=factory.OpenSession () ;
			try
			{
				ITransaction tx=session.BeginTransaction ();
				session.Save (o);
				tx.Commit ();
			}
			catch(Exception ex)
			{
				throw ex ;
			}
			finally
			{
				session.Close ();
			}
		}
		
		public static string ExecuteQueryRetCommaSeprate(string sql)
		{
			DataTable tbl=ExecuteQuery (sql);

			StringBuilder sb=new StringBuilder ();
			foreach (DataRow row in tbl.Rows)
			{
				// Each first-column value is quoted with its inner quotes doubled, so rows O'Neil
				// and Bob give 'O''Neil','Bob'.
				sb.Append("'"+row[0].ToString().Replace("'","''")+"',");
			}
			string retStr=sb.ToString();
			retStr=retStr.TrimEnd(',');
			return retStr ;
		}

		public static string splitByComma(string strComma,string columnName)
		{
			// For column x, a single value gives x='a', while "a,b" gives ( x='a' or  x='b' ) once
			// the Substring cuts the trailing "or ". Parts are not trimmed, so "a, b" compares
			// against ' b'.
			string retStr=columnName+"='"+strComma.Replace("'","''")+"'";
			
			if(strComma.Contains(","))
			{
				retStr="";
				string[] arr=strComma.Split(',');

				foreach(string s in arr)
				{
					retStr+=" "+columnName+"='"+s.Replace("'","''")+"' or "; 
				}
				retStr="("+ retStr.Substring(0,retStr.Length-3) +")";                
			}                        

			return retStr; 
		}

        public static string GetConnStr()
        {
            return ConfigurationSettings.AppSettings["DBConStr"];
        }
	}



}
