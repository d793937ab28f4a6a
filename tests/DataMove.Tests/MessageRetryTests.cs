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
    }
}
