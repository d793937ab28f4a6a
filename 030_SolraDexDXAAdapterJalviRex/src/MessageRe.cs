/*
 * Stores a message in the z_receivequeue table with a parameterised insert. Construction is left
 * wholly to the shared Message base class, whose properties supply the values. WriteMsg copies
 * those values into parameters, replacing null with an empty string, stamps the receive and deal
 * times with the server clock, and sets the state column to '5'. Each overload returns true only
 * when the insert affects at least one row, and the second also passes back a failure text through
 * its error argument.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DXA.Adapter.Common;
using SqlHelper = SolraDex.BAP.Util.SqlHelper;

namespace SolraDex.DXA.Adapter.JalviRex
{
    public class MessageRe : SolraDex.DXA.Adapter.Common.Message
    {
        /// <summary>
        /// Both constructors forward every argument unchanged to the base class; this one omits the
        /// event type. The connection is passed by ref, so the base can replace the caller's
        /// variable.
        /// </summary>
        public MessageRe(string strMsgType, string strSourceNodeID, string strNodeList, string strMsgText, string strMsgVersion, string strMsgLevel, ref  SqlConnection conn,string strSysId):base(strMsgType,strSourceNodeID,strNodeList,strMsgText,strMsgVersion,strMsgLevel,ref conn,strSysId)
        {
            
        }
        public MessageRe(string strMsgType, string strSourceNodeID, string strNodeList, string strMsgText, string strMsgVersion, string strMsgLevel, ref  SqlConnection conn, string strSysId,string eventType)
            : base(strMsgType, strSourceNodeID, strNodeList, strMsgText, strMsgVersion, strMsgLevel, ref conn, strSysId,eventType)
        {

        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 数据库连接不存在,表名不合法
        /// </remarks>
        public bool WriteMsg(ref SqlConnection conn)
        {
            // Starts false, so that a caught exception or zero affected rows both end in false.
            bool writemsg = false;
            StringBuilder sbInsert = new StringBuilder();
            // Sixteen columns are listed: receivetime and DealTime take the server's getdate(),
            // msgstate takes the literal '5', and the other thirteen come from parameters.
            sbInsert.Append("insert into z_receivequeue( msgid,msgtype,sourcenodeid,physicalnodeid,"); sbInsert.Append(" nodelist,eventtype,msgtext,receivetime,msgstate,msgversion,packageid,");
            sbInsert.Append(" blockcount,blocknumber,msglevel,systemid,DealTime) values(@msgId,@msgType,");
            sbInsert.Append(" @sourceNodeId,@physicalNodeId,@nodeList,@eventType,");
            sbInsert.Append(" @msgText,getdate(),'5',@msgVersion,");
            sbInsert.Append(" @packageId,@blockCount,@blockNumber,@msgLevel,@systemId,getdate())");

            //插入消息内容是ntext类型，不能直接拼接
            SqlParameter[] parms = new SqlParameter[] {
					new SqlParameter("@msgText",SqlDbType.Text),
					new SqlParameter("@msgId", MsgID ?? ""),
					new SqlParameter("@msgType", MsgType ?? ""),
					new SqlParameter("@sourceNodeId", SourceNodeId ?? ""),
					new SqlParameter("@physicalNodeId", PhysicalNodeId ?? ""),
					new SqlParameter("@nodeList", NodeList ?? ""),
					new SqlParameter("@eventType", EventType ?? ""),
					new SqlParameter("@msgVersion", MsgVersion ?? ""),
					new SqlParameter("@packageId", PackageID ?? ""),
					new SqlParameter("@blockCount", BlockCount ?? ""),
					new SqlParameter("@blockNumber", BlockNumber ?? ""),
					new SqlParameter("@msgLevel", MsgLevel ?? ""),
					new SqlParameter("@systemId", SystemId ?? "")
                                                        };
            // Only MsgText lacks the ?? "" fallback that the other values have, and this line runs
            // outside the try block.
            parms[0].Value = MsgText.ToString();
            int result = 0;
            // An exception is swallowed here: result keeps 0 and the method returns false with no
            // detail.
            try
            {
                result = 0;
                // 19 :剥离现有的DAL.SqlHelper 公共类
                // 重写SqlHelper类的ExecuteNonQuery方法解决attemped to read or write protected memory的公共dll问题
                // 此dll问题存在于web程序但windows程序正常这一现象
                result = SqlHelper.ExecuteNonQuery(conn, CommandType.Text, sbInsert.ToString(), parms);
            }
            catch (Exception ex)
            {
            }
            // A one-row insert returns 1, giving true.
            if (result > 0)
            {
                writemsg = true;
            }
            return writemsg;
        }
        /// <summary>
        /// Same insert, except that the three node columns get a fixed empty-GUID literal instead
        /// of the message's values, and a failure is described through error.
        /// </summary>
        public bool WriteMsg(ref SqlConnection conn,ref string error)
        {
            bool writemsg = false;
            StringBuilder sbInsert = new StringBuilder();
            sbInsert.Append("insert into z_receivequeue( msgid,msgtype,sourcenodeid,physicalnodeid,"); sbInsert.Append(" nodelist,eventtype,msgtext,receivetime,msgstate,msgversion,packageid,");
            sbInsert.Append(" blockcount,blocknumber,msglevel,systemid,DealTime) values(@msgId,@msgType,");
            // The same empty-GUID text is inlined as a quoted literal for sourcenodeid,
            // physicalnodeid and nodelist, so those columns have no parameters.
            sbInsert.Append(" '" + System.Guid.Empty.ToString() + "','" +System.Guid.Empty.ToString() + "','"+ System.Guid.Empty.ToString() + "',@eventType,");
            sbInsert.Append(" @msgText,getdate(),'5',@msgVersion,");
            sbInsert.Append(" @packageId,@blockCount,@blockNumber,@msgLevel,@systemId,getdate())");

            //插入消息内容是ntext类型，不能直接拼接
            SqlParameter[] parms = new SqlParameter[] {
					new SqlParameter("@msgText",SqlDbType.Text),
					new SqlParameter("@msgId", MsgID ?? ""),
					new SqlParameter("@msgType", MsgType ?? ""),
					new SqlParameter("@eventType", EventType ?? ""),
					new SqlParameter("@msgVersion", MsgVersion ?? ""),
					new SqlParameter("@packageId", PackageID ?? ""),
					new SqlParameter("@blockCount", BlockCount ?? ""),
					new SqlParameter("@blockNumber", BlockNumber ?? ""),
					new SqlParameter("@msgLevel", MsgLevel ?? ""),
					new SqlParameter("@systemId", SystemId ?? "")
                                                        };
            parms[0].Value = MsgText.ToString();
            int result =0;
            try
            {
                result = 0;
                // 19 :剥离现有的DAL.SqlHelper 公共类
                // 重写SqlHelper类的ExecuteNonQuery方法解决attemped to read or write protected memory的公共dll问题
                // 此dll问题存在于web程序但windows程序正常这一现象
                result = SqlHelper.ExecuteNonQuery(conn, CommandType.Text, sbInsert.ToString(), parms);
            }
            catch (Exception ex)
            {
                // The text carries the full SQL and the exception message; on success or zero
                // affected rows, error keeps whatever the caller passed in.
                error = "插入消息失败" + sbInsert.ToString()+ ex.Message;
            }
            if (result > 0)
            {
                writemsg = true;
            }
            return writemsg;
        }

    }
}
