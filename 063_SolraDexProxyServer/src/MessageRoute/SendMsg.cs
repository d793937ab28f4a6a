/*
 * Runs an endless background loop that moves personnel data between two SQL Server databases,
 * reached through the QY and SG connection strings. CreatThread starts one named background thread
 * per name, or resumes the existing one, and the thread runs DoAction. Each pass calls SCRY, CKRY,
 * CLSFZXX, CLFCXZRY and GXXXJ in that order. Data crosses databases through DtInsertToDB, which
 * bulk-copies a DataTable into a staging table named by its TableName, and stored procedures or
 * UPDATE batches on the other side then merge the staged rows. Progress goes to
 * m_messageRoute.ShowMsg and failures go to ConfigInfo.log; threadNameTable is static, so all
 * instances share it.
 */
using System;
using System.Collections;
using System.Threading;
using System.Data;
using System.Net.Sockets;
using SolraDex.ProxyServer.Utility;
using SqlHelper = SolraDex.BAP.Util.SqlHelper;
using System.Data.SqlClient;
using SolraDex.ProxyServer.ImportDataHelper;

namespace SolraDex.ProxyServer.MessageRoute
{
    public class SendMsg
    {
        /// <summary>
        /// Static, so it holds only the most recently created thread across all instances; each new
        /// CreatThread call overwrites it.
        /// </summary>
        private static Thread m_threadWebServer = null;
        /// <summary>
        /// Per instance: the thread runs DoAction of the instance that started it, so its messages
        /// reach only the handlers attached to that instance's router.
        /// </summary>
        private MessageRoute m_messageRoute;
        /// <summary>
        /// Keyed by thread name and shared by all instances, which lets a second CreatThread call
        /// with the same name find the running thread instead of starting another.
        /// </summary>
        public static Hashtable threadNameTable = new Hashtable();
        /// <summary>
        /// Both strings are read once, when the class is first used; every step reads from one of
        /// these databases and writes to the other.
        /// </summary>
        private static string ConnectionString_QY = ConfigInfo.strConn_DBConStrQY;
        private static string ConnectionString_SG = ConfigInfo.strConn_DBConStrSG;

        

        /// <summary>
        /// 消息路由类构造函数
        /// </summary>
        public SendMsg()
        {
            //初始化消息路由
            m_messageRoute = new MessageRoute();
        }

        /// <summary>
        /// 创建线程，WebService处理消息线程
        /// </summary>
        public int CreatThread(string tableName, DisplayMsg displayMsg)
        {
            try
            {
                // The handler is attached before the name check, so it is added even when the
                // thread already exists; attaching the same handler twice on one instance makes
                // each message reach it twice.
                if (displayMsg != null)
                {
                    m_messageRoute.displayMsg += new DisplayMsg(displayMsg.Invoke);
                }
                // For an existing name, the thread is resumed; any exception from Resume, such as
                // the thread not being suspended, is swallowed, and 0 is returned either way.
                if (threadNameTable.ContainsKey(tableName))
                {
                    Thread thread = threadNameTable[tableName] as Thread;
                    try
                    {
                        thread.Resume();
                    }
                    catch
                    {
                        return 0;
                    }
                    return 0;
                }
                ConfigInfo.log.Debug("创建线程" + tableName);

                // DoAction runs on this instance, so the router that received displayMsg above is
                // the one the thread reports to.
                m_threadWebServer = new Thread(new ThreadStart(DoAction));
                m_threadWebServer.Name = tableName;
                // As a background thread it does not keep the process alive once the foreground
                // threads end.
                m_threadWebServer.IsBackground = true;

                // The thread is registered before Start, so the table already holds it when it
                // begins running.
                threadNameTable[tableName] = m_threadWebServer;
                m_threadWebServer.Start();

                // 0 means started or already present; 1 is returned only when an exception
                // escapes.
                return 0;
            }
            catch (Exception ex)
            {
                ConfigInfo.log.Error("CreatThread:" + ex.Message.ToString());


                return 1;
            }
        }

        /// <summary>
        /// WebService处理消息线程
        /// </summary>
        public void DoAction()
        {
            // In milliseconds. Exactly 86,400,000 (24 h) switches the loop to daily mode; any
            // other value is a fixed pause after each pass.
            int SleepLongTime = ConfigInfo.SleepLongTime;//最短间隔
            while (true)
            {
                bool waited = false;
                try
                {
                    // Daily mode sleeps until the next StartTime. Example: StartTime 02:00 and now
                    // 15:30 gives today's 02:00, which is earlier, so tomorrow's 02:00 is used; ts
                    // is 10.5 h, which is 37,800 s or 37,800,000 ms.
                    if (SleepLongTime == 24 * 3600 * 1000 )
                    {
                        DateTime NowTime = DateTime.Now;
                        // The date part plus StartTime is parsed by Convert.ToDateTime; a
                        // StartTime that does not parse throws, and the catch below handles it.
                        DateTime ExcTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd ") + " " + ConfigInfo.StartTime);

                        if (DateTime.Compare(ExcTime, NowTime) < 0)
                        {
                            ExcTime = Convert.ToDateTime(DateTime.Now.AddDays(1).ToString("yyyy-MM-dd ") + " " + ConfigInfo.StartTime);
                        }

                        TimeSpan ts = ExcTime.Subtract(NowTime);

                        // Whole seconds times 1000, so fractions of a second are dropped; the wait
                        // is under one day, so it fits in an int.
                        int sleep = ((int)ts.TotalSeconds) * 1000;

                        m_messageRoute.ShowMsg("配置为24小时更新时，配置时间点为："+ConfigInfo.StartTime+" 时自动更新数据。请不要关闭程序。");

                        Thread.Sleep(sleep);
                        // Tells the catch block that this pass has already waited, so it does not
                        // add a second wait.
                        waited = true;
                    }

                    // One MessageEntity serves SCRY, CKRY and GXXXJ within a pass; each pass
                    // builds a new one.
                    MessageEntity me = new MessageEntity();

                    //删除错误认定人员信息
                    m_messageRoute.ShowMsg("正在处理5000删除认定人员信息...");
                    // Order matters: CLSFZXX fills a00_qy in LOG_DataMove and CLFCXZRY adds
                    // LOG_DataMove rows, and GXXXJ reads that table afterwards.
                    SCRY(me);
                    //删除出库认定人员
                    m_messageRoute.ShowMsg("正在处理5000出库认定人员信息...");
                    CKRY(me);
                    //处理身份证信息
                    m_messageRoute.ShowMsg("正在处理身份证问题...");
                    CLSFZXX();
                    //新增处于年轻干部中的人员
                    m_messageRoute.ShowMsg("正在处理5000新增年轻干部记录...");
                    CLFCXZRY();
                    //发送变动人员信息
                    m_messageRoute.ShowMsg("正在更新人员信息集数据...");
                    GXXXJ(me);

                    m_messageRoute.ShowMsg("更新完成。");
                    

                    GC.Collect();

                    if (SleepLongTime != 24 * 3600 * 1000 )
                    {
                        // Converts milliseconds to whole hours for the message, e.g. 7,200,000 /
                        // 3,600,000 rounds to 2.
                        m_messageRoute.ShowMsg("数据处理完成，"+ Math.Round(SleepLongTime/3.6e+06)+"小时后再次处理数据。");
                        Thread.Sleep(SleepLongTime);
                    }
                }
                catch (Exception e)
                {
                    // Reached only by exceptions that the steps do not catch themselves, such as a
                    // StartTime that fails to parse.
                    m_messageRoute.ShowMsg("数据处理出错，出错信息：" + e.Message.ToString() +"。");
                    ConfigInfo.log.Error("数据处理出错WebServer：" + e.Message.ToString());
                    // An error waits one interval before the next pass; in daily mode, once the
                    // start time was reached, the next pass waits for the next start time instead.
                    if (!waited)
                    {
                        Thread.Sleep(SleepLongTime);
                    }
                    // Restarts the loop with a fresh pass; the loop has no exit.
                    continue;
                }
            }
        }

        /// <summary>
        /// 创建数据发送线程
        /// </summary>
        public void StartSendThread(DisplayMsg displayMsg)
        {
            string tableName = "SendData";//发送数据线程
            try
            {
                SendMsg objSendMsg = new SendMsg();
                // A fresh SendMsg receives displayMsg, and the thread is named "NQGB_SendData"; a
                // repeat call resumes that thread through the shared table. The result code is not
                // used.
                int result = objSendMsg.CreatThread("NQGB_" + tableName, displayMsg);
            }
            catch (Exception e)
            {
                ConfigInfo.log.Error("启动发送线程出错：" + e.Message.ToString());

            }
        }

        /// <summary>
        /// 处理身份证信息
        /// </summary>
        private int CLSFZXX()
        {
            // 1 on success and 0 on any exception; DoAction ignores the value.
            int result = 1;
            try
            {
                //更新人员信息记录表
                string strSQL = " SELECT DISTINCT L.A00_QY,L.A00_SG,L.type,A.A0184,A.A0101 FROM LOG_DataMove L\r\n"
                                + "                                INNER JOIN A01 A ON A.A00 = L.A00_SG WHERE isupdate <> '0' ";
                // Reads the SG log rows not marked isupdate '0', with ID number and name taken
                // from A01, and stages them on QY in NQGB_DataMoveMapping.
                DataTable dt = SqlHelper.ExecuteDataset(ConnectionString_SG, CommandType.Text, strSQL).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    dt.TableName = "NQGB_DataMoveMapping";
                    // A failed copy only shows a message; the QY procedure below still runs.
                    if (!DtInsertToDB(dt, ConnectionString_QY))
                    {
                        //如果出错：
                        m_messageRoute.ShowMsg("将市管库年轻干部信息更新记录表LOG_DataMove插入到全员库出错。详细错误见日志文件。");
                    }
                }

                string strGetA00_QY = "EXEC NQGB_HQZXSFZXX ";
                // The procedure's first result set comes back to SG as A0184_A00QY, so the UPDATE
                // below can match on a00_sg and type.
                DataSet ds = SolraDex.ProxyServer.ImportDataHelper.ImportDataHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, strGetA00_QY);
                DataTable QYdt = ds.Tables[0];
                QYdt.TableName = "A0184_A00QY";
                // The copy result is not checked here; an empty table gives an empty insert.
                DtInsertToDB(QYdt, ConnectionString_SG);

                if (QYdt.Rows.Count > 0)
                {
                    // One batch: it fills a00_qy in LOG_DataMove from the staged rows and then
                    // truncates the staging table, so the next pass starts empty.
                    string strUpdate = "UPDATE LOG_DataMove SET a00_qy = c.A00_QY FROM LOG_DataMove a\r\n"
                                            +"                                INNER JOIN A0184_A00QY c ON a.a00_sg = c.A00_SG and c.type=a.type;\r\n"
                                            +"                                TRUNCATE TABLE A0184_A00QY ";

                    SqlHelper.ExecuteNonQuery(ConnectionString_SG, CommandType.Text, strUpdate);
                }

                ConfigInfo.log.Error("更新记录表LOG_DataMove身份证信息数据成功！");

            }
            catch (Exception e)
            {
                //更新身份证信息记录表出错
                ConfigInfo.log.Error("更新记录表LOG_DataMove身份证信息数据失败:" + e.Message + "！");
                result = 0;
            }
            return result;
        }

        private int CLFCXZRY()
        {
            int result = 1;
            try
            {
                // QY people with a BJJA25 record of type 5000A or 5000B, BJJA2510 null and
                // BJJA2511 null or empty, are staged on SG for NQGB_InsertLogDataMove.
                string strRYSQL = "SELECT A00 as A00_QY,A0101,A0184 FROM A01 WHERE A00 IN (SELECT DISTINCT A00 FROM BJJA25 WHERE BJJA2501 IN ('5000A','5000B') AND BJJA2510 IS NULL AND isnull(BJJA2511,'')='') ";
                DataTable dt = SqlHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, strRYSQL).Tables[0];
                dt.TableName = "NQGB_QYBJJA25_5000";
                DtInsertToDB(dt, ConnectionString_SG);
                string strInsertLogSQL = "EXEC NQGB_InsertLogDataMove  ";
                // Runs whether or not the copy above succeeded, since DtInsertToDB's result is not
                // checked.
                SolraDex.ProxyServer.ImportDataHelper.ImportDataHelper.ExecuteNonQuery(ConnectionString_SG, CommandType.Text, strInsertLogSQL);
                
                ConfigInfo.log.Error("插入副处级年轻干部的更新记录表LOG_DataMove数据成功！");
            }
            catch (Exception e)
            {
                //如果出错：
                ConfigInfo.log.Error("插入副处级年轻干部的更新记录表LOG_DataMove数据出错，错误信息："+e.Message.ToString());
                m_messageRoute.ShowMsg("插入副处级年轻干部的更新记录表LOG_DataMove数据出错。详细错误见日志文件。");
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// 更新发送变动信息
        /// </summary>
        private int GXXXJ(MessageEntity me)
        {
            DataSet ds;
            DataTable dt1 = null;
            DataTable dt2 = null;




            string strRYSQL = "";
            // Only when UpdateZhengchu is "1" are type '1000' log rows included; any other value
            // leaves them out.
            if (ConfigInfo.UpdateZhengchu == "1")
            {
                strRYSQL = " SELECT DISTINCT A00_QY , A00_SG , type FROM LOG_DataMove WHERE   isupdate <> '0' ";
            }
            else
            {//修改，对私自下发的3000a-b、5000a-b及5000a对应的正处级 不再处理。
                strRYSQL = " SELECT DISTINCT A00_QY,A00_SG,type FROM LOG_DataMove WHERE isupdate <> '0' AND type <> '1000' ";
            }

            try
            {
                //更新人员信息记录表
                DataTable bgdt = SqlHelper.ExecuteDataset(ConnectionString_SG, CommandType.Text, strRYSQL).Tables[0];
                if (bgdt.Rows.Count > 0)
                {
                    bgdt.TableName = "NQGB_GXRYA00";
                    // The staged rows are what the NQGB_HQNQBGRY procedure on QY reads below.
                    if (!DtInsertToDB(bgdt, ConnectionString_QY))
                    {
                        //如果出错：
                        m_messageRoute.ShowMsg("将市管库年轻干部信息更新记录表LOG_DataMove插入到全员库出错。详细错误见日志文件。");
                    }
                }

                string strTDGX = "EXEC NQGB_HQNQBGRY ";
                // Table 0 lists the changed people; a second table, when present, lists QY ids
                // that were not found.
                ds = SolraDex.ProxyServer.ImportDataHelper.ImportDataHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, strTDGX);
                dt1 = ds.Tables[0];
                // SG log rows not yet marked issuccess '1' are added, so earlier failures are
                // retried on every pass.
                dt2 = SqlHelper.ExecuteDataset(ConnectionString_SG, CommandType.Text, "SELECT A00_QY,A00_SG,TYPE FROM LOG_DataMove WHERE issuccess <>'1' and  isupdate <> '0' ").Tables[0];
                dt1.Merge(dt2);

                //去除重复
                dt1 = dt1.DefaultView.ToTable(true, new string[] { "A00_QY", "A00_SG", "TYPE" });




                //如果记录表中有删除信息，则将删除标记送回全员库
                if (ds.Tables.Count > 1)
                {
                    // Marks those ids in the SG log with IsUpdate '0', so later selections on
                    // isupdate <> '0' skip them.
                    QYSCRY(ds.Tables[1]);
                }
            }
            catch (Exception e)
            {
                m_messageRoute.ShowMsg("获得变动人员名单出错。详细错误见日志文件。");
                ConfigInfo.log.Error("获得变动人员名单出错：" + e.Message.ToString());
            }

            foreach (DataRow dr in dt1.Rows)
            {
                try
                {
                    // Each row has its own try, so a false result or an exception is reported and
                    // the loop continues with the next person.
                    if (me.DealData(dr["A00_QY"].ToString(), dr["A00_SG"].ToString(), dr["TYPE"].ToString()))
                    {
                        m_messageRoute.ShowMsg("人员信息更新成功。市管A00:" + dr["A00_SG"].ToString());
                    }
                    else
                    {
                        m_messageRoute.ShowMsg("人员信息更新失败！！！市管A00:" + dr["A00_SG"].ToString());

                    }
                }
                catch (Exception e)
                {
                    m_messageRoute.ShowMsg("人员信息更新出错！！！市管A00:" + dr["A00_SG"].ToString());
                    ConfigInfo.log.Error("人员信息更新出错，市管A00：" + dr["A00_SG"].ToString() + ",错误信息：" + e.Message.ToString());
                }
            }
            

            //更新时间戳
            string updateSQL  = "\r\n        UPDATE DataInterface_DIFF SET LastTimeStamp = b.LastTimeStamp,UpdateTime=b.updatetime FROM DataInterface_DIFF a" +
                                "\r\n        INNER JOIN NQGB_TBLastTimeStamp b ON a.TableName = b.TableName\r\n" +
                                "\t\tTRUNCATE TABLE NQGB_TBLastTimeStamp";
            
            // Copies LastTimeStamp and UpdateTime from NQGB_TBLastTimeStamp into
            // DataInterface_DIFF by table name, then truncates the source; a failure is logged and
            // the method still returns 1.
            try//更新出错走向后面步骤
            {
                SqlHelper.ExecuteNonQuery(ConnectionString_QY, CommandType.Text, updateSQL);
            }
            catch (Exception e)
            {
                ConfigInfo.log.Error("更新时间戳失败，错误信息：" + e.Message.ToString());
                m_messageRoute.ShowMsg("更新时间戳失败！");
            }
            return 1;
        }


        /// <summary>
        /// 删除错误人员信息
        /// </summary>
        private int SCRY(MessageEntity me)
        {
            DataTable dt = null;
            //全员库中取删除人员名单

            try
            {
                // If this query fails, dt stays null and the method returns without processing
                // anyone.
                dt = SqlHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, " EXEC NQGB_SCRY ").Tables[0];
            }
            catch (Exception e)
            {
                m_messageRoute.ShowMsg("获取删除人员出错！！！");
                ConfigInfo.log.Error("获取删除人员出错，错误信息："+e.Message.ToString());
            }

            if (dt == null)
                return 1;

            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    // DealSCRYData is called once per QY id; a false result and an exception are
                    // reported separately, and neither stops the loop.
                    if (me.DealSCRYData(dr["A00_QY"].ToString()))
                    {
                        m_messageRoute.ShowMsg("出库认定错误人员信息更新成功。A00:" + dr["A00_QY"].ToString());
                    }
                    else
                    {
                        m_messageRoute.ShowMsg("出库认定错误人员信息更新失败！！！A00:" + dr["A00_QY"].ToString());

                    }
                }
                catch (Exception e)
                {
                    m_messageRoute.ShowMsg("出库认定错误人员信息更新出错！！！A00:" + dr["A00_QY"].ToString());
                    ConfigInfo.log.Error("出库认定错误人员信息更新出错，A00：" + dr["A00_QY"].ToString() + ",错误信息：" + e.Message.ToString());
                }
            }
            return 1;
        }

        private int CKRY(MessageEntity me)
        {
            DataTable dt = null;
            //全员库中取出库人员名单

            try
            {
                // Same pattern as SCRY, using NQGB_CKRY and DealCKRYData.
                dt = SqlHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, " EXEC NQGB_CKRY ").Tables[0];
            }
            catch (Exception e)
            {
                m_messageRoute.ShowMsg("获取出库人员出错！！！");
                ConfigInfo.log.Error("获取出库人员出错，错误信息：" + e.Message.ToString());
            }

            if (dt == null)
                return 1;

            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    if (me.DealCKRYData(dr["A00_QY"].ToString()))
                    {
                        m_messageRoute.ShowMsg("出库认定错误人员信息更新成功。A00:" + dr["A00_QY"].ToString());
                    }
                    else
                    {
                        m_messageRoute.ShowMsg("出库认定错误人员信息更新失败！！！A00:" + dr["A00_QY"].ToString());

                    }
                }
                catch (Exception e)
                {
                    m_messageRoute.ShowMsg("出库认定错误人员信息更新出错！！！A00:" + dr["A00_QY"].ToString());
                    ConfigInfo.log.Error("出库认定错误人员信息更新出错，A00：" + dr["A00_QY"].ToString() + ",错误信息：" + e.Message.ToString());
                }
            }
            return 1;
        }
        /// <summary>
        /// 向记录表写入错误信息
        /// </summary>
        private int QYSCRY(DataTable dt)
        {
            string strSQL = "";
            foreach (DataRow dr in dt.Rows)
            {
                // Builds one batch with one UPDATE per row; GetSqlsData doubles single quotes, so
                // an id O'1 is written as 'O''1'.
                strSQL = strSQL + "UPDATE LOG_DataMove SET LogContent='全员库无法找到此人！',IsUpdate='0',UpdateTime=GETDATE() WHERE a00_qy = '" + SolraDex.ProxyServer.ImportDataHelper.ImportDataHelper.GetSqlsData(dr["A00_QY"].ToString()) + "';";
            }

            try//更新出错走向后面步骤
            {
                // An empty table produces no batch and no database call.
                if(strSQL!="")
                    SqlHelper.ExecuteNonQuery(ConnectionString_SG, CommandType.Text, strSQL);
            }
            catch (Exception e)
            {
                ConfigInfo.log.Error("记录删除人员LOG_DataMove日志信息出错：" + e.Message.ToString() + "SQL:" + strSQL);
            }

            return 1;
        }



        /// <summary>
        /// Bulk-copies every row of dt into the table named by dt.TableName on the target database
        /// inside one transaction, so either all rows land or none do. Without column mappings,
        /// SqlBulkCopy maps columns by position. A failure during the copy is rolled back, logged
        /// and returned as false; a failure in Open or BeginTransaction happens before the try
        /// block and propagates to the caller.
        /// </summary>
        public bool DtInsertToDB(DataTable dt, string target_ConnectionString)
        {
            SqlConnection conn = new SqlConnection(target_ConnectionString);
            conn.Open();
            SqlTransaction myTrans = conn.BeginTransaction();
            try
            {
                SqlBulkCopy bc = new SqlBulkCopy(conn, SqlBulkCopyOptions.Default, myTrans);
                //设置要插入的表名
                bc.DestinationTableName = dt.TableName;
                //执行插入
                bc.WriteToServer(dt);

                //提交事务
                myTrans.Commit();
                conn.Close();
            }
            catch (Exception e)
            {
                //回滚事务
                myTrans.Rollback();
                conn.Close();
                ConfigInfo.log.Error(dt.TableName + "表数据插入数据库出错：" + e.Message.ToString());
                return false;
            }
            return true;
        }


    }
}
