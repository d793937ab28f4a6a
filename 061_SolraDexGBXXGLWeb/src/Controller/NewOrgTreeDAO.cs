/*
 * Builds the levels of a tree for a node whose tree type is "1", where units are grouped under
 * jb02 codes (GuiKou) through b01_jb02_r. GetSubNode routes by item type: the root lists the
 * node's jb02 codes, and a "GK" item lists its top units, mixing in virtual groups when Isvirtual
 * is "1". A "DW" item lists the units that hang under it within the same GuiKou, and a "DW_V" item
 * lists the member units of a virtual group. Every query is limited by the rights SQL from
 * UserRight.GetUnitRight(), and child flags come from the count fragments GetStrDWChildren or
 * GetStrDWChildrenNoB00V, left-joined on fdmcod.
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
    public class NewOrgTreeDAO
    {
        public NewOrgTreeDAO()
        {
        }
        private string GetRoleLimit()
        {
            string role_id = System.Web.HttpContext.Current.Session["ROLE_ID"] + "";
            string strRoleLimt = " 1=1 ";
            return strRoleLimt;
        }

        /// <summary>
        /// Doubles single quotes for use inside SQL literals; null becomes "" first.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value + "").Replace("'", "''");
        }

        /// <summary>
        /// 根据当前节点的NodeID和NodeType（GK、DW、DW_V）取得其下级节点的集合。条件参数NodeType为GK时，判断Isvirtual是否为true，true则调用GetDW_V,false则调用GetDW,条件参数NodeType为DW时调用GetDW。
        /// </summary>
        /// <param name="NodeType"></param>
        /// <param name="DwDmCode"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public IList GetSubNode(string NodeType, string GuiKou, string DwDmCode, string Isvirtual, string nodeid, string groupid)
        {
            // The three-argument GetDW and GetDW_V take only GuiKou and list top units; the
            // four-argument overloads also take DwDmCode and list what sits under that unit or
            // virtual group. Types not handled return the empty list.
            IList Organization_list = new ArrayList();
            switch (NodeType)
            {
                case "Root"://取得最顶层根节点
                case "":
                    Organization_list = GetRoot(nodeid, groupid);
                    break;
                case "GK":
                    if (Isvirtual == "1")
                    {
                        Organization_list = GetDW_V(GuiKou, nodeid, groupid);
                    }
                    else
                    {
                        Organization_list = GetDW(GuiKou, nodeid, groupid);
                    }
                    break;
                case "DW"://取得下级单位列表
                    Organization_list = GetDW(GuiKou, DwDmCode, nodeid, groupid);
                    break;               
                case "DW_V"://取得下级虚拟单位列表
                    Organization_list = GetDW_V(GuiKou, DwDmCode, nodeid, groupid);
                    break;
                default:
                    break;
            }

            return Organization_list;
        }
        /// <summary>
        /// 取得根节点.取得当前节点下的归口集合.
        /// </summary>
        /// <returns></returns>
        private IList GetRoot(string nodeid, string groupid)
        {
            string strJB02RightByRoot = UserRight.GetJB02Right();
            string strStrDWCount = UserRight.GetUnitRight();
            IList list = new ArrayList();
            string sql = "";
            //获取根节点信息
            sql = "select distinct jb02.*,(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild from jb02 inner join (select distinct br.dmcod as dmcod,count(*) as dwcount from b01 inner join (" + strStrDWCount + ") as ur on ur.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00 inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod inner join b01_jb02_r br on b01.b00=br.b00  and nodeid='" + EscapeSql(nodeid) + "' where zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1 group by br.dmcod) as ct on ct.dmcod=jb02.dmcod where jb02.nodeid='" + EscapeSql(nodeid) + "' order by jb02.InpFrq";

            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "GK";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
                    node.GuiKou = dr["dmcod"] + "";//根节点下级的归口是该用户能管理的归口
                    node.DmCpt = dr["dmcpt"] + "";
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = dr["dmcod"] + "";
                    // Root items fill DmLevCod, while unit items in the other methods fill
                    // DmParentLev from the same dmlevcod column.
                    node.DmLevCod = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    // titlevalue is copied after the CR-LF removal, so it needs no second Replace.
                    node.titlevalue = node.DmCpt;
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// 当前节点在b01_jb02_r中的dmcod与nodeid和当前用户所能管理的前几层级中的下级单位（不管是否为会计机构）。判断dmcpt是否为“应填不填”生成title值。
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static IList GetDW(string GuiKou, string nodeid, string groupid)
        {
            IList list = new ArrayList();
            string strStrDWCount = UserRight.GetUnitRight();
            // GetStrDWChildren is static, which lets this static overload call it.
            string strStrDWChildren = GetStrDWChildren(GuiKou, nodeid);            
            string sql = "";
            // The rights query is copied once into #tempUserright because the statement needs it
            // three times: for the listed units and for both sides of the exclusion. A unit is
            // excluded when any zb02_hiber row links it to a parent that is also linked to the
            // same GuiKou and node and is in rights, so only units with no such visible ancestor
            // stay as top level. Example: if A is a visible ancestor of B under the same GuiKou,
            // only A is listed here. The same batch drops the temp table after the select.
            sql = "select * into #tempUserright from (" + strStrDWCount + ") tempUserright select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + EscapeSql(nodeid) + "' and bn.dmcod='" + EscapeSql(GuiKou) + "' inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join #tempUserright as ur on ur.b00=b01.b00 inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + EscapeSql(nodeid) + "' and b1.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright as ur1 on ur1.b00=b1.b00 INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + EscapeSql(nodeid) + "' and b2.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright  as ur2 on ur2.b00=b2.b00 ))as zut on zut.dmcod=b01.b00 left join (" + strStrDWChildren + ") as ct on ct.fdmcod=b01.b00 where (s.dmparentlev='0') or (s.dmparentlev='1') order by zb02.InpFrq drop table   #tempUserright ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "DW";                    
                    node.GuiKou = dr["guikou"] + "";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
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
        /// 当前节点在b01_jb02_r中的dmcod与nodeid和当前用户所能管理的前几层级中的下级单位（不管是否为会计机构）。判断dmcpt是否为“应填不填”生成title值。
        /// </summary>
        /// <param name="GuiKou"></param>
        /// <param name="DwDmCode"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private IList GetDW(string GuiKou, string DwDmCode, string nodeid, string groupid)
        {
            IList list = new ArrayList();
            string strStrDWCount = UserRight.GetUnitRight();
            string strStrDWChildren = GetStrDWChildren(GuiKou, nodeid);
            string sql = "";
            // The derived table t finds, for each unit linked to GuiKou in the node, the smallest
            // dmparentlev among its ancestors that are linked to the same GuiKou and have
            // b01.BJXB0199 = '1'. Joining s on that level, with s.dmparentcod = DwDmCode, keeps
            // the units whose nearest such ancestor is DwDmCode. Example: C has parent B (level 1,
            // BJXB0199 not '1') and grandparent A (level 2, BJXB0199 '1'); t gives level 2, so C
            // is listed under A, not under B.
            sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild   FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + EscapeSql(nodeid) + "'inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join ( " + strStrDWCount + " ) as ur on ur.b00=b01.b00 inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='" + EscapeSql(nodeid) + "' inner join  b01_jb02_r sb on sb.b00=sz.dmparentcod and sb.nodeid='" + EscapeSql(nodeid) + "' and sb.dmcod='" + EscapeSql(GuiKou) + "' and b.dmcod='" + EscapeSql(GuiKou) + "'  inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1' group by sz.dmcod) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev left join (" + strStrDWChildren + ") as ct on ct.fdmcod=b01.b00 where s.dmparentcod='" + EscapeSql(DwDmCode) + "' order by zb02.InpFrq";


            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "DW";  
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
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
        /// 当前节点的dmcod与nodeid和当前用户所能管理的前几层级中的下级单位（是会计机构）。判断dmcpt是否为“应填不填”生成title值。
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public IList GetDW_V(string GuiKou, string nodeid,string groupid)
        {
            IList list = new ArrayList();
            string strStrDWCount = UserRight.GetUnitRight();
            // jb01Dmcod is placed inside IN (...) without quoting, so it must already be a valid
            // SQL list.
            string jb01Dmcod = UserRight.GetJB01Dmcod();
            string strStrDWChildren = GetStrDWChildrenNoB00V(GuiKou, nodeid);
            string sql = "";

            // Returns real top units and virtual groups in one list. The first part repeats the
            // top-unit query of the static GetDW but drops units that belong to a B01Virtual group
            // for this node, these jb01 codes and GuiKou. The second part adds each such group as
            // a row with dwtype 'DW_V', haschild '1' and an InpFrq equal to the smallest inpfrq
            // among its members, so the group sorts beside its earliest member. UNION removes
            // duplicate rows, and the final order by InpFrq covers both parts.
            sql = "select * into #tempUserright from (" + strStrDWCount + ") tempUserright select * from (select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as dwtype  FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + EscapeSql(nodeid) + "' and bn.dmcod='" + EscapeSql(GuiKou) + "' inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join #tempUserright as ur on ur.b00=b01.b00 inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + EscapeSql(nodeid) + "' and b1.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright as ur1 on ur1.b00=b1.b00 INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + EscapeSql(nodeid) + "' and b2.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright  as ur2 on ur2.b00=b2.b00 ))as zut on zut.dmcod=b01.b00 left join (" + strStrDWChildren + ") as ct on ct.fdmcod=b01.b00 where ((s.dmparentlev='0') or (s.dmparentlev='1'))  and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='" + EscapeSql(nodeid) + "'  and B01Virtual.jb01dmcod in (" + jb01Dmcod + ") and B01Virtual.jb02dmcod='" + EscapeSql(GuiKou) + "' )) as  dw   union select B01Virtual.b00v as dmcod ,[name] as dmcpt ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as dwtype   from B01Virtual inner join (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual inner join  B01Virtual_B00  on B01Virtual.b00v = B01Virtual_B00.b00v and B01Virtual.jb01dmcod in (" + jb01Dmcod + ") and B01Virtual.jb02dmcod='" + EscapeSql(GuiKou) + "' and B01Virtual.nodeid='" + EscapeSql(nodeid) + "' inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod  group by B01Virtual.b00v ) B01Virtual_inpfrq on B01Virtual.b00v = B01Virtual_inpfrq.b00v  order by InpFrq drop table   #tempUserright ";

            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    // NodeType comes from dwtype, so real units come back as "DW" and groups as
                    // "DW_V", which GetSubNode routes to the matching four-argument overload.
                    node.NodeType = dr["dwtype"] + "";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
                    node.GuiKou = dr["guikou"] + "";
                    node.DmCpt = dr["dmcpt"] + "";
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = dr["dmcod"] + "";
                    // Virtual group rows carry an empty dmlevcod.
                    node.DmParentLev = dr["dmlevcod"] + "";
                    node.InpAbr = dr["InpAbr"] + "";
                    node.InpFrq = dr["inpFrq"] + "";
                    node.titlevalue = dr["titlevalue"] + "";
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    // Every row from this method, real unit or group, is marked Isvirtual; the
                    // four-argument GetDW_V does not set this flag.
                    node.Isvirtual = true;
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// 当前节点在b01_jb02_r中的dmcod与nodeid和当前用户所能管理的前几层级中的下级单位（不管是否为会计机构）。判断dmcpt是否为“应填不填”生成title值。
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private IList GetDW_V(string GuiKou, string DwDmCode, string nodeid, string groupid)
        {
            IList list = new ArrayList();
            string strStrDWCount = UserRight.GetUnitRight();
            string strStrDWChildren = GetStrDWChildrenNoB00V(GuiKou, nodeid);
            string sql = "";

            //取得B01Virtual.b00v=DwDmCode的B00的下级单位
            sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild   FROM B01  inner join B01Virtual_B00 on b01.b00=B01Virtual_B00.b00 and B01Virtual_B00.b00v ='" + EscapeSql(DwDmCode) + "'inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + EscapeSql(nodeid) + "'inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join ( " + strStrDWCount + " ) as ur on ur.b00=b01.b00 left join (" + strStrDWChildren + ") as ct on ct.fdmcod=b01.b00 order by zb02.InpFrq";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    // Members come back as "DW", so expanding one goes to the four-argument GetDW.
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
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
        /// 当前节点下的下级机构的b00是否有下级机构，在查询当前节点下的下级机构的sql语句中可以使用。
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        public static string GetStrDWChildren(string GuiKou, string nodeid)
        {
            string strStrDWCount = UserRight.GetUnitRight();
            // No dmparentlev filter is applied, so every zb02_hiber ancestor row counts: a unit is
            // flagged as having children when any in-rights descendant at any depth is linked to
            // the same GuiKou and node. Example: for A over B over C, with C linked to GuiKou and
            // B not, the row (C, parent A) still gives A a count.
            string strStrDWChildren = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount FROM B01 inner join (" + strStrDWCount + ") as bur on bur.b00=b01.b00 inner join zb02 cz on cz.dmcod=b01.b00 inner join zb02_hiber cs on cs.dmcod=cz.dmcod inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='" + EscapeSql(GuiKou) + "' and br.nodeid='" + EscapeSql(nodeid) + "' inner join b01_jb02_r cbr on cbr.b00=cs.dmcod  and cbr.dmcod='" + EscapeSql(GuiKou) + "' and cbr.nodeid='" + EscapeSql(nodeid) + "' group by cs.dmparentcod ";
            return strStrDWChildren;
        }

        /// <summary>
        /// 当前节点在B01Virtual_B00的所有下级单位中，是否有下级单位，并且这些下级机构的b00不为B01Virtual_B00.b00v=当前节点的dmcod
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        private string GetStrDWChildrenNoB00V(string GuiKou, string nodeid)
        {
            string strStrDWCount = UserRight.GetUnitRight();
            string jb01Dmcod = UserRight.GetJB01Dmcod();
            // Same count as GetStrDWChildren, but descendants that are members of a B01Virtual
            // group for this node, these jb01 codes and GuiKou are left out, matching the units
            // that GetDW_V lists only through their groups.
            string strStrDWChildren ="select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount FROM B01 inner join (" + strStrDWCount + ") as bur on bur.b00=b01.b00 inner join zb02 cz on cz.dmcod=b01.b00 inner join zb02_hiber cs on cs.dmcod=cz.dmcod inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='" + EscapeSql(GuiKou) + "' and br.nodeid='" + EscapeSql(nodeid) + "' inner join b01_jb02_r cbr on cbr.b00=cs.dmcod  and cbr.dmcod='" + EscapeSql(GuiKou) + "' and cbr.nodeid='" + EscapeSql(nodeid) + "' where b01.b00 not in  (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='" + EscapeSql(nodeid) + "'  and B01Virtual.jb01dmcod in (" + jb01Dmcod + ") and B01Virtual.jb02dmcod='" + EscapeSql(GuiKou) + "') group by cs.dmparentcod ";
            return strStrDWChildren;
        }
    }
}
