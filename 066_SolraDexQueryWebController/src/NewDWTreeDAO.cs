/*
 * Builds the unit ("DW") nodes of a tree for one node id: either the top-level units the current
 * user may see, or the direct children of one unit. GetSubNode routes the request to GetRoot or
 * GetDW. Each of these assembles SQL text that joins unit, code and hierarchy tables with a rights
 * subquery from UserRight and a child-count subquery built by GetStrDWChildren. It runs the query
 * through DataSource.ExecuteQuery and maps each row to a NewOrgTree. Caller values go through
 * EscapeSql, while the rights SQL is inserted verbatim.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Web;
using SolraDex.BAP.Util;


namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// NewDWTreeDAO NewDWTreeDAO
    /// </summary>

    public class NewDWTreeDAO
    {
        public NewDWTreeDAO()
        {
        }

        /// <summary>
        /// Returns an ArrayList of NewOrgTree nodes; any NodeType other than the four handled
        /// values, including null, matches no case and yields the empty list created first.
        /// </summary>
        public IList GetSubNode(string NodeType, string DwDmCode, string nodeid, string groupid)
        {
            IList ilstSub = new ArrayList();
            switch (NodeType)
            {
                case "Root"://树的根节点,显示各选项根节点
                case "Node":
                case ""://第一次加载树，需要显示各选项根节点
                    ilstSub = GetRoot(nodeid, groupid);
                    break;
                case "DW"://单位
                    ilstSub = GetDW(DwDmCode, nodeid, groupid);
                    break;
            }
            return ilstSub;
        }


        //取树根节点
        private IList GetRoot(string nodeid, string groupid)
        {
            // The rights SQL is spliced into the query unescaped, so it must be a complete select
            // exposing a b00 column: it is joined as ur.b00 and also used as a not-in list.
            string rolelimit = UserRight.GetUnitRight();
            string vsysid = UserRight.GetSysID();
            // For system id 1051 the rights query is narrowed by passing nodeid; GetStrDWChildren
            // still uses the parameterless form, so child counts are not narrowed the same way.
            if (vsysid == "1051")
            {
                rolelimit = UserRight.GetUnitRight(nodeid);
            }
            // vifsub is SQL text, not a result; it becomes the left-joined ct table that gives
            // each parent code its count of visible children.
            string vifsub = GetStrDWChildren(nodeid);
            IList ilstRoot = new ArrayList();
            // A unit counts as a root when it is in the rights set and the row at its smallest
            // dmparentlev names a parent that is not in the rights set, so when both a unit and
            // its parent are permitted only the parent appears; isnull turns a missing ct row into
            // 0, making haschild 0, and distinct collapses duplicate join rows.
            string sql = "select distinct b01.b00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                         "from b01 " +
                         "inner join zb02 on b01.b00=zb02.dmcod " +
                         "inner join zb02_hiber s on b01.b00=s.dmcod " +
                         "inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + EscapeSql(nodeid) + "' " +
                         "inner join (select distinct self.dmcod from zb02_hiber self inner join ( " + rolelimit + " ) as ur on ur.b00=self.dmcod inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz group by sz.dmcod) t on t.dmcod=self.dmcod and t.lev=self.dmparentlev where self.dmparentcod not in ( " + rolelimit + " ) " +
                         ") as rightnofather on b01.b00 = rightnofather.dmcod left join (" + vifsub + ") as ct on ct.fdmcod=b01.b00 " +
                         "order by zb02.inpfrq ";
            DataTable taroot = DataSource.ExecuteQuery(sql);
            // An empty result skips the loop and returns an empty list.
            if (taroot.Rows.Count > 0)
            {
                foreach (DataRow dr in taroot.Rows)
                {
                    NewOrgTree objtreeNode = new NewOrgTree();
                    objtreeNode.NodeType = "DW";
                    objtreeNode.Group = groupid;
                    objtreeNode.Node = nodeid;
                    objtreeNode.TreeJb02Type = "0";
                    objtreeNode.GuiKou = string.Concat(dr["guikou"]);
                    objtreeNode.DmCpt = string.Concat(dr["dmcpt"]);
                    // Only the exact pair \r\n is stripped from the caption; a lone \n stays.
                    objtreeNode.DmCpt = objtreeNode.DmCpt.Replace("\r\n", "");
                    objtreeNode.DmCod = string.Concat(dr["dmcod"]);
                    objtreeNode.DmParentLev = string.Concat(dr["dmlevcod"]);
                    objtreeNode.InpAbr = string.Concat(dr["InpAbr"]);
                    objtreeNode.InpFrq = string.Concat(dr["inpFrq"]);
                    objtreeNode.titlevalue = string.Concat(dr["titlevalue"]);
                    objtreeNode.titlevalue = objtreeNode.titlevalue.Replace("\r\n", "");
                    // Any text except "0" counts as having children; the SQL only produces 0 or 1.
                    objtreeNode.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    ilstRoot.Add(objtreeNode);
                }
            }
            return ilstRoot;
        }
        //取单位
        private IList GetDW(string DwDmCode, string nodeid, string groupid)
        {
            // GetDW always uses the parameterless rights query, without GetRoot's system-1051
            // case.
            string rolelimit = UserRight.GetUnitRight();
            string vsubdw = GetStrDWChildren(nodeid);
             IList ilstRoot = new ArrayList();
             // Only direct children are returned: s.dmparentlev=1 with dmparentcod = DwDmCode
             // picks rows one level below that unit, so for A > B > C, expanding A yields B but
             // not C; the inner join to ur drops children outside the user's rights.
             string sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                          " FROM B01 " +
                          "inner join zb02_hiber s on b01.b00=s.dmcod "+
                          "inner join zb02 on b01.b00=zb02.dmcod "+
                          "inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='"+EscapeSql(nodeid)+"' "+
                          "inner join ( "+rolelimit+" ) as ur on ur.b00=b01.b00" +
                          " left join ("+vsubdw+") as ct on ct.fdmcod=b01.b00 " +
                          "where s.dmparentlev=1 and s.dmparentcod='" + EscapeSql(DwDmCode) + "' order by zb02.inpfrq";
             DataTable taroot = DataSource.ExecuteQuery(sql);
            if (taroot.Rows.Count > 0)
            {
                foreach (DataRow dr in taroot.Rows)
                {
                    // This mapping matches GetRoot's row by row; keep the two in step when
                    // changing either.
                    NewOrgTree objtreeNode = new NewOrgTree();
                    objtreeNode.NodeType = "DW";
                    objtreeNode.Group = groupid;
                    objtreeNode.Node = nodeid;
                    objtreeNode.TreeJb02Type = "0";
                    objtreeNode.GuiKou = string.Concat(dr["guikou"]);
                    objtreeNode.DmCpt = string.Concat(dr["dmcpt"]);
                    objtreeNode.DmCpt = objtreeNode.DmCpt.Replace("\r\n", "");
                    objtreeNode.DmCod = string.Concat(dr["dmcod"]);
                    objtreeNode.DmParentLev = string.Concat(dr["dmlevcod"]);
                    objtreeNode.InpAbr = string.Concat(dr["InpAbr"]);
                    objtreeNode.InpFrq = string.Concat(dr["inpFrq"]);
                    objtreeNode.titlevalue = string.Concat(dr["titlevalue"]);
                    objtreeNode.titlevalue = objtreeNode.titlevalue.Replace("\r\n", "");
                    objtreeNode.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    ilstRoot.Add(objtreeNode);
                }
            }
            return ilstRoot;
        }

        /// <summary>
        /// Builds, without running it, a grouped select of fdmcod (parent code) and subdwcount,
        /// counting direct children in the rights set where both parent and child have a b01_node_r
        /// row for nodeid; callers only test the count against zero, so duplicate join rows do not
        /// change haschild.
        /// </summary>
        private string GetStrDWChildren(string nodeid)
        {
            string rolelimit = UserRight.GetUnitRight();
            string sql = "select s.dmparentcod as fdmcod,count(*) as subdwcount FROM b01 inner join ("+rolelimit+") as ur on ur.b00=b01.b00 " +
                            " inner join zb02 on zb02.dmcod=b01.b00 "+
                            " inner join zb02_hiber s on b01.b00=s.dmcod " +
                            "inner join b01_node_r br on br.b00=s.dmparentcod " +
                            "inner join b01_node_r cbr on cbr.b00=s.dmcod " +
                            "where  s.dmparentlev=1 and br.Nodeid='"+EscapeSql(nodeid)+"' and cbr.nodeid='"+EscapeSql(nodeid)+"' group by s.dmparentcod ";
            return sql;
        }

        //SQL字符串转义
        private static string EscapeSql(string value)
        {
            // Doubling single quotes lets the value sit inside a '...' literal, e.g. a'b becomes
            // a''b; null becomes an empty string, so the query then compares against an empty
            // code.
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
