using System;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>The offline message import's retry of one message.</summary>
    public class MessageRetryTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        [Fact]
        public void MessageRetry_AbandonsOnlyTheMessageRetriedTooOften()
        {
            string msgid = Id(), other = Id(), index = Id();
            Db.Exec("insert into Message_Index_R (MsgID, [Index], State) values (@p0, @p2, 1), (@p1, @p2, 1)", msgid, other, index);
            Site site = new Site(2000);
            string page = site.Send("/datamoveobbevik/ImportMessageDivAction.do", "state=continue&retrycount=4&msgid=" + msgid);
            Assert.Contains("开始执行下条数据", page);
            Assert.Equal(3, Db.Count("select State from Message_Index_R where MsgID = @p0", msgid));
            Assert.Equal(1, Db.Count("select State from Message_Index_R where MsgID = @p0", other));
            site.Send("/datamoveobbevik/ImportMessageDivAction.do", "state=continue&retrycount=4&msgid=" + Uri.EscapeDataString("x' or '1'='1"));
            Assert.Equal(1, Db.Count("select State from Message_Index_R where MsgID = @p0", other));
            Db.Exec("delete from Message_Index_R where [Index] = @p0", index);
        }

        /// <summary>The step import hands a party table-change message (type 2) to the receiver; one it could not
        /// apply stays pending for the next step instead of being reported done.</summary>
        [Fact]
        public void StepImport_HandsATableChangeToTheReceiver()
        {
            string msgid = Id(), index = Id();
            Db.Exec("insert into Z_ReceiveQueue (MsgID, MsgType, SourceNodeID, PhysicalNodeID, NodeList, EventType, MsgText, ReceiveTime, MsgState, MsgVersion, PackageID, MsgLevel, SystemID)"
                + " values (@p0, '2', @p1, @p1, '', 'webmsg_party', '<x/>', getdate(), 1, '1', @p2, 1, 2000); insert into Message_Index_R (MsgID, [Index], State) values (@p0, @p2, 1);"
                + " insert into MessageReceiveIndex ([Index], State, SystemID) values (@p2, 1, 2000)", msgid, Db.Root, index);
            new Site(2000).Send("/datamoveobbevik/ImportMessageDivAction.do", "state=continue");
            Assert.Equal(1, Db.Count("select State from Message_Index_R where MsgID = @p0", msgid));
            Db.Exec("delete from Z_ReceiveQueue where MsgID = @p0; delete from Message_Index_R where MsgID = @p0; delete from MessageReceiveIndex where [Index] = @p1", msgid, index);
        }
    }
}
