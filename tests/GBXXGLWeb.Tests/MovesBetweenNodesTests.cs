using System;
using System.Net;
using Xunit;

// Cadre web module (061): moves between nodes: a move out waits for the other node and is withdrawn, a move
// in is received or sent back, a transfer between offices waits with the person's current offices. Rows a
// test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class MovesBetweenNodesTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        /// <summary>A person of node, active ("1") or moving out ("3"), with a node of its own in the node list.</summary>
        static void Person(string a00, string name, string node, string state)
        {
            Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0109) values (@p0, @p1, '1', @p2)", a00, name, state);
            Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p1, '1')", a00, node);
        }

        static void Node(string node) { Db.Exec("insert into Z_Node_ZENVEREX_R (NodeID, Name) values (@p0, @p1)", node, Name("节点")); }

        static void Drop(string node, params string[] a00s)
        {
            foreach (string a00 in a00s)
            {
                object copy = Db.Exec("select A00 from A01_Node_History where A00_history = @p0", a00);
                foreach (string p in copy == null ? new[] { a00 } : new[] { a00, copy.ToString() })
                    foreach (string t in new[] { "A01", "A01_Node_R", "A01_Node_Move", "A01_Node_History", "A01_Function", "A01_JB03_R", "A29", "A30", "A02" })
                        Db.Exec("delete from " + t + " where A00 = @p0", p);
            }
            Db.Exec("delete from Z_Node_ZENVEREX_R where NodeID = @p0", node);
        }

        [Fact]
        public void MoveOut_WaitsForTheOtherNodeAndIsWithdrawnBack()
        {
            CookieContainer jar = Site.LogOn();
            string node = Db.Key(), a00 = Db.Key(), name = Name("调出");
            try
            {
                Node(node);
                Person(a00, name, Db.Root, "1");
                Assert.Contains(a00, Site.Send("/gbxxgl/MoveQueryPersonAction.do?person=" + Enc(name), null, jar));
                Assert.Contains(a00 + ",$$", Site.Send("/gbxxgl/personMoveOutAction.do", "persons=" + a00 + "&aim=shinei&Movenodeid=" + node
                    + "&Table1=A30&Fields1=A3004%7CA3007&Table2=A30&Fields2=_&A3004=2024-03-01&A3007=" + Enc("调[2024]1号"), jar));
                Assert.Equal("3", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a00));
                Assert.Equal("调[2024]1号", Db.Exec("select A3007 from A30 where A00 = @p0", a00));
                string rid = Db.Exec("select RID from A01_Node_Move where A00 = @p0 and Node_Des = @p1 and State = '1'", a00, node).ToString();
                // a person already on the way can't be sent again: the id comes back among the failed ones
                Assert.Contains("$" + a00 + ",$", Site.Send("/gbxxgl/personMoveOutAction.do", "persons=" + a00 + "&aim=shinei&Movenodeid=" + node
                    + "&Table1=A30&Fields1=A3004&Table2=A30&Fields2=_&A3004=", jar));
                Assert.Contains(name, Site.Send("/gbxxgl/PersonMoveOutQueryAction.do?action=query&State=1&person=" + Enc(name), null, jar));
                Site.Send("/gbxxgl/PersonMoveOutRetAction.do?sqlType=quashPerson&rid=" + rid + "&a00=" + a00, null, jar);
                Assert.Equal("4", Db.Exec("select State from A01_Node_Move where RID = @p0", rid));
                Assert.Equal("1", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a00));
            }
            finally { Drop(node, a00); }
        }

        [Fact]
        public void MoveIn_ReceivingCopiesThePersonIntoTheNodeAndSendingBackRestoresIt()
        {
            CookieContainer jar = Site.LogOn();
            string node = Db.Key(), a = Db.Key(), b = Db.Key(), an = Name("调入"), bn = Name("退回");
            try
            {
                Node(node);
                Person(a, an, node, "3");
                Person(b, bn, node, "3");
                foreach (string p in new[] { a, b })
                    Db.Exec("insert into A01_Node_Move (RID, A00, Node_Src, Node_Des, State, StartTime) values (@p0, @p1, @p2, @p3, '1', now())", Db.Key(), p, node, Db.Root);
                string list = Site.Send("/gbxxgl/personMoveInListAction.do?pagesize=1000", null, jar);
                Assert.Contains(an, list);
                Assert.Contains(bn, list);
                Assert.Contains("success", Site.Send("/gbxxgl/savePersonMoveInReseiveAction.do", "strA00=" + a + "&glcs=&gbsf=1&drbdlb=" + Enc("调入")
                    + "&drrq=2024-04-01&dryy=&zgdw=&ndtjdw=", jar));
                string copy = Db.Exec("select A00 from A01_Node_History where A00_history = @p0 and Node_history = @p1", a, node).ToString();
                Assert.NotEqual(a, copy);
                Assert.Equal(an, Db.Exec("select A0101 from A01 where A00 = @p0 and BJXA0109 = '1'", copy));
                Assert.Equal(Db.Root, Db.Exec("select NodeID from A01_Node_R where A00 = @p0", copy).ToString());
                Assert.Equal("2", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a));
                Assert.Equal("2", Db.Exec("select State from A01_Node_Move where A00 = @p0", a));
                Site.Send("/gbxxgl/savePersonMoveInReturnAction.do", "strA00=" + b + "&Desc=" + Enc("不接收"), jar);
                Assert.Equal("3", Db.Exec("select State from A01_Node_Move where A00 = @p0 and [Desc] = @p1", b, "不接收"));
                Assert.Equal("1", Db.Exec("select BJXA0109 from A01 where A00 = @p0", b));
            }
            finally { Drop(node, a, b); }
        }

        [Fact]
        public void Transfer_AnApplicationWaitsWithThePersonsCurrentOffices()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("调动");
            try
            {
                Person(a00, name, Db.Root, "1");
                Db.Exec("insert into A01_JB01_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, 'J1', @p2)", Db.Key(), a00, Db.Root);
                Site.Send("/gbxxgl/SaveTransferPersonAction.do", "personID=" + a00 + "&continueTime=admin&jb01Dmcod=J2", jar);
                Assert.Equal("J1", Db.Exec("select A00_JB01 from A01_JB01_HuaZhuan_R where A00 = @p0 and Dmcod = 'J2' and Status = 0", a00));
                Assert.Equal(DateTime.Today, Convert.ToDateTime(Db.Exec("select StartTime from A01_JB01_HuaZhuan_R where A00 = @p0", a00)));
            }
            finally { foreach (string t in new[] { "A01", "A01_Node_R", "A01_JB01_R", "A01_JB01_HuaZhuan_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }
    }
}
