using System;

namespace GBXXGLWeb.Tests
{
    /// <summary>Test rows (tests/Shared/Site.cs); Exec here gives back the first value of its answer.</summary>
    public static class Db
    {
        public const string Root = global::Db.Root;

        public static object Exec(string sql, params object[] values) { return global::Db.Scalar(sql, values); }

        public static string Key() { return Guid.NewGuid().ToString(); }

        /// <summary>A unit of the root node: B01, ZB02, its place under parent (or at the top), in 归口 gk when given.</summary>
        public static void Unit(string b00, string name, string parent, string gk)
        {
            Exec("insert into B01 (B00, B0101, B0104, BJXB0199) values (@p0, @p1, @p1, '1')", b00, name);
            Exec("insert into ZB02 (DmCod, DmCpt, DmAbr1, DmLevCod, InpFrq) values (@p0, @p1, @p1, '', 1)", b00, name);
            Exec("insert into ZB02_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, @p2)", b00, parent ?? "00000000-0000-0000-0000-000000000000", parent == null ? 0 : 1);
            Exec("insert into B01_Node_R (B00, NodeID) values (@p0, @p1)", b00, Root);
            if (gk != null) Exec("insert into B01_JB02_R (RID, B00, NodeID, Dmcod) values (@p0, @p1, @p2, @p3)", Key(), b00, Root, gk);
        }

        public static void DropUnit(string b00)
        {
            foreach (string t in new[] { "B01", "ZB02", "B01_Node_R", "B01_JB02_R", "B01Virtual_B00" }) Exec("delete from " + t + " where " + (t == "ZB02" ? "DmCod" : "B00") + " = @p0", b00);
            Exec("delete from ZB02_Hiber where DmCod = @p0 or DmParentCod = @p0", b00);
        }
    }
}
