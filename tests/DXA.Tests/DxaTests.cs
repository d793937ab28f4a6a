using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.Hosting;
using SolraDex.DXA.Adapter.Common;
using SolraDex.DXA.Adapter.JalviRex;
using Xunit;
using HT = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes;

// Table-change messages between nodes on this machine's database: 030 queues a change of info set
// A05 in 049's Z_SendQueue, 049 reads it back, 030's receiver applies it; the HandleTypes names the
// callers use route as the operation they spell; nothing is queued unless IsObbevik=1; 049's
// dispatcher finds a plug-in by the type its message map names.
// The process is set up as the site is (web/Web.config is the app's config, a request is current),
// because the send reads AppSettings and the request's PhysicalApplicationPath.
public partial class DxaTests : IDisposable
{
    const string Node = "6d7a0c2e-0000-4000-8000-00000000d0a1";
    static readonly string ConStr;
    static readonly string AppDir = Path.Combine(Path.GetTempPath(), "dxa-tests");
    readonly string rec = Guid.NewGuid().ToString(), a00 = Guid.NewGuid().ToString();
    readonly string oldObbevik;

    static DxaTests()
    {
        Directory.CreateDirectory(AppDir);
        string top = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DxaTests).Assembly.Location), "../../../.."));
        File.Copy(Path.Combine(top, "web/Web.config"), Path.Combine(AppDir, "Web.config"), true);
        AppDomain d = AppDomain.CurrentDomain;
        d.SetData(".appPath", AppDir + "/"); d.SetData(".appVPath", "/"); d.SetData(".appId", "dxa-tests");
        d.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        HttpContext.Current = new HttpContext(new SimpleWorkerRequest("x.do", "", new StringWriter()));
        ConStr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
        ConfigInfo.strConn = ConStr;
    }

    public DxaTests()
    {
        HttpContext.Current = new HttpContext(new SimpleWorkerRequest("x.do", "", new StringWriter()));
        oldObbevik = Sql("select CValue from s_Constant where CName='IsObbevik'") as string;
        Sql("delete from Z_SendQueue");   // ReadMsgSend takes the next queued message: only this test's

        SetObbevik("1");
        // A05 in the info-set catalogue where it is missing: multi-record person set, the fields the row fills
        Sql("if not exists (select * from s_InfsetDefine where TblCod='A05') insert into s_InfsetDefine(TblCod,TableDsc,GrpCod,IsSingleRecord) values('A05','dxa-tests','A',0)");
        foreach (string f in new[] { "RecordID,G,36", "A00,G,36", "A0501B,C,50", "A0599,I,4" })
        {
            string[] p = f.Split(',');
            Sql("if not exists (select * from s_FieldsDefine where TblCod='A05' and FldCod='" + p[0] + "') insert into s_FieldsDefine(ID,TblCod,FldCod,FldTyp,FieldLength,FieldDsc) values(newid(),'A05','" + p[0] + "','" + p[1] + "'," + p[2] + ",'dxa-tests')");
        }
        Sql("insert into A05(RecordID,A00,A0501B,A0599) values('" + rec + "','" + a00 + "','x',1)");
    }

    public void Dispose()
    {
        Sql("delete from A05 where RecordID='" + rec + "'");
        Sql("delete from Z_SendQueue where SourceNodeID='" + Node + "'");
        Sql("delete from s_FieldsDefine where TblCod='A05' and FieldDsc='dxa-tests'");
        Sql("delete from s_InfsetDefine where TblCod='A05' and TableDsc='dxa-tests'");
        Sql("delete from s_Constant where CName='IsObbevik'");
        if (oldObbevik != null) Sql("insert into s_Constant(CName,CValue) values('IsObbevik','" + oldObbevik + "')");
    }

    static object Sql(string sql)
    {
        using (var cn = new SqlConnection(ConStr))
        {
            cn.Open();
            object v = new SqlCommand(sql, cn).ExecuteScalar();
            return v == DBNull.Value ? null : v;
        }
    }

    static void SetObbevik(string v)
    {
        Sql("delete from s_Constant where CName='IsObbevik'");
        Sql("insert into s_Constant(CName,CValue) values('IsObbevik','" + v + "')");
    }

    void Send(HT op)
    {
        new FunctionTableRelationSend(new[] { rec }, "A05", new[] { op }, 2000, Node, "");
    }

    // The queued message as 049 reads it, then applied by 030's receiver as 015/060 do.
    Message ReceiveNext()
    {
        string error = "";
        Message msg = new OprMessage().ReadMsgSend(ref error);
        Assert.True(msg != null, error);
        Assert.Equal(Node, msg.SourceNodeId);
        Sql("delete from Z_SendQueue where MsgID='" + msg.MsgID + "'");
        var r = new FunctionTableRelationReceive(msg.MsgText, new SqlConnection(ConStr), new WriteLog());
        Assert.True(r.receiveSuccessFlag);
        return msg;
    }

    [Fact]
    public void QueuedUpdateIsAppliedOnReceive()
    {
        Send(HT.Update);
        Sql("update A05 set A0501B='stale',A0599=7 where RecordID='" + rec + "'");
        Message msg = ReceiveNext();
        Assert.Equal("2", msg.MsgType);
        Assert.Equal("webmsg_party", msg.EventType);
        Assert.Equal("x", Sql("select A0501B from A05 where RecordID='" + rec + "'"));
        Assert.Equal(1, Convert.ToInt32(Sql("select A0599 from A05 where RecordID='" + rec + "'")));
    }

    [Fact]
    public void CallerSpellingsRouteAsTheOperationTheyName()
    {
        Send(HT.Insert);
        Sql("delete from A05 where RecordID='" + rec + "'");
        ReceiveNext();
        Assert.Equal("x", Sql("select A0501B from A05 where RecordID='" + rec + "'"));

        Send(HT.删除);
        ReceiveNext();
        Assert.Null(Sql("select A0501B from A05 where RecordID='" + rec + "'"));
    }

    [Fact]
    public void NodeHistoryOfEveryReportedPersonIsQueued()
    {
        DataTable persons = new DataTable();
        persons.Columns.Add("x00");
        string other = Guid.NewGuid().ToString();
        persons.Rows.Add(a00);
        persons.Rows.Add(other);
        AppVariable.LogPath = AppDir + "/";   // the adapter's globals, as a page of the site sets them
        AppVariable.conn = new SqlConnection(ConStr);
        SolraDex.DXA.Adapter.JalviRex.DYGL.ReportConditions.SendMessage(persons, null, null, "A00", "A01_NODE_HISTORY");
        foreach (string p in new[] { a00, other })
            Assert.Equal(2, Convert.ToInt32(Sql("select count(*) from Z_SendQueue where MsgText like '%" + p + "%'")));
        Sql("delete from Z_SendQueue where MsgText like '%" + a00 + "%' or MsgText like '%" + other + "%'");
    }

    [Fact]
    public void ReceiveAppliesNoGroupWhenALaterGroupCannotBeRead()
    {
        Send(HT.Update);
        Sql("update A05 set A0501B='stale' where RecordID='" + rec + "'");
        string error = "";
        Message msg = new OprMessage().ReadMsgSend(ref error);
        Sql("delete from Z_SendQueue where MsgID='" + msg.MsgID + "'");
        // a second group for the same record whose data lacks a field this database has
        DataSet config = new DataSet(), data = new DataSet();
        config.ReadXml(new StringReader(msg.MsgText), XmlReadMode.ReadSchema);
        DataRow later = config.Tables[0].Rows.Add(config.Tables[0].Rows[0].ItemArray);
        data.ReadXml(new StringReader(later["TblXmlText"].ToString()), XmlReadMode.ReadSchema);
        data.Tables[0].Columns.Remove("A0501B");
        StringWriter text = new StringWriter();
        data.WriteXml(text, XmlWriteMode.WriteSchema);
        later["TblXmlText"] = text.ToString();
        later["PRILevel"] = 2;
        text = new StringWriter();
        config.WriteXml(text, XmlWriteMode.WriteSchema);

        Assert.False(new FunctionTableRelationReceive(text.ToString(), new SqlConnection(ConStr), new WriteLog()).receiveSuccessFlag);
        Assert.Equal("stale", Sql("select A0501B from A05 where RecordID='" + rec + "'"));
    }

    [Fact]
    public void NothingIsQueuedUnlessObbevik()
    {
        SetObbevik("0");
        Send(HT.Update);
        Assert.Equal(0, Convert.ToInt32(Sql("select count(*) from Z_SendQueue where SourceNodeID='" + Node + "'")));
    }

    [Fact]
    public void DispatcherFindsThePluginItsMapNames()
    {
        string dir = Path.Combine(AppDir, "plugins");
        Directory.CreateDirectory(dir);
        string dll = typeof(SolraDex.DXA.Adapter.NodeManage.NodeUpdate).Assembly.Location;
        File.Copy(dll, Path.Combine(dir, Path.GetFileName(dll)), true);
        MessageMapConfig.init(dir);
        Assert.Equal(typeof(SolraDex.DXA.Adapter.NodeManage.NodeUpdate).FullName, MessageMapConfig.GetUpdater("3").GetType().FullName);
        Assert.Null(MessageMapConfig.GetUpdater("2"));
    }
}
