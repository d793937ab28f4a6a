/*
 * Runs SQL Server statements for the adapter through static helpers. Single statements go through
 * SqlHelper on the shared AppVariable.conn, while table and scalar reads take a connection from
 * ConnnectionControl, run the query and close it again in a finally block. Batches run in one of
 * three ways: in one transaction opened and committed here, in a per-statement retry loop on a
 * caller's connection that also handles file and image objects, or inside a transaction the caller
 * owns. Failures are rethrown as new exceptions whose message carries the SQL text.
 */
using System;
using System.Data.SqlClient;		// SqlConnection
using System.Data.OleDb;			// OleDbConnection
using System.Configuration;	// ConfigurationSettings
using System.Data;
using System.IO;
using System.Collections;
using SqlHelper = SolraDex.BAP.Util.SqlHelper;

namespace SolraDex.DXA.Adapter.JalviRex
{
    /// <summary>
    /// Holds no state; every member except the empty constructor is static.
    /// </summary>
    public class DataSource
    {
        public DataSource()
        {

        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql"></param>
        public static void ExecuteNonQuery(string sql)
        {
            // Delegates to SqlHelper on AppVariable.conn, so that field must be set before the
            // call; SendParaObj.SendSingleBag and Addtable assign it.
            SqlHelper.ExecuteNonQuery(AppVariable.conn, CommandType.Text, sql);
        }

        /// <summary>
        /// 用于返回数据集
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataSet ExecuteDataSet(SqlConnection conn, string sql)
        {
            return SqlHelper.ExecuteDataset(AppVariable.conn, CommandType.Text, sql);
        }

        /// <summary>
        /// 返回数据表对象
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns>执行结果（DataTable）</returns>
        public static DataTable ExecuteDataTable(string sql)
        {
            // Each call creates a new ConnnectionControl and takes its Conn. If that connection
            // arrives open it is closed first, so the query runs on a connection this method
            // opened itself.
            ConnnectionControl cntrl = new ConnnectionControl();
            SqlConnection conn = cntrl.Conn;
            string xmlCont = "";
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }
                SqlDataAdapter adap = new SqlDataAdapter(sql, conn);
                DataSet ds = new DataSet();
                adap.Fill(ds);
                TextWriter TW = new StringWriter();
                // The filled DataSet is written with its schema into xmlCont. That text reaches
                // the error message only if a failure comes after this point, such as a query that
                // produced no table so that Tables[0] throws.
                ds.WriteXml(TW, XmlWriteMode.WriteSchema);
                xmlCont = TW.ToString();
                conn.Close();
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                // The new message joins the SQL text, the original message and xmlCont, which is
                // still empty for failures during open or fill.
                throw new Exception("sql:" + sql + ",err:" + ex.Message.ToString() + xmlCont);
        }
            finally
            {
            // Runs on both paths, so the connection is closed even when an exception skipped the
            // Close inside try.
            conn.Close();
        }
    }
    /// <summary>
    /// 返回值第一行第一列字段值,用于求和
    /// </summary>
    /// <param name="sql">sql语句</param>
    /// <returns>string返回值第一行第一列字段</returns>
    public static string ExecuteScalar(string sql)
    {
        // Follows the same close-then-open pattern as ExecuteDataTable on a fresh
        // ConnnectionControl connection.
        ConnnectionControl cntrl = new ConnnectionControl();
        SqlConnection conn = cntrl.Conn;
        if (conn.State == System.Data.ConnectionState.Open)
        {
            conn.Close();
        }
        try
        {
            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }
            SqlCommand cmd = new SqlCommand(sql, conn);
            string returnStr = "";
            // ExecuteScalar yields null when the query returns no rows, which is mapped to an
            // empty string; a DBNull first column also becomes an empty string through ToString.
            Object returnObj = cmd.ExecuteScalar();
            if (returnObj == null)
            {
                returnStr = "";
            }
            else
            {
                returnStr = returnObj.ToString();
            }
            conn.Close();
            return returnStr;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message.ToString() + "Sql:" + sql);
        }
        finally
        {
            conn.Close();
        }
    }

    /// <summary>
    /// 返回查询结果数据表
    /// </summary>
    /// <param name="sql"></param>
    /// <returns></returns>
    public static DataTable ExecuteQuery(string sql)
    {
        ConnnectionControl cntrl = new ConnnectionControl();
        SqlConnection conn = cntrl.Conn;
        // The state is captured before the connection is reset, so the error message can report
        // the state it arrived in.
        string conStr = conn.State.ToString();
        if (conn.State == System.Data.ConnectionState.Open)
        {
            conn.Close();
        }
        try
        {
            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }
            SqlDataAdapter adap = new SqlDataAdapter(sql, conn);
            DataSet ds = new DataSet();
            adap.Fill(ds);
            conn.Close();
            // Only the first result table is returned; a statement that produces no result set
            // makes Tables[0] throw, and that exception is rewrapped below.
            return ds.Tables[0];
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message.ToString() + "SQL:" + sql + "connstate:" + conStr);
        }
        finally
        {
            conn.Close();
        }
    }
    /// <summary>
    /// Runs sql on a command the caller supplies, so its connection, any transaction and its open
    /// state are the caller's concern; nothing is opened or closed here.
    /// </summary>
    public static void ExecuteNonQuery(string sql, SqlCommand cmd)
    {
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// 执行数组里的语句序列
    /// </summary>
    /// <param name="arrSQLst">输入同动名查询语句的数组</param>
    public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
    {
        ConnnectionControl cntrl = new ConnnectionControl();
        SqlConnection conn = cntrl.Conn;
        SqlTransaction trans = null;

        try
        {
            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }

            // All statements share this one transaction. Each element's ToString is run in list
            // order, and the commit happens only after every statement succeeds; an empty list
            // commits an empty transaction.
            trans = conn.BeginTransaction();
            SqlCommand cmd;
            for (int i = 0; i < arrSQLst.Count; i++)
            {
                cmd = new SqlCommand(arrSQLst[i].ToString(), conn, trans);
                cmd.ExecuteNonQuery();
            }
            trans.Commit();
        }
        catch (Exception ex)
        {
            // trans is null only if opening or BeginTransaction failed, and then there is nothing
            // to roll back. Otherwise every statement already run is undone before the exception
            // is rethrown.
            if (trans != null)
            {
                trans.Rollback();
            }

            throw ex;
        }
        finally
        {
            // Closes the connection whether the batch committed or rolled back.
            if (conn.State == ConnectionState.Open) conn.Close();
        }
    }


    /// <summary>
    /// Runs each element on the caller's connection without a transaction, so statements that
    /// succeeded stay applied if a later one fails. The connection is opened here if needed and
    /// closed in the finally block, even when the caller opened it.
    /// </summary>
    public static void ExecuteNonQueryLst(ref ArrayList arrSQLst, WriteLog log, SqlConnection conn)
    {
        if (conn.State != System.Data.ConnectionState.Open)
        {
            conn.Open();
        }

        try
        {
            SqlCommand cmd;
            // index is a retry budget shared across items: a failing item is retried in place
            // until the budget runs out.
            int index = 10;
            for (int i = 0; i < arrSQLst.Count; i++)
            {
                try
                {
                    // Items are matched by exact runtime type. SaveGBJDFJ rows are inserted into
                    // bap_zaldetor_file_upload, ImageFld values update a binary column, and
                    // anything else is run as SQL text.
                    if (arrSQLst[i].GetType() == typeof(SaveGBJDFJ))
                    {

                        SaveGBJDFJ zaldetor = (SaveGBJDFJ)arrSQLst[i];

                        // sp_executesql takes the statement text, a parameter declaration string,
                        // then one value per declared parameter. The ten values below follow @p0
                        // to @p9 in the declared order and types, with the file bytes sent as
                        // Image.
                        cmd = new SqlCommand("sp_executesql", conn);
                        cmd.CommandType = CommandType.StoredProcedure;
                        SqlParameter par = new SqlParameter("@statement ", SqlDbType.NText);
                        par.SqlValue = "insert into bap_zaldetor_file_upload (fileid,personid,deptid,filename,filepath,filetype,tblcod,filecontent,fldcod,recordid) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9)";
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@params", SqlDbType.NText);
                        par.SqlValue = "@p0  UniqueIdentifier,@p1 UniqueIdentifier,@p2 UniqueIdentifier,@p3 NVarChar (256),@p4 NVarChar(1024),@p5 NVarChar(256),@p6 NVarChar(50),@p7 Image,@p8 NVarChar(50),@p9 UniqueIdentifier ";
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p0", SqlDbType.UniqueIdentifier);
                        par.SqlValue = zaldetor.FileID;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p1", SqlDbType.UniqueIdentifier);
                        par.SqlValue = zaldetor.PersonID;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p2", SqlDbType.UniqueIdentifier);
                        par.SqlValue = zaldetor.DeptID;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p3", SqlDbType.NVarChar, 256);
                        par.SqlValue = zaldetor.FileName;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p4", SqlDbType.NVarChar, 1024);
                        par.SqlValue = zaldetor.FilePath;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p5", SqlDbType.NVarChar, 256);
                        par.SqlValue = zaldetor.FileType;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p6", SqlDbType.NVarChar, 50);
                        par.SqlValue = zaldetor.TblCod;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p7", SqlDbType.Image);
                        par.SqlValue = zaldetor.FileContent;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p8", SqlDbType.NVarChar, 50);
                        par.SqlValue = zaldetor.FldCod;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p9", SqlDbType.UniqueIdentifier);
                        par.SqlValue = zaldetor.RecordID;
                        cmd.Parameters.Add(par);
                        cmd.ExecuteNonQuery();
                    }
                    else if (arrSQLst[i].GetType() == typeof(ImageFld))
                    {
                        ImageFld imgfld = (ImageFld)arrSQLst[i];

                        cmd = new SqlCommand("sp_executesql", conn);
                        cmd.CommandType = CommandType.StoredProcedure;
                        SqlParameter par = new SqlParameter("@statement ", SqlDbType.NText);
                        // The table, column and key column names come from the ImageFld and are
                        // concatenated into the statement; only the content and the key value are
                        // passed as parameters.
                        par.SqlValue = "update " + imgfld.TblCod + " set " + imgfld.FldCod + " = @p0 where " + imgfld.KeyCod + " = @p1";
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@params", SqlDbType.NText);
                        par.SqlValue = "@p0 Image,@p1 NVarChar(4000)";
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p0", SqlDbType.Image);
                        par.SqlValue = imgfld.Content;
                        cmd.Parameters.Add(par);
                        par = new SqlParameter("@p1", SqlDbType.NVarChar, 4000);
                        // Concatenating with an empty string turns a null KeyValue into an empty
                        // string instead of passing null.
                        par.SqlValue = "" + imgfld.KeyValue;
                        cmd.Parameters.Add(par);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        log.WriteLoge("开始执行SQl:" + arrSQLst[i].ToString());
                        cmd = new SqlCommand(arrSQLst[i].ToString(), conn);
                        // Plain statements get a 100-second command timeout; the two object
                        // branches keep the default.
                        cmd.CommandTimeout = 100;
                        cmd.ExecuteNonQuery();
                        log.WriteLoge("Sql执行成功");
                        // The budget returns to 10 only after a plain SQL statement succeeds;
                        // successes in the SaveGBJDFJ and ImageFld branches leave it unchanged.
                        index = 10;
                    }
                }
                catch (Exception ex)
                {
                    log.WriteError("执行Sql出现异常:" + ex.Message.ToString());
                    // Trace: index starts at 10, and each failure lowers it by one and steps i
                    // back, so the loop's i++ lands on the same item again. After failures at 10
                    // down to 1, the next failure at 0 throws, so one item is tried at most 11
                    // times.
                    if (index == 0)
                    {
                        index = 10;
                        throw new Exception("执行Sql出现异常:" + ex.Message.ToString());
                    }
                    else
                    {
                        index--;
                        i = i - 1;
                        continue;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Rewraps with only the message, so the outer exception does not carry the inner
            // exception's type.
            throw new Exception(ex.Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open) conn.Close();
        }
    }

    /// <summary>
    /// Runs every statement on the caller's connection inside the caller's transaction. Nothing is
    /// opened, committed, rolled back or closed here, so the caller must do all of that and decide
    /// what to do after a failure.
    /// </summary>
    public static void ExecuteNonQueryLst(ref ArrayList arrSQLst, SqlConnection objConnection, SqlTransaction objTransaction)
    {
        int errIndex = 0;

        try
        {
            SqlCommand cmd;
            for (int i = 0; i < arrSQLst.Count; i++)
            {
                // errIndex records the current position so the error message can name the
                // statement that failed.
                errIndex = i;
                cmd = new SqlCommand(arrSQLst[i].ToString(), objConnection, objTransaction);
                cmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message.ToString() + "SQL:" + arrSQLst[errIndex].ToString());
        }
        finally
        {
        }
    }
}
}
