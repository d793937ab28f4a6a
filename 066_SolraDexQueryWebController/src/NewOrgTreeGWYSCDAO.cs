/*
 * Builds the levels of the unit tree that sit under jb02 codes (GuiKou) for a tree node, including
 * B01Virtual entries that group real units. GetSubNode routes each request by node type and the
 * Isvirtual flag to GetRoot, one of two GetDW overloads, or one of two GetDW_V overloads. Each
 * builds a SQL batch from UserRightGWYSC right subqueries, a child-count subquery from
 * GetStrDWChildren or GetStrDWChildrenNoB00V, and quoted parameters, then runs it with
 * DataSource.ExecuteQuery. Rows become NewOrgTreeGWYSC nodes with TreeJb02Type "1".
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：组织树公务员数采(非ballast的树相关操作)
    /// 
    /// 在Ballast树的基础上修改
    /// Ballast树的方法就是一个
    /// GetSubNode
    /// </summary>
    public class NewOrgTreeGWYSCDAO
    {
        public NewOrgTreeGWYSCDAO()
        {
        }

        /// <summary>
        /// Same quote doubling as the other tree classes: ' becomes '' and null passes through.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取当前登录用户的角色限制条件
        /// </summary>
        /// <returns></returns>
        private string GetRoleLimit()
        {
            string role_id = "" + HttpContext.Current.Session["ROLE_ID"];
            string sb_str = " 1=1 ";
            return sb_str;
        }
        
        #region 获取组织树子节点_通用方法 GetSubNode
        /// <summary>
        /// "Root" or "" lists the jb02 entries. "GK" lists that entry's top units: real units only
        /// when Isvirtual is not "1", with virtual groupings added when it is. "DW" lists the
        /// children of DwDmCode and "DW_V" the members of virtual unit DwDmCode. Other types, null
        /// included, return an empty list.
        /// </summary>
        public IList GetSubNode(string NodeType,string GuiKou,string DwDmCode,string Isvirtual,string nodeid,string groupid)
        {

            IList al = new ArrayList();
            switch (NodeType)
            {
                case "Root":
                case "":
                    al = GetRoot(nodeid, groupid);
                    break;
                case "GK":
                    if (Isvirtual == "1")
                    {
                            al =  GetDW_V(GuiKou, nodeid, groupid);
                    }
                    else
                    {
                            al =  GetDW(GuiKou,  nodeid, groupid);
                    }
                    break;
                case "DW":
                    al =  GetDW(GuiKou, DwDmCode, nodeid, groupid);
                    break;
                case "DW_V":
                    al =  GetDW_V(GuiKou, DwDmCode, nodeid, groupid);
                    break;
            }
            return al;
        } 
        #endregion

        #region 获取组织树的根节点数据源
        private IList GetRoot(string nodeid, string groupid)
        {
            string strRight_Jb02 = SolraDex.GBXXGL.Web.UserRightGWYSC.GetJB02Right();
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight(nodeid);
            IList al = new ArrayList();
            string Sql = "";
            // Returns the jb02 rows of nodeid that have at least one permitted unit linked through
            // b01_jb02_r for this node at zb02_hiber level 0 or 1. Because ct is inner joined, its
            // count is at least 1, so haschild is 1 for every row returned. Rows are ordered by
            // jb02.InpFrq.
            Sql = "select distinct jb02.*,(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild from jb02 inner join (select distinct br.dmcod as dmcod,count(*) as dwcount from b01 inner join ("+strRol+") as ur on ur.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00 inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod inner join b01_jb02_r br on b01.b00=br.b00  and nodeid='"+EscapeSql(nodeid)+"' where zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1 group by br.dmcod) as ct on ct.dmcod=jb02.dmcod where jb02.nodeid='"+EscapeSql(nodeid)+"' order by jb02.InpFrq";
            DataTable dt = DataSource.ExecuteQuery(Sql);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "GK";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
                    // The jb02 code fills both GuiKou, the value the GK and DW branches of
                    // GetSubNode filter by, and DmCod.
                    node.GuiKou = "" + datarow["dmcod"];

                    node.DmCpt = "" + datarow["dmcpt"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["dmcod"];
                    // Unlike the unit rows, the level here goes to DmLevCod rather than
                    // DmParentLev.
                    node.DmLevCod = "" + datarow["dmlevcod"];
                    node.InpAbr = "" + datarow["InpAbr"];
                    node.InpFrq = "" + datarow["inpFrq"];
                    node.titlevalue = node.DmCpt;
                    node.HasChildren =!("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        } 
        #endregion

        #region 获取组织树的单位数据对象列表通过单位点击的库口树节点
        /// <summary>
        /// 获取单位的数据源, 通过单位点击的库口树节点
        /// </summary>
        /// <param name="GuiKou"></param>
        /// <param name="nodeid"></param>
        /// <param name="groupid"></param>
        /// <returns></returns>
        private IList GetDW(string GuiKou, string nodeid, string groupid)
        {
            IList al = new ArrayList();
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight(nodeid);
            string subdw = GetStrDWChildren(GuiKou,nodeid);
            // The right subquery is copied once into #tempUserright because the batch joins it
            // three times. The query takes units linked to nodeid under GuiKou that are in the
            // right set. It drops any unit that has an ancestor, at any zb02_hiber level, also
            // linked under the same GuiKou and in the right set, so each returned unit is a top
            // unit within this GuiKou. The closing drop frees the name for a later SELECT INTO on
            // the same session, which would otherwise fail.
            string Sql = "select * into #tempUserright from ("+strRol+") tempUserright select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                        " FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='"+EscapeSql(nodeid)+"' and bn.dmcod='"+EscapeSql(GuiKou)+"' inner join zb02 on b01.b00=zb02.dmcod  inner join zb02_hiber s on b01.b00=s.dmcod" +
                        " inner join #tempUserright as ur on ur.b00=b01.b00 " +
                        "inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + EscapeSql(nodeid) + "' and b1.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright as ur1 on ur1.b00=b1.b00  INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + EscapeSql(nodeid) + "' and b2.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright  as ur2 on ur2.b00=b2.b00 ))as zut on zut.dmcod=b01.b00 " +
                        " left join (" + subdw + ") as ct on ct.fdmcod=b01.b00 where (s.dmparentlev='0') or (s.dmparentlev='1') order by zb02.InpFrq " +
                        "drop table   #tempUserright ";
            // The where clause keeps only units that have a zb02_hiber row at level 0 or 1, and
            // DISTINCT folds the duplicate rows that the hierarchy join produces.
            DataTable dt = DataSource.ExecuteQuery(Sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "DW";
                    // guikou comes from bn.dmcod, which the join pins to the requested GuiKou.
                    node.GuiKou = "" + datarow["guikou"];
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";

                    node.DmCpt = "" + datarow["dmcpt"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["dmcod"];
                    node.DmParentLev = "" + datarow["dmlevcod"];
                    node.InpAbr = "" + datarow["InpAbr"];
                    node.InpFrq = "" + datarow["inpFrq"];

                    node.titlevalue = "" + datarow["titlevalue"];
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren =!("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        }

        /// <summary>
        /// 获取单位的数据源, 现任务单位点击树节点
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        private IList GetDW(string GuiKou, string DwDmCode, string nodeid, string groupid)
        {
            IList al = new ArrayList();
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight(nodeid);
            string subdw = GetStrDWChildren(GuiKou, nodeid);
            // Subquery t finds, for each unit under GuiKou, the smallest dmparentlev among
            // ancestors that meet two tests: they are also under GuiKou for this node, and their
            // b01 row has BJXB0199 '1'. A unit is returned when its zb02_hiber row at that level
            // has DwDmCode as its parent. A unit whose direct parent fails those tests therefore
            // appears under the nearest ancestor that passes. This overload embeds the right
            // subquery directly, with no temp table.
            string Sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                        " FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='"+EscapeSql(nodeid)+"'" +
                        "inner join zb02 on b01.b00=zb02.dmcod  inner join zb02_hiber s on b01.b00=s.dmcod " +
                        "inner join ( " + strRol + " ) as ur on ur.b00=b01.b00 " +
                        "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='"+EscapeSql(nodeid)+"' inner join  b01_jb02_r sb on sb.b00=sz.dmparentcod and sb.nodeid='"+EscapeSql(nodeid)+"' and sb.dmcod='"+EscapeSql(GuiKou)+"' and b.dmcod='"+EscapeSql(GuiKou)+"' " +
                        " inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1' group by sz.dmcod) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev " +
                        " left join (" + subdw + ") as ct on ct.fdmcod=b01.b00 where s.dmparentcod='" + EscapeSql(DwDmCode) + "' order by zb02.InpFrq "
                        ;
            DataTable dt = DataSource.ExecuteQuery(Sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
                    node.GuiKou = "" + datarow["guikou"];
                    node.DmCpt = "" + datarow["dmcpt"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["dmcod"];
                    node.DmParentLev = "" + datarow["dmlevcod"];
                    node.InpAbr = "" + datarow["InpAbr"];
                    node.InpFrq = "" + datarow["inpFrq"];
                    node.titlevalue = "" + datarow["titlevalue"];
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = !("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        }
        #endregion


        #region 获取组织树的单位数据对象列表通过单位点击的库口树节点(虚拟机构)
        /// <summary>
        /// 获取单位的数据源, 通过单位点击的库口树节点
        /// </summary>
        /// <param name="GuiKou"></param>
        /// <param name="nodeid"></param>
        /// <param name="groupid"></param>
        /// <returns></returns>
        private IList GetDW_V(string GuiKou, string nodeid, string groupid)
        {
            IList al = new ArrayList();
            // Unlike GetDW, this overload uses the parameterless GetUnitRight(), not the one
            // scoped to nodeid.
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight();
            string strRight_Jb02 = SolraDex.GBXXGL.Web.UserRightGWYSC.GetJB01Dmcod();
            string subdw = GetStrDWChildrenNoB00V(GuiKou,nodeid);
            // Returns two kinds of rows in one ordered list. The first part repeats the
            // two-argument GetDW query but leaves out members of any B01Virtual for this node and
            // GuiKou whose jb01dmcod is in the GetJB01Dmcod list. The second part adds those
            // B01Virtual entries themselves: each is labelled by [name], ranked by the smallest
            // inpfrq among its members, and marked haschild '1'. dwtype ('DW' or 'DW_V') shows
            // which part a row came from. UNION removes duplicate rows and ORDER BY InpFrq sorts
            // the combined set.
            string Sql = "select * into #tempUserright from (" + strRol + ") tempUserright select * from (select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as dwtype " +
                        " FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='"+EscapeSql(nodeid)+"' and bn.dmcod='"+EscapeSql(GuiKou)+"' inner join zb02 on b01.b00=zb02.dmcod  inner join zb02_hiber s on b01.b00=s.dmcod" +
                        " inner join #tempUserright as ur on ur.b00=b01.b00 " +
                        "inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + EscapeSql(nodeid) + "' and b1.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright as ur1 on ur1.b00=b1.b00  INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + EscapeSql(nodeid) + "' and b2.dmcod='" + EscapeSql(GuiKou) + "' inner join #tempUserright  as ur2 on ur2.b00=b2.b00 ))as zut on zut.dmcod=b01.b00 " +
                        " left join (" + subdw + ") as ct on ct.fdmcod=b01.b00 where ((s.dmparentlev='0') or (s.dmparentlev='1')) and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='"+EscapeSql(nodeid)+"'  and B01Virtual.jb01dmcod in ("+strRight_Jb02+") and B01Virtual.jb02dmcod='"+EscapeSql(GuiKou)+"' )) as  dw " +
                        " union " +
                        " select B01Virtual.b00v as dmcod ,[name] as dmcpt ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as dwtype " +
                        "  from B01Virtual inner join (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual inner join  B01Virtual_B00  " +
                        " on B01Virtual.b00v = B01Virtual_B00.b00v and B01Virtual.jb01dmcod in ("+strRight_Jb02+") and B01Virtual.jb02dmcod='"+EscapeSql(GuiKou)+"' and B01Virtual.nodeid='"+EscapeSql(nodeid)+"' inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod " +
                        " group by B01Virtual.b00v ) B01Virtual_inpfrq on B01Virtual.b00v = B01Virtual_inpfrq.b00v " +
                        " order by InpFrq " +
                        " drop table   #tempUserright ";

            DataTable dt = DataSource.ExecuteQuery(Sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    // NodeType is taken from dwtype, so real units come back as "DW" and groupings
                    // as "DW_V", each matching a GetSubNode case. Isvirtual is set true on every
                    // row, real units included.
                    node.NodeType = "" + datarow["dwtype"];
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
                    node.GuiKou ="" + datarow["guikou"];

                    node.DmCpt = "" + datarow["dmcpt"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["dmcod"];
                    node.DmParentLev = ""+datarow["dmlevcod"];
                    node.InpAbr = "" + datarow["InpAbr"];
                    node.InpFrq ="" + datarow["inpFrq"];
                    node.titlevalue = "" + datarow["titlevalue"];
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = !("" + datarow["haschild"]).Equals("0");
                    node.Isvirtual = true; 
                    al.Add(node);
                }
            }
            return al;
        }

        /// <summary>
        /// 获取单位的数据源, 现任务单位点击树节点
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        private IList GetDW_V(string GuiKou, string DwDmCode, string nodeid, string groupid)
        {
            IList al = new ArrayList();
            
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight();
            string subdw = GetStrDWChildrenNoB00V(GuiKou,nodeid);
            // Here DwDmCode is a B01Virtual b00v. The rows are the member units listed for it in
            // B01Virtual_B00, limited to units linked to nodeid in b01_jb02_r and in the right
            // set, ordered by zb02.InpFrq. The bn join does not filter on GuiKou, so guikou is
            // whichever jb02 code links the unit to this node. A unit linked under several codes
            // yields one row per code.
            string Sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                        " FROM B01  inner join B01Virtual_B00 on b01.b00=B01Virtual_B00.b00 and B01Virtual_B00.b00v ='" + EscapeSql(DwDmCode) + "'" +
                        "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='"+EscapeSql(nodeid)+"'" + 
                        "inner join zb02 on b01.b00=zb02.dmcod  inner join zb02_hiber s on b01.b00=s.dmcod " +
                        "  inner join ( " + strRol + " ) as ur on ur.b00=b01.b00 " +
                        " left join (" + subdw + ") as ct on ct.fdmcod=b01.b00   order by zb02.InpFrq ";
                        

            DataTable dt = DataSource.ExecuteQuery(Sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    // Members come back as ordinary "DW" nodes, which GetSubNode maps to the
                    // four-argument GetDW.
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "1";
                    node.GuiKou = "" + datarow["guikou"];
                    node.DmCpt = "" + datarow["dmcpt"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["dmcod"];
                    node.DmParentLev = "" + datarow["dmlevcod"];
                    node.InpAbr = "" + datarow["InpAbr"];
                    node.InpFrq = "" + datarow["inpFrq"];
                    node.titlevalue = "" + datarow["titlevalue"];
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = !("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        }
        #endregion

        /// <summary>
        /// Builds, without running it, a subquery of per-parent counts (fdmcod, subdwcount) of
        /// permitted units, counting only pairs where both the unit and its zb02_hiber parent are
        /// linked to GuiKou under nodeid. There is no dmparentlev filter, so every hierarchy row
        /// counts, not just direct children. For example, a parent with two children and one
        /// grandchild under the same code counts 3. Callers test only zero against non-zero.
        /// </summary>
        private string GetStrDWChildren(string GuiKou, string nodeid)
        {
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight(nodeid);
            string subdw = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount FROM "+
                        "B01 inner join (" + strRol + ") as bur on bur.b00=b01.b00" +
                        " inner join zb02 cz on cz.dmcod=b01.b00  inner join zb02_hiber cs on cs.dmcod=cz.dmcod  " +
                        " inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='"+EscapeSql(GuiKou)+"' and br.nodeid='"+EscapeSql(nodeid)+"' inner join b01_jb02_r cbr on cbr.b00=cs.dmcod  and cbr.dmcod='"+EscapeSql(GuiKou)+"' and cbr.nodeid='"+EscapeSql(nodeid)+"' group by cs.dmparentcod ";
            return subdw;
        }
        /// <summary>
        /// Gives the same counts, but uses the parameterless right subquery and leaves out members
        /// of any B01Virtual for this node and GuiKou whose jb01dmcod is in the GetJB01Dmcod list.
        /// Members of a virtual grouping are therefore not counted toward their parent.
        /// </summary>
        private string GetStrDWChildrenNoB00V(string GuiKou, string nodeid)
        {
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight();
            string strRight_Jb02 = SolraDex.GBXXGL.Web.UserRightGWYSC.GetJB01Dmcod();
            string subdw = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount FROM " +
                        "B01 inner join (" + strRol + ") as bur on bur.b00=b01.b00" +
                        " inner join zb02 cz on cz.dmcod=b01.b00  inner join zb02_hiber cs on cs.dmcod=cz.dmcod  " +
                        " inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='" + EscapeSql(GuiKou) + "' and br.nodeid='"+EscapeSql(nodeid)+"' inner join b01_jb02_r cbr on cbr.b00=cs.dmcod  and cbr.dmcod='" + EscapeSql(GuiKou) + "' and cbr.nodeid='"+EscapeSql(nodeid)+"' where b01.b00 not in  (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='"+EscapeSql(nodeid)+"'  and B01Virtual.jb01dmcod in ("+strRight_Jb02+") and B01Virtual.jb02dmcod='"+EscapeSql(GuiKou)+"') group by cs.dmparentcod ";
            return subdw;
        }
    }
}
