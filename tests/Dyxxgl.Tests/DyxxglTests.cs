using System;
using System.Data;
using Xunit;

// Party-member information management (008/022, module dyxxgl) against the started site and
// database. Rows get fresh keys and are removed again.
namespace Dyxxgl.Tests
{
    public class DyxxglTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void OrganisationTreeShowsTopOrganisationsThenTheirChildren()
        {
            string top = Db.Organ("树测党委", "611", "901"), child = Db.Organ("树测支部", "631", "901001", top);
            try
            {
                string page = Site.Get(M + "Organ/OrganTree.do?NodeID=" + Db.Node);
                Assert.Contains("parentid=" + top + "\">树测党委</a>", page);
                Assert.DoesNotContain("树测支部", page);
                Assert.Contains("树测支部", Site.Get(M + "Organ/OrganTree.do?NodeID=" + Db.Node + "&parentid=" + top));
            }
            finally { Db.DropOrgan(child); Db.DropOrgan(top); }
        }

        [Fact]
        public void MemberTreeOfTheWholeNodeShowsTheOrganisationsOfItsChildNodes()
        {
            string node = Guid.NewGuid().ToString(), top = Db.Organ("下级节点党委", "611", "918");
            Db.Exec("insert into Z_NodeTree (NodeID, ParentID, FullName, Name) values (@p0, @p1, '下级节点', '下级节点')", node, Db.Node);
            Db.Exec("update D01_Node_R set NodeID = @p0 where D00 = @p1", node, top);
            try
            {
                Assert.Contains("下级节点党委", Site.Get(M + "PartyPerson/OrganTree.do?NodeID=" + Db.Node + "&underall=1"));
            }
            finally { Db.DropOrgan(top); Db.Exec("delete from Z_NodeTree where NodeID = @p0", node); }
        }

        [Fact]
        public void SavedOrganisationIsEditedAndItsNextChildCodeFollowsTheLastOne()
        {
            string top = Db.Organ("编辑党委", "611", "902"), child = Db.Organ("编辑支部", "631", "902007", top);
            try
            {
                Assert.Contains("编辑党委", Site.Get(M + "Organ/EditOrganInfo.do?organid=" + top + "&nodeid=" + Db.Node));
                Site.Post(M + "Organ/UpdateD01.do", "allinfo", "?organid=" + top + "&nodeid=" + Db.Node +
                    "&strd01values=D0101￡改名党委ЖD0121￡611&strpartymanavalues=DmCpt￡改名党委ЖDmLevCod￡902&parentid=&strunitids=&JointPartybranchMainUnitId=");
                Assert.Equal("改名党委", Db.Scalar("select D0101 from D01 where D00 = @p0", top));
                Assert.Equal("902,008", Site.Get(M + "Organ/GetDmlevcodById.do?organid=" + top).Trim());
            }
            finally { Db.DropOrgan(child); Db.DropOrgan(top); }
        }

        [Fact]
        public void DeleteRefusesAnOrganisationWithChildrenAndRemovesALeaf()
        {
            string top = Db.Organ("删测党委", "611", "903"), child = Db.Organ("删测支部", "631", "903001", top);
            try
            {
                Assert.Contains("删测支部", Site.Get(M + "Organ/DeleteD01ByID.do?organid=" + top + "&nodeid=" + Db.Node));
                Assert.NotNull(Db.Scalar("select D00 from D01 where D00 = @p0", top));
                Site.Get(M + "Organ/DeleteD01ByID.do?organid=" + child + "&nodeid=" + Db.Node);
                Assert.Null(Db.Scalar("select D00 from D01 where D00 = @p0", child));
                Assert.Null(Db.Scalar("select DmCod from PartyMana_Hiber where DmCod = @p0", child));
            }
            finally { Db.DropOrgan(child); Db.DropOrgan(top); }
        }

        [Fact]
        public void NewElectionTermBecomesTheCurrentOne()
        {
            string top = Db.Organ("届次党委", "611", "904");
            try
            {
                Site.Post(M + "Organ/ZuzhiHuanjieAdd.do", "urlParms", top + ",1,2020-01-01,,,,,,,,,,2025-01-01,");
                Site.Post(M + "Organ/ZuzhiHuanjieAdd.do", "urlParms", top + ",2,2025-01-02,,,,,,,,,,2030-01-01,");
                DataTable terms = Db.Query("select D0301, D0399 from D03 where D00 = @p0 order by D0301", top);
                Assert.Equal(2, terms.Rows.Count);
                Assert.Equal("0", terms.Rows[0]["D0399"].ToString());
                Assert.Equal("1", terms.Rows[1]["D0399"].ToString());
            }
            finally { Db.DropOrgan(top); }
        }

        [Fact]
        public void UnitIsSavedWithItsCodeAndTypeAndListedInTheTree()
        {
            string page = Site.Post(M + "Unit/UpdateB01.do", "allinfo", "?unitid=&nodeid=" + Db.Node +
                "&strb01values=B0101￡测试单位ЖB0131￡1&strb99values=&strzb02values=DmCpt￡测试单位ЖDmAbr1￡测试单位ЖDmLevCod￡905&strB04Values=&parentid=");
            string unit = page.Substring(page.IndexOf("unitid=") + 7, 36);
            try
            {
                Assert.Equal("1", Db.Scalar("select UnitType from B01_Dygl_Function where B00 = @p0", unit));
                Assert.Contains("unitid=" + unit, Site.Get(M + "Unit/UnitTree.do?NodeID=" + Db.Node));
            }
            finally
            {
                foreach (string t in new[] { "B01", "B01_Node_R", "s_SystemID_B01_R", "B01_Dygl_Function" }) Db.Exec("delete from " + t + " where B00 = @p0", unit);
                Db.Exec("delete from ZB02 where DmCod = @p0", unit);
                Db.Exec("delete from ZB02_Hiber where DmCod = @p0", unit);
            }
        }

        [Fact]
        public void MembersOfABranchAreNumberedInTurnAndChangeClass()
        {
            string branch = Db.Organ("党员支部", "631", "906"), a = Db.Person("党员甲", branch), b = Db.Person("党员乙", branch);
            try
            {
                Assert.Equal("1", Db.Scalar("select BJXA0113 from A01 where A00 = @p0", a).ToString());
                Assert.Equal("2", Db.Scalar("select BJXA0113 from A01 where A00 = @p0", b).ToString());
                Assert.Contains("党员乙", Site.Get(M + "PartyPerson/EditPersonInfo.do?personbrouse=1&pclass=P1&ap0101=" + branch));
                Site.Post(M + "Person/ModPersonType.do", "personid", a + b, "newtype", "P3");
                Assert.Equal("P3", Db.Scalar("select BJXA0111 from A01 where A00 = @p0", b));
                Assert.DoesNotContain("党员乙", Site.Get(M + "PartyPerson/EditPersonInfo.do?personbrouse=1&pclass=P1&ap0101=" + branch));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }
        [Fact]
        public void EducationRecordsOfAMemberAreNumberedInTurn()
        {
            string branch = Db.Organ("学历支部", "631", "983");
            string values = "&nodeid=" + Db.Node + "&organid=" + branch + "&organname=&stra01values=A0101￡学历党员&stra37values=&stra39values=" +
                "&strc02values=&strbjja99values=&strsuperzhichengvalues=&strBJJC09Values=&strsuperxueweivalues=BJJA0830￡学士";
            string page = Site.Post(M + "PartyPerson/UpdateA01.do", "allinfo", "?personid=" + values + "&strsuperxuelivalues=");
            string a = page.Substring(page.IndexOf("personid=") + 9, 36);
            try
            {
                Site.Post(M + "PartyPerson/UpdateA01.do", "allinfo", "?personid=" + a + values + "&strsuperxuelivalues=BJJA0801￡大学");
                Assert.Equal("1,2", Db.Scalar("select group_concat(ID order by ID) from BJJA08 where A00 = @p0", a));
            }
            finally { Db.Exec("delete from BJJA08 where A00 = @p0", a); Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void DeathMovesTheMemberToTheLeftWithADeathRecord()
        {
            string branch = Db.Organ("去世支部", "631", "907"), a = Db.Person("去世党员", branch);
            try
            {
                Site.Post(M + "ZuzhiGuanxi/DangyuanQushi.do", "Infomation", a + ":,2024-05-01,病故");
                Assert.Equal("P3", Db.Scalar("select BJXA0111 from A01 where A00 = @p0", a));
                Assert.Equal("5", Db.Scalar("select C0234 from C02 where A00 = @p0", a));
                Assert.Equal("1", Db.Scalar("select C0399 from C03 where A00 = @p0", a).ToString());
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void ApplicantBecomesAProbationaryMember()
        {
            string branch = Db.Organ("发展支部", "631", "908");
            string page = Site.Post(M + "ApplyPerson/UpdateA01.do", "allinfo", "?personid=&nodeid=" + Db.Node + "&organid=" + branch +
                "&organname=&stra01values=A0101￡申请人甲ЖA0104￡2&stra37values=&stra39values=&strbjja99values=&strsuperxuelivalues=&strsuperxueweivalues=&strsuperzhichengvalues=");
            string a = page.Substring(page.IndexOf("personid=") + 9, 36);
            try
            {
                Assert.Equal("P2", Db.Scalar("select BJXA0111 from A01 where A00 = @p0", a));
                Site.Post(M + "ApplyPerson/Lwybdy.do", "arr", a + ",2024-01-01,介绍人,2024-02-01,,,是,否,否,否,否,否@");
                Assert.Equal("P1", Db.Scalar("select BJXA0111 from A01 where A00 = @p0", a));
                Assert.Equal("2024-02-01", Db.Scalar("select C0187 from C01 where A00 = @p0", a));
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void TransferBetweenBranchesOfTheNodeMovesTheMember()
        {
            string from = Db.Organ("转出支部", "631", "909"), to = Db.Organ("转入支部", "631", "910"), a = Db.Person("转接党员", from);
            try
            {
                Site.Post(M + "ZuzhiGuanxi/MemberMoveOutAdd.do", "urlparms", "a=" + a + ",b=" + to + ",c=2024-06-01,d=工作调动");
                Assert.Equal(to, Db.Scalar("select BJXA0112 from A01 where A00 = @p0", a));
            }
            finally { Db.DropPerson(a); Db.DropOrgan(from); Db.DropOrgan(to); }
        }

        [Fact]
        public void DuesPaidForSeveralMonthsAreSplitAcrossThem()
        {
            string branch = Db.Organ("党费支部", "631", "911"), a = Db.Person("交费党员", branch);
            try
            {
                Site.Post(M + "DangfeiGuanli/JiaonaDfAdd.do", "Infomation", a + ",60,30,,2024-03-05,经办人:", "YearAndMonth", "2024:3,4");
                DataTable paid = Db.Query("select C0401, C0404, C0407, C0499 from C04 where A00 = @p0 order by C0407", a);
                Assert.Equal(2, paid.Rows.Count);
                Assert.Equal(30m, Convert.ToDecimal(paid.Rows[0]["C0401"]));
                Assert.Equal(15m, Convert.ToDecimal(paid.Rows[1]["C0404"]));
                Assert.Equal("2024-04-01", paid.Rows[1]["C0407"]);
                Assert.Equal("1", paid.Rows[1]["C0499"]);
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void TrainingRecordsAreNumberedPerMember()
        {
            string branch = Db.Organ("培训支部", "631", "912"), a = Db.Person("培训党员", branch);
            try
            {
                Site.Post(M + "Train/ActiveTrainAdd.do", "urlparms", "a00=" + a + ",bjja1101=党校培训,bjja1104=2024-04-01");
                Site.Post(M + "Train/ActiveTrainAdd.do", "urlparms", "a00=" + a + ",bjja1101=网络培训,bjja1104=2024-05-01");
                DataTable rows = Db.Query("select ID, BJJA1101 from BJJA11 where A00 = @p0 order by ID", a);
                Assert.Equal("1", rows.Rows[0]["ID"].ToString());
                Assert.Equal("网络培训", rows.Rows[1]["BJJA1101"]);
            }
            finally { Db.Exec("delete from BJJA11 where A00 = @p0", a); Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void PartyGroupIsSavedWithItsMembers()
        {
            string branch = Db.Organ("小组支部", "631", "913"), a = Db.Person("组员甲", branch), b = Db.Person("组员乙", branch);
            try
            {
                Site.Post(M + "PartyGroup/SavePartyGroupInfo.do", "OpType", "add", "organId", branch, "partyGroupName", "第一党小组", "A00s", a + "," + b);
                object group = Db.Scalar("select DGroupID from D01_PartyGroup_R where D00 = @p0", branch);
                Assert.Equal(2, Db.Query("select A00 from D01_PartyGroup_A01_R where DGroupID = @p0", group).Rows.Count);
                Db.Exec("delete from D01_PartyGroup_A01_R where DGroupID = @p0", group);
                Db.Exec("delete from D01_PartyGroup_R where DGroupID = @p0", group);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void EditedPartyGroupMovesToTheOtherOrganisationWithItsMembers()
        {
            string branch = Db.Organ("小组原支部", "631", "914"), other = Db.Organ("小组新支部", "631", "915"), a = Db.Person("移组员", branch);
            try
            {
                Site.Post(M + "PartyGroup/SavePartyGroupInfo.do", "OpType", "add", "organId", branch, "partyGroupName", "移动党小组", "A00s", a);
                string group = Db.Scalar("select DGroupID from D01_PartyGroup_R where D00 = @p0", branch).ToString();
                Site.Post(M + "PartyGroup/SavePartyGroupInfo.do", "OpType", "edit", "partyGroupId", group, "organId", other, "partyGroupName", "移动党小组", "A00s", a);
                Assert.Equal(other, Db.Scalar("select D00 from D01_PartyGroup_R where DGroupID = @p0", group).ToString());
                Assert.Equal(a, Db.Scalar("select A00 from D01_PartyGroup_A01_R where DGroupID = @p0", group).ToString());
            }
            finally
            {
                Db.Exec("delete from D01_PartyGroup_A01_R where A00 = @p0", a);
                Db.Exec("delete from D01_PartyGroup_R where D00 in (@p0, @p1)", branch, other);
                Db.DropPerson(a); Db.DropOrgan(branch); Db.DropOrgan(other);
            }
        }
        [Fact]
        public void MainPageLeadsToTheModuleAndItsQueryTemplates()
        {
            Assert.Contains("/dyxxgl/Manage/Organ/ToOrganBrowse.do", Site.Get("/user/GetUserUrlAction.do"));
            Assert.Contains("/dyxxgl/Manage/Query/GudingQuery.do", Site.Get(M + "Organ/ToOrganBrowse.do"));
            Assert.Contains("党员常用查询", Site.Get(M + "Query/GudingQuery.do"));
        }

        [Fact]
        public void TermReportShowsTheCurrentTermOfAnOrganisation()
        {
            string top = Db.Organ("换届党委", "611", "914");
            try
            {
                Site.Post(M + "Organ/ZuzhiHuanjieAdd.do", "urlParms", top + ",5,2021-01-01,,2026-01-01,,,,,,,,,");
                string page = Site.Get(M + "Query/DYFXReport/DZZHJJBQKJB.do?orgNodeId=" + top);
                Assert.Contains("换届党委", page);
                Assert.Contains("2026-01-01", page);
            }
            finally { Db.DropOrgan(top); }
        }

        [Fact]
        public void TermListWithoutDatesShowsEveryOrganisationWithATerm()
        {
            string top = Db.Organ("无日期换届党委", "611", "915");
            try
            {
                Site.Post(M + "Organ/ZuzhiHuanjieAdd.do", "urlParms", top + ",1,2021-01-01,,2026-01-01,,,,,,,,,");
                Assert.Contains("无日期换届党委", Site.Get(M + "Query/DYFXReport/MYSJDYHJDZZMC.do"));
            }
            finally { Db.DropOrgan(top); }
        }

        [Fact]
        public void OrganisationDetailsShowTheVillageFlagOfItsOwnColumn()
        {
            string top = Db.Organ("建制村党委", "611", "916");
            try
            {
                Db.Exec("update D01 set BJXD0103 = '1', BJXD0104 = '0' where D00 = @p0", top);
                string page = Site.Get(M + "Query/DYFXReport/QSGJDZZJBXX.do?orgNodeId=" + top);
                Assert.Contains("sfjzcdzz: 是", page);
            }
            finally { Db.DropOrgan(top); }
        }

        [Fact]
        public void NodesLeftOutOfSyncAreSavedAndTheOthersCleared()
        {
            DataTable before = Db.Query("select NodeID, NotSyn from Z_NodeTree_PartySyn");
            string node = Guid.NewGuid().ToString();
            try
            {
                Site.Post(M + "ObbevikNodeConfig/ObbevikNodeConfigAdd.do", "NodeIdsInfomation", node);
                Assert.Equal(1, Convert.ToInt32(Db.Scalar("select NotSyn from Z_NodeTree_PartySyn where NodeID = @p0", node)));
                Assert.Equal(0, Db.Query("select NodeID from Z_NodeTree_PartySyn where NotSyn = 1 and NodeID <> @p0", node).Rows.Count);
            }
            finally
            {
                Db.Exec("delete from Z_NodeTree_PartySyn where NodeID = @p0", node);
                foreach (DataRow r in before.Rows) Db.Exec("update Z_NodeTree_PartySyn set NotSyn = @p1 where NodeID = @p0", r["NodeID"], r["NotSyn"]);
            }
        }

        [Fact]
        public void ChildNodesOfANodeLeftOutOfSyncAreLeftOutToo()
        {
            DataTable before = Db.Query("select NodeID, NotSyn from Z_NodeTree_PartySyn");
            string node = Guid.NewGuid().ToString(), child = Guid.NewGuid().ToString();
            try
            {
                Db.Exec("insert into Z_NodeTree_PartyHiber (NodeID, ParentNodeID) values (@p0, @p1)", child, node);
                Site.Post(M + "ObbevikNodeConfig/ObbevikNodeConfigAdd.do", "NodeIdsInfomation", node);
                Assert.Equal(1, Convert.ToInt32(Db.Scalar("select NotSyn from Z_NodeTree_PartySyn where NodeID = @p0", child)));
            }
            finally
            {
                Db.Exec("delete from Z_NodeTree_PartyHiber where NodeID = @p0", child);
                Db.Exec("delete from Z_NodeTree_PartySyn where NodeID in (@p0, @p1)", node, child);
                foreach (DataRow r in before.Rows) Db.Exec("update Z_NodeTree_PartySyn set NotSyn = @p1 where NodeID = @p0", r["NodeID"], r["NotSyn"]);
            }
        }

        [Fact]
        public void TransferToTheParentCommitteeOfTheMembersBranchIsRefused()
        {
            string top = Db.Organ("上级党委", "611", "971"), branch = Db.Organ("本支部", "631", "971001", top), a = Db.Person("不调党员", branch);
            Db.Exec("update D01_Node_R set NodeID = @p0 where D00 = @p1", Guid.NewGuid().ToString(), top);
            try
            {
                Assert.Contains("所填转往组织为人员所在组织的上级党委", Site.Post(M + "ZuzhiGuanxi/MemberMoveOutAdd.do", "urlparms", "a=" + a + ",b=" + top + ",c=2024-06-01,d=工作调动"));
                Assert.Equal("P1|" + branch, Db.Scalar("select concat(BJXA0111, '|', BJXA0112) from A01 where A00 = @p0", a));
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); Db.DropOrgan(top); }
        }

        [Fact]
        public void MemberTransferredInWithinTheNodeIsListedOnce()
        {
            string branch = Db.Organ("转入查询支部", "631", "972"), a = Db.Person("转入查询党员", branch), node = Guid.NewGuid().ToString();
            Db.Exec("insert into Z_NodeTree (NodeID, ParentID, FullName, Name) values (@p0, @p1, '另一节点', '另一节点')", node, Db.Node);
            Db.Exec("insert into T_TransferPerson (ApplyID, A00, NewA00, FromNode, ToNode, ApplyTime) values (@p0, @p1, @p1, @p2, @p2, '2024-06-01')", node, a, Db.Node);
            try
            {
                object count = Db.Scalar("select count(*) from T_TransferPerson t join A01 on A01.A00 = t.NewA00 where t.ToNode = @p0", Db.Node);
                Assert.Contains("共 " + count + " 人", Site.Get(M + "ZuzhiGuanxi/MemberMoveInQueryList.do"));
            }
            finally
            {
                Db.Exec("delete from T_TransferPerson where ApplyID = @p0", node);
                Db.Exec("delete from Z_NodeTree where NodeID = @p0", node);
                Db.DropPerson(a); Db.DropOrgan(branch);
            }
        }

        [Fact]
        public void DeathFormOpensWithoutAChosenMember()
        {
            Assert.Contains("name=\"Infomation\"", Site.Get(M + "ZuzhiGuanxi/DangyuanQushi.do"));
        }

        [Fact]
        public void ReducedMemberIsRestoredToTheMembersAndTheChangeLogged()
        {
            string branch = Db.Organ("还原支部", "631", "973"), a = Db.Person("还原党员", branch);
            try
            {
                Db.Exec("update A01 set BJXA0111 = 'P9' where A00 = @p0", a);
                Site.Post(M + "ZuzhiGuanxi/ToParty.do", "Infomation", a + ",2024-07-01");
                Assert.Equal("P1", Db.Scalar("select BJXA0111 from A01 where A00 = @p0", a));
                Assert.NotNull(Db.Scalar("select op_new from bap_op_log where op_class like @p0 and op_pk_value like @p1", "%ToPartyAction", a + "%"));
            }
            finally { Db.Exec("delete from bap_op_log where op_pk_value like @p0", a + "%"); Db.DropPerson(a); Db.DropOrgan(branch); }
        }
    }
}
