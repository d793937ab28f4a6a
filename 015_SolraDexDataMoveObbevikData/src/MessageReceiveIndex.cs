/*
 * Imports one received batch of messages into SQL Server and later hands pending messages to the
 * adapter handlers. ImportBag opens a connection and a transaction and stores them in
 * objConnection and objTransaction, which every instance SQL helper reuses, so those helpers only
 * work after ImportBag has set both. It then records the batch in MessageReceiveIndex, stores each
 * message in Z_ReceiveQueue with a link row in Message_Index_R, settles the sender's feedback, and
 * for BN stages messages in Z_SendQueueTemplate before copying them to Z_SendQueue. The static
 * ReceiveMessage overloads and DealMsg pick messages whose Message_Index_R state is 1, dispatch
 * them by event type and system id, and move them out of state 1. Several queries read SYSTEM_ID
 * from the current HTTP session, so these methods need a live request.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using SolraDex.BAP.Util;
using System.Configuration;
using System.Data.OleDb;
using ICSharpCode.SharpZipLib.Zip;
using System.Web;

namespace SolraDex.DataMoveObbevik.Data
{
    /// <summary>
    /// Each instance handles one batch: the first row of DsSend's first table carries the batch
    /// index, DsReceive carries the sender's feedback, and the messages come either from one
    /// DataSet or from a list of DataSets.
    /// </summary>
    public class MessageReceiveIndex
    {
        //从xml文件获取的ds
        private DataSet dsMessage = null;
        /// <summary>
        /// Feedback from the sending side; only the first row's "index" and "state" columns are
        /// read, by updateSendBack and CheckReceive.
        /// </summary>
        private DataSet DsReceive;
        /// <summary>
        /// The first row's "index" becomes the batch Guid in ImportBag and the current batch key in
        /// DealMsg, so both need at least one row here.
        /// </summary>
        private DataSet DsSend;
        /// <summary>
        /// When not null, ImportBag inserts each element instead of dsMessage; each element is cast
        /// to DataSet, so a non-DataSet element arrives as null.
        /// </summary>
        private System.Collections.ArrayList ArrdsMessage = null;
        /// <summary>
        /// Set by ImportBag; ExecuteQuery attaches every instance command to this transaction so
        /// the whole import commits or rolls back together.
        /// </summary>
        private SqlTransaction objTransaction;
        private SqlConnection objConnection;
        /// <summary>
        /// Key of the batch row in MessageReceiveIndex and the value written to
        /// Message_Index_R.[index] for every message in the batch.
        /// </summary>
        private Guid index; //本批次的Index
        /// <summary>
        /// This and the next four fields are only stored through their properties; no method in
        /// this class reads them.
        /// </summary>
        private string receiveTime;
        private string sendTime;
        private string completeTime;
        private AppVariable.SystemType systemType;
        private string operateUser = "";

        /// <summary>
        /// Defaults to AlreadyReceive; no method in this class changes it.
        /// </summary>
        private IndexState state = IndexState.AlreadyReceive;

        public SqlTransaction ObjTransaction
        {
            set { objTransaction = value; }
            get { return objTransaction; }
        }
        /// <summary>
        /// Read only by DealMsg, which on the last bag tries to close every receive batch of the
        /// session's system.
        /// </summary>
        private bool _lastBag = false;
        public SqlConnection ObjConnection
        {
            set { objConnection = value; }
            get { return objConnection; }
        }
        public Guid Index
        {
            set { index = value; }
            get { return index; }
        }
        public string ReceiveTime
        {
            set { receiveTime = value; }
            get { return receiveTime; }
        }
        public string SendTime
        {
            set { sendTime = value; }
            get { return sendTime; }
        }
        public string CompleteTime
        {
            get { return completeTime; }
            set { completeTime = value; }
        }
        public string OperateUser
        {
            get { return operateUser; }
            set { operateUser = value; }
        }
        public IndexState State
        {
            get { return state; }
            set { state = value; }
        }
        public AppVariable.SystemType SystemType
        {
            set { systemType = value; }
            get { return systemType; }
        }

        public bool LastBag
        {
            get { return _lastBag; }
            set { _lastBag = value; }
        }

        /// <summary>
        /// Nothing in this class sets Error or ErrorMessage; failures surface as exceptions or
        /// return values instead.
        /// </summary>
        public int Error = 0;
        public string ErrorMessage = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        public MessageReceiveIndex(DataSet dsMessage, DataSet DsSend, DataSet DsReceive, AppVariable.SystemType systemType, bool lastBag)
        {
            // Only this constructor sets LastBag; the other two leave it false, so DealMsg never
            // runs its closing step for them.
            this.systemType = systemType;
            this.dsMessage = dsMessage;
            this.DsSend = DsSend;
            this.DsReceive = DsReceive;
            this.LastBag = lastBag;  //是否是最后一包
        }

        public MessageReceiveIndex(DataSet dsMessage, DataSet DsSend, DataSet DsReceive, AppVariable.SystemType systemType)
        {
            this.systemType = systemType;
            this.dsMessage = dsMessage;
            this.DsSend = DsSend;
            this.DsReceive = DsReceive;
        }

        /// <summary>
        /// Leaves dsMessage null, so ImportBag takes the list branch both when inserting messages
        /// and when staging for BN.
        /// </summary>
        public MessageReceiveIndex(System.Collections.ArrayList arrdsMessage, DataSet DsSend, DataSet DsReceive, AppVariable.SystemType systemType)
        {
            this.systemType = systemType;
            this.ArrdsMessage = arrdsMessage;
            this.DsSend = DsSend;
            this.DsReceive = DsReceive;
        }

        /// <summary>
        /// 是否正在收包
        /// </summary>
        /// <returns></returns>
        public bool Checkbag()
        {

            // Uses the overload that also looks at DsSend when the feedback table is empty.
            return CheckReceive(DsReceive, DsSend);
        }


        /// <summary>
        /// 导入包
        /// </summary>
        public void ImportBag()
        {
            SqlConnection sqlConn;
            // A fresh connection from the DBConStr setting; it is opened before the try, so a
            // failure to open or to begin the transaction is thrown without the rollback path.
            sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            sqlConn.Open();
            SqlTransaction sqlTran;
            sqlTran = sqlConn.BeginTransaction();
            // Storing the pair in the fields is what lets BeginReceiveIndex, the insert helpers
            // and CopyToSendTemplateAndClearAll run inside this transaction.
            objTransaction = sqlTran;
            objConnection = sqlConn;
            try
            {
                // With no DsSend rows the batch index stays unset, no batch row or message is
                // written, and only the feedback update and the copy step run.
                if (DsSend.Tables[0].Rows.Count > 0)
                {
                    //取得本批次的Index 
                    index = new System.Guid(DsSend.Tables[0].Rows[0]["index"].ToString());

                    //开始事物创建本批次
                    BeginReceiveIndex();

                    //创建发送队列模板
                    BuildZ_SendQueueTemplate();
                    //插入消息域
                    if (ArrdsMessage != null)
                    {
                        // Each DataSet's first table is inserted in list order; duplicate message
                        // ids across sets are skipped by the insert's existence check.
                        for (int i = 0; i < ArrdsMessage.Count; i++)
                        {
                            InsertMessageReceiveIndex(ArrdsMessage[i] as DataSet);
                        }
                    }
                    else
                    {
                        InsertMessageReceiveIndex(dsMessage);
                    }
                }

                //更新发送方回馈的状态
                updateSendBack(DsReceive);

                //插入发送队列
                if (systemType == AppVariable.SystemType.BN)
                {
                    // Only BN stages messages for forwarding; for other system types this call
                    // puts nothing into the template, so the copy step that follows finds no rows
                    // from this batch.
                    if (ArrdsMessage != null)
                    {
                        for (int i = 0; i < ArrdsMessage.Count; i++)
                        {
                            InsertZ_SendQueueTemplate(ArrdsMessage[i] as DataSet);
                        }
                    }
                    else
                    {
                        InsertZ_SendQueueTemplate(dsMessage);
                    }
                }

                //复制到发送队列并且清空临时表
                CopyToSendTemplateAndClearAll();

                // Commit happens only after every step, including the copy and the template
                // cleanup, has succeeded.
                ObjTransaction.Commit();
                objConnection.Close();

            }
            catch (Exception ex)
            {
                // Any exception in the steps above undoes the batch row, the queue inserts and the
                // staging copy, closes the connection, and is thrown again to the caller.
                ObjTransaction.Rollback();
                objConnection.Close();
                throw ex;
            }

        }

        /// <summary>
        /// 复制到发送队列并且清空临时表
        /// </summary>
        public void CopyToSendTemplateAndClearAll()
        {
            // Needs objConnection and objTransaction from ImportBag, because the statements go
            // through the instance ExecuteQuery.
            StringBuilder sql = new StringBuilder();
            try
            {
                // Messages already in Z_SendQueue are skipped by id, and the rest are copied in
                // MsgOrder order, which is the order they were staged in; MsgOrder itself is not
                // copied.
                sql.Append("set IDENTITY_INSERT [Z_SendQueue] off;");
                sql.Append("INSERT INTO Z_SendQueue ");
                sql.Append("([MsgID],[MsgType],[SourceNodeID],[PhysicalNodeID],[NodeList],[EventType],");
                sql.Append("[MsgText],[ReceiveTime],[DealTime],[MsgState],[MsgVersion],[PackageID],");
                sql.Append("[BlockCount],[BlockNumber],[MsgLevel],[SystemID] )");
                sql.Append("  SELECT ");
                sql.Append("[MsgID],[MsgType],[SourceNodeID],[PhysicalNodeID],[NodeList],[EventType],");
                sql.Append("[MsgText],[ReceiveTime],[DealTime],[MsgState],[MsgVersion],[PackageID],");
                sql.Append("[BlockCount],[BlockNumber],[MsgLevel],[SystemID] ");
                sql.Append("  FROM Z_SendQueueTemplate where msgid not in (select msgid from z_sendqueue) ");
                sql.Append(" order by [MsgOrder];set IDENTITY_INSERT [Z_SendQueue] on;");
                // The staging table is emptied right after the copy, including any rows skipped as
                // duplicates, so each import starts with an empty template.
                this.ExecuteQuery(sql.ToString());

                //清空临时表
                this.ExecuteQuery("delete from Z_SendQueueTemplate");
            }
            catch (System.Exception ex)
            {
                // Rethrown so ImportBag's handler rolls back the transaction.
                throw ex;
            }

        }



        /// <summary>
        /// 消息上报
        /// </summary>
        /// <returns></returns>
        public static string ReceiveMessage()
        {
            // Takes the single oldest pending message (state 1 in Message_Index_R, lowest
            // msgorder). Returns "true" when nothing is pending or the message was handled, the
            // message id when DealData fails, and "false" when the node-management parse fails. On
            // failure the state stays 1, so the next call picks up the same message again.
            System.Data.DataTable dt = DataSource.ExecuteQuery(" select top 1 msgtext,Z_ReceiveQueue.msgid,Z_ReceiveQueue.msgtype,Z_ReceiveQueue.systemid,Z_ReceiveQueue.eventtype from Z_ReceiveQueue  inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.state =1 order by  Z_ReceiveQueue.msgorder asc ");
            if (dt.Rows.Count > 0)
            {
                // Event types are compared in lower case, so "NodeManage" and "nodemanage" both
                // take the node-management branch below.
                if (dt.Rows[0]["eventtype"].ToString().ToLower() != "nodemanage")
                {
                    if ((dt.Rows[0]["systemid"].ToString() == "2000" || dt.Rows[0]["systemid"].ToString() == "1011"))
                    {
                        // For systems 2000 and 1011, anything but a table-change message (msgtype 2)
                        // is marked done without being processed.
                        if (dt.Rows[0]["msgtype"].ToString().ToLower() != "2")
                        {
                            DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid='" + dt.Rows[0]["msgid"].ToString() + "'");
                            return "true";
                        }
                        else
                        {
                            if (DealData(dt.Rows[0]["msgtext"].ToString(), dt.Rows[0]["systemid"].ToString()))
                            {
                                DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid='" + dt.Rows[0]["msgid"].ToString() + "'");

                                return "true";
                            }
                            else
                            {
                                return (dt.Rows[0]["msgid"].ToString());
                            }
                        }

                    }
                    else
                    {
                        // Systems 2015 and 5010 are both processed with "2015" as the type
                        // argument passed to DealData.
                        if ((dt.Rows[0]["systemid"].ToString() == "2015" || dt.Rows[0]["systemid"].ToString() == "5010"))
                        {
                            if (DealData(dt.Rows[0]["msgtext"].ToString(), "2015"))
                            {
                                DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid='" + dt.Rows[0]["msgid"].ToString() + "'");
                                return "true";
                            }
                            else
                            {
                                return (dt.Rows[0]["msgid"].ToString());
                            }
                        }
                        else
                        {
                            // Messages from any other system are marked done (state 2) without
                            // being processed.
                            DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid='" + dt.Rows[0]["msgid"].ToString() + "'");
                            return "true";

                        }
                    }

                }
                else
                {
                    // Resolves the MessageLog folder against the current request, so this branch
                    // needs HttpContext.Current.
                    string filepath = HttpContext.Current.Server.MapPath("MessageLog");
                    System.Data.SqlClient.SqlConnection sqlCon = DataSource.Connection();     //连接数据库  
                    SolraDex.DXA.Adapter.NodeManage.NodeUpdate fn = new SolraDex.DXA.Adapter.NodeManage.NodeUpdate();
                    // The message is built from fixed header values; only the message text comes
                    // from the queued row.
                    SolraDex.DXA.Adapter.Common.Message objMessage = new SolraDex.DXA.Adapter.Common.Message("2", "11", "*", dt.Rows[0]["msgText"] + "", "1.02", "2", ref sqlCon, "1", "nodeManage");
                    bool bn = fn.ParseMessage(objMessage, sqlCon, filepath);        //解析、执行消息  
                    //关闭数据库连接  
                    if (sqlCon.State == ConnectionState.Open)
                    {
                        // Closed only if ParseMessage left it open; ParseMessage is not wrapped in
                        // a try, so if it throws, this close is skipped.
                        sqlCon.Close();
                    }
                    if (bn)
                    {
                        DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid='" + dt.Rows[0]["msgid"].ToString() + "'");
                        return "true";
                    }
                    else
                    {
                        // The state stays 1 here, so the message remains pending.
                        return "false";
                    }
                }

            }
            else
            {
                return "true";
            }

        }

        /// <summary>
        /// Works through the backlog first: pending messages of other batches, oldest first, then
        /// every row of detReceive under the current batch index. Reading DsSend's first row means
        /// DsSend must not be empty. Both passes use ReceiveMessage(Guid), which only finds
        /// messages still at state 1.
        /// </summary>
        public void DealMsg(DataSet detReceive)
        {
            string sendIndex = DsSend.Tables[0].Rows[0]["index"] + "";
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select {0} from z_receivequeue a inner join ");
            strSql.Append(" message_index_r b on a.msgid = b.msgid ");
            // {0} is filled twice from the same text: once with count(*) to test, and once with
            // a.* and b.[index] to fetch rows.
            strSql.Append(" where b.[index] <> '" + sendIndex.Replace("'", "''") + "' and b.state =1");
            // The count query runs first so the row fetch and its loop are skipped when no other
            // batch has pending messages.
            if (Convert.ToInt32(DataSource.ExecuteScalar(string.Format(strSql.ToString(), "count(*)"))) > 0)
            {
                DataTable dtF = DataSource.ExecuteQuery(string.Format(strSql.ToString(), "a.*, b.[index]") + " order by a.msgorder");
                foreach (DataRow dr in dtF.Rows)
                {
                    try
                    {
                        // An exception for one backlog message is recorded as a failure and the
                        // loop moves on to the next one.
                        if (ReceiveMessage(new Guid(dr["msgid"] + "")))
                        {
                            // Each result is recorded against the message's own batch index;
                            // UpdateState touches Message_Index_R only when that index matches.
                            UpdateState(true, dr["msgid"] + "", dr["index"] + "");
                        }
                        else
                        {
                            UpdateState(false, dr["msgid"] + "", dr["index"] + "");
                        }
                    }
                    catch
                    {
                        UpdateState(false, dr["msgid"] + "", dr["index"] + "");
                    }
                }
            }
            // Unlike the backlog loop, this one has no try/catch, so an exception here, including
            // a msgid that is not a Guid, stops the loop and reaches the caller.
            foreach (DataRow dr in detReceive.Tables[0].Rows)
            {
                if (ReceiveMessage(new Guid(dr["msgid"] + "")))
                {
                    UpdateState(true, dr["msgid"] + "", sendIndex);
                }
                else
                {
                    UpdateState(false, dr["msgid"] + "", sendIndex);
                }
            }
            // On the last bag, if no message linked to this system's receive batches is still at
            // state 1, every receive batch row of the system is set to state 5 with the current
            // time as its send time.
            if (LastBag)
            {
                string sqlCommand = "if not exists ( select message_index_r.state from  messagereceiveindex inner join message_index_r  on  message_index_r.[index]=messagereceiveindex.[index]  and message_index_r.state =1 and systemid =" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + ") update  messagereceiveindex set messagereceiveindex.state =5 ,messagereceiveindex.sendtime = '" + DateTime.Now.ToString() + "' where systemid =" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + "";
                DataSource.ExecuteNonQuery(sqlCommand);
            }
        }

        /// <summary>
        /// Moves a message out of state 1 in both tables. Success writes msgstate 3 to
        /// Z_ReceiveQueue and state 2 to Message_Index_R; failure writes 2 and 3. For example, a
        /// failed message ends up with msgstate 2 and index state 3. The index update also needs
        /// the batch index to match, so a wrong indexID changes only the queue row.
        /// </summary>
        private void UpdateState(bool state, string msgID, string indexID)
        {
            int querystate = state ? 3 : 2;
            int indexstate = state ? 2 : 3;
            string sql = "update z_receivequeue set msgstate = " + querystate + " where msgid = '" + msgID.Replace("'", "''") + "' " +
            "update message_index_r set state = " + indexstate + " where msgid = '" + msgID.Replace("'", "''") + "' and [index] = '" + indexID.Replace("'", "''") + "'";
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 上报消息
        /// </summary>
        /// <returns></returns>
        public static bool ReceiveMessage(Guid index)
        {
            // The argument is a message id. A message that is missing or no longer at state 1
            // yields no row and returns false.
            System.Data.DataTable dt = DataSource.ExecuteQuery(" select * from Z_ReceiveQueue  inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.state =1 and Z_ReceiveQueue.msgid='" + index.ToString() + "'");
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["eventtype"].ToString().ToLower() != "nodemanage")
                {
                    // Only msgtype 2 (the table-change messages 030 sends) reaches the handlers
                    // below; any other type counts as success without being processed.
                    if (dt.Rows[0]["msgtype"].ToString() != "2")            //过滤回执
                    {
                        // This returns without changing Message_Index_R; in DealMsg the following
                        // UpdateState call records the outcome.
                        return true;

                    }
                    else
                    {
                        if ((dt.Rows[0]["systemid"].ToString() == "2000" || dt.Rows[0]["systemid"].ToString() == "1011"))
                        {


                            // Successful messages of systems 2000 and 1011 are also marked state 2
                            // here, using a parameterized update.
                            if (DealData(dt.Rows[0]["MsgText"].ToString(), dt.Rows[0]["systemid"].ToString()))
                            {
                                DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid=@msgid", CommandType.Text, new SqlParameter[] { new SqlParameter("@msgid", dt.Rows[0]["msgid"].ToString()) });
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            if ((dt.Rows[0]["systemid"].ToString() == "2015" || dt.Rows[0]["systemid"].ToString() == "5010"))
                            {
                                // Systems 2015 and 5010 go to the statistics data handler with a
                                // Message built from the row's own columns; the result is returned
                                // without any state update here, so recording it is left to the
                                // caller.
                                SolraDex.DXA.Adapter.StatDataManage.DataUpdate fn = new SolraDex.DXA.Adapter.StatDataManage.DataUpdate();
                                System.Data.SqlClient.SqlConnection sqlCon = DataSource.Connection();     //连接数据库  
                                DataRow dr = dt.Rows[0];
                                SolraDex.DXA.Adapter.Common.Message objMessage = new SolraDex.DXA.Adapter.Common.Message(dr["msgtype"] + "", dr["SourceNodeID"] + "", dr["NodeList"] + "", dr["MsgText"] + "", dr["MsgVersion"] + "", dr["MsgLevel"] + "", ref sqlCon, dr["SystemID"] + "");
                                if (sqlCon.State == ConnectionState.Open)
                                {
                                    sqlCon.Close();
                                }
                                return fn.DealData(objMessage, sqlCon);

                            }

                            else
                            {
                                // A message from any other system is reported as a failure.
                                return false;

                            }
                        }
                    }
                }
                else
                {
                    // Node-management messages are parsed from their text alone; the finally block
                    // disposes the connection whether ParseMessage returns or throws.
                    string filepath = HttpContext.Current.Server.MapPath("MessageLog");
                    SolraDex.DXA.Adapter.NodeManage.NodeUpdate fn = new SolraDex.DXA.Adapter.NodeManage.NodeUpdate();
                    System.Data.SqlClient.SqlConnection sqlCon = DataSource.Connection();     //连接数据库  
                    try
                    {
                        return fn.ParseMessage(dt.Rows[0]["msgtext"].ToString(), sqlCon);
                    }
                    finally
                    {
                        if (sqlCon != null)
                            sqlCon.Dispose();
                    }
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 更新发送方的回馈
        /// </summary>
        /// <param name="dsReceive"></param>
        private void updateSendBack(DataSet dsReceive)
        {
            // Reads the unfinished send batches (state not 3) of the session's system; the read
            // goes through DataSource and not through the import transaction.
            string strsql = "select * from MessageSendIndex where state <>3 and systemid =" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + "";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                // An empty feedback table leaves MessageSendIndex unchanged. Only the first
                // unfinished batch is compared, case-insensitively, so "AB12…" matches "ab12…".
                if (dsReceive.Tables[0].Rows.Count != 0)
                    if (dt.Rows[0]["index"].ToString().ToUpper() == dsReceive.Tables[0].Rows[0]["index"].ToString().ToUpper() && dsReceive.Tables[0].Rows[0]["state"].ToString() == "5")
                    {
                        // Marks the matched send batch finished (state 3) with the current time,
                        // inside the import transaction.
                        ExecuteQuery("update MessageSendIndex set state =3 , CompleteTime = '" + DateTime.Now.ToString() + "' where [index]=@Index",
                            new SqlParameter("@Index", dsReceive.Tables[0].Rows[0]["index"].ToString()));

                    }
            }
        }

        private void BeginReceiveIndex()
        {
            // First closes (state 5) every receive batch that no longer has a pending message in
            // Message_Index_R, then adds this batch if it is absent.
            string strsql = " update messagereceiveindex set state =5 where [index] not in( select [index] from message_index_r where state =1)";
            // New BN batches start at state 5 and others at 4. The new ID is the table's highest
            // id plus one, so 1 on an empty table and 8 when the highest is 7. Send time, operator
            // and complete time start as empty strings.
            int state = (systemType == AppVariable.SystemType.BN) ? 5 : 4;//：批量处理（构造zip）
            strsql = strsql + "if not exists (select * from MessageReceiveIndex where [index]='"
                + index.ToString() + "') insert into MessageReceiveIndex ([Index],ID,ReceiveTime,SendTime,State,OperateUser,CompleteTime,SystemID)  select '"
                + index.ToString() + "' , isnull(max(id),0)+1,'"
                + DateTime.Now.ToString() + "','',"
                + state + ",'','',"+ HttpContext.Current.Session["SYSTEM_ID"].ToString() +" from MessageReceiveIndex";
            this.ExecuteQuery(strsql);
        }

        /// <summary>
        /// 插入消息域
        /// </summary>
        /// <param name="dsMessage"></param>
        private void InsertMessageReceiveIndex(DataSet dsMessage)
        {
            // Each row goes into Z_ReceiveQueue with MsgState forced to 1, then gets a
            // Message_Index_R link to this batch. Both inserts skip an existing MsgID, so a
            // message seen before keeps its earlier batch index and state.
            DataTable dt = dsMessage.Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string strsql = " if not exists( select * from Z_ReceiveQueue  where msgid=@MsgID)  insert into Z_ReceiveQueue(" +
                    "MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,DealTime,MsgState,MsgVersion,PackageID,BlockCount,BlockNumber,MsgLevel,SystemID) values( " +
                    "@MsgID,@MsgType,@SourceNodeID,@PhysicalNodeID,@NodeList,@EventType,@MsgText,@ReceiveTime,@DealTime,1," +
                    "@MsgVersion,@PackageID,@BlockCount,@BlockNumber,@MsgLevel,@SystemID)";
                ExecuteQuery(strsql, MessageParameters(dt.Rows[i], "MsgID", "MsgType", "SourceNodeID", "PhysicalNodeID", "NodeList", "EventType", "MsgText",
                    "ReceiveTime", "DealTime", "MsgVersion", "PackageID", "BlockCount", "BlockNumber", "MsgLevel", "SystemID"));
                // BN links start at state 3, and the pending queries in this class look only for
                // state 1, so they never pick up BN messages.
                int state = (systemType == AppVariable.SystemType.BN) ? 3 : 1; //未处理  :未上报
                strsql = " if not exists(select * from Message_Index_R where msgid=@MsgID) insert into Message_Index_R(msgid,[index],state) values(@MsgID,'" + index.ToString() + "'," + state + ")";
                // Only MsgID is passed as a parameter; the batch index and state are written into
                // the statement text.
                ExecuteQuery(strsql, MessageParameters(dt.Rows[i], "MsgID"));
            }

        }

        /// <summary>
        /// 插入消息域
        /// </summary>
        /// <param name="dsMessage"></param>
        private void InsertMessageSendIndex(DataSet dsMessage)
        {
            // Same shape as the template insert, but writes straight into Z_SendQueue and takes
            // MsgState from the row; existing ids are skipped.
            DataTable dt = dsMessage.Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                string strsql = " if not exists( select * from Z_SendQueue  where msgid=@MsgID) insert into Z_SendQueue(" +
                    "MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,DealTime,MsgState,MsgVersion,PackageID,BlockCount,BlockNumber,MsgLevel,SystemID) values( " +
                    "@MsgID,@MsgType,@SourceNodeID,@PhysicalNodeID,@NodeList,@EventType,@MsgText,@ReceiveTime,@DealTime,@MsgState," +
                    "@MsgVersion,@PackageID,@BlockCount,@BlockNumber,@MsgLevel,@SystemID)";
                ExecuteQuery(strsql, MessageParameters(dt.Rows[i], "MsgID", "MsgType", "SourceNodeID", "PhysicalNodeID", "NodeList", "EventType", "MsgText",
                    "ReceiveTime", "DealTime", "MsgState", "MsgVersion", "PackageID", "BlockCount", "BlockNumber", "MsgLevel", "SystemID"));

            }

        }

        /// <summary>
        /// 发送队列表生成模板
        /// </summary>
        private void BuildZ_SendQueueTemplate()
        {
            // Creates the staging table only when it is missing, so later imports reuse it. Its
            // MsgOrder identity records insertion order for the copy step. Its foreign key to
            // Z_NodeTree is enabled after creation, so staging a row whose SourceNodeID has no
            // node fails and triggers ImportBag's rollback. Deleting a node cascades to its staged
            // rows.
            StringBuilder SQLString = new StringBuilder();
            SQLString.Append("BEGIN TRANSACTION CreateTempTable ");
            SQLString.Append("if not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[z_sendqueuetemplate]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) begin ");
            SQLString.Append("CREATE TABLE [dbo].[Z_SendQueueTemplate](");
            SQLString.Append("[MsgID] [uniqueidentifier] NOT NULL,");
            SQLString.Append("[MsgOrder] [int] IDENTITY(1,1) NOT NULL,");
            SQLString.Append("[MsgType] [nvarchar](10) COLLATE Chinese_PRC_CI_AS NOT NULL,");
            SQLString.Append("[SourceNodeID] [uniqueidentifier] NOT NULL,");
            SQLString.Append("[PhysicalNodeID] [uniqueidentifier] NOT NULL,");
            SQLString.Append("[NodeList] [nvarchar](2000) COLLATE Chinese_PRC_CI_AS NOT NULL,");
            SQLString.Append("[EventType] [nvarchar](200) COLLATE Chinese_PRC_CI_AS NOT NULL DEFAULT ('')");
            SQLString.Append(",[MsgText] [ntext] COLLATE Chinese_PRC_CI_AS NOT NULL,");
            SQLString.Append("[ReceiveTime] [datetime] NOT NULL,");
            SQLString.Append("[DealTime] [datetime] NULL,");
            SQLString.Append("[MsgState] [tinyint] NOT NULL DEFAULT ((0)),");
            SQLString.Append("[MsgVersion] [nvarchar](50) COLLATE Chinese_PRC_CI_AS NOT NULL,");
            SQLString.Append("[PackageID] [uniqueidentifier] NULL,");
            SQLString.Append("[BlockCount] [int] NOT NULL DEFAULT ((0)),");
            SQLString.Append("[BlockNumber] [int] NOT NULL DEFAULT ((0)),");
            SQLString.Append("[MsgLevel] [tinyint] NOT NULL,");
            SQLString.Append("[SystemID] [int] NOT NULL DEFAULT ((0)) PRIMARY KEY NONCLUSTERED ");
            SQLString.Append("([MsgID] ASC)  WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]");
            SQLString.Append(") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY];");
            SQLString.Append("\tALTER TABLE [dbo].[Z_SendQueueTemplate]  WITH NOCHECK ADD  CONSTRAINT ");
            SQLString.Append("\t[FK_Z_SendQueueTemplate_Z_NodeTree] FOREIGN KEY([SourceNodeID]) REFERENCES [dbo].[Z_NodeTree] ([NodeID]) ON UPDATE CASCADE ON DELETE CASCADE; ");
            SQLString.Append("ALTER TABLE [dbo].[Z_SendQueueTemplate] CHECK CONSTRAINT [FK_Z_SendQueueTemplate_Z_NodeTree];  end ");
            SQLString.Append("SAVE TRANSACTION CreateTempTable  ");
            SQLString.Append("ROLLBACK TRANSACTION CreateTempTable  ");
            SQLString.Append("COMMIT TRANSACTION");

            // Runs through ExecuteQuery, so the creation happens inside the import transaction.
            ExecuteQuery(SQLString.ToString());

        }

        /// <summary>
        /// 插入发送队列模板
        /// </summary>
        /// <param name="dsMessage"></param>
        private void InsertZ_SendQueueTemplate(DataSet dsMessage)
        {
            // Skips ids already staged, so a message that appears in two DataSets of the list is
            // staged once, in the position of its first appearance.
            DataTable dt = dsMessage.Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string strsql = " if not exists( select * from Z_SendQueueTemplate  where msgid=@MsgID) insert into Z_SendQueueTemplate(" +
                    "MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,DealTime,MsgState,MsgVersion,PackageID,BlockCount,BlockNumber,MsgLevel,SystemID) values( " +
                    "@MsgID,@MsgType,@SourceNodeID,@PhysicalNodeID,@NodeList,@EventType,@MsgText,@ReceiveTime,@DealTime,@MsgState," +
                    "@MsgVersion,@PackageID,@BlockCount,@BlockNumber,@MsgLevel,@SystemID)";
                ExecuteQuery(strsql, MessageParameters(dt.Rows[i], "MsgID", "MsgType", "SourceNodeID", "PhysicalNodeID", "NodeList", "EventType", "MsgText",
                    "ReceiveTime", "DealTime", "MsgState", "MsgVersion", "PackageID", "BlockCount", "BlockNumber", "MsgLevel", "SystemID"));
            }

        }

        /// <summary>
        /// 按列名生成SQL参数
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        private static SqlParameter[] MessageParameters(DataRow row, params string[] columns)
        {
            // Each column becomes a parameter with the same name plus @, for example "MsgID"
            // becomes "@MsgID". Every value is passed as a string, so DBNull becomes "", except a
            // null PackageID or DealTime, which is passed as NULL; the server converts the types.
            SqlParameter[] parameters = new SqlParameter[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                // Every named column must exist in the row; a missing name makes the DataRow
                // indexer throw before any SQL runs.
                parameters[i] = new SqlParameter("@" + columns[i], (row[columns[i]] == DBNull.Value && (columns[i] == "PackageID" || columns[i] == "DealTime")) ? DBNull.Value : (object)row[columns[i]].ToString());
            }
            return parameters;
        }


        /// <summary>
        /// 执行SQL命令
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        private void ExecuteQuery(string sql, params SqlParameter[] parameters)
        {
            // The command joins the stored transaction; a connection with an open transaction
            // rejects commands that are not attached to it.
            SqlCommand sqlCmd = new SqlCommand(sql, objConnection, objTransaction);
            // Allows each statement up to 200 seconds before SqlClient gives up.
            sqlCmd.CommandTimeout = 200;
            sqlCmd.Parameters.AddRange(parameters);
            sqlCmd.ExecuteNonQuery();

        }

        /// <summary>
        /// 是否正在收包
        /// </summary>
        /// <param name="dsReceive"></param>
        /// <returns></returns>
        private static bool CheckReceive(DataSet dsReceive)
        {
            // Decides from the feedback alone. With no unfinished send batch the result is true
            // only when the feedback is empty. With one, an empty feedback gives false, and
            // otherwise the result is true only when the first unfinished batch matches the
            // feedback index and the feedback state is "5".
            string strsql = "select * from MessageSendIndex where state <>3 and systemid =" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + "";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {

                    return false;
                }

                if (dt.Rows[0]["index"].ToString().ToUpper() == dsReceive.Tables[0].Rows[0]["index"].ToString().ToUpper() && dsReceive.Tables[0].Rows[0]["state"].ToString() == "5")
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }
            else
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {

                    return true;
                }
                else
                    return false;
            }

        }

        /// <summary>
        /// 是否正在收包
        /// </summary>
        /// <param name="dsReceive"></param>
        /// <returns></returns>
        private static bool CheckReceive(DataSet dsReceive, DataSet dsSend)
        {
            // Same decision as the single-argument overload, except when there is an unfinished
            // send batch and the feedback is empty: then the result comes from DsSend, false if it
            // has no rows, otherwise true unless its first row's state is "3". For example, an
            // open batch, empty feedback and a DsSend state of "1" give true.
            string strsql = "select * from MessageSendIndex where state <>3 and systemid= " + HttpContext.Current.Session["SYSTEM_ID"].ToString() + "";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {
                    if (dsSend.Tables[0].Rows.Count == 0)
                    {
                        return false;
                    }
                    if (dsSend.Tables[0].Rows[0]["state"].ToString() != "3")
                    {
                        return true;

                    }
                    else
                        return false;
                }
                if (dt.Rows[0]["index"].ToString().ToUpper() == dsReceive.Tables[0].Rows[0]["index"].ToString().ToUpper() && dsReceive.Tables[0].Rows[0]["state"].ToString() == "5") 
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }
            else
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {

                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// 解析消息
        /// </summary>
        /// <param name="MessageText">消息</param>
        /// <param name="MessageType">消息类型</param>
        /// <returns></returns>
        public static bool DealData(string MessageText, string MessageType)
        {
            // The tick count goes into the log file name, so each call writes its own log file.
            string strtime = DateTime.Now.Ticks.ToString();
            string path = SolraDex.ezWeb.Constant.AppPath + @"\MessageLog\";
            string picPath = SolraDex.ezWeb.Constant.AppPath + @"\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];

            SolraDex.DXA.Adapter.JalviRex.WriteLog wlog = new SolraDex.DXA.Adapter.JalviRex.WriteLog(path, "数据批量上报（Message物理传输)" + strtime + ".txt");
            wlog.WriteLoge("DealData方法开始");
            try
            {
                // Sets a static picture path shared by every caller in the process, not just this
                // message.
                SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = picPath;
                // The connection is created here but not opened; FunctionTableRelationReceive does
                // all the processing in its constructor, and its receiveSuccessFlag becomes the
                // result.
                SqlConnection sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                wlog.WriteLoge("获取MessageText:" + MessageText);
                //调用提取数据处理类
                SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationReceive fr = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationReceive(MessageText, sqlCon, wlog);
                if (sqlCon.State != ConnectionState.Closed)
                {
                    // Closes the connection if processing left it open.
                    sqlCon.Close();
                }
                return fr.receiveSuccessFlag;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into false, so callers cannot tell a crash
                // from an unsuccessful run.
                wlog.WriteLoge("DealData方法出错:" + ex.Message);
                return false;
            }
        }
    }
}
