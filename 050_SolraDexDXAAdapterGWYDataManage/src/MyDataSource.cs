/*
 * Database helpers in two styles. MyDataSource runs SQL text against a connection string it holds,
 * or against a connection or command passed in by the caller. DataSource's static methods take a
 * connection either from ConnnectionControl or from the caller. Most methods open the connection
 * only for the call and close it in finally, and errors are rethrown with the SQL text attached.
 * The ExecuteNonQueryLst overloads run a list of items in one transaction; the overload taking a
 * WriteLog also writes SaveGBJDFJ and ImageFld contents through sp_executesql with typed
 * parameters and retries failed items.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DXA.Adapter.Common;

namespace SolraDex.DXA.Adapter.GWYDataManage
{
	/// <summary>
	/// Summary description for MyDataSource.
	/// </summary>
	public class MyDataSource
	{
		/// <summary>
		/// Connection string used by the members that take no connection; it must be set through
		/// sqlConnection before they are called.
		/// </summary>
		private string m_sqlConnection;
		public MyDataSource()
		{

		}

		public string sqlConnection
		{
			get
			{
				return m_sqlConnection; 
			}
			set
			{
				m_sqlConnection = value;
			}
		}

		/// <summary>
		/// Opens a fresh connection for this one statement and always closes it, returning the row
		/// count the server reports.
		/// </summary>
		public int ExecuteNonQuery( string sql )
		{
			SqlConnection conn = new SqlConnection( sqlConnection );
			try
			{
				conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = sql;
				// A timeout of 0 lets the command run without a time limit.
				cmd.CommandTimeout = 0;
				int i = cmd.ExecuteNonQuery();
				return i;
			}
			finally
			{
				conn.Close();
			}
		}

		public System.Data.DataTable ExecuteQuery( string sql )
		{
			DataTable tb = null;
			try
			{
				// Only the first table of the returned DataSet is kept. On failure the exception
				// is rethrown with the SQL text placed before the original exception's full text.
				tb = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text, sql).Tables[0];
			}
			catch  (Exception exp)
			{
				throw new ApplicationException(sql + exp);
			}
			return tb;
		}

		public object ExecuteScalar( string sql )
		{
			object  i = null;
			try
			{
				i = SqlHelper.ExecuteScalar(sqlConnection, CommandType.Text, sql);
			}
			catch  (Exception exp)
			{
				throw new ApplicationException(sql + exp);
			}
			return i;
		}

		/// <summary>
		/// Uses the caller's command with the connection and transaction it already carries;
		/// opening and closing them stays with the caller.
		/// </summary>
		public int ExecuteNonQuery( string sql, SqlCommand cmd )
		{
			cmd.CommandText = sql;
			return cmd.ExecuteNonQuery();
		}

		public System.Data.DataTable ExecuteQuery( string sql, SqlConnection conn )
		{
			DataTable tb = null;
			try
			{
				tb = SqlHelper.ExecuteDataset(conn, CommandType.Text, sql).Tables[0];
			}
			catch  (Exception exp)
			{
				throw new ApplicationException(sql + exp);
			}

			return tb;
		}

	}

	public class DataSource
	{
		public DataSource()
		{
		}

		/// <summary>
		/// Returns an open connection, and the caller must close it.
		/// </summary>
		public static SqlConnection Connection()
		{
			ConnnectionControl objConnectionControl = new ConnnectionControl();
			SqlConnection conn = objConnectionControl.Conn;
            if (conn.State != ConnectionState.Open) conn.Open();
			return conn;
		}

		public static void ExecuteNonQuery( string sql )
		{
			ConnnectionControl ncc = new ConnnectionControl();
			SqlConnection conn = ncc.Conn;
			try
			{
                if (conn.State != ConnectionState.Open) conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
				conn.Close();
			}
			catch(Exception exp)
			{
				throw(new Exception(exp.Message.ToString() + "SQL:" + sql)); 
			}
			finally
			{
				conn.Close();
			}
		}

		/// <summary>
		/// Closes an already open connection so every call starts from a fresh Open. Fills one
		/// DataTable per result set and always leaves the connection closed, even on error. For
		/// example, the five-SELECT batch built in MsgManage yields five tables.
		/// </summary>
		public static DataSet ExecuteDataSet(SqlConnection conn, string sql)
		{
			if (conn.State == ConnectionState.Open){conn.Close();}
			string strxml = "";
			try
			{
                if (conn.State != ConnectionState.Open) conn.Open();
				SqlDataAdapter da = new SqlDataAdapter(sql, conn);
				DataSet ds = new DataSet();
				da.Fill(ds);
				conn.Close();
				return ds;
			}
			catch(Exception exp)
			{
				throw(new Exception(exp.Message.ToString() + "SQL:" + sql)); 

			}
			finally
			{
				conn.Close();
			}
		}

		public static DataTable ExecuteDataTable(SqlConnection conn, string sql)
		{
			if (conn.State == ConnectionState.Open){conn.Close();}
			string strxml = "";
			try
			{
				if (conn.State != ConnectionState.Open) conn.Open();
				SqlDataAdapter da = new SqlDataAdapter(sql, conn);
				DataSet ds = new DataSet();
				da.Fill(ds);
				// The data read is also serialized with its schema, so a failure after this point
				// carries that XML in the error message. For example, a statement with no result
				// set makes Tables[0] throw after strxml is filled.
				System.IO.TextWriter tmpStreamWriter = new System.IO.StringWriter();
				ds.WriteXml(tmpStreamWriter, XmlWriteMode.WriteSchema);
				strxml = tmpStreamWriter.ToString();
				conn.Close();
				return ds.Tables[0];
			}
			catch(Exception exp)
			{
				throw(new Exception("sql:" + sql + ",err:" + exp.Message.ToString() + strxml)); 

			}
			finally
			{
				conn.Close();
			}
		}

		/// <summary>
		/// Returns the first column of the first row as a string. A null result (no rows) gives "",
		/// and a DBNull value also gives "" because DBNull converts to an empty string.
		/// </summary>
		public static string ExecuteScalar( string sql )
		{
			ConnnectionControl ncc = new ConnnectionControl();
			SqlConnection conn = ncc.Conn;
			if (conn.State == ConnectionState.Open){conn.Close();}
			try
			{
                if (conn.State != ConnectionState.Open) conn.Open();
				SqlCommand dcmd = new SqlCommand( sql, conn );
				string value = "";
				object obj=dcmd.ExecuteScalar();
				if ( obj == null)
					value = "";
				else
					value = obj.ToString();
				conn.Close();
				return value;
			}
			catch(Exception exp)
			{
				throw(new Exception(exp.Message.ToString() + "Sql:" + sql + conn.ConnectionString)); 
			}
			finally
			{
				conn.Close();
			}
		}

		public static System.Data.DataTable ExecuteQuery( string sql )
		{
			ConnnectionControl ncc = new ConnnectionControl();
			SqlConnection conn = ncc.Conn;
			// Captured before the forced close so the error message shows the state in which
			// ConnnectionControl handed the connection over.
			string strconnState = conn.State.ToString();
			if (conn.State == ConnectionState.Open){conn.Close();}
			string strxml = "";
			try
			{
                if (conn.State != ConnectionState.Open) conn.Open();
				SqlDataAdapter da = new SqlDataAdapter(sql, conn);
				DataSet ds = new DataSet();
				da.Fill(ds);
				conn.Close();
				return ds.Tables[0];
			}
			catch(Exception exp)
			{
				throw(new Exception(exp.Message.ToString() + "SQL:" + sql + "connstate:" + strconnState)); 

			}
			finally
			{
				conn.Close();
			}
		}

		#region 单个
		/// <summary>
		/// The caller's command must already hold an open connection and any transaction; only its
		/// command text is replaced.
		/// </summary>
		public static void ExecuteNonQuery( string sql, SqlCommand cmd )
		{
			
			try
			{
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
			catch(Exception exp)
			{
				throw(new Exception(exp.Message.ToString() + "SQL:" + sql)); 
			}
		}
        
		#endregion
		
		#region 多个

		/// <summary>
		/// Either every item commits, or on the first failure the transaction is rolled back and
		/// the exception rethrown. Items are run through ToString, so the list may hold any object
		/// whose text is SQL.
		/// </summary>
		public static void ExecuteNonQueryLst( ref System.Collections.ArrayList arrSQLst )
		{
			ConnnectionControl ncc = new ConnnectionControl();
			SqlConnection conn = ncc.Conn;
			
			SqlTransaction sqlTran = null;			
			try
			{
                if (conn.State != ConnectionState.Open) conn.Open();
				sqlTran = conn.BeginTransaction();
				for(int iIndex = 0; iIndex < arrSQLst.Count; iIndex++)
				{
					SqlCommand cmd = new SqlCommand(arrSQLst[iIndex].ToString(), conn, sqlTran);
					cmd.ExecuteNonQuery();
				}
				sqlTran.Commit();
			}
			catch (Exception exp)
			{
				if (sqlTran != null)
				{
					sqlTran.Rollback();
				}
				throw exp;
			}
			finally
			{
				if (conn.State == ConnectionState.Open) conn.Close();
			}
		}

		/// <summary>
		/// Opens the caller's connection if needed and always closes it on exit. Items are matched
		/// by exact type, so a subclass of SaveGBJDFJ or ImageFld falls to the plain-SQL branch.
		/// </summary>
		public static void ExecuteNonQueryLst( ref System.Collections.ArrayList arrSQLst, WriteLog  log, SqlConnection conn )
		{
            if (conn.State != ConnectionState.Open) conn.Open();
			SqlTransaction sqlTran = null;
		    try 
		    {
				sqlTran = conn.BeginTransaction();

				// One retry budget is shared by all items, and a failing item reruns within the
				// same transaction. Only a plain-SQL success restores it to 3. Trace: a statement
				// that always fails runs at counts 3, 2, 1 and 0 and throws on the fourth failure.
				int retryCount = 3;
		        for (int iIndex = 0; iIndex < arrSQLst.Count; iIndex++) 
		        {
					try
					{
						if (arrSQLst[iIndex].GetType() == typeof(SaveGBJDFJ))
						{
							SaveGBJDFJ ImgFl = (SaveGBJDFJ)arrSQLst[iIndex];
							// sp_executesql receives the insert text, a declaration of @p0..@p9
							// and their values, so the file bytes travel as an Image parameter
							// rather than inside the SQL text.
							SqlCommand cmd = new SqlCommand("sp_executesql",conn,sqlTran);
							cmd.CommandType = CommandType.StoredProcedure;
							SqlParameter paramName = new SqlParameter("@statement ", SqlDbType.NText);
							paramName.SqlValue = "insert into bap_zaldetor_file_upload (fileid,personid,deptid,filename,filepath,filetype,tblcod,filecontent,fldcod,recordid) "
								+ "values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9)";
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@params", SqlDbType.NText);
							paramName.SqlValue = "@p0  UniqueIdentifier,@p1 UniqueIdentifier,@p2 UniqueIdentifier,@p3 NVarChar (256),@p4 NVarChar(1024),@p5 NVarChar(256),@p6 NVarChar(50),@p7 Image,@p8 NVarChar(50),@p9 UniqueIdentifier ";
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p0",SqlDbType.UniqueIdentifier);
							paramName.SqlValue = ImgFl.FileID;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p1",SqlDbType.UniqueIdentifier);
							paramName.SqlValue = ImgFl.PersonID;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p2",SqlDbType.UniqueIdentifier);
							paramName.SqlValue = ImgFl.DeptID;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p3",SqlDbType.NVarChar,256);
							paramName.SqlValue = ImgFl.FileName;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p4",SqlDbType.NVarChar,1024);
							paramName.SqlValue = ImgFl.FilePath;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p5",SqlDbType.NVarChar,256);
							paramName.SqlValue = ImgFl.FileType;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p6",SqlDbType.NVarChar,50);
							paramName.SqlValue = ImgFl.TblCod;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p7",SqlDbType.Image);
							paramName.SqlValue = ImgFl.FileContent;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p8",SqlDbType.NVarChar,50);
							paramName.SqlValue = ImgFl.FldCod;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p9",SqlDbType.UniqueIdentifier);
							paramName.SqlValue = ImgFl.RecordID;
							cmd.Parameters.Add(paramName);
							cmd.ExecuteNonQuery();
						}
						else if (arrSQLst[iIndex].GetType() == typeof(ImageFld))
						{
							ImageFld ImgFl = (ImageFld)arrSQLst[iIndex];
							SqlCommand cmd = new SqlCommand("sp_executesql",conn,sqlTran);
							cmd.CommandType = CommandType.StoredProcedure;
							SqlParameter paramName = new SqlParameter("@statement ", SqlDbType.NText);
							// Table, column and key names come from the object and are spliced
							// into the text; only the content and the key value are parameters.
							// The key is sent as text, and the leading "" turns a null key into an
							// empty string.
							paramName.SqlValue = "update " + ImgFl.TblCod + " set " + ImgFl.FldCod + " = @p0 where " + ImgFl.KeyCod + " = @p1";
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@params", SqlDbType.NText);
							paramName.SqlValue = "@p0 Image,@p1 NVarChar(4000)";
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p0",SqlDbType.Image);
							paramName.SqlValue = ImgFl.Content;
							cmd.Parameters.Add(paramName);
							paramName = new SqlParameter("@p1",SqlDbType.NVarChar,4000);
							paramName.SqlValue = "" + ImgFl.KeyValue;
							cmd.Parameters.Add(paramName);
							cmd.ExecuteNonQuery();
						}
						else
						{
							log.WriteLoge("开始执行SQl:" + arrSQLst[iIndex].ToString());
							SqlCommand cmd = new SqlCommand(arrSQLst[iIndex].ToString(), conn, sqlTran);
							cmd.CommandTimeout = 100;
							cmd.ExecuteNonQuery();
							log.WriteLoge("Sql执行成功");
							retryCount = 3;
						}
					}
					catch(Exception exp)
					{
						log.WriteError("执行Sql出现异常:" + exp.Message.ToString());
						if (retryCount == 0)
						{
							throw;
						}
						else
						{
							retryCount--;
							// Stepping back makes the loop's increment land on the same item, so
							// that item is tried again.
							iIndex--;
						}
					}
		        }
				if(sqlTran != null)
				{
					sqlTran.Commit();
				}
		    } 
		    catch(Exception exp) 
		    {
				if (sqlTran != null)
				{
					sqlTran.Rollback();
				}
				// Rolls back everything done in the transaction, including items that had already
				// succeeded.
				throw;
		    } 
		    finally 
		    {
				if (conn.State == ConnectionState.Open) conn.Close();
		    }
		}

		/// <summary>
		/// The caller owns the connection and transaction: nothing here opens, commits, rolls back
		/// or closes them. On failure iIndex still points at the failing item, so the message names
		/// its SQL.
		/// </summary>
		public static void ExecuteNonQueryLst( ref System.Collections.ArrayList arrSQLst, SqlConnection objConnection, SqlTransaction objTransaction )
		{
			int iIndex = 0;
			try
			{
				for(iIndex = 0; iIndex < arrSQLst.Count; iIndex++)
				{
					SqlCommand cmd = new SqlCommand(arrSQLst[iIndex].ToString(), objConnection, objTransaction);
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception exp)
			{				
				throw(new Exception(exp.Message.ToString() + "SQL:" + arrSQLst[iIndex].ToString()));
			}
			finally
			{
			}
		}


		#endregion
	}
}
