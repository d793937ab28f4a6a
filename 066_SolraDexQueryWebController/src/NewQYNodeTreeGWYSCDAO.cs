/*
 * Builds the child nodes of an organization tree one level at a time, for asynchronous expansion.
 * GetSubNode picks a builder from the node type and from nodejb02type. Each builder puts together
 * one multi-statement SQL batch and runs it through SolraDex.Query.DataSource.ExecuteQuery, then
 * maps each row into a NewOrgTreeGWYSC item. Each batch first fills #tempUserright, #tempChildNode
 * and #tempAllNode. The SQL fragments returned by GetNodeChildrenDWStr, GetGKStrDWChildren and
 * GetDWStrDWChildren read those temp tables, so a fragment only works inside a batch that created
 * them first. The one exception is the root of the nodejb02type "1" tree, which is handed to
 * NewOrgTreeGWYSCDAO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Security.Principal;
using System.Security.Cryptography;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// Holds no fields, so each call builds its own SQL text and result list, and calls share no
    /// state.
    /// </summary>
    public class NewQYNodeTreeGWYSCDAO
    {
        /// <summary>
        /// 根据节点id和部门的大类查找该节点下的子节点,用于异步请求数据
        /// </summary>
        /// <param name="nodeid">节点id</param>
        /// <param name="nodejb02type">部门大类：1本机关</param>
        /// <returns></returns>
        public IList GetSubNode(string nodetype, string groupid, string nodeid,string GuiKou, string DwDmCode, string nodejb02type,string Isvirtual)
        {
            // These three values are embedded inside '...' literals in the SQL text, so their
            // single quotes are doubled first. groupid and Isvirtual are never written into SQL
            // here; Isvirtual is only compared with "1".
            nodeid = EscapeSql(nodeid);
            GuiKou = EscapeSql(GuiKou);
            DwDmCode = EscapeSql(DwDmCode);
            // Any node type not matched below leaves this empty list as the result.
            IList subnode = new ArrayList();
            switch (nodetype)
            {
                // An empty node type is handled like "Root". For example, nodetype "" with
                // nodejb02type "2" goes to GetDWRoot, and with "1" it goes to GetGKRoot.
                case "Root":
                case "":                  
                    subnode = nodejb02type=="1"? GetGKRoot(nodeid, groupid): GetDWRoot(nodeid, groupid);
                    break;
                case "GK":
                    subnode = GetGKDW(GuiKou, nodeid, groupid, Isvirtual);
                    break;
                case "DW":
                    // A "DW" node expands in one of two ways. Under nodejb02type "1" it expands
                    // within its GuiKou; otherwise it expands by the unit hierarchy alone.
                    subnode = nodejb02type=="1"? GetGKSubDW(GuiKou, DwDmCode, nodeid, groupid): GetSubDW(DwDmCode, nodeid, groupid);
                    break;
                // "DW_V" is the dwtype that GetGKDW gives to virtual-unit rows. These rows expand
                // through GetDW_V whatever nodejb02type is.
                case "DW_V":
                    subnode = GetDW_V(GuiKou, DwDmCode, nodeid, groupid);
                    break;
                default:
                    break;
            }
            return subnode;
        }

        /// <summary>
        /// Returns null for null; otherwise every ' becomes '', so a'b becomes a''b.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns a SELECT with eight columns: dmcod, dmcpt, titlevalue, guikou, dmlevcod, InpAbr,
        /// Inpfrq and haschild. They come in the same order as the SELECTs in GetGKSubDW, GetDW_V
        /// and GetSubDW, which lets those methods UNION this text onto their own. It lists the
        /// level-1 children of DwDmcod that are in the user-right table and belong to the
        /// child-node unit set.
        /// </summary>
        private string GetNodeChildrenDWStr(string nodeid, string DwDmcod)
        {
            // This is the child-node unit set: units with BJXB0199='1' whose pk=1 link points at a
            // node in #tempChildNode. Added to them are units with a pk=0 link into #tempChildNode
            // whose pk=1 node lies outside #tempAllNode.
            string index = "select b01.b00 from b01 inner join b01_node_r br1 on br1.b00=b01.b00 and br1.pk=1 inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid where b01.BJXB0199='1' "
            + "union "
            + "select b01.b00 from b01 inner join b01_node_r pk1 on pk1.b00=b01.b00 "
            + "inner join (select distinct b00 from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 on pk0.b00 = pk1.b00 where b01.BJXB0199='1' and pk1.pk=1 and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";

            // Counts, for each parent, the level-1 children in the unit set above where both
            // parent and child link to some node in #tempAllNode. A parent with no count gets null
            // from the left join, and isnull turns that into haschild 0.
            string childhassubdw = "select s.dmparentcod as fdmcod,count(*) as subdwcount FROM b01 inner join zb02 on zb02.dmcod=b01.b00  inner join zb02_hiber s on b01.b00=s.dmcod "
            + " inner join b01_node_r br on br.b00=s.dmparentcod inner join #tempAllNode bra on bra.nodeid=br.nodeid "
            + " inner join b01_node_r cbr on cbr.b00=s.dmcod inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid where "
            + " s.dmparentlev=1 and s.dmcod in (" + index + ") group by s.dmparentcod ";

            // DwDmcod is quoted straight into the WHERE clause, so callers must pass it already
            // escaped. GetSubNode does this through EscapeSql.
            string strsql = " select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild   "
                    + "  FROM B01 inner join #tempUserright as ur on ur.b00=b01.b00 inner join zb02 on zb02.dmcod = b01.b00 "
                    + "  inner join zb02_hiber on zb02_hiber.dmcod = zb02.dmcod "
                    + "  inner join ("+ index + ") as pkDW on pkDW.b00 = b01.b00 "
                    + " left join (" + childhassubdw + ") as ct on ct.fdmcod=b01.b00 "
                    + "  where zb02_hiber.dmparentcod ='" + DwDmcod + "' and zb02_hiber.dmparentlev=1 ";

            return strsql;
        }

        /// <summary>
        /// Does no SQL itself. It passes nodeid and groupid, along with fixed empty strings and
        /// "0", to NewOrgTreeGWYSCDAO.GetSubNode and returns that list unchanged.
        /// </summary>
        private IList GetGKRoot(string nodeid, string groupid)
        {
            NewOrgTreeGWYSCDAO ds = new NewOrgTreeGWYSCDAO();
            IList list = ds.GetSubNode("", "", "", "0", nodeid, groupid);
            return list;
        }

        /// <summary>
        /// Lists the units attached to GuiKou at nodeid through b01_jb02_r that are also in the
        /// user-right table. A unit is dropped when one of its hierarchy parents is also attached
        /// to the same GuiKou and node and is also in the right table, so only the top units within
        /// the GuiKou remain. Rows keep dmparentlev 0 or 1, and they are sorted by InpFrq.
        /// </summary>
        private IList GetGKDW(string GuiKou, string nodeid, string groupid,string Isvirtual)
        {
            IList list = new ArrayList();
            string rightstr = UserRightGWYSC.GetUnitRight();
            string children = UserRightGWYSC.GetNodeChildren(nodeid, false);
            // GetNodeChildren gives a comma-separated list, and each item is wrapped in quotes for
            // the IN clause, so a,b becomes 'a','b'. An empty list becomes '', which matches no
            // real node id.
            children = "'" + children.Replace(",", "','") + "'";

            string childrenGK = GetGKStrDWChildren(nodeid, GuiKou);
            //虚拟单位
            string JB01Dmcod = UserRightGWYSC.GetJB01Dmcod();
            string VirtualDW = "";
            // With virtual units on, real units that belong to a virtual unit for this node and
            // GuiKou are left out. Each such virtual unit is unioned in as one row with dwtype
            // 'DW_V' and haschild '1'. Its Inpfrq is the smallest Inpfrq among its members, so
            // under the final order by InpFrq it sorts where its earliest member would have been.
            // Both sides of the union must keep nine columns in the same order.
            if (Isvirtual == "1" && JB01Dmcod != "")
            {
                VirtualDW = " and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='" + nodeid + "'  and B01Virtual.jb01dmcod in (" + JB01Dmcod + ") and B01Virtual.jb02dmcod='"+ GuiKou + "' ) "
                + " union select B01Virtual.b00v as dmcod ,[name] as dmcpt ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as dwtype "
                + " from B01Virtual inner join (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual inner join "
                + " B01Virtual_B00  on B01Virtual.b00v = B01Virtual_B00.b00v and B01Virtual.jb01dmcod in (" + JB01Dmcod + ") and B01Virtual.jb02dmcod='" + GuiKou + "' and B01Virtual.nodeid='" + nodeid + "'"
                + "  inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod group by B01Virtual.b00v ) B01Virtual_inpfrq on B01Virtual.b00v = B01Virtual_inpfrq.b00v ";

            }

            // The temp tables are created before the main SELECT because childrenGK reads them.
            // #tempAllNode is the child nodes plus nodeid itself, and this is what lets the
            // fragments tell child-node links apart from links elsewhere.
            string strsql = "select * into #tempUserright from (" + rightstr + ") tempUserright ;select * into #tempChildNode from (select nodeid from z_nodetree where nodeid in (" + children + ")) temchild;select * into #tempAllNode from #tempChildNode ;insert into #tempAllNode(nodeid) values('" + nodeid + "');"
                     + " select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as dwtype   "
                     + " FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + nodeid + "' and bn.dmcod='" + GuiKou + "'"
                     + " inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod "
                     + " inner join #tempUserright as ur on ur.b00=b01.b00 "
                     + " inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + nodeid + "' and b1.dmcod='" + GuiKou + "' inner join #tempUserright as ur1 on ur1.b00=b1.b00 INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + nodeid + "' and b2.dmcod='" + GuiKou + "' inner join #tempUserright as ur2 on ur2.b00=b2.b00 ))as zut on zut.dmcod=b01.b00 "
                     + " left join (" + childrenGK + ") as ct on ct.fdmcod=b01.b00 where ((s.dmparentlev='0') or (s.dmparentlev='1'))  "
                     + VirtualDW
                     + " order by InpFrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";
            DataTable dt = SolraDex.Query.DataSource.ExecuteQuery(strsql);
            // No rows gives an empty list, never null.
            if (dt.Rows.Count > 0)
            {

                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    // This takes 'DW' or 'DW_V' from the query. GetSubNode dispatches on this
                    // value when the node is expanded later.
                    node.NodeType = dr["dwtype"] + "";
                    node.GuiKou = dr["guikou"] + "";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";//1表示行政组织树
                    node.DmCpt = dr["dmcpt"] + "";
                    // Only CR LF pairs are removed; a lone CR or LF stays in the caption.
                    node.DmCpt = node.DmCpt.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.DmCod = dr["dmcod"] + "";
                    // DmParentLev is filled from zb02.dmlevcod, not from zb02_hiber.dmparentlev.
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    // Any value other than "0" counts as having children. That includes an empty
                    // string from DBNull and the '1' written for virtual units.
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// Lists the children of DwDmcod within GuiKou at nodeid that have a pk=1 node link and are
        /// in the user-right table. A unit is placed only under the parent at its smallest
        /// dmparentlev, counting only parents attached to GuiKou at nodeid with BJXB0199='1'. For
        /// example, unit X with parent P at level 1 and Q at level 2, both attached, gives lev 1,
        /// so X appears under P only. Children from child nodes are then unioned in through
        /// GetNodeChildrenDWStr.
        /// </summary>
        private IList GetGKSubDW(string GuiKou, string DwDmcod, string nodeid, string groupid)
        {
            IList list = new ArrayList();
            string rightstr = UserRightGWYSC.GetUnitRight();
            string childrenGK = GetGKStrDWChildren(nodeid, GuiKou);
            string childrenDW = GetNodeChildrenDWStr(nodeid, DwDmcod);
            string children = UserRightGWYSC.GetNodeChildren(nodeid, false);
            children = "'" + children.Replace(",", "','") + "'";

            // The union with childrenDW happens before the order by, so the sort by zb02.InpFrq
            // covers both sources. After the union, duplicate rows from the two sources collapse.
            string strsql = "select * into #tempUserright from (" + rightstr + ") tempUserright ;select * into #tempChildNode from (select nodeid from z_nodetree where nodeid in (" + children + ")) temchild;select * into #tempAllNode from #tempChildNode ;insert into #tempAllNode(nodeid) values('" + nodeid + "');"
                     + " select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild   "
                     + " FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='"+nodeid+"'"
                   + "inner join b01_node_r br on b01.b00=br.b00 and br.Nodeid='" + nodeid + "' and br.pk=1"
                     + "inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod   "
                     + "inner join #tempUserright as ur on ur.b00=b01.b00 "
                     + "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz "
                     + " inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='" + nodeid + "'"
                     + " inner join b01_jb02_r sb on sb.b00=sz.dmparentcod and b.nodeid='" + nodeid + "' and sb.dmcod='" + GuiKou + "' and b.dmcod='" + GuiKou + "'"
                     + " inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1' group by sz.dmcod)"
                     + "as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev "
                     + "left join (" + childrenGK + ") as ct on ct.fdmcod=b01.b00 where s.dmparentcod='" + DwDmcod + "' union " + childrenDW + "order by zb02.InpFrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";
            // ExecuteQuery runs the whole batch, and the rows returned are those of the one SELECT
            // in it.
            DataTable dt = SolraDex.Query.DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    // All rows here become "DW" nodes, so expanding them again goes to GetGKSubDW.
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";//1表示行政组织树
                    node.GuiKou = dr["guikou"] + "";
                    node.DmCpt = dr["dmcpt"] + "";
                    node.DmCpt = node.DmCpt.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.DmCod = dr["dmcod"] + "";
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// Lists the member units of the virtual unit whose b00v is DwDmcod. Members must have a
        /// pk=1 link to nodeid and be in the user-right table. Their haschild comes from
        /// GetGKStrDWChildren. Units from GetNodeChildrenDWStr for the same DwDmcod are unioned in.
        /// </summary>
        private IList GetDW_V(string GuiKou, string DwDmcod, string nodeid, string groupid)
        {
            IList list = new ArrayList();
            string rightstr = UserRightGWYSC.GetUnitRight();
            string childrenGK = GetGKStrDWChildren(nodeid, GuiKou);
            string childrenDW =  GetNodeChildrenDWStr(nodeid, DwDmcod);

            // GetNodeChildren is called with false here, as in the other branches apart from
            // GetDWRoot.
            string children = UserRightGWYSC.GetNodeChildren(nodeid, false);
            children = "'" + children.Replace(",", "','") + "'";
            string strOrg = "select * into #tempUserright from (" + rightstr + ") tempUserright ;select * into #tempChildNode from (select nodeid from z_nodetree where nodeid in (" + children + ")) temchild;select * into #tempAllNode from #tempChildNode ;insert into #tempAllNode(nodeid) values('" + nodeid + "');"
                       + " select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild   "
                       + " FROM B01 inner join B01Virtual_B00 on b01.b00=B01Virtual_B00.b00 and B01Virtual_B00.b00v ='" + DwDmcod + "'"
                       + " inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + nodeid + "'"
                       + " inner join b01_node_r br on b01.b00=br.b00 and br.Nodeid='" + nodeid + "' and br.pk='1' "
                       + " inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod "
                       + " inner join #tempUserright as ur on ur.b00=b01.b00 "
                       + " left join (" + childrenGK + ") as ct on ct.fdmcod=b01.b00 "
                       + " union " + childrenDW + "order by zb02.Inpfrq ";

            // The member rows are built as ordinary "DW" nodes, so expanding a member goes back
            // through GetSubNode's "DW" case.
            DataTable dt = SolraDex.Query.DataSource.ExecuteQuery(strOrg);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";//1表示行政组织树
                    node.GuiKou = dr["guikou"] + "";
                    node.DmCpt = dr["dmcpt"] + "";
                    node.DmCpt = node.DmCpt.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.DmCod = dr["dmcod"] + "";
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }
            return list;
        }   

        /// <summary>
        /// Returns a SELECT of fdmcod and subdwcount from two unioned parts. The first counts the
        /// children, at any level, of parents where both parent and child are attached to GuiKou at
        /// nodeid and the child is in the right table. The second counts level-1 children in the
        /// child-node unit set, as GetNodeChildrenDWStr does. A parent found in both parts gives
        /// two join rows, but each maps to haschild 1, and the outer select distinct merges them.
        /// </summary>
        private string GetGKStrDWChildren(string nodeid, string GuiKou)
        {
            // This text must stay the same as the unit set in GetNodeChildrenDWStr and
            // GetDWStrDWChildren. Otherwise haschild could say true for a node whose expansion
            // lists nothing, or the reverse.
            string NodeChildrenDW = "select b01.b00 from b01 inner join b01_node_r br1 on br1.b00=b01.b00 and br1.pk=1 inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid where b01.BJXB0199='1' "
            + "union "
            + "select b01.b00 from b01 inner join b01_node_r pk1 on pk1.b00=b01.b00 "
            + "inner join (select distinct b00 from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 on pk0.b00 = pk1.b00 where b01.BJXB0199='1' and pk1.pk=1 and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";

            string childhassubdw = "select distinct s.dmparentcod as fdmcod,count(*) as subdwcount FROM B01 inner join #tempUserright bur on bur.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00  inner join zb02_hiber s on b01.b00=s.dmcod "
            + " inner join b01_jb02_r br on br.b00=s.dmparentcod and br.dmcod='" + GuiKou + "' and br.nodeid='" + nodeid + "' inner join b01_jb02_r cbr on cbr.b00=s.dmcod and cbr.dmcod='" + GuiKou + "' and cbr.nodeid='" + nodeid + "' group by s.dmparentcod "
            + " union select s.dmparentcod as fdmcod,count(*) as subdwcount FROM b01 inner join #tempUserright bur on bur.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00  inner join zb02_hiber s on b01.b00=s.dmcod "
            + " inner join b01_node_r br on br.b00=s.dmparentcod inner join #tempAllNode bra on bra.nodeid=br.nodeid "
            + " inner join b01_node_r cbr on cbr.b00=s.dmcod inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid where "
            + " s.dmparentlev=1 and s.dmcod in (" + NodeChildrenDW + ") group by s.dmparentcod ";
            return childhassubdw;
        }


        /// <summary>
        /// Builds the first level of the unit tree: units linked to nodeid and in the user-right
        /// table whose parent at their smallest dmparentlev is not in that table. For example, if
        /// the rights cover B and its level-1 child C, C is left out because B is visible, and B is
        /// listed when its own nearest parent is not covered. Units with no zb02_hiber row are
        /// dropped by the inner join.
        /// </summary>
        private IList GetDWRoot(string nodeid,string groupid)
        {
            string rightstr = UserRightGWYSC.GetUnitRight();
            string childrenDW = GetDWStrDWChildren(nodeid);
            IList list = new ArrayList();
            // This is the only branch that passes true to GetNodeChildren.
            string children = UserRightGWYSC.GetNodeChildren(nodeid, true);
            children = "'" + children.Replace(",", "','") + "'";
            string strsql = "select * into #tempUserright from (" + rightstr + ") tempUserright ;select * into #tempChildNode from (select nodeid from z_nodetree where nodeid in (" + children + ")) temchild;select * into #tempAllNode from #tempChildNode ;insert into #tempAllNode(nodeid) values('" + nodeid + "');"
                     + "select distinct b01.b00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild from b01 "
                     + "inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + nodeid + "'"
                     + "inner join (select distinct self.dmcod from zb02_hiber self "
                     + "inner join #tempUserright as ur on ur.b00=self.dmcod "
                     + "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz group by sz.dmcod) t on t.dmcod=self.dmcod and t.lev=self.dmparentlev "
                     + " where self.dmparentcod not in ( select distinct b00 from  #tempUserright) ) as rightnofather on b01.b00 = rightnofather.dmcod " 

                     + "left join (" + childrenDW + ") as ct on ct.fdmcod=b01.b00 order by zb02.inpfrq;  drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";
            // The result is sorted by zb02.inpfrq and holds one row per unit, thanks to select
            // distinct.
            DataTable dt = SolraDex.Query.DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    // Rows become "DW" nodes, so expanding one later goes to GetSubDW unless
                    // nodejb02type is "1".
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "0";//1表示行政组织树
                    node.GuiKou = dr["guikou"] + "";
                    node.DmCpt = dr["dmcpt"] + "";
                    node.DmCpt = node.DmCpt.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.DmCod = dr["dmcod"] + "";
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// Lists the direct children of DwDmcod, meaning those with dmparentlev 1, that are linked
        /// to nodeid and in the user-right table. It unions in the child-node units from
        /// GetNodeChildrenDWStr, and haschild comes from GetDWStrDWChildren.
        /// </summary>
        private IList GetSubDW(string DwDmcod, string nodeid,string groupid)
        {
            IList list = new ArrayList();
            string strjb = UserRightGWYSC.GetUnitRight();
            string childhassubdw = GetDWStrDWChildren(nodeid);
            string childrenDW = GetNodeChildrenDWStr(nodeid, DwDmcod);
            
            string children = UserRightGWYSC.GetNodeChildren(nodeid, false);
            children = "'" + children.Replace(",", "','") + "'";

            // The right SQL, the child-node list and nodeid fill the temp tables first, because
            // both childhassubdw and childrenDW read them.
            string strsql = "select * into #tempUserright from ("+strjb+") tempUserright ;select * into #tempChildNode from (select nodeid from z_nodetree where nodeid in ("+children+")) temchild;select * into #tempAllNode from #tempChildNode ;insert into #tempAllNode(nodeid) values('" + nodeid + "');"
                          + "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  "
                         + " FROM B01 inner join zb02_hiber s on b01.b00=s.dmcod inner join zb02 on b01.b00=zb02.dmcod inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + nodeid + "' inner join #tempUserright as ur on ur.b00=b01.b00 left join (" + childhassubdw + ") as ct on ct.fdmcod=b01.b00 where s.dmparentlev=1 and s.dmparentcod='" + DwDmcod + "' union " + childrenDW + "order by zb02.inpfrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";
            DataTable dt = SolraDex.Query.DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    // Every row becomes a "DW" node, so the tree can be drilled down one hierarchy
                    // level per expansion.
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "0";//1表示行政组织树
                    node.GuiKou = dr["guikou"] + "";
                    node.DmCpt = dr["dmcpt"] + "";
                    node.DmCpt = node.DmCpt.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.DmCod = dr["dmcod"] + "";
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace(((char)13).ToString() + ((char)10).ToString(), "");
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns per-parent counts of level-1 children in the user-right table, from two unioned
        /// parts. The first covers parents and children both linked directly to nodeid. The second
        /// covers pairs linked to any node in #tempAllNode, where the child is also in the
        /// child-node unit set below.
        /// </summary>
        private string GetDWStrDWChildren(string nodeid)
        {
            // This text repeats the unit set in GetNodeChildrenDWStr and GetGKStrDWChildren. A
            // change here must be made in all three, so that haschild keeps matching what the next
            // expansion returns.
            string NodeChildrenDW = "select b01.b00 from b01 inner join b01_node_r br1 on br1.b00=b01.b00 and br1.pk=1 inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid where b01.BJXB0199='1' "
            + "union "
            + "select b01.b00 from b01 inner join b01_node_r pk1 on pk1.b00=b01.b00 "
            + "inner join (select distinct b00 from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 on pk0.b00 = pk1.b00 where b01.BJXB0199='1' and pk1.pk=1 and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";


            // Only parents with at least one counted child come out of this query. Every other
            // parent falls back to null in the caller's left join and shows haschild 0.
            string childhassubdw = "select s.dmparentcod as fdmcod,count(*) as subdwcount FROM b01 inner join #tempUserright as bur on bur.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00  inner join zb02_hiber s on b01.b00=s.dmcod "
            + " inner join b01_node_r br on br.b00=s.dmparentcod and br.NodeID='" + nodeid + "' inner join b01_node_r cbr on cbr.b00=s.dmcod and cbr.NodeID='" + nodeid + "' where "
            + " s.dmparentlev=1 group by s.dmparentcod "
            + " union select s.dmparentcod as fdmcod,count(*) as subdwcount FROM b01 inner join #tempUserright as bur on bur.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00  inner join zb02_hiber s on b01.b00=s.dmcod "
            + " inner join b01_node_r br on br.b00=s.dmparentcod inner join #tempAllNode bra on bra.nodeid=br.nodeid "
            + " inner join b01_node_r cbr on cbr.b00=s.dmcod inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid where "
            + " s.dmparentlev=1 and s.dmcod in (" + NodeChildrenDW + ") group by s.dmparentcod ";
            return childhassubdw;
        }
    }
}
