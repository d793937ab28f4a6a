using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Issue 24 item 4: the last stat jobs no page reached, run through the forms of the pages that list their records.
namespace Stat.Tests
{
    public class StatReachedMoreTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        [Fact]
        public void UnitsOrganisationsAreSavedFromTheUnitPageAndReplaceTheOldOnes()
        {
            string tid = Db.Template("组织范围表"), uid = Db.Unit("组织范围单位", Db.Top, tid), a = Id(), b = Id();
            try
            {
                Assert.Contains("组织范围", Site.Get("/stat/ListStat_RptUnitsAction.do"));
                Assert.Contains("name=\"uid\" value=\"" + uid + "\"", Site.Get("/stat/ManageUnitTreeAction.do?uid=" + uid));
                Site.Post("/stat/SaveRelAction.do", "uid", uid, "parentid", "", "str", a, "str", b);
                Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptUnitRel where Uid = @p0", uid)));
                string page = Site.Post("/stat/SaveRelAction.do", "uid", uid, "parentid", "", "str", b);
                Assert.Equal(b, Db.Scalar("select RelB00 from Stat_RptUnitRel where Uid = @p0", uid).ToString());
                Assert.Contains("value=\"" + b + "\" checked", page);
            }
            finally
            {
                Db.Exec("delete from Stat_RptUnitRel where Uid = @p0", uid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void CheckPointsAreAddedAndDescribedFromTheTemplatesCheckPage()
        {
            string tid = Db.Template("检查点表");
            try
            {
                Assert.Contains("action=\"/stat/SaveLjjhAction.do\"", Site.Get("/stat/createPostilLjjhAction.do?Tid=" + tid));
                Assert.Contains("结果：success", Site.Post("/stat/SaveLjjhAction.do", "Tid", tid, "QTid", "1", "Type", "sql", "sql", "select 1"));
                Site.Post("/stat/SaveLjjhAction.do", "Tid", tid, "QTid", "2", "Type", "sql", "sql", "select 2");
                Site.Post("/stat/SaveLjjhAction.do", "Tid", tid, "QTid", "1", "Type", "desc", "description", "人数核对");
                Assert.Contains("<tr><td>1</td><td>人数核对</td><td><pre>select 1</pre>", Site.Get("/stat/createPostilLjjhAction.do?Tid=" + tid));
                Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptCheckPoint where Tid = @p0", tid)));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCheckPoint where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void ReviewPointCellsAreSavedFromItsPageAndFilledForAUnit()
        {
            Site.Post("/stat/keyReviewPointsSaveAction.do", "optype", "add", "Cid", Db.Cid, "Name", "要点甲", "IsMany", "0");
            string rid = Db.Scalar("select RecordId from Stat_RptKeyReviewPoints where Name = '要点甲'").ToString();
            try
            {
                string page = Site.Get("/stat/keyReviewPointsSaveAction.do?Cid=" + Db.Cid);
                Assert.Contains("action=\"/stat/ReviewPointsSrcSaveAction.do\"><input type=\"hidden\" name=\"RecordID\" value=\"" + rid, page);
                Assert.Contains("action=\"/stat/GetCellData.do\"><input type=\"hidden\" name=\"RecordID\" value=\"" + rid, page);
                Assert.Contains("未生成", Site.Post("/stat/dealToReviewPointsSQLAction.do", "RecordID", rid, "Ccid", "", "Ctid", "", "hidevalue", "", "opra", "", "zuhe", ""));
                string sql = Regex.Match(Site.Post("/stat/dealToReviewPointsSQLAction.do", "RecordID", rid, "Ccid", Db.Cid, "Ctid", Db.Tid, "hidevalue", "1:1:1", "opra", "", "zuhe", ""), "<textarea name=\"SQL\"[^>]*>([^<]*)<").Groups[1].Value;
                Assert.Contains("d.uid=@UID", sql);
                Site.Post("/stat/ReviewPointsSrcSaveAction.do", "RecordID", rid, "RowID", "1", "ColID", "1", "SQL", "", "IsUname", "1");
                Assert.Contains("结果：success", Site.Post("/stat/ReviewPointsSrcSaveAction.do", "RecordID", rid, "RowID", "1", "ColID", "2", "SQL", "select 7 from Stat_RptUnits where Uid = @UID", "IsUname", "0"));
                Assert.Contains("(1,1,本级单位)|(1,2,7)", Site.Post("/stat/GetCellData.do", "RecordID", rid, "Cid", Db.Cid, "Uid", Db.Top));
            }
            finally
            {
                Db.Exec("delete from Stat_RptKeyReviewPointsRCDfn where RecordId = @p0", rid);
                Db.Exec("delete from Stat_RptKeyReviewPoints where RecordId = @p0", rid);
            }
        }

        [Fact]
        public void DataComparisonsAreSavedFromTheCellPageAndAnotherNodesOneIsNotChanged()
        {
            string tid = Db.Template("比对表");
            try
            {
                Assert.Contains("action=\"/stat/saveSjbdAction.do\"", Site.Get("/stat/CellReferAction.do?Tid=" + tid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&sheet=0&row=3&col=2"));
                Site.Post("/stat/saveSjbdAction.do", "optype", "dingzhi", "tid", tid, "relrid", "1", "rowid", "1", "colid", "1", "BDName", "语句比对", "sql", "select 1");
                Site.Post("/stat/saveSjbdAction.do", "optype", "dingzhi", "tid", tid, "relrid", "1", "rowid", "1", "colid", "2", "BDName", "单元格比对",
                    "cid", Db.Cid, "gid", Db.Gid, "Ccid", Db.Cid, "Cgid", Db.Gid, "Ctid", tid, "hidevalue", "1:2:2");
                Assert.Contains("区域1行1列2 和", Db.Scalar("select SqlDesc from Stat_RptCellCmpSQL where Tid = @p0 and CmpName = '单元格比对'", tid).ToString());
                string id = Db.Scalar("select ID from Stat_RptCellCmpSQL where Tid = @p0 and CmpName = '语句比对'", tid).ToString();
                Assert.Contains("无修改权限", Site.Post("/stat/saveSjbdAction.do", "ID", id, "tid", tid, "relrid", "1", "rowid", "1", "colid", "1", "BDName", "改", "sql", "select 2"));
                Site.Post("/stat/saveSjbdAction.do", "optype", "dingzhi", "ID", id, "isdelete", "1");
                Assert.Equal("单元格比对", Db.Scalar("select CmpName from Stat_RptCellCmpSQL where Tid = @p0", tid));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCellCmpSQL where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void FeedbackOnCellsIsGivenAndConfirmedFromTheReportPage()
        {
            string tid = Db.Template("反馈表"), uid = Db.Unit("反馈单位", Db.Top, tid), fb = "[Stat_RptFeedbackInfo" + Db.Cid + "]";
            string keys = "/stat/ShowPageAction.do?UID=" + uid + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid;
            try
            {
                Assert.Contains("action=\"/stat/FeedSave.do\"", Site.Get(keys));
                Site.Post("/stat/FeedSave.do", "vUid", uid, "vCid", Db.Cid, "vTid", tid, "RelRid", "1", "RowId", "1", "ColId", "1", "val", "5", "valData", "偏大");
                Assert.Contains("反馈已保存", Site.Post("/stat/FeedSave.do", "vUid", uid, "vCid", Db.Cid, "vTid", tid, "RelRid", "1", "RowId", "2", "ColId", "1", "val", "", "valData", "请核实"));
                Assert.Contains("没有可撤回的反馈", Site.Post("/stat/FeedSave.do", "vUid", uid, "vCid", Db.Cid, "vTid", tid, "RelRid", "1", "RowId", "2", "ColId", "2", "val", "", "valData", ""));
                Assert.Contains("value=\"" + uid + "," + tid + ",1,2,1§\"", Site.Get(keys));
                Site.Post("/stat/FeedBackConfirm.do", "CID", Db.Cid, "count", "1", "shenhe", "1", "feedbackarr", uid + "," + tid + ",1,1,1§", "feedbackarr", uid + "," + tid + ",1,2,1§");
                Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from " + fb + " where Uid = @p0 and ValCmd = '1'", uid)));
                Assert.Contains("反馈表第2行第1列有以下审核信息", Db.Scalar("select ErrDsc from Stat_RptUnits where Uid = @p0", uid).ToString());
            }
            finally
            {
                Db.Exec("delete from " + fb + " where Uid = @p0", uid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void LowerUnitsAreCheckedFromTheUpperUnitsReportPage()
        {
            string tid = Db.Template("反向校核表"), uid = Db.Unit("反向单位", Db.Top, tid);
            try
            {
                Db.Exec("insert into Stat_RptCheckCdt (Tid, CheckScope, CheckType, CheckCdt, CheckDsc) values (@p0, '1', '1', '1>=2', '上行不小于下行')", tid);
                Db.Exec("insert into [Stat_RptData" + Db.Cid + "] (Uid, Tid, RelRid, RowId, ColId, Val, V_Type) values (@p0, @p1, 1, 1, 1, 1, 0), (@p0, @p1, 1, 2, 1, 5, 0)", uid, tid);
                Assert.Contains("action=\"/stat/ReverseAction.do\"", Site.Get("/stat/ShowPageAction.do?UID=" + Db.Top + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid));
                string page = Site.Post("/stat/ReverseAction.do", "paraList", Db.Top + "," + Db.Cid + "," + Db.Gid + "," + tid + ",1");
                Assert.Contains("<td>" + uid + "</td><td>1</td><td>1</td><td>上行不小于下行</td><td>第1行第1列的值1 小于 第2行第1列的值5</td>", page);
                Assert.Contains("下级单位未发现错误", Site.Post("/stat/ReverseAction.do", "paraList", Db.Top + "," + Db.Cid + "," + Db.Gid + "," + tid + ",2"));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void ReportsAndDescriptionsOfSeveralUnitsAreListedForPrinting()
        {
            string tid = Db.Template("打印表"), uid = Db.Unit("打印单位", Db.Top, tid);
            try
            {
                Assert.Contains("action=\"/stat/PrintMany.do\"", Site.Get("/stat/RptTreeAction.do?type=G&uid=" + uid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&level=2"));
                string page = Site.Post("/stat/PrintMany.do", "Uids", Db.Top + "|" + uid, "Tids", Db.Tid + "|" + tid);
                Assert.Contains("<td>" + uid + "</td><td>" + Db.Cid + "</td><td>" + tid + "</td>", page);
                Assert.Contains("<td>" + Db.Top + "</td><td>" + Db.Cid + "</td><td>" + Db.Tid + "</td>", page);
                Assert.Contains("没有所选的报表", Site.Post("/stat/PrintMany.do", "Uids", uid, "Tids", Db.Tid));

                Db.Exec("insert into Stat_RptTemplatesExpDfn (Tid, OrderId, Name, StyleFile, StartRow, TotalRowId, TotalColId, CountCol, Flag) values (@p0, 1, '说明甲', 'a.cll', 2, 0, 0, 3, 0), (@p0, 2, '说明乙', 'b.cll', 2, 0, 0, 3, 0)", tid);
                Assert.Contains("action=\"/stat/PrintPostil.do\"", Site.Get("/stat/ExportPositil.do?Cid=" + Db.Cid + "&Tid=" + tid + "&Uid=" + uid));
                Assert.Contains("<td>说明乙</td><td>b.cll</td>", Site.Post("/stat/PrintPostil.do", "Uids", uid, "Fileids", "a.cll|b.cll"));

                Assert.Contains("UnitPrintOut.do?", Site.Get("/stat/ShowPageAction.do?UID=" + uid + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid));
                Db.Exec("insert into Stat_RptData_Files (Uid, Tid, FileCellData) values (@p0, @p1, 'CELL')", uid, tid);
                string file = Regex.Match(Site.Get("/stat/UnitPrintOut.do?uid=" + uid + "&cid=" + Db.Cid + "&gid=&tid=" + tid), "href=\"(/modules/stat/file/[^\"]+)\"").Groups[1].Value;
                using (WebClient web = new WebClient()) Assert.Equal("CELL", web.DownloadString(Site.Url + file));
            }
            finally
            {
                Db.Exec("delete from Stat_RptTemplatesExpDfn where Tid = @p0", tid);
                Db.Exec("delete from Stat_RptData_Files where Tid = @p0", tid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void LowerNodesPackageIsReceivedThroughTheMultiplePackageForm()
        {
            string tid = Db.Template("多包表");
            string[] lower = Db.LowerNode("多包节点", tid);
            try
            {
                Assert.Contains("action=\"/stat/AcceptDataMultiAction.do\"", Site.Get("/stat/AcceptDataAction.do"));
                CookieContainer jar = Site.LogOn(lower[1]);
                Site.PostXml("/stat/SaveAction.do?uid=" + lower[3] + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid,
                    "<Workbook><Styles/><Worksheet><Table><Row Index=\"3\"><Cell Index=\"2\"><Data>6</Data></Cell></Row></Table></Worksheet></Workbook>");
                string path = Regex.Match(Site.Get("/stat/DownloadSDAction.do?uid=" + lower[3] + "&cid=" + Db.Cid, jar), "(/modules/stat/doc/[^<]+?\\.zip)").Groups[1].Value;
                byte[] zip;
                using (WebClient web = new WebClient()) zip = web.DownloadData(Site.Url + Uri.EscapeUriString(path));
                Db.Exec("delete from [Stat_RptData" + Db.Cid + "] where Uid = @p0", lower[3]);

                Assert.Contains("请选择后缀名为zip的文件", Site.Upload("/stat/AcceptDataMultiAction.do", "file", "多包.txt", zip, "Cid", Db.Cid, "Index", "0", "Total", "1"));
                Assert.Contains("数据接收成功", Site.Upload("/stat/AcceptDataMultiAction.do", "file", "多包" + lower[3].Substring(0, 8) + ".zip", zip, "Cid", Db.Cid, "Index", "0", "Total", "1"));
                Assert.Equal("1,1=6/0", Db.Cells(lower[3], tid));
                Assert.Equal(Db.Top, Db.Scalar("select cast(DmParentCod as char) from Stat_RptUnits_Hiber where DmCod = @p0 and DmParentLev = 1", lower[3]));
            }
            finally
            {
                Db.Exec("delete from [Stat_RptCheckState" + Db.Cid + "] where Uid = @p0", lower[3]);
                Db.Drop(tid, lower[3]);
                Db.DropNode(lower);
            }
        }

        [Fact]
        public void UnitInformationCheckIsReachedFromTheMainPage()
        {
            Assert.Contains("/stat/ToEditUnitInfoAction.do?type=gb", Site.Get("/stat/statIndex.do"));
            Assert.Contains("name=\"utype\" value=\"2\"", Site.Get("/stat/ToEditUnitInfoAction.do?type=gb&utype=2"));
        }
    }
}
