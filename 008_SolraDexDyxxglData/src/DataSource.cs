/*
 * Static data-access helpers for a SQL Server database, plus code that packages changed rows for
 * upload through an external adapter. An NHibernate session factory is cached in a static field.
 * It is built either on demand from the mapped assembly or ahead of time from explicit credentials
 * via ConfigFactory. The ADO.NET helpers read the "DBConStr" app setting and either open a
 * connection per call or work on a connection, transaction or command the caller supplies. Query
 * helpers fill a DataSet, return its first table or cell, and rethrow failures as
 * ApplicationException with the SQL text prepended. SetPagerData writes paging values into a form
 * context, and obbevikOperation builds table keys and procedure calls for one send.
 */
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;
using System;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Util;

namespace  SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// All members are static, so the factory, the manual flag and systemid are shared by every
	/// caller in the application domain.
	/// </summary>
	public class DataSource
	{
		/// <summary>
		/// Holds the factory set by either GetSessionFactory or ConfigFactory; whichever runs last
		/// replaces the earlier instance.
		/// </summary>
		private static ISessionFactory factory;
		/// <summary>
		/// When true, GetSessionFactory never builds a factory itself, so it returns null until
		/// ConfigFactory has stored one.
		/// </summary>
		private static bool manualConfig = false;
		/// <summary>
		/// Must stay a numeric string because the upload overload passes it through int.Parse.
		/// </summary>
		public static string systemid="2000";//定义本系统的id，干部上传平台时区分子系统
		public DataSource()
		{			
		}

		
		/// <summary>
		/// Builds the factory only when none is cached and ManualConfig is false; every later call
		/// returns the cached instance. If ConfigFactory already ran, its factory is returned even
		/// when ManualConfig is false, because the field is no longer null.
		/// </summary>
		public static ISessionFactory GetSessionFactory()
		{			
            if (factory == null && (!manualConfig))
			{
				Configuration configuration = new Configuration();
				// Loads the mapping resources embedded in the named assembly; the remaining
				// settings come from the application's NHibernate configuration.
				configuration.AddAssembly("SolraDex.Dyxxgl.Data");				
				factory = configuration.BuildSessionFactory();
			}
			return factory;
		}
		
        /// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="paraName">变量名</param>
		/// <param name="para">变量</param>
		/// <param name="ProcedureName">过程名</param>
		public static void ExecProcedure(string paraName,string para,string ProcedureName)
		{
			// Connection() returns an already open connection, which the finally block closes
			// whether or not the call succeeds.
			SqlConnection conn =Connection();
			try
			{
			SqlCommand cmd=new SqlCommand(ProcedureName,conn);
			cmd.CommandType=CommandType.StoredProcedure;
            cmd.CommandTimeout = 1000;
			SqlParameter slp=cmd.Parameters.Add(paraName,SqlDbType.UniqueIdentifier,32);
			// A value that is not a GUID makes the Guid constructor throw before the procedure
			// runs; the finally block still closes the connection.
			slp.Value=new Guid(para);
			cmd.ExecuteNonQuery();
			}
			finally
			{
				conn.Close();
			}
		}
		/// <summary>
		/// Returns null for null or empty SQL; otherwise returns the first result table. parms must
		/// not be null because its Length is read. A statement that yields no result set makes
		/// Tables[0] throw, which surfaces as ApplicationException.
		/// </summary>
		public static  DataTable  ExecuteQuery(string sql,System.Data.CommandType type,SqlParameter[] parms)
		{
			if((sql??"")=="")return null;
			DataTable rs=null;
			
			try
			{
				string constr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
				using (SqlConnection conn=new SqlConnection(constr))
				{
					conn.Open();
					SqlCommand cmd=conn.CreateCommand();
					cmd.CommandType=type;
					cmd.CommandText=sql;
					for(int i=0;i<parms.Length;i++)
					{
						cmd.Parameters.Add(parms[i]);
					}                
	                // The timeout is in seconds, so commands may run for 1000 seconds before
	                // ADO.NET cancels them.
	                cmd.CommandTimeout = 1000;
					SqlDataAdapter da=new SqlDataAdapter(cmd);
					DataSet ds=new DataSet();
					da.Fill(ds);
					rs=ds.Tables[0];
					conn.Close();
				}
			}
			catch(Exception ex)
			{
				// The message is the SQL followed by the original exception's text; the original
				// is not attached as InnerException, so only its string survives.
				throw new ApplicationException(sql+ex);
			}
			return rs;
		}

		/// <summary>
		/// Nothing is caught here, so database exceptions reach the caller unchanged, while the
		/// using block still disposes the connection.
		/// </summary>
		public static void ExecuteNonQuery(string sql,System.Data.CommandType type,SqlParameter[] parms)
		{
			string constr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
			using (SqlConnection conn=new SqlConnection(constr))
			{
				conn.Open();
				SqlCommand cmd=conn.CreateCommand();
				cmd.CommandType=type;
				cmd.CommandText=sql;
	            cmd.CommandTimeout = 1000;
				for(int i=0;i<parms.Length;i++)
				{
					cmd.Parameters.Add(parms[i]);
				}		
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}
        
        

	/// <summary>
	/// Runs on the transaction's own connection, so the caller must have opened it and must commit
	/// or roll back; nothing is closed here.
	/// </summary>
	public static void ExecuteNonQuery(string sql, CommandType type, SqlParameter[] parms, SqlTransaction trans)
		{
			SqlCommand cmd = new SqlCommand();
			cmd.Transaction = trans;
			cmd.CommandType = type;
			cmd.CommandText = sql;
			cmd.Connection = trans.Connection;
            cmd.CommandTimeout = 1000;
			for(int i=0;i<parms.Length;i++)
			{
				cmd.Parameters.Add(parms[i]);
			}
			cmd.ExecuteNonQuery();
		}


		
		/// <summary>
		/// Replaces the cached factory with one built from explicit server, user, password and
		/// database values instead of the configuration file. Setting ManualConfig to true before
		/// the first GetSessionFactory call keeps that method from building its own factory first.
		/// </summary>
		public static void  ConfigFactory(string server, string user, string pwd, string db)
		{				
			
			Configuration configuration = new Configuration();
			configuration = configuration.SetProperty("hibernate.show_sql", "false");
			configuration = configuration.SetProperty("hibernate.connection.provider", 
				"NHibernate.Connection.DriverConnectionProvider");
			configuration = configuration.SetProperty("hibernate.dialect", 
				"NHibernate.Dialect.MsSql2000Dialect");
			configuration = configuration.SetProperty("hibernate.connection.driver_class", 
				"NHibernate.Driver.SqlClientDriver");
			// The four values are placed into the connection string exactly as given, in the order
			// user, password, database, server.
			configuration = configuration.SetProperty("hibernate.connection.connection_string", string.Format(
				"Persist Security Info=False;User ID={0};password={1};database={2};server={3}",
				user, pwd, db, server));
			configuration = configuration.AddAssembly("SolraDex.Dyxxgl.Data");
			factory = configuration.BuildSessionFactory();
										
		}

		public static bool ManualConfig
		{get{return manualConfig;}
		set{manualConfig=value;}}
		
		
		/// <summary>
		/// The caller owns the returned open connection and must close it, as ExecProcedure does in
		/// its finally block.
		/// </summary>
		public static SqlConnection Connection()
		{
			SqlConnection conn=new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
			conn.Open();
			return conn;
		}
		
		/// <summary>
		/// CommandType is left at its default of Text, so sql must be a plain statement batch.
		/// </summary>
		public static void ExecuteNonQuery(string sql)
		{
			using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]))
			{
				conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText=sql;
	            cmd.CommandTimeout = 1000;
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}
        /// <summary>
        /// 上传生成EXCEL XML文件设置命令不要超时
        /// </summary>
        /// <param name="sql"></param>
        public static void ExecuteNonQueryNoTimeOut(string sql)
        {
            using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]))
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // A timeout of 0 means ADO.NET waits indefinitely, unlike the 1000-second limit
                // used by the other helpers.
                cmd.CommandTimeout = 0;
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }
        /// <summary>
        /// Reuses the caller's command, keeping its connection, transaction and parameters; only
        /// the text and the timeout are overwritten.
        /// </summary>
        public static void ExecuteNonQuery(string sql, SqlCommand cmd)
		{			
			cmd.CommandText=sql;
            cmd.CommandTimeout = 1000;
			cmd.ExecuteNonQuery();			
		}
		
        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows or the SQL is
        /// empty. A database NULL comes back as DBNull, not null. If the command's connection is
        /// closed, the adapter opens it and closes it again during Fill.
        /// </summary>
        public static object ExecuteScalar(string sql, SqlCommand cmd)
		{
			object ret = null;
			if((sql??"")=="")return null;
			DataTable rs=null;
			
			try
			{				
				cmd.CommandText = sql;
                cmd.CommandTimeout = 1000;
				SqlDataAdapter da=new SqlDataAdapter(cmd);
				DataSet ds=new DataSet();
				da.Fill(ds);
				rs=ds.Tables[0];				
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);
			}
			// rs is never null here, because every failure in the try block was rethrown.
			if (rs.Rows.Count > 0)
			{	
				ret = rs.Rows[0][0];
				return ret;
			}
			else
				return null;
		}

        /// <summary>
		/// 执行SQL语句
		/// </summary>
		/// <param name="sql"></param>
		public static void ExecuteNonQueryInner(string sql)
		{			
			using (SqlConnection conn=new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]))
			{
				conn.Open();
				SqlCommand cmd=conn.CreateCommand();
	            cmd.CommandTimeout = 1000;
				cmd.CommandText=sql;
				cmd.ExecuteNonQuery();			
				conn.Close();
			}
		}

		/// <summary>
		/// 执行SQL语句列表
		/// </summary>
		/// <param name="arrSQLst">sql列表</param>
		public static void ExecuteNonQueryLst(ref System.Collections.ArrayList arrSQLst)
		{			
			// Joins all statements into one batch and runs it as a single command in one
			// transaction. For example ["A","B"] becomes "A;\nB;\n". No timeout is set, so the
			// ADO.NET default of 30 seconds applies.
			SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);			
			SqlTransaction objTransaction = null;	
			string sql = string.Empty;
			try
			{
				objConnection.Open();				
				objTransaction = objConnection.BeginTransaction();		

				// An empty list leaves the command text empty, which makes ExecuteNonQuery throw,
				// so the transaction is rolled back.
				for(int i= 0; i < arrSQLst.Count; i ++)
				{
					sql = sql +  arrSQLst[i] + ";\n";
				}	
				SqlCommand objCommand = new SqlCommand(sql, objConnection, objTransaction);
				objCommand.ExecuteNonQuery();
				objTransaction.Commit();
			}
			catch(Exception e)
			{
				// The transaction is still null if Open failed, so a rollback is attempted only
				// after BeginTransaction succeeded.
				if(objTransaction != null)
				{
					objTransaction.Rollback();
				}
				throw(e);
			}
			finally
			{
				// Closes the connection on both success and failure, after the commit or rollback.
				if (objConnection.State == System.Data.ConnectionState.Open) objConnection.Close();
			}			
		}

		/// <summary>
		/// 执行SQL语句列表
		/// </summary>
		/// <param name="arrSQLst">sql列表</param>
		public static void ExecuteNonQueryLst(ref System.Collections.ArrayList arrSQLst, System.Data.SqlClient.SqlConnection objConnection, SqlTransaction objTransaction)
		{			
			SqlCommand objCommand;		
			for (int i = 0; i < arrSQLst.Count; i ++)
			{				
				objCommand = new SqlCommand(arrSQLst[i].ToString(), objConnection, objTransaction);
                objCommand.CommandTimeout = 1000;
                objCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 执行SQL语句
		/// </summary>
		public static DataTable ExecuteQuery(string sql)
		{			
			// Same as the parameterised overload, but the text runs as CommandType.Text with no
			// parameters.
			if((sql??"")=="")return null;
			DataTable rs=null;
			string constr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
			try
			{				
				using (SqlConnection conn=new SqlConnection(constr))
				{
				
					conn.Open();	
					SqlCommand cmd=conn.CreateCommand();
					cmd.CommandText=sql;
	                cmd.CommandTimeout = 1000;
					SqlDataAdapter da=new SqlDataAdapter(cmd);
					DataSet ds=new DataSet();
					da.Fill(ds);
					rs=ds.Tables[0];
					conn.Close();
				}
			}
			catch(Exception ex)
			{				
				throw new ApplicationException(sql+ex);
			}
			return rs;		
		}


		/// <summary>
		/// 执行SQL语句
		/// </summary>
		public static DataTable ExecuteQuery(string sql, SqlConnection conn)
		{			
			// Opens the supplied connection itself, so it must be closed when passed in; on
			// success it is closed again before returning.
			DataTable rs=null;			
			if((sql??"")=="")return null;
			try
			{
				
				conn.Open();	
				SqlCommand cmd=conn.CreateCommand();
				cmd.CommandText=sql;
                cmd.CommandTimeout = 1000;
				SqlDataAdapter da=new SqlDataAdapter(cmd);
				DataSet ds=new DataSet();
				da.Fill(ds);
				rs=ds.Tables[0];
				conn.Close();
				
			}
			catch(Exception ex)
			{				
				throw new ApplicationException(sql+ex);
			}
			return rs;		
		}


		/// <summary>
		/// 执行SQL语句
		/// </summary>
		public static DataTable ExecuteQuery(string sql, SqlTransaction trans)
		{			
			// Unlike the other query overloads, empty SQL is not rejected, and a statement that
			// returns no result set yields null instead of an exception.
			DataTable rs=null;		
			try
			{				
                SqlDataAdapter da = new SqlDataAdapter();
				SqlCommand cmd = new SqlCommand();
				cmd.Transaction = trans;
                
				cmd.CommandText = sql;
                cmd.Connection = trans.Connection;
                cmd.CommandTimeout = 1000;
				da.SelectCommand = cmd;
                
				DataSet ds = new DataSet();
				da.Fill(ds);
				if (ds.Tables.Count > 0)
				{
					rs = ds.Tables[0];
				}
			}
			catch(Exception ex)
			{				
				throw new ApplicationException(sql+ex);
			}
			return rs;		
		}

		/// <summary>
		/// 执行查询操作返回当前查询结果第一条记录第一个结果
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public static object ExecuteScalar(string sql)
		{
			// Returns null for empty SQL or an empty result. A NULL cell comes back as DBNull.
			object ret = null;	
			if((sql??"")=="")return null;
			DataTable rs=null;
			String constr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
			try
			{				
				using (SqlConnection conn=new SqlConnection(constr))
				{
					conn.Open();
					SqlCommand cmd=conn.CreateCommand();
					cmd.CommandText=sql;
	                cmd.CommandTimeout = 1000;
					SqlDataAdapter da=new SqlDataAdapter(cmd);
					DataSet ds=new DataSet();
					da.Fill(ds);
					rs=ds.Tables[0];
					conn.Close();
				}
			}
			catch(Exception ex)
			{				
				throw new ApplicationException(sql+ex);
			}
			if (rs.Rows.Count > 0)
			{	
				ret = rs.Rows[0][0];
				return ret;
			}
			else
				return null;
		}

        /// <summary>
        /// 执行查询操作返回当前查询结果第一条记录第一个结果，为空时返回""
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static object ExecuteScalar2(string sql)
        {
            object ret = null;
            if ((sql ?? "") == "") return null;
            DataTable rs = null;
            String constr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
            try
            {
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    conn.Open();
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.CommandTimeout = 1000;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    rs = ds.Tables[0];
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }

            if (rs.Rows.Count > 0)
                ret = rs.Rows[0][0];
            else
                ret = "";
            return ret;
        }

		/// <summary>
		/// 新分页语句相对的设置页码页面功能
		/// </summary>
		/// <param name="form"></param>
		/// <param name="total"></param>
		public static void SetPagerData(SolraDex.ezWeb.Action.ActionForm form,int total,int pagesize,int pageno)
		{
			int pageCount = 1;
			// Rounds the page count up. With total 45 and pagesize 10, 45 % 10 is 5, so pageCount
			// is 4 + 1 = 5. For pageno 2 that gives currentPageno 3, prePageno 1, nextPageno 3 and
			// pageLast 4. A total at or below pagesize, including 0, gives one page.
			if(total>pagesize) pageCount=total%pagesize==0?total/pagesize:total/pagesize+1;			
			form.Ctx.Put("currentPageno",pageno+1);
			if(pageno>0)form.Ctx.Put("prePageno",pageno-1);
			if(pageno<pageCount-1) form.Ctx.Put("nextPageno",pageno+1);
			form.Ctx.Put("pageCount",pageCount);	
			form.Ctx.Put("pageLast",pageCount-1);//最后一页
			form.Ctx.Put("pageno",pageno);
		}

        /// <summary>
        /// 返回逗号分割的SQL语句
        /// (例:'0001,0002' -> (xx='0001' to xx='0002') 
        /// </summary>
        /// <param name="strComma">0001(或者)0001,0002字符串</param>
        /// <param name="columnName">列名称</param>
        /// <returns></returns>
        public static string splitByComma(string strComma, string columnName)
        {
            // Single quotes in each value are doubled, while columnName is inserted as given. A
            // single value gives xx='0001' with no parentheses.
            string stritems = columnName + "='" + strComma.Replace("'", "''") + "'";

            if (strComma.Contains(","))
            {
                stritems = "";
                string[] items = strComma.Split(',');
                foreach (string si in items)
                {
                    stritems += columnName + "='" + si.Replace("'", "''") + "' or ";
                }
                // Cutting the last three characters removes "or " but keeps the space before it.
                // So "0001,0002" on column xx becomes (xx='0001' or xx='0002' ).
                stritems = "(" + stritems.Substring(0, stritems.Length - 3) + ")";
            }

            return stritems;
        }
        public static string GetNearestParent(string dmcod,string tblcod)
        {
            // The table name is bracket-quoted with any ] doubled, and the code is passed as a
            // parameter. Only rows whose dmparentlev is 0 or 1 are considered.
            string sql = "select dmparentcod from [" + (tblcod ?? "").Replace("]", "]]") + "] where dmcod = @dmcod and (dmparentlev =1 or dmparentlev = 0)";           
            string parentid="";
            try
            {
                DataTable dt = ExecuteQuery(sql, CommandType.Text, new SqlParameter[] { new SqlParameter("@dmcod", dmcod ?? "") });
                // Takes the first matching row; with no match the result is "".
                if (dt.Rows.Count > 0)
                {                    
                    parentid = dt.Rows[0]["dmparentcod"].ToString();                    
                }
                return parentid;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.ToString());
            }                   
        }

        /// <summary>
        /// 干部信息上传干部数据平台
        /// </summary>
        /// <param name="rationTables">关联表</param>
        /// <param name="mainid">主表ID</param>
        /// <param name="operationType">操作类型（新增，修改，删除）字符串方式：0,1,2</param>
        public static bool obbevikOperation(string rationTables, string mainid,string operationType)
        {
            // Enum.Parse accepts either a member name or its numeric value as a string, and throws
            // for anything else.
            SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes eOperationType = (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)Enum.Parse(typeof(SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes), operationType);


            //Session中存储地址的标识
            string fromid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();                                   

            // The sender is built from the session's NODE_ID with the literal 2000 rather than the
            // systemid field, and one table entry is sent. If NODE_ID is missing from the session,
            // ToString throws before anything is sent.
            SolraDex.DXA.Adapter.JalviRex.SendParaObj messageid= new SolraDex.DXA.Adapter.JalviRex.SendParaObj(fromid, "", int.Parse("2000"));

			//主表处理
			messageid.Addtable(new SolraDex.DXA.Adapter.JalviRex.tableSendObj(mainid, rationTables, eOperationType));

            messageid.SendSingleBag();
            return true;
        }

        /// <summary>
        /// 将干部数据上传到
        /// </summary>
        public static bool obbevikOperation(string rationTables, string mainId, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes operationType, string fromNodeid, string aimNodeid, bool flagFiler)
        {
            // Does nothing but return true unless the s_constant row named iszis holds "1". If
            // that row is missing, Rows[0] throws and the error is wrapped below.
            try
            {
                string sql_iszis = "select cvalue from s_constant where cname='iszis'";
                DataTable dt_iszis = DataSource.ExecuteQuery(sql_iszis);//是否上传干部信息平台?1:0
                if (dt_iszis.Rows[0].ItemArray[0].ToString() == "1")
                {
                    DataTable dt; 
                    // arryTbl, arryMainid and eOperationType are parallel arrays: index i
                    // describes the same table in each.
                    string[] arryTbl = rationTables.Split(',');//要同步的数据表
                    string[] arryMainid = new string[arryTbl.Length];//对应数据行ID主键的值
                    // The ten extra slots hold the procedure calls appended after the per-table
                    // entries; the d01 case uses the first two.
                    string[] arySysAttr = new string[arryTbl.Length + 10];//数据库存储过程
                    string sql_syn = "";//存储过程名
                    for (int i = 0; i < arryTbl.Length; i++)
                    {
                        //指要同步的数据库表
                        if (arryTbl[i] != "d01_b01_r" && arryTbl[i] != "bjja16" && arryTbl[i] != "a37" && arryTbl[i] != "a06" && arryTbl[i] != "zb02_hiber" && arryTbl[i] != "partymana_hiber")
                        {
                            // Tables not handled specially below are keyed directly by mainId.
                            arryMainid[i] = mainId;
                        }
                        else if (arryTbl[i] == "d01_b01_r")//干部任职信息
                        {
                            if (System.Web.HttpContext.Current.Session["strUnitIDs"] != null)
                            {
                                // Each unit id from the session, split on '￡', becomes
                                // "mainId=unit", and the pairs are joined by commas. mainId M with
                                // units U1 and U2 gives "M=U1,M=U2" once Remove drops the trailing
                                // comma.
                                string[] sUnitIDS = System.Web.HttpContext.Current.Session["strUnitIDs"].ToString().Split('￡');
                                for (int j = 0; j < sUnitIDS.Length; j++)
                                {
                                    arryMainid[i] += mainId + "=" + sUnitIDS[j] + ",";
                                }
                                arryMainid[i] = arryMainid[i].Remove(arryMainid[i].Length - 1);
                            }
                            else
                            {
                                arryMainid[i] = "";
                            }
                        }
                        else if (arryTbl[i] == "bjja16")//登记信访内容
                        {
                            // The 'Ж'-separated ids are rejoined with commas, so "A" and "B"
                            // become "A,B".
                            string[] mainids = mainId.Split('Ж');
                            for (int grsb_i = 0; grsb_i < mainids.Length; grsb_i++)
                            {
                                arryMainid[i] += mainids[grsb_i] + ",";
                            }
                            arryMainid[i] = arryMainid[i].Remove(arryMainid[i].Length - 1);
                        }
                        else if (arryTbl[i] == "a37")//专长通过a0000查询myid
                        {
                            // Looks up the record id of the row flagged with a3799=1 for this
                            // person; an empty key means no procedure is queued for this table.
                            dt = ExecuteQuery("select recordid from a37 where a3799=1 and a00=@a00", CommandType.Text, new SqlParameter[] { new SqlParameter("@a00", mainId ?? "") });
                            if (dt.Rows.Count > 0)
                            {
                                arryMainid[i] = dt.Rows[0].ItemArray[0].ToString();
                            }
                            else
                            {
                                arryMainid[i] = "";
                            }
                        }
                        else if (arryTbl[i] == "a06")//出国留学a0000查询myid
                        {
                            dt = ExecuteQuery("select recordid from a06 where a0699=1 and a00=@a00", CommandType.Text, new SqlParameter[] { new SqlParameter("@a00", mainId ?? "") });
                            if (dt.Rows.Count > 0)
                            {
                                arryMainid[i] = dt.Rows[0].ItemArray[0].ToString();
                            }
                            else
                            {
                                arryMainid[i] = "";
                            }
                        }
                        else if (arryTbl[i] == "zb02_hiber" || arryTbl[i] == "partymana_hiber")
                        {
                            // The key pairs mainId with its nearest parent code. When
                            // GetNearestParent finds no row, this gives "M=".
                            arryMainid[i] = mainId + "=" + GetNearestParent(mainId, arryTbl[i]);
                        }
                        sql_syn = SolraDex.Dyxxgl.Data.Common.SynExecute.getSynName(arryTbl[i]);//存储过程名
                        // A procedure call is queued only when a procedure name is found, the
                        // operation is not Delete, and the table has a non-empty key; otherwise
                        // the slot holds "".
                        if (sql_syn != "" && operationType != SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Delete && arryMainid[i] != "")
                        {
                            if (arryTbl[i] == "bjja16")
                            {
                                // For bjja16 the argument is aimNodeid without its first
                                // character, so "X123" gives '123'; other tables pass mainId.
                                // Quotes are doubled in both cases.
                                arySysAttr[i] = sql_syn + " '" + aimNodeid.Substring(1).Replace("'", "''") + "'";
                            }
                            else
                            {
                                arySysAttr[i] = sql_syn + " '" + (mainId ?? "").Replace("'", "''") + "'";
                            }
                        }
                        else
                        {
                            arySysAttr[i] = "";
                        }
                    }

                    if (rationTables.Substring(0, 3) == "b01")
                    {
                        
                    }
                    // Substring(0, 3) requires rationTables to have at least three characters,
                    // otherwise it throws and the error is wrapped below. For d01 tables the
                    // level-code sync is always queued, and a Delete also queues the organisation
                    // delete right after it.
                    if (rationTables.Substring(0, 3) == "d01")
                    {
                        arySysAttr[arryTbl.Length] = "dbo.SYNCHANGEDMLEVCOD '" + (mainId ?? "").Replace("'", "''") + "','D'";
                        if (operationType == SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Delete)
                        {
                            arySysAttr[arryTbl.Length + 1] = "dbo.Dyxxgl_DeleteOrg '" + (mainId ?? "").Replace("'", "''") + "'";
                        }
                    }
                    // These adapter settings are static and shared, so every call overwrites the
                    // connection, the log path and the photo path before sending.
                    SolraDex.DXA.Adapter.JalviRex.AppVariable.conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);

                    SolraDex.DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";

                    SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";

                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] eOperationType = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[arryTbl.Length];

                    // Every branch assigns operationType, so all entries end up equal to it.
                    for (int i = 0; i < eOperationType.Length; i++)
                    {
                        if (operationType == SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update)
                        {
                            if (arryTbl[i].IndexOf("_hiber") != -1 || arryTbl[i].IndexOf("_r") != -1)
                            {
                                //干部工作简历、附件数据进行更新操作
                                eOperationType[i] = operationType;
                            }
                            else
                            {
                                eOperationType[i] = operationType;
                            }
                        }
                        else
                        {
                            eOperationType[i] = operationType;
                        }
                    }

                    // systemid is parsed here, so a non-numeric value fails before anything is
                    // sent.
                    SolraDex.DXA.Adapter.JalviRex.SendParaObj messageid = new SolraDex.DXA.Adapter.JalviRex.SendParaObj(fromNodeid, "", int.Parse(systemid));

                    //主表处理
                    for (int i = 0; i < arryMainid.Length; i++)
                        messageid.Addtable(new SolraDex.DXA.Adapter.JalviRex.tableSendObj(arryMainid[i].ToString(), rationTables.Split(',')[i].ToString(), eOperationType[i]));

                    // Every slot is passed on in order, including "" entries and unused trailing
                    // slots left null.
                    for (int i = 0; i < arySysAttr.Length; i++)
                    {
                        messageid.AddProcedure(arySysAttr[i]);
                    }
                    messageid.FilerFlag = flagFiler;
                    messageid.SendSingleBag();
                }
                return true;
            }
            catch (Exception e)
            {
                // Any failure is rethrown as ApplicationException carrying the full text of the
                // original exception.
                throw new ApplicationException(e.ToString());
            }

        }
	}
}
