/*
 * Builds and runs the SQL that loads one level of an organization tree per request. GetTreeNode
 * picks one of five nested DAOs from the config flags IsQY and HasJb02. That DAO's GetSubNodeStr
 * picks a query by the NodeType of the node being expanded. Its GetSubNode then hands the text to
 * a new OrgTree_BJ, whose GetTreeNodeInfo executes it and turns each row into a NewOrgTree. The
 * mapping code reads columns by name, so every query must alias its columns to those names. Each
 * DAO instance reads the user's unit-right subquery once, when it is created, and embeds it in its
 * SQL, often through #temp tables created at the start of the same batch.
 */
using System;
using System.Collections;
using System.Data;
using NVelocity;
using System.Text.RegularExpressions;

namespace SolraDex.OrgTree.Web
{
    /**/
    /// <summary>
    /// OrgTree 树的逻辑
    /// </summary>
    public class OrgTree_BJ:OrgTree
    {
        /// <summary>
        /// Picks the DAO by checking IsQY first and HasJb02 second, in this order. IsQY "1" gives
        /// the group/node tree. IsQY "2" with HasJb02 "1" or "0" gives the QYGK or QYDW tree.
        /// Otherwise HasJb02 "1" gives the GK tree and anything else gives the DW tree. For
        /// example, IsQY "2" with HasJb02 "" matches neither QY branch and ends in DWOrgTree_BJ,
        /// while IsQY "0" with HasJb02 "1" ends in GKOrgTree_BJ.
        /// </summary>
        public override  IList GetTreeNode (string NodeType,string groupid,string nodeid,string GuiKou,string DwDmCode, OrgTreeConfig config)
        {
            string TreeJb02Type=config.HasJb02;
            string IsQY=config.IsQY;
            string  virtualType=config.Isvirtual;
            IList list = null;
            if (IsQY=="1")
            {
                NodeGroupTreeDAO_BJ ngt = new NodeGroupTreeDAO_BJ();
                // The group/node DAO receives every identifier in this method's own order:
                // groupid, nodeid, GuiKou, DwDmCode.
                list = ngt.GetSubNode(NodeType, groupid, nodeid, GuiKou, DwDmCode,config);
            }
            else if (IsQY == "2" && TreeJb02Type=="1")
            {
                QYGKNodeTreeDAO_BJ qgt = new QYGKNodeTreeDAO_BJ();
                list=qgt.GetSubNode(NodeType, groupid, nodeid, GuiKou, DwDmCode, config);
            }
            else if (IsQY == "2" && TreeJb02Type == "0")
            {
                QYDWNodeTreeDAO_BJ qgt = new QYDWNodeTreeDAO_BJ();
                // The QYDW and DW DAOs take DwDmCode before nodeid and groupid and get no GuiKou,
                // while GKOrgTree_BJ takes GuiKou, DwDmCode, nodeid, groupid. Swapped string
                // arguments still compile but query the wrong codes, so keep each call's order
                // matched to its DAO signature.
                list = qgt.GetSubNode(NodeType, DwDmCode, nodeid, groupid,config);
            }
            else if (TreeJb02Type == "1")
            {
                GKOrgTree_BJ gk = new GKOrgTree_BJ();
                list = gk.GetSubNode(NodeType, GuiKou, DwDmCode, nodeid, groupid,config);
            }
            else
            {
                DWOrgTree_BJ d = new DWOrgTree_BJ();
                list = d.GetSubNode(NodeType, DwDmCode, nodeid, groupid, config);
            }
            return list;
        }

        /// <summary>
        /// Returns the SQL that GetTreeNode would execute, chosen by the same IsQY/HasJb02 branches
        /// and NodeType switch, without running it. A NodeType the chosen DAO does not handle
        /// yields "". Keep the branch conditions of both methods identical, or the text returned
        /// here and the nodes loaded there will come from different DAOs.
        /// </summary>
        public override  string GetTreeNodeStr (string NodeType,string groupid,string nodeid,string GuiKou,string DwDmCode, OrgTreeConfig config)
        {
            string TreeJb02Type = config.HasJb02;
            string IsQY = config.IsQY;
            string virtualType = config.Isvirtual;
            string strSql = "";
            if (IsQY == "1")
            {
                NodeGroupTreeDAO_BJ ngt = new NodeGroupTreeDAO_BJ();
                strSql = ngt.GetSubNodeStr(NodeType, groupid, nodeid, GuiKou, DwDmCode, config);
            }
            else if (IsQY == "2" && TreeJb02Type == "1")
            {
                QYGKNodeTreeDAO_BJ qgt = new QYGKNodeTreeDAO_BJ();
                strSql =  qgt.GetSubNodeStr(NodeType, groupid, nodeid, GuiKou, DwDmCode, config);
            }
            else if (IsQY == "2" && TreeJb02Type == "0")
            {
                QYDWNodeTreeDAO_BJ qgt = new QYDWNodeTreeDAO_BJ();
                strSql = qgt.GetSubNodeStr(NodeType, DwDmCode, nodeid, groupid, config);
            }
            else if (TreeJb02Type == "1")
            {
                GKOrgTree_BJ gk = new GKOrgTree_BJ();
                strSql = gk.GetSubNodeStr(NodeType, GuiKou, DwDmCode, nodeid, groupid, config);
            }
            else
            {
                DWOrgTree_BJ d = new DWOrgTree_BJ();
                strSql = d.GetSubNodeStr(NodeType, DwDmCode, nodeid, groupid, config);
            }
            return strSql;
        }

        /// <summary>
        /// Executes strsql and maps each result row to a NewOrgTree. For IsQY "1", the row's
        /// nodetype picks between group columns and node columns. Otherwise the shared tree columns
        /// are read, and the request's nodeid, groupid and config flags are stamped onto every
        /// child. A query that returns no rows gives an empty list.
        /// </summary>
        public override  IList GetTreeNodeInfo(string strsql,string nodeid,string groupid, OrgTreeConfig config)
        {
            #region 包含选择框属性
            string treejb02 = config.HasJb02;
            string IsQY = config.IsQY;
            string virtualType = config.Isvirtual;
            string exchecked = config.CheckBoxType;
            string IsSetChildChecked = config.IsSetChildChecked;

            IList list = new ArrayList();
            try
            {
                // If the query or the mapping of any row throws, the catch below returns the list
                // as filled so far. A failing statement or a missing column therefore gives the
                // caller an empty or partial list rather than an exception.
                DataTable dt = DataSource.ExecuteQuery(strsql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        NewOrgTree tree = new NewOrgTree();
                        // Concatenating with "" turns DBNull into an empty string, so a NULL
                        // column becomes "" instead of throwing. The same idiom is used for every
                        // column read below.
                        tree.NodeType = row["nodetype"] + "";
                        if (IsQY != "1")
                        {
                            
                            // In these trees a child takes its group, node and flags from the
                            // request that loaded it, not from the row.
                            tree.Group = groupid;
                            tree.Node = nodeid;
                            tree.TreeJb02Type = treejb02;
                            tree.IsQY = IsQY;
                            tree.Isvirtual = virtualType;

                            
                            if (treejb02 == "1")
                            {
                                // guikou is read only when HasJb02 is "1". With any other value
                                // the column is ignored, even when the query returns one, such as
                                // b01.bjxb0114 in the DW queries.
                                tree.GuiKou = row["guikou"] + "";
                            }
                            tree.DmCpt = row["dmcpt"] + "";
                            // Only the two-character \r\n sequence is removed; a lone \n or \r
                            // stays in the caption.
                            tree.DmCpt = tree.DmCpt.Replace("\r\n","");
                            tree.DmCod = row["dmcod"] + "";
                            tree.DmParentLev = row["dmlevcod"] + "";
                            // The SQL aliases differ in case (InpAbr, Inpfrq, inpfrq). DataTable
                            // column lookup by name falls back to a case-insensitive match, so
                            // these reads find the column either way.
                            tree.InpAbr = row["InpAbr"] + "";
                            tree.InpFrq = row["inpFrq"] + "";
                            
                            tree.titlevalue = row["titlevalue"] + "";
                            
                        }
                        else
                        {
                            // Rows from GetGroup_Str: GroupID becomes both Group and DmCod, the
                            // group name doubles as the title, and PIndex is carried in InpFrq.
                            if (tree.NodeType == "Group")
                            {
                                tree.Group = row["GroupID"] + "";
                                tree.DmCpt = row["GroupName"] + "";
                                tree.DmCpt = tree.DmCpt.Replace("\r\n", "");
                                tree.DmCod = row["GroupID"] + "";
                                tree.DmParentLev = "";
                                tree.InpAbr = row["GroupDesc"] + "";
                                tree.InpFrq = row["PIndex"] + "";
                                tree.titlevalue = tree.DmCpt;

                                // Group nodes take IsQY, Isvirtual and HasJb02 from config,
                                // because the group query returns no per-group flags.
                                tree.IsQY = config.IsQY;
                                tree.Isvirtual = config.Isvirtual;
                                
                                tree.TreeJb02Type = config.HasJb02;
                                
                            }
                            else if (tree.NodeType == "Node")
                            {
                                // Rows from GetNode_Str take their flags from the node's own
                                // constant values in the row, not from config. Sibling nodes can
                                // therefore carry different TreeJb02Type, IsQY and Isvirtual
                                // values.
                                tree.Group = groupid;
                                tree.TreeJb02Type = row["treejb02"] + "";
                                tree.IsQY = row["isqy"] + "";
                                string jb01 = row["treejb01"] + "";
                                // Isvirtual is "1" only when the concatenation is exactly "11".
                                // For example, "1"+"1" gives "11" and so "1", while "1"+"0"
                                // ("10"), "0"+"1" ("01") or "1"+"" ("1") all give "0".
                                tree.Isvirtual = (tree.TreeJb02Type + jb01 == "11") ? "1" : "0";
                                tree.Node = row["NodeID"] + "";
                                tree.DmCpt = row["nodeshowname"] + "";
                                tree.DmCpt = tree.DmCpt.Replace("\r\n", "");
                                tree.DmCod = row["NodeID"] + "";
                                tree.DmParentLev = "";
                                tree.InpAbr = row["FullName"] + "";
                                // Node rows get InpFrq "0" because the node query returns no
                                // frequency column; their order already comes from gr.porder in
                                // the SQL.
                                tree.InpFrq = "0";
                                tree.titlevalue = tree.DmCpt;
                            }
                        }
                        // Runs after both branches, so a title copied from dmcpt and one read from
                        // the titlevalue column are cleaned the same way.
                        tree.titlevalue = tree.titlevalue.Replace("\r\n", "");

                        // Only the exact text "0" means no children. A 1, any other value, and a
                        // NULL read as "" all give HasChildren true.
                        tree.HasChildren = ((row["haschild"] + "") == "0") ? false : true;

                        // Check is set only on nodes whose NodeType equals CheckBoxType, or on
                        // every node when CheckBoxType is "All". For example, CheckBoxType "DW"
                        // with IsSetChildChecked "1" sets Check "1" on DW rows and leaves the
                        // Check of GK rows as constructed.
                        if (exchecked == tree.NodeType || exchecked == "All")
                        {
                            tree.Check = (IsSetChildChecked == "1") ? "1" : "0";
                        }
                        list.Add(tree);
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                return list;
            }
            #endregion
        }

        /// <summary>
        /// 转义 SQL 字符串常量中的单引号
        /// </summary>
        internal static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal; for example,
            // a'b becomes a''b. Null stays null, and concatenating null into the SQL adds no
            // characters, so the literal becomes ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 国考集机构树
        /// </summary>
        public class GKOrgTree_BJ : OrgTree.GKTreeDAO
        {
            /// <summary>
            /// Maps the expanded node's type to a query. "" or Root lists GK codes. GK lists that
            /// code's top units, or units plus DW_V groups when Isvirtual is "1". DW lists a unit's
            /// children, and DW_V lists a virtual group's members. Any other NodeType returns "".
            /// </summary>
            public override  string GetSubNodeStr(string NodeType, string GuiKou, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                string virtualType = config.Isvirtual;
                string strSql = "";
                switch (NodeType)
                {
                    case "":
                    case "Root":
                        strSql = GetGK_Str(nodeid, groupid);
                        break;
                    case "GK":
                        strSql = (virtualType=="1")?GetGK_DWV_Str(GuiKou, nodeid, groupid):GetGK_DW_Str(GuiKou, nodeid, groupid);
                        break;
                    case "DW":
                        strSql = Get_DW_SubStr(GuiKou, DwDmCode, nodeid, groupid);
                        break;
                    case "DW_V":
                        strSql = Get_DWV_SubStr(GuiKou, DwDmCode, nodeid, groupid);
                        break;
                }
                return strSql;
            }



            /// <summary>
            /// When GetSubNodeStr returns "", no query runs and an empty list comes back. Otherwise
            /// a new OrgTree_BJ maps the rows using the same config.
            /// </summary>
            public override  IList GetSubNode(string NodeType, string GuiKou, string DwDmCode, string nodeid, string groupid , OrgTreeConfig config)
            {
                string virtualType = config.Isvirtual;
                IList list = new ArrayList();
                string strSql = GetSubNodeStr(NodeType, GuiKou, DwDmCode, nodeid, groupid, config);
                if (strSql != "")
                {
                    OrgTree_BJ otz = new OrgTree_BJ();
                    list = otz.GetTreeNodeInfo(strSql, nodeid, groupid,config);
                }
                return list;
            }

            #region 国考数操作
            /// <summary>
            /// 得到国考集的字符串
            /// </summary>
            /// <param name="nodeid"></param>
            /// <param name="groupid"></param>
            /// <returns></returns>
            public override  string GetGK_Str(string nodeid, string groupid)
            {
                //根据指定新组织节点做国考集合树集合
                string str = "select distinct jb02.dmcod as guikou,jb02.dmcpt as titlevalue,jb02.*,(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild,'GK' as nodetype " +
                           "from jb02 " +
                           "inner join (select distinct br.dmcod as dmcod,count(*) as dwcount " +
                           "from b01 " +
                           "inner join (" + unitRight + ") as ur on ur.b00=b01.b00 " +
                           "inner join zb02 on zb02.dmcod=b01.b00 " +
                           "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                           "inner join b01_jb02_r br on b01.b00=br.b00  and nodeid='" + SqlText(nodeid) + "' where zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1 group by br.dmcod) as ct on ct.dmcod=jb02.dmcod " +
                           "where jb02.nodeid='" + SqlText(nodeid) + "' order by jb02.InpFrq";
                // Returns the jb02 rows for nodeid, ordered by InpFrq, for which ct finds at least
                // one visible unit linked through b01_jb02_r with a zb02_hiber row at dmparentlev
                // 0 or 1. Because ct is inner-joined and count(*) per group is at least 1,
                // isnull(ct.dwcount,0) is never 0, and every returned row has haschild 1. The
                // other columns GetTreeNodeInfo reads must come from jb02.*.
                return str;
            }

            /// <summary>
            /// Read once per instance when the DAO is constructed, since field initializers run
            /// before any method. The text is embedded as a derived table and must expose a b00
            /// column, which every join on ur.b00 or bur.b00 relies on.
            /// </summary>
            string unitRight = SolraDex.SystemRight.GBXXGL.UserRight.GetUnitRight();
            /// <summary>
            /// ///国考级下机构
            /// </summary>
            public override  string GetGK_DW_Str(string GuiKou,string nodeid, string groupid)
            {
                // The child-count subquery is built first so it can be left-joined below. It
                // counts only pairs where both parent and child are linked to this GuiKou and
                // nodeid.
                string ChildCount_Str = GetChildCount_Str(GuiKou, nodeid);
                // The batch copies the unit-right rows into #tempUserright once and then joins
                // that table three times. The zut subquery keeps only zb02 codes that are not the
                // child in any ZB02_Hiber pair whose parent is also linked to this GuiKou/nodeid
                // and visible. As a result, only the topmost units of the GK appear. The outer
                // where also requires a hiber row at dmparentlev 0 or 1.
                string strSql = "select * into #tempUserright from (" + unitRight + ") tempUserright " +
                            "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype " +
                            "" +
                            " FROM B01 " +
                            "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlText(nodeid) + "' and bn.dmcod='" + SqlText(GuiKou) + "' " +
                            "inner join zb02 on b01.b00=zb02.dmcod  " +
                            "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                            "inner join #tempUserright as ur on ur.b00=b01.b00  " +
                            "inner join (select distinct dmcod from zb02 where dmcod not in (" +
                                "select ZB02_Hiber.dmcod  " +
                                "from ZB02_Hiber " +
                                "INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + SqlText(nodeid) + "' and b1.dmcod='" + SqlText(GuiKou) + "' " +
                                "inner join #tempUserright as ur1 on ur1.b00=b1.b00 " +
                                "INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + SqlText(nodeid) + "' and b2.dmcod='" + SqlText(GuiKou) + "' " +
                                "inner join #tempUserright  as ur2 on ur2.b00=b2.b00 )) as zut on zut.dmcod=b01.b00 " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where (s.dmparentlev='0') or (s.dmparentlev='1') order by zb02.InpFrq ";
                // The drop is appended after the ordered select in the same text, so the temp
                // table is created and removed within this one batch.
                strSql = strSql + " drop table   #tempUserright ";
                return strSql;
            }


            /// <summary>
            /// ///国考级下机构
            /// </summary>
            public override  string GetGK_DWV_Str(string GuiKou, string nodeid, string groupid)
            {
                string ChildCount_Str = GetChildCount_Str(GuiKou, nodeid);
                // The job-level code list is spliced verbatim into IN (...) below, so it must
                // already be SQL list text, such as quoted values separated by commas.
                string jb01Dmcod = SolraDex.SystemRight.GBXXGL.UserRight.GetJB01Dmcod();
                
                // An empty code list falls back to the plain GK unit query, since an IN () with
                // nothing inside is not valid SQL.
                if (jb01Dmcod == "") return GetGK_DW_Str(GuiKou, nodeid, groupid);
                // Runs the GetGK_DW_Str top-unit query as derived table dw, minus any unit that
                // belongs to a B01Virtual group for this nodeid, job-level list and GuiKou. The
                // UNION adds one DW_V row per such group. Its dmcod is the group's b00v, its
                // caption is the group name, haschild is '1', and inpfrq is the smallest
                // zb02.inpfrq among its members, so a group sorts where its earliest member would.
                // ORDER BY InpFrq sorts both halves together.
                string strSql = "select * into #tempUserright from (" + unitRight + ") tempUserright " +
                            @"select * from (
                            select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype 
                            " +
                            " FROM B01 " +
                            "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlText(nodeid) + "' and bn.dmcod='" + SqlText(GuiKou) + "' " +
                            "inner join zb02 on b01.b00=zb02.dmcod  " +
                            "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                            "inner join #tempUserright as ur on ur.b00=b01.b00  " +
                            "inner join (select distinct dmcod from zb02 where dmcod not in (" +
                                "select ZB02_Hiber.dmcod  " +
                                "from ZB02_Hiber " +
                                "INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + SqlText(nodeid) + "' and b1.dmcod='" + SqlText(GuiKou) + "' " +
                                "inner join #tempUserright as ur1 on ur1.b00=b1.b00 " +
                                "INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + SqlText(nodeid) + "' and b2.dmcod='" + SqlText(GuiKou) + "' " +
                                "inner join #tempUserright  as ur2 on ur2.b00=b2.b00 )) as zut on zut.dmcod=b01.b00 " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where ((s.dmparentlev='0') or (s.dmparentlev='1'))  " +

                             //屏蔽虚拟节点对应的单位

                            " and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v " +
                            " and B01Virtual.nodeid='" + SqlText(nodeid) + "'  " + //机构节点
                            " and B01Virtual.jb01dmcod in (" + jb01Dmcod + ")" +  //职级代码
                            " and B01Virtual.jb02dmcod='" + SqlText(GuiKou) + "' " +   //国考集
                            "  )" +
                            "" +
                            " ) as " +
                            "  dw " +
                            " union " +
                            " select B01Virtual.b00v as dmcod ,[name] as dmcpt ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as nodetype  " +
                            
                            " from B01Virtual   " +
                            " inner join " +
                            " (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual "+
                            " inner join  B01Virtual_B00 " +
                            " on B01Virtual.b00v = B01Virtual_B00.b00v " +
                            " and B01Virtual.jb01dmcod in ("+jb01Dmcod+") " +
                            " and B01Virtual.jb02dmcod='"+SqlText(GuiKou)+"' " +
                            " and B01Virtual.nodeid='"+SqlText(nodeid)+"' " +
                            " inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod " +
                            " group by B01Virtual.b00v ) B01Virtual_inpfrq " +
                            " on B01Virtual.b00v = B01Virtual_inpfrq.b00v " +
                            
                            
                             " order by InpFrq";


                // Columns of the two UNION halves pair by position, so the unnamed '' in the DW_V
                // half fills dmlevcod. A column added to one half must be added to the other at
                // the same place. The drop then removes #tempUserright within the same batch.
                strSql = strSql + " drop table   #tempUserright ";
               
                return strSql;
            }



            #region  国考集虚拟下级节点

            /// <summary>
            /// 国考集下机构 DWcode
            /// </summary>
            public override  string Get_DW_SubStr(string GuiKou, string  DwDmCode, string nodeid, string groupid)
            {
                string ChildCount_Str = GetChildCount_Str(GuiKou, nodeid);
                // Lists the children of unit DwDmCode within GuiKou. Subquery t takes each
                // GK-linked unit and, among its ZB02_Hiber parents that are GK-linked and have
                // BJXB0199 '1', keeps the smallest dmparentlev. The where clause then requires
                // that nearest parent to be DwDmCode. For example, if unit X has such parents A at
                // level 1 and B at level 2, t.lev is 1, so X is listed under A and not under B.
                string strSql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype  " +
                            "" +
                            " FROM B01" +
                            " inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlText(nodeid) + "'" +
                            "inner join zb02 on b01.b00=zb02.dmcod  " +
                            "inner join zb02_hiber s on b01.b00=s.dmcod " +
                            "inner join ( " + unitRight + " ) as ur on ur.b00=b01.b00 " +
                            "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='" + SqlText(nodeid) + "' " +
                            "inner join  b01_jb02_r sb on sb.b00=sz.dmparentcod and sb.nodeid='" + SqlText(nodeid) + "' and sb.dmcod='" + SqlText(GuiKou) + "' and b.dmcod='" + SqlText(GuiKou) + "' " +
                            " inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1' " +
                            "group by sz.dmcod) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where s.dmparentcod='" + SqlText(DwDmCode) + "' order by zb02.InpFrq";
                return strSql;
            }


            /// <summary>
            /// 国考集下机构 虚拟节点，是指机构的节点为空DWcode
            /// </summary>
            public override  string Get_DWV_SubStr(string GuiKou, string DwDmCode, string nodeid, string groupid)
            {
                string ChildCount_Str = GetChildCount_Str(GuiKou, nodeid);

                // Lists the member units of virtual group DwDmCode, matched on
                // B01Virtual_B00.b00v, which is the value DW_V rows carry in dmcod. Members are
                // limited to units linked to nodeid and visible to the user; GuiKou only affects
                // the child counts. Each member comes back as a DW node, so expanding it goes
                // through Get_DW_SubStr.
                string strSql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype  "
                + " FROM B01 "
                + "  inner join B01Virtual_B00 on b01.b00=B01Virtual_B00.b00 and B01Virtual_B00.b00v ='" + SqlText(DwDmCode) + "'"
                + ""
                + "inner join b01_jb02_r bn "
                + "on b01.b00=bn.b00 and bn.Nodeid='" + SqlText(nodeid) + "'"
                + "inner join zb02 on b01.b00=zb02.dmcod  "
                + "inner join zb02_hiber s "
                + "on b01.b00=s.dmcod  "
                + "inner join ( " + unitRight + " ) as ur on ur.b00=b01.b00  "
                + "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 "
                + " order by zb02.InpFrq";
                return strSql;
            }


            /// <summary>
            /// //统计该下级单位的下级单位个数
            /// </summary>
            public override  string GetChildCount_Str(string GuiKou, string nodeid)
            {

                // Counts, per parent code, the visible units that are linked to GuiKou under
                // nodeid and whose ZB02_Hiber parent is linked the same way, at any hierarchy
                // level. Callers left-join the result on fdmcod and reduce it to haschild. For
                // example, a parent with 3 such children gets subdwcount 3 and haschild 1, while a
                // unit with no row gets NULL, which isnull turns into 0, so haschild is 0.
                string ChildCount_Str = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount "
                                        + " FROM B01 "
                                        + "inner join (" + unitRight + ") as bur on bur.b00=b01.b00 "
                                        + "inner join zb02 cz on cz.dmcod=b01.b00  "
                                        + "inner join zb02_hiber cs on cs.dmcod=cz.dmcod  "
                                        + "inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='" + SqlText(GuiKou) + "' and br.nodeid='" + SqlText(nodeid) + "'  "
                                        + "inner join b01_jb02_r cbr on cbr.b00=cs.dmcod  and cbr.dmcod='" + SqlText(GuiKou) + "' and cbr.nodeid='" + SqlText(nodeid) + "' "
                                        + "group by cs.dmparentcod ";
                return ChildCount_Str;
            }


            #endregion


            #endregion
        }

        /// <summary>
        /// Tree chosen by GetTreeNode when no QY branch applies and HasJb02 is not "1". Here units
        /// are tied to a tree node through b01_node_r and expanded one ZB02_Hiber level at a time.
        /// </summary>
        public class DWOrgTree_BJ : OrgTree.DWTreeDAO
        {


            /// <summary>
            /// "" and Root give the top rows and DW gives a unit's children. Any other NodeType
            /// yields "" and therefore an empty list.
            /// </summary>
            public override  string GetSubNodeStr(string NodeType, string DwDmCode, string nodeid, string groupid , OrgTreeConfig config)
            {
                string strSql = "";
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        strSql = GetTopDW_Str(nodeid, groupid);
                        break;
                    case "DW":
                        strSql = Get_DW_SubStr(DwDmCode, nodeid, groupid);
                        break;
                }
                return strSql;
            }


            public override  IList GetSubNode(string NodeType, string DwDmCode, string nodeid, string groupid, OrgTreeConfig config)
            {
                IList list = new ArrayList();
                string strSql = GetSubNodeStr(NodeType, DwDmCode, nodeid, groupid, config);
                if (strSql != "")
                {
                    OrgTree_BJ otz = new OrgTree_BJ();
                    list = otz.GetTreeNodeInfo(strSql, nodeid, groupid, config);
                }
                return list;
            }
            /// <summary>
            /// Same per-instance unit-right text as in GKOrgTree_BJ, read when this DAO is
            /// constructed.
            /// </summary>
            string unitRight = SolraDex.SystemRight.GBXXGL.UserRight.GetUnitRight();
            /// <summary>
            /// //单位职级表
            /// </summary>
            public override  string GetTopDW_Str(string nodeid, string groupid)
            {
                string ChildCount_Str = GetChildCount_Str(nodeid);

                //指定单位职级机构树,需要手动维护
                string strSql = @"SELECT nodeid AS dmcod,[NAME] AS dmcpt,[NAME] AS titlevalue,'' AS guikou,'' AS dmlevcod,'' AS inpfrq,[NAME] AS InpAbr,
                                    '0' AS haschild,'NODE' AS nodetype
                                    FROM dbo.Z_NodeTree 
                                    WHERE ParentID='5D877897-FD3E-44AC-9096-D3FA9A948CA7'";
                // Returns the Z_NodeTree children of one fixed parent ID as rows with nodetype
                // 'NODE' and haschild '0', so they show no expand marker. nodeid and groupid do
                // not enter this query, and dmcod carries each child's nodeid.
                return strSql;
            }

            public override  string Get_DW_SubStr(string DwDmCode, string nodeid, string groupid)
            {
                string ChildCount_Str = GetChildCount_Str(nodeid);
                // Children of DwDmCode are the units one level below it (dmparentlev 1) that are
                // linked to nodeid in b01_node_r and visible. guikou comes from b01.bjxb0114
                // rather than a GK link, and rows sort by zb02.inpfrq.
                string strSql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype " +
                            "" +
                            " FROM B01 inner join zb02_hiber s on b01.b00=s.dmcod " +
                            "inner join zb02 on b01.b00=zb02.dmcod " +
                            "inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + SqlText(nodeid) + "' " +
                            "inner join ( " + unitRight + " ) as ur on ur.b00=b01.b00 " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where s.dmparentlev=1 and s.dmparentcod='" + SqlText(DwDmCode) + "'" +
                            " order by zb02.inpfrq";

                return strSql;
            }

            public override  string GetChildCount_Str(string nodeid)
            {

                // Counts level-1 children per parent where parent and child are both linked to
                // nodeid. Unlike the GK count, it uses dmparentlev 1 only, the same level
                // Get_DW_SubStr lists.
                string ChildCount_Str = "select s.dmparentcod as fdmcod,count(*) as subdwcount "
                                + " FROM b01 " +
                                "inner join (" + unitRight + ") as ur on ur.b00=b01.b00  " +
                                "inner join zb02 on zb02.dmcod=b01.b00  " +
                                "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                                "inner join b01_node_r br on br.b00=s.dmparentcod " +
                                "inner join b01_node_r cbr on cbr.b00=s.dmcod " +
                                "where  s.dmparentlev=1 and br.Nodeid='" + SqlText(nodeid) + "' and cbr.nodeid='" + SqlText(nodeid) + "' " +
                                "group by s.dmparentcod ";
                return ChildCount_Str;
            }
        }

        /// <summary>
        /// Group/node tree used for IsQY "1". The root lists node groups and a group expands into
        /// its nodes. Node rows are leaves here (haschild 0) and carry their own tree flags into
        /// GetTreeNodeInfo.
        /// </summary>
        public class NodeGroupTreeDAO_BJ : OrgTree.NodeGroupTreeDAO
        {

            /// <summary>
            /// Declared virtual rather than override, and takes the identifiers in GetTreeNode's
            /// order. Root or "" lists groups, Group lists the nodes of groupid, and anything else
            /// yields "".
            /// </summary>
            public virtual string GetSubNodeStr(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                string strSql = "";
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        strSql = GetGroup_Str();
                        break;
                    case "Group":
                        strSql = GetNode_Str(groupid);
                        break;
                }
                return strSql;
            }

            public virtual IList GetSubNode(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                IList list = new ArrayList();
                string strSql = GetSubNodeStr(NodeType, groupid, nodeid, GuiKou, DwDmCode, config);
                if (strSql != "")
                {
                    OrgTree_BJ otz = new OrgTree_BJ();
                    list = otz.GetTreeNodeInfo(strSql, nodeid, groupid, config);
                }
                return list;
            }

            #region 组织树操作


            public virtual string GetGroup_Str()
            {
                // Lists each group that has at least one relation row whose node exists in
                // z_nodetree, ordered by pindex. subcount counts all of the group's relation rows,
                // including those whose node is absent from z_nodetree, and only decides haschild.
                // distinct collapses the one row per joined node back to one row per group. No
                // unit-right filter is applied to groups.
                string Group_Str = "select distinct g.*,(case isnull(ct.subcount,0) when 0 then 0 else 1 end) as haschild,'Group' as nodetype "
                                    + "from Z_Node_ZENVEREX_Group g "
                                    + "inner join Z_Node_ZENVEREX_Group_R gr on g.groupid=gr.groupid "
                                    + "inner join z_nodetree n on n.nodeid=gr.nodeid "
                                    + "left join (select groupid,count(*) as subcount from Z_Node_ZENVEREX_Group_R group by groupid ) as ct on ct.groupid=g.groupid "
                                    + "order by g.pindex ";
                return Group_Str;
            }

            public virtual string GetNode_Str(string groupid)
            {
                // The node ID returned by GetNodeId is excluded from every group's node list by
                // the where clause below.
                string proumData=SolraDex.SystemRight.GBXXGL.UserRight.GetNodeId();
                // Returns the group's nodes ordered by porder, captioned by the group-specific
                // NodeName when it is set and by the node's Name otherwise. Each of the three left
                // joins reads one node constant, by its fixed ID, into treejb02, isqy or treejb01.
                // A node with no row for a constant gets '0' for it. haschild is 0 on every row,
                // so nodes are leaves in this tree.
                string Node_Str = "select distinct n.NodeID,n.FullName,n.Name,0 as haschild,isnull(gr.NodeName,n.[Name]) as nodeshowname, "
                                  + "(case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000')  when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02, "
                                  + "(case isnull(cqy.nodeid,'00000000-0000-0000-0000-000000000000')  when '00000000-0000-0000-0000-000000000000' then '0' else cqy.cvalue end ) as isqy, "
                                  + "(case isnull(cjb01.nodeid,'00000000-0000-0000-0000-000000000000')  when '00000000-0000-0000-0000-000000000000' then '0' else cjb01.cvalue end ) as treejb01,"
                                  + " gr.porder,'Node' as nodetype "
                                  + "from Z_Nodetree n "
                                  + "inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid "

                                  + "left join (	SELECT distinct z.nodeid,cr.CVALUE	FROM S_NODE_CONSTANT_R cr INNER JOIN	"
                                  + "S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID	inner join z_nodetree z on z.nodeid=cr.nodeid	WHERE "
                                  + " (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC')	) "
                                  + "cjb02 on cjb02.nodeid=n.nodeid "
                                  + "left join (	SELECT distinct z.nodeid,cr.CVALUE	FROM S_NODE_CONSTANT_R cr INNER JOIN	"
                                  + "S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID	inner join z_nodetree z on z.nodeid=cr.nodeid	WHERE "
                                  + " (c.ID='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4')	) "
                                  + "cqy on cqy.nodeid=n.nodeid	 "
                                  + "left join (	SELECT distinct z.nodeid,cr.CVALUE	FROM S_NODE_CONSTANT_R cr INNER JOIN	"
                                  + "S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID	inner join z_nodetree z on z.nodeid=cr.nodeid	WHERE "
                                  + " (c.ID='9128af02-96e5-4dce-866a-58eb4e5455b2')	) "
                                  + "cjb01 on cjb01.nodeid=n.nodeid "
                                  + "where gr.groupid='" + SqlText(groupid) + "' and n.nodeid<>'" + proumData + "' "
                                  + "order by gr.porder";
                return Node_Str;
            }


            #endregion
        }

        /// <summary>
        /// 全部定制节点  有国考集的机构树
        /// </summary>
        public class QYGKNodeTreeDAO_BJ : OrgTree.QYGKNodeTreeDAO
        {
            /// <summary>
            /// Same NodeType switch as GKOrgTree_BJ, except that the GK case passes Isvirtual into
            /// a single query builder. That builder adds the virtual groups itself instead of the
            /// switch choosing between two builders.
            /// </summary>
            public override  string GetSubNodeStr(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                string virtualType = config.Isvirtual;
                string strSql = "";
                switch (NodeType)
                {
                    case "":
                    case "Root":
                        strSql = GetGK_Str(nodeid, groupid);
                        break;
                    case "GK":
                        strSql = GetGK_DW_Str(GuiKou, nodeid, groupid,virtualType);
                        break;
                    case "DW":
                        strSql = Get_DW_SubStr(GuiKou, DwDmCode, nodeid, groupid);
                        break;
                    case "DW_V":
                        strSql = Get_DWV_SubStr(GuiKou, DwDmCode, nodeid, groupid);
                        break;
                }
                return strSql;
            }


            public override  IList GetSubNode(string NodeType, string groupid, string nodeid, string GuiKou, string DwDmCode, OrgTreeConfig config)
            {
                string virtualType = config.Isvirtual;

                IList list = new ArrayList();
                string strSql = GetSubNodeStr(NodeType, groupid, nodeid, GuiKou, DwDmCode, config);
                if (strSql != "")
                {
                    OrgTree_BJ otz = new OrgTree_BJ();
                    list = otz.GetTreeNodeInfo(strSql, nodeid, groupid,config);
                }
                return list;
            }


            #region 定制组织机构，带国考集 的操作

            /// <summary>
            /// 去得的当前单位的子单位
            /// </summary>
            /// <param name="nodeid"></param>
            /// <param name="DwDmcod"></param>
            /// <returns></returns>
            public override  string GetDWNodeChildren_Str(string nodeid, string DwDmcod)
            {
                // Creates no tables: its SQL names #tempChildNode, #tempAllNode and
                // #tempUserright, so it only works inside a batch that has already created them,
                // as Get_DW_SubStr and Get_DWV_SubStr do. The first half of the unit set holds
                // units with BJXB0199 '1' whose pk=1 link is to a node in #tempChildNode.
                string strproNodeid = "select b01.b00 from b01 inner join b01_node_r br1 on br1.b00=b01.b00 and br1.pk=1 inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid where b01.BJXB0199='1'";
                // The second half adds units with BJXB0199 '1' that have a pk=0 link to a node in
                // #tempChildNode and a pk=1 link to a node outside #tempAllNode. UNION merges both
                // halves without duplicates.
                strproNodeid = strproNodeid + " union select b01.b00 from b01 inner join b01_node_r pk1 on pk1.b00=b01.b00 inner join (select distinct b00 from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 on pk0.b00 = pk1.b00 where b01.BJXB0199='1' and pk1.pk=1 and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";
                // Counts level-1 children per parent where parent and child are each linked to
                // some node in #tempAllNode and the child is in the unit set above.
                string ChildCount_Str = "select s.dmparentcod as fdmcod,count(*) as subdwcount "
                                + "FROM b01 " +
                                "inner join zb02 on zb02.dmcod=b01.b00  " +
                                "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                                "inner join b01_node_r br on br.b00=s.dmparentcod " +
                                "inner join #tempAllNode bra on bra.nodeid=br.nodeid " +
                                "inner join b01_node_r cbr on cbr.b00=s.dmcod " +
                                "inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid " +
                                "where  s.dmparentlev=1 and s.dmcod in (" + strproNodeid + ") group by s.dmparentcod ";

                // Selects the level-1 children of DwDmcod that are in the unit set and visible.
                // Callers append this whole select after UNION, so its nine columns must stay in
                // the same order as the caller's own select.
                string strSql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype " +
                            " FROM B01 " +
                            "inner join #tempUserright as ur on ur.b00=b01.b00 " +
                            "inner join zb02 on zb02.dmcod = b01.b00 " +
                            "inner join zb02_hiber on zb02_hiber.dmcod = zb02.dmcod  " +
                            "inner join (" + strproNodeid + ") as pkDW on pkDW.b00 = b01.b00 " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where zb02_hiber.dmparentcod ='" + SqlText(DwDmcod) + "' and zb02_hiber.dmparentlev=1 ";

                return strSql;
            }

            /// <summary>
            /// 抽取定制组织的的顶级节点对应的 单位 存在国考集的状况 对应的 sql 
            /// </summary>
            /// <param name="nodeid"></param>
            /// <param name="groupid"></param>
            /// <returns></returns>
            public override  string GetGK_Str(string nodeid, string groupid)
            {
                // Delegates to the GK tree's root query, which embeds the unit-right text read by
                // that new GKOrgTree_BJ instance rather than this instance's field.
                OrgTree_BJ.GKOrgTree_BJ go = new OrgTree_BJ.GKOrgTree_BJ();
                string strSql = go.GetGK_Str(nodeid, groupid);
                return strSql;
            }

            /// <summary>
            /// 抽取定制组织的国考集下的单位
            /// </summary>
            /// <param name="GuiKou"></param>
            /// <param name="nodeid"></param>
            /// <param name="groupid"></param>
            /// <returns></returns>
            public override  string GetGK_DW_Str(string GuiKou, string nodeid, string groupid ,string Isvirtual)
            {
                // Stays empty unless Isvirtual is "1" and job-level codes exist. In that case it
                // holds both an extra where condition and a whole UNION branch, so it must be
                // appended right after the where clause and before ORDER BY.
                string strSubVBill = "";
                // GetGKChildDW_Str refers to #tempUserright, #tempChildNode and #tempAllNode,
                // which the batch below creates before the select that embeds it.
                string ChildCount_Str = GetGKChildDW_Str(nodeid, GuiKou); //统计下级单位个数
                
                string jb01Dmcod = SolraDex.SystemRight.GBXXGL.UserRight.GetJB01Dmcod();
                if ((Isvirtual == "1") && (jb01Dmcod != ""))
                {
                    //虚拟排出在内
                    strSubVBill = " and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v "
                            + " and B01Virtual.nodeid='" + SqlText(nodeid) + "'  " //机构节点
                            + " and B01Virtual.jb01dmcod in (" + jb01Dmcod + ")"  //职级代码
                            + " and B01Virtual.jb02dmcod='" + SqlText(GuiKou) + "' " + //国考集
                            "  )  union select B01Virtual.b00v as dmcod ,[name] as dmcpt ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as nodetype  " +
                            " from B01Virtual   " +
                            " inner join " +
                            " (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual " +
                            " inner join  B01Virtual_B00 " +
                            " on B01Virtual.b00v = B01Virtual_B00.b00v " +
                            " and B01Virtual.jb01dmcod in (" + jb01Dmcod + ") " +
                            " and B01Virtual.jb02dmcod='" + SqlText(GuiKou) + "' " +
                            " and B01Virtual.nodeid='" + SqlText(nodeid) + "' " +
                            " inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod " +
                            " group by B01Virtual.b00v ) B01Virtual_inpfrq " +
                            " on B01Virtual.b00v = B01Virtual_inpfrq.b00v ";
                }
                // Order within the batch: the three temp tables are filled first. #tempChildNode
                // gets the nodes whose parentNodeid in z_nodetree_gbhiber is nodeid, and
                // #tempAllNode gets those nodes plus nodeid itself. Then the top-unit select runs,
                // with the same zut filter as GKOrgTree_BJ.GetGK_DW_Str.
                string strSql = "select * into #tempUserright from (" + unitRight + ") tempUserright " +

                            "select nodeid into #tempChildNode from z_nodetree_gbhiber where parentNodeid='" + SqlText(nodeid) + "'" +
                            "select nodeid into #tempAllNode from z_nodetree_gbhiber where parentNodeid='" + SqlText(nodeid) + "' or nodeid='" + SqlText(nodeid) + "'" +

                            "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype  " +
                            "" +
                            " FROM B01 " +
                            "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlText(nodeid) + "' and bn.dmcod='" + SqlText(GuiKou) + "' " +
                            "inner join zb02 on b01.b00=zb02.dmcod  " +
                            "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                            "inner join #tempUserright as ur on ur.b00=b01.b00  " +
                            "inner join (select distinct dmcod from zb02 where dmcod not in (" +
                                "select ZB02_Hiber.dmcod  " +
                                "from ZB02_Hiber " +
                                "INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + SqlText(nodeid) + "' and b1.dmcod='" + SqlText(GuiKou) + "' " +
                                "inner join #tempUserright as ur1 on ur1.b00=b1.b00 " +
                                "INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + SqlText(nodeid) + "' and b2.dmcod='" + SqlText(GuiKou) + "' " +
                                "inner join #tempUserright as ur2 on ur2.b00=b2.b00 )) as zut on zut.dmcod=b01.b00 " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where ((s.dmparentlev='0') or (s.dmparentlev='1'))  "
                            + strSubVBill //排出了虚拟节点对应的
                            + " order by InpFrq";

                // All three temp tables are dropped after the select, in the same text.
                strSql = strSql + " drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";

               
                return strSql;
            }



            #region  抽出国考集下级机构，需要定制组织的数据
            /// <summary>
            /// 国考集下定制组织国考下的机构
            /// </summary>
            /// <param name="DwDmcod"></param>
            /// <param name="nodeid"></param>
            /// <param name="groupid"></param>
            /// <returns></returns>
            public override  string Get_DW_SubStr(string GuiKou, string DwDmcod, string nodeid, string groupid)
            {
                // Named strproNodeid but holds a full nine-column select from
                // GetDWNodeChildren_Str, which is appended after UNION below.
                string strproNodeid = GetDWNodeChildren_Str(nodeid, DwDmcod); //得到下级节点
                string ChildCount_Str = GetGKChildDW_Str(nodeid, GuiKou); //统计下级单位个数

                // Lists the children of DwDmcod in two ways and unions them. The first part takes
                // GK-linked units whose nearest qualifying GK parent is DwDmcod, using the
                // nearest-level rule of GKOrgTree_BJ.Get_DW_SubStr, and that also have a pk=1 link
                // to nodeid. The second part takes the level-1 children attached through nodes in
                // #tempChildNode. ORDER BY applies to the combined rows.
                string strSql = "select * into #tempUserright from (" + unitRight + ") tempUserright " +

                        "select nodeid into #tempChildNode from z_nodetree_gbhiber where parentNodeid='" + SqlText(nodeid) + "'" +
                        "select nodeid into #tempAllNode from z_nodetree_gbhiber where parentNodeid='" + SqlText(nodeid) + "' or nodeid='" + SqlText(nodeid) + "'" +
                        "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype  " +
                        "" +
                        " FROM B01 " +
                        "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlText(nodeid) + "'" +
                        "" +
                        "inner join b01_node_r br on b01.b00=br.b00 and br.Nodeid='" + SqlText(nodeid) + "' and br.pk=1" +
                        "inner join zb02 on b01.b00=zb02.dmcod  " +
                        "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                        "inner join #tempUserright as ur on ur.b00=b01.b00 " +
                        "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='" + SqlText(nodeid) + "'  " +
                        "inner join b01_jb02_r sb on sb.b00=sz.dmparentcod and sb.nodeid='" + SqlText(nodeid) + "' and sb.dmcod='" + SqlText(GuiKou) + "' and b.dmcod='" + SqlText(GuiKou) + "' " +
                        "inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1' " +
                        "group by sz.dmcod) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev  " +
                        "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                        "where s.dmparentcod='" + SqlText(DwDmcod) + "' union " + strproNodeid + " order by zb02.InpFrq";

                // The drops follow the unioned select, so the temp tables last only for this
                // batch.
                strSql = strSql + @" drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";


                return strSql;
            }

            public override  string Get_DWV_SubStr(string GuiKou, string DwDmcod, string nodeid, string groupid)
            {
                string strproNodeid = GetDWNodeChildren_Str(nodeid, DwDmcod); //得到下级节点
                string ChildCount_Str = GetGKChildDW_Str(nodeid, GuiKou); //统计下级单位个数

                // Returns the members of virtual group DwDmcod (a b00v value) that have a pk '1'
                // link to nodeid and are visible. These are unioned with the level-1 children of
                // DwDmcod from GetDWNodeChildren_Str. The batch first creates the three temp
                // tables that both parts and the child count read.
                string strSql = "select * into #tempUserright from (" + unitRight + ") tempUserright " +

                        "select nodeid into #tempChildNode from z_nodetree_gbhiber where parentNodeid='" + SqlText(nodeid) + "'" +
                        "select nodeid into #tempAllNode from z_nodetree_gbhiber where parentNodeid='" + SqlText(nodeid) + "' or nodeid='" + SqlText(nodeid) + "'" +
                        "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype  " +
                        "" +
                        " FROM B01 " +
                        " inner join B01Virtual_B00 on b01.b00=B01Virtual_B00.b00 and B01Virtual_B00.b00v ='" + SqlText(DwDmcod) + "'" +
                        "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + SqlText(nodeid) + "'" +
                        "" +
                        "inner join b01_node_r br on b01.b00=br.b00 and br.Nodeid='" + SqlText(nodeid) + "' and br.pk='1'" +
                        "inner join zb02 on b01.b00=zb02.dmcod  " +
                        "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                        "inner join #tempUserright as ur on ur.b00=b01.b00 " +
                      
                        "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                        " union " + strproNodeid + " order by zb02.InpFrq";


                return strSql;
            }



            /// <summary>
            /// //统计该下级单位的下级单位个数
            /// </summary>
            public override  string GetGKChildDW_Str(string nodeid, string GuiKou)
            {
                // Same unit set as GetDWNodeChildren_Str, built again here because this count
                // query is embedded on its own.
                string strproNodeid = "select b01.b00 from b01 inner join b01_node_r br1 on br1.b00=b01.b00 and br1.pk=1 inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid where b01.BJXB0199='1'";
                strproNodeid = strproNodeid + " union select b01.b00 from b01 inner join b01_node_r pk1 on pk1.b00=b01.b00 inner join (select distinct b00 from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 on pk0.b00 = pk1.b00 where b01.BJXB0199='1' and pk1.pk=1 and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";

                // UNION of two per-parent counts. One counts GK-linked parent/child pairs at any
                // level, as in GKOrgTree_BJ.GetChildCount_Str. The other counts level-1 pairs
                // linked through #tempAllNode whose child is in the unit set. A parent found by
                // both halves with different counts yields two rows; after the left join both give
                // haschild 1, and the outer select distinct keeps one.
                string ChildCount_Str = "select distinct s.dmparentcod as fdmcod,count(*) as subdwcount "
                                        + " FROM B01 "
                                        + "inner join #tempUserright bur on bur.b00=b01.b00 "
                                        + "inner join zb02 on zb02.dmcod=b01.b00  "
                                        + "inner join zb02_hiber s on b01.b00=s.dmcod "
                                        + "inner join b01_jb02_r br on br.b00=s.dmparentcod and br.dmcod='" + SqlText(GuiKou) + "' and br.nodeid='" + SqlText(nodeid) + "'  "
                                        + "inner join b01_jb02_r cbr on cbr.b00=s.dmcod  and cbr.dmcod='" + SqlText(GuiKou) + "' and cbr.nodeid='" + SqlText(nodeid) + "' "
                                        + "group by s.dmparentcod "
                                        + "union " +
                                        "select s.dmparentcod as fdmcod,count(*) as subdwcount "
                                        + " FROM b01 "
                                        + "inner join #tempUserright bur on bur.b00=b01.b00 "
                                        + "inner join zb02 on zb02.dmcod=b01.b00  "
                                        + "inner join zb02_hiber s on b01.b00=s.dmcod  "
                                        + "inner join b01_node_r br on br.b00=s.dmparentcod "
                                        + "inner join #tempAllNode bra on bra.nodeid=br.nodeid "
                                        + "inner join b01_node_r cbr on cbr.b00=s.dmcod  "
                                        + "inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid "
                                        + "where  s.dmparentlev=1 and s.dmcod in (" + strproNodeid + ") group by s.dmparentcod ";

                return ChildCount_Str;
            }

            /// <summary>
            /// Declared after the methods, but as a field initializer it is set when the instance
            /// is created, before any method can run.
            /// </summary>
            string unitRight = SolraDex.SystemRight.GBXXGL.UserRight.GetUnitRight();

            #endregion

            #endregion

        }


        /// <summary>
        /// 全部定制节点  无国考集的机构树
        /// </summary>
        public class QYDWNodeTreeDAO_BJ : OrgTree.QYDWNodeTreeDAO
        {



            /// <summary>
            /// "" or Root gives the user's topmost visible units under nodeid, and DW gives a
            /// unit's children. Other types yield "".
            /// </summary>
            public override  string GetSubNodeStr(string NodeType, string DwDmCode, string nodeid, string groupid , OrgTreeConfig config)
            {
                string strSql = "";
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        strSql = GetTopDW_Str(nodeid, groupid);
                        break;
                    case "DW":
                        strSql = Get_DW_SubStr(DwDmCode, nodeid, groupid);
                        break;
                }
                return strSql;
            }


            public override  IList GetSubNode(string NodeType, string DwDmCode, string nodeid, string groupid , OrgTreeConfig config)
            {
                IList list = new ArrayList();
                string strSql = GetSubNodeStr(NodeType, DwDmCode, nodeid, groupid, config);
                if (strSql != "")
                {
                    OrgTree_BJ otz = new OrgTree_BJ();
                    list = otz.GetTreeNodeInfo(strSql, nodeid, groupid,config);
                }
                return list;
            }


            #region 定制组织机构，不带国考集 的操作

            /// <summary>
            /// Same unit set and child count as the QYGK version, and it likewise needs the three
            /// temp tables from the caller's batch, which here Get_DW_SubStr creates.
            /// </summary>
            public override  string GetDWNodeChildren_Str(string nodeid, string DwDmcod)
            {
                string strproNodeid = "select b01.b00 from b01 inner join b01_node_r br1 on br1.b00=b01.b00 and br1.pk=1 inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid where b01.BJXB0199='1'";
                strproNodeid = strproNodeid + " union select b01.b00 from b01 inner join b01_node_r pk1 on pk1.b00=b01.b00 inner join (select distinct b00 from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 on pk0.b00 = pk1.b00 where b01.BJXB0199='1' and pk1.pk=1 and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";
          
                string ChildCount_Str = "select s.dmparentcod as fdmcod,count(*) as subdwcount "
                                + "FROM b01 " +
                                "inner join zb02 on zb02.dmcod=b01.b00  " +
                                "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                                "inner join b01_node_r br on br.b00=s.dmparentcod " +
                                "inner join #tempAllNode bra on bra.nodeid=br.nodeid " +
                                "inner join b01_node_r cbr on cbr.b00=s.dmcod " +
                                "inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid " +
                                "where  s.dmparentlev=1 and s.dmcod in (" + strproNodeid + ") group by s.dmparentcod ";
             

                // The column order here (dmlevcod, InpAbr, Inpfrq) matches the first select in
                // this class's Get_DW_SubStr, which this select is UNIONed after.
                string strSql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype  " +
                            " FROM B01 " +
                            "inner join #tempUserright as ur on ur.b00=b01.b00 " +
                            "inner join zb02 on zb02.dmcod = b01.b00 " +
                            "inner join zb02_hiber on zb02_hiber.dmcod = zb02.dmcod  " +
                            "inner join (" + strproNodeid + ") as pkDW on pkDW.b00 = b01.b00 " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where zb02_hiber.dmparentcod ='" + SqlText(DwDmcod) + "' and zb02_hiber.dmparentlev=1 ";

                return strSql;
            }


            public override  string GetTopDW_Str(string nodeid, string groupid)
            {
                string ChildCount_Str = GetChildCount_Str(nodeid);
                // GetNodeChildren returns a comma-separated list of node IDs. The next line
                // escapes it and wraps each item in quotes for IN (...); for example, a,b becomes
                // 'a','b'.
                string childTree = SolraDex.SystemRight.GBXXGL.UserRight.GetNodeChildren(nodeid, false); 
                childTree = "'" + SqlText(childTree).Replace(",", "','") + "'";
                // Fills #tempChildNode with the listed nodes that exist in z_nodetree, and
                // #tempAllNode with those plus nodeid. The main select keeps units linked to
                // nodeid whose ZB02_Hiber parent, at their smallest dmparentlev, is not visible to
                // the user. For example, if the user sees unit A and A's nearest parent is hidden,
                // A is a root, while A's child B, whose nearest parent is A, is left for A's
                // expansion. Units with no ZB02_Hiber row never appear.
                string strSql = "select * into #tempUserright from (" + unitRight + ") tempUserright " +
                            "select * into #tempChildNode from (select nodeid from z_nodetree where nodeid in ("+childTree+")) temchild;" +
                            "select * into #tempAllNode from #tempChildNode ;insert into #tempAllNode(nodeid) values('" + SqlText(nodeid) + "')" +
                            "select distinct b01.b00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype from b01 inner join zb02 on b01.b00=zb02.dmcod " +
                            "inner join zb02_hiber s on b01.b00=s.dmcod inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + SqlText(nodeid) + "' inner join " +
                            "(select distinct self.dmcod from zb02_hiber self " +
                            "inner join #tempUserright as ur on ur.b00=self.dmcod " +
                            "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz group by sz.dmcod) t on t.dmcod=self.dmcod and t.lev=self.dmparentlev " +
                            "where self.dmparentcod not in ( select distinct b00 from  #tempUserright) ) as rightnofather " +
                            "on b01.b00 = rightnofather.dmcod left join " +
                            "(" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "order by zb02.inpfrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";

                // The three temp tables are dropped only after the select, because the embedded
                // child count reads all of them.
                return strSql;
            }

            public override  string Get_DW_SubStr(string DwDmcod, string nodeid, string groupid)
            {
                string ChildCount_Str = GetChildCount_Str(nodeid);
                string strproNodeid = GetDWNodeChildren_Str(nodeid, DwDmcod);
                string childTree = SolraDex.SystemRight.GBXXGL.UserRight.GetNodeChildren(nodeid, false);
                // Same list quoting as in GetTopDW_Str.
                childTree = "'" + SqlText(childTree).Replace(",", "','") + "'";
                // Returns the visible level-1 units under DwDmcod that are linked to nodeid,
                // unioned with the level-1 units attached through child nodes from
                // GetDWNodeChildren_Str. The three temp tables are created first, because both the
                // child count and the second half read them, and they are dropped last.
                string strSql = "select * into #tempUserright from (" + unitRight + ") tempUserright " +

                            "select * into #tempChildNode from (select nodeid from z_nodetree where nodeid in (" + childTree + ")) temchild;" +
                            "select * into #tempAllNode from #tempChildNode ;insert into #tempAllNode(nodeid) values('" + SqlText(nodeid) + "')" +
                            "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as nodetype " +
                            " FROM B01 inner join zb02_hiber s on b01.b00=s.dmcod " +
                            "inner join zb02 on b01.b00=zb02.dmcod " +
                            "inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + SqlText(nodeid) + "' " +
                            "inner join #tempUserright as ur on ur.b00=b01.b00 " +
                            "left join (" + ChildCount_Str + ") as ct on ct.fdmcod=b01.b00 " +
                            "where s.dmparentlev=1 and s.dmparentcod='" + SqlText(DwDmcod) + "' union " + strproNodeid + "order by zb02.inpfrq; drop table   #tempUserright ; drop table   #tempChildNode ; drop table   #tempAllNode ;";

                return strSql;
            }

            public override  string GetChildCount_Str(string nodeid)
            {
                // Same unit set as GetDWNodeChildren_Str, rebuilt for this count query.
                string strproNodeid = "select b01.b00 from b01 inner join b01_node_r br1 on br1.b00=b01.b00 and br1.pk=1 inner join #tempChildNode on #tempChildNode.nodeid=br1.nodeid where b01.BJXB0199='1'";
                strproNodeid = strproNodeid + " union select b01.b00 from b01 inner join b01_node_r pk1 on pk1.b00=b01.b00 inner join (select distinct b00 from b01_node_r inner join #tempChildNode on #tempChildNode.nodeid=b01_node_r.nodeid where pk=0 ) as pk0 on pk0.b00 = pk1.b00 where b01.BJXB0199='1' and pk1.pk=1 and pk1.nodeid not in (select distinct nodeid from #tempAllNode) ";

                // UNION of two per-parent level-1 counts. One counts pairs where parent and child
                // are both linked to nodeid; the other counts pairs over nodes in #tempAllNode
                // whose child is in the unit set. A parent found by both halves with different
                // counts yields two ct rows, which collapse to one under the callers' select
                // distinct, since both give haschild 1.
                string ChildCount_Str = "select s.dmparentcod as fdmcod,count(*) as subdwcount "
                                + "FROM b01 " +
                                "inner join #tempUserright as bur on bur.b00=b01.b00 " +
                                "inner join zb02 on zb02.dmcod=b01.b00  " +
                                "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                                "inner join b01_node_r br on br.b00=s.dmparentcod and br.NodeID='" + SqlText(nodeid) + "' " +
                                "inner join b01_node_r cbr on cbr.b00=s.dmcod and cbr.NodeID='" + SqlText(nodeid) + "' " +
                                " where  s.dmparentlev=1 group by s.dmparentcod " +

                                "union " +

                                "select s.dmparentcod as fdmcod,count(*) as subdwcount "
                                + " FROM b01 "
                                + "inner join #tempUserright as bur on bur.b00=b01.b00 "
                                + "inner join zb02 on zb02.dmcod=b01.b00  "
                                + "inner join zb02_hiber s on b01.b00=s.dmcod  "
                                + "inner join b01_node_r br on br.b00=s.dmparentcod "
                                + "inner join #tempAllNode bra on bra.nodeid=br.nodeid "
                                + "inner join b01_node_r cbr on cbr.b00=s.dmcod  "
                                + "inner join #tempAllNode cbra on cbra.nodeid=cbr.nodeid "
                                + "where  s.dmparentlev=1 and s.dmcod in (" + strproNodeid + ") group by s.dmparentcod ";

                return ChildCount_Str;
            }

            /// <summary>
            /// Same per-instance unit-right text as the other DAOs, read when this DAO is
            /// constructed and embedded into #tempUserright by each batch.
            /// </summary>
            string unitRight = SolraDex.SystemRight.GBXXGL.UserRight.GetUnitRight();

            #endregion

        }

    }
}
