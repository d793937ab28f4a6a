using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using SolraDex.GBXXGL;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Data.DataImportTool;
using Xunit;

// 060 SolraDex.GBXXGL.Data against the started database: DataSource's two routes, one DAO
// round-trip per mapped entity family, the order and tree rules, the form import, the message bag. Rows get fresh
// keys and are removed again.
public class DataSourceTests
{
    public DataSourceTests() { Host.Init(); }

    [Fact]
    public void PlainSqlGoesStraightToMariaDb()
    {
        string code = Keys.Code();
        DataSource.ExecuteNonQuery("insert into JB004(Dmcod,DmCpt,InpFrq) values('" + code + "','route',3)");
        try
        {
            Assert.Equal(3, Convert.ToInt32(DataSource.ExecuteScalar("select InpFrq from JB004 where Dmcod='" + code + "'")));
            Assert.Equal("route", DataSource.ExecuteQuery("select DmCpt from JB004 where Dmcod='" + code + "'").Rows[0][0]);
        }
        finally { DataSource.ExecuteNonQuery("delete from JB004 where Dmcod='" + code + "'"); }
    }

    [Fact]
    public void DatasetTakesTSqlThroughSqlClient()
    {
        DataSet ds = DataSource.ExecuteDataset("select top 1 isnull(null, 'x') as v");
        Assert.Equal("x", ds.Tables[0].Rows[0]["v"]);
    }

    [Fact]
    public void FailedQueryReportsItsSql()
    {
        var e = Assert.Throws<ApplicationException>(() => DataSource.ExecuteQuery("select * from g060_missing"));
        Assert.Contains("g060_missing", e.Message);
    }
}

public class DaoTests
{
    public DaoTests() { Host.Init(); }

    [Fact]
    public void EveryMappingReadsItsTable()
    {
        var factory = DataSource.GetSessionFactory();
        var names = factory.GetAllClassMetadata().Keys.ToList();
        Assert.Equal(25, names.Count);
        using (var s = factory.OpenSession())
            foreach (string name in names)
                s.CreateQuery("from " + name).SetMaxResults(1).List();
    }

    [Fact]
    public void CodeTableRoundTrip()
    {
        var dao = new JB02DAO();
        string code = Keys.Code(), node = Guid.NewGuid().ToString();
        dao.Save(new JB02 { Dmcod = code, NodeID = new Guid(node), DmCpt = "caption " + code, InpFrq = 2, IsCanUse = true });
        try
        {
            JB02 back = dao.GetById(code, node);
            Assert.Equal(2, back.InpFrq);
            Assert.True(back.IsCanUse);
            Assert.True(dao.IsExist("caption " + code, node));
            Assert.False(dao.IsExist("caption " + code, code, node));
        }
        finally { dao.DeleteArray(code); }
        Assert.Null(dao.GetById(code));
    }

    [Fact]
    public void PositionalParametersFindAndExclude()
    {
        var dao = new JB004DAO();
        string code = Keys.Code();
        dao.Save(new JB004 { Dmcod = code, DmCpt = "batch " + code });
        try
        {
            Assert.Equal("batch " + code, dao.GetById(code).DmCpt);
            Assert.True(dao.IsExist("batch " + code));
            Assert.False(dao.IsExist("batch " + code, code));
        }
        finally { dao.Delete(code); }
        Assert.False(dao.IsExistDmcod(code));
    }

    [Fact]
    public void LinkGetsGeneratedKey()
    {
        var dao = new BJ015_ZB910DAO();
        string cls = Keys.Code();
        Guid node = Guid.NewGuid();
        var link = dao.Save(new BJ015_ZB910 { BJ015Dmcod = cls, Zb910Dmcod = "z1", Zb910NodeID = node });
        Assert.NotEqual(Guid.Empty, link.REL_ID);
        Assert.Single(dao.GetByClassID(cls));
        dao.Delete(cls, "z1", node);
        Assert.Empty(dao.GetByClassID(cls));
    }

    [Fact]
    public void SchemeResourceSaveUpdateDelete()
    {
        var dao = new S_SCHEME_RESOURCE_OUTPUT_REPORTDAO();
        var r = dao.Save(new S_SCHEME_RESOURCE_OUTPUT_REPORT { ReportName = "first" });
        string id = r.ReportID.ToString();
        r.ReportName = "second";
        dao.Update(r, id);
        Assert.Equal("second", dao.GetObject(id).ReportName);
        dao.Delete(id);
        Assert.Null(dao.GetObject(id));
    }

    [Fact]
    public void AttachmentKeepsItsBytes()
    {
        var dao = new BAP_ZALDETOR_FILE_UPLOADDAO();
        byte[] content = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
        var f = dao.Save(new BAP_ZALDETOR_FILE_UPLOAD { Filename = "a.bin", FileContent = content, Personid = Guid.NewGuid() });
        try { Assert.Equal(content, dao.GetBAP_ZALDETOR_FILE_UPLOAD(f.FileId).FileContent); }
        finally { dao.Delete(f.FileId.ToString()); }
    }

    [Fact]
    public void CheckResultGetsIdentity()
    {
        var dao = new BAP_DataCheck_ListDAO();
        var row = dao.Save(new BAP_DataCheck_List { ObjectID = Guid.NewGuid(), ErrRecordDesc = "missing birth date" });
        Assert.True(row.ID > 0);
        Assert.Equal("missing birth date", dao.GetBAP_DataCheck_List(row.ID.ToString()).ErrRecordDesc);
        dao.Delete(row.ID.ToString());
    }
}

public class OrderAndTreeTests
{
    public OrderAndTreeTests() { Host.Init(); }

    [Fact]
    public void NextGuiKouPlaceFollowsTheLargest()
    {
        var dao = new JB02DAO();
        string node = Guid.NewGuid().ToString(), code = Keys.Code();
        Assert.Equal(0, dao.GetMaxInpFrq(node));
        dao.Save(new JB02 { Dmcod = code, NodeID = new Guid(node), InpFrq = 4 });
        try { Assert.Equal(5, dao.GetMaxInpFrq(node)); }
        finally { dao.DeleteArray(code); }
    }

    [Fact]
    public void GuiKouPlaceLeadsItsPeoplesOrder()
    {
        var dao = new JB02DAO();
        string node = Guid.NewGuid().ToString(), code = Keys.Code();
        string unit = Guid.NewGuid().ToString(), a00 = Guid.NewGuid().ToString(), post = Guid.NewGuid().ToString();
        var gk = dao.Save(new JB02 { Dmcod = code, NodeID = new Guid(node), InpFrq = 12 });
        try
        {
            // one person in a unit under the 归口, written through SqlClient (the "DBConStr" overloads)
            DataSource.ExecuteNonQuery("insert into B01_JB02_R(RID,B00,NodeID,Dmcod) values('" + post + "','" + unit + "','" + node + "','" + code + "');"
                + "insert into A01(A00,A01_Order) values('" + a00 + "','0000000000-0000000000-0000000003-0000000009');"
                + "insert into A02(RecordID,A00,A0201B,A0255) values('" + post + "','" + a00 + "','" + unit + "','1')", "DBConStr");
            dao.Update(gk, code, node);
            Assert.Equal("0000000012-0000000000-0000000003-0000000009",
                DataSource.ExecuteQuery("select A01_Order from A01 where A00='" + a00 + "'", "DBConStr").Rows[0][0]);
        }
        finally
        {
            DataSource.ExecuteNonQuery("delete from A02 where RecordID='" + post + "';delete from A01 where A00='" + a00 + "';"
                + "delete from B01_JB02_R where RID='" + post + "'", "DBConStr");
            dao.DeleteArray(code);
        }
    }

    [Fact]
    public void SubNodesAreTheWholeBranch()
    {
        var dao = new Z_Node_ZENVEREX_RDAO();
        Guid root = Guid.NewGuid(), a = Guid.NewGuid(), b = Guid.NewGuid(), aa = Guid.NewGuid(), other = Guid.NewGuid();
        dao.Save(new Z_Node_ZENVEREX_R { NodeID = root, ParentID = Guid.NewGuid(), Name = "root" });
        dao.Save(new Z_Node_ZENVEREX_R { NodeID = a, ParentID = root, Name = "a" });
        dao.Save(new Z_Node_ZENVEREX_R { NodeID = b, ParentID = root, Name = "b" });
        dao.Save(new Z_Node_ZENVEREX_R { NodeID = aa, ParentID = a, Name = "aa" });
        dao.Save(new Z_Node_ZENVEREX_R { NodeID = other, ParentID = Guid.NewGuid(), Name = "other" });
        try
        {
            var got = ObbevikCommon.GetSubNode(root.ToString()).Split(',').OrderBy(x => x);
            Assert.Equal(new[] { root, a, b, aa }.Select(g => g.ToString()).OrderBy(x => x), got);
            Assert.Equal("aa", dao.GetZ_Node_ZENVEREX_R(aa).Name);
        }
        finally { dao.DeleteArray(string.Join(",", new[] { root, a, b, aa, other })); }
    }
}

public class ImportTests
{
    public ImportTests() { Host.Init(); }

    [Fact]
    public void FormBecomesPersonPostAndLog()
    {
        string unit = Guid.NewGuid().ToString(), name = Keys.Code();
        DataSource.ExecuteNonQuery("insert into B01(B00,B0101) values('" + unit + "','unit " + name + "')", "DBConStr");
        string file = Keys.Form(name, "unit " + name);
        try
        {
            Assert.Contains("导入 " + name, ImportHelper.ImportExcelFile(file));
            DataTable dt = DataSource.ExecuteQuery("select A0101, A0157B, year(A0107), (select A0201B from A02 where A02.A00 = A01.A00),"
                + " (select OP_NAME from BAP_OP_LOG where OP_PK_VALUE = A01.A00) from A01 where A00 = '" + ImportHelper.A00 + "'", "DBConStr");
            Assert.Equal(new object[] { name, unit, 1970, unit, "excelImport" }, dt.Rows[0].ItemArray.Select(x => x is Guid ? x.ToString() : x));
        }
        finally
        {
            DataSource.ExecuteNonQuery("delete from BAP_OP_LOG where OP_PK_VALUE in (select A00 from A01 where A0101 = '" + name + "');"
                + "delete from A02 where A0201B = '" + unit + "';delete from A01 where A0101 = '" + name + "';delete from B01 where B00 = '" + unit + "'", "DBConStr");
            File.Delete(file);
        }
    }

    [Fact]
    public void UnknownUnitIsReportedAndNothingSaved()
    {
        string name = Keys.Code(), file = Keys.Form(name, "no unit " + name);
        try
        {
            Assert.Contains("不存在", ImportHelper.ImportExcelFile(file));
            Assert.Equal(0, Convert.ToInt32(DataSource.ExecuteQuery("select count(*) from A01 where A0101 = '" + name + "'", "DBConStr").Rows[0][0]));
        }
        finally { File.Delete(file); }
    }
}

public class BagTests
{
    public BagTests() { Host.Init(); }

    [Fact]
    public void BagOfMoreThan500MessagesHoldsEachOfThem()
    {
        string index = Guid.NewGuid().ToString(), dir = Path.Combine(Path.GetTempPath(), Keys.Code()) + "/";
        // under one index: 500 messages of a system the bag leaves out, then 501 of the cadre system
        DataSource.ExecuteNonQuery("insert into Z_SendQueue (MsgID, MsgType, SourceNodeID, PhysicalNodeID, NodeList, MsgText, ReceiveTime, MsgVersion, MsgLevel, SystemID)"
            + " select uuid(), '1', '" + index + "', '" + index + "', '', '', now(), '1', 1, if(seq <= 500, 7, 1011) from seq_1_to_1001 order by seq");
        DataSource.ExecuteNonQuery("insert into Message_Index_R (MsgID, `Index`) select MsgID, '" + index + "' from Z_SendQueue where SourceNodeID = '" + index + "'");
        try
        {
            new SolraDex.GBXXGL.Data.DataMoveObbevik.BagMessage(new System.Collections.Hashtable { { "Message", "WW" }, { "MessageSendIndex", index },
                { "MessageReceiveIndex", "select 1 as x" } }, new string[0], dir);
            int rows = 0;
            foreach (string f in Directory.GetFiles(dir, "Message?.xml"))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(f);
                rows += ds.Tables[0].Rows.Count;
            }
            Assert.Equal(501, rows);
        }
        finally
        {
            DataSource.ExecuteNonQuery("delete from Message_Index_R where `Index` = '" + index + "'");
            DataSource.ExecuteNonQuery("delete from Z_SendQueue where SourceNodeID = '" + index + "'");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }
}

// The process is set up as the site is: web/Web.config is the app's config (DBConStr and the
// NHibernate session factory DataSource builds with new Configuration()).
static class Host
{
    static Host()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gbxxgl-tests");
        Directory.CreateDirectory(dir);
        string top = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "../../../.."));
        File.Copy(Path.Combine(top, "web/Web.config"), Path.Combine(dir, "Web.config"), true);
        AppDomain d = AppDomain.CurrentDomain;
        d.SetData(".appPath", dir + "/"); d.SetData(".appVPath", "/"); d.SetData(".appId", "gbxxgl-tests");
        d.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        // a current request starts System.Web, which then reads the app's config from .appPath
        HttpContext.Current = new HttpContext(new SimpleWorkerRequest("x.do", "", new StringWriter()));
    }

    public static void Init() { }
}

static class Keys
{
    public static string Code() { return "t" + Guid.NewGuid().ToString("N").Substring(0, 12); }

    // a cadre form as ImportHelper reads it: labels with their values to the right
    public static string Form(string name, string unit)
    {
        var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
        var sheet = book.CreateSheet("任免表");
        string[,] cells = { { "姓  名", name, "出生年月", "1970.05" }, { "工作单位", unit, "现任职务", "科长" } };
        for (int r = 0; r < 2; r++)
        {
            var row = sheet.CreateRow(r);
            for (int c = 0; c < 4; c++) row.CreateCell(c).SetCellValue(cells[r, c]);
        }
        string path = Path.Combine(Path.GetTempPath(), name + ".xlsx");
        using (var fs = File.Create(path)) book.Write(fs);
        return path;
    }
}
