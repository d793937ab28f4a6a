// Unit: the unit-tree queries ZB02Dao, ListG099Action, AutoComplete, the roster unit lists (061) and
// the query trees (066) call as `Unit`, and the options object they pass along. A tree groups units by
// one of three "归口" schemes (gktype): gk1 = JB02 codes, linked per node through B01_JB02_R; gk2 = JB04
// codes (B01.BJXB0121, parents in JB04_Hiber); gk3 = JB05 codes (B01.BJXB0131, parents in JB05_Hiber);
// "no 归口" = the node's units (B01_Node_R). Under a group a unit sits below its nearest ancestor
// (ZB02_Hiber) of the same group. Rows carry the columns the callers read: dmcod, dmcpt, titlevalue,
// dmlevcod, InpAbr, inpFrq, haschild, nodetype/dwtype, canEdit. Only units the user may see
// (UserRight.GetUnitRight) are listed.
using System.Collections;
using System.Data;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Web
{
    public class NewOrgTreeLoadPara
    {
        public string DisplayTemplateId = "";
        public string Dmlevcod = "";
        public string ExpandLevcod = "";
        public string HasCheckBox = "";
        public string IsShangMingCe = "";
        public string IsLoadUnitSelf = "";
    }

    public class Unit
    {
        // membership of the B01 row aliased {0} in the group @gk, per scheme
        private static string Member(string gktype)
        {
            switch (gktype)
            {
                case "gk2": return "{0}.BJXB0121 = @gk";
                case "gk3": return "{0}.BJXB0131 = @gk";
                case "none": return "EXISTS (SELECT 1 FROM B01_Node_R mn WHERE mn.B00 = {0}.B00 AND mn.NodeID = @node)";
                default: return "EXISTS (SELECT 1 FROM B01_JB02_R mg WHERE mg.B00 = {0}.B00 AND mg.Dmcod = @gk AND mg.NodeID = @node)";
            }
        }

        // units of the group: below @dw (nearest same-group ancestor) or, with dw null, the group's top units
        private DataTable Units(string gktype, string gk, string dw, string nodeid)
        {
            string m = Member(gktype);
            string nearer = "SELECT 1 FROM ZB02_Hiber h2 INNER JOIN B01 b2 ON b2.B00 = h2.DmParentCod WHERE h2.DmCod = b.B00 AND h2.DmParentLev > 0"
                + (dw == null ? "" : " AND h2.DmParentLev < h.DmParentLev") + " AND " + string.Format(m, "b2");
            string place = dw == null ? "NOT EXISTS (" + nearer + ")"
                : "EXISTS (SELECT 1 FROM ZB02_Hiber h WHERE h.DmCod = b.B00 AND h.DmParentCod = @dw AND h.DmParentLev > 0 AND NOT EXISTS (" + nearer + "))";
            string sql = "SELECT b.B00 AS dmcod, IFNULL(z.DmCpt, b.B0101) AS dmcpt, IFNULL(z.DmCpt, b.B0101) AS titlevalue, z.DmLevCod AS dmlevcod,"
                + " z.InpAbr AS InpAbr, IFNULL(z.InpFrq, b.InpFrq) AS inpFrq, 'DW' AS nodetype, 'DW' AS dwtype, '1' AS canEdit,"
                + " CASE WHEN EXISTS (SELECT 1 FROM ZB02_Hiber hc INNER JOIN B01 b3 ON b3.B00 = hc.DmCod WHERE hc.DmParentCod = b.B00 AND hc.DmParentLev > 0 AND "
                + string.Format(m, "b3") + ") THEN '1' ELSE '0' END AS haschild"
                + " FROM B01 b LEFT JOIN ZB02 z ON z.DmCod = b.B00 INNER JOIN (" + UserRight.GetUnitRight() + ") ur ON ur.B00 = b.B00"
                + " WHERE " + string.Format(m, "b") + " AND " + place + " ORDER BY inpFrq";
            return Query(sql, gk, dw, nodeid);
        }

        // group codes of a hierarchical scheme (JB04/JB05): top codes, or the children of @gk
        private DataTable Groups(string table, string gk)
        {
            string sql = "SELECT j.Dmcod AS dmcod, j.DmCpt AS dmcpt, j.DmCpt AS titlevalue, j.DmLevCod AS dmlevcod, j.InpAbr AS InpAbr,"
                + " j.InpFrq AS inpFrq, 'GK' AS nodetype, 'GK' AS dwtype, '1' AS canEdit, '1' AS haschild FROM " + table + " j"
                + " LEFT JOIN " + table + "_Hiber h ON h.Dmcod = j.Dmcod WHERE "
                + (gk == null ? "IFNULL(h.DmParentCod, '') = ''" : "h.DmParentCod = @gk") + " ORDER BY j.InpFrq";
            return Query(sql, gk, null, null);
        }

        private static DataTable Query(string sql, string gk, string dw, string nodeid)
        {
            return DataSource.ExecuteQueryDs(sql, new MySqlParameter[] { new MySqlParameter("@gk", gk ?? ""),
                new MySqlParameter("@dw", dw ?? ""), new MySqlParameter("@node", nodeid ?? "") }).Tables[0];
        }

        private static DataTable Append(DataTable a, DataTable b)
        {
            foreach (DataRow r in b.Rows) a.ImportRow(r);
            return a;
        }

        public DataTable GetDanWeiGuiKou1(string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para)
        {
            string sql = "SELECT j.Dmcod AS dmcod, j.DmCpt AS dmcpt, j.DmCpt AS titlevalue, j.DmLevCod AS dmlevcod, j.InpAbr AS InpAbr,"
                + " j.InpFrq AS inpFrq, 'GK' AS nodetype, '1' AS canEdit, CASE WHEN EXISTS (SELECT 1 FROM B01_JB02_R r WHERE r.Dmcod = j.Dmcod"
                + " AND r.NodeID = @node) THEN '1' ELSE '0' END AS haschild FROM JB02 j WHERE j.NodeID = @node ORDER BY j.InpFrq";
            return Query(sql, null, null, nodeid);
        }

        public DataTable GetDanWeiGuiKou2(string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Groups("JB04", null); }
        public DataTable GetDanWeiGuiKou3(string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Groups("JB05", null); }

        public DataTable GetDanWeiGuiKou2_Sub(string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para)
        {
            return Append(Groups("JB04", guikou), Units("gk2", guikou, null, nodeid));
        }

        public DataTable GetDanWeiGuiKou3_Sub(string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para)
        {
            return Append(Groups("JB05", guikou), Units("gk3", guikou, null, nodeid));
        }

        public DataTable GetGuiKou1DanWei(string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Units("gk1", guikou, null, nodeid); }
        public DataTable GetGuiKou1DanWei(string dwdmcod, string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Units("gk1", guikou, dwdmcod, nodeid); }
        public DataTable GetGuiKou2DanWei(string dwdmcod, string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Units("gk2", guikou, dwdmcod, nodeid); }
        public DataTable GetGuiKou3DanWei(string dwdmcod, string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Units("gk3", guikou, dwdmcod, nodeid); }
        public DataTable GetNoGuiKouDanWei(string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Units("none", null, null, nodeid); }
        public DataTable GetNoGuiKouSubDanWei(string dwdmcod, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return Units("none", null, dwdmcod, nodeid); }

        // top units of a JB02 group followed by its virtual units (dwtype DW_V)
        public DataTable GetGuiKou1DanWei_V(string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para)
        {
            string sql = "SELECT v.B00V AS dmcod, v.Name AS dmcpt, v.Name AS titlevalue, '' AS dmlevcod, '' AS InpAbr, v.PIndex AS inpFrq,"
                + " 'DW_V' AS nodetype, 'DW_V' AS dwtype, '1' AS canEdit, CASE WHEN EXISTS (SELECT 1 FROM B01Virtual_B00 vb WHERE vb.B00V = v.B00V)"
                + " THEN '1' ELSE '0' END AS haschild FROM B01Virtual v WHERE v.JB02Dmcod = @gk AND v.NodeID = @node ORDER BY v.PIndex";
            return Append(Units("gk1", guikou, null, nodeid), Query(sql, guikou, null, nodeid));
        }

        // the units of virtual unit dwdmcod
        public DataTable GetGuiKou1DanWei_V(string dwdmcod, string guikou, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para)
        {
            string sql = "SELECT b.B00 AS dmcod, IFNULL(z.DmCpt, b.B0101) AS dmcpt, IFNULL(z.DmCpt, b.B0101) AS titlevalue, z.DmLevCod AS dmlevcod,"
                + " z.InpAbr AS InpAbr, IFNULL(z.InpFrq, b.InpFrq) AS inpFrq, 'DW' AS nodetype, 'DW' AS dwtype, '1' AS canEdit, '0' AS haschild"
                + " FROM B01Virtual_B00 vb INNER JOIN B01 b ON b.B00 = vb.B00 LEFT JOIN ZB02 z ON z.DmCod = b.B00"
                + " INNER JOIN (" + UserRight.GetUnitRight() + ") ur ON ur.B00 = b.B00 WHERE vb.B00V = @dw ORDER BY inpFrq";
            return Query(sql, guikou, dwdmcod, nodeid);
        }

        // the first group code of a scheme, as a list of DataRow with column Dmcod
        public IList GetMinGuiKou1Dmcod() { return FirstCode("SELECT Dmcod FROM JB02 WHERE NodeID = @node ORDER BY InpFrq LIMIT 1"); }
        public IList GetMinGuiKou2Dmcod() { return FirstCode("SELECT j.Dmcod FROM JB04 j LEFT JOIN JB04_Hiber h ON h.Dmcod = j.Dmcod WHERE IFNULL(h.DmParentCod, '') = '' ORDER BY j.InpFrq LIMIT 1"); }
        public IList GetMinGuiKou3Dmcod() { return FirstCode("SELECT j.Dmcod FROM JB05 j LEFT JOIN JB05_Hiber h ON h.Dmcod = j.Dmcod WHERE IFNULL(h.DmParentCod, '') = '' ORDER BY j.InpFrq LIMIT 1"); }

        private static IList FirstCode(string sql)
        {
            IList list = new ArrayList();
            foreach (DataRow dr in Query(sql, null, null, UserRight.GetNodeId()).Rows) list.Add(dr);
            return list;
        }

        // The tree path that opens unit b00: "GK:<group>|...|DW:<ancestor>|DW:<b00>|" (group codes
        // from the top of a hierarchical scheme, then the unit's ancestors in the same group).
        public string GetDWExpandLevCod(string gktype, string b00)
        {
            string nodeid = UserRight.GetNodeId();
            string codeSql = gktype == "gk2" ? "SELECT BJXB0121 FROM B01 WHERE B00 = @dw"
                : gktype == "gk3" ? "SELECT BJXB0131 FROM B01 WHERE B00 = @dw"
                : "SELECT Dmcod FROM B01_JB02_R WHERE B00 = @dw AND NodeID = @node";
            DataTable t = Query(codeSql, null, b00, nodeid);
            string gk = t.Rows.Count > 0 ? t.Rows[0][0] + "" : "";
            string path = "";
            if (gk != "")
            {
                string hiber = gktype == "gk2" ? "JB04_Hiber" : gktype == "gk3" ? "JB05_Hiber" : null;
                for (string c = gk; c != "" && path.Length < 4000; )
                {
                    path = "GK:" + c + "|" + path;
                    if (hiber == null) break;
                    DataTable p = Query("SELECT IFNULL(DmParentCod, '') FROM " + hiber + " WHERE Dmcod = @gk", c, null, null);
                    c = p.Rows.Count > 0 ? p.Rows[0][0] + "" : "";
                }
            }
            string m = gk == "" ? Member("none") : Member(gktype);
            DataTable up = Query("SELECT h.DmParentCod FROM ZB02_Hiber h INNER JOIN B01 b ON b.B00 = h.DmParentCod WHERE h.DmCod = @dw AND h.DmParentLev > 0 AND "
                + string.Format(m, "b") + " ORDER BY h.DmParentLev DESC", gk, b00, nodeid);
            foreach (DataRow dr in up.Rows) path += "DW:" + dr[0] + "|";
            return path + "DW:" + b00 + "|";
        }
        // 066 query trees: the people in post at unit dwdmcod (A02 current posts), as leaf rows
        public DataTable GetDWPerson(string dwdmcod, string isEdit, string displayTemplateId)
        {
            return Query("SELECT a.A00, a.A0101 AS a0101, IFNULL(p.BJXA0202, 0) AS `排序`, IFNULL(p.A0215A, '') AS `现任职务` FROM A02 p"
                + " INNER JOIN A01 a ON a.A00 = p.A00 INNER JOIN (" + UserRight.GetPersonRight() + ") pr ON pr.A00 = a.A00"
                + " WHERE p.A0201B = @dw AND p.A0255 = '1' ORDER BY 3", null, dwdmcod, null);
        }

        // 066 statistics: SQL of the units to count (b00, gktype, lev), i.e. the units named in the
        // comma list tunitid (codes or "DW:code|" paths) with every unit below them (ZB02_Hiber).
        public string GetDanWeiGuiKou1_SubDanWei_Sql(string unitid, string tunitid, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return SubUnitsSql("gk1", tunitid); }
        public string GetDanWeiGuiKou2_SubDanWei_Sql(string unitid, string tunitid, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return SubUnitsSql("gk2", tunitid); }
        public string GetDanWeiGuiKou3_SubDanWei_Sql(string unitid, string tunitid, string nodeid, string groupid, string checkright, NewOrgTreeLoadPara para) { return SubUnitsSql("gk3", tunitid); }

        private static string SubUnitsSql(string gktype, string tunitid)
        {
            string ids = "";
            foreach (string part in (tunitid ?? "").Split(',', '|'))
            {
                string code = part.Substring(part.IndexOf(':') + 1).Trim();
                System.Guid g;
                if (System.Guid.TryParse(code, out g)) ids += (ids == "" ? "" : ",") + "'" + g + "'";
            }
            if (ids == "") ids = "''";
            return "SELECT b.B00, '" + gktype + "' AS gktype, 0 AS lev FROM B01 b WHERE b.B00 IN (" + ids + ")"
                + " UNION SELECT h.DmCod, '" + gktype + "', h.DmParentLev FROM ZB02_Hiber h WHERE h.DmParentCod IN (" + ids + ") AND h.DmParentLev > 0";
        }
    }
}
