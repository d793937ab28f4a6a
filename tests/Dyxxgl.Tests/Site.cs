using System;

/// <summary>Dyxxgl's part of the test rows (tests/Shared/Site.cs): organisations and members saved through the site.</summary>
public static partial class Db
{
    public const string Node = Root;

    /// <summary>Saves an organisation through /dyxxgl/Manage/Organ/UpdateD01.do and returns its id.</summary>
    public static string Organ(string name, string type, string code, string parent = "")
    {
        string page = Site.Post("/dyxxgl/Manage/Organ/UpdateD01.do", "allinfo",
            "?organid=&nodeid=" + Node + "&strd01values=D0101￡" + name + "ЖD0104￡" + name + "ЖD0121￡" + type +
            "&strpartymanavalues=DmCpt￡" + name + "ЖDmAbr1￡" + name + "ЖDmLevCod￡" + code +
            "&parentid=" + parent + "&strunitids=&JointPartybranchMainUnitId=");
        int i = page.IndexOf("organid=") + 8;
        return page.Substring(i, 36);
    }

    /// <summary>Saves a member of an organisation through UpdateA01.do and returns the person's id.</summary>
    public static string Person(string name, string organ)
    {
        string page = Site.Post("/dyxxgl/Manage/PartyPerson/UpdateA01.do", "allinfo",
            "?personid=&nodeid=" + Node + "&organid=" + organ + "&organname=&stra01values=A0101￡" + name +
            "ЖA0104￡1ЖA0107￡1980-01-02&stra37values=&stra39values=&strc02values=&strbjja99values=" +
            "&strsuperxuelivalues=&strsuperxueweivalues=&strsuperzhichengvalues=&strBJJC09Values=");
        int i = page.IndexOf("personid=") + 9;
        return page.Substring(i, 36);
    }

    public static void DropOrgan(string id)
    {
        foreach (string t in new[] { "D01", "D01_Function", "D01_Node_R", "D03", "D01_B01_R", "B01_D01_R" }) Exec("delete from " + t + " where D00 = @p0", id);
        Exec("delete from PartyMana where DmCod = @p0", id);
        Exec("delete from PartyMana_Hiber where DmCod = @p0", id);
    }

    public static void DropPerson(string id)
    {
        foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A37", "A39", "C01", "C02", "C03", "C04", "C05", "BJJA99" }) Exec("delete from " + t + " where A00 = @p0", id);
    }
}
