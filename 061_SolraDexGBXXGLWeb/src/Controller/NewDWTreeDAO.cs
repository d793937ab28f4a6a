/*
 * Builds one level of a unit tree for a node whose tree type is "0". GetSubNode picks either the
 * top level or the direct children of one unit. Both queries combine the user's unit-rights SQL
 * from UserRight.GetUnitRight() with the b01_node_r rows for the node, and left-join the
 * child-count fragment from GetStrDWChildren to set a has-children flag. Every returned row
 * becomes a NewOrgTree with NodeType "DW" and TreeJb02Type "0", ordered by zb02.inpfrq. Each call
 * rebuilds and runs its SQL; nothing is kept between calls.
 */
using System;
using System.Data;
using SolraDex.DBLog;
using SolraDex.Security;
using System.Data.OleDb;
using SolraDex.BAP.Util;
using MySql.Data.MySqlClient;
using System.Collections;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 根据一个单位节点（归口），去除节点对应的会计部门，剩余的机构算作单位，构造单位树；
    /// </summary>
    public class NewDWTreeDAO
    {
        public NewDWTreeDAO()
        {
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. ab'c becomes
        /// ab''c; concatenating with "" first turns null into an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value + "").Replace("'", "''");
        }

        public IList GetSubNode(string NodeType, string DwDmCode, string nodeid, string groupid)
        {
            IList Organization_list = new ArrayList();
            // Any type other than "Root", "" or "DW" falls to default and returns the empty
            // ArrayList; DwDmCode is only read in the "DW" case.
            switch (NodeType)
            {
                case "Root"://取得最顶层根节点
                case "":
                    Organization_list = GetRoot(nodeid, groupid);
                    break;
                case "DW"://取得下级单位列表
                    Organization_list = GetDW(DwDmCode, nodeid, groupid);
                    break;
                default:
                    break;
            }

            return Organization_list;
        }

        /// <summary>
        /// 取得根节点
        /// </summary>
        /// <returns></returns>
        private IList GetRoot(string nodeid, string groupid)
        {
            // The rights query is spliced in twice below, once as a derived table joined on b00
            // and once inside NOT IN, so it must be a complete select that works in both places.
            string strStrDWCount = UserRight.GetUnitRight();
            string strStrDWChildren = GetStrDWChildren(nodeid);
            IList list = new ArrayList();
            string sql = "";

            // Keeps the units linked to nodeid that the user may see and whose zb02_hiber row with
            // the smallest dmparentlev has a dmparentcod outside the rights set, i.e. the highest
            // visible units. Example: if the user sees B and its child C but not B's parent A,
            // only B is returned here and C is listed when B is expanded.
            sql = "select distinct b01.b00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild from b01 inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + EscapeSql(nodeid) + "' inner join (select distinct self.dmcod from zb02_hiber self inner join ( " + strStrDWCount + " ) as ur on ur.b00=self.dmcod inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz group by sz.dmcod) t on t.dmcod=self.dmcod and t.lev=self.dmparentlev where self.dmparentcod not in ( " + strStrDWCount + " ) ) as rightnofather on b01.b00 = rightnofather.dmcod left join (" + strStrDWChildren + ") as ct on ct.fdmcod=b01.b00 order by zb02.inpfrq ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "DW";                    
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "0";
                    node.GuiKou = dr["guikou"] + "";
                    node.DmCpt = dr["dmcpt"] + "";
                    // Only the exact \r\n pair is removed; a lone \r or \n stays in the caption.
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = dr["dmcod"] + "";
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    // The SQL case yields 0 or 1, so the flag is false only for the text "0"; any
                    // other value, including a DBNull that reads as an empty string, counts as
                    // true.
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }

            return list;
        }

        /// <summary>
        /// 当前节点在B01中的dmcod,及该节点下辖的机构
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private IList GetDW(string DwDmCode, string nodeid, string groupid)
        {
            string strStrDWCount = UserRight.GetUnitRight();
            string strStrDWChildren = GetStrDWChildren(nodeid);
            IList list = new ArrayList();
            string sql = "";

            ///取出b01中dmcod=DwDmCode的所有下级单位
            sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  FROM B01 inner join zb02_hiber s on b01.b00=s.dmcod inner join zb02 on b01.b00=zb02.dmcod inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + EscapeSql(nodeid) + "' inner join ( " + strStrDWCount + " ) as ur on ur.b00=b01.b00 left join (" + strStrDWChildren + ") as ct on ct.fdmcod=b01.b00 where s.dmparentlev=1 and s.dmparentcod='" + EscapeSql(DwDmCode) + "' order by zb02.inpfrq";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "DW";                    
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "0";
                    node.GuiKou = dr["guikou"] + "";
                    node.DmCpt = dr["dmcpt"] + "";
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = dr["dmcod"] + "";
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// 当前节点的下级单位b00中，prentdmcod，重复prentdmcod的个数
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        private string GetStrDWChildren(string nodeid)
        {
            // Returns SQL text, not data: callers embed it as a derived table and left join it on
            // fdmcod.
            string strStrDWCount = UserRight.GetUnitRight();
            // Counts, per parent code, the direct children (dmparentlev 1) that are in the rights
            // set, with both parent and child linked to nodeid in b01_node_r. A parent with no
            // such child has no row, so the caller's isnull turns the missing count into 0.
            // Example: parent P with visible children A and B gives the row (P, 2), and P gets
            // haschild 1.
            string strStrDWChildren = "select s.dmparentcod as fdmcod,count(*) as subdwcount FROM b01 inner join (" + strStrDWCount + ") as ur on ur.b00=b01.b00  inner join zb02 on zb02.dmcod=b01.b00  inner join zb02_hiber s on b01.b00=s.dmcod inner join b01_node_r br on br.b00=s.dmparentcod inner join b01_node_r cbr on cbr.b00=s.dmcod where  s.dmparentlev=1 and br.Nodeid='" + EscapeSql(nodeid) + "' and cbr.nodeid='" + EscapeSql(nodeid) + "' group by s.dmparentcod ";
            return strStrDWChildren;
        }
    }
}
