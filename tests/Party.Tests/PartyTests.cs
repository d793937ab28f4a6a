using System;
using System.Data;
using Xunit;

// The combined party query (005/011), data sharing (007/013), statistics analysis (027/041), daily
// reports (029/039) and reminders (002/021), against the started site and database. Rows get fresh
// keys and are removed again.
namespace Party.Tests
{
    public class PartyTests
    {
        [Fact]
        public void StatisticCountsTheMembersBelowAnOrganisationAndDrillsDownToThem()
        {
            string top = Db.Organ("统计党委", null, "121"), branch = Db.Organ("统计支部", top, "141"), other = Db.Organ("别的党委", null, "121");
            string woman = Db.Person("统计甲", "2", branch), man = Db.Person("统计乙", "1", branch), outside = Db.Person("统计丙", "2", other);
            try
            {
                foreach (string browse in new[] { "Default2014", "Department_One", "Department_Two" })
                    Assert.Contains("<option value=\"" + top + "\">统计党委</option>", Site.Get("/dyzhcx/" + browse + "/InfoBrowse/InfoBrowseAction.do"));
                string page = Site.Get("/dyzhcx/Default2014/InfoBrowse/StatisticInfoAction.do?NodeID=" + Db.Root + "&OrganID=" + top
                    + "&StatisticType=dyjbqk&showType=table&computeFlag=true");
                Assert.Contains("统计党委 党员基本情况", page);
                Assert.Contains("ItemKey=dyjbqk_zs&number=2'>2</a>", page);
                Assert.Contains("ItemKey=dyjbqk_nv&number=1'>1</a>", page);

                string list = Site.Get("/dyzhcx/Common/LeadAttention/ReCheckAction.do?D00=" + top + "&ItemKey=dyjbqk_nv&number=1");
                Assert.StartsWith("redirect:/Dyzhcx/Common/Query/GetSqlStrAction.do?tempid=", list);
                list = Site.Get(list.Substring("redirect:".Length));
                Assert.Contains("统计甲", list);
                Assert.DoesNotContain("统计乙", list);
                Assert.DoesNotContain("统计丙", list);
            }
            finally { Db.Drop(woman, man, outside, branch, top, other); }
        }

        [Fact]
        public void MergedPersonKeepsTheFirstRecordWithBothSystemsAndNodes()
        {
            string first = Db.Person("合并人", "1", null), second = Db.Person("合并人", "1", null), node = Db.Id();
            Db.Exec("update A01_Node_R set NodeID = @p0 where A00 = @p1", node, second);
            try
            {
                Assert.Contains("合并完成", Site.Post("/datashare/SharePersonAction.do", "firstid=" + first + "&firsttype=2&secondid=" + second + "&secondtype=1"));
                Assert.Empty(Db.Query("select A00 from A01 where A00 = @p0", second).Rows);
                Assert.Equal("3", Db.Query("select BJXA0198 from A01 where A00 = @p0", first).Rows[0][0]);
                Assert.Equal(2, Db.Query("select NodeID from A01_Node_R where A00 = @p0", first).Rows.Count);

                Assert.Contains("合并失败", Site.Post("/datashare/SharePersonAction.do", "firstid=" + first + "&firsttype=2&secondid=" + first + "&secondtype=2"));
                Assert.Single(Db.Query("select A00 from A01 where A00 = @p0", first).Rows);
            }
            finally { Db.Drop(first, second); }
        }

        [Fact]
        public void MergeGivenTheFirstKeyInCapitalsKeepsTheFirstRecordsType()
        {
            string first = Db.Person("大写人", "1", null), second = Db.Person("大写人", "1", null), unit = Db.Id(), other = Db.Id();
            Db.Exec("insert into B01 (B00, B0101) values (@p0, '大写单位'), (@p1, '大写单位')", unit, other);
            try
            {
                Assert.Contains("保留：" + first, Site.Post("/datashare/SharePersonAction.do", "firstid=" + first.ToUpper() + "&firsttype=1&secondid=" + second + "&secondtype=2"));
                Assert.Contains("保留：" + unit, Site.Post("/datashare/ShareUnitAction.do", "firstid=" + unit.ToUpper() + "&firsttype=2&secondid=" + other + "&secondtype=1"));
            }
            finally
            {
                Db.Drop(first, second);
                Db.Exec("delete from B01 where B00 in (@p0, @p1)", unit, other);
            }
        }

        [Fact]
        public void MergePagesWithoutTheirFieldsAskForThem()
        {
            Assert.Contains("请填写两条记录及其类别", Site.Get("/datashare/SharePersonAction.do"));
            Assert.Contains("请填写两条记录及其类别", Site.Get("/datashare/ShareUnitAction.do"));
            Assert.Contains("检查下级单位", Site.Get("/datashare/UnitHasSubAction.do"));
        }

        [Fact]
        public void UnitsThatAreParentAndChildAreNotMerged()
        {
            string parent = Db.Id(), child = Db.Id();
            Db.Exec("insert into B01 (B00, B0101) values (@p0, '上级单位'), (@p1, '下级单位')", parent, child);
            Db.Exec("insert into ZB02_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, 1)", child, parent);
            try
            {
                Assert.Contains("不能合并有上下级关系的两个单位", Site.Post("/datashare/ShareUnitAction.do", "firstid=" + parent + "&firsttype=2&secondid=" + child + "&secondtype=2"));
                Assert.Equal(2, Db.Query("select B00 from B01 where B00 in (@p0, @p1)", parent, child).Rows.Count);
            }
            finally
            {
                Db.Exec("delete from ZB02_Hiber where DmCod = @p0", child);
                Db.Exec("delete from B01 where B00 in (@p0, @p1)", parent, child);
            }
        }

        [Fact]
        public void AnalysisRelatesAUnitToTheSameNamedUnitsOfTheEarlierYears()
        {
            string table = Db.Id();
            string[] cid = new string[3], uid = new string[3], pid = new string[3];
            for (int i = 0; i < 3; i++)
            {
                cid[i] = Db.Id(); uid[i] = Db.Id(); pid[i] = Db.Id();
                Db.Exec("insert into Stat_RptCatalog (Cid, SystemID, Name, Description, OrderID) values (@p0, 2015, @p1, @p2, @p3)", cid[i], "分析测试" + (2013 + i), "" + (2013 + i), -1000 + i);
                Db.Exec("insert into Stat_RptUnits (Uid, Name) values (@p0, '分析测试单位')", uid[i]);
                Db.Exec("insert into Stat_RptNodePeriods (Pid, NodeID) values (@p0, @p1)", pid[i], Db.Root);
                Db.Exec("insert into Stat_RptPeriodsCatalog_R (Pid, Cid) values (@p0, @p1)", pid[i], cid[i]);
                Db.Exec("insert into Stat_RptUnits_Periods_R (Uid, Pid) values (@p0, @p1)", uid[i], pid[i]);
            }
            Db.Exec("insert into Analysis_Units (A_Uid) values (@p0)", uid[2]);
            Db.Exec("insert into Analysis_Table (TableID, TableName, Years) values (@p0, '分析测试表', 3)", table);
            try
            {
                Assert.Contains("complete", Site.Post("/dyanalysis/GetZhibiaoAction.do", "nodeID=" + Db.Root + "&systemID=2015"));
                Assert.Equal("&p_cid=" + cid[2] + "&p_cid=" + cid[1] + "&p_cid=" + cid[0] + "&p_uid=" + uid[2] + "&p_uid=" + uid[1] + "&p_uid=" + uid[0],
                    Site.Get("/dyanalysis/GetPartyUrlOfCidUidAction.do?tableid=" + table + "&cid=" + cid[2] + "&uid=" + uid[2] + "&bnorbi=1"));
            }
            finally
            {
                Db.Exec("delete from Analysis_Stat_Units_R where A_Uid = @p0", uid[2]);
                Db.Exec("delete from Analysis_Units where A_Uid = @p0", uid[2]);
                Db.Exec("delete from Analysis_Table where TableID = @p0", table);
                for (int i = 0; i < 3; i++)
                {
                    Db.Exec("delete from Stat_RptUnits_Periods_R where Uid = @p0", uid[i]);
                    Db.Exec("delete from Stat_RptPeriodsCatalog_R where Pid = @p0", pid[i]);
                    Db.Exec("delete from Stat_RptNodePeriods where Pid = @p0", pid[i]);
                    Db.Exec("delete from Stat_RptUnits where Uid = @p0", uid[i]);
                    Db.Exec("delete from Stat_RptCatalog where Cid = @p0", cid[i]);
                }
            }
        }

        [Fact]
        public void DailyPageListsItsGroupsAndTheTreeShowsTheChildrenOfTheFlag()
        {
            string groups = Site.Get("/daily/CellListAction.do");
            Assert.True(groups.IndexOf("党组织日常报表") >= 0 && groups.IndexOf("党组织日常报表") < groups.IndexOf("党员日常报表"), groups);

            string top = Db.Organ("日报党委", null, "123"), branch = Db.Organ("日报支部", top, "141"), temp = Db.Organ("日报临时", top, "311");
            try
            {
                string tree = "/daily/OrganTreeCurrentNodeandChildNodeAction.do?NodeID=" + Db.Root;
                Assert.Contains("parentid=" + top + "&treeFlag=2032", Site.Get(tree + "&treeFlag=2032"));
                string df = Site.Get(tree + "&parentid=" + top + "&treeFlag=df");
                Assert.Contains("日报支部", df);
                Assert.DoesNotContain("日报临时", df);
            }
            finally { Db.Drop(branch, temp, top); }
        }

        [Fact]
        public void DailyTreeLeavesOutAnUnmanagedOrganisationOfAChildNode()
        {
            string node = Db.Id(), organ = Db.Organ("日报不管", null, "123");
            Db.Exec("insert into Z_NodeTree (NodeID, ParentID, FullName, Name) values (@p0, @p1, '日报下级', '日报下级')", node, Db.Root);
            Db.Exec("update D01_Node_R set NodeID = @p0 where D00 = @p1", node, organ);
            Db.Exec("update PartyMana set CanMana = 0 where DmCod = @p0", organ);
            try
            {
                Assert.DoesNotContain("日报不管", Site.Get("/daily/OrganTreeCurrentNodeandChildNodeAction.do?NodeID=" + Db.Root));
            }
            finally { Db.Drop(organ); Db.Exec("delete from Z_NodeTree where NodeID = @p0", node); }
        }

        [Fact]
        public void ReminderNoticeComesWithTheRecordsItFindsAndGoesWithThem()
        {
            string person = Db.Person("", "1", null), reminder = Db.Id(), template = Db.Id();
            Db.Exec("insert into BAP_QUERY_TEMPLATE (TemplateID, TemplateName, MainTable, MainField, JoinSQL, WhereSQL) values (@p0, '提醒测试', 'A01', 'A00', '', @p1)",
                template, "A01.A00 = '" + person + "' and A01.A0101 = ''");
            Db.Exec("insert into Rmd_Reminder (ReminderID, ReminderName, SystemID) values (@p0, '提醒测试', '2000')", reminder);
            Db.Exec("insert into Rmd_Reminder_Query_R (ReminderID, TemplateID) values (@p0, @p1)", reminder, template);
            Db.Exec("insert into Rmd_Reminder_Setting (ReminderID, NodeID, IsOnUse) values (@p0, @p1, 1)", reminder, Db.Root);
            Db.Exec("insert into BAP_User_Reminder_R (UserID, ReminderID) values ('33333333-3333-3333-3333-333333333333', @p0)", reminder);
            try
            {
                Assert.StartsWith("redirect:", Site.Get("/reminder/ReminderDispatchAction.do"));
                Assert.Contains("ReminderID=" + reminder + "\">提醒测试：1</a>", Site.Get("/reminder/Reminder_NotifyAction.do"));
                Assert.Contains(person, Site.Get("/reminder/ReminderGetContextAction.do?ReminderID=" + reminder));

                Db.Exec("update A01 set A0101 = '提醒人' where A00 = @p0", person);
                Site.Get("/reminder/ReminderDispatchAction.do");
                Assert.DoesNotContain("提醒测试", Site.Get("/reminder/Reminder_NotifyAction.do"));
            }
            finally
            {
                Db.Exec("delete from Rmd_Notify where ReminderID = @p0", reminder);
                Db.Exec("delete from BAP_User_Reminder_R where ReminderID = @p0", reminder);
                Db.Exec("delete from Rmd_Reminder_Setting where ReminderID = @p0", reminder);
                Db.Exec("delete from Rmd_Reminder_Query_R where ReminderID = @p0", reminder);
                Db.Exec("delete from Rmd_Reminder where ReminderID = @p0", reminder);
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", template);
                Db.Drop(person);
            }
        }
        [Fact]
        public void NotifySettingShowsForAUserWithoutOne()
        {
            const string admin = "33333333-3333-3333-3333-333333333333";
            DataTable kept = Db.Query("select UserConfigID, ConfigValue from Bap_Userconfig where Userid = @p0 and ConfigKey = 'Notify'", admin);
            Db.Exec("delete from Bap_Userconfig where Userid = @p0 and ConfigKey = 'Notify'", admin);
            try { Assert.Contains("<h1>提醒弹出：</h1>", Site.Get("/reminder/NotifyPopOrNot.do")); }
            finally
            {
                foreach (DataRow r in kept.Rows)
                    Db.Exec("insert into Bap_Userconfig (UserConfigID, Userid, ConfigKey, ConfigValue) values (@p0, @p1, 'Notify', @p2)", r[0], admin, r[1]);
            }
        }

        [Fact]
        public void OrganisationSettingCountsCommitteesAndBranchesByTheirPartyCodes()
        {
            string top = Db.Organ("设置党委", null, "611"), branch = Db.Organ("设置支部", top, "631"), joint = Db.Organ("联合支部", top, "632"), general = Db.Organ("设置总支", top, "621");
            try
            {
                string page = Site.Get("/dyzhcx/Default2014/InfoBrowse/StatisticInfoAction.do?NodeID=" + Db.Root + "&OrganID=" + top
                    + "&StatisticType=dzzsz&showType=table&computeFlag=true");
                Assert.Contains("ItemKey=dzzsz_dw&number=1'>1</a>", page);
                Assert.Contains("ItemKey=dzzsz_zb&number=2'>2</a>", page);
            }
            finally { Db.Drop(branch, joint, general, top); }
        }

        [Fact]
        public void SearchLeadsToTheMembersOrOrganisationsWithTheTerm()
        {
            string top = Db.Organ("检索党委", null, "611"), branch = Db.Organ("检索支部", top, "631");
            string a = Db.Person("检索甲", "1", branch), b = Db.Person("检索乙", "2", branch), other = Db.Person("别人", "1", branch);
            try
            {
                Site.Get("/dyzhcx/IndexAction.do");
                string form = Site.Get("/dyzhcx/Common/Query/searchInfoAction.do?searchinfo=" + Uri.EscapeDataString("检索") + "&searchClass=person");
                Assert.Contains("name=\"para\" value=\"A0101=检索\"", form);
                Assert.Contains("<option value=\"" + top + "\">", form);
                string tempid = "d2c00000-0000-4000-8000-0000000000a5", shown = "d2c00000-0000-4000-8000-0000000000b2";
                string list = Site.Post("/dyzhcx/Common/Query/GetSqlStrAction.do", "tempid", tempid, "displaytempid", shown, "para", "A0101=检索", "strD00", top);
                Assert.Contains("检索甲", list);
                Assert.Contains("检索乙", list);
                Assert.DoesNotContain("别人", list);
                Assert.Contains("共 0 条", Site.Post("/dyzhcx/Common/Query/GetSqlStrAction.do", "tempid", tempid, "displaytempid", shown, "para", "A0101=无此人", "strD00", top));

                form = Site.Get("/dyzhcx/Common/Query/searchInfoAction.do?searchinfo=" + Uri.EscapeDataString("检索支") + "&searchClass=organ&fd_IsHanzi=1");
                Assert.Contains("name=\"tempid\" value=\"d2c00000-0000-4000-8000-0000000000a6\"", form);
                list = Site.Post("/dyzhcx/Common/Query/GetSqlStrAction.do", "tempid", "d2c00000-0000-4000-8000-0000000000a6",
                    "displaytempid", "d2c00000-0000-4000-8000-0000000000b1", "para", "jianchengorpinyin=检索支", "strD00", top);
                Assert.Contains("检索支部", list);
                Assert.DoesNotContain("检索党委</td>", list);
            }
            finally { Db.Drop(a, b, other, branch, top); }
        }

        [Fact]
        public void DrillDownsOfAnItemWithoutATemplateShowAnEmptyList()
        {
            foreach (string action in new[] { "DzcyRecheckAction", "wyhRecheckAction", "LeaderLifeMeetReCheckAction", "jdsq_partialReCheckAction", "PartyEducateReCheckAction" })
                Assert.Contains("核实名单", Site.Get("/dyzhcx/Common/LeadAttention/" + action + ".do?D00=" + Db.Root + "&ItemKey=none&classFlag=1"));
        }

        [Fact]
        public void SearchInAnOrganisationWithoutARecordFindsNoMembers()
        {
            Site.Get("/dyzhcx/IndexAction.do");
            Assert.Contains("共 0 条", Site.Post("/dyzhcx/Common/Query/GetSqlStrAction.do", "tempid", "d2c00000-0000-4000-8000-0000000000a5",
                "displaytempid", "d2c00000-0000-4000-8000-0000000000b2", "para", "A0101=检索", "strD00", Db.Id()));
        }

        [Fact]
        public void TemplateDataListShowsTheMembersTheTemplateFinds()
        {
            string branch = Db.Organ("列表支部", null, "631"), a = Db.Person("列表甲", "1", branch), b = Db.Person("列表乙", "1", branch);
            Db.Exec("update A01 set BJXA0111 = 'P2' where A00 = @p0", b);
            try
            {
                string page = Site.Get("/dyzhcx/Common/Query/InfoQueryDataListAction.do?tempid=d2c00000-0000-4000-8000-0000000000a3&displaytempid=d2c00000-0000-4000-8000-0000000000b2");
                Assert.Contains("<td>列表甲</td>", page);
                Assert.DoesNotContain("列表乙", page);
            }
            finally { Db.Drop(a, b, branch); }
        }
    }
}
