/*
 * Builds one level of the organization tree for a node. Execute reads NodeID, parentid, underall
 * and two flags from the request, falls back to the form context for any that are empty, and may
 * first run the SynPartyMana_Hiber stored procedure for the node. It then calls one of three
 * static queries: the node's top-level organizations, the top level across the node and its direct
 * child nodes, or the children of one organization. The DataTable is stored as Organs. Each query
 * returns organizations with parent, level, hasChild and a PersonCount column, ordered by inpfrq.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Common;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// 组织树初始加载Action
    /// </summary>
    public class OrganTreeAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //增加登录调用
            SessionSet.InitSession();

            // Absent request values become empty strings, so each later test against "" also
            // covers a missing parameter.
            string nodeid = request["NodeID"] ?? "";
            string parentid = request["parentid"] ?? "";
            string underall = request["underall"] ?? "";
            string isSynD01Hiber = request["isSynD01Hiber"] ?? "";
            //信息采集员工作台的党委书记工作台需要显示出委管人数量  2015年1月15日
            //判断是否传入组织树与委管人数一起显示的值“OrganTreeWithP1Num”，如果为true则显示委管人人数
            string IsOrganTreeWithP1Num = request["OrganTreeWithP1Num"] ?? "";

            //查询，选用(查询没用到SynD01Hiber)
            if (nodeid == "" || nodeid == null)
            {
                // Convert.ToString turns a missing context entry into an empty string, so nodeid
                // is never null after this point.
                nodeid = Convert.ToString(form.Ctx.Get("NodeID"));
            }
            if (!string.IsNullOrEmpty(nodeid))
            {
                try
                {
                    //action中值：TRUE,代表所选节点及其下级节点执行数据字典；FALSE或者为空代表只执行该级节点的数据字典
                    if (isSynD01Hiber == "" || isSynD01Hiber.ToUpper().Trim() == "TRUE")
                    {
                       
                        // An empty isSynD01Hiber counts as TRUE, so the procedure runs unless
                        // another value is passed; the IF EXISTS guard skips the call where the
                        // procedure is absent, and quotes in nodeid are doubled for the literal.
                        SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(@"  IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[SynPartyMana_Hiber]') AND type in (N'P', N'PC'))  EXEC dbo.SynPartyMana_Hiber @nodeid =  '" + nodeid.Replace("'", "''") + "' ");
                    }
                }
                catch (Exception exep)
                {
                    // A failing procedure call does not stop the request; the tree queries below
                    // still run.
                    string strll = exep.Message;
                }
            }
            // underall, parentid and OrganTreeWithP1Num fall back to the context the same way
            // NodeID did.
            if (underall == "")
            {
                underall = Convert.ToString(form.Ctx.Get("underall"));
            }
            if (parentid == "" || parentid == null)
            {
                parentid = Convert.ToString(form.Ctx.Get("parentid"));
            }
            //增加组织树与委管人一起显示所用参数的判断和赋值
            if (IsOrganTreeWithP1Num == "" || IsOrganTreeWithP1Num == null)
            {
                IsOrganTreeWithP1Num = Convert.ToString(form.Ctx.Get("OrganTreeWithP1Num"));
            }
            // Checked after the fallback: with NodeID in neither the request nor the context, no
            // query runs.
            if (nodeid == "" || nodeid == null)
            {
                return mapping.FindForward("error");
            }

            // Empty, null or the all-zero GUID all select the top-level branch; any other parentid
            // asks for that organization's children.
            if (parentid == "" || parentid == "00000000-0000-0000-0000-000000000000" || parentid == null)//顶级
            {
                // Only underall "1" widens the top level to the node and its direct child nodes in
                // z_nodetree; empty or any other value keeps the single node.
                if (underall != "1")
                {
                    form.Ctx.Put("Organs", GetTopOrgan(nodeid));
                }
                else
                {
                    form.Ctx.Put("Organs", GetTopOrganUnderAll(nodeid));
                }
            }
            else
            {
                // Here nodeid only needs to be non-empty; GetChildOrgan filters on parentid alone.
                form.Ctx.Put("Organs", GetChildOrgan(nodeid, parentid));
            }

            // These two keys are put on every path that reaches here, so the view always finds
            // them.
            form.Ctx.Put("isHaveUnderNode", SolraDex.Dyxxgl.Data.Organ.CheckHaveUnderNode(nodeid));
            form.Ctx.Put("OrganTreeWithP1Num", IsOrganTreeWithP1Num);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取顶级组织及其下属组织树
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetTopOrgan(string nodeid)
        {
            // Null becomes empty, and quotes are doubled because nodeid is placed inside SQL
            // string literals.
            nodeid = (nodeid ?? "").Replace("'", "''");
            // The inner query keeps organizations mapped to the node in D01_Node_R with canmana=1
            // and a partymana_hiber row at parent level 0 or 1. ParentCod is the parent's id only
            // when that parent is mapped to the same node, otherwise the zero-GUID default, so an
            // organization whose parent sits in another node shows up as a root here. PersonCount
            // counts distinct A01 rows with BJXA0111 'P1' whose BJXA0112 is the organization or a
            // hiber child with D0121 in the listed codes, leaving out canmana=0 ones.
            String strStatement = "select * from "
                + "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,"
                + "b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,"
                + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                + "p.Dmcpt as ParentName,e.OrgLev as [Level],"
                + "dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype,"
                + "(SELECT COUNT(DISTINCT a01.a00) FROM dbo.A01 WHERE " +
                                            "a01.BJXA0112 IN (SELECT DISTINCT dmcod FROM partymana_hiber INNER JOIN " +
                     "d01 ON d01.d00 = partymana_hiber.dmcod WHERE (partymana_hiber.dmparentcod = a.Dmcod or partymana_hiber.dmcod = a.Dmcod) and" +
                     "  d01.d0121 IN ('413','423','631','632','931','932')  AND " +
                     " partymana_hiber.dmcod  NOT IN (SELECT DmCod FROM PartyMana WHERE canmana = 0)) AND (a01.BJXA0111 = 'P1')" +
                     " ) AS PersonCount from partymana a "
                + "inner join d01 b on a.dmcod = b.d00 "
                + "inner join D01_Node_R as r on b.d00 = r.D00 "
                + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
                + "left join D01_Node_R d on c.dmparentcod = d.d00 and d.NodeID = '" + nodeid + "' "
                + "left join PartyMana as p on d.d00 = p.Dmcod "
                + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
                + "left join D01_Function as e on a.dmcod = e.D00 "
                + "where r.NodeID = '" + nodeid + "' and a.canmana=1 ) as OrgCod "
                + "where ParentCod = '{00000000-0000-0000-0000-000000000000}' and Dmcod"
                + " not in (select dmcod from partymana where canmana = 0)  order by inpfrq ";
            return DataSource.ExecuteQuery(strStatement);
        }

        /// <summary>
        /// 得到顶级组织，包括该节点下所有组织(修代)
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetTopOrganUnderAll(string nodeid)
        {
            nodeid = (nodeid ?? "").Replace("'", "''");
            // Same columns and filters as GetTopOrgan, but rows and parent lookups accept the node
            // or any node whose z_nodetree Parentid is the node. So a parent mapped to a direct
            // child node still counts as inside, and its children are not listed as roots; deeper
            // descendants are not matched by these two conditions.
            String strStatement = "select * from "
                + "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,"
                + "b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,"
                + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                + "p.Dmcpt as ParentName,e.OrgLev as [Level],"
                + "dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype,"
                + "(SELECT COUNT(DISTINCT a01.a00) FROM dbo.A01 WHERE a01.BJXA0112 IN (SELECT DISTINCT dmcod FROM partymana_hiber INNER JOIN " +
                     "d01 ON d01.d00 = partymana_hiber.dmcod WHERE (partymana_hiber.dmparentcod = a.Dmcod or partymana_hiber.dmcod = a.Dmcod) and" +
                     "  d01.d0121 IN ('413','423','631','632','931','932')  AND " +
                     " partymana_hiber.dmcod  NOT IN (SELECT DmCod FROM PartyMana WHERE canmana = 0) ) AND (a01.BJXA0111 = 'P1')" +
                     " ) AS PersonCount  from partymana a "
                + "inner join d01 b on a.dmcod = b.d00 "
                + "inner join D01_Node_R as r on b.d00 = r.D00 inner join z_nodetree as m on r.nodeid = m.nodeid "
                + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
                + "left join D01_Node_R d on c.dmparentcod = d.d00 "
                + " and d.NodeID in (select nodeid from z_nodetree where NodeID = '" + nodeid + "' or Parentid = '" + nodeid + "') "
                + "left join PartyMana as p on d.d00 = p.Dmcod  "
                + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
                + "left join D01_Function as e on a.dmcod = e.D00 "
                + "where (m.NodeID = '" + nodeid + "' or m.Parentid = '" + nodeid + "') and a.canmana=1 ) as OrgCod "
                + "where ParentCod = '{00000000-0000-0000-0000-000000000000}'"
                + " and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq   ";
            return DataSource.ExecuteQuery(strStatement);
        }

        /// <summary>
        /// 获取下级组织树
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="parentid"></param>
        /// <returns></returns>
        public static DataTable GetChildOrgan(string nodeid, string parentid)
        {
            // Either id empty gives null rather than an empty table; Execute never hits this,
            // since it only calls here with both ids non-empty.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            // Only parentid is escaped, because the C# nodeid is not placed in this SQL; the
            // nodeid inside OrganhasChild is a column of the joined tables.
            parentid = (parentid ?? "").Replace("'", "''");
            // Level comes from dbo.GetOrgLev rather than D01_Function, and the parent is joined
            // from D01 with no node filter, so ParentCod is the real parent id and the outer WHERE
            // returns the direct children of parentid.
            String strStatement =
                "select * from (" +
                  "select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,"
                + "b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,"
                + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                + "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype "
                + ",(SELECT COUNT(DISTINCT a01.a00) FROM dbo.A01 WHERE a01.BJXA0112 IN (SELECT DISTINCT dmcod FROM partymana_hiber INNER JOIN " +
                     "d01 ON d01.d00 = partymana_hiber.dmcod WHERE (partymana_hiber.dmparentcod = a.Dmcod or partymana_hiber.dmcod = a.Dmcod) and" +
                     "  d01.d0121 IN ('413','423','631','632','931','932')  AND " +
                     " partymana_hiber.dmcod  NOT IN (SELECT DmCod FROM PartyMana WHERE canmana = 0)) AND (a01.BJXA0111 = 'P1')" +
                     " ) AS PersonCount "
                + " from partymana a "
                + "inner join d01 b on a.dmcod = b.d00 "
                + "inner join D01_Node_R as r on a.Dmcod = r.D00 "
                + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
                + "left join D01 d on c.dmparentcod = d.d00  "
                + "left join PartyMana as p on d.d00 = p.Dmcod  "
                + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
                + "left join D01_Function as e on a.dmcod = e.D00"
                + " where a.canmana=1) as OrgCod where ParentCod = '" + parentid
                + ("' and Dmcod not in (select dmcod from partymana where canmana = 0)   order by inpfrq   ");
            return DataSource.ExecuteQuery(strStatement);
        }
    }
}
