using System;
using System.Net;
using Xunit;

// Cadre web module (061): data sharing from the party-member system: a party member shared into the cadre
// set and back out. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class DataSharingTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        static void Person(string a00, string name, string state)
        {
            Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0198) values (@p0, @p1, '1', @p2)", a00, name, state);
            Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p1, '1')", a00, Db.Root);
            Db.Exec("insert into A01_Function (A00, a02_a0215_all, A01_order) values (@p0, '科员', '1')", a00);
        }

        static void DropPerson(string a00)
        {
            foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A01_JB03_R", "A01_JB01_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
        }

        [Fact]
        public void DataSharing_APartyMemberIsSharedIntoTheCadreSetAndBackOut()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("党员");
            try
            {
                Person(a00, name, "2");
                Assert.Contains(a00, Site.Send("/gbxxgl/DY2GB/DY2GBQuery.do?personinf=" + Enc(name), null, jar));
                Assert.Contains(name, Site.Send("/gbxxgl/DY2GBEditPersonAction.do", "persons=" + a00 + "&persons=", jar));
                Assert.StartsWith("redirect:", Site.Send("/gbxxgl/DY2GBSavePersonAction.do", "ishavesf=1&personInfo=" + a00 + ":1:2:$", jar));
                Assert.Equal("3", Db.Exec("select BJXA0198 from A01 where A00 = @p0", a00).ToString());
                Assert.Equal("2", Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00).ToString());
                Assert.Contains(a00, Site.Send("/gbxxgl/DY2GB/DY2GBQuery.do?iscancle=1&personinf=" + Enc(name), null, jar));
                Assert.Contains("操作成功", Site.Send("/gbxxgl/CancelDY2GBAction.do", "IDList=" + a00, jar));
                Assert.Equal("2", Db.Exec("select BJXA0198 from A01 where A00 = @p0", a00).ToString());
            }
            finally { DropPerson(a00); }
        }

        [Fact]
        public void NodePersons_APersonWithoutANodeIsTakenBackToThisNode()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104) values (@p0, @p1, '1')", a00, Name("回收"));
                Site.Send("/gbxxgl/SavePersonCallBackAction.do", "persons=" + Enc("'" + a00 + "'"), jar);
                Assert.Equal(Db.Root, Db.Exec("select NodeID from A01_Node_R where A00 = @p0 and pk = '1'", a00).ToString());
            }
            finally { DropPerson(a00); }
        }
    }
}
