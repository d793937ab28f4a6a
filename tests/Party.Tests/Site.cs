using System;

/// <summary>Party's part of the test rows (tests/Shared/Site.cs): organisations and persons of the root node.</summary>
public static partial class Db
{
    public static string Id() { return Guid.NewGuid().ToString(); }

    /// <summary>An organisation of the root node, under parent (or a top one), of type d0121.</summary>
    public static string Organ(string name, string parent, string d0121)
    {
        string id = Id();
        Exec("insert into PartyMana (DmCod, DmCpt, DmAbr1, DmLevCod, InpFrq, CanMana) values (@p0, @p1, @p1, '999', 0, 1)", id, name);
        Exec("insert into D01 (D00, D0101, D0104, D0121) values (@p0, @p1, @p1, @p2)", id, name, d0121);
        Exec("insert into D01_Node_R (D00, NodeID) values (@p0, @p1)", id, Root);
        Exec("insert into PartyMana_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, @p2)", id, parent ?? Guid.Empty.ToString(), parent == null ? 0 : 1);
        return id;
    }

    /// <summary>A person of the root node, of class P1, in organisation organ.</summary>
    public static string Person(string name, string sex, string organ)
    {
        string id = Id();
        Exec("insert into A01 (A00, A0101, A0104, BJXA0111, BJXA0112, BJXA0198) values (@p0, @p1, @p2, 'P1', @p3, '2')", id, name, sex, organ ?? "");
        Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", id, Root);
        return id;
    }

    public static void Drop(params string[] ids)
    {
        foreach (string id in ids)
        {
            Exec("delete from A01_Node_R where A00 = @p0", id);
            Exec("delete from A01 where A00 = @p0", id);
            Exec("delete from PartyMana_Hiber where DmCod = @p0", id);
            Exec("delete from D01_Node_R where D00 = @p0", id);
            Exec("delete from D01 where D00 = @p0", id);
            Exec("delete from PartyMana where DmCod = @p0", id);
        }
    }
}
