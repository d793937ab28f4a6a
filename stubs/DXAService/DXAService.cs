// Central exchange stand-in (stubs/DXAService): a plain ASMX service on the site itself (web/dxa/DXAService.asmx)
// for the outside services the DXA adapter (DXAWebService, UpdateWebService settings) and 051's node messages
// (z_localnode.serverurl) name. A message sent to it comes back as received on this machine: it is written to
// this database's Z_ReceiveQueue (once: a message already there counts as delivered); a message to apply is handed to the project's receiver (015 MessageReceiveIndex).
using System.Configuration;
using System.Data.SqlClient;
using System.Web.Services;

namespace DXAService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(Name = "DXSServiceSoap", Namespace = "http://tempuri.org/")]
    public class DXAService : WebService
    {
        private static bool Receive(string msgID, string msgType, string sourceNodeId, string physicalNodeId, string nodeList,
            string eventType, string msgText, string msgVersion, string packageID, string blockCount, string blockNumber,
            string msgLevel, string systemId)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]))
            using (SqlCommand cmd = new SqlCommand("if not exists (select * from Z_ReceiveQueue where MsgID = @id) insert into Z_ReceiveQueue (MsgID, MsgType, SourceNodeID, PhysicalNodeID, NodeList, " +
                "EventType, MsgText, ReceiveTime, MsgState, MsgVersion, PackageID, BlockCount, BlockNumber, MsgLevel, SystemID) values " +
                "(@id, @type, @source, @physical, @list, @event, @text, getdate(), 1, @version, @package, @count, @number, @level, @system)", conn))
            {
                object[] values = { msgID, msgType, sourceNodeId, physicalNodeId, nodeList, eventType, msgText, msgVersion ?? "",
                    string.IsNullOrEmpty(packageID) ? (object)System.DBNull.Value : packageID, string.IsNullOrEmpty(blockCount) ? "1" : blockCount, string.IsNullOrEmpty(blockNumber) ? "1" : blockNumber,
                    string.IsNullOrEmpty(msgLevel) ? "1" : msgLevel, string.IsNullOrEmpty(systemId) ? "0" : systemId };
                string[] names = { "@id", "@type", "@source", "@physical", "@list", "@event", "@text", "@version", "@package", "@count", "@number", "@level", "@system" };
                for (int i = 0; i < names.Length; i++) cmd.Parameters.AddWithValue(names[i], values[i] ?? "");
                conn.Open();
                cmd.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>DXAWebService: takes a message the adapter sends and delivers it back as received.</summary>
        [WebMethod]
        public bool SendMsg(string msgID, string msgType, string sourceNodeId, string physicalNodeId, string nodeList, string eventType,
            string msgText, string msgVersion, string packageID, string blockCount, string blockNumber, string msgLevel, string systemId)
        {
            return Receive(msgID, msgType, sourceNodeId, physicalNodeId, nodeList, eventType, msgText, msgVersion, packageID,
                blockCount, blockNumber, msgLevel, systemId);
        }

        /// <summary>The central node's DXSService (051 SengMsgToDXS): a node message, delivered back as a node-management message.</summary>
        [WebMethod]
        public bool DealNodeMsg(string msgText, ref string error)
        {
            string id = System.Guid.NewGuid().ToString();
            return Receive(id, "3", "00000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000000", "*", "nodeManage",
                msgText, "1.0.2", id, "1", "1", "1", "0");
        }

        /// <summary>UpdateWebService: applies a table-change message on this database through the project's receiver.</summary>
        [WebMethod]
        public bool DealData(string MessageText, string MessageType)
        {
            return SolraDex.DataMoveObbevik.Data.MessageReceiveIndex.DealData(MessageText, MessageType);
        }
    }
}
