using System;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// From their pages: a year added, renamed and deleted on the year edit page, a unit matched with last year's unit,
// and a cell's statement generated from a condition and saved and removed; on rows made here and removed again.
namespace Stat.Tests
{
    public class YearEditingUnitMatchingAndCellStatementsTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        static string[] Year(string type, string name, params string[] more)
        {
            string[] year = { "type", type, "SystemId", "2015", "Name", name, "Description", "编辑测试", "RptStyle", "1", "StartTime", "2032-01-01", "EndTime", "2032-12-31", "OrderId", "9" };
            string[] all = new string[year.Length + more.Length];
            year.CopyTo(all, 0);
            more.CopyTo(all, year.Length);
            return all;
        }

        [Fact]
        public void YearIsAddedRenamedAndDeletedFromTheYearEditPage()
        {
            Assert.Contains("/stat/EditAction.do?Cid=" + Db.Cid, Site.Get("/stat/CatalogTreeAction.do"));
            string name = "编辑年" + Id().Substring(0, 6), cid = null;
            try
            {
                Assert.Contains("id=\"result\">success<", Site.Post("/stat/EditAction.do", Year("add", name)));
                cid = Db.Scalar("select Cid from Stat_RptCatalog where Name = @p0", name).ToString();
                // the new year gets its data tables and a period on the node
                Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from information_schema.tables where table_name = @p0", "stat_rptdata" + cid)));
                Assert.Equal(name, Db.Scalar("select Description from Stat_RptNodePeriods where NodeId = @p0 and Pid in (select Pid from Stat_RptPeriodsCatalog_R where Cid = @p1)", Db.Root, cid));
                // a second year of the same name is refused
                Assert.Contains("该年度名称已经存在", Site.Post("/stat/EditAction.do", Year("add", name)));

                Assert.Contains("id=\"result\">success<", Site.Post("/stat/EditAction.do", Year("edit", name + "改", "Cid", cid)));
                Assert.Equal(name + "改", Db.Scalar("select Name from Stat_RptCatalog where Cid = @p0", cid));
                Assert.Equal(name + "改", Db.Scalar("select Description from Stat_RptNodePeriods where NodeId = @p0 and Pid in (select Pid from Stat_RptPeriodsCatalog_R where Cid = @p1)", Db.Root, cid));

                Assert.Contains("id=\"result\">success<", Site.Post("/stat/EditAction.do", "type", "delete", "SystemId", "2015", "catalogIDs", cid));
                Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptCatalog where Cid = @p0", cid)));
                Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from information_schema.tables where table_name = @p0", "stat_rptdata" + cid)));
            }
            finally
            {
                if (cid == null) cid = Convert.ToString(Db.Scalar("select Cid from Stat_RptCatalog where Name = @p0", name));
                if (cid != "")
                {
                    Db.Exec("delete from Stat_RptNodePeriods where Pid in (select Pid from Stat_RptPeriodsCatalog_R where Cid = @p0)", cid);
                    Db.Exec("delete from Stat_RptPeriodsCatalog_R where Cid = @p0", cid);
                    Db.Exec("delete from Stat_RptCatalog where Cid = @p0", cid);
                    Db.Exec("exec Stat_Delete_RptUserDataTbl_CID @p0", cid);
                }
            }
        }

        [Fact]
        public void UnitIsMatchedWithLastYearsUnitAndTakesItsPlace()
        {
            string tid = Db.Template("对照单位表");
            string unit = Db.Unit("本期对照单位", Db.Top, tid), last = Db.Unit("上期对照单位", Db.Top, tid), lastPid = Id(), lastCid = Id();
            Db.Exec("update Stat_RptUnits set Uorder = 7 where Uid = @p0", last);
            Db.Exec("insert into Stat_RptPeriodsCatalog_R (Pid, Cid, CidDesc) values (@p0, @p1, '上年')", lastPid, lastCid);
            try
            {
                Assert.Contains("/stat/Save.do", Site.Get("/stat/statIndex.do"));
                Assert.Contains("id=\"result\">ok<", Site.Post("/stat/Save.do", "Pid", Db.Pid, "lastPid", lastPid, "Uids", unit, "lastUids", last));
                DataRow row = Db.Query("select Cid, LastCid, LastUid from Stat_RptCompareUnit where Uid = @p0 and LastPid = @p1", unit, lastPid).Rows[0];
                Assert.Equal(new object[] { Guid.Parse(Db.Cid), Guid.Parse(lastCid), Guid.Parse(last) }, row.ItemArray);
                Assert.Equal(7, Convert.ToInt32(Db.Scalar("select Uorder from Stat_RptUnits where Uid = @p0", unit)));
                // a unit given no last-year unit loses its match
                Site.Post("/stat/Save.do", "Pid", Db.Pid, "lastPid", lastPid, "Uids", unit, "lastUids", "");
                Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptCompareUnit where Uid = @p0", unit)));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCompareUnit where Uid = @p0", unit);
                Db.Exec("delete from Stat_RptPeriodsCatalog_R where Pid = @p0", lastPid);
                Db.Drop(tid, unit, last);
            }
        }

        [Fact]
        public void CellStatementGeneratedFromAConditionIsSavedForTheCellAndRemoved()
        {
            string tid = Db.Template("语句表");
            try
            {
                string page = Site.Post("/stat/dealToJSSAction.do", "Ccid", Db.Cid, "Cgid", Db.Gid, "Ctid", tid, "hidevalue", "1:1:1", "desc", "x", "opra", ">0", "zuhe", "");
                Assert.Contains("action=\"/stat/saveSQLContentAction.do\"", page);
                string sql = WebUtility.HtmlDecode(Regex.Match(page, "<pre id=\"result\">(.*?)</pre>", RegexOptions.Singleline).Groups[1].Value);
                Assert.Contains("cmpU.uid=@UID", sql);
                Assert.Contains("id=\"result\">已写入<", Site.Post("/stat/saveSQLContentAction.do", "type", "2", "Tid", tid, "relrid", "1", "Rowid", "2", "Colid", "1", "checkContent1", sql));
                Assert.Equal(sql, Db.Scalar("select sql5 from Stat_RptCellSql where Tid = @p0 and RelRid = 1 and RowId = 2 and ColId = 1", tid));
                // an empty statement removes the cell's one
                Assert.Contains("id=\"result\">已删除<", Site.Post("/stat/saveSQLContentAction.do", "type", "2", "Tid", tid, "relrid", "1", "Rowid", "2", "Colid", "1", "checkContent1", ""));
                Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptCellSql where Tid = @p0", tid)));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCellSql where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }

        [Fact]
        public void TemplateProcedureWithALineCommentIsCreatedWhole()
        {
            string tid = Db.Template("过程注释表");
            try
            {
                Site.Post("/stat/saveSQLContentAction.do", "type", "1", "Tid", tid, "checkContent", "",
                    "checkContent1", "CREATE PROCEDURE [dbo].[Stat_AutoData" + tid + "] @nodeid varchar(36), @uid varchar(36), @startdate datetime, @enddate datetime AS\r\n-- 取一个常数\r\nselect 7 as v");
                Assert.Equal("7", Convert.ToString(Db.Scalar("exec [Stat_AutoData" + tid + "] '', '', '2026-01-01', '2026-12-31'")));
            }
            finally
            {
                Db.Exec("drop procedure [Stat_AutoData" + tid + "]");
                Db.Exec("delete from Stat_RptSQLView where Tid = @p0", tid);
                Db.Exec("delete from Stat_RptCatalogCfg where Tid = @p0", tid);
                Db.Drop(tid);
            }
        }
    }
}
