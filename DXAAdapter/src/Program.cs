// SolraDex.DXA.Adapter.exe: the start of the DXA adapter program whose library is 049. One run reads the
// settings (InitCommon: this folder's SolraDex.DXA.Adapter.exe.config, the handler dlls beside it), passes every
// queued outgoing message (z_sendqueue, state 1) to the DXA web service, then hands every received message
// (z_receivequeue, state 1) to the updater of its type: a plug-in of the message map (dealtype 3) or the update
// web service's method (dealtype 2). A handled message gets state 2, one that failed 3; a send the service
// doesn't answer stays queued.
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Text;
using Agent.LOGManager;
using SolraDex.DXA.Adapter.Common;
using SqlHelper = SolraDex.BAP.Util.SqlHelper;

namespace SolraDex.DXA.Adapter
{
    /// <summary>A dealtype 2 message: the update web service's method named in the message map applies it.</summary>
    class WebServiceUpdater : IDataUpdater
    {
        public bool DealData(Message msg, SqlConnection conn)
        {
            return Program.Call(ConfigInfo.UpdateWebServiceURL, MessageMapConfig.MessageMapconfig[msg.MsgType] + "",
                "MessageText", msg.MsgText, "MessageType", msg.SystemId);
        }
    }

    class Program
    {
        /// <summary>Calls a web service method over HTTP POST; true when it answers true.</summary>
        internal static bool Call(string url, string method, params string[] args)
        {
            NameValueCollection form = new NameValueCollection();
            for (int i = 0; i < args.Length; i += 2) form.Add(args[i], args[i + 1] ?? "");
            using (WebClient web = new WebClient())
                return Encoding.UTF8.GetString(web.UploadValues(url.TrimEnd('/') + "/" + method, form)).Contains(">true<");
        }

        static void SetState(string queue, string msgId, int state)
        {
            SqlHelper.ExecuteNonQuery(ConfigInfo.strConn, CommandType.Text, "update " + queue + " set msgstate=@state, dealtime=getdate() where msgid=@id",
                new SqlParameter("@state", state), new SqlParameter("@id", msgId));
        }

        static int Main(string[] args)
        {
            if (!InitCommon.InitConfigInfo()) return 1;
            OprMessage opr = new OprMessage(ConfigInfo.strConn);
            string error = "";
            Message msg;
            while ((msg = opr.ReadMsgSend(ref error)) != null)
            {
                bool sent;
                try
                {
                    sent = Call(ConfigInfo.DXAWebServiceURL, "SendMsg", "msgID", msg.MsgID, "msgType", msg.MsgType, "sourceNodeId", msg.SourceNodeId,
                        "physicalNodeId", msg.PhysicalNodeId, "nodeList", msg.NodeList, "eventType", msg.EventType, "msgText", msg.MsgText,
                        "msgVersion", msg.MsgVersion, "packageID", msg.PackageID, "blockCount", msg.BlockCount, "blockNumber", msg.BlockNumber,
                        "msgLevel", msg.MsgLevel, "systemId", msg.SystemId);
                }
                catch (Exception ea)
                {
                    LogManager.logger.Error(ConfigInfo.DXANetErr + ea.Message);
                    return 2;
                }
                SetState("z_sendqueue", msg.MsgID, sent ? 2 : 3);
            }
            while ((msg = opr.ReadMsgReceive(ref error)) != null)
            {
                bool done = false;
                try
                {
                    SqlConnection conn = new SqlConnection(ConfigInfo.strConn);
                    IBIZDataUpdater updater = MessageMapConfig.GetUpdater(msg.MsgType);
                    if (msg.DealType == 2)
                        done = new WebServiceUpdater().DealData(msg, conn);
                    else if (msg.DealType == 3 && updater != null)
                        done = updater.DealData(msg, conn);
                    else
                        LogManager.logger.Error(ConfigInfo.UpdateMsgTypeUnKnow + msg.MsgID);
                    if (conn.State == ConnectionState.Open) conn.Close();
                }
                catch (Exception ea)
                {
                    LogManager.logger.Error(ConfigInfo.UpdateException + msg.MsgID + ea.Message);
                }
                SetState("z_receivequeue", msg.MsgID, done ? 2 : 3);
            }
            if (error != "") LogManager.logger.Error(error);
            return 0;
        }
    }
}
