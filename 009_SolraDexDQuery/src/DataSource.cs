/*
 * Database access for the module. A static NHibernate session factory is either built on first use
 * or replaced through ConfigFactory. Plain ADO.NET helpers run raw SQL against the DBConStr app
 * setting. Two further helpers write pager values into the template context and build OR filters
 * from comma lists.
 */
using System;
using System.Configuration;
using System.Data;
using NHibernate;
using NHibernate.Cfg;
using Configuration = NHibernate.Cfg.Configuration;
using NHibernate.Criterion;
using System.Data.SqlClient;
using SolraDex.ezWeb.Action;

namespace SolraDex.DQuery
{
	public class DataSource
	{
		private static ISessionFactory factory;
		public DataSource()
		{
		}
		public static ISessionFactory GetSessionFactory()
		{
			// If ManualConfig is on and ConfigFactory has not run yet, this returns null rather
			// than building the default factory.
			if (factory == null && ! manualConfig ) 
			{
				Configuration cfg = new Configuration ();
				cfg.AddAssembly("SolraDex.ZALDETOR.Data");
				factory = cfg.BuildSessionFactory ();
			}
			return factory;
		}
		/// <summary>
		/// Builds a SQL Server factory from the four arguments and replaces whatever factory is
		/// already held.
		/// </summary>
		public static void ConfigFactory(string server,string user,string pwd,string db)
		{
			Configuration cfg = new Configuration ()
				.SetProperty(@"hibernate.show_sql", @"false")
				.SetProperty(@"hibernate.connection.provider", @"NHibernate.Connection.DriverConnectionProvider")
				.SetProperty(@"hibernate.dialect", @"NHibernate.Dialect.MsSql2000Dialect")
				.SetProperty(@"hibernate.connection.driver_class", @"NHibernate.Driver.SqlClientDriver")
				.SetProperty(@"hibernate.connection.connection_string", String.Format(@"Persist Security Info=False;User ID={0};password={1};database={2};server={3}",user,pwd,db,server))
				.AddAssembly("SolraDex.ZALDETOR.Data");
			factory = cfg.BuildSessionFactory ();
		}
		private static bool manualConfig=false;
		public static bool ManualConfig
		{
			get{ return manualConfig;}
			set { manualConfig=value; }
		}
		public static void ExecuteNonQuery(String sql)
		{
			// Opens a new connection on every call. Unlike ExecuteQuery, errors propagate
			// unwrapped.
			using (SqlConnection connection=new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]))
			{
				connection.Open();
				SqlCommand cm=connection.CreateCommand();
				cm.CommandText=sql;
				cm.CommandTimeout=1000;
				cm.ExecuteNonQuery();
				connection.Close();
			}
		}
		public static DataTable ExecuteQuery(string sql)
		{
			// Null or empty SQL returns null without opening a connection.
			if ((sql??"")=="") 
				return null;
				
			DataTable dt=null;
			string DB_URI = ConfigurationManager.AppSettings["DBConStr"];
            
			try
			{
				using (SqlConnection connection=new SqlConnection(DB_URI))
				{
					connection.Open();
					SqlCommand cm=connection.CreateCommand();
					cm.CommandText=sql;
					cm.CommandTimeout=1000;
					SqlDataAdapter da=new SqlDataAdapter(cm);
					DataSet ds=new DataSet();
					da.Fill(ds);
					// Only the first result set is kept.
					dt=ds.Tables[0];
					connection.Close();
				}
			}
			catch(Exception e)
			{
				// The failing SQL is prefixed to the exception text.
				throw new ApplicationException(sql+e);
			}
			return dt;
		}
		public static object ExecuteScalar(string sql)
		{
			object value = null;
			if ((sql??"")=="") 
				return null;
			DataTable dt=null;
			string DB_URI = ConfigurationManager.AppSettings["DBConStr"];
            
			try
			{
				using (SqlConnection connection=new SqlConnection(DB_URI))
				{
					connection.Open();
					SqlCommand cm=connection.CreateCommand();
					cm.CommandText=sql;
					cm.CommandTimeout=1000;
					SqlDataAdapter da=new SqlDataAdapter(cm);
					DataSet ds=new DataSet();
					da.Fill(ds);
					dt=ds.Tables[0];
					connection.Close();
				}

			}
			catch(Exception e)
			{
				throw new ApplicationException(sql+e);
			}
			// Yields the first column of the first row, or null when the query returns no rows.
			if (dt.Rows.Count > 0)
				value = dt.Rows[0][0];
			return value;

		}
		/// <summary>
		/// Example: total 25 and pagesize 10 give 3 pages. With pageno 0 (zero-based), the context
		/// gets currentPageno 1, nextPageno 1 and pageLast 2, and no prePageno. When total is at
		/// most pagesize, including zero, there is one page.
		/// </summary>
		public static void SetPagerData(ActionForm form,int total,int pagesize,int pageno)
		{
			//根据总数量，每页数量设置总共分几页
			int pageCount=1;
			if(total>pagesize)
				pageCount=((total%pagesize==0)?(total/pagesize):(total/pagesize+1));
			//在页面模板环境中放入当前页
			form.Ctx.Put("currentPageno",pageno+1);
			if(pageno>0)
				form.Ctx.Put("prePageno",pageno-1);
			//如果当前不是最后一页
			if(pageno<pageCount-1)
				form.Ctx.Put("nextPageno",pageno+1);
			form.Ctx.Put("pageCount",pageCount);
			form.Ctx.Put("pageLast",pageCount-1);
			form.Ctx.Put("pageno",pageno);

		}

		/// <summary>
		/// 分割一个以逗号分割的字符串
		/// </summary>
		/// <param name="strComma"></param>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public static string splitByComma(string strComma, string columnName)
		{
			// Example: "a,b" with column code gives "(code='a' or code='b' )". Dropping the last
			// three characters removes the trailing "or ". Input without a comma gives code='a'
			// with no brackets.
			string strTemp = columnName + "='" + strComma + "'";
			if (strComma.Contains(","))
			{
				strTemp = "";
				string[] strCodes = strComma.Split(',');
				foreach (string strCode in strCodes)
				{
					strTemp += columnName + "='" + strCode + "' or ";
				}
				strTemp = "(" + strTemp.Substring(0, strTemp.Length - 3) + ")";
			}
			return strTemp;
		}
	}
} 
