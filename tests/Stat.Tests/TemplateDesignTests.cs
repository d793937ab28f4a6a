using System;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Designing a template from its pages: the template and its cover position, checks, compute formulas and
// computed cells, cell and area indicators, a cell's own SQL, data comparisons, postils, check points and
// review points, matching with last year's template and the generated cell SQL; on rows made here and removed again.
namespace Stat.Tests
{
    public class TemplateDesignTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        [Fact]
        public void TemplateAddedAndEditedThroughItsFormsStaysInItsGroup()
        {
            string form = Site.Get("/stat/AddStat_RptTemplatesAction.do?gid=" + Db.Gid);
            Assert.DoesNotContain("name=\"Gid\"", form);
            Assert.Equal("redirect:/stat/ListStat_RptTemplatesAction.do?gid=" + Db.Gid,
                Site.Post("/stat/AddStat_RptTemplatesAction.do", "actionAdd", "1", "gid", Db.Gid, "Name", "组内表样", "Cmpodr", "8"));
            string tid = Db.Scalar("select Tid from Stat_RptTemplates where Name = '组内表样'").ToString();
            try
            {
                Assert.Contains("name=\"gid\" value=\"" + Db.Gid + "\"", Site.Get("/stat/UpdateStat_RptTemplatesAction.do?bap_sys_id=" + tid));
                Site.Post("/stat/UpdateStat_RptTemplatesAction.do", "actionUpdate", "1", "bap_sys_id", tid, "gid", Db.Gid, "Tid", tid, "Name", "组内表样改", "Cmpodr", "8");
                Assert.Equal(new object[] { Db.Gid, "组内表样改" }, Db.Query("select cast(Gid as char), Name from Stat_RptTemplates where Tid = @p0", tid).Rows[0].ItemArray);
            }
            finally { Db.Drop(tid); }
        }

        [Fact]
        public void CoverPositionAddedThroughItsFormIsShownInTheCover()
        {
            Assert.Contains("name=\"PosRow\"", Site.Get("/stat/AddStat_RptCoverPosAction.do"));
            string cid = Id();
            Db.Exec("insert into Stat_RptCatalog (Cid, SystemId, Name, OrderId) values (@p0, 2015, '封面年度', 9)", cid);
            try
            {
                Site.Post("/stat/AddStat_RptCoverPosAction.do", "actionAdd", "1", "Cid", cid, "Dsc", "年度", "TblName", "Stat_RptCatalog", "FldName", "Name", "PosSheet", "0", "PosRow", "5", "PosCol", "3");
                Assert.Contains("<td>0</td><td>5</td><td>3</td><td>Stat_RptCatalog表Name字段</td><td>封面年度</td>", Site.Get("/stat/dlgCoverAction.do?cid=" + cid + "&gid=" + Db.Gid + "&uid="));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCoverPos where Cid = @p0", cid);
                Db.Exec("delete from Stat_RptCatalog where Cid = @p0", cid);
            }
        }

        [Fact]
        public void ChecksSavedFromTheirPageAreShownThereAndAFormulaWithoutComparisonIsRefused()
        {
            string tid = Db.Template("审核页表");
            try
            {
                Assert.Contains("action=\"/stat/SaveCheckInfoAction.do\"", Site.Get("/stat/DefineCheckAction.do?curTid=" + tid));
                Assert.Contains("没有比较符", Site.Post("/stat/VerifyCheckAction.do", "Check", "1+2#", "TextPageNum", "2"));
                // the result page says what was stored; an empty form stores none and the old ones are gone
                Assert.Contains("已保存本表的审核公式：1>=2#2=3#", Site.Post("/stat/SaveCheckInfoAction.do", "curTid", tid, "Check", "1>=2#2=3#", "CheckDsc", "甲#乙#", "CheckType", "0#3#", "TextPageNum", "3"));
                string page = Site.Get("/stat/DefineCheckAction.do?curTid=" + tid);
                Assert.Contains("<td>2</td><td>4</td><td>2=3</td><td>乙</td>", page);
                Assert.Contains("value=\"0#3#\"", page);
                Assert.DoesNotContain("System.Data.DataRow", page);
                string empty = Site.Post("/stat/SaveCheckInfoAction.do", "curTid", tid, "Check", "", "CheckDsc", "", "CheckType", "", "TextPageNum", "1");
                Assert.Contains("没有存入审核公式", empty);
                Assert.DoesNotContain("已保存", empty);
                Assert.Null(Db.Scalar("select CheckCdt from Stat_RptCheckCdt where Tid = @p0", tid));
            }
            finally { Db.Drop(tid); }
        }

        [Fact]
        public void ComputeFormulaSavedFromItsPageIsShownThereAndABadOneIsRefused()
        {
            string tid = Db.Template("计算页表");
            try
            {
                Assert.Contains("action=\"/stat/SaveComptAction.do\"", Site.Get("/stat/DefineComptAction.do?curTid=" + tid));
                // the save leads back to the page, which reads the stored formulas
                Assert.Equal("redirect:/stat/DefineComptAction.do?curTid=" + tid, Site.Post("/stat/SaveComptAction.do", "curTid", tid, "UserContent", "[2,2]=[1,1]+[1,2]\r\n[2,1]=[1,1]-[1,2]"));
                string page = Site.Get("/stat/DefineComptAction.do?curTid=" + tid);
                Assert.Contains(">[2,2]=[1,1]+[1,2]&#10;[2,1]=[1,1]-[1,2]</textarea>", page);
                // the check form sends the formulas as the check reads them, which passes two good ones
                Assert.Equal("", Site.Post("/stat/CheckComptAction.do", "CheckCompt", WebUtility.HtmlDecode(Regex.Match(page, "name=\"CheckCompt\"[^>]* value=\"([^\"]*)\"").Groups[1].Value)));
                Assert.Contains("没有比较符", Site.Post("/stat/CheckComptAction.do", "CheckCompt", "[1,1]+[1,2]"));
                // computed cells are marked by area, row and column, a repeated formula once
                Site.Post("/stat/SetColorAction.do", "Tid", tid, "Compt", "[2,1]=[1,1]+[1,2]\r\n[2,2]=[1,2]-[2,1]\r\n[2,1]=[1,1]+[1,2]");
                DataTable rows = Db.Query("select RelRid, RowId, ColId, ComputeStr from Stat_RptComputeRCDfn where Tid = @p0 order by ColId", tid);
                Assert.Equal(2, rows.Rows.Count);
                Assert.Equal(new object[] { 1, 2, 1, "[1,1,1]+[1,1,2]" }, rows.Rows[0].ItemArray);
                Assert.Equal(new object[] { 1, 2, 2, "[1,1,2]-[1,2,1]" }, rows.Rows[1].ItemArray);
            }
            finally
            {
                Db.Exec("delete from Stat_RptComputeRCDfn where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void CellIndicatorPageCarriesTheSaveFormForItsAreaAndRefusesACellOutsideAreas()
        {
            string tid = Db.Template("指标页表");
            try
            {
                string keys = "/stat/CellReferAction.do?Tid=" + tid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&sheet=0";
                string page = Site.Get(keys + "&row=4&col=3");
                Assert.Contains("action=\"/stat/SaveCellReferAction.do\"", page);
                Assert.Contains("name=\"rid\" value=\"1\"", page);
                Assert.DoesNotContain("System.Data.DataRow", page);
                Assert.Contains("<h1>出错</h1>", Site.Get(keys + "&row=9&col=9"));
            }
            finally { Db.Drop(tid); }
        }

        [Fact]
        public void CellsOwnSqlIsSavedFromTheIndicatorPage()
        {
            string tid = Db.Template("取数语句表");
            try
            {
                Assert.Contains("action=\"/stat/SaveSjyyAction.do\"", Site.Get("/stat/CellReferAction.do?Tid=" + tid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&sheet=0&row=3&col=2"));
                Assert.Contains("success", Site.Post("/stat/SaveSjyyAction.do", "Tid", tid, "relrid", "1", "rowid", "1", "colid", "2", "sql", "select count(*) from A01", "desc", "人数"));
                Assert.Equal(new object[] { "select count(*) from A01", 10 }, Db.Query("select JoinStr, SqlTyp from Stat_RptRCDfn where Tid = @p0 and RowId = 1 and ColId = 2", tid).Rows[0].ItemArray);
            }
            finally
            {
                Db.Exec("delete from Stat_RptRCDfn where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void AreaIndicatorIsSavedFromItsPageAndAReferenceOfAnotherSizeIsRefused()
        {
            string tid = Db.Template("区域指标表");
            try
            {
                string keys = "Tid=" + tid + "&cid=" + Db.Cid + "&gid=" + Db.Gid;
                Assert.Contains("action=\"/stat/SaveRangeReferAction.do\"", Site.Get("/stat/RangeReferAction.do?" + keys + "&sheet=0&row=3&col=2"));
                string same = Db.Cid + "," + Db.Gid + "," + Db.Tid + ",1";
                Assert.Equal("保存成功", Site.Post("/stat/SaveRangeReferAction.do", "tid", tid, "cid", Db.Cid, "gid", Db.Gid, "rid", "1", "content", "[1,1]*3", "Info", same));
                Assert.Contains("value=\"" + same + "\"", Site.Get("/stat/RangeReferAction.do?" + keys + "&sheet=0&row=3&col=2"));
                Db.Exec("insert into Stat_RptAreaDfn (Tid, RelRid, ShId, AbsRow, AbsCol, RowNum, ColNum, OrderId) values (@p0, 2, 0, 10, 2, 3, 1, 2)", tid);
                Assert.Contains("大小与原来区域大小不符", Site.Post("/stat/SaveRangeReferAction.do", "tid", tid, "cid", Db.Cid, "gid", Db.Gid, "rid", "1", "content", "[1,1]", "Info", Db.Cid + "," + Db.Gid + "," + tid + ",2"));
            }
            finally { Db.Drop(tid); }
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
        public void PostilsOfATemplateAreListedAndOneIsDeletedFromTheList()
        {
            string tid = Db.Template("批注列表表"), file = Id();
            Db.Exec("insert into Stat_RptCellPostil (Tid, RelRid, RowId, ColId, StyleFile) values (@p0, 1, 2, 1, @p1)", tid, file);
            Db.Exec("insert into Stat_RptPostil_Files (FileId, FileName, FileCellData) values (@p0, @p0, @p1)", file, new byte[] { 1 });
            try
            {
                string page = Site.Get("/stat/ShowAllPostilAction.do?curTid=" + tid);
                Assert.Contains("<td>单元格报表说明</td><td>1</td><td>2</td><td>1</td>", page);
                Assert.Contains("/stat/DeletePostilTemplateAction.do?bap_sys_id=" + file, page);
                Site.Get("/stat/DeletePostilTemplateAction.do?bap_sys_id=" + file + "&curTid=" + tid);
                Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from Stat_RptPostil_Files where FileId = @p0", file)));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCellPostil where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void PostilDefinitionIsSavedFromItsPageOnceForACellOfAnArea()
        {
            string tid = Db.Template("批注定义表");
            try
            {
                Assert.Contains("action=\"/stat/SavePostilAction.do\"", Site.Get("/stat/DefinePostilAction.do?curTid=" + tid + "&sheet=0"));
                // the second save of the same cell and a cell outside every area add nothing
                foreach (string cell in new[] { "4,3", "4,3", "9,9" })
                    Site.Upload("/stat/SavePostilAction.do", "file", "说明.cll", new byte[] { 7 }, "tid", tid, "type", "3", "sheet", "0", "row", cell.Split(',')[0], "col", cell.Split(',')[1]);
                DataTable rows = Db.Query("select RelRid, RowId, ColId, (select count(*) from Stat_RptPostil_Files f where f.FileId = p.StyleFile) from Stat_RptCellPostil p where Tid = @p0", tid);
                Assert.Equal(1, rows.Rows.Count);
                Assert.Equal(new object[] { 1, 1, 1, 1L }, new[] { rows.Rows[0][0], rows.Rows[0][1], rows.Rows[0][2], Convert.ToInt64(rows.Rows[0][3]) });
            }
            finally
            {
                Db.Exec("delete from Stat_RptPostil_Files where FileId in (select StyleFile from Stat_RptCellPostil where Tid = @p0)", tid);
                Db.Exec("delete from Stat_RptCellPostil where Tid = @p0", tid);
                Db.Drop(tid);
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
        public void TemplateIsMatchedCellByCellWithLastYearsFromTheTemplatesPage()
        {
            string tid = Db.Template("对照表");
            try
            {
                Assert.Contains("action=\"/stat/SetCompareCellAction.do\"", Site.Get("/stat/TemplatesTreeAction.do?gid=" + Db.Gid + "&cid=" + Db.Cid));
                Assert.Contains("完成匹配区域(1)部分(4)个单元格", Site.Post("/stat/SetCompareCellAction.do", "type", "Template", "tid", tid, "lastTid", Db.Tid));
                Assert.Equal(4, Convert.ToInt32(Db.Scalar("select count(*) from Stat_RptCompareTempCell where Tid = @p0", tid)));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCompareTempCell where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void GeneratedCellSqlKeepsConditionsWithQuotesAsWritten()
        {
            string tid = Db.Template("引号表");
            try
            {
                Db.Exec("insert into Stat_RptRCDfn (Tid, RelRid, RowId, ColId, CdtStr, SqlTyp) values (@p0, 1, 0, 1, @p1, 1)", tid, "A01.A0101='O''Neil'");
                Assert.Contains("生成完毕", Site.Get("/stat/GenSpAction.do?Cid=" + Db.Cid + "&Tid=" + tid));
                Assert.Equal("A01.A0101='O''Neil'", Db.Scalar("select SQL3 from Stat_RptCellSql where Tid = @p0 and RowId = 1 and ColId = 1", tid));
                Assert.Contains("a01.A0101='O''Neil'", Db.Scalar("select SqlView from Stat_RptTemplates where Tid = @p0", tid).ToString());
            }
            finally
            {
                foreach (string t in new[] { "Stat_RptCellSql", "Stat_RptRCDfn" })
                    Db.Exec("delete from " + t + " where Tid = @p0", tid);
                Db.Drop(tid);
                Db.Exec("drop procedure [Stat_AutoData" + tid + "]");
            }
        }

        [Fact]
        public void ComputedCellsOfARowRangeWithASubtractedRowAreStoredExpanded()
        {
            string tid = Db.Template("区间计算表");
            try
            {
                Site.Post("/stat/SetColorAction.do", "Tid", tid, "Compt", "[2,2]=[1...2-1,1]");
                Assert.Equal("[1,1,1]+[1,2,1]-[1,1,1]", Db.Scalar("select ComputeStr from Stat_RptComputeRCDfn where Tid = @p0", tid));
            }
            finally
            {
                Db.Exec("delete from Stat_RptComputeRCDfn where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void CoverTitleEditedOnItsPageIsSaved()
        {
            string gid = Id();
            Db.Exec("insert into Stat_RptCoverDfn (Cid, Gid, Title1, Title2) values (@p0, @p1, '旧标题', '')", Db.Cid, gid);
            try
            {
                Site.Post("/stat/CoverPosAction.do", "cid", Db.Cid, "gid", gid, "tit1", "新标题", "tit2", "副");
                Assert.Equal("新标题", Db.Scalar("select Title1 from Stat_RptCoverDfn where Gid = @p0", gid));
            }
            finally { Db.Exec("delete from Stat_RptCoverDfn where Gid = @p0", gid); }
        }
    }
}
