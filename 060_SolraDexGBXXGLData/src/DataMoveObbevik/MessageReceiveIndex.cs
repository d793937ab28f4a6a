/*
 * Imports a received data bag into the database and later applies its queued messages. The
 * constructors take the message data, as one DataSet or a list of them, together with send-index
 * and receive-index DataSets. Checkbag compares these with the open MessageSendIndex row.
 * ImportBag writes, in one transaction kept in objConnection and objTransaction, the receive index
 * and the messages into Z_ReceiveQueue with Message_Index_R links at state 1, plus the send-back
 * completion and, for BN, copies into Z_SendQueue. The static ReceiveMessage methods later take
 * state-1 messages, process them through DealData or a node update, and set state 2 on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    public class MessageReceiveIndex
    {
        /// <summary>
        /// Holds the single message DataSet. ImportBag reads it only when ArrdsMessage is null.
        /// </summary>
        private DataSet dsMessage = null;
        /// <summary>
        /// Each element is cast to DataSet in ImportBag. When this list is set, it takes precedence
        /// over dsMessage.
        /// </summary>
        private ArrayList ArrdsMessage = null;
        /// <summary>
        /// The first row's index and state are compared with the open send index in CheckReceive
        /// and updateSendBack.
        /// </summary>
        private DataSet DsReceive = null;
        /// <summary>
        /// The first row's index becomes this.index in ImportBag. When this table has no rows, the
        /// receive index and messages are not imported.
        /// </summary>
        private DataSet DsSend = null;

        /// <summary>
        /// ImportBag sets this property. The private ExecuteQuery helpers run their commands on it.
        /// </summary>
        public SqlTransaction ObjTransaction
        {
            get { return objTransaction; }
            set { objTransaction = value; }
        }
        public SqlConnection ObjConnection
        {
            get { return objConnection; }
            set { objConnection = value; }
        }
        public Guid Index
        {
            get { return index; }
            set { index = value; }
        }
        public string ReceiveTime
        {
            get { return receiveTime; }
            set { receiveTime = value; }
        }
        public string SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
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
            get { return systemType; }
            set { systemType = value; }
        }

        private SqlTransaction objTransaction;
        private SqlConnection objConnection;
        private Guid index;
        private string receiveTime;
        private string sendTime;
        private string completeTime;
        private string operateUser = "";
        /// <summary>
        /// BeginReceiveIndex writes the literal state 4 to the database, not this field.
        /// </summary>
        private IndexState state = IndexState.AlreadyReceive;
        private AppVariable.SystemType systemType;

        public int Error = 0;
        public string ErrorMessage = "";

        /// <summary>
        /// The constructors only store their arguments. The database is not touched until Checkbag
        /// or ImportBag runs.
        /// </summary>
        public MessageReceiveIndex(DataSet dsMessage, DataSet DsSend, DataSet DsReceive, AppVariable.SystemType systemType)
        {
            this.systemType = systemType;
            this.dsMessage = dsMessage;
            this.DsSend = DsSend;
            this.DsReceive = DsReceive;
        }

        public MessageReceiveIndex(ArrayList arrdsMessage, DataSet DsSend, DataSet DsReceive, AppVariable.SystemType systemType)
        {
            this.systemType = systemType;
            this.ArrdsMessage = arrdsMessage;
            this.DsSend = DsSend;
            this.DsReceive = DsReceive;
        }

        /// <summary>
        /// CheckReceive runs its select through DataSource on its own connection, independent of
        /// any import transaction.
        /// </summary>
        public bool Checkbag()
        {
            return CheckReceive(DsReceive, DsSend);
        }


        /// <summary>
        /// The connection and transaction are stored in the fields before any statement runs,
        /// because the private ExecuteQuery helpers read them from there. Any exception rolls the
        /// whole import back, closes the connection and is rethrown. The selects inside
        /// updateSendBack go through DataSource on a separate connection, so they are outside this
        /// transaction.
        /// </summary>
        public void ImportBag()
        {
            SqlConnection ObjConn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            ObjConn.Open();
            SqlTransaction ObjTrans = ObjConn.BeginTransaction();
            objTransaction = ObjTrans;
            objConnection = ObjConn;
            try
            {
                // With no send rows, the receive index and messages are skipped. updateSendBack
                // and the BN copy below still run, so for BN the messages are queued for sending
                // even then.
                if (this.DsSend.Tables[0].Rows.Count > 0)
                {
                    // The index text is parsed as a Guid, and text that is not a GUID throws
                    // FormatException and rolls back. The index must be set before
                    // BeginReceiveIndex and InsertMessageReceiveIndex, which embed it in their
                    // SQL.
                    this.index = new Guid(this.DsSend.Tables[0].Rows[0]["index"].ToString());
                    //在MessageReceiveIndex表中插入接收到的索引
                    BeginReceiveIndex();
                    if (ArrdsMessage != null)
                    {
                        for (int i = 0; i < ArrdsMessage.Count; i++)
                        {
                            //在消息表中插入数据
                            InsertMessageReceiveIndex((DataSet)ArrdsMessage[i]);
                        }
                    }
                    else {
                        InsertMessageReceiveIndex(dsMessage);
                    }
                }
                updateSendBack(DsReceive);
                // Only the BN system type also copies the same messages into the send queue.
                if (systemType == AppVariable.SystemType.BN)
                {
                    if (ArrdsMessage != null)
                    {
                        for (int i = 0; i < ArrdsMessage.Count; i++)
                        {
                            //生成返回数据包的同时，在Z_SendQueue中加入数据。
                            InsertMessageSendIndex((DataSet)ArrdsMessage[i]);
                        }
                    }
                    else
                    {
                        InsertMessageSendIndex(dsMessage);
                    }
                }
                // After commit the fields still refer to the closed connection, so the private
                // helpers cannot be used again without another ImportBag.
                this.ObjTransaction.Commit();
                this.objConnection.Close();
            }
            catch (Exception Exc)
            {
                this.ObjTransaction.Rollback();
                this.objConnection.Close();
                throw Exc;
            }
        }
        /// <summary>
        /// Each call handles only the first pending row. It returns "true" when nothing is pending
        /// or the row was processed, the msgid when systemid is not "1011" or DealData fails, and
        /// "false" when the node update fails. Without ORDER BY, the row taken first is whichever
        /// the server returns first. A caller wanting every message handled has to call this
        /// repeatedly.
        /// </summary>
        public static string  ReceiveMessage() {

            // The state = 1 condition sits in the ON clause of an inner join, so it filters rows
            // just as a WHERE clause would.
            DataTable MessageTab = DataSource.ExecuteQuery(" select * from Z_ReceiveQueue  inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.state =1");
            if (MessageTab.Rows.Count > 0)
            {
                // eventtype is compared in lower case. A "NodeManage" message takes the
                // node-update branch whatever its systemid.
                if (MessageTab.Rows[0]["eventtype"].ToString().ToLower() != "nodemanage")
                {
                    if (MessageTab.Rows[0]["systemid"].ToString() == "1011")
                    {
                        // "2" is the only message type that DealData processes.
                        if (DealData(MessageTab.Rows[0]["msgtext"].ToString(), "2") == true)
                        {
                            // This update is a separate statement on its own connection. It is not
                            // part of any transaction that DealData used, and a row left at state
                            // 1 is picked up again by the next call.
                            DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid=@msgid", CommandType.Text, new SqlParameter[] { new SqlParameter("@msgid", MessageTab.Rows[0]["msgid"].ToString()) });
                            return "true";
                        }
                        else
                        {
                            return MessageTab.Rows[0]["msgid"].ToString();
                        }
                    }
                    else
                    {
                        return MessageTab.Rows[0]["msgid"].ToString();
                    }
                }
                else
                {
                    // The open connection is passed by ref to Message and also to ParseMessage,
                    // and it is closed here if it is still open afterwards.
                    SqlConnection Conn = DataSource.Connection();
                    SolraDex.DXA.Adapter.NodeManage.NodeUpdate delUpdate = new SolraDex.DXA.Adapter.NodeManage.NodeUpdate();
                    SolraDex.DXA.Adapter.Common.Message nodeDelMessage = new SolraDex.DXA.Adapter.Common.Message("2", "11", "*", MessageTab.Rows[0]["msgText"].ToString(), "1.02", "2", ref Conn, "1", "nodeManage");
                    bool flag = delUpdate.ParseMessage(nodeDelMessage, Conn);
                    if (Conn.State == ConnectionState.Open)
                    {
                        Conn.Close();
                    }
                    if (flag)
                    {
                        DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid=@msgid", CommandType.Text, new SqlParameter[] { new SqlParameter("@msgid", MessageTab.Rows[0]["msgid"].ToString()) });
                        return "true";
                    }
                    else {
                        return "false";
                    }
                }
            }
            else {
                return "true";
            }
     
        }

        /// <summary>
        /// Same processing as the parameterless overload, limited to one msgid. It returns true
        /// when that message is not pending. On either path a success sets state 2.
        /// </summary>
        public static bool ReceiveMessage(Guid index) {

            // The Guid is concatenated into the SQL text, so only the queue row with that msgid
            // and a state-1 link can match.
            DataTable MessageTab = DataSource.ExecuteQuery(" select * from Z_ReceiveQueue  inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.state =1 and Z_ReceiveQueue.msgid='"+index.ToString()+"'");
            if (MessageTab.Rows.Count > 0)
            {
                if (MessageTab.Rows[0]["eventtype"].ToString().ToLower() != "nodemanage")
                {
                    // A message whose systemid is not "1011" yields false and stays at state 1. A
                    // caller therefore cannot tell it apart from a failed DealData.
                    if (MessageTab.Rows[0]["systemid"].ToString() == "1011")
                    {
                        if (DealData(MessageTab.Rows[0]["msgtext"].ToString(), "2") == true)
                        {
                            DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid=@msgid", CommandType.Text, new SqlParameter[] { new SqlParameter("@msgid", MessageTab.Rows[0]["msgid"].ToString()) });
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    SqlConnection Conn = DataSource.Connection();
                    SolraDex.DXA.Adapter.NodeManage.NodeUpdate delUpdate = new SolraDex.DXA.Adapter.NodeManage.NodeUpdate();
                    SolraDex.DXA.Adapter.Common.Message nodeDelMessage = new SolraDex.DXA.Adapter.Common.Message("2", "11", "*", MessageTab.Rows[0]["msgText"].ToString(), "1.02", "2", ref Conn, "1", "nodeManage");
                    bool flag = delUpdate.ParseMessage(nodeDelMessage, Conn);
                    if (Conn.State == ConnectionState.Open)
                    {
                        Conn.Close();
                    }
                    if (flag)
                    {
                        DataSource.ExecuteNonQuery("update message_index_r set state = 2 where msgid=@msgid", CommandType.Text, new SqlParameter[] { new SqlParameter("@msgid", MessageTab.Rows[0]["msgid"].ToString()) });
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return true;
            }

        }
      

        /// <summary>
        /// Sets the open send index to state 3 when the received index matches it and the received
        /// state is "5". Only the first open row is compared, and the comparison ignores case
        /// through ToUpper. The select runs outside the import transaction, but the update runs
        /// inside it and rolls back with the import.
        /// </summary>
        private void updateSendBack(DataSet dsReceive)
        {
            string sql = "select * from MessageSendIndex where state <>3 and systemid = 1011";
            System.Data.DataTable tb = DataSource.ExecuteQuery(sql);
            if (tb.Rows.Count > 0)
                if (dsReceive.Tables[0].Rows.Count != 0)
                    if (tb.Rows[0]["index"].ToString().ToUpper() == dsReceive.Tables[0].Rows[0]["index"].ToString().ToUpper())
                        if (dsReceive.Tables[0].Rows[0]["state"].ToString() == "5")
                        {
                            // CompleteTime is DateTime.Now formatted in the current culture and
                            // concatenated into the SQL text.
                            this.ExecuteQuery(" update MessageSendIndex set state =3 , CompleteTime = '" + DateTime.Now.ToString() + "' where [index]=@index", new SqlParameter[] { new SqlParameter("@index", dsReceive.Tables[0].Rows[0]["index"].ToString()) });
                        }

        }

        /// <summary>
        /// The insert runs only when the index is not already present, so importing the same bag
        /// twice adds no second row. id is computed as isnull(max(id),0)+1 inside the statement,
        /// giving 1 for an empty table. The new row gets state 4, systemid 1011, and empty strings
        /// for SendTime and CompleteTime.
        /// </summary>
        private void BeginReceiveIndex()
        {
            string sql = "if not exists (select * from MessageReceiveIndex where [index]='" + this.index.ToString() + "') insert into MessageReceiveIndex ([Index],ID,ReceiveTime,SendTime,State,OperateUser,CompleteTime,SystemID)  select '" + this.index.ToString() + "' , isnull(max(id),0)+1,'" + System.DateTime.Now.ToString() + "','',4,'','',1011 from MessageReceiveIndex";
            this.ExecuteQuery(sql);
        }

        /// <summary>
        /// Only rows whose systemid text is "1011" or "1" are imported, and any other row is
        /// skipped. Each row goes into Z_ReceiveQueue unless its msgid already exists there. It is
        /// then linked in Message_Index_R to this.index at state 1, which is the state
        /// ReceiveMessage looks for.
        /// </summary>
        private void InsertMessageReceiveIndex(DataSet dsMessage)
        {
            System.Data.DataTable mTB = dsMessage.Tables[0];
            for (int i = 0; i < mTB.Rows.Count; i++)
            {
                if (mTB.Rows[i]["systemid"].ToString() == "1011" || mTB.Rows[i]["systemid"].ToString() == "1")
                {
                    string sql = " if not exists( select * from Z_ReceiveQueue  where msgid=@MsgID) insert into Z_ReceiveQueue(MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,DealTime,MsgState,MsgVersion,PackageID,BlockCount,BlockNumber,MsgLevel,SystemID) values(@MsgID,@MsgType,@SourceNodeID,@PhysicalNodeID,@NodeList,@EventType,@MsgText,@ReceiveTime,@DealTime,@MsgState,@MsgVersion,@PackageID,@BlockCount,@BlockNumber,@MsgLevel,@SystemID)";
                    this.ExecuteQuery(sql, GetMessageParameters(mTB.Rows[i]));
                    // The link is inserted only when none exists, so a message already linked to
                    // an earlier index keeps that link and its state.
                    sql = " if not exists(select * from Message_Index_R where msgid=@MsgID) insert into Message_Index_R(msgid,[index],state) values(@MsgID,'" + this.index.ToString() + "',1)";
                    this.ExecuteQuery(sql, new SqlParameter[] { new SqlParameter("@MsgID", mTB.Rows[i]["msgid"].ToString()) });
                }
            }
        }

        /// <summary>
        /// Uses the same systemid filter and duplicate check as the receive insert, but targets
        /// Z_SendQueue. No Message_Index_R link is made here.
        /// </summary>
        private void InsertMessageSendIndex(DataSet dsMessage)
        {
            System.Data.DataTable mTB = dsMessage.Tables[0];
            for (int i = 0; i < mTB.Rows.Count; i++)
            {
                if (mTB.Rows[i]["systemid"].ToString() == "1011" || mTB.Rows[i]["systemid"].ToString() == "1")
                {
                    string sql = " if not exists( select * from Z_SendQueue  where msgid=@MsgID) insert into Z_SendQueue(MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,DealTime,MsgState,MsgVersion,PackageID,BlockCount,BlockNumber,MsgLevel,SystemID) values(@MsgID,@MsgType,@SourceNodeID,@PhysicalNodeID,@NodeList,@EventType,@MsgText,@ReceiveTime,@DealTime,@MsgState,@MsgVersion,@PackageID,@BlockCount,@BlockNumber,@MsgLevel,@SystemID)";
                    this.ExecuteQuery(sql, GetMessageParameters(mTB.Rows[i]));
                }
            }
        }

        /// <summary>
        /// Every column is sent as a string parameter, so the row must contain all sixteen columns
        /// and SQL Server converts the values to the column types. A DBNull becomes an empty
        /// string, except a null PackageID or DealTime, which is sent as NULL.
        /// </summary>
        private static SqlParameter[] GetMessageParameters(DataRow row)
        {
            // The parameters bind to the @ placeholders in the two insert statements by name.
            // Every placeholder there needs a matching column in this list.
            string[] columns = "MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,DealTime,MsgState,MsgVersion,PackageID,BlockCount,BlockNumber,MsgLevel,SystemID".Split(',');
            SqlParameter[] parms = new SqlParameter[columns.Length];
            for (int j = 0; j < columns.Length; j++)
            {
                parms[j] = new SqlParameter("@" + columns[j], (row[columns[j]] == DBNull.Value && (columns[j] == "PackageID" || columns[j] == "DealTime")) ? DBNull.Value : (object)row[columns[j]].ToString());
            }
            return parms;
        }

        /// <summary>
        /// Runs on the connection and transaction that ImportBag stores. Outside ImportBag,
        /// objConnection is unset or closed and the command throws.
        /// </summary>
        private void ExecuteQuery(string sql)
        {
            System.Data.SqlClient.SqlCommand cmd = new SqlCommand(sql, this.objConnection, this.ObjTransaction);
            cmd.ExecuteNonQuery();

        }

        /// <summary>
        /// AddRange attaches the array to this command, so every call site builds a new parameter
        /// array.
        /// </summary>
        private void ExecuteQuery(string sql, SqlParameter[] parms)
        {
            System.Data.SqlClient.SqlCommand cmd = new SqlCommand(sql, this.objConnection, this.ObjTransaction);
            cmd.Parameters.AddRange(parms);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// With an open send index, this returns true only when the first received row has the same
        /// index and state "5". With no open send index, it returns true only when the receive set
        /// is empty. For example, an open index matched by a received row in state "4" gives false.
        /// </summary>
        private static bool CheckReceive(System.Data.DataSet dsReceive)
        {
            string sql = "select * from MessageSendIndex where state <>3 and systemid = 1011";
            System.Data.DataTable tb = DataSource.ExecuteQuery(sql);
            if (tb.Rows.Count > 0)
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {
                    return false;
                }
                else
                {
                    if (tb.Rows[0]["index"].ToString().ToUpper() == dsReceive.Tables[0].Rows[0]["index"].ToString().ToUpper())
                    {
                        if (dsReceive.Tables[0].Rows[0]["state"].ToString() == "5")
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
                        return false;
                    }
                }
            }
            else
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Differs from the one-argument form only when a send index is open and the receive set is
        /// empty. Then the result comes from the send set: true when its first row's state is not
        /// "3", false when that state is "3" or the set is empty.
        /// </summary>
        private static bool CheckReceive(System.Data.DataSet dsReceive, DataSet dsSend)
        {
            string sql = "select * from MessageSendIndex where state <>3 and systemid = 1011";
            System.Data.DataTable tb = DataSource.ExecuteQuery(sql);
            if (tb.Rows.Count > 0)
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {
                    if (dsSend.Tables[0].Rows.Count == 0)
                    {
                        return false;
                    }
                    else
                    {
                        if (dsSend.Tables[0].Rows[0]["state"].ToString() != "3")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (tb.Rows[0]["index"].ToString().ToUpper() == dsReceive.Tables[0].Rows[0]["index"].ToString().ToUpper())
                    {
                        if (dsReceive.Tables[0].Rows[0]["state"].ToString() == "5")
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
                        return false;
                    }
                }
            }
            else
            {
                if (dsReceive.Tables[0].Rows.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Only MessageType "2" is processed. Any other type is logged and returns false, and every
        /// exception is logged by its message and turned into false, so callers never see an
        /// exception from here.
        /// </summary>
        public static bool DealData(string MessageText, string MessageType)
        {


            // The local named DateTime holds the current tick count, which gives each call its own
            // log file name.
            string DateTime = System.DateTime.Now.Ticks.ToString();
            string logPath = SolraDex.ezWeb.Constant.AppPath + "\\MessageLog\\";
            string picPath = SolraDex.ezWeb.Constant.AppPath + "\\" + ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];

            SolraDex.DXA.Adapter.JalviRex.WriteLog log = new SolraDex.DXA.Adapter.JalviRex.WriteLog(logPath, "数据批量上报（Message物理传输)" + DateTime + ".txt");
            log.WriteLoge("DealData方法开始");
            try
            {
                if (MessageType == "2")
                {
                    // The picture path is assigned to a static before the receive service is
                    // built, so every use of that static shares the latest value.
                    SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = picPath;

                    SqlConnection Conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                    log.WriteLoge("获取MessageText:" + MessageText);
                    // The receive service gets a connection that has not been opened here. It is
                    // closed afterwards only if it was left open.
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationReceive service = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationReceive(MessageText, Conn, log);
                    if (Conn.State != ConnectionState.Closed)
                    {
                        Conn.Close();
                    }
                    // The result is the service's receiveSuccessFlag after construction. No
                    // separate processing call is made here.
                    return service.receiveSuccessFlag;
                }
                else
                {
                    log.WriteLoge("MessageType=" + MessageType);
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message);
                return false;
            }



        }
    }
}
