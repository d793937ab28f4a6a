/*
 * Moves queue messages between code and the database. Message holds one queue row's fields. Its
 * two filling constructors stamp new GUIDs, mark the message as a single pending block, look up
 * the physical node id through OprMessage.GetPhysicalNodeId and close the connection they were
 * given. OprMessage.WriteMsg inserts a Message into z_sendqueue with parameters. ReadMsg takes the
 * highest-priority pending row from z_sendqueue or z_receivequeue, copies it into a new Message
 * and sets its DealType either from z_MsgUpdateMapInfo or from its event type.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using SqlHelper = SolraDex.BAP.Util.SqlHelper;
using Utility;
using Agent;
using Agent.LOGManager;

namespace SolraDex.DXA.Adapter.Common
{
     #region 消息对象：
    /// <summary>
    /// 消息对象
    /// </summary>
    public class Message
    {
        /// <summary>
        /// 消息的ID
        /// </summary>
        private string msgID;
        /// <summary>
        /// 消息的类型
        /// </summary>
        private string msgType;

        /// <summary>
        /// 消息的事件类型
        /// </summary>
        private string eventType;
        /// <summary>
        /// 消息发出节点的逻辑节点ID
        /// </summary>
        private string sourceNodeId;
        /// <summary>
        /// 消息发出节点的物理节点ID
        /// </summary>
        private string physicalNodeId;
        /// <summary>
        /// 消息接受节点的节点ID列表，用分号隔开
        /// </summary>
        private string nodeList;
        /// <summary>
        /// 消息的内容
        /// </summary>
        private string msgText;
        /// <summary>
        /// 消息的状态
        /// </summary>
        private string msgState;
        /// <summary>
        /// 消息的版本
        /// </summary>
        private string msgVersion;
        /// <summary>
        /// 消息的包ID
        /// </summary>
        private string packageID;
        /// <summary>
        /// 消息中包含的包个数（拆分的包）
        /// </summary>
        private string blockCount;
        /// <summary>
        /// 第几包消息
        /// </summary>
        private string blockNumber;

        /// <summary>
        /// 消息的级别
        /// </summary>
        private string msgLevel;
        /// <summary>
        /// 消息的系统ID
        /// </summary>
        private string systemId;

        /// <summary>
        /// 消息对应的处理方式
        /// </summary>
        private int _dealType;
        /// <summary>
        /// Leaves every field null and DealType at 0. ReadMsg uses this form and then fills the
        /// properties from a queue row.
        /// </summary>
        public Message()
        {
        }
        /// <summary>
        /// Builds a new outgoing message with an empty event type; the message is block 1 of 1.
        /// </summary>
        public Message(string strMsgType, string strSourceNodeID, string strNodeList, string strMsgText,
            string strMsgVersion, string strMsgLevel, ref System.Data.SqlClient.SqlConnection conn,string strSysId)
        {
            // msgID and packageID are separate GUIDs, so each message built here forms its own
            // single-block package.
            msgID = System.Guid.NewGuid().ToString();
            msgType = strMsgType;
            eventType = "";
            sourceNodeId = strSourceNodeID;
            // The connection is used here to read the node id. If it is still open afterwards it
            // is closed at the end of the constructor, so a caller that needs it again must reopen
            // it.
            physicalNodeId = OprMessage.GetPhysicalNodeId(ref conn);//物理节点ID
            nodeList = strNodeList;
            msgText = strMsgText;
            msgVersion = strMsgVersion;
            packageID = System.Guid.NewGuid().ToString();
            blockCount = "1";
            blockNumber = "1";
            // Only an empty level becomes "1". A null level stays null here, and WriteMsg later
            // writes it as an empty string through its ?? fallback.
            if (strMsgLevel == "")
            {
                strMsgLevel = "1";
            }
            msgLevel = strMsgLevel;//消息的级别
            // State "1" is the value ReadMsg filters on, so a message written with this state is
            // later read as pending.
            msgState = "1";
            systemId = strSysId;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Takes the same steps as the constructor above, except that the event type comes from the
        /// last argument instead of being set empty.
        /// </summary>
        public Message(string strMsgType, string strSourceNodeID, string strNodeList, string strMsgText,
           string strMsgVersion, string strMsgLevel, ref System.Data.SqlClient.SqlConnection conn, string strSysId, string eventType)
        {
            msgID = System.Guid.NewGuid().ToString();
            msgType = strMsgType;
            this.eventType = eventType;
            sourceNodeId = strSourceNodeID;
            physicalNodeId = OprMessage.GetPhysicalNodeId(ref conn);//物理节点ID
            nodeList = strNodeList;
            msgText = strMsgText;
            msgVersion = strMsgVersion;
            packageID = System.Guid.NewGuid().ToString();
            blockCount = "1";
            blockNumber = "1";
            if (strMsgLevel == "")
            {
                strMsgLevel = "1";
            }
            msgLevel = strMsgLevel;//消息的级别
            msgState = "1";
            systemId = strSysId;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        #region 获取字段的函数
        /// <summary>
        /// 获取或设定消息的ID
        /// </summary>
        public string MsgID
        {
            get { return msgID; }
            set { msgID = value; }
        }
        /// <summary>
        /// 获取或设定消息的类型
        /// </summary>
        public string MsgType
        {
            get { return msgType; }
            set { msgType = value; }
        }
        /// <summary>
        /// 获取或设定消息发出节点的逻辑节点ID
        /// </summary>
        public string SourceNodeId
        {
            get { return sourceNodeId; }
            set { sourceNodeId = value; }
        }
        /// <summary>
        /// 获取或设定消息发出节点的物理节点ID 
        /// </summary>
        public string PhysicalNodeId
        {
            get { return physicalNodeId; }
            set { physicalNodeId = value; }
        }
        /// <summary>
        /// 获取或设定消息接受节点的节点ID列表，用分号隔开
        /// </summary>
        public string NodeList
        {
            get { return nodeList; }
            set { nodeList = value; }
        }

        /// <summary>
        /// 获取或设定消息的事件类型
        /// </summary>
        public string EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        /// <summary>
        /// 获取或设定消息的内容
        /// </summary>
        public string MsgText
        {
            get { return msgText; }
            set { msgText = value; }
        }
        /// <summary>
        /// 获取或设定消息的状态
        /// </summary>
        public string MsgState
        {
            get { return msgState; }
            set { msgState = value; }
        }
        /// <summary>
        /// 获取或设定消息的版本
        /// </summary>
        public string MsgVersion
        {
            get { return msgVersion; }
            set { msgVersion = value; }
        }
        /// <summary>
        /// 获取或设定消息的包ID
        /// </summary>
        public string PackageID
        {
            get { return packageID; }
            set { packageID = value; }
        }
        /// <summary>
        /// 获取或设定消息中包含的包个数（拆分的包）
        /// </summary>
        public string BlockCount
        {
            get { return blockCount; }
            set { blockCount = value; }
        }
        /// <summary>
        /// 获取或设定第几包消息
        /// </summary>
        public string BlockNumber
        {
            get { return blockNumber; }
            set { blockNumber = value; }
        }

        /// <summary>
        /// 获取或设定消息的级别
        /// </summary>
        public string MsgLevel
        {
            get { return msgLevel; }
            set { msgLevel = value; }
        }
        /// <summary>
        /// 获取或设定消息的系统ID
        /// </summary>
        public string SystemId
        {
            get { return systemId; }
            set { systemId = value; }
        }

        /// <summary>
        /// 获取或设定消息处理的方式
        /// </summary>
        public int DealType
        {
            get { return _dealType; }
            set { _dealType = value; }
        }
        #endregion

    }
    #endregion
     /// <summary>
    /// 消息处理逻辑
    /// </summary>
    public class OprMessage
    {
        public static string classFullName = "SolraDex.DXA.Adapter.Common";

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        private string _strConnection = "";

        public OprMessage()
        {
        }
        public OprMessage(string strConnection)
        {
            _strConnection = strConnection;
        }
        /// <summary>
        /// Reads the local node's id. A null or database-null result becomes an empty string
        /// through the concatenation. Any exception is caught and returns the fixed fallback id
        /// instead of propagating.
        /// </summary>
        public static string GetPhysicalNodeId(ref SqlConnection conn)
        {
            string sql = "select nodeid from z_localnode";
            string nodeId = "";
            try
            {
                nodeId = @"" + SqlHelper.ExecuteScalar(conn, CommandType.Text, sql) + "";
            }
            catch
            {
                nodeId = "00000000-0000-0000-0000-000000000000";
            }
            return nodeId;

        }

        #region 消息插入
        /// <summary>
        /// 将消息插入发送队列
        /// </summary>
        /// <param name="msg">需要发送的消息内容</param>
        /// <returns>true:插入成功 false:插入失败</returns>
        public bool WriteMsg(Message msg, ref System.Data.SqlClient.SqlConnection conn)
        {


            // Returns true only when the insert reports at least one affected row. An exception
            // from the insert is swallowed and leaves intRow at 0, so the caller sees only false.
            bool blnSucc = false;
            StringBuilder strSql = new StringBuilder();
            //sql语句
            strSql.Append("insert into z_sendqueue( msgid,msgtype,sourcenodeid,physicalnodeid,");
            strSql.Append(" nodelist,eventtype,msgtext,receivetime,msgstate,msgversion,packageid,");
            strSql.Append(" blockcount,blocknumber,msglevel,systemid) values("); //msgorder序列自动递增
            strSql.Append("@msgID");
            strSql.Append(",@msgType,");
            strSql.Append(" @sourceNodeId,@physicalNodeId,");
            strSql.Append("@nodeList,@eventType,");
            // receivetime comes from the database server's clock through getdate(), not from the
            // Message.
            strSql.Append(" @msgText,getdate(),@msgState,@msgVersion,");
            strSql.Append(" @packageID,@blockCount,@blockNumber,@msgLevel,@systemId)");

            //消息内容参数
            SqlParameter[] parameters = {
					new SqlParameter("@msgText", SqlDbType.Text),
                    new SqlParameter("@msgID", msg.MsgID ?? ""),
                    new SqlParameter("@msgType", msg.MsgType ?? ""),
                    new SqlParameter("@sourceNodeId", msg.SourceNodeId ?? ""),
                    new SqlParameter("@physicalNodeId", msg.PhysicalNodeId ?? ""),
                    new SqlParameter("@nodeList", msg.NodeList ?? ""),
                    new SqlParameter("@eventType", msg.EventType ?? ""),
                    new SqlParameter("@msgState", msg.MsgState ?? ""),
                    new SqlParameter("@msgVersion", msg.MsgVersion ?? ""),
                    new SqlParameter("@packageID", msg.PackageID ?? ""),
                    new SqlParameter("@blockCount", msg.BlockCount ?? ""),
                    new SqlParameter("@blockNumber", msg.BlockNumber ?? ""),
                    new SqlParameter("@msgLevel", msg.MsgLevel ?? ""),
                    new SqlParameter("@systemId", msg.SystemId ?? "")
};
            // msgText is sent as a Text parameter and filled here. A null MsgText throws a
            // NullReferenceException at this line, outside the try, so it reaches the caller
            // instead of producing false. Every other null field is sent as an empty string.
            parameters[0].Value = msg.MsgText.ToString();
            int intRow = 0;
            try
            {
                // This method itself neither opens nor closes conn before or after the insert.
                intRow = SqlHelper.ExecuteNonQuery(conn, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception)
            {

            }
            //影响行数大于0则插入成功
            if (intRow > 0)
            {
                blnSucc = true;
            }

            return blnSucc;
        }
        /// <summary>
        /// 发送消息入队
        /// </summary>
        public bool WriteMsg(Message msg, ref System.Data.SqlClient.SqlConnection conn, ref string error)
        {


            // Runs the same insert as the overload above. When the insert throws, the SQL text and
            // the exception message are written into error. Otherwise error is left unchanged,
            // including when zero rows are affected.
            bool blnSucc = false;
            StringBuilder strSql = new StringBuilder();
            //sql语句
            strSql.Append("insert into z_sendqueue( msgid,msgtype,sourcenodeid,physicalnodeid,");
            strSql.Append(" nodelist,eventtype,msgtext,receivetime,msgstate,msgversion,packageid,");
            strSql.Append(" blockcount,blocknumber,msglevel,systemid) values("); //msgorder序列自动递增
            strSql.Append("@msgID");
            strSql.Append(",@msgType,");
            strSql.Append(" @sourceNodeId,@physicalNodeId,");
            strSql.Append("@nodeList,@eventType,");
            strSql.Append(" @msgText,getdate(),@msgState,@msgVersion,");
            strSql.Append(" @packageID,@blockCount,@blockNumber,@msgLevel,@systemId)");

            //消息内容参数
            SqlParameter[] parameters = {
					new SqlParameter("@msgText", SqlDbType.Text),
                    new SqlParameter("@msgID", msg.MsgID ?? ""),
                    new SqlParameter("@msgType", msg.MsgType ?? ""),
                    new SqlParameter("@sourceNodeId", msg.SourceNodeId ?? ""),
                    new SqlParameter("@physicalNodeId", msg.PhysicalNodeId ?? ""),
                    new SqlParameter("@nodeList", msg.NodeList ?? ""),
                    new SqlParameter("@eventType", msg.EventType ?? ""),
                    new SqlParameter("@msgState", msg.MsgState ?? ""),
                    new SqlParameter("@msgVersion", msg.MsgVersion ?? ""),
                    new SqlParameter("@packageID", msg.PackageID ?? ""),
                    new SqlParameter("@blockCount", msg.BlockCount ?? ""),
                    new SqlParameter("@blockNumber", msg.BlockNumber ?? ""),
                    new SqlParameter("@msgLevel", msg.MsgLevel ?? ""),
                    new SqlParameter("@systemId", msg.SystemId ?? "")
};
            parameters[0].Value = msg.MsgText.ToString();
            int intRow = 0;
            try
            {
                intRow = SqlHelper.ExecuteNonQuery(conn, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ea)
            {
                error = "插入消息失败" + strSql.ToString() + ea.Message;
            }
            //影响行数大于0则插入成功
            if (intRow > 0)
            {
                blnSucc = true;
            }

            return blnSucc;
        }

        #endregion

        #region 消息读取
        /// <summary>
        /// 从数据库队列中读取需要发送的消息
        /// </summary>
        /// <returns>消息队列的第一条信息</returns>
        public Message ReadMsgSend(ref string error)
        {
            // Reads the next pending outgoing message. See ReadMsg for ordering, null results and
            // error handling.
            return ReadMsg("z_sendqueue", ref error);
        }
        /// <summary>
        /// 从数据库队列中读取需要接受的消息
        /// </summary>
        /// <returns>消息队列的第一条信息</returns>
        public Message ReadMsgReceive(ref string error)
        {
            // Reads the next pending incoming message from z_receivequeue, using the same ReadMsg
            // logic.
            return ReadMsg("z_receivequeue",ref error);
        }


        /// <summary>
        /// 从指定数据库(strMsgType：z_receivequeue或z_sendqueue)队列中读取需要发送的消息
        /// </summary>
        /// <returns>消息队列的第一条信息</returns>
        public Message ReadMsg(string strMsgType, ref string error)
        {
            
            // Returns null both when no pending row exists and when the query or the row
            // conversion throws; only the second case sets error. The table name is placed
            // straight into the SQL text, so strMsgType has to name a table with these columns.
            Message msg = null;
            //从消息队列取一条需要发送的消息
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select top 1 msgid,msgorder,msgtype,sourcenodeid,physicalnodeid,nodelist,");
            strSql.Append(" eventtype,msgtext,receivetime,dealtime,msgstate,msgversion,packageid,");
            // Pending rows are those with msgstate 1. The highest msglevel comes first, and ties
            // go to the lowest msgorder. Example: of the rows (level 2, order 10) and (level 1,
            // order 5), the level 2 row is returned. Reading does not change msgstate, so a second
            // call returns the same row until its state is updated.
            strSql.Append(" blockcount,blocknumber,msglevel,systemid from " + strMsgType + " where msgstate=1 order by msglevel desc,msgorder");


            try
            {
                // The query runs through DataSource; this method takes no connection from the
                // caller.
                DataSet objDs = DataSource.ExecuteDataset(strSql.ToString());
                if (objDs != null && objDs.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = objDs.Tables[0].Rows[0];
                    msg = new Message();
                    // msgid uses ToString while the other columns use concatenation. Both turn a
                    // database null into an empty string.
                    msg.MsgID = dr["msgid"].ToString();
                    msg.MsgType = @"" + dr["msgtype"] + "";
                    msg.SourceNodeId = @"" + dr["sourcenodeid"]+"";
                    msg.PhysicalNodeId = @"" + dr["physicalnodeid"] +"";
                    msg.NodeList = @"" + dr["nodelist"]+"";
                    msg.EventType = @"" + dr["eventtype"]+"";
                    msg.MsgText = @"" + dr["msgtext"]+"";
                    msg.MsgState = @"" + dr["msgstate"]+"";
                    msg.MsgVersion = @"" + dr["msgversion"] + "";
                    msg.PackageID = @"" + dr["packageid"]+"";
                    msg.BlockCount = @"" + dr["blockcount"] + "";
                    msg.BlockNumber = @"" + dr["blocknumber"] + "";
                    msg.MsgLevel = @"" + dr["msglevel"] + "";
                    msg.SystemId = @"" + dr["systemid"] + "";
                    // Single quotes in msgtype are doubled so that the value stays inside the SQL
                    // string literal of this lookup.
                    string sql = "select dealtype from z_MsgUpdateMapInfo where msgtype='" + dr["msgtype"].ToString().Replace("'", "''") + "'";
                    string strDealType = "";
                    try
                    {
                        // If the lookup returns null or a database null, strDealType stays empty,
                        // the conversion below is skipped and DealType remains 0.
                        strDealType =@""+ DataSource.ExecuteScalar(sql) +"";
                    }
                    catch (Exception ea)
                    {
                        error = strSql.ToString() + ea.ToString();
                        // A failed lookup still returns the message. DealType becomes 99 unless an
                        // event type rule below replaces it, and error holds the queue query text
                        // plus the exception.
                        strDealType = "99";
                    }
                    // The event types nodemanage and registenode, compared without regard to case,
                    // override both the looked-up deal type and MsgType. Example: EventType
                    // "NodeManage" with a map value of "2" ends with DealType 3 and MsgType "3".
                    if (msg.EventType.ToLower() == "nodemanage")
                    {
                        strDealType = "3";
                        msg.MsgType = "3";
                    }

                    if (msg.EventType.ToLower() == "registenode")
                    {
                        strDealType = "1";
                        msg.MsgType = "1";
                    }
                    if (strDealType != "")
                    {
                        // A non-numeric deal type makes Convert.ToInt32 throw. The outer catch
                        // turns that into a null return with error set.
                        msg.DealType = Convert.ToInt32(strDealType);
                    }
                }

            }
            catch (Exception ea)
            {
                // error is overwritten, not appended to, with the query text and the full
                // exception text.
                error = strSql.ToString() + ea.ToString();
                return null;
            }

            return msg;
        }

        #endregion


    }
}
