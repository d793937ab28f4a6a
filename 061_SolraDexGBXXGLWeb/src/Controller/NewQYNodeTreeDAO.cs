/*
 * Builds the child nodes of an organisation tree: GetSubNode picks a query builder from the node
 * type, and each builder runs one multi-statement SQL batch through DataSource.ExecuteQuery and
 * maps every row to a NewOrgTree. Each batch first fills #tempUserright from the text returned by
 * UserRight.GetUnitRight. It then fills #tempChildNode with the z_nodetree rows named in the
 * node's children list, and #tempAllNode with those rows plus the node itself. The helper builders
 * GetNodeChildrenDWStr, GetGKStrDWChildren and GetDWStrDWChildren return SQL that reads those temp
 * tables, so their text only runs inside a batch that creates the tables first. nodejb02type "1"
 * leads to the GK-based queries and any other value to the DW-based ones, and each returned node
 * records the branch in TreeJb02Type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class NewQYNodeTreeDAO
    {
        /// <summary>
        /// Dispatches on nodetype: "Root" or empty loads a root level, "GK" lists units for GuiKou,
        /// "DW" lists sub-units of DwDmCode, and "DW_V" lists the members of a virtual unit. Any
        /// other nodetype, including null, matches no case and returns an empty ArrayList. For
        /// example, nodetype "DW" with nodejb02type "0" calls GetSubDW(DwDmCode, nodeid, groupid).
        /// Isvirtual is passed on only in the "GK" case.
        /// </summary>
        public IList GetSubNode(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode, string nodejb02type,string Isvirtual)
        {
            IList ilist = new ArrayList();
            switch (nodetype)
            {
                case "Root":
                case "":
                    if (nodejb02type == "1")
                    {
                        ilist = this.GetGKRoot(nodeid, groupid);
                    }
                    else
                    {
                        ilist = this.GetDWRoot(nodeid, groupid);
                    }
                    break;
                case "GK":
                    ilist = this.GetGKDW(GuiKou, nodeid, groupid, Isvirtual);
                    break;
                case "DW":
                    if (nodejb02type == "1")
                    {
                        ilist = this.GetGKSubDW(GuiKou, DwDmCode, nodeid, groupid);
                    }
                    else
                    {
                        ilist = this.GetSubDW(DwDmCode, nodeid, groupid);
                    }
                    break;
                case "DW_V":
                    ilist = this.GetDW_V(GuiKou, DwDmCode, nodeid, groupid);
                    break;
            }
            return ilist;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, turning
        /// O'Neil into O''Neil; null is returned as null.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private string GetNodeChildrenDWStr(string nodeid, string DwDmcod)
            {
                // Selects b00 of units with BJXB0199='1' that either have a pk=1 link to a child
                // node, or have a pk=0 link to a child node while their pk=1 link points to a node
                // outside #tempAllNode. The second arm brings in units owned by another node but
                // also attached to a child of the current node.
                string tempChildDwStr = " select b01.b00 "
 + " from b01  "
 + " inner join b01_node_r br1  "
 + " on br1.b00=b01.b00 and br1.pk=1 "
 + " inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid "
 + " where b01.BJXB0199='1' "
 + " union "
 + " select b01.b00 "
 + " from b01  "
 + " inner join b01_node_r pk1 "
 + " on pk1.b00=b01.b00 "
 + " inner join (select distinct b00 "
 + " from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 "
 + " on pk0.b00 = pk1.b00 "
 + " where b01.BJXB0199='1' and pk1.pk=1  "
 + " and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";
     
        
        // For each parent, counts its level-1 children that are in the tempChildDwStr set, where
        // both parent and child are linked through b01_node_r to a node in #tempAllNode. It has no
        // #tempUserright join, so the count is not limited to the user's units.
        string childSub = " select s.dmparentcod as fdmcod,"
                 + " count(*) as subdwcount FROM b01 "
                  + " inner join zb02 on zb02.dmcod=b01.b00 "
                 + " inner join zb02_hiber s on b01.b00=s.dmcod "
                + " inner join b01_node_r br on br.b00=s.dmparentcod "
                + " inner join #tempAllNode bra on bra.nodeid=br.nodeid "
                + " inner join b01_node_r cbr on cbr.b00=s.dmcod "
                + " inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid "
                + " where  s.dmparentlev=1 and s.dmcod in ("+tempChildDwStr+") "
                + " group by s.dmparentcod "
            ;
        // Lists the direct children of DwDmcod (dmparentlev=1) that are in the user's rights and
        // in the tempChildDwStr set, with haschild set to 1 when childSub holds a count for them.
        // Callers append this text after "union", so its eight columns must keep the same count
        // and order as their own first SELECT. It has no ORDER BY because the caller adds one
        // after it.
        string strNodeTree = " select distinct B01.B00 as dmcod "
+ " ,zb02.dmAbr1 as dmcpt "
              + ",zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod "
               + "  ,zb02.InpAbr,zb02.Inpfrq "
              +",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  "
+ " FROM B01 "
+ " inner join #tempUserright as ur on ur.b00=b01.b00 "
+ " inner join zb02 on zb02.dmcod = b01.b00 "
+ " inner join zb02_hiber on zb02_hiber.dmcod = zb02.dmcod  "
+ " inner join ("+tempChildDwStr+") as pkDW on pkDW.b00 = b01.b00"
             +" left join (" + childSub + ") as ct on ct.fdmcod=b01.b00 "
+ " where zb02_hiber.dmparentcod ='" + SqlValue(DwDmcod) + "' and zb02_hiber.dmparentlev=1 ";
            return strNodeTree;
        }

        /// <summary>
        /// Passes empty strings, "0", nodeid and groupid straight to NewOrgTreeDAO.GetSubNode and
        /// returns that list as it is.
        /// </summary>
        private IList GetGKRoot(string nodeid, string groupid)
        {
            NewOrgTreeDAO tempNewOrg=new NewOrgTreeDAO();
            IList checkIndex = tempNewOrg.GetSubNode("", "", "", "0", nodeid, groupid);
            return checkIndex;

        }
        /// <summary>
        /// Lists the units linked to GuiKou at nodeid through b01_jb02_r that are in the user's
        /// rights and have no parent linked to the same node and GuiKou, so only the top of each
        /// GuiKou group shows. It can also add virtual groups as extra rows. NodeType comes from
        /// the dwtype column, so the next expansion of a row goes to "DW" or "DW_V".
        /// </summary>
        private IList GetGKDW(string GuiKou, string nodeid, string groupid, string Isvirtual)
        {
            IList checkIndex = new ArrayList();
            string strGetUnitRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            string strChildren = SolraDex.GBXXGL.Web.UserRight.GetNodeChildren(nodeid, false);
            // Turns the comma-separated children list into a quoted SQL list, e.g. 12,15 becomes
            // '12','15'. Quotes are doubled first so that the commas added here are the only new
            // separators.
            strChildren = "'" + SqlValue(strChildren).Replace(",", "','") + "'";
            string ListDW_strChildren = GetGKStrDWChildren(nodeid,GuiKou);
            string JB01Dmcod = SolraDex.GBXXGL.Web.UserRight.GetJB01Dmcod();
            string Where_B01 = "";
            // JB01Dmcod is placed verbatim inside an in (...) list, so it has to be ready-made SQL
            // list text.
            if (Isvirtual == "1" && JB01Dmcod != "")
            {
                // Hides units that belong to a virtual group for this node, GuiKou and JB01Dmcod.
                // A union then adds each such group as a row with dwtype 'DW_V', haschild '1' and
                // the smallest inpfrq of its members. The union arm has nine columns, with '' in
                // the dmlevcod position, so it lines up with the main SELECT. Because Where_B01 is
                // appended after the where clause, the final order by InpFrq sorts real and
                // virtual rows together.
                Where_B01 = " and  b01.b00 not in (select b00 from B01Virtual_B00 "
+ " inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v "
+ " and B01Virtual.nodeid='" + SqlValue(nodeid) + "' "
+ " and B01Virtual.jb01dmcod in (" + JB01Dmcod + ") "
+ " and B01Virtual.jb02dmcod='" + SqlValue(GuiKou) + "' " + ")"
+ " union "
 + " select B01Virtual.b00v as dmcod "
                 + " ,[name] as dmcpt "
                  + " ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,"
                  + " B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as dwtype   from B01Virtual "
                 + " inner join ("
                 + " select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual"
                + " inner join  B01Virtual_B00  on B01Virtual.b00v = B01Virtual_B00.b00v "
                + " and B01Virtual.jb01dmcod in (" + JB01Dmcod + ") and B01Virtual.jb02dmcod='" + SqlValue(GuiKou) + "' "
                + " and B01Virtual.nodeid='" + SqlValue(nodeid) + "' "
                + " inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod"
                + " group by B01Virtual.b00v "
                 + " ) B01Virtual_inpfrq "
                + " on B01Virtual.b00v = B01Virtual_inpfrq.b00v ";
            }
            // The temp tables are created before the main SELECT because the zut subquery and
            // GetGKStrDWChildren read them, and they are dropped at the end of the same batch.
            string NodeTree = " select * into #tempUserright from ("+ strGetUnitRight+") tempUserright ;"
                +" select * into #tempChildNode "
                +" from (select nodeid from z_nodetree where nodeid in (" + strChildren + ")) temchild;"
                + " select * into #tempAllNode from #tempChildNode ;"
                + " insert into #tempAllNode(nodeid) values('" + SqlValue(nodeid) + "');"
                + " select distinct B01.B00 as dmcod "
           + " ,zb02.dmAbr1 as dmcpt "
                    + ",zb02.dmcpt as titlevalue"
        +",bn.dmcod as guikou,zb02.dmlevcod"
         +"  ,zb02.InpAbr,zb02.Inpfrq "
         +",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as dwtype  "

+ " FROM B01 "
+ " inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlValue(nodeid) + "' and bn.dmcod='" + SqlValue(GuiKou) + "'"

+ " inner join zb02 on b01.b00=zb02.dmcod "
+ " inner join zb02_hiber s on b01.b00=s.dmcod "
+ " inner join #tempUserright as ur on ur.b00=b01.b00 "

+" inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber "
+" INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod "
+" and b1.Nodeid='" + SqlValue(nodeid) + "' and b1.dmcod='" + SqlValue(GuiKou) + "'"
+" inner join #tempUserright as ur1 on ur1.b00=b1.b00 "
+" INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod "
+" and b2.Nodeid='" + SqlValue(nodeid) + "' and b2.dmcod='" + SqlValue(GuiKou) + "'"
+" inner join #tempUserright as ur2 on ur2.b00=b2.b00 "
+" ))as zut on zut.dmcod=b01.b00 "
            +" left join (" + ListDW_strChildren + ") as ct on ct.fdmcod=b01.b00 "
+ " where ((s.dmparentlev='0') or (s.dmparentlev='1')) "
+" "+ Where_B01 
+" order by InpFrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;"
;
            DataTable _dt = DataSource.ExecuteQuery(NodeTree);
            if (_dt.Rows.Count > 0)
            {
                foreach (DataRow dr in _dt.Rows)
                {
                    NewOrgTree org = new NewOrgTree();
                    // Virtual rows carry 'DW_V', so the next call to GetSubNode routes them to
                    // GetDW_V; real rows carry 'DW'.
                    org.NodeType = "" + dr["dwtype"];
                    org.GuiKou = "" + dr["guikou"];
                    org.Group = groupid;
                    org.Node = nodeid;
                    org.TreeJb02Type = "1";
                    org.DmCpt = "" + dr["dmcpt"];
                    // Only "\r\n" pairs are removed; a lone "\n" stays in the caption.
                    org.DmCpt = org.DmCpt.Replace("\r\n", "");
                    org.DmCod = "" + dr["dmcod"];
                    org.DmParentLev = "" + dr["dmlevcod"];
                    org.InpAbr = "" + dr["InpAbr"];
                    org.InpFrq = "" + dr["inpFrq"];
                    org.titlevalue = "" + dr["titlevalue"];
                    org.titlevalue = org.titlevalue.Replace("\r\n", "");
                    // Only the text "0" gives false; any other value gives true.
                    org.HasChildren = "0" == "" + dr["haschild"] ? false : true;
                    checkIndex.Add(org);
                }
            }
            return checkIndex;
        }

        /// <summary>
        /// Lists the units under DwDmcod within the same GuiKou, with a pk=1 link to nodeid and
        /// inside the user's rights, then adds by union the child-node units from
        /// GetNodeChildrenDWStr.
        /// </summary>
        private IList GetGKSubDW(string GuiKou, string DwDmcod, string nodeid, string groupid)
           
         {
             IList checkIndex = new ArrayList();
             string strGetUnitRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            string ListDW_strChildren = GetGKStrDWChildren(nodeid,GuiKou);
            string ListDW_childDW = GetNodeChildrenDWStr(nodeid, DwDmcod);
            string strChildren = SolraDex.GBXXGL.Web.UserRight.GetNodeChildren(nodeid, false);
            strChildren = "'" + SqlValue(strChildren).Replace(",", "','") + "'";
            string NodeTree = " select * into #tempUserright from (" + strGetUnitRight 
                + ") tempUserright ;"
                + " select * into #tempChildNode "
                + " from (select nodeid from z_nodetree where nodeid in (" + strChildren + ")) temchild;"
                + "select * into #tempAllNode from #tempChildNode ;"
                +" insert into #tempAllNode(nodeid) values('"+ SqlValue(nodeid) +"');"
                + " select distinct B01.B00 as dmcod"
             + " ,zb02.dmAbr1 as dmcpt  ,zb02.dmcpt as titlevalue "
                + ",bn.dmcod as guikou,zb02.dmlevcod"
                  + "  ,zb02.InpAbr,zb02.Inpfrq "
                + ",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  "
               + " FROM B01 "
                + " inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlValue(nodeid) + "'" 
                + "inner join b01_node_r br on b01.b00=br.b00 and br.Nodeid='" + SqlValue(nodeid) + "' and br.pk=1 "
               + " inner join zb02 on b01.b00=zb02.dmcod "
               + " inner join zb02_hiber s on b01.b00=s.dmcod "
               + " inner join #tempUserright as ur on ur.b00=b01.b00 "
+" inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz"
+" inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='"+SqlValue(nodeid)+"' "
+" inner join b01_jb02_r sb on sb.b00=sz.dmparentcod and sb.nodeid='"+SqlValue(nodeid)+"' and sb.dmcod='"+SqlValue(GuiKou)+"' and b.dmcod='"+SqlValue(GuiKou)+"' "
+" inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1'"
+" group by sz.dmcod) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev "
               + " left join (" + ListDW_strChildren + ") as ct on ct.fdmcod=b01.b00 "
               + " where "
              + " s.dmparentcod='" + SqlValue(DwDmcod) + "' "
          + " union "
            + " "+ListDW_childDW+""
          + "order by zb02.InpFrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";
            // The whole union is ordered by zb02.InpFrq, which resolves against the first SELECT's
            // columns.
            DataTable _dt = DataSource.ExecuteQuery(NodeTree);
            if (_dt.Rows.Count > 0)
            {
                foreach (DataRow dr in _dt.Rows)
                {
                    NewOrgTree org = new NewOrgTree();
                    // NodeType is fixed to "DW" so that expanding any returned row leads back to
                    // GetGKSubDW while nodejb02type is "1".
                    org.NodeType = "DW";
                    org.Group = groupid;
                    org.Node = nodeid;
                    org.TreeJb02Type = "1";
                                   
                    org.GuiKou = "" + dr["guikou"];
                    org.DmCpt = "" + dr["dmcpt"];
                    org.DmCpt = org.DmCpt.Replace("\r\n", "");
                    org.DmCod = "" + dr["dmcod"];
                    org.DmParentLev = "" + dr["dmlevcod"];
                    org.InpAbr = "" + dr["InpAbr"];
                    org.InpFrq = "" + dr["inpFrq"];

                    org.titlevalue = "" + dr["titlevalue"];
                    org.titlevalue = org.titlevalue.Replace("\r\n", "");
                    org.HasChildren = "0" == "" + dr["haschild"] ? false : true;
                    checkIndex.Add(org);
                }
            }  
                return checkIndex;
        }

        /// <summary>
        /// Lists the real units that belong to the virtual group DwDmcod through B01Virtual_B00,
        /// with a pk '1' link to nodeid and inside the user's rights. It adds by union the
        /// child-node units from GetNodeChildrenDWStr, whose parent filter uses the same DwDmcod
        /// value.
        /// </summary>
        private IList GetDW_V(string GuiKou, string DwDmcod, string nodeid, string groupid)
           
         {
             IList checkIndex = new ArrayList();
             string strGetUnitRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            string ListDW_strChildren = GetGKStrDWChildren(nodeid,GuiKou);
            string ListDW_childDW = GetNodeChildrenDWStr(nodeid, DwDmcod);
            string strChildren = SolraDex.GBXXGL.Web.UserRight.GetNodeChildren(nodeid, false);
            strChildren = "'" + SqlValue(strChildren).Replace(",", "','") + "'";
            // The batch builds the same temp tables as the other queries because
            // GetGKStrDWChildren and GetNodeChildrenDWStr read them.
            string NodeTree = " select * into #tempUserright from (" + strGetUnitRight 
                + ") tempUserright ;"
                + " select * into #tempChildNode "
                + " from (select nodeid from z_nodetree where nodeid in (" + strChildren + ")) temchild;"
                + "select * into #tempAllNode from #tempChildNode ;"
                + " insert into #tempAllNode(nodeid) values('" + SqlValue(nodeid) + "');"
                + " select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt "
                    + ",zb02.dmcpt as titlevalue"
        +",bn.dmcod as guikou,zb02.dmlevcod"
         +"  ,zb02.InpAbr,zb02.Inpfrq "
         +",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  "
                + " FROM B01 "
                 + " inner join B01Virtual_B00 on b01.b00=B01Virtual_B00.b00 and B01Virtual_B00.b00v ='" + SqlValue(DwDmcod) + "'"
                + "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlValue(nodeid) + "'" 
                + "inner join b01_node_r br on b01.b00=br.b00 and br.Nodeid='" + SqlValue(nodeid) + "' and br.pk='1' "
                + " inner join zb02 on b01.b00=zb02.dmcod "
                + " inner join zb02_hiber s on b01.b00=s.dmcod "
                + " inner join #tempUserright as ur on ur.b00=b01.b00 "
                + " left join (" + ListDW_strChildren + ") as ct on ct.fdmcod=b01.b00 "
                + "union " + ListDW_childDW+""
                + "order by zb02.InpFrq";
            DataTable _dt = DataSource.ExecuteQuery(NodeTree);
            if (_dt.Rows.Count > 0)
            {
                foreach (DataRow dr in _dt.Rows)
                {
                    NewOrgTree org = new NewOrgTree();
                    // Members of a virtual group come back as ordinary "DW" nodes, so expanding
                    // one of them goes to GetGKSubDW.
                    org.NodeType = "DW";
                    org.Group = groupid;
                    org.Node = nodeid;
                    org.TreeJb02Type = "1";
                                   
                    org.GuiKou = "" + dr["guikou"];
                    org.DmCpt = "" + dr["dmcpt"];
                    org.DmCpt = org.DmCpt.Replace("\r\n", "");
                    org.DmCod = "" + dr["dmcod"];
                    org.DmParentLev = "" + dr["dmlevcod"];
                    org.InpAbr = "" + dr["InpAbr"];
                    org.InpFrq = "" + dr["inpFrq"];

                    org.titlevalue = "" + dr["titlevalue"];
                    org.titlevalue = org.titlevalue.Replace("\r\n", "");
                    org.HasChildren = "0" == "" + dr["haschild"] ? false : true;
                    checkIndex.Add(org);
                }
            }  
                return checkIndex;
        }

        /// <summary>
        /// Returns (fdmcod, subdwcount) rows for the haschild left join in the GK queries. The
        /// first arm counts, at any dmparentlev, the children of a parent where both are linked to
        /// this node and GuiKou and the child is in the user's rights. The second arm counts
        /// level-1 children found through the child nodes.
        /// </summary>
        private string GetGKStrDWChildren(string nodeid, string GuiKou)
        {
            // This set has the same definition as tempChildDwStr in GetNodeChildrenDWStr: units of
            // child nodes, plus units attached to a child node through pk=0 whose pk=1 node is
            // outside #tempAllNode.
            string tempChildDwStr = " select b01.b00 "
 + " from b01  "
 + " inner join b01_node_r br1  "
 + " on br1.b00=b01.b00 and br1.pk=1 "
 + " inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid "
 + " where b01.BJXB0199='1' "
 + " union "
 + " select b01.b00 "
 + " from b01  "
 + " inner join b01_node_r pk1 "
 + " on pk1.b00=b01.b00 "
 + " inner join (select distinct b00 "
 + " from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 "
 + " on pk0.b00 = pk1.b00 "
 + " where b01.BJXB0199='1' and pk1.pk=1  "
 + " and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";

            // A parent found by both arms gives two ct rows with different counts. Both map to
            // haschild 1, so the callers' select distinct folds the duplicate output rows.
            string strFdmcod = "select distinct s.dmparentcod as fdmcod,"
                + " count(*) as subdwcount FROM B01 "
                + " inner join #tempUserright bur on bur.b00=b01.b00 "
                 + " inner join zb02 on zb02.dmcod=b01.b00 "
                + " inner join zb02_hiber s on b01.b00=s.dmcod "
                + " inner join b01_jb02_r br on br.b00=s.dmparentcod and br.dmcod='" + SqlValue(GuiKou) + "'  and br.nodeid='" + SqlValue(nodeid) + "' "
                + " inner join b01_jb02_r cbr on cbr.b00=s.dmcod and cbr.dmcod='" + SqlValue(GuiKou) + "' and cbr.nodeid='" + SqlValue(nodeid) + "' "
                + " group by s.dmparentcod "
                + " union "
                + " select s.dmparentcod as fdmcod, "
                + "count(*) as subdwcount FROM b01 "
                + " inner join #tempUserright bur on bur.b00=b01.b00 "
                + " inner join zb02 on zb02.dmcod=b01.b00 "
                + " inner join zb02_hiber s on b01.b00=s.dmcod "
                + " inner join b01_node_r br on br.b00=s.dmparentcod "
                + " inner join #tempAllNode bra on bra.nodeid=br.nodeid "
                + " inner join b01_node_r cbr on cbr.b00=s.dmcod "
                + " inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid "
                + " where  s.dmparentlev=1 and s.dmcod in (" + tempChildDwStr + ") "
                + " group by s.dmparentcod ";
            return strFdmcod;
        }
        /// <summary>
        /// Builds the root level when nodejb02type is not "1": units linked to nodeid through
        /// b01_node_r and inside the user's rights whose nearest parent is outside those rights.
        /// Units with no zb02_hiber row at all are dropped by the inner join.
        /// </summary>
        private IList GetDWRoot(string nodeid, string groupid)
        {            
            string strGetUnitRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            string ListDW_strChildren = GetDWStrDWChildren(nodeid);
            IList checkIndex = new ArrayList();

            string strChildren = SolraDex.GBXXGL.Web.UserRight.GetNodeChildren(nodeid, false);
            strChildren = "'" + SqlValue(strChildren).Replace(",", "','") + "'";
            // Unlike the GK queries, guikou here comes from b01.bjxb0114.
            string NodeTree = " select * into #tempUserright from (" + strGetUnitRight + ") tempUserright ;"
                + " select * into #tempChildNode "
                + " from (select nodeid from z_nodetree where nodeid in (" + strChildren + ")) temchild;"
                + "select * into #tempAllNode from #tempChildNode ;"
                + " insert into #tempAllNode(nodeid) values('" + SqlValue(nodeid) + "');"
                + " select distinct b01.b00 as dmcod "
             + ",zb02.dmAbr1 as dmcpt "
                    + ",zb02.dmcpt as titlevalue"
       + ",b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq"
       + "  ,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild "
                + " from b01 "
                + " inner join zb02 on b01.b00=zb02.dmcod"
                + " inner join zb02_hiber s on b01.b00=s.dmcod"
                 + " inner join b01_node_r bn"
                + " on b01.b00=bn.b00 and bn.NodeID='" + SqlValue(nodeid) + "' "
                + " inner join (select distinct self.dmcod "
                + " from zb02_hiber self inner join #tempUserright as ur on ur.b00=self.dmcod "
+" inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz group by sz.dmcod) t"
 +" on t.dmcod=self.dmcod and t.lev=self.dmparentlev"
                +" where self.dmparentcod not in ( select distinct b00 from  #tempUserright) "
                + " ) as rightnofather on b01.b00 = rightnofather.dmcod "
                 + " left join (" + ListDW_strChildren + ") as ct on ct.fdmcod=b01.b00 "
                + " order by zb02.inpfrq;  drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";

            DataTable _dt = DataSource.ExecuteQuery(NodeTree);
            if (_dt.Rows.Count > 0)
            {
                foreach (DataRow dr in _dt.Rows)
                {
                    NewOrgTree org = new NewOrgTree();
                    org.NodeType = "DW";
                    org.Group = groupid;
                    org.Node = nodeid;
                    // TreeJb02Type "0" marks nodes of the DW-based tree, in contrast to "1" on the
                    // GK queries.
                    org.TreeJb02Type = "0";
                    org.GuiKou = "" + dr["guikou"];
                    org.DmCpt = "" + dr["dmcpt"];
                    org.DmCpt = org.DmCpt.Replace("\r\n", "");
                    org.DmCod = "" + dr["dmcod"];
                    org.DmParentLev = "" + dr["dmlevcod"];
                    org.InpAbr = "" + dr["InpAbr"];
                    org.InpFrq = "" + dr["inpFrq"];
                    org.titlevalue = "" + dr["titlevalue"];
                    org.titlevalue = org.titlevalue.Replace("\r\n", "");
                    org.HasChildren = "0" == "" + dr["haschild"] ? false : true;
                    checkIndex.Add(org);
                }
            } 
            return checkIndex;
        }

        /// <summary>
        /// Lists the direct children (dmparentlev=1) of DwDmcod that are linked to nodeid with any
        /// pk and are inside the user's rights, then adds by union the child-node units from
        /// GetNodeChildrenDWStr. haschild comes from GetDWStrDWChildren, and rows are ordered by
        /// inpfrq.
        /// </summary>
        private IList GetSubDW(string DwDmcod, string nodeid, string groupid)
           {
               string strGetUnitRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
             IList checkIndex = new ArrayList();
           
            string ListDW_strChildren = GetDWStrDWChildren(nodeid);
            string ListDW_childDW = GetNodeChildrenDWStr(nodeid,DwDmcod);
            string strChildren = SolraDex.GBXXGL.Web.UserRight.GetNodeChildren(nodeid, false);
            strChildren = "'" + SqlValue(strChildren).Replace(",", "','") + "'";
            string NodeTree = " select * into #tempUserright from (" + strGetUnitRight 
                + ") tempUserright ;"
                + " select * into #tempChildNode "
                + " from (select nodeid from z_nodetree where nodeid in (" + strChildren + ")) temchild;"
                + " select * into #tempAllNode from #tempChildNode ;"
                + " insert into #tempAllNode(nodeid) values('" + SqlValue(nodeid) + "');"
                + " select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue "
                + ",b01.bjxb0114 as guikou,zb02.dmlevcod"
                + "  ,zb02.InpAbr,zb02.inpfrq "
                + ",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  "
               + " FROM B01  "
                + " inner join zb02_hiber s on b01.b00=s.dmcod"
               + " inner join zb02 on b01.b00=zb02.dmcod"
                + " inner join b01_node_r bn"
                + " on b01.b00=bn.b00 and bn.NodeID='" + SqlValue(nodeid) + "' "
               + " inner join #tempUserright as ur on ur.b00=b01.b00 "
                + " left join (" + ListDW_strChildren + ") as ct on ct.fdmcod=b01.b00 "
               + " where s.dmparentlev=1 and s.dmparentcod='" + SqlValue(DwDmcod) + "' "
                + " union "
                + ListDW_childDW
                + "order by zb02.inpfrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;"; 
            // Each row becomes a "DW" node, so expanding it calls GetSubDW again one level down.
            DataTable _dt=DataSource.ExecuteQuery(NodeTree);
            if (_dt.Rows.Count>0)
            {
                foreach(DataRow dr in _dt.Rows)
                {
                    NewOrgTree org=new NewOrgTree();
                    org.NodeType = "DW";
                    org.Group = groupid;
                    org.Node = nodeid;
                    org.TreeJb02Type = "0";
                    org.GuiKou = "" + dr["guikou"];
                    org.DmCpt = "" + dr["dmcpt"];
                    org.DmCpt = org.DmCpt.Replace("\r\n", "");
                    org.DmCod = "" + dr["dmcod"];
                    org.DmParentLev = "" + dr["dmlevcod"];
                    org.InpAbr = "" + dr["InpAbr"];
                    org.InpFrq = "" + dr["inpFrq"];
                    org.titlevalue = "" + dr["titlevalue"];
                    org.titlevalue = org.titlevalue.Replace("\r\n", "");
                    org.HasChildren = "0" == "" + dr["haschild"] ? false : true;
                    checkIndex.Add(org);
                }
            } 
              return checkIndex;
        }
        /// <summary>
        /// Returns (fdmcod, subdwcount) rows for the haschild left join in the DW queries. The
        /// first arm counts level-1 children in rights where both parent and child are linked to
        /// nodeid in b01_node_r with any pk. The second arm counts level-1 children that come from
        /// the child nodes.
        /// </summary>
        private string GetDWStrDWChildren(string nodeid)
        {           
            string tempChildDwStr = " select b01.b00 "
 + " from b01  "
 + " inner join b01_node_r br1  "
 + " on br1.b00=b01.b00 and br1.pk=1 "
 + " inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid "
 + " where b01.BJXB0199='1' "
 + " union "
 + " select b01.b00 "
 + " from b01  "
 + " inner join b01_node_r pk1 "
 + " on pk1.b00=b01.b00 "
 + " inner join (select distinct b00 "
 + " from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 "
 + " on pk0.b00 = pk1.b00 "
 + " where b01.BJXB0199='1' and pk1.pk=1  "
 + " and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";

            // A parent found by both arms gives two ct rows. Both map to haschild 1, so the
            // caller's select distinct still returns one row per unit.
            string strFdmcod = "select s.dmparentcod as fdmcod,"
                + " count(*) as subdwcount FROM b01 "
                + " inner join #tempUserright as bur on bur.b00=b01.b00 "
                 + " inner join zb02 on zb02.dmcod=b01.b00 "
                + " inner join zb02_hiber s on b01.b00=s.dmcod "
                + " inner join b01_node_r br on br.b00=s.dmparentcod and br.NodeID='" + SqlValue(nodeid) + "' "
                + " inner join b01_node_r cbr on cbr.b00=s.dmcod and cbr.NodeID='" + SqlValue(nodeid) + "' "
                + " where  s.dmparentlev=1  group by s.dmparentcod "
                + " union "
                + " select s.dmparentcod as fdmcod,"
                + "count(*) as subdwcount FROM b01 "
                + " inner join #tempUserright as bur on bur.b00=b01.b00 "
                + " inner join zb02 on zb02.dmcod=b01.b00 "
                + " inner join zb02_hiber s on b01.b00=s.dmcod "
                + " inner join b01_node_r br on br.b00=s.dmparentcod "
                + " inner join #tempAllNode bra on bra.nodeid=br.nodeid "
                + " inner join b01_node_r cbr on cbr.b00=s.dmcod "
                + " inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid "
                + " where  s.dmparentlev=1 and s.dmcod in (" + tempChildDwStr + ") "
                + " group by s.dmparentcod ";

            return strFdmcod;
        }   
    }
}
