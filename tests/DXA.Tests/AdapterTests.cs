using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using SolraDex.DXA.Adapter.NodeManage;
using Xunit;
using HT = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes;

// SolraDex.DXA.Adapter.exe, the program itself from its folder: a queued message goes to the central exchange
// (the stand-in on the started site), comes back as received and is applied by the handler of its type.
public partial class DxaTests
{
    static object Sql(string sql, params object[] values)
    {
        using (var cn = new System.Data.SqlClient.SqlConnection(ConStr))
        {
            var cmd = new System.Data.SqlClient.SqlCommand(sql, cn);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cn.Open();
            object v = cmd.ExecuteScalar();
            return v == DBNull.Value ? null : v;
        }
    }

    static void RunAdapter()
    {
        string dir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DxaTests).Assembly.Location), "../../../../DXAAdapter/bin/Debug"));
        var p = Process.Start(new ProcessStartInfo("mono", "SolraDex.DXA.Adapter.exe") { WorkingDirectory = dir, UseShellExecute = false });
        Assert.True(p.WaitForExit(120000), "the adapter did not end");
        Assert.Equal(0, p.ExitCode);
    }

    [Fact]
    public void AdapterSendsATableChangeRoundAndTheUpdateServiceAppliesIt()
    {
        Send(HT.Update);
        string msg = Convert.ToString(Sql("select MsgID from Z_SendQueue where SourceNodeID=@p0 and MsgState=1", Node));
        Sql("update A05 set A0501B='stale' where RecordID=@p0", rec);

        RunAdapter();
        Assert.Equal(2, Convert.ToInt32(Sql("select MsgState from Z_SendQueue where MsgID=@p0", msg)));
        Assert.Equal(2, Convert.ToInt32(Sql("select MsgState from Z_ReceiveQueue where MsgID=@p0", msg)));
        Assert.Equal("x", Sql("select A0501B from A05 where RecordID=@p0", rec));
        Sql("delete from Z_ReceiveQueue where MsgID=@p0", msg);
    }

    [Fact]
    public void NodeMessageToTheCentralNodeComesBackToTheNodeHandler()
    {
        string node = Guid.NewGuid().ToString(), odd = Guid.NewGuid().ToString(), error = "";
        // a node message as 051 writes it: delete the node
        var t = new DataTable("NodeManage");
        foreach (string c in new[] { "tblName", "opperateType", "systemId", "dbType", "tableXML", "physicalnodeid" }) t.Columns.Add(c);
        t.Rows.Add("z_nodetree", "delete", "1", "2", "delete from z_nodetree where nodeid='" + node + "'", "66666666-6666-6666-6666-666666666666");
        var text = new StringWriter(); t.WriteXml(text, XmlWriteMode.WriteSchema);
        try
        {
            Sql("insert into Z_NodeTree(NodeID,ParentID,FullName,Name) values(@p0,@p0,'适配器节点','适配器节点')", node);
            Assert.True(new NodeUpdate().SengMsgToDXS(text.ToString(), ConStr, "", ref error), error);
            // a message of a type nothing handles is marked failed and does not stop the run
            Sql("insert into Z_ReceiveQueue(MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,MsgState,MsgVersion,MsgLevel) values(@p0,'99',@p0,@p0,'*','','x',getdate(),1,'1',1)", odd);

            RunAdapter();
            Assert.Equal(0, Convert.ToInt32(Sql("select count(*) from Z_NodeTree where NodeID=@p0", node)));
            Assert.Equal(3, Convert.ToInt32(Sql("select MsgState from Z_ReceiveQueue where MsgID=@p0", odd)));
        }
        finally
        {
            Sql("delete from Z_NodeTree where NodeID=@p0", node);
            Sql("delete from Z_ReceiveQueue where MsgID=@p0 or MsgText like @p1", odd, "%" + node + "%");
        }
    }

    // A node message as 051 CreateMessage writes it: one row for Z_NodeTree, an add or edit carrying the node's
    // row as DataSet XML with its schema (read from this database), sent to the central node, which hands it back.
    static void SendNodeMessage(string node, string op, string dbType, string physicalNodeId)
    {
        var rows = new DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConStr))
        {
            var cmd = new System.Data.SqlClient.SqlCommand("select * from z_nodetree where nodeid=@p0", cn);
            cmd.Parameters.AddWithValue("@p0", node);
            new System.Data.SqlClient.SqlDataAdapter(cmd).Fill(rows);
        }
        var rowXml = new StringWriter(); rows.WriteXml(rowXml, XmlWriteMode.WriteSchema);
        var t = new DataTable("NodeManage");
        foreach (string c in new[] { "tblName", "opperateType", "systemId", "dbType", "tableXML", "physicalnodeid" }) t.Columns.Add(c);
        t.Rows.Add("z_nodetree", op, "1", dbType, rowXml.ToString(), physicalNodeId);
        var text = new StringWriter(); t.WriteXml(text, XmlWriteMode.WriteSchema);
        string error = "";
        Assert.True(new NodeUpdate().SengMsgToDXS(text.ToString(), ConStr, "", ref error), error);
    }

    [Fact]
    public void NodeAddMessageCreatesANodeWhoseNameHoldsAComma()
    {
        string node = Guid.NewGuid().ToString();
        try
        {
            Sql("insert into Z_NodeTree(NodeID,ParentID,FullName,Name,Description,islocal) values(@p0,@p0,'适配器节点','党委,纪委','一处,二处',1)", node);
            // the node's add message, then the node removed here, as on a node that has not got it yet
            SendNodeMessage(node, "add", "2", "66666666-6666-6666-6666-666666666666");
            Sql("delete from Z_NodeTree where NodeID=@p0", node);
            RunAdapter();
            Assert.Equal("党委,纪委", Sql("select Name from Z_NodeTree where NodeID=@p0", node));
            Assert.Equal("一处,二处", Sql("select Description from Z_NodeTree where NodeID=@p0", node));
        }
        finally
        {
            Sql("delete from Z_NodeTree where NodeID=@p0", node);
            Sql("delete from Z_ReceiveQueue where MsgText like @p0", "%" + node + "%");
        }
    }

    [Fact]
    public void NodeEditMessageFromACombinedLibraryRenamesTheNode()
    {
        string node = Guid.NewGuid().ToString(), physical = "66666666-6666-6666-6666-666666666666";
        try
        {
            Sql("insert into Z_NodeTree(NodeID,ParentID,FullName,Name,islocal) values(@p0,@p0,'适配器节点','新名',0)", node);
            // the combined (cadre and party) library writes its physical node id twice, as 051 does for dbType 3
            SendNodeMessage(node, "edit", "3", physical + "','" + physical);
            Sql("update Z_NodeTree set Name='旧名' where NodeID=@p0", node);
            RunAdapter();
            Assert.Equal("新名", Sql("select Name from Z_NodeTree where NodeID=@p0", node));
            Assert.Equal(physical, Convert.ToString(Sql("select PhysicalNodeID from Z_NodeTree where NodeID=@p0", node)));
        }
        finally
        {
            Sql("delete from Z_NodeTree where NodeID=@p0", node);
            Sql("delete from Z_ReceiveQueue where MsgText like @p0", "%" + node + "%");
        }
    }

    [Fact]
    public void CivilServantDataMessageStoresTheRowsAfterARowThatFails()
    {
        string msg = Guid.NewGuid().ToString(), r1 = Guid.NewGuid().ToString(), r2 = Guid.NewGuid().ToString();
        // the civil-servant collection system's data (type 7, gwy_state): rows of A05, the first one already here
        var ds = new DataSet("gwy");
        DataTable t = ds.Tables.Add("A05");
        foreach (string c in new[] { "RecordID", "A00", "A0501B" }) t.Columns.Add(c);
        t.Rows.Add(rec, a00, "重复");
        t.Rows.Add(r1, a00, "甲");
        t.Rows.Add(r2, a00, "乙");
        var text = new StringWriter(); ds.WriteXml(text);
        try
        {
            Sql("insert into Z_ReceiveQueue(MsgID,MsgType,SourceNodeID,PhysicalNodeID,NodeList,EventType,MsgText,ReceiveTime,MsgState,MsgVersion,MsgLevel) values(@p0,'7',@p1,@p1,'*','gwy_state',@p2,getdate(),1,'1',1)", msg, Node, text.ToString());
            RunAdapter();
            Assert.Equal(2, Convert.ToInt32(Sql("select count(*) from A05 where RecordID in (@p0,@p1)", r1, r2)));
            // a row of the message was not stored, so the message is marked failed
            Assert.Equal(3, Convert.ToInt32(Sql("select MsgState from Z_ReceiveQueue where MsgID=@p0", msg)));
        }
        finally
        {
            Sql("delete from A05 where RecordID in (@p0,@p1)", r1, r2);
            Sql("delete from Z_ReceiveQueue where MsgID=@p0", msg);
        }
    }

    [Fact]
    public void StatReplyGoesRoundAndTheStatHandlerSetsTheSubmitState()
    {
        string node = Guid.NewGuid().ToString(), pid = Guid.NewGuid().ToString(), cid = Guid.NewGuid().ToString(), uid = Guid.NewGuid().ToString();
        try
        {
            Sql("insert into Stat_RptNodePeriods(Pid,SystemID,NodeId,Description,OrderID) values(@p0,2015,@p1,'适配器',1)", pid, node);
            Sql("insert into Stat_RptPeriodsCatalog_R(Pid,Cid,CidDesc) values(@p0,@p1,'适配器')", pid, cid);
            Sql("insert into Stat_RptUnits_Periods_R(Uid,Pid,NodeID) values(@p0,@p1,@p2)", uid, pid, node);
            Sql("insert into Stat_RptUnitSubmit(Uid,SubmitUid,SubmitLevel,Cid,State) values(@p0,@p0,1,@p1,'1')", uid, cid);
            // the upper node's answer to a submission (020 SubmitUtil sends the submission itself): queued by 052
            var reply = new SolraDex.DXA.Adapter.StatDataManage.StatMsg { MsgType = "sendupsuccess", MsgState = "2", cid = cid };
            Assert.Equal("success", SolraDex.DXA.Adapter.StatDataManage.MsgManage.CreateMessage(Node, node, ConStr, "2015", reply));

            RunAdapter();
            Assert.Equal("2", Sql("select State from Stat_RptUnitSubmit where Uid=@p0", uid));
        }
        finally
        {
            Sql("delete from Stat_RptUnitSubmit where Uid=@p0", uid);
            Sql("delete from Stat_RptUnits_Periods_R where Uid=@p0", uid);
            Sql("delete from Stat_RptPeriodsCatalog_R where Pid=@p0", pid);
            Sql("delete from Stat_RptNodePeriods where Pid=@p0", pid);
            Sql("delete from Z_ReceiveQueue where MsgText=@p0", cid);
        }
    }
}
