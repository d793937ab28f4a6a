/*
 * Static ADO.NET helpers around the SQL Server connection string in the DBConStr app setting:
 * single statements, stored procedures, batched statements, queries and scalars, plus a
 * pager-context writer and an OR-clause builder. The batch import overloads share one sequence:
 * merge each pair of comma-separated id lists, run the queued statements, and call the A00, B00
 * and D00 procedures through Exec for every id and procedure name. They then run a cleanup
 * procedure chosen by systemID, import photos, and commit last. When a transaction is used, every
 * step shares one connection and transaction, so any exception rolls the whole import back before
 * it is rethrown.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.BAP.Util;

namespace SolraDex.DataMove.Data
{
	/// <summary>
	/// 数据资源管理器，主要负责执行SQL语句
	/// </summary>
	public partial class DataSource
	{
        /// <summary>
        /// 获取已打开的数据库连接
        /// </summary>
        /// <returns></returns>
        public static SqlConnection Connection()
        {
            // The caller owns the returned open connection and must close it; this method keeps no
            // reference to it.
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql">sql语句</param>
        public static void ExecuteNonQuery(string sql)
        {
            // Each call opens its own connection and runs the text with no transaction, so the
            // statement commits on its own.
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            conn.Open();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Closing before the bare rethrow releases the connection on failure and keeps the
                // original exception and stack trace for the caller.
                conn.Close();
                throw;
            }
            conn.Close();
        }

        /// <summary>
        /// 使用指定的命令对象执行SQL语句
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="cmd">命令对象</param>
        public static void ExecuteNonQuery(string sql, SqlCommand cmd)
        {
            // The caller's command keeps its connection, transaction and any parameters already
            // added; only its text is replaced, so stale parameters from an earlier use are still
            // sent.
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="procname">存储过程名字</param>
        /// <param name="parms">参数</param>
        public static void ExecuteNonQuery(string procname, SqlParameter[] parms)
        {
            SqlConnection conn = null;
            try
            {
                // Opening inside the try means a connection failure is also wrapped below, and the
                // finally sees conn either null or created.
                conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = procname;
                // Parameters are added in array order. ADO.NET refuses a SqlParameter that already
                // belongs to another command's collection, so each call needs parameter objects
                // not attached elsewhere.
                for (int number = 0; number < parms.Length; number++)
                {
                    cmd.Parameters.Add(parms[number]);
                }
                // The timeout is in seconds and is raised from the default 30, so long-running
                // procedures are not cut off early.
                cmd.CommandTimeout = 1000;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The new message is the procedure name followed directly by the full ToString()
                // of the exception, stack trace included; the caught exception is not attached as
                // InnerException.
                throw new ApplicationException(procname + ex);
            }
            finally
            {
                if (conn != null) conn.Close();
            }
        }

        /// <summary>
        /// SQL的批量执行，在一个事务中提交
        /// </summary>
        /// <param name="arrSQLst"></param>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            try
            {
                conn.Open();
                objTransaction = conn.BeginTransaction();

                // Every entry is run as its ToString() text, in list order, inside one
                // transaction, so either the whole list commits or none of it does.
                for (int number = 0; number < arrSQLst.Count; number++)
                {
                    SqlCommand cmd = new SqlCommand(arrSQLst[number].ToString(), conn, objTransaction);
                    cmd.ExecuteNonQuery();
                }

                objTransaction.Commit();
            }
            catch (Exception ex)
            {
                // objTransaction is still null if Open or BeginTransaction failed, so a rollback
                // is attempted only once a transaction exists.
                if (objTransaction != null)
                {
                    objTransaction.Rollback();
                }

                throw ex;//发送到调用异常捕捉函数中
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }

        /// <summary>
        /// SQL的批量执行  ，加过程执行select '具体执行的SQL' 
        /// </summary>
        /// <param name="arrSQLst"></param>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst, string persons, string persons1, string danwei, string danwei1, string zuzhi, string zuzhi1, WriteLog log, string forderpath, string[] arr, string[] arrB, string[] arrD, string systemID)
        {
            // Passing false means no transaction: each statement and procedure commits as it runs,
            // and a later failure leaves the earlier work in place.
            bool useTransaction = false;
            ExecuteNonQueryLst(ref arrSQLst, persons, persons1, danwei, danwei1, zuzhi, zuzhi1, log, forderpath, arr, arrB, arrD, systemID, useTransaction);
        }

        /// <summary>
		/// SQL的批量执行
		/// </summary>
		/// <param name="arrSQLst"></param>
		public static void ExecuteNonQueryLst(ref ArrayList arrSQLst, string persons, string persons1, string danwei, string danwei1, string zuzhi, string zuzhi1, WriteLog log, string forderpath, string[] arr, string[] arrB, string[] arrD, string systemID, bool useTransaction)
        {
            //合并人员、机构和班子分类的A00
            string mergedP = "";
            // mergedP rule: if persons has non-blank text, the result is persons + "," + persons1,
            // so "a" and "b" give "a,b" and "a" with a null persons1 gives "a,". If persons is
            // null or blank, the result is persons1, or empty when that is null too.
            if (persons != null)
            {
                if (persons.Trim().Length > 0)
                    mergedP = persons + "," + persons1;
                else if (persons1 != null)
                    mergedP = persons1;
            }
            else if (persons1 != null)
                mergedP = persons1;           

            // The same merge rule builds mergedB from danwei and danwei1.
            string mergedB = "";
            if (danwei != null)
            {
                if (danwei.Trim().Length > 0)
                    mergedB = danwei + "," + danwei1;
                else if (danwei1 != null)
                    mergedB = danwei1;
            }
            else if (danwei1 != null)
                mergedB = danwei1;

            // The same merge rule builds mergedD from zuzhi and zuzhi1.
            string mergedD = "";
            if (zuzhi != null)
            {
                if (zuzhi.Trim().Length > 0)
                    mergedD = zuzhi + "," + zuzhi1;
                else if (zuzhi1 != null)
                    mergedD = zuzhi1;
            }
            else if (zuzhi1 != null)
                mergedD = zuzhi1;            

            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            // Log lines are written before the connection opens, so even a failure to connect
            // leaves a start marker and, from the finally, an end marker.
            log.WriteLoge("------------------------------------------------------------------------------------------");
            log.WriteLoge("开始进行SQL批量执行:");
            try
            {
                conn.Open();
                
                if (useTransaction)
                {
                    // Serializable isolation holds locks on what the import reads and writes until
                    // commit or rollback, so other writers to those rows and ranges wait for the
                    // whole import.
                    objTransaction = conn.BeginTransaction(System.Data.IsolationLevel.Serializable);//设置这个事务的隔离的级别，数据串行话，不允许脏读（事务未提交不可读
                }

                //人员的升级

                for (int number = 0; number < arrSQLst.Count; number++)
                {
                    log.WriteLoge("开始执行sql:" + arrSQLst[number].ToString());

                    SqlCommand cmd;
                    //批量提交SQL语句如果遇到条件的SQL后one的cmd 不为空需要重新定义
                    if (arrSQLst[number].GetType() == typeof(SqlCommand))
                    {
                        cmd = (SqlCommand)arrSQLst[number];

                        // A prepared command is rebound to this connection, and to the open
                        // transaction when one is used, because ADO.NET rejects a command run on a
                        // connection with a pending transaction unless the command carries that
                        // transaction.
                        cmd.Connection = conn;
                        if (useTransaction)
                        {
                            cmd.Transaction = objTransaction;
                        }
                    }
                    else
                    {
                        if (useTransaction)
                        {
                            cmd = new SqlCommand(arrSQLst[number].ToString(), conn, objTransaction);
                        }
                        else
                        {
                            cmd = new SqlCommand(arrSQLst[number].ToString(), conn);
                        }
                    }
                    
                    // The log records each index just before execution, so after a failure the
                    // last logged number identifies the statement that threw.
                    log.WriteLoge("number:" + number.ToString());
                    cmd.ExecuteNonQuery();
                }



                //执行同步的存储过程
                //合并存储过程执行，如果合并为空就不执行
                if (mergedP.Trim().Length > 0)
                {
                    log.WriteLoge("开始执行同步的存储过程:");
                    // Trim(',') removes leading and trailing commas left by the merge, so "a,"
                    // becomes "a" and Split yields no trailing empty id.
                    mergedP = mergedP.Trim(',');
                    string[] arrP = mergedP.Split(',');
                    // Each id in arrP is run against each procedure name in arr, giving
                    // arrP.Length × arr.Length calls. With ids x and y and procedures p1 and p2,
                    // the order is x-p1, x-p2, y-p1, y-p2. Exec takes the id first and the
                    // procedure name second.
                    for (int number = 0; number < arrP.Length; number++)
                        for (int d = 0; d < arr.Length; d++)
                        {
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "a00=" + arr[d]);
                            if (useTransaction)
                            {
                                Exec(arrP[number].ToString(), arr[d], conn, objTransaction, "A00");
                            }
                            else
                            {
                                Exec(arrP[number].ToString(), arr[d], conn, "A00");
                            }
                        }
                    // Only for systemID "2000", each id is also passed to SYNA01_Function_Dygl
                    // with TblCod "A01". new Guid throws FormatException for any id that is not
                    // GUID text, and that exception reaches the catch below.
                    if (systemID == "2000")
                    {
                        for (int number = 0; number < arrP.Length; number++)
                        {
                            SqlCommand cmd = null;

                            if (useTransaction)
                            {
                                cmd = new SqlCommand("SYNA01_Function_Dygl", conn, objTransaction);  //合并代码
                            }
                            else
                            {
                                cmd = new SqlCommand("SYNA01_Function_Dygl", conn);  //合并代码
                            }
                            cmd.CommandType = CommandType.StoredProcedure;
                            SqlParameter p_en = cmd.Parameters.Add("A00", SqlDbType.UniqueIdentifier, 32);
                            p_en.Value = new Guid(arrP[number].ToString());
                            p_en = cmd.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                            p_en.Value = "A01";
                            cmd.ExecuteNonQuery();
                        }
                    }
                }


                //单位同步的存储过程
                if (mergedB.Trim().Length > 0)
                {
                    log.WriteLoge("开始执行同步的存储过程:");
                    mergedB = mergedB.Trim(',');
                    string[] arrP = mergedB.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                        for (int d = 0; d < arrB.Length; d++)
                        {
                            // An entry in the B and D lists may carry text after a '>'. Only the
                            // part before the first '>' is used as the id, so "id1>x" gives "id1",
                            // and an entry without '>' is used whole.
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "b00=" + arrP[number].ToString().Split('>')[0].ToString() + "=" + arrB[d]);
                            if (useTransaction)
                            {
                                Exec(arrP[number].ToString().Split('>')[0].ToString(), arrB[d], conn, objTransaction, "B00");
                            }
                            else
                            {
                                Exec(arrP[number].ToString().Split('>')[0].ToString(), arrB[d], conn, "B00");
                            }
                        }
                }

                //组织同步的存储过程
                if (mergedD.Trim().Length > 0)
                {
                    log.WriteLoge("开始执行同步的存储过程:");
                    mergedD = mergedD.Trim(',');
                    string[] arrP = mergedD.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                    {
                        for (int d = 0; d < arrD.Length; d++)
                        {
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "D00=" + arrP[number].ToString().Split('>')[0].ToString() + "=" + arrD[d]);
                            if (useTransaction)
                            {
                                Exec(arrP[number].ToString().Split('>')[0].ToString(), arrD[d], conn, objTransaction, "D00");
                            }
                            else
                            {
                                Exec(arrP[number].ToString().Split('>')[0].ToString(), arrD[d], conn, "D00");
                            }
                        }

                        // After its procedures from arrD, every D id also runs dbo.synd01_b01_r,
                        // even when arrD is empty.
                        if (useTransaction)
                        {
                            Exec(arrP[number].ToString().Split('>')[0].ToString(), "dbo.synd01_b01_r", conn, objTransaction, "D00");
                        }
                        else
                        {
                            Exec(arrP[number].ToString().Split('>')[0].ToString(), "dbo.synd01_b01_r", conn, "D00");
                        }
                     
                    }
                }





                //加特殊处理，目前只针对于共享平台的使用，对于其他的系统不用进行处理
                if (systemID != null && systemID != "")//加一个判断如果等于null的时候也是可以进行大数据量的导入
                {
                    // For any systemID other than "2000" or "2001", proc stays empty: the log line
                    // is still written but no command runs.
                    string proc = "";
                    if (systemID == "2000")
                    {
                        proc = "exec s_DataImport_Update_Party";//人员照数据的存储过程
                    }

                    if (systemID == "2001")
                    {
                        proc = "exec s_DataImport_Update_Zenverex";//组织数据的存储过程
                    }

                    log.WriteLoge("开始执行sql:" + proc.ToString());

                    if (proc != null && proc != "")
                    {
                        SqlCommand cmd;
                        if (useTransaction)
                        {
                            cmd = new SqlCommand(proc, conn, objTransaction);
                        }
                        else
                        {
                            cmd = new SqlCommand(proc, conn);
                        }
                        
                        cmd.ExecuteNonQuery();
                    }

                }

                //调用通用的方法进行照片处理操作





                //仍然要先执行存储过程后进行照片导入 最后 是否存错最后提交回滚
                ImportPerson oImport = new ImportPerson(forderpath);

                // systemID "1024" sends the merged ids to PicOptions4Excel and every other value
                // uses PicOptions. A false result is turned into an exception so it takes the same
                // rollback path as a SQL error.
                if (systemID == "1024")// 共享平台需要更改a00，所以需要在执行A00用合并的代码执行picture
                {
                    if (!oImport.PicOptions4Excel(mergedP, log))
                    {
                        throw new Exception("照片复制的时候出错，请检查照片文件夹有没有ASP.NET用户的权限");
                    }
                    log.WriteLoge("人员照片导入完成");

                }
                else
                {
                    if (!oImport.PicOptions(mergedP, log))
                    {
                        throw new Exception("照片复制的时候出错，请检查照片文件夹有没有ASP.NET用户的权限");
                    }
                    log.WriteLoge("人员照片导入完成");
                }

                if (useTransaction)
                {
                    // This is the only commit; nothing in the transaction is visible to other
                    // sessions before this point.
                    objTransaction.Commit();
                }
                
                

            }
            catch (Exception ex)
            {
                // Without a transaction there is nothing to roll back, so the error is only logged
                // and statements already run stay committed.
                if (useTransaction)
                {
                    if (objTransaction != null)
                    {
                        objTransaction.Rollback();
                        log.WriteLoge("数据回滚：objTransaction.Rollback();");
                    }
                }
                else
                {
                    log.WriteLoge("出现异常在" + ex.Message);
                }
                
                // The exception is rethrown after rollback and logging, so callers still see the
                // failure.
                throw ex;//发送到调用异常捕捉函数中

            }
            finally
            {
                // This runs on success and failure alike, so "end of batch" is always logged and
                // an open connection is closed.
                if (conn.State == ConnectionState.Open) conn.Close();
                log.WriteLoge("批量执行结束");
            }
        }





        /// <summary>
		/// SQL的批量执行
		/// </summary>
		/// <param name="arrSQLst"></param>
		public static void ExecuteNonQueryLst(ref ArrayList arrSQLst, string persons, string persons1, string danwei, string danwei1, string zuzhi, string zuzhi1, WriteLog log, string forderpath, string[] arr, string[] arrB, string[] arrD, string systemID, SendParaObj spo)
		{
            //合并人员、机构和班子分类的A00
            string mergedP = "";
            if (persons != null)
            {
                if (persons.Trim().Length > 0)
                    mergedP = persons + "," + persons1;
                else if (persons1 != null)
                    mergedP = persons1;
            }
            else if (persons1 != null)
                mergedP = persons1;

            string mergedB = "";
            if (danwei != null)
            {
                if (danwei.Trim().Length > 0)
                    mergedB = danwei + "," + danwei1;
                else if (danwei1 != null)
                    mergedB = danwei1;
            }
            else if (danwei1 != null)
                mergedB = danwei1;

            string mergedD = "";
            if (zuzhi != null)
            {
                if (zuzhi.Trim().Length > 0)
                    mergedD = zuzhi + "," + zuzhi1;
                else if (zuzhi1 != null)
                    mergedD = zuzhi1;
            }
            else if (zuzhi1 != null)
                mergedD = zuzhi1;  
			
			// This overload always uses a serializable transaction and also records each procedure
			// call in spo for sending after commit.
			SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
			SqlTransaction objTransaction=null;
            log.WriteLoge("------------------------------------------------------------------------------------------");
            log.WriteLoge("开始进行SQL批量执行:");
			try
			{
				conn.Open();

				objTransaction = conn.BeginTransaction(System.Data.IsolationLevel.Serializable);//设置这个事务的隔离的级别，数据串行话，不允许脏读（事务未提交不可读）
				
				//人员的升级
				
				for(int number=0;number<arrSQLst.Count;number++)
                {
                    log.WriteLoge("开始执行sql:"+arrSQLst[number].ToString());

                    // Every entry is run as its ToString() text, so only SQL strings belong in
                    // this list here.
                    SqlCommand cmd = new SqlCommand(arrSQLst[number].ToString(), conn, objTransaction);
                    log.WriteLoge("number:" + number.ToString());
                    cmd.ExecuteNonQuery();

                }

				

                //执行同步的存储过程
                //合并存储过程执行，如果合并为空就不执行
                if (mergedP.Trim().Length > 0)
                {

                    mergedP = mergedP.Trim(',');
                    string[] arrP = mergedP.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                        for (int d = 0; d < arr.Length; d++)
                        {
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "a00=" + arr[d]);

                            Exec(arrP[number].ToString(), arr[d], conn, objTransaction, "A00");
                            // A call is recorded in spo as text of the form " proc 'id'" only when
                            // the id is non-blank, the same condition under which Exec actually
                            // runs it.
                            if (arrP[number].ToString().Trim().Length > 0)
                            {
                                spo.AddProcedure(" " + arr[d] + " '" + arrP[number].ToString() + "'");
                            }
                        }
                    // Here SYNA01_Function_Dygl runs for every id whatever systemID is. Each run
                    // is recorded as " SYNA01_Function_Dygl 'id','A01'".
                    for (int number = 0; number < arrP.Length; number++)
                    {
                        SqlCommand cmd = new SqlCommand("SYNA01_Function_Dygl", conn, objTransaction);  //合并代码
                        cmd.CommandType = CommandType.StoredProcedure;
                        SqlParameter p_en = cmd.Parameters.Add("A00", SqlDbType.UniqueIdentifier, 32);
                        p_en.Value = new Guid(arrP[number].ToString());
                        p_en = cmd.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                        p_en.Value = "A01";
                        cmd.ExecuteNonQuery();
                        if (arrP[number].ToString().Trim().Length > 0)
                        {
                            spo.AddProcedure(" SYNA01_Function_Dygl '" + arrP[number].ToString() + "','A01'");
                        }

                    }
                }








                //单位同步的存储过程
                if (mergedB.Trim().Length > 0)
                {

                    // mergedB is not stripped of commas here, so a trailing comma from the merge
                    // yields an empty last entry. Exec skips it, and the length check keeps it out
                    // of spo.
                    string[] arrP = mergedB.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                        for (int d = 0; d < arrB.Length; d++)
                        {
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "b00=" + arrP[number].ToString().Split('>')[0].ToString() + "=" + arrB[d]);
                            Exec(arrP[number].ToString().Split('>')[0].ToString(), arrB[d], conn, objTransaction, "B00");
                            if (arrP[number].ToString().Split('>')[0].ToString().Trim().Length > 0)
                            {
                                spo.AddProcedure(" " + arrB[d] + " '" + arrP[number].ToString().Split('>')[0].ToString() + "'");
                            }
                        }

                }

                //组织同步的存储过程
                if (mergedD.Trim().Length > 0)
                {
                    // Same as the B list: a trailing empty entry is skipped by Exec and left out
                    // of spo, but dbo.synd01_b01_r is still attempted, and skipped, for it.
                    string[] arrP = mergedD.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                    {
                        for (int d = 0; d < arrD.Length; d++)
                        {
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "D00=" + arrP[number].ToString().Split('>')[0].ToString() + "=" + arrD[d]);
                            Exec(arrP[number].ToString().Split('>')[0].ToString(), arrD[d], conn, objTransaction, "D00");
                            if (arrP[number].ToString().Split('>')[0].ToString().Trim().Length > 0)
                            {
                                spo.AddProcedure(" " + arrD[d] + " '" + arrP[number].ToString().Split('>')[0].ToString() + "'");
                            }
                        }

                        Exec(arrP[number].ToString().Split('>')[0].ToString(), "dbo.synd01_b01_r", conn, objTransaction, "D00");
                        if (arrP[number].ToString().Split('>')[0].ToString().Trim().Length > 0)
                        {
                            spo.AddProcedure(" dbo.synd01_b01_r '" + arrP[number].ToString().Split('>')[0].ToString() + "'");
                        }

                    }
                }


                
                

                //加特殊处理，目前只针对于共享平台的使用，对于其他的系统不用进行处理
                if (systemID != null && systemID != "")//加一个判断如果等于null的时候也是可以进行大数据量的导入
                { 
                    string proc="";
                    if (systemID == "2000") {
                        proc = "exec s_DataImport_Update_Party";//人员照数据的存储过程
                        // Only the "2000" cleanup is recorded in spo; the "2001" procedure runs
                        // but is not recorded.
                        spo.AddProcedure(" s_DataImport_Update_Party ");
                    }
                    
                    if(systemID=="2001") {

                        proc = "exec s_DataImport_Update_Zenverex";//组织数据的存储过程

                    }

                    log.WriteLoge("开始执行sql:" + proc.ToString());

                    if (proc != null && proc != "")
                    {
                        SqlCommand cmd = new SqlCommand(proc, conn, objTransaction);
                        cmd.ExecuteNonQuery();
                    }
                    
                }

                //调用通用的方法进行照片处理操作



                //仍然要先执行存储过程后进行照片导入 最后 是否存错最后提交回滚
                ImportPerson oImport = new ImportPerson(forderpath);
                if (!oImport.PicOptions(mergedP, log))
                {
                    throw new Exception("照片复制的时候出错，请检查照片文件夹有没有ASP.NET用户的权限");
                }
                log.WriteLoge("人员照片导入完成");
                // The commit comes before spo.Send, so recorded calls are sent only after the
                // database work is durable, and a failed import never sends anything.
                objTransaction.Commit();

                //提交数据

                try
                {
                     // Errors from Send are swallowed. Otherwise the outer catch would try to roll
                     // back a transaction that is already committed and report a completed import
                     // as failed.
                     spo.Send();//只有当他的集合不为空的时候才发送 并且使用的sendEvent方法
                }
                catch
                {
                }
				
			}
            catch (Exception ex)
            {
				
				
					log.WriteLoge("出现异常在"+ex.Message);
					if(objTransaction!=null)
					{
						// Rollback undoes the statements, procedures and cleanup together; photos
						// copied before a failure are handled by ImportPerson, not by this
						// transaction.
						objTransaction.Rollback();

                        log.WriteLoge("数据回滚：objTransaction.Rollback();");
					}
				

				throw ex;//发送到调用异常捕捉函数中
				
			}
			finally
			{
				if(conn.State == ConnectionState.Open) conn.Close();
                log.WriteLoge("批量执行结束");
			}
		}

        /// <summary>
        /// SQL的批量执行
        /// </summary>
        /// <param name="arrSQLst"></param>
        public static void ExecuteNonQueryLstForDy(ref ArrayList arrSQLst, string persons, string persons1, string danwei, string danwei1, string zuzhi, string zuzhi1, WriteLog log, string forderpath, string[] arr, string[] arrB, string[] arrD, string systemID, System.Data.DataTable dtPersonTemp)
        {
            //合并人员、机构和班子分类的A00
            string mergedP = "";
            // persons, danwei and zuzhi are dereferenced directly here, so callers pass non-null
            // values. The merge is otherwise the same: first value + "," + second when the first
            // is non-blank, else the second.
            if (persons.Trim().Length > 0)
                mergedP = persons + "," + persons1;
            else
                mergedP = persons1;
                        

            string mergedB = "";
            if (danwei.Trim().Length > 0)
                mergedB = danwei + "," + danwei1;
            else
                mergedB = danwei1;

            string mergedD = "";
            if (zuzhi.Trim().Length > 0)
                mergedD = zuzhi + "," + zuzhi1;
            else
                mergedD = zuzhi1;

            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            log.WriteLoge("------------------------------------------------------------------------------------------");
            log.WriteLoge("开始进行SQL批量执行:");
            try
            {
                conn.Open();

                objTransaction = conn.BeginTransaction(System.Data.IsolationLevel.Serializable);//设置这个事务的隔离的级别，数据串行话，不允许脏读（事务未提交不可读）

                //每次删除临时表中的关系
                log.WriteLoge("删除临时表A01_DataImport_Temp:");
                // First the temp rows for the current session's user_id are deleted in the same
                // transaction, so the table holds only this upload's rows. This needs an
                // HttpContext with a session containing user_id.
                SqlCommand cmdTemp = new SqlCommand("delete from A01_DataImport_Temp where  userid =@userid", conn, objTransaction);
                cmdTemp.Parameters.AddWithValue("@userid", System.Web.HttpContext.Current.Session["user_id"].ToString());
                cmdTemp.ExecuteNonQuery();
                //保存此次上传的人员临时转移表
                cmdTemp = new SqlCommand("select * from A01_DataImport_Temp where  userid =@userid", conn, objTransaction);
                cmdTemp.Parameters.AddWithValue("@userid", System.Web.HttpContext.Current.Session["user_id"].ToString());
                // SqlCommandBuilder derives insert, update and delete commands from this select,
                // and they run on the select command's connection and transaction when Update is
                // called.
                SqlDataAdapter adp = new SqlDataAdapter(cmdTemp); //Create DataAdapter
                SqlCommandBuilder builder = new SqlCommandBuilder(adp); //Create builder

                DataSet ds = new DataSet();
                adp.Fill(ds); //Fill the DataSet with the data from the server
                if (dtPersonTemp.Rows.Count > 0)
                {
                    // Merge keeps each row's RowState, so Update inserts only rows from
                    // dtPersonTemp that are in the Added state; rows in the Unchanged state are
                    // not written.
                    ds.Tables[0].Merge(dtPersonTemp);
                }
                adp.Update(ds); //Send the transaction to the server to be executed
               
                //通过临时表删除人员新表正式表A01中的关联记录
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联:");
                // Deleting A01 rows whose a00 appears in this user's temp rows happens before the
                // queued statements run, inside the same transaction.
                cmdTemp=new SqlCommand("delete from a01 where a00 in (select a00 from A01_DataImport_Temp where  userid =@userid) ", conn, objTransaction);
                cmdTemp.Parameters.AddWithValue("@userid", System.Web.HttpContext.Current.Session["user_id"].ToString());
                cmdTemp.ExecuteNonQuery();
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联删除完毕:");
       
                                
                //人员的升级
                for (int number = 0; number < arrSQLst.Count; number++)
                {
                   
                    // Queued entries run as text after the temp-table work, so they see the A01
                    // deletes already made in this transaction.
                    SqlCommand cmd = new SqlCommand(arrSQLst[number].ToString(), conn, objTransaction);
                    log.WriteLoge("number:" + number.ToString());
                    cmd.ExecuteNonQuery();
                    
                }

                //执行同步的存储过程
                //合并存储过程执行，如果合并为空就不执行
                if (mergedP.Trim().Length > 0)
                {

                    // Only mergedP is stripped of edge commas in this overload; mergedB and
                    // mergedD are split as built.
                    mergedP = mergedP.Trim(',');
                    string[] arrP = mergedP.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                        if (arr.Length > 0)
                        {
                            for (int d = 0; d < arr.Length; d++)
                            {
                                log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "a00=" + arr[d]);
                                Exec(arrP[number].ToString(), arr[d], conn, objTransaction, "A00");
                            }
                        }

                    for (int number = 0; number < arrP.Length; number++)
                    {
                        // SYNA01_Function_Dygl runs for every person id whatever systemID is;
                        // nothing is recorded or sent from this overload.
                        SqlCommand cmd = new SqlCommand("SYNA01_Function_Dygl", conn, objTransaction);  //合并代码
                        cmd.CommandType = CommandType.StoredProcedure;
                        SqlParameter p_en = cmd.Parameters.Add("A00", SqlDbType.UniqueIdentifier, 32);
                        p_en.Value = new Guid(arrP[number].ToString());
                        p_en = cmd.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                        p_en.Value = "A01";
                        cmd.ExecuteNonQuery();

                    }
                }








                //单位同步的存储过程
                if (mergedB.Trim().Length > 0)
                {

                    string[] arrP = mergedB.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                        for (int d = 0; d < arrB.Length; d++)
                        {
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "b00=" + arrP[number].ToString().Split('>')[0].ToString() + "=" + arrB[d]);
                            Exec(arrP[number].ToString().Split('>')[0].ToString(), arrB[d], conn, objTransaction, "B00");

                        }

                }

                //组织同步的存储过程
                if (mergedD.Trim().Length > 0)
                {
                    string[] arrP = mergedD.Split(',');
                    for (int number = 0; number < arrP.Length; number++)
                    {
                        for (int d = 0; d < arrD.Length; d++)
                        {
                            log.WriteLoge("正在执行存储过程:" + arrP[number].ToString() + "D00=" + arrP[number].ToString().Split('>')[0].ToString() + "=" + arrD[d]);
                            Exec(arrP[number].ToString().Split('>')[0].ToString(), arrD[d], conn, objTransaction, "D00");
                        }

                        Exec(arrP[number].ToString().Split('>')[0].ToString(), "dbo.synd01_b01_r", conn, objTransaction, "D00");


                    }
                }





                //加特殊处理，目前只针对于共享平台的使用，对于其他的系统不用进行处理
                if (systemID != null && systemID != "")//加一个判断如果等于null的时候也是可以进行大数据量的导入
                {
                    string proc = "";
                    if (systemID == "2000")
                    {
                        proc = "exec s_DataImport_Update_Party";//人员照数据的存储过程
                    }

                    if (systemID == "2001")
                    {

                        proc = "exec s_DataImport_Update_Zenverex";//组织数据的存储过程

                    }

                    log.WriteLoge("开始执行sql:" + proc.ToString());

                    if (proc != null && proc != "")
                    {
                        SqlCommand cmd = new SqlCommand(proc, conn, objTransaction);
                        cmd.ExecuteNonQuery();
                    }

                }

                //调用通用的方法进行照片处理操作



                //仍然要先执行存储过程后进行照片导入 最后 是否存错最后提交回滚
                ImportPerson oImport = new ImportPerson(forderpath);
                if (!oImport.PicOptions(mergedP, log))
                {
                    throw new Exception("照片复制的时候出错，请检查照片文件夹有没有ASP.NET用户的权限");
                }
                log.WriteLoge("人员照片导入完成");
                // Commit covers the temp-table refresh, the A01 delete, the queued statements and
                // every procedure, so a failure anywhere restores all of them.
                objTransaction.Commit();

              

            }
            catch (Exception ex)
            {


                log.WriteLoge("出现异常在" + ex.Message);
                if (objTransaction != null)
                {
                    objTransaction.Rollback();

                    log.WriteLoge("数据回滚：objTransaction.Rollback();");
                }


                throw ex;//发送到调用异常捕捉函数中

            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
                log.WriteLoge("批量执行结束");
            }
        }
        

		#region SQL批量执行重载
		/// <summary>
		/// Runs each entry as text on a connection and transaction owned by the caller. Nothing is
		/// committed, rolled back or closed here, and the first failing statement throws with
		/// earlier ones still pending in the caller's transaction.
		/// </summary>
		public static void ExecuteNonQueryLst(ref ArrayList arrSQLst, SqlConnection objConnection, SqlTransaction objTransaction)
		{
			
			for(int number=0;number<arrSQLst.Count;number++)
			{
				SqlCommand cmd = new SqlCommand(arrSQLst[number].ToString(), objConnection,objTransaction);
				cmd.ExecuteNonQuery();
			}
		}

		#endregion

        /// <summary>
        /// SQL查询，返回Datatable
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns></returns>
        public static DataTable ExecuteQuery(string sql)
        {
            DataTable dt = null;
            try
            {
                // If the statement returns no result set, Tables[0] throws, and that error
                // surfaces as the ApplicationException below, with the SQL text prepended.
                dt = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql).Tables[0];
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }

            return dt;
        }

        /// <summary>
        /// SQL查询，返回Datatable
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns></returns>
        /// <summary>
        /// Query with a command type and parameters on DBConStr (its caller, 046
        /// CanExportDataAction, runs a stored procedure with SqlParameters); first table or null.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, CommandType type, SqlParameter[] parms)
        {
            // Unlike the text-only overload, a command with no result set gives null rather than
            // an exception, and errors pass through unwrapped.
            DataSet ds = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], type, sql, parms);
            return ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        public static DataTable ExecuteQuery(string sql, SqlConnection conn)
        {
            DataTable dt = null;
            try
            {
                // The caller's connection is used instead of DBConStr.
                dt = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(conn, CommandType.Text, sql).Tables[0];
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }

            return dt;
        }

		#region 返回单个值 为其他的页面准备的
		/// <summary>
		/// 使用指定的数据库连接，执行sql语句，返回第一行的第一列的对象
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public static object ExecuteScalar(string sql)
		{
			object obj = null;

			try
			{
				// The result is whatever SqlHelper.ExecuteScalar returns for the first column of
				// the first row; failures are rethrown with the SQL text prepended.
				obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql);
			}
			catch (Exception ex)
			{
				throw new ApplicationException(sql + ex);
			}

			return obj;
		}

		/// <summary>
		/// 使用指定的数据库连接，执行sql语句，返回第一行的第一列的对象
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public static object ExecuteScalar(string sql, string strDB)
		{
			object obj = null;
			try
			{
				// strDB picks the target. "qy" calls MySqlHelper without a connection string, and
				// "sg", "gzw" and "Remote" prefer an s_ConstantHashtable entry and fall back to
				// the matching app setting. Any other value, including null, uses DBConStrQY.
				switch (strDB)
				{
					case "qy":
						obj = SolraDex.BAP.Util.MySqlHelper.ExecuteScalar(sql);
						break;
					case "sg":
						if (SolraDex.ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
						{
							obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(SolraDex.ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString(), System.Data.CommandType.Text, sql);
						}
					else
						{
                            // If the app setting is missing, ToString() throws
                            // NullReferenceException, which is reported through the
                            // ApplicationException below.
                            obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(System.Configuration.ConfigurationSettings.AppSettings["DBConStrSG"].ToString(), CommandType.Text, sql);
						}
						break;
					case "gzw":
						if (SolraDex.ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRGZW"))
						{
							obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(SolraDex.ezWeb.Constant.s_ConstantHashtable["DBCONSTRGZW"].ToString(), System.Data.CommandType.Text, sql);
						}
						else
						{
                            obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"].ToString(), CommandType.Text, sql);
						}
						break;
					case "Remote":
						if (SolraDex.ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRRemote"))
						{
							obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(SolraDex.ezWeb.Constant.s_ConstantHashtable["DBCONSTRRemote"].ToString(), System.Data.CommandType.Text, sql);
						}
						else
						{
                            obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(System.Configuration.ConfigurationSettings.AppSettings["DBConStrRemote"].ToString(), CommandType.Text, sql);
						}
						break;
					default:
                        obj = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(ConfigurationSettings.AppSettings["DBConStrQY"], CommandType.Text, sql);
						break;
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException(sql + ex);
			}

			return obj;
		}
		#endregion

		#region 设置翻页数据
		/// <summary>
		/// 设置页面中的分页数据
		/// </summary>
		/// <param name="form">表达数据</param>
		/// <param name="total">共有多少项</param>
		/// <param name="pagesize">每页显示多少项</param>
		/// <param name="pageno">当前页面</param>
		public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
		{
			// pageCount is the ceiling of total/pagesize but never below 1. Total 25 with pagesize
			// 10 gives 2 + 1 = 3, total 20 gives 2, and total 0 gives 1. pagesize must be positive
			// whenever total exceeds it, or the modulo divides by zero.
			int pageCount = 1;
			if (total > pagesize)
				pageCount = (total % pagesize == 0) ? total / pagesize : (total / pagesize) + 1;

			IContext ctx = (IContext)form.Ctx;
			// pageno is zero-based. The template receives currentPageno one-based, so pageno 0
			// shows as 1, while pageno and pageLast stay zero-based.
			ctx.Put("currentPageno", pageno + 1);
			// prePageno and nextPageno are set only when such a page exists. With pageCount 3,
			// pageno 0 gets only nextPageno 1 and pageno 2 gets only prePageno 1, so a template
			// can test for their presence.
			if (pageno > 0)
				ctx.Put("prePageno", pageno - 1);

			if (pageno < pageCount - 1)
				ctx.Put("nextPageno", pageno + 1);

			ctx.Put("pageCount", pageCount);
			ctx.Put("pageLast", pageCount - 1);
			ctx.Put("pageno", pageno);
		}
		#endregion

		#region 将传入的参数转换成带逗号而且是可以选取多条的例：“xxx”变成“('xxx')” 或者是”'xxx,aaa'“变成”('xxx','aaa')“
		/// <summary>
		/// 将传入的参数转换成带逗号而且是可以选取多条的
		/// </summary>
		/// <param name="strComma">xxx</param>
		/// <param name="columnName">比如：('xxx')</param>
		/// <returns></returns>
		static public string splitByComma(string strComma, string columnName)
		{
			// Single quotes inside values are doubled so each value stays one SQL string literal.
			// With no comma the result is column='value', so ("a", "c") gives "c='a'".
			string strSQLRst = columnName + "='" + strComma.Replace("'", "''") + "'";

			if (strComma.Contains(","))
			{
				strSQLRst = "";

				// Parts are not trimmed, so "a, b" yields c=' b' for the second part, and an empty
				// part between commas yields c=''.
				foreach (string item in strComma.Split(','))
				{
					strSQLRst += columnName + "='" + item.Replace("'", "''") + "' or ";
				}
				// Cutting the last three characters removes the final "or " but keeps the space
				// before it. So ("a,b", "c") gives "(c='a' or c='b' )".
				strSQLRst = "(" + strSQLRst.Substring(0, strSQLRst.Length - 3) + ")";
			}

			return strSQLRst;
		}
		#endregion

        #region 交换数据的存储过程的执行
        /// <summary>
        /// 执行存储过程 a00&存储过程名字
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="PROCEDUREName"></param>
        /// <param name="objConnection"></param>
        /// <param name="objTransaction"></param>
        public static void Exec(string a00, string PROCEDUREName, SqlConnection objConnection, SqlTransaction objTransaction,string tag)
        {
            // The parameter name comes from tag (A00, B00 or D00 at the call sites) and carries
            // the id as a GUID. A blank id skips execution with no error, and a non-GUID id throws
            // FormatException before any call.
            SqlCommand cmd = new SqlCommand(PROCEDUREName, objConnection, objTransaction);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter p_en = cmd.Parameters.Add(tag, SqlDbType.UniqueIdentifier, 32);
            if (a00.Trim().Length != 0)
            {
                p_en.Value = new Guid(a00);
                cmd.ExecuteNonQuery();
            }

        }
        /// <summary>
        /// 执行存储过程 a00&存储过程名字
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="PROCEDUREName"></param>
        /// <param name="objConnection"></param>
        public static void Exec(string a00, string PROCEDUREName, SqlConnection objConnection, string tag)
        {
            // This overload runs without a transaction, so each call autocommits; it is used only
            // on the paths where no transaction was begun on the connection.
            SqlCommand cmd = new SqlCommand(PROCEDUREName, objConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter p_en = cmd.Parameters.Add(tag, SqlDbType.UniqueIdentifier, 32);
            if (a00.Trim().Length != 0)
            {
                p_en.Value = new Guid(a00);
                cmd.ExecuteNonQuery();
            }

        }

        #endregion
    }
}
