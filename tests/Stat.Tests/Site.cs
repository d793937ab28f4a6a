using System;
using System.Data;
using System.Net;
using System.Text;

/// <summary>Stat's part of the site helper (tests/Shared/Site.cs): its sessions enter the statistics module
/// (which puts its system and current period into the session).</summary>
public static partial class Site
{
    static partial void Enter(CookieContainer jar) { Send("/stat/statIndex.do?SystemId=2015", null, jar); }

    /// <summary>A POST whose body is the given XML (the data-entry client's workbook), of the given type.</summary>
    public static string PostXml(string path, string xml, string type = "text/xml") { return Text(Open(path, Encoding.UTF8.GetBytes(xml), type, Admin)); }

    /// <summary>Logs the project's shared administrator session on now, if it is not yet, so it holds his own node.</summary>
    public static void OpenShared() { GC.KeepAlive(Admin); }
}

/// <summary>The seeded statistics rows (db/seed/stat.sql) and test rows.</summary>
public static partial class Db
{
    public const string Cid = "5ca70000-0000-4000-8000-0000000000c1", Gid = "5ca70000-0000-4000-8000-0000000000a1",
        Tid = "5ca70000-0000-4000-8000-0000000000b1", Pid = "5ca70000-0000-4000-8000-0000000000d1",
        Top = "5ca70000-0000-4000-8000-0000000000e1";

    /// <summary>A template of the seeded group with one 2x2 area at sheet 0, rows 3-4, columns 2-3.</summary>
    public static string Template(string name)
    {
        string tid = Guid.NewGuid().ToString();
        Exec("insert into Stat_RptTemplates (Tid, Gid, Name, Description, Createdate, Updatedate, Compt, Cmpodr) values (@p0, @p1, @p2, @p2, getdate(), getdate(), '', '9')", tid, Gid, name);
        Exec("insert into Stat_RptAreaDfn (Tid, RelRid, Caption, ShId, TitleAbsRow, TitleAbsCol, AbsRow, AbsCol, RelRow, RelCol, RowNum, ColNum, ExtendType, OrderId) values (@p0, 1, '', 0, 2, 1, 3, 2, 1, 1, 2, 2, 0, 1)", tid);
        return tid;
    }

    /// <summary>A unit of the seeded period under the given parent (top level for null) that reports the template.</summary>
    public static string Unit(string name, string parent, string tid)
    {
        string uid = Guid.NewGuid().ToString();
        Exec("insert into Stat_RptUnits (Uid, Uorder, Name, RptName, UnitType) values (@p0, 9, @p1, @p1, 1)", uid, name);
        Exec("insert into Stat_RptUnits_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, @p2)", uid, parent ?? Guid.Empty.ToString(), parent == null ? 0 : 1);
        Exec("insert into Stat_RptUnits_Periods_R (Uid, Pid, NodeID) values (@p0, @p1, @p2)", uid, Pid, Root);
        Exec("insert into Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid, OrderId) values (@p0, @p1, @p2, @p3, 1)", uid, Cid, Gid, tid);
        return uid;
    }

    /// <summary>A statistics node under the root, the seeded catalog as its current period and a top unit there
    /// that reports the template, with the seeded administrator moved to it (the licence allows no other user; the
    /// project's shared session stays his at his own node); returns the node, his log-on name, the period, the unit
    /// and his own node, which DropNode puts back.</summary>
    public static string[] LowerNode(string name, string tid)
    {
        string node = Guid.NewGuid().ToString(), pid = Guid.NewGuid().ToString(), uid = Guid.NewGuid().ToString();
        Site.OpenShared();
        Exec("insert into Z_NodeTree (NodeID, ParentID, FullName, Name, IsRegisted, NodeType, islocal) values (@p0, @p1, @p2, @p2, 1, 1, 1)", node, Root, name);
        Exec("insert into Z_Node_PartyStat_R (NodeID, ParentID) values (@p0, @p1)", node, Root);
        Exec("insert into Stat_RptNodePeriods (Pid, SystemID, NodeId, Description, OrderID) values (@p0, 2015, @p1, '2026年', 1)", pid, node);
        Exec("insert into Stat_RptPeriodsCatalog_R (Pid, Cid, CidDesc) values (@p0, @p1, '2026')", pid, Cid);
        Exec("insert into Stat_RptNodeState (SystemID, NodeId, Pid) values (2015, @p0, @p1)", node, pid);
        Exec("insert into Stat_RptUnits (Uid, Uorder, Name, RptName, UnitType) values (@p0, 1, @p1, @p1, 1)", uid, name);
        Exec("insert into Stat_RptUnits_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, 0)", uid, Guid.Empty.ToString());
        Exec("insert into Stat_RptUnits_Periods_R (Uid, Pid, NodeID) values (@p0, @p1, @p2)", uid, pid, node);
        Exec("insert into Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid, OrderId) values (@p0, @p1, @p2, @p3, 1)", uid, Cid, Gid, tid);
        string own = Query("select NodeID from BAP_USER where LOGON_NAME = 'admin'").Rows[0][0].ToString();
        Exec("update BAP_USER set NodeID = @p0 where LOGON_NAME = 'admin'", node);
        return new[] { node, "admin", pid, uid, own };
    }

    public static void DropNode(string[] n)
    {
        Exec("update BAP_USER set NodeID = @p0 where LOGON_NAME = 'admin'", n[4]);
        Exec("delete from Stat_RptUnitSubmit where Uid = @p0", n[3]);
        Exec("delete from Stat_RptNodeState where NodeId = @p0", n[0]);
        Exec("delete from Stat_RptPeriodsCatalog_R where Pid = @p0", n[2]);
        Exec("delete from Stat_RptNodePeriods where Pid = @p0", n[2]);
        Exec("delete from Z_Node_PartyStat_R where NodeID = @p0", n[0]);
        Exec("delete from Z_NodeTree where NodeID = @p0", n[0]);
    }

    /// <summary>Removes a test template and units with everything stored for them.</summary>
    public static void Drop(string tid, params string[] units)
    {
        foreach (string t in new[] { "Stat_RptData", "Stat_RptComment", "Stat_RptCheckInfo", "Stat_RptCheckState" })
            Exec("delete from [" + t + Cid + "] where tid = @p0", tid);
        foreach (string t in new[] { "Stat_RptTemplates", "Stat_RptAreaDfn", "Stat_RptCheckCdt", "Stat_RptDataDfn", "Stat_RptUnitRptRelate" })
            Exec("delete from " + t + " where tid = @p0", tid);
        foreach (string u in units)
        {
            Exec("delete from Stat_RptUnits where Uid = @p0", u);
            Exec("delete from Stat_RptUnits_Hiber where DmCod = @p0", u);
            Exec("delete from Stat_RptUnits_Periods_R where Uid = @p0", u);
            Exec("delete from Stat_RptUnitSubmit where Uid = @p0 or SubmitUid = @p0", u);
        }
    }

    /// <summary>The unit's stored cells of the template as "row,col=val/v_type" in row, column order.</summary>
    public static string Cells(string uid, string tid)
    {
        StringBuilder sb = new StringBuilder();
        foreach (DataRow r in Query("select RowId, ColId, Val, V_Type from [Stat_RptData" + Cid + "] where Uid = @p0 and Tid = @p1 order by RowId, ColId", uid, tid).Rows)
            sb.Append(r["RowId"]).Append(',').Append(r["ColId"]).Append('=').Append(r["Val"]).Append('/').Append(r["V_Type"]).Append(' ');
        return sb.ToString().Trim();
    }
}
