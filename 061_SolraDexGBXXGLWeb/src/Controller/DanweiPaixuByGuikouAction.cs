/*
 * Serves the unit-ordering pages for three code families, JB02, JB04 and JB05. It builds SQL text
 * for the requested tree level, runs it, and puts the resulting table into the view context as
 * dtData. Execute reads the request values, escapes the two that are spliced into SQL as quoted
 * literals, and takes one of two paths: the drop-down unit list built by getUnitListinGuikou, or
 * the tree path, where getSqlString hands off to a getAll_GK method. Those methods choose the SQL
 * builder by node type and also set the forward field that Execute reads right afterwards, so the
 * SQL must be built before the forward name is used.
 */
using System;
using System.Linq;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 《档案机构单位排序》
    /// </summary>
    public class DanweiPaixuByGuikouAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 转向名称
        /// </summary>
        private string forward = "";
        #region 构造函数 DanweiPaixuByGuikouAction()
        public DanweiPaixuByGuikouAction()
        {
        }
        #endregion

        /// <summary>
        /// 执行动作（自动生成按钮功能调用的接口）
        /// </summary>
        /// <param name="request">Request对象</param>
        /// <param name="response">Response对象</param>
        /// <param name="form">请求的表单对象</param>
        /// <param name="mapping">请求的路由</param>
        /// <returns>ActionForward 转向定向</returns>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strNodeId = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string doType = WebCommon.GetContextValue(request, form, "doType");
            string strGKCode = WebCommon.GetContextValue(request, form, "GKCode");
            string strNodeType = WebCommon.GetContextValue(request, form, "nodeType");
            // Only GuiKou and UnitCod are spliced into SQL as quoted text, so only they go through
            // EscapeSqlValue. GKCode and nodeType are only compared against fixed case labels and
            // never reach the SQL, and doType is only tested for being empty.
            string strGuiKou = EscapeSqlValue(WebCommon.GetContextValue(request, form, "GuiKou"));
            string strUnitCod = EscapeSqlValue(WebCommon.GetContextValue(request, form, "UnitCod"));
            
            // Any non-empty doType selects the drop-down path; the value itself is never
            // inspected.
            if (!string.IsNullOrEmpty(doType))//请求转发到下拉单位显示页面
            {
                string strSql = "";
                // Each code family maps to the unit column that holds its code and the column that
                // holds the unit's order within it. For example, JB04 uses BJXB0121 for membership
                // and BJXB0123 for order. An unknown GKCode leaves strSql empty, and that empty
                // text is still passed on to getTableBySql.
                switch(strGKCode)
                {
                    case "JB02":
                        strSql = getUnitListinGuikou("BJXB0114", "BJXB0116", strGuiKou);
                        break;
                    case "JB04":
                        strSql = getUnitListinGuikou("BJXB0121", "BJXB0123", strGuiKou);
                        break;
                    case "JB05":
                        strSql = getUnitListinGuikou("BJXB0131", "BJXB0133", strGuiKou);
                        break;
                }
                // getTableBySql returns null instead of throwing, so dtData may be null when the
                // UnitList view is reached.
                DataTable dt = getTableBySql(strSql);
                form.Ctx.Put("dtData", dt);
                return mapping.FindForward("UnitList");
            }
            // This line must run before the FindForward call below, because getSqlString is what
            // writes the forward field. If GKCode or nodeType matches no case, the SQL is empty
            // and forward keeps its earlier value, which is empty on a new instance.
            DataTable ds = getTableBySql(getSqlString(strGKCode, strNodeType, strGuiKou, strUnitCod));
            form.Ctx.Put("dtData", ds);
            // Root is the view for the list of codes themselves, and Unit is the view for both
            // deeper levels, as set by the getAll_GK methods.
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// Doubles every single quote so that a value placed between quotes in the generated SQL
        /// stays one string literal; for example, a'b becomes a''b. Null passes through as null,
        /// and the builders then splice it in as empty text, because string concatenation and
        /// string.Format both treat a null argument as empty.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Picks the tree builder for the code family. An unknown code returns empty SQL and leaves
        /// forward untouched, since only the getAll_GK methods write it.
        /// </summary>
        public string getSqlString(string strGKCode,string strNodeType,string strGuiKou,string strUnitCod)
        {//返回读取数据源的SQL语句
            string readSql = "";
            switch(strGKCode)
            {
                case "JB02":
                    readSql = getAll_GK1(strNodeType, strGuiKou, strUnitCod);
                    break;
                case "JB04":
                    readSql = getAll_GK2(strNodeType, strGuiKou, strUnitCod);
                    break;
                case "JB05":
                    readSql = getAll_GK3(strNodeType, strGuiKou, strUnitCod);
                    break;
            }
            return readSql;
        }
        /// <summary>
        /// Runs the query and turns any exception into a null result, so callers must handle null
        /// rather than an empty table. The DataTable created first is always replaced, either by
        /// the query result or by null.
        /// </summary>
        public DataTable getTableBySql(string strSql)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DataSource.ExecuteQuery(strSql);

            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }
        /// <summary>
        /// Builds the drop-down list of units in one code and renumbers their stored order as
        /// consecutive positions starting at zero. row_number over the stored order, minus one,
        /// does this: stored orders 5, 2 and a missing one (read as 9999 in the JB02 branch) come
        /// out as 1, 0 and 2. strGKField and strOrderField are spliced in as column names, so they
        /// must be the fixed names that Execute passes.
        /// </summary>
        public string getUnitListinGuikou(string strGKField,string strOrderField,string strGuikouCod)
        {//根据字段和字段值 生成获取单位按排序的SQL语句
            string strSql = "";
            // JB02 membership is kept in the b01_JB02_R link table rather than in a unit column,
            // so this branch joins through that table and takes the order from zb02.inpfrq.
            if (strGKField == "BJXB0114")
            {//机构标识1
                // The inner query keeps hierarchy rows at parent level 0 or 1 whose parent is not
                // itself linked to the same code, so only units at the top of the code's own
                // sub-tree appear; the outer query then renumbers them. {0} occurs twice, and
                // string.Format fills both places with the code.
                strSql = "select guikou,b00,b0101,row_number() over ( order by inpfrq )-1 as inpfrq from " +
                 "(select  b.dmcpt as guikou\r\n" +
                 "\t                    ,b00,b0101,isnull(z.inpfrq,9999) as inpfrq \r\n" +
                 "                        from b01 a  \r\n" +
                 "                        left join b01_JB02_R br on br.b00=a.b00 \r\n" +
                 "                        left JOIN JB02 b ON br.dmcod=b.dmcod and br.nodeid=b.nodeid\r\n" +
                 "                        left join zb02 z on z.dmcod=a.b00\r\n" +
                 "\t                    left join zb02_hiber h on h.dmcod=a.b00 \r\n" +
                 "                        where br.dmcod='{0}' and (dmparentlev=0 or dmparentlev=1) \r\n" +
                 "\t                    and h.dmparentcod not in (select b00 from b01_jb02_r where dmcod ='{0}') ) t order by inpfrq";
                strSql = string.Format(strSql, strGuikouCod);
            }
            else
            {
                // JB04 and JB05 store membership directly in the unit column named by strGKField,
                // and the joined table is chosen from that name: BJXB0121 selects JB04 and any
                // other name selects JB05. A null order becomes the literal '999' before
                // renumbering. The same parent-not-in-this-code rule as above limits the list to
                // the top units of the code.
                strSql = "select guikou,b00,b0101,row_number() over ( order by inpfrq )-1 as inpfrq from " +
                 "(select  b.dmcpt as guikou\r\n" +
                 "\t                        ,b00,b0101,isnull(" + strOrderField + ",'999') as inpfrq \r\n" +
                 "                        from b01 a  \r\n" +
                 "\t                        left JOIN " + (strGKField == "BJXB0121" ? "JB04" : "JB05") + " b ON a." + strGKField + "=b.Dmcod \r\n" +
                 "\t                        left join zb02_hiber h on h.dmcod=a.b00 \r\n" +
                 "                        where " + strGKField + " ='" + strGuikouCod + "' and (dmparentlev=0 or dmparentlev=1) \r\n" +
                 "\t                        and dmparentcod not in (select b00 from b01 where " + strGKField + " ='" + strGuikouCod + "') ) t order by inpfrq";
            }
            return strSql;
        }
        /// 柜口窗台代码
        #region 柜口窗台目录GK1
        #region 获取GK1读取数据SQL语句
        /// <summary>
        /// 获取GK1读取数据SQL语句
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="guikou"></param>
        /// <param name="unitcod"></param>
        /// <returns></returns>
        public string getAll_GK1(string nodetype,string guikou,string unitcod)
        {
            // Each node type chooses both the SQL and the view. GuiKou lists the codes themselves
            // for the Root view, GuiKou2 lists the first-level units inside one code, and Unit
            // lists the units beneath unitcod; both deeper levels use the Unit view. An unmatched
            // node type returns empty SQL and leaves forward as it was.
            string readSql = "";
            switch (nodetype)
            {
                case "GuiKou":
                    readSql = GetGuiKou_GK1();
                    forward = "Root";
                    break;
                case "GuiKou2":
                    readSql = GetGuiKou2_GK1(guikou);
                    forward = "Unit";
                    break;
                case "Unit":
                    readSql = GetUnit_GK1(guikou, unitcod);
                    forward = "Unit";
                    break;

            }
            return readSql;
        }
        #endregion
        #region 获取GK1的不同部分的SQL
        #region 获取柜口 GetGuiKou_GK1()
        /// <summary>
        /// 获取柜口
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou_GK1()
        {
            string str = "";
            // Lists every JB02 code that has at least one linked unit at hierarchy level 0 or 1,
            // sorted by the code's own InpFrq. The inner join to the count drops codes with no
            // such unit, so every returned row gets haschild 1.
            str = "select distinct jb02.Dmcod,JB02.NodeID,jb02.DmCpt,JB02.DmLevCod,JB02.InpFrq " +
            " ,(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild  " +
            " from jb02 inner join (select distinct br.dmcod as dmcod,count(*) as dwcount from b01 inner join zb02 on zb02.dmcod=b01.b00 inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod inner join b01_jb02_r br on b01.b00=br.b00 where zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1 group by br.dmcod) as ct on ct.dmcod=jb02.dmcod" +
            " order by jb02.InpFrq";
            return str;
        }
        #endregion
         #region 获取第一级目录
        /// <summary>
        /// 获取第一级目录
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        public string GetGuiKou2_GK1(string guikou)
        {
            // The child-count query is built first and nested as a left-joined derived table.
            // haschild is therefore 1 exactly when the unit appears as a parent with a counted
            // child linked to the same code, and 0 when no count row matches.
            string sql1 = GetStrGuiKou1DWChildren(guikou);
            string str = "";
            // The zut subquery removes every unit whose hierarchy row has both the unit and its
            // parent linked to this code. That leaves units whose parents lie outside the code,
            // and together with the level 0 or 1 filter this gives the first level under the code.
            // XvDanWei is 1 when BJXB0162 is 1, and ErJiDanWei is 1 when BJXB0104 is '2' or '3'.
            // The constant nodetype 'Unit' matches the Unit case in getAll_GK1.
            str = "  select distinct B01.B00 as dmcod   ,zb02.dmAbr1 as dmcpt " +
            " ,bn.dmcod as guikou  " +
            " ,zb02.Inpfrq" +
            " ,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
            " ,(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
            " ,(case when b01.BJXB0104='3' then  1 when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei " +
            " ,'Unit' as nodetype"+
            "    FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00  and bn.dmcod='" + guikou + "' inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod" +
            " inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod  and b1.dmcod='" + guikou + "' INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.dmcod='" + guikou + "' ))as zut" +
            " on zut.dmcod=b01.b00 left join (" + sql1 + ") as ct on ct.fdmcod=b01.b00 left join s_scheme_point_b01_r pr on pr.b00=b01.b00"+
            " where ((s.dmparentlev='0') or (s.dmparentlev='1')) " +
            " order by zb02.InpFrq  ";
            return str;
        }
        #endregion
        #region 获取 GetStrGuiKou1DWChildren(string guikou)
        /// <summary>
        /// Counts, for each parent unit, the hierarchy rows whose child and parent are both linked
        /// to the given code; fdmcod is the parent's code. There is no level filter, so every row
        /// naming that parent in zb02_hiber is counted. Callers only test the count against zero.
        /// </summary>
        private string GetStrGuiKou1DWChildren(string guikou)
        {
            string str = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount" +
            " FROM B01 inner join zb02 cz on cz.dmcod=b01.b00 inner join zb02_hiber cs on cs.dmcod=cz.dmcod inner join b01_jb02_r br" +
            " on br.b00=cs.dmparentcod and br.dmcod='" + guikou + "' inner join b01_jb02_r cbr on cbr.b00=cs.dmcod " +
            " and cbr.dmcod='" + guikou + "' group by cs.dmparentcod ";
            return str;
        }
        #endregion
        #region 获取下级目录
        /// <summary>
        /// 获取下级目录
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="dwdmcod"></param>
        /// <returns></returns>
        public string GetUnit_GK1(string guikou, string dwdmcod)
        {
            string sql1 = GetStrGuiKou1DWChildren(guikou);
            string str = "";

            // For each unit in the code, subquery t finds the smallest parent level among its
            // ancestors that are in the same code and have BJXB0199 equal to '1'. Joining on that
            // level picks the nearest such ancestor, and the outer filter keeps units whose
            // nearest one is dwdmcod. For example, if unit C has qualifying ancestors B at level 1
            // and A at level 2, C is listed under B and not under A. Membership comes from the
            // BJXB0114 column and order from BJXB0116, and the inner join to b01_node_r drops
            // units that have no row there.
            str = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.BJXB0114 as guikou,zb02.dmlevcod,zb02.InpAbr,b01.BJXB0116 as Inpfrq,\r\n" +
                "                    (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                    (case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei,\r\n" +
                "                    (case when b01.BJXB0104='3' then  1  when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,\r\n" +
                "                    pr.pointID,isnull(b01.BJXB0126,0) as shangmingce \r\n" +
                "                    FROM B01 \r\n" +
                "                    inner join b01_node_r bn on b01.b00=bn.b00 \r\n" +
                "                    inner join zb02 on b01.b00=zb02.dmcod \r\n" +
                "                    inner join zb02_hiber s on b01.b00=s.dmcod  \r\n" +
                "                    inner join \r\n" +
                "                    (\r\n" +
                "                        select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz \r\n" +
                "                        inner join b01 b on b.b00=sz.dmcod and b.BJXB0114='{0}' \r\n" +
                "                        inner join b01 sb on sb.b00=sz.dmparentcod and sb.BJXB0114='{0}' and sb.BJXB0199='1'\r\n" +
                "                        group by sz.dmcod\r\n" +
                "                    ) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev \r\n" +
                "                    left join ({2}) as ct on ct.fdmcod=b01.b00 \r\n" +
                "                    left join s_scheme_point_b01_r pr on pr.b00=b01.b00\r\n" +
                "                    where b01.BJXB0114='{0}' and s.dmparentcod='{1}'  \r\n" +
                "                    order by inpfrq ";
            // {0} is the code, {1} the parent unit and {2} the nested count query. Because the
            // nested SQL is passed as an argument, its text is inserted as it stands and is not
            // parsed for placeholders.
            str = string.Format(str, guikou, dwdmcod, sql1);
            return str;
        }
        #endregion
        #region GetGuiKou1DanWei_V_Sql
        /// <summary>
        /// Builds the first-level JB02 list for one node, with virtual groups. Every filter on the
        /// link table also matches nodeid. Units that belong to a virtual group of this node and
        /// code are left out, and each such group is added back as a single row.
        /// </summary>
        public string GetGuiKou1DanWei_V_Sql(string guikou, string nodeid, string groupid)
        {
            // The child counts also skip members of virtual groups, so a unit whose only children
            // are grouped gets haschild 0.
            string guiKou1DWzsqlTable = GetStrGuiKou1DWChildrenNoB00V(guikou, nodeid);
            // The second half of the union emits one row per virtual group, marked DW_V with
            // haschild '1' and constant flags. Its order is the smallest zb02.inpfrq among the
            // group's member units, so the group sorts where its earliest member would. Both
            // halves keep the same fourteen columns in the same order, which the union requires.
            string strSql = "";
            // canEdit is '1' for a unit that appears, matched on b00, in the rows returned by
            // UserRight.GetUnitEditRight(), and '0' otherwise. The real units are wrapped in the
            // derived table dw, so the final order by InpFrq sorts units and groups together.
            strSql = " select * from (select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as dwtype,(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei,(case when b01.BJXB0104='3' then  1  when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,pr.pointID,isnull(b01.BJXB0126,0) as shangmingce,(case when er.b00 is null then '0' else '1' end) as canEdit    FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + nodeid + "' and bn.dmcod='" + guikou + "' inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + nodeid + "' and b1.dmcod='" + guikou + "' INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + nodeid + "' and b2.dmcod='" + guikou + "' ))as zut on zut.dmcod=b01.b00 left join (" + guiKou1DWzsqlTable + ") as ct on ct.fdmcod=b01.b00 left join s_scheme_point_b01_r pr on pr.b00=b01.b00 left join (" + UserRight.GetUnitEditRight() + ") as er on er.b00=b01.b00 where ((s.dmparentlev='0') or (s.dmparentlev='1'))" +
                        "  and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='" + nodeid + "' " +
                        " and B01Virtual.jb02dmcod='" + guikou + "' )" +
                        ") as  dw  " +
                        " union  select B01Virtual.b00v as dmcod ,[name] as dmcpt ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as dwtype,0 as XvDanWei,0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID,'0' as shangmingce,'0' as canEdit   from B01Virtual inner join (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual inner join  B01Virtual_B00  on B01Virtual.b00v = B01Virtual_B00.b00v and B01Virtual.jb02dmcod='" + guikou + "' and B01Virtual.nodeid='" + nodeid + "' inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod  group by B01Virtual.b00v ) B01Virtual_inpfrq on B01Virtual.b00v = B01Virtual_inpfrq.b00v  order by InpFrq ";

            return strSql;
        }
        #endregion
        #region GetStrGuiKou1DWChildrenNoB00V
        /// <summary>
        /// GetStrGuiKou1DWChildrenNoB00V 执行虚拟类下级子级
        /// </summary>
        /// <returns></returns>
        private string GetStrGuiKou1DWChildrenNoB00V(string guikou, string nodeid)
        {
            // Does the same count as GetStrGuiKou1DWChildren, but limited to link rows of the
            // given node, and skips child units that belong to a virtual group of this node and
            // code.
            string str = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount" +
                   " FROM B01 inner join zb02 cz on cz.dmcod=b01.b00 inner join zb02_hiber cs on cs.dmcod=cz.dmcod inner join b01_jb02_r br" +
                   " on br.b00=cs.dmparentcod and br.dmcod='" + guikou + "' and br.nodeid='" + nodeid + "' inner join b01_jb02_r cbr on cbr.b00=cs.dmcod " +
                   " and cbr.dmcod='" + guikou + "' and cbr.nodeid='" + nodeid + "' where b01.b00 not in  (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='" + nodeid + "' and B01Virtual.jb02dmcod='" + guikou + "') group by cs.dmparentcod ";
            return str;
        }
        #endregion
        #endregion
        #endregion

        /// 以下是柜口窗台 JB04的代码
        #region 柜口窗台目录GK2
        #region 获取GK2读取数据SQL语句
        /// <summary>
        /// 获取GK2读取数据SQL语句
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="guikou"></param>
        /// <param name="unitcod"></param>
        /// <returns></returns>
        public string getAll_GK2(string nodetype, string guikou, string unitcod)
        {
            string readSql = "";
            // Uses the same node-type dispatch as the JB02 builder. Here GuiKou2 can return
            // sub-codes as well as units, because JB04 codes have their own hierarchy in
            // jb04_hiber.
            switch (nodetype)
            {
                case "GuiKou":
                    readSql = GetGuiKou_GK2();
                    forward = "Root";
                    break;
                case "GuiKou2":
                    readSql = GetGuiKou2_GK2(guikou);
                    forward = "Unit";
                    break;
                case "Unit":
                    readSql = GetUnit_GK2(guikou, unitcod);
                    forward = "Unit";
                    break;

            }
            return readSql;
        }
        #endregion
        #region 获取GK2的不同部分的SQL
        #region 获取柜口 GetGuiKou_GK2()
        /// <summary>
        /// 获取柜口
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou_GK2()
        {
            string str = "";
            // Lists top-level JB04 codes (jh.dmparentlev 0) in two ways joined by union: codes
            // that units reference directly through BJXB0121, and codes whose level-1 sub-codes
            // are referenced by units. jcount is not selected, so a code found both ways yields
            // identical rows and the union keeps only one. XvDanWei carries the code's gktype
            // here, which keeps the column names the tree rows share. As with JB02, the inner join
            // makes haschild 1 on every row.
            str = "select distinct jb04.dmcod as dmcod,jb04.dmAbr1 as dmcpt,jb04.dmcpt as titlevalue,jb04.dmcod as guikou,jb04.dmlevcod,jb04.InpAbr,jb04.inpfrq,\r\n" +
                    "                    (case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                    "                    isnull(jb04.gktype,'') as XvDanWei,0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID \r\n" +
                    "                    from jb04 \r\n" +
                    "                    inner join (\r\n" +
                    "                        select distinct b01.BJXB0121 as dmcod,count(*) as jcount from b01  \r\n" +
                    "                        inner join zb02 on zb02.dmcod=b01.b00 \r\n" +
                    "                        inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod \r\n" +
                    "                        where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1)   group by b01.BJXB0121 ) \r\n" +
                    "                    as ct on ct.dmcod=jb04.dmcod \r\n" +
                    "                    inner join jb04_hiber jh on jh.dmcod=jb04.dmcod and jh.dmparentlev=0\r\n" +
                    "                    union\r\n" +
                    "                    select distinct jb04.dmcod as dmcod,jb04.dmAbr1 as dmcpt,jb04.dmcpt as titlevalue,jb04.dmcod as guikou,jb04.dmlevcod,jb04.InpAbr,jb04.inpfrq,\r\n" +
                    "                    (case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                    "                    isnull(jb04.gktype,'') as XvDanWei,0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID \r\n" +
                    "                    from jb04 \r\n" +
                    "                    inner join (\r\n" +
                    "                        select jb04_hiber.dmparentcod as dmcod,count(*) as jcount from jb04_hiber\r\n" +
                    "                        inner join jb04 on jb04.dmcod=jb04_hiber.dmcod and jb04_hiber.dmparentlev=1\r\n" +
                    "                        inner join b01 on b01.bjxb0121=jb04.dmcod \r\n" +
                    "                        inner join zb02 on zb02.dmcod=b01.b00 \r\n" +
                    "                        inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod \r\n" +
                    "                        where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1)   group by jb04_hiber.dmparentcod ) \r\n" +
                    "                    as ct on ct.dmcod=jb04.dmcod \r\n" +
                    "                    inner join jb04_hiber jh on jh.dmcod=jb04.dmcod and jh.dmparentlev=0\r\n" +
                    "                    order by jb04.InpFrq";

            return str;
        }
        #endregion
        #region 获取第一级目录
        /// <summary>
        /// 获取第一级目录
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        public string GetGuiKou2_GK2(string guikou)
        {
            string str = "";
            string sql1 = GetStrGuiKou2DWChildren(guikou);
            // The first half lists sub-codes one level under guikou and marks them GuiKou2, so
            // opening one runs this same query for that sub-code. The second half lists units
            // whose BJXB0121 is guikou and whose parents are outside it. B00 is converted to
            // nvarchar(36) and the unit flag XvDanWei is written as '1' or '0' text, which gives
            // the unit half text values where the code half has text. Both halves sort together by
            // InpFrq: the code's inpfrq against the unit's bjxb0123.
            str = " select distinct jb04.dmcod as dmcod,jb04.dmAbr1 as dmcpt,jb04.dmcpt as titlevalue,jb04.dmcod as guikou,jb04.dmlevcod,jb04.InpAbr,jb04.inpfrq,\r\n" +
                "                    (case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                    isnull(jb04.gktype,'') as XvDanWei,\r\n" +
                "                    0 as ErJiDanWei,'GuiKou2' as nodetype,'00000000-0000-0000-0000-000000000000' as pointID \r\n" +
                "                    from jb04 \r\n" +
                "                    inner join (\r\n" +
                "                        select distinct b01.BJXB0121 as dmcod,count(*) as dwcount from b01  \r\n" +
                "                        inner join zb02 on zb02.dmcod=b01.b00 \r\n" +
                "                        inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod \r\n" +
                "                        where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1)  group by b01.BJXB0121 \r\n" +
                "                    ) as ct on ct.dmcod=jb04.dmcod \r\n" +
                "                    inner join jb04_hiber jh on jh.dmcod=jb04.dmcod and jh.dmparentlev=1\r\n" +
                "                    where jh.dmparentcod='{0}'\r\n" +
                "\r\n" +
                "                    union\r\n" +
                "                     \r\n" +
                "                    select distinct convert(nvarchar(36),B01.B00) as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.BJXB0121 as guikou,zb02.dmlevcod,zb02.InpAbr,b01.bjxb0123 as Inpfrq,\r\n" +
                "                    (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                    (case when b01.BJXB0162=1 then '1' else '0' end) as XvDanWei,\r\n" +
                "                    (case when b01.BJXB0104='3' then  1 when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,\r\n" +
                "                    'Unit' as nodetype,pr.pointID \r\n" +
                "                    FROM B01 \r\n" +
                "                    inner join zb02 on b01.b00=zb02.dmcod \r\n" +
                "                    inner join zb02_hiber s on b01.b00=s.dmcod   \r\n" +
                "                    inner join (\r\n" +
                "                        select distinct dmcod from zb02 where dmcod not in \r\n" +
                "                        (\r\n" +
                "                            select ZB02_Hiber.dmcod from ZB02_Hiber \r\n" +
                "                            INNER JOIN b01 b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.bjxb0121='{0}'  \r\n" +
                "                            INNER JOIN b01 b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.bjxb0121='{0}'  \r\n" +
                "                        )\r\n" +
                "                    )\r\n" +
                "                    as zut on zut.dmcod=b01.b00 \r\n" +
                "                    left join ({1}) as ct on ct.fdmcod=b01.b00 \r\n" +
                "                    left join s_scheme_point_b01_r pr on pr.b00=b01.b00\r\n" +
                "                    where b01.bjxb0121='{0}' and ((s.dmparentlev='0') or (s.dmparentlev='1'))  \r\n" +
                "                    order by InpFrq  ";
            // {0} occurs in several places and is filled with the same code everywhere; {1}
            // receives the nested count query, which was already formatted with that code.
            str = string.Format(str, guikou, sql1);
            return str;
        }
        #endregion
        #region 获取 GetStrGuiKou2DWChildren(string guikou)
        private string GetStrGuiKou2DWChildren(string guikou)
        {
            // Counts children for each parent within one JB04 code. Membership is read from the
            // BJXB0121 column on both the child unit and the parent unit, not from a link table.
            string str = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount" +
            " FROM B01  \r\n" +
            "                    inner join zb02 cz on cz.dmcod=b01.b00 \r\n" +
            "                    inner join zb02_hiber cs on cs.dmcod=cz.dmcod \r\n" +
            "                    inner join b01 br on br.b00=cs.dmparentcod and br.bjxb0121='{0}'\r\n" +
            "                    where b01.bjxb0121='{0}'  \r\n" +
            "                    group by cs.dmparentcod ";
                      
            str = string.Format(str, guikou);
            return str;
        }
        #endregion
        #region 获取下级目录
        /// <summary>
        /// 获取下级目录
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="dwdmcod"></param>
        /// <returns></returns>
        public string GetUnit_GK2(string guikou, string dwdmcod)
        {
            string sql1 = GetStrGuiKou2DWChildren(guikou);
            string str = "";

            // Applies the same nearest-qualifying-ancestor rule as GetUnit_GK1, with membership
            // read from bjxb0121 and order from bjxb0123. Unlike the JB02 and JB05 versions, it
            // returns no shangmingce column.
            str = " select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0121 as guikou,zb02.dmlevcod,zb02.InpAbr,b01.bjxb0123 as Inpfrq,\r\n" +
                "                (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                (case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei,\r\n" +
                "                (case when b01.BJXB0104='3' then  1  when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,\r\n" +
                "                pr.pointID\r\n" +
                "                FROM B01 \r\n" +
                "                inner join b01_node_r bn on b01.b00=bn.b00 \r\n" +
                "                inner join zb02 on b01.b00=zb02.dmcod \r\n" +
                "                inner join zb02_hiber s on b01.b00=s.dmcod \r\n" +
                "                inner join \r\n" +
                "                (\r\n" +
                "                    select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz \r\n" +
                "                    inner join b01 b on b.b00=sz.dmcod and b.bjxb0121='{0}' \r\n" +
                "                    inner join b01 sb on sb.b00=sz.dmparentcod and sb.bjxb0121='{0}' and sb.BJXB0199='1'\r\n" +
                "                    group by sz.dmcod\r\n" +
                "                ) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev \r\n" +
                "                left join ({2}) as ct on ct.fdmcod=b01.b00 \r\n" +
                "                left join s_scheme_point_b01_r pr on pr.b00=b01.b00 \r\n" +
                "                where b01.bjxb0121='{0}' and s.dmparentcod='{1}'  \r\n" +
                "                order by inpfrq ";
            str = string.Format(str, guikou, dwdmcod, sql1);
            return str;
        }
        #endregion
        #endregion
        #endregion

        /// 以下是柜口窗台 JB05的代码
        #region 柜口窗台目录GK3
        #region 获取GK3读取数据SQL语句
        /// <summary>
        /// 获取GK3读取数据SQL语句
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="guikou"></param>
        /// <param name="unitcod"></param>
        /// <returns></returns>
        public string getAll_GK3(string nodetype, string guikou, string unitcod)
        {
            string readSql = "";
            // Uses the same dispatch as the JB04 builder, over JB05 codes. Only the Unit case uses
            // unitcod.
            switch (nodetype)
            {
                case "GuiKou":
                    readSql = GetGuiKou_GK3();
                    forward = "Root";
                    break;
                case "GuiKou2":
                    readSql = GetGuiKou2_GK3(guikou);
                    forward = "Unit";
                    break;
                case "Unit":
                    readSql = GetUnit_GK3(guikou, unitcod);
                    forward = "Unit";
                    break;

            }
            return readSql;
        }
        #endregion
        #region 获取GK3的不同部分的SQL
        #region 获取柜口 GetGuiKou_GK3()
        /// <summary>
        /// 获取柜口
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou_GK3()
        {
            string str = "";
            // Lists codes in the same two ways as GetGuiKou_GK2, here over JB05 codes and units
            // that reference them through BJXB0131, with a level-1 sub-code path through
            // jb05_hiber.
            str = "select distinct jb05.dmcod as dmcod,jb05.dmAbr1 as dmcpt,jb05.dmcpt as titlevalue,jb05.dmcod as guikou,jb05.dmlevcod,jb05.InpAbr,jb05.inpfrq,\r\n" +
                "                (case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                isnull(jb05.gktype,'') as XvDanWei,\r\n" +
                "                0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID  \r\n" +
                "                from jb05\r\n" +
                "                inner join (\r\n" +
                "                    select distinct b01.BJXB0131 as dmcod,count(*) as jcount from b01  \r\n" +
                "                    inner join zb02 on zb02.dmcod=b01.b00 \r\n" +
                "                    inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod \r\n" +
                "                    where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1)  group by b01.BJXB0131 ) \r\n" +
                "                as ct on ct.dmcod=jb05.dmcod \r\n" +
                "                inner join jb05_hiber jh on jh.dmcod=jb05.dmcod and jh.dmparentlev=0\r\n" +
                "                union\r\n" +
                "                select distinct jb05.dmcod as dmcod,jb05.dmAbr1 as dmcpt,jb05.dmcpt as titlevalue,jb05.dmcod as guikou,jb05.dmlevcod,jb05.InpAbr,jb05.inpfrq,\r\n" +
                "                (case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                isnull(jb05.gktype,'') as XvDanWei,0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID  \r\n" +
                "                from jb05 \r\n" +
                "                inner join (\r\n" +
                "                    select jb05_hiber.dmparentcod as dmcod,count(*) as jcount from jb05_hiber\r\n" +
                "                    inner join jb05 on jb05.dmcod=jb05_hiber.dmcod and jb05_hiber.dmparentlev=1\r\n" +
                "                    inner join b01 on b01.bjxb0131=jb05.dmcod\r\n" +
                "                    inner join zb02 on zb02.dmcod=b01.b00 \r\n" +
                "                    inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod \r\n" +
                "                    where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1)  group by jb05_hiber.dmparentcod ) \r\n" +
                "                as ct on ct.dmcod=jb05.dmcod \r\n" +
                "                inner join jb05_hiber jh on jh.dmcod=jb05.dmcod and jh.dmparentlev=0\r\n" +
                "                order by jb05.InpFrq";

            return str;

        }
        #endregion
        #region 获取第一级目录
        /// <summary>
        /// 获取第一级目录
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        public string GetGuiKou2_GK3(string guikou)
        {
            string str = "";
            string sql1 = GetStrGuiKou3DWChildren(guikou);
            // Differs from the JB04 version in three ways. The code half shows the full dmcpt as
            // dmcpt. Both halves add a shangmingce column: '1' for codes and the unit's raw
            // BJXB0126 for units. The statement ends with a semicolon. Each half has thirteen
            // columns in matching order.
            str = " select distinct jb05.dmcod as dmcod,jb05.dmcpt as dmcpt,jb05.dmcpt as titlevalue,jb05.dmcod as guikou,jb05.dmlevcod,jb05.InpAbr,jb05.inpfrq,\r\n" +
                "                    (case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                    isnull(jb05.gktype,'') as XvDanWei,\r\n" +
                "                    0 as ErJiDanWei,'GuiKou2' as nodetype,'00000000-0000-0000-0000-000000000000' as pointID,'1' as shangmingce \r\n" +
                "                    from jb05 \r\n" +
                "                    inner join (\r\n" +
                "                        select distinct b01.BJXB0131 as dmcod,count(*) as dwcount from b01  \r\n" +
                "                        inner join zb02 on zb02.dmcod=b01.b00 \r\n" +
                "                        inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod \r\n" +
                "                        where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1) group by b01.BJXB0131 \r\n" +
                "                    ) as ct on ct.dmcod=jb05.dmcod \r\n" +
                "                    inner join jb05_hiber jh on jh.dmcod=jb05.dmcod and jh.dmparentlev=1\r\n" +
                "                    where jh.dmparentcod='{0}'\r\n" +
                "\r\n" +
                "                    union\r\n" +
                "                     \r\n" +
                "                    select distinct convert(nvarchar(36),B01.B00) as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.BJXB0131 as guikou,zb02.dmlevcod,zb02.InpAbr,b01.bjxb0133 as Inpfrq,\r\n" +
                "                    (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                    (case when b01.BJXB0162=1 then '1' else '0' end) as XvDanWei,\r\n" +
                "                    (case when b01.BJXB0104='3' then  1 when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,\r\n" +
                "                    'Unit' as nodetype,pr.pointID,b01.BJXB0126 as shangmingce \r\n" +
                "                    FROM B01 \r\n" +
                "                    inner join zb02 on b01.b00=zb02.dmcod \r\n" +
                "                    inner join zb02_hiber s on b01.b00=s.dmcod  \r\n" +
                "                    inner join (\r\n" +
                "                        select distinct dmcod from zb02 where dmcod not in \r\n" +
                "                        (\r\n" +
                "                            select ZB02_Hiber.dmcod from ZB02_Hiber \r\n" +
                "                            INNER JOIN b01 b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.BJXB0131='{0}'  \r\n" +
                "                            INNER JOIN b01 b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.BJXB0131='{0}'  \r\n" +
                "                        )\r\n" +
                "                    )\r\n" +
                "                    as zut on zut.dmcod=b01.b00 \r\n" +
                "                    left join ({1}) as ct on ct.fdmcod=b01.b00 \r\n" +
                "                    left join s_scheme_point_b01_r pr on pr.b00=b01.b00\r\n" +
                "                    where b01.BJXB0131='{0}' and ((s.dmparentlev='0') or (s.dmparentlev='1'))  \r\n" +
                "                    order by InpFrq; ";
            str = string.Format(str, guikou, sql1);
            return str;

        }
        #endregion
        #region 获取 GetStrGuiKou3DWChildren(string guikou)
        private string GetStrGuiKou3DWChildren(string guikou)
        {
            // Counts children per parent within one JB05 code, keyed on bjxb0131 for both the
            // child and the parent unit.
            string str = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount" +
            " FROM B01  \r\n" +
            "                    inner join zb02 cz on cz.dmcod=b01.b00 \r\n" +
            "                    inner join zb02_hiber cs on cs.dmcod=cz.dmcod \r\n" +
            "                    inner join b01 br on br.b00=cs.dmparentcod and br.bjxb0131='{0}'\r\n" +
            "                    where b01.bjxb0131='{0}' \r\n" +
            "                    group by cs.dmparentcod ";
            str = string.Format(str, guikou); 
            return str;
        }
        #endregion
        #region 获取下级目录
        /// <summary>
        /// 获取下级目录
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="unitcod"></param>
        /// <returns></returns>
        public string GetUnit_GK3(string guikou, string unitcod)
        {
            string sql1 = GetStrGuiKou3DWChildren(guikou);
            string str = "";

            // Counterpart of GetUnit_GK2 for JB05, ordered by bjxb0133. shangmingce falls back to
            // 0 when BJXB0126 is null, while the first-level query returns the raw value.
            str = "  select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0131 as guikou,zb02.dmlevcod,zb02.InpAbr,b01.bjxb0133 as Inpfrq,\r\n" +
                "                    (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "                    (case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei,\r\n" +
                "                    (case when b01.BJXB0104='3' then  1  when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,\r\n" +
                "                    pr.pointID,isnull(b01.BJXB0126,0) as shangmingce \r\n" +
                "                    FROM B01 \r\n" +
                "                    inner join b01_node_r bn on b01.b00=bn.b00 \r\n" +
                "                    inner join zb02 on b01.b00=zb02.dmcod \r\n" +
                "                    inner join zb02_hiber s on b01.b00=s.dmcod  \r\n" +
                "                    inner join \r\n" +
                "                    (\r\n" +
                "                        select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz \r\n" +
                "                        inner join b01 b on b.b00=sz.dmcod and b.BJXB0131='{0}' \r\n" +
                "                        inner join b01 sb on sb.b00=sz.dmparentcod and sb.BJXB0131='{0}' and sb.BJXB0199='1'\r\n" +
                "                        group by sz.dmcod\r\n" +
                "                    ) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev \r\n" +
                "                    left join ({2}) as ct on ct.fdmcod=b01.b00 \r\n" +
                "                    left join s_scheme_point_b01_r pr on pr.b00=b01.b00\r\n" +
                "                    where b01.BJXB0131='{0}' and s.dmparentcod='{1}'  \r\n" +
                "                    order by inpfrq ";
            // When called from Execute, unitcod arrives with its quotes already doubled, and
            // guikou likewise.
            str = string.Format(str, guikou, unitcod, sql1);
            return str;
        }
        #endregion
        #endregion
        #endregion
    }
}
