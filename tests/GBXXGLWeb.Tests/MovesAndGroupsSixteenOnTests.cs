using System;
using System.Net;
using Xunit;

// Cadre web module (061) on the started site: the moves between nodes (group 9) and job groups 16
// to 22. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class MovesAndGroupsSixteenOnTests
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

        [Fact]
        public void Compare_FindsWhereTheRecordDiffersFromItsStandardCopy()
        {
            CookieContainer jar = Site.LogOn();
            string a = Db.Key(), b = Db.Key(), an = Name("比对"), bn = Name("比对");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0118, BJXA0109) values (@p0, @p1, 'U1', '1'), (@p2, @p3, 'U1', '1')", a, an, b, bn);
                Db.Exec("insert into Bap_Compare_A01 (A00, A0101, BJXA0118) values (@p0, @p1, 'U2')", a, an);
                Site.Send("/gbxxgl/GBCompare/Compare.do", "type=Compare&ctype=1&isbz=0&persons=" + a + "," + b, jar);
                string result = Site.Send("/gbxxgl/GBCompare/Compare.do?type=Result", null, jar);
                Assert.Contains(an + "</a></td><td></td><td></td><td>基本信息<br/>所在单位：U2；", result);
                Assert.Contains(bn + "</a></td><td></td><td></td><td>标准库中无此人", result);
                Assert.Contains("成功", Site.Send("/gbxxgl/GBCompare/ComparePersonOption.do", "type=SynPerson&syntype=1&records=&persons=" + a, jar));
                Assert.Equal("U2", Db.Exec("select BJXA0118 from A01 where A00 = @p0", a));
            }
            finally { foreach (string p in new[] { a, b }) foreach (string t in new[] { "A01", "Bap_Compare_A01", "Bap_Compare_Info" }) Db.Exec("delete from " + t + " where A00 = @p0", p); }
        }

        [Fact]
        public void Import_AnAppointmentFormPersonIsAddedToTheNodeOnce()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);   // enters the cadre system, whose log folder the import writes to
            string name = Name("导入");
            string form = "Index=1&rycount=1&A0101=" + Enc(name) + "&fileInfo=" + Enc("^" + name + "^,^女^,^1981.02^~^x^")
                + "&AlertMessage=&NotImport=&logFileName=&ryrzzt=1&rygbsf=2&rygbcs=";
            try
            {
                Assert.Contains(name, Site.Send("/gbxxgl/ImportRMPersonAction.do", form, jar));
                string a00 = Db.Exec("select A00 from A01 where A0101 = @p0 and A0107 = '1981.02' and A0104 = '2'", name).ToString();
                Assert.Equal(Db.Root, Db.Exec("select NodeID from A01_Node_R where A00 = @p0", a00).ToString());
                Assert.Equal("2", Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00));
                Site.Send("/gbxxgl/ImportRMPersonAction.do", form, jar);   // the same person again is not added
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select count(*) from A01 where A0101 = @p0", name)));
            }
            finally
            {
                object a00 = Db.Exec("select A00 from A01 where A0101 = @p0", name);
                if (a00 != null) foreach (string t in new[] { "A01", "A01_Node_R", "A01_JB03_R", "A01_Function", "BAP_OP_LOG" }) Db.Exec("delete from " + t + " where " + (t == "BAP_OP_LOG" ? "OP_PK_VALUE" : "A00") + " = @p0", a00.ToString());
            }
        }

        [Fact]
        public void Bags_ExportMakesABagOfTheCadreSystem()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
            int before = Convert.ToInt32(Db.Exec("select count(*) from MessageSendIndex where SystemID = 1011"));
            string page = Site.Send("/gbxxgl/DataMoveObbevik/ExportAction.do", "operate=1&SystemType=WW", jar);
            Assert.Contains("<p id=\"error\"></p>", page);
            Assert.Matches("id=\"bag\">[0-9]+\\\\[0-9a-f-]{36}\\.rar<", page);
            Assert.Equal(before + 1, Convert.ToInt32(Db.Exec("select count(*) from MessageSendIndex where SystemID = 1011")));
        }

        [Fact]
        public void Bags_TheDataReportShowsWhatItReported()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            Assert.Contains("<p id=\"result\">成功上报人员：" + a00 + "</p>", Site.Send("/gbxxgl/GBDataReportAction.do", "systemid=1011&flaglog=true&stra00s=" + a00 + "&strb00s=&nodetag=1", jar));
            Assert.Matches("<p id=\"result\">数据上报产生消息完成！人员 [0-9]+ 人，单位 [0-9]+ 个</p>", Site.Send("/gbxxgl/GBDataReportAction.do", "systemid=1011&flaglog=true&stra00s=&strb00s=&nodetag=1", jar));
        }

        [Fact]
        public void Documents_AFolderIsMadeOnceUnderAUnit()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
            string b00 = Db.Key(), name = Name("文件夹");
            string form = "OperateType=newfolder&orderDwid=" + b00 + "&ParentFRecID=" + b00 + "&IsFolder=1&DataType=&wenjianjiaName=" + Enc(name);
            try
            {
                Assert.Contains("True", Site.Send("/gbxxgl/FileManagerProcessor.do", form, jar));
                Assert.Equal(b00, Db.Exec("select r.ParentFRecID from DeptAndPersonFile f join DeptAndPersonFile_Relation r on r.FRecID = f.RecordID where f.FID = @p0 and f.FName = @p1 and f.IsFolder = 1", b00, name).ToString());
                Assert.Contains("已经存在", Site.Send("/gbxxgl/FileManagerProcessor.do", form, jar));
            }
            finally
            {
                Db.Exec("delete from DeptAndPersonFile_Relation where ParentFRecID = @p0", b00);
                Db.Exec("delete from DeptAndPersonFile where FID = @p0", b00);
            }
        }

        [Fact]
        public void Pda_APackageOfTheChosenPeopleIsZipped()
        {
            CookieContainer jar = Site.LogOn();
            string gk = "G" + Guid.NewGuid().ToString("N").Substring(0, 8), unit = Db.Key(), a00 = Db.Key(), name = Name("掌上");
            try
            {
                Db.Exec("insert into JB02 (Dmcod, NodeID, DmCpt, DmGrp, DmLevCod, InpFrq) values (@p0, @p1, @p0, 'JB02', @p0, 99)", gk, Db.Root);
                Db.Unit(unit, Name("单位"), null, gk);
                Db.Exec("insert into A01 (A00, A0101, A0104, A0107, BJXA0109) values (@p0, @p1, '1', '1970-05-06', '1')", a00, name);
                Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p1, '1')", a00, Db.Root);
                Db.Exec("insert into A01_Function (A00) values (@p0)", a00);
                Db.Exec("insert into A02_Function (RecordID, A00, A0201B, A02_Order) values (@p0, @p1, @p2, '1')", Db.Key(), a00, unit);
                Assert.Contains("name=\"infoset\" value=\"A06\"", Site.Send("/gbxxgl/OutputPDAMainAction.do", null, jar));
                string pick = Site.Send("/gbxxgl/getPerson4PDAAction.do", "infoset=A06,&nodeType=&templateType=&unitId=" + unit + ",&gkId=" + gk + ",", jar);
                Assert.Contains("name=\"personid\" value=\"" + a00 + ":" + unit + ",\"", pick);
                Assert.Contains("name=\"gkid\" value=\"'" + gk + "'\"", pick);
                Assert.Contains("id=\"downpath\">/modules/gbxxgl/doc/pda.zip<", Site.Send("/gbxxgl/PDAFileDownloadAction.do", "infoset=A06,&nodeType=&templateType=&gkid="
                    + Enc("'" + gk + "'") + "&unitid=" + unit + ",&unitvid=&jgvalue=a01.A0111B&jgjoinvalue=&personid=" + a00 + ":" + unit + ",", jar));
            }
            finally
            {
                Db.DropUnit(unit);
                Db.Exec("delete from JB02 where Dmcod = @p0", gk);
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A02_Function" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }

        [Fact]
        public void Units_AChildUnitIsAddedRenamedAndOnlyALeafIsDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string parent = Db.Key(), name = Name("机构");
            string child = null;
            try
            {
                Db.Exec("insert into B01 (B00, B0101, B0104, BJXB0116) values (@p0, @p1, @p1, '-9' + right(@p0, 2))", parent, Name("上级"));
                child = Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=add&B0144B=" + parent + "&B0101=" + Enc(name) + "&B0104=x&B0131=&BJXB0115=0", jar);
                child = System.Text.RegularExpressions.Regex.Match(child, "id=\"result\">([0-9a-f-]{36})<").Groups[1].Value;
                Assert.Equal(name, Db.Exec("select DmCpt from ZB02 where DmCod = @p0", child));
                Assert.Equal(Db.Exec("select BJXB0116 from B01 where B00 = @p0", parent) + "-001", Db.Exec("select BJXB0116 from B01 where B00 = @p0", child));
                Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=update&B00=" + child + "&B0101=" + Enc(name + "改") + "&B0104=x&B0144B=" + parent + "&B0131=", jar);
                Assert.Equal(name + "改", Db.Exec("select B0101 from B01 where B00 = @p0", child));
                Assert.Contains("有下级单位", Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=delete&B00=" + parent, jar));
                Assert.Contains("success", Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=delete&B00=" + child, jar));
                Assert.Null(Db.Exec("select B00 from B01 where B00 = @p0", child));
            }
            finally
            {
                foreach (string b in new[] { parent, child }) if (!string.IsNullOrEmpty(b)) { Db.Exec("delete from B01 where B00 = @p0", b); Db.Exec("delete from ZB02 where DmCod = @p0", b); }
            }
        }

        [Fact]
        public void Identity_CategoryAndIdentitiesOfAPersonAreReplaced()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, Name("身份"));
                Db.Exec("insert into A01_JB03_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, '3', @p2)", Db.Key(), a00, Db.Root);
                Assert.Contains("县处级干部", Site.Send("/gbxxgl/ShowClassAction.do?PersonID=" + a00, null, jar));
                Site.Send("/gbxxgl/UpDateOfIdentityAction.do", "PersonID=" + a00 + "&ClassId=2&Identity=1,2", jar);
                Assert.Equal("2", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a00));
                Assert.Equal("1,2", Db.Exec("select BJXA0110 from A01 where A00 = @p0", a00));
                Assert.Equal(0, Convert.ToInt32(Db.Exec("select count(*) from A01_JB03_R where A00 = @p0 and Dmcod = '3'", a00)));
                Assert.Equal(2, Convert.ToInt32(Db.Exec("select count(*) from A01_JB03_R where A00 = @p0", a00)));
            }
            finally { foreach (string t in new[] { "A01", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }
    }
}
