/*
 * Reads and changes organisation records kept across the PartyMana, D01, PartyMana_hiber and
 * node-link tables. Most read methods glue escaped arguments into SQL text, run it through
 * DataSource, and return a DataTable, an IList of rows, a string or a bool. The tree queries take
 * parent links from PartyMana_hiber at levels 0 or 1. When the parent join finds no row, they put
 * a placeholder GUID as ParentCod, and they filter on ParentCod to pick either top rows or the
 * children of one parent. The write paths (rename, type change, deletion, revocation) send several
 * statements as one batch joined by semicolons. changeType runs its own SqlConnection transaction
 * and calls FromZhiBuTODangWeiCZ or FromDangWeiToZhiBu inside it; the first of these hands a
 * follow-up statement back through the static TempZBSql field. Several paths read NODE_ID from the
 * current HTTP session, so they need a live request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Data.SqlClient;


using System.Web;

using SolraDex.DXA.Adapter.Common;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb;

using SolraDex.Dyxxgl.Data.Common;


namespace SolraDex.Dyxxgl.Data
{
    /// <summary>
    /// Organ 的摘要说明
    /// </summary>
    public class Organ
    {
        #region 日志系统所用到的参数
        /// <summary>
        /// 日志系统,组织机构触发器表原始值
        /// </summary>
        public static string strLogOldD01 = "";
        /// <summary>
        /// 日志系统,组织机构触发器表修改值
        /// </summary>
        public static string strLogNewD01 = "";
        /// <summary>
        /// 日志系统,党建管理参照表原始值
        /// </summary>
        public static string strLogOldPM = "";
        /// <summary>
        /// 日志系统,党建管理参照表修改值
        /// </summary>
        public static string strLogNewPM = "";
        /// <summary>
        /// 日志系统,层级关系表原始值
        /// </summary>
        public static string strLogOldDBR = "";
        /// <summary>
        /// 日志系统,层级关系表修改值
        /// </summary>
        public static string strLogNewDBR = "";
        /// <summary>
        /// 日志系统,删除机构触发器表下所有基本信息值
        /// </summary>
        public static string strLogOldDelD01 = "";
        /// <summary>
        /// 日志系统,删除机构触发器表下所有基本信息值
        /// </summary>
        public static string strLogNewDelD01 = "";
        /// <summary>
        /// 日志系统,变更机构现触发器表下所有基本信息值日志用
        /// </summary>
        public static string strLogOldChangeD01 = "";
        /// <summary>
        /// 日志系统,变更机构触发器表 下所有基本信息值日志用
        /// </summary>
        public static string strLogNewChangeD01 = "";
        #endregion
        /// <summary>
        /// 产生临时党支部后需要执行的更名语句
        /// </summary>
        public static string TempZBSql = "";
        /// <summary>
        /// 取得机构的名称
        /// </summary>
        /// <param name="OrgID"></param>
        /// <returns></returns>
        public static string GetOrgNameByID(string OrgID)
        {
            // An empty or null id skips the query and returns "". With no match the result is also
            // "", so callers cannot tell a missing id from an organisation with an empty name.
            string strSQL = "";
            string OrgName = "";
            DataTable objDataTable = null;
            DataRow objDataRow = null;
            if ((OrgID ?? "") != "")
            {
                // SqlEscape doubles every single quote, so an id such as a'b is sent as 'a''b'.
                // Only the first row's DmCpt is read.
                strSQL = "select DmCpt from PartyMana where DmCod = '" + SqlEscape(OrgID) + "'";
                objDataTable = DataSource.ExecuteQuery(strSQL);
                if (objDataTable != null && objDataTable.Rows.Count > 0)
                {
                    objDataRow = objDataTable.Rows[0];
                    OrgName = objDataRow["DmCpt"].ToString();
                }
            }
            return OrgName;
        }
        /// <summary>
        /// 取得党委的隶属类型
        /// </summary>
        /// <param name="D00"></param>
        /// <returns></returns>
        public string GetOrgTypeOfJB006(string D00)
        {
            // Calls the scalar database function of the same name. A DBNull result becomes a C#
            // null, and a string result is passed on unchanged.
            string strSQL = "select dbo.GetOrgTypeOfJB006( '" + SqlEscape(D00) + "')";
            object result = DataSource.ExecuteScalar(strSQL);
            string OrgTypeOfJB006 = result == DBNull.Value ? null : (string)result;
            return OrgTypeOfJB006;
        }
        /// <summary>
        /// 判断机构是否重复（根据机构ID、职务级次）如果重复则返回 false
        /// </summary>
        /// <param name="o_id"></param>
        /// <param name="thisjc"></param>
        /// <returns></returns>
        public static bool GetOrgJieciByID(string o_id,string thisjc)
        {
            
            string strSQL = "";
            string OrgID = o_id;
            string OrgThisjc = thisjc;
            bool isChongfu = true;

            // Any matching D03 row for this organisation and level makes the method return false.
            // The method returns true only when no such pair exists. The GROUP BY only merges
            // duplicate pairs and has no effect on that outcome.
            strSQL = "select D00 as o_id,D0301 as thisjc from D03 where D00 in ('"+SqlEscape(OrgID)+"') and D0301 in ('"+SqlEscape(OrgThisjc)+"') group by d00,d0301";
            DataTable objDataTable = null;
            objDataTable = DataSource.ExecuteQuery(strSQL);
            if (objDataTable != null && objDataTable.Rows.Count > 0)
            {
              isChongfu = false;  
            }  
            return isChongfu;
        }
        /// <summary>
        /// 根据机构名称查询机构ID
        /// </summary>
        /// <param name="Org"></param>
        /// <returns></returns>
        public string GetIDByOrgName(string Org)
        {
            string strSQL = "";
            string OrgID = "";
            DataTable objDataTable = null;
            DataRow objDataRow = null;
            // Mirrors GetOrgNameByID in reverse. The lookup is by exact caption, and if several
            // PartyMana rows share the caption, only the first row returned is used.
            if ((Org ?? "") != "")
            {
                strSQL = "select DmCod from PartyMana where DmCpt = '" + SqlEscape(Org) + "'";
                objDataTable = DataSource.ExecuteQuery(strSQL);
                if (objDataTable != null && objDataTable.Rows.Count > 0)
                {
                    objDataRow = objDataTable.Rows[0];
                    OrgID = objDataRow["DmCod"].ToString();
                }
            }
            return OrgID;
        }
        /// <summary>
        /// 判断当前节点是否包含该机构
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="OrganID"></param>
        /// <returns></returns>
        public static bool CheckOrganCurrentNode(string nodeid, string OrganID)
        {
            string sqlUserInfo;
            bool yesNode = false;
            if ((OrganID ?? "") != "")
            {
                // Counts links between the organisation and the node in D01_Node_R. An empty
                // OrganID returns false with no query. nodeid is not checked, so a null nodeid is
                // sent as an empty string literal.
                sqlUserInfo = " select count(*)  from D01_Node_R where  D01_Node_R.D00 = '" + SqlEscape(OrganID) + "' and NodeID='" + SqlEscape(nodeid) + "'";
                int count=Convert.ToInt32(DataSource.ExecuteScalar(sqlUserInfo)); 
                if (count>0)
                {
                    yesNode = true;
                }
            }
            return yesNode;
        }
        /// <summary>
        /// 判断机构是否需要填写统计
        /// </summary>
        /// <param name="nodeid">机构所属节点</param>
        /// <param name="OrganID">机构ID</param>
        /// <returns></returns>
        public static bool FlagOfOrgan(string nodeid, string OrganID)
        {
            // This UPDATE runs on every call, before the arguments are checked and even when
            // OrganID is empty. It sets Flag to 1 for every organisation whose D0121 is in the
            // listed code set. The result read below therefore already includes this refresh.
            DataSource.ExecuteNonQuery(" UPDATE dbo.PartyMana SET Flag = 1 WHERE Dmcod IN (SELECT D00 FROM dbo.D01 WHERE D0121 IN ('413','423','631','632','931','932')) ");
            string sqlUserInfo;
            bool yesFlag = false;
            if ((OrganID ?? "") != "")
            {
                // An empty nodeid drops the node condition, so any node link is accepted. A null
                // nodeid falls to the else branch, where SqlEscape(null) joins in as an empty
                // literal.
                if (nodeid == "")
                {
                    sqlUserInfo = "select IsNull(Flag,0) as Flag,IsNull(D0121,'799') as D0121 from D01 inner join PartyMana on d01.d00 = partymana.dmcod inner join D01_Node_R as r on D01.D00=r.D00 where D01.D00 = PartyMana.DmCod and PartyMana.canmana=1 and D01.D00 = '" + SqlEscape(OrganID) + "'";
                }
                else
                {
                    sqlUserInfo = "select IsNull(Flag,0) as Flag,IsNull(D0121,'799') as D0121 from D01 inner join PartyMana on d01.d00 = partymana.dmcod inner join D01_Node_R as r on D01.D00=r.D00 where D01.D00 = PartyMana.DmCod and PartyMana.canmana=1 and D01.D00 = '" + SqlEscape(OrganID) + "' and NodeID='" + SqlEscape(nodeid) + "'";
                }
                DataTable objDataTable = null;
                DataRow objDataRow = null;
                objDataTable = DataSource.ExecuteQuery(sqlUserInfo);
                if (objDataTable != null && objDataTable.Rows.Count > 0)
                {
                    objDataRow = objDataTable.Rows[0];
                    // Only the first row decides the result. IsNull turns a null Flag into 0, so
                    // only a stored 1 gives true. A row outside the node or with canmana other
                    // than 1 is not returned, and the result is false.
                    if (objDataRow["Flag"].ToString() == "1")
                    {
                        yesFlag = true;
                    }
                }
            }
            return yesFlag;
        }


        /// <summary>
        /// 获取党委
        /// 此方法不支持查看全部树形节点，只支持查看当前专支部管理员的节点下机构
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetTopOrgan(string nodeid)
        {
            // Lists organisations of one node whose parent is not linked to that same node, so the
            // left join to d leaves them with the placeholder ParentCod. The distinct set carries
            // a hasChild value from OrganhasChild for the tree UI. Organisations with canmana 0
            // are removed twice, inside and outside the subquery. Rows are ordered by inpfrq.
            string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d on c.dmparentcod = d.d00 and d.NodeID = '" + SqlEscape(nodeid) + "' left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 where r.NodeID = '" + SqlEscape(nodeid) + "' and a.canmana=1 ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq";

            return DataSource.ExecuteQuery(sqlUserInfo);
        }
        /// <summary>
        /// 获取党委
        /// 此方法不支持查看全部树形节点，只支持查看当前专支部管理员的节点下机构
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetTopOrgan_withOtherNode(string nodeid)
        {
            // The SQL text here is the same as in GetTopOrgan apart from spacing, so for the same
            // nodeid the two methods return the same rows.
            string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d on c.dmparentcod = d.d00 and d.NodeID = '" + SqlEscape(nodeid) + "' left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 where r.NodeID = '" + SqlEscape(nodeid) + "' and a.canmana=1 ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq";

            return DataSource.ExecuteQuery(sqlUserInfo);
        }
        /// <summary>
        /// 获取党委
        /// 此方法不支持查看全部树形节点，只支持查看当前专支部管理员的节点下机构，移动子节点下机构不显示查看权限
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetTopOrgan_otherNodeIsNotMove(string nodeid)
        {
            // Uses the same select list, parent test and ordering as GetTopOrgan. The r.NodeID
            // condition still limits results to organisations linked to nodeid itself.
            string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d on c.dmparentcod = d.d00 and d.NodeID = '" + SqlEscape(nodeid) + "' left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 left join z_nodetree z on r.nodeid = z.nodeid left join Z_NodeTree_PartyMove m on r.nodeid = m.nodeid  where r.NodeID = '" + SqlEscape(nodeid) + "' and a.canmana=1 ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq";

            return DataSource.ExecuteQuery(sqlUserInfo);
        }

        /// <summary>
        /// get top organ under all ,including self node and all node which under it 
        /// </summary>
        /// <param name="nodeid">curr user's node</param>
        /// <returns></returns>
        public static DataTable GetTopOrganUnderAll(string nodeid)
        {
            // Widens the scope to nodeid plus the nodes whose Parentid equals nodeid in
            // z_nodetree, which is one level down. A parent counts as present when it is linked to
            // any of those nodes, so an organisation whose parent lives in a direct child node is
            // not reported as top-level.
            string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join z_nodetree as m on r.nodeid = m.nodeid inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d on c.dmparentcod = d.d00  and d.NodeID in (select nodeid from z_nodetree where NodeID = '" + SqlEscape(nodeid) + "' or Parentid = '" + SqlEscape(nodeid) + "') left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 where (m.NodeID = '" + SqlEscape(nodeid) + "' or m.Parentid = '" + SqlEscape(nodeid) + "') and a.canmana=1 ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq";

            return DataSource.ExecuteQuery(sqlUserInfo);
        }
        /// <summary>
        /// 获取党委的描述
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetTopOrganDesc(string nodeid)
        {
            // A report form with Chinese column aliases. Here the parent join goes to D01 with no
            // node condition, so a row is top-level only when its parent has no D01 row at all.
            // Results are ordered by Level and then inpfrq.
            string sqlUserInfo = "select * from (select distinct a.Dmcod as 编码,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,a.Flag as Flag,a.inpfrq,dbo.GetOrgLev(a.dmcod) as [Level],a.Dmcpt as 组织名称,a.DmLevCod as 有效代码,ZB62_D0121.DmCpt as 组织类别,p.Dmcpt as 上级组织名称  from partymana a inner join D01_Node_R as DNR on a.Dmcod = DNR.D00 inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where DNR.NodeID = '" + SqlEscape(nodeid) + "' and a.canmana=1) as OrgCod  where ParentCod = '{00000000-0000-0000-0000-000000000000}' and 编码 not in (select dmcod from partymana where canmana = 0)  order by [Level],inpfrq";

            return DataSource.ExecuteQuery(sqlUserInfo);
        }
        /// <summary>
        /// 获取下级或本级党委信息
        /// </summary>
        /// <param name="nodeid">节点编号</param>
        /// <param name="parentid">具体的下级节点值：必须传</param>
        /// <returns></returns>
        public static DataTable GetChildOrgan(string nodeid, string parentid)
        {
            // An empty argument returns null, but a null argument passes this check. Callers that
            // read Rows straight away must pass non-empty values.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            else
            {
                // The nodeid argument only takes part in the empty check above. The SQL passes the
                // r.nodeid column to OrganhasChild and does not filter by node. An organisation
                // linked to several nodes can therefore appear once per distinct hasChild value.
                // Children are matched only by their parent code.
                string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 where a.canmana=1) as OrgCod where ParentCod = '" + SqlEscape(parentid) + "' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq";

                return DataSource.ExecuteQuery(sqlUserInfo);
            }
        }
        /// <summary>
        /// 获取下级或本级党委信息
        /// </summary>
        /// <param name="nodeid">节点编号</param>
        /// <param name="parentid">具体的下级节点值：必须传</param>
        /// <returns></returns>
        public static DataTable GetChildOrganInNodes(string nodeid, string parentid)
        {
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            else
            {
                // Like GetChildOrgan, but restricted to organisations linked to nodeid. The parent
                // test goes through D01 and ignores nodes, so a child whose parent sits in another
                // node is still found under that parent.
                string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where r.NodeID='" + SqlEscape(nodeid) + "' and a.canmana=1 ) as OrgCod where ParentCod = '" + SqlEscape(parentid) + "' and Dmcod not in (select dmcod from partymana where canmana = 0) order by inpfrq";

                return DataSource.ExecuteQuery(sqlUserInfo);
            }
        }
        /// <summary>
        /// 获取下级或本级党委信息，包含其他节点下的信息
        /// </summary>
        /// <param name="nodeid">节点编号</param>
        /// <param name="parentid">具体的下级节点值：必须传</param>
        /// <returns></returns>
        public static DataTable GetChildOrganInNodes_withOtherNode(string nodeid, string parentid)
        {
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            else
            {
                // Accepts organisations linked to nodeid or to any node whose parentid in
                // z_nodetree is nodeid. This makes one level of child nodes visible under the same
                // parent.
                string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join z_nodetree z on r.nodeid = z.nodeid left join Z_NodeTree_PartyMove m on r.nodeid = m.nodeid  where (r.NodeID = '" + SqlEscape(nodeid) + "' or (z.parentid = '" + SqlEscape(nodeid) + "' )) and a.canmana=1 ) as OrgCod where ParentCod = '" + SqlEscape(parentid) + "' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq";

                return DataSource.ExecuteQuery(sqlUserInfo);
            }
        }
        /// <summary>
        /// 获取下级或本级党委信息，移动子节点下机构不显示查看权限
        /// </summary>
        /// <param name="nodeid">节点编号</param>
        /// <param name="parentid">具体的下级节点值：必须传</param>
        /// <returns></returns>
        public static DataTable GetChildOrganInNodes_otherNodeIsNotMove(string nodeid, string parentid)
        {
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            else
            {
                // Same scope as the withOtherNode variant, except that a child node is included
                // only when its Z_NodeTree_PartyMove row is missing or has IsMove 0. IsNull treats
                // a missing row as 0.
                string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join z_nodetree z on r.nodeid = z.nodeid left join Z_NodeTree_PartyMove m on r.nodeid = m.nodeid  where (r.NodeID = '" + SqlEscape(nodeid) + "' or (z.parentid = '" + SqlEscape(nodeid) + "' and IsNull(m.IsMove,0) = 0 )) and a.canmana=1 ) as OrgCod where ParentCod = '" + SqlEscape(parentid) + "' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by inpfrq";

                return DataSource.ExecuteQuery(sqlUserInfo);
            }
        }
        /// <summary>
        /// 获取党委明细报表
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="parentid"></param>
        /// <returns></returns>
        public static DataTable GetChildOrganDesc(string nodeid, string parentid)//传进来的是父节点
        {
            // Unlike GetChildOrgan, a null parentid is caught here too. nodeid is not used in the
            // SQL.
            if (parentid == "" || parentid == null)
            {
                return null;
            }
            else
            {
                // The inner join to D01_Node_R keeps only organisations linked to at least one
                // node, but no particular node is required. Results are ordered by Level and then
                // inpfrq for the detail report.
                string sqlUserInfo = "select * from (select distinct a.Dmcod as 编码,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,a.Flag as Flag,a.inpfrq,dbo.GetOrgLev(a.dmcod) as [Level], a.Dmcpt as 组织名称,a.DmLevCod as 有效代码,ZB62_D0121.DmCpt as 组织类别,p.Dmcpt as 上级组织名称  from partymana a inner join D01_Node_R as DNR on a.Dmcod = DNR.D00 inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where a.canmana=1) as OrgCod where ParentCod = '" + SqlEscape(parentid) + "' and 编码 not in (select dmcod from partymana where canmana = 0)  order by [Level],inpfrq";

                return DataSource.ExecuteQuery(sqlUserInfo);
            }
        }
        /// <summary>
        /// 显示某个节点下的所有机构
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="parentid"></param>
        /// <returns></returns>

        public static DataTable GetOrgan(string nodeid, string parentid)
        {
            // Despite the parameter name, this returns the single organisation whose Dmcod equals
            // parentid, provided it is linked to nodeid and is manageable. It does not return that
            // organisation's children.
            string sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level],dbo.OrganhasChild(nodeid,a.dmcod) as hasChild  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00  inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where r.NodeID = '" + SqlEscape(nodeid) + "' and a.canmana=1) as OrgCod  where dmcod = '" + SqlEscape(parentid) + "'  and Dmcod not in (select dmcod from partymana where canmana = 0)  order by [Level],inpfrq";

            return DataSource.ExecuteQuery(sqlUserInfo);
        }
        /// <summary>
        /// 取得某节点的所有子节点（列表形式）
        /// </summary>
        /// <param name="fd_nodeid"></param>
        /// <param name="parentID"></param>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public IList GetAllNodeForLeader(string fd_nodeid, string parentID, ref string strSQL)
        {
            // Converts the DataTable rows into an ArrayList, keeping their order. The SQL that was
            // run is handed back through strSQL. A null table gives null.
            DataTable dtAllOrg = GetChildNodeForLeader(fd_nodeid, parentID, ref strSQL);
            if (dtAllOrg != null)
            {
                int iCount = dtAllOrg.Rows.Count;
                IList allOrgInfo = new ArrayList(iCount);
                for (int m = 0; m < iCount; m++)
                {
                    allOrgInfo.Add(dtAllOrg.Rows[m]);
                }
                return allOrgInfo;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// 取得某节点的所有子节点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="parentid"></param>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public static DataTable GetChildNodeForLeader(string nodeid, string parentid, ref string strSQL)
        {
            // Both an empty and a null parentid become the placeholder GUID string without braces.
            // This selects the root branch below.
            if (parentid == "" || parentid == null)
            {
                parentid = "00000000-0000-0000-0000-000000000000";
            }

            if (nodeid == "" || nodeid == null)
            {
                // Needs a current HTTP request whose session holds NODE_ID. Without one, this line
                // throws.
                nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            }

            if (parentid == "00000000-0000-0000-0000-000000000000")
            {
                // Root branch: organisations linked to nodeid whose D01 parent is missing, so
                // IsNull yields the placeholder. Each dbo.C05_C0504_Url column is computed per
                // organisation from the listed code group, under the alias shown.
                strSQL = "select a.Dmcod as Dmcod,a.Dmcpt as Dmcpt,ZB62_D0121.dmcpt as D0121,dbo.C05_C0504_Url(a.DmCod,'H001,H010,H013,H007,H023') as D0347,dbo.C05_C0504_Url(a.DmCod,'H003,H011,H014,H008,H024') as D0354,dbo.C05_C0504_Url(a.DmCod,'H004') as D0344,dbo.C05_C0504_Url(a.DmCod,'H005,H012,H015,H015A,H015B,H015C,H015D,H025') as BJXD0304,dbo.C05_C0504_Url(a.DmCod,'H006,H020') as BJXD0307,dbo.C05_C0504_Url(a.DmCod,'H016') as BJXD0311,dbo.C05_C0504_Url(a.DmCod,'H017') as BJXD0313,dbo.C05_C0504_Url(a.DmCod,'H018') as D0384,dbo.C05_C0504_Url(a.DmCod,'H019') as D0377,dbo.C05_C0504_Url(a.DmCod,'H022') as Djzzz,dbo.C05_C0504_Url(a.DmCod,'H021') as Ddxzz,dbo.C05_C0504_Url(a.DmCod,'H009') as Ddzcy,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00 left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where r.NodeID = '" + SqlEscape(nodeid) + "' and a.canmana=1 and IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') = '" + SqlEscape(parentid) + "' and a.Dmcod not in (select dmcod from partymana where canmana = 0)  order by a.DmLevCod,a.inpfrq";

                return DataSource.ExecuteQuery(strSQL);
            }
            else
            {
                // Non-root branch, with no node filter. Because AND binds tighter than OR, the
                // WHERE clause accepts the children of parentid or the organisation parentid
                // itself. Each side also requires canmana 1. For example, passing P returns P
                // followed by its children, ordered by DmLevCod and then inpfrq.
                strSQL = "select a.Dmcod as Dmcod,a.Dmcpt as Dmcpt,ZB62_D0121.dmcpt as D0121,dbo.C05_C0504_Url(a.DmCod,'H001,H010,H013,H007,H023') as D0347,dbo.C05_C0504_Url(a.DmCod,'H003,H011,H014,H008,H024') as D0354,dbo.C05_C0504_Url(a.DmCod,'H004') as D0344,dbo.C05_C0504_Url(a.DmCod,'H005,H012,H015,H015A,H015B,H015C,H015D,H025') as BJXD0304,dbo.C05_C0504_Url(a.DmCod,'H006,H020') as BJXD0307,dbo.C05_C0504_Url(a.DmCod,'H016') as BJXD0311,dbo.C05_C0504_Url(a.DmCod,'H017') as BJXD0313,dbo.C05_C0504_Url(a.DmCod,'H018') as D0384,dbo.C05_C0504_Url(a.DmCod,'H019') as D0377,dbo.C05_C0504_Url(a.DmCod,'H022') as Djzzz,dbo.C05_C0504_Url(a.DmCod,'H021') as Ddxzz,dbo.C05_C0504_Url(a.DmCod,'H009') as Ddzcy,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod  from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00 left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') = '" + SqlEscape(parentid) + "' and a.canmana=1 and a.Dmcod not in (select dmcod from partymana where canmana = 0)  or IsNull(a.dmcod ,'{00000000-0000-0000-0000-000000000000}') = '" + SqlEscape(parentid) + "' and a.canmana=1 and a.Dmcod not in (select dmcod from partymana where canmana = 0)  order by a.DmLevCod,a.inpfrq";

                return DataSource.ExecuteQuery(strSQL);
            }
        }
        /// <summary>
        /// 取得党委的人员
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="organid"></param>
        /// <returns></returns>
        public static DataTable GetPersonByOrganID(string nodeid, string organid)
        {
            if (nodeid == "" || organid == "")
            {
                return null;
            }
            else
            {
                // Lists people whose BJXA0112 points at the organisation and who are linked to
                // nodeid. The education join keeps only BJJA08 rows with BJJA0812 = 1, and the
                // organisation name is filled only while that organisation has canmana 1.
                string sqlUserInfo = "select a01.a00,a0101,gb22611.dmcpt as xingbie, gb3304.dmcpt as minzu,CONVERT(varchar(10) , A0107, 20) as birthday, gb4762.dmcpt as zhengzhimianmao,zb64.dmcpt as xueli,GB6864.Dmcpt as xuewei, partymana.dmcpt as dangzuzhimingcheng from a01 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 left join gb22611 on a01.a0104=gb22611.dmcod left join gb3304 on a01.a0117=gb3304.dmcod left join gb4762 on a01.a0141=gb4762.dmcod left join BJJA08 on a01.a00=BJJA08.A00 left join zb64 on BJJA08.BJJA0801=zb64.dmcod and BJJA0812=1 left join GB6864 on BJJA08.BJJA0830 = GB6864.Dmcod left join partymana on a01.BJXA0112=partymana.dmcod and partymana.canmana=1 where BJXA0112 ='" + SqlEscape(organid) + "' and ANR.NodeID = '" + SqlEscape(nodeid) + "'";
                return DataSource.ExecuteQuery(sqlUserInfo);
            }
        }

        /// <summary>
        /// 此方法没用
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public IList GetPage(int pageno, int pagesize, ref int total, IList ret)
        {
            // pageno and pagesize take no part here. total is set to the list's count, and the
            // same list is returned.
            total = ret.Count;
            return ret;
        }
        /// <summary>
        /// 此方法没用
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="fd_nodeid"></param>
        /// <returns></returns>
        public IList GetPage(int pageno, int pagesize, ref int total, string fd_nodeid)
        {
            // Passes fd_nodeid as both node and parent, so the result is the children of the
            // organisation whose code equals that value. Paging arguments are ignored. An empty
            // fd_nodeid makes GetChildOrgan return null, and the next line then throws.
            DataTable dtAllOrg = GetChildOrgan(fd_nodeid, fd_nodeid);
            total = dtAllOrg.Rows.Count;
            IList allOrgInfo = new ArrayList(total);
            for (int m = 0; m < total; m++)
            {
                allOrgInfo.Add(dtAllOrg.Rows[m]);
            }
            return allOrgInfo;

        }
        /// <summary>
        ///  此方法没用
        /// </summary>
        /// <param name="fd_nodeid"></param>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public IList GetAllNode(string fd_nodeid, string parentID)
        {
            // Same row-to-ArrayList conversion as GetAllNodeForLeader, but built on GetChildOrgan,
            // so an empty argument gives null.
            DataTable dtAllOrg = GetChildOrgan(fd_nodeid, parentID);
            if (dtAllOrg != null)
            {
                int iCount = dtAllOrg.Rows.Count;
                IList allOrgInfo = new ArrayList(iCount);
                for (int m = 0; m < iCount; m++)
                {
                    allOrgInfo.Add(dtAllOrg.Rows[m]);
                }
                return allOrgInfo;
            }
            else
            {
                return null;
            }

        }


        #region 领导干部信息报送排序专用

        /// <summary>
        /// Wraps GetChildOrganForOrder's rows in an ArrayList for the ordering screens. A null
        /// table passes through as null.
        /// </summary>
        public IList GetAllNodeForOrder(string fd_nodeid, string parentID)
        {
            DataTable dtAllOrg = GetChildOrganForOrder(fd_nodeid, parentID);
            if (dtAllOrg != null)
            {
                int iCount = dtAllOrg.Rows.Count;
                IList allOrgInfo = new ArrayList(iCount);
                for (int m = 0; m < iCount; m++)
                {
                    allOrgInfo.Add(dtAllOrg.Rows[m]);
                }
                return allOrgInfo;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Lists the children used when reordering organisations by inpfrq. The root case is
        /// limited to one node, while a specific parent is looked up across all nodes.
        /// </summary>
        public static DataTable GetChildOrganForOrder(string nodeid, string parentid)//传进来的是父节点
        {
            // Only an empty parentid becomes the placeholder here. A null value reaches the
            // non-root branch and is sent as an empty string literal.
            if (parentid == "")
            {
                parentid = "00000000-0000-0000-0000-000000000000";
            }
            string sqlUserInfo;
            if (parentid == "00000000-0000-0000-0000-000000000000")//如果父节点是顶级节点,那么就显示子层次和本级
            {
                // The parent join only matches parents linked to nodeid, and the inner join
                // requires the child to be linked to nodeid. Children whose parent lives in
                // another node therefore count as roots. The inner query has no canmana filter;
                // the outer NOT IN removes canmana 0.
                sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod, p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level]  from partymana a inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00 and c.dmparentcod in (select d00 from d01_node_r where nodeid='" + SqlEscape(nodeid) + "') left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod inner join D01_Node_R as r on a.Dmcod = r.D00 and r.nodeid='" + SqlEscape(nodeid) + "'  ) as OrgCod where ParentCod = '" + SqlEscape(parentid) + "' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by  inpfrq";

                return DataSource.ExecuteQuery(sqlUserInfo);
            }
            else
            {
                // Non-root branch, with no node filter: every organisation whose D01 parent is
                // parentid, ordered by inpfrq.
                sqlUserInfo = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1 as Dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level]  from partymana a inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod  left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod  ) as OrgCod where ParentCod = '" + SqlEscape(parentid) + "' and Dmcod not in (select dmcod from partymana where canmana = 0)  order by  inpfrq";

                return DataSource.ExecuteQuery(sqlUserInfo);

            }
        }
        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="dmcod"></param>
        /// <param name="inpfrq"></param>
        /// <returns></returns>
        public static string updateinpfrq(string dmcod, string inpfrq)
        {
            // Only builds the UPDATE text. The caller has to run it, for example by joining
            // several of these into a batch. For dmcod X and inpfrq 3 the result sets inpfrq '3'
            // on row X.
            return "update  partymana set inpfrq='" + SqlEscape(inpfrq) + "' where dmcod='" + SqlEscape(dmcod) + "'";
        }
        #endregion


        /// <summary>
        /// 取得某个党委的职务信息
        /// </summary>
        /// <param name="strOrganID"></param>
        /// <param name="strD0301"></param>
        /// <returns></returns>
        public static DataTable GetD03_PositionByOrganID(string strOrganID, string strD0301)
        {
            string strSQL;
            string tmpstrWhere = "";
            // An empty or null organisation id returns null and runs no query.
            if (strOrganID == "" || strOrganID == null)
            {
                return null;
            }
            else
            {
                tmpstrWhere = " where D00 = '" + SqlEscape(strOrganID) + "'";
                if ((strD0301 ?? "") == "")
                {
                    // With no D0301 given, only positions whose D0371 is set and not earlier than
                    // the database's current time are returned.
                    tmpstrWhere += " and Not D0371 Is Null and D0371 >= GETDATE()";
                }
                else
                {
                    // With a D0301 given, the expiry test is dropped and only that level is
                    // returned.
                    tmpstrWhere += " and D0301 = '" + SqlEscape(strD0301) + "'";
                }
                strSQL = "select D00,D0301,D0304,BJXD0305,D0361,D0357,BJXD0308, BJXD0309,BJXD0310,BJXD0314 from D03";
                strSQL = strSQL + " " + tmpstrWhere;

                return DataSource.ExecuteQuery(strSQL);
            }
        }


        /// <summary>
        /// 取得机构最新的职务级次(作为综合查询用的条件)
        /// </summary>
        /// <param name="strOrganID"></param>
        /// <returns></returns>
        public string GetD0301ByID(string strOrganID)
        {
            string strSQL = "";
            string strD0301 = "";
            DataTable objDataTable = null;
            DataRow objDataRow = null;
            if ((strOrganID ?? "") != "")
            {
                // Uses the same D0371 test as GetD03_PositionByOrganID. IsNull turns a null level
                // into "".
                strSQL = "select IsNull(D0301,'') as D0301 from d03 where D00 = '" + SqlEscape(strOrganID) + "' and Not D0371 Is Null and D0371 >= GETDATE()";
                objDataTable = DataSource.ExecuteQuery(strSQL);
                // The query has no ORDER BY, so when several current rows exist, the database
                // decides which one comes first. Only that first row's D0301 is returned.
                if (objDataTable != null && objDataTable.Rows.Count > 0)
                {
                    objDataRow = objDataTable.Rows[0];
                    strD0301 = objDataRow["D0301"].ToString();
                }
            }
            return strD0301;

        }
        /// <summary>
        /// 增加组织机构信息时，同名验证
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <param name="organname">机构名称</param>
        /// <param name="organnamejian">机构简称</param>
        /// <param name="upId">上级机构ID</param>
        /// <returns></returns>
        public static string isExistByName(string nodeid, string organname, string organnamejian, string upId)
        {
            // The full name must be unique among manageable organisations of the node, checked
            // across all parents. A hit returns the marker string "organnameEcho" before the
            // abbreviation is looked at.
            string sql = "select dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00  inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + SqlEscape(nodeid) + "' where Dmcpt ='" + SqlEscape(organname) + "' and a.canmana=1";
            DataTable datatable = DataSource.ExecuteQuery(sql);
            if (datatable.Rows.Count > 0)
            {
                return "organnameEcho";
            }
            else
            {

                // With no parent id, the abbreviation is checked across the whole node. With a
                // parent id, it is checked only among organisations that have a hierarchy row
                // under that parent.
                if ((upId ?? "") == "")
                {
                    sql = "select a.dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00  inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + SqlEscape(nodeid) + "' inner join partymana_hiber ph on a.dmcod=ph.dmcod  where dmabr1 ='" + SqlEscape(organnamejian) + "' and a.canmana=1 ";

                }
                else
                {
                    sql = "select a.dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00  inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + SqlEscape(nodeid) + "' inner join partymana_hiber ph on a.dmcod=ph.dmcod  where dmabr1 ='" + SqlEscape(organnamejian) + "' and a.canmana=1 and ph.dmparentcod='" + SqlEscape(upId) + "'";
                }

                datatable = DataSource.ExecuteQuery(sql);
                // Returns "organnameEcho", "organnamejianEcho" or the literal text "False", never
                // a bool. Callers compare strings. For example, a unique name with a duplicate
                // abbreviation under the same parent gives "organnamejianEcho".
                if (datatable.Rows.Count > 0)
                {
                    return "organnamejianEcho";
                }
                else
                {
                    return "False";
                }
            }

        }

        /// <summary>
        /// 编辑组织机构信息，添加时的同名验证（已经除此条记录之外的所有）
        /// </summary>
        /// <param name="nodeid">节点编码</param>
        /// <param name="organname">机构名称</param>
        /// <param name="organnamejian">机构简称</param>
        /// <param name="organid">机构ID</param>
        /// <param name="upId">上级机构ID除此之外</param>
        /// <returns></returns>
        public static string isExistByNameExceptself(string nodeid, string organname, string organnamejian, string organid, string upId)
        {
            // Same checks and return strings as isExistByName, but every query excludes the
            // organisation being edited, so keeping its own name or abbreviation is not reported
            // as a clash.
            string sql = "select dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00  inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + SqlEscape(nodeid) + "' where Dmcpt ='" + SqlEscape(organname) + "' and a.canmana=1 and a.dmcod <>'" + SqlEscape(organid) + "'";
            DataTable datatable = DataSource.ExecuteQuery(sql);
            if (datatable.Rows.Count > 0)
            {
                return "organnameEcho";
            }
            else
            {

                if ((upId ?? "") == "")
                {
                    sql = "select a.dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00  inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + SqlEscape(nodeid) + "' inner join partymana_hiber ph on a.dmcod=ph.dmcod  where Dmabr1 ='" + SqlEscape(organnamejian) + "' and a.canmana=1  and a.dmcod <>'" + SqlEscape(organid) + "'";

                }
                else
                {
                    sql = "select a.dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00  inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + SqlEscape(nodeid) + "' inner join partymana_hiber ph on a.dmcod=ph.dmcod  where Dmabr1 ='" + SqlEscape(organnamejian) + "' and a.canmana=1  and a.dmcod <>'" + SqlEscape(organid) + "' and ph.dmparentcod='" + SqlEscape(upId) + "'";
                }

                datatable = DataSource.ExecuteQuery(sql);
                if (datatable.Rows.Count > 0)
                {
                    return "organnamejianEcho";
                }
                else
                {
                    return "False";
                }
            }

        }

        /// <summary>
        /// 判断当前组织机构下是否有子节点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="strDmcod"></param>
        /// <returns></returns>
        public static bool isExistChildOrganByOrganID(string nodeid, string strDmcod)
        {
            // Both arguments must be non-empty, since GetChildOrgan returns null for an empty one
            // and Rows would then throw.
            DataTable objDataTable = GetChildOrgan(nodeid, strDmcod);
            if (objDataTable.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断当前组织机构下是否有人员(不包括子机构)
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="strOrganid"></param>
        /// <returns></returns>
        public static bool isExistPersonByDirectOrganID(string nodeid, string strOrganid)
        {
            // FlagOfOrgan runs its Flag-refresh UPDATE first. People are looked up only for
            // organisations with Flag 1 in this node, and all others give false.
            bool flag = FlagOfOrgan(nodeid, strOrganid);
            if (flag)
            {
                DataTable objDataTable = GetPersonByNodeIDAndOrganID(nodeid, strOrganid);
                if (objDataTable.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 取得当前组织机构下的人员(不包括子机构)
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="strOrganid"></param>
        /// <returns></returns>
        public static DataTable GetPersonByNodeIDAndOrganID(string nodeid, string strOrganid)
        {
            DataTable objDataTable;
            // People whose BJXA0112 is this organisation, linked either to nodeid or to a node
            // that dbo.IsParentChildNode reports as related to it. DISTINCT removes the duplicates
            // caused by a person having several node links. People in child organisations are not
            // included.
            string strSqlSelect = "select distinct a01.a00,a0101 as [姓名],gb22611.dmcpt as [性别],gb3304.dmcpt as [民族],CONVERT(varchar(10) , A0107, 20) as [出生日期],gb4762.dmcpt as [政治面貌],A01_Function.BJJA08_BJJA0801_Closed  as [学历],A01_Function.BJJA08_BJJA0830_Closed as [学位],A01_Function_Dygl.A01_BJXA0112 as [党组织名称]from a01 left join a01_node_r on a01.a00 = a01_node_r.a00 left join A01_Function on a01.A00 = A01_Function.A00 left join A01_Function_Dygl on a01.A00 = A01_Function_Dygl.A00 left join gb22611 on a01.a0104=gb22611.dmcod left join gb3304 on a01.a0117=gb3304.dmcod left join gb4762 on a01.a0141=gb4762.dmcod where a01.BJXA0112 ='" + SqlEscape(strOrganid) + "' and (a01_node_r.nodeid ='" + SqlEscape(nodeid) + "' or dbo.IsParentChildNode('" + SqlEscape(nodeid) + "',a01_node_r.nodeid) = 1)";
            objDataTable = DataSource.ExecuteQuery(strSqlSelect);
            return objDataTable;
        }


        /// <summary>
        /// 组织机构名称变更增加变更记录
        /// </summary>
        /// <param name="oldname_value">当前编辑的组织机构</param>
        /// <param name="D0101">新的名称</param>
        /// <param name="D0104">新的简称</param>
        /// <param name="D0144">变更日期</param>
        /// <param name="D0147">变更文号</param>
        /// <param name="D0151">变更原因</param>
        /// <returns></returns>
        public static bool OrganChangeName(string oldname_value, string D0101, string D0104, string D0144, string D0147, string D0151, string newpinyin)
        {
            bool isok = false;
            string strSql = "";
            string strSqlALL = string.Empty;
            string D0144Date = ""; //变更日期
            // The current name is read before the update, for the change history. ToString is
            // called straight on the scalar result.
            string oldnameold = DataSource.ExecuteScalar("select d0101 from d01 where d00 = '" + SqlEscape(oldname_value) + "'").ToString();

            if (D0144 == "")
            {
                // With no change date given, the first ten characters of DateTime.Now in the
                // current culture's format are used for the history text. D0144 itself is still
                // written as the empty string passed in.
                D0144Date = DateTime.Now.ToString().Substring(0, 10);
            }
            else
            {
                D0144Date = D0144;
            }

            // The history line shows the date and the quoted old and new names. It is appended to
            // the existing BJXD0197 text, not written over it.
            string chgDesc = D0144Date + "由 \"" + oldnameold + "\" 更名为 \"" + D0101 + "\""; //日志变更记录
            string strChgBg = DataSource.ExecuteScalar("select bjxd0197 from d01 where d00 = '" + SqlEscape(oldname_value) + "'").ToString();//日志变更记录

            if (strChgBg == "")
            {
                strSql = " update d01 set D0101='" + SqlEscape(D0101) + "',D0104='" + SqlEscape(D0104) + "',D0144='" + SqlEscape(D0144) + "',D0147='" + SqlEscape(D0147) + "',D0151='" + SqlEscape(D0151) + "', BJXD0106 ='" + SqlEscape(newpinyin) + "',BJXD0197 ='" + SqlEscape(chgDesc) + "' where d00='" + SqlEscape(oldname_value) + "'";
            }
            else
            {
                // When history already exists, the new line is added after a semicolon and
                // char(13), a carriage return in SQL Server. An empty history is replaced by the
                // single new line.
                strSql = " update d01 set D0101='" + SqlEscape(D0101) + "',D0104='" + SqlEscape(D0104) + "',D0144='" + SqlEscape(D0144) + "',D0147='" + SqlEscape(D0147) + "',D0151='" + SqlEscape(D0151) + "', BJXD0106 ='" + SqlEscape(newpinyin) + "',BJXD0197 ='" + SqlEscape(strChgBg) + ";'+char(13)+'" + SqlEscape(chgDesc) + "' where d00='" + SqlEscape(oldname_value) + "'";
            }
            ArrayList arrSql = new ArrayList();
            arrSql.Add(strSql);

            strSql = " update partymana set dmcpt='" + SqlEscape(D0101) + "',dmabr1='" + SqlEscape(D0104) + "',dmabr2='" + SqlEscape(D0104) + "',dmhnd='" + SqlEscape(newpinyin) + "' where dmcod='" + SqlEscape(oldname_value) + "'";
            arrSql.Add(strSql);

            strSql = "exec Dyxxgl_Org_ChangeName @D00='" + SqlEscape(oldname_value) + "'";
            arrSql.Add(strSql);

            try
            {
                for (int i = 0; i < arrSql.Count; i++)
                {
                    // Joins the three statements, with each one followed by a newline, a semicolon
                    // and a newline. They run in a single ExecuteNonQuery call, so the d01 update,
                    // the PartyMana update and the rename procedure go to the database in one
                    // batch.
                    strSqlALL = strSqlALL + arrSql[i] + "\n" + ";" + "\n";
                }
                if ((strSqlALL ?? "") != "")
                {
                    // Three statements are always added above, so the batch is never empty and
                    // isok becomes true whenever execution succeeds.
                    DataSource.ExecuteNonQuery(strSqlALL);
                    isok = true;
                }
            }
            catch (Exception ex)
            {
                isok = false;
                // A failure is not turned into a false return. It is rethrown as an
                // ApplicationException whose message contains the original exception's text.
                throw new ApplicationException("" + ex);
            }
            return isok; 
        }

        /// <summary>
        /// 改变组织类别。包括:改建党委、改建支部、党委改建为党支部、支部改建为党委、临时党支部的处理
        /// 参数：机构ID原来的类别，D0121变更后的类别 ，其他机构属性
        /// </summary>
        /// <param name="oldID"></param>
        /// <param name="D0121_value"></param>
        /// <param name="D0101"></param>
        /// <param name="D0104"></param>
        /// <param name="D0144"></param>
        /// <param name="D0147"></param>
        /// <param name="D0151"></param>
        /// <returns></returns>
        public static bool changeType(string oldID, string D0121_value, string D0101, string D0104, string D0144, string D0147, string D0151)
        {
            string TempID = "";
            // A separate connection from DataSource is used, so the type change can run in its own
            // transaction. The finally block closes it on every path.
            SqlConnection myConnection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction myTransaction = null;
            myConnection.Open();

            try
            {
                // The send package is tagged with the session's NODE_ID, so this method also needs
                // a live HTTP session. The AppVariable settings below are static and shared by
                // every caller.
                SendParaObj s = new SendParaObj(HttpContext.Current.Session["NODE_ID"].ToString(), "", 2000);
                AppVariable.conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";
                NodeRule merge = new NodeRule(oldID, "D01", EnumCommon.HandleTypes.cz);//这个主要是检查，不是用它去发送的
                merge.CheckRuleVersion = true;
                // The rule check decides whether the d01 and PartyMana changes and the synd01 call
                // are queued on s. The same check result is read again before AddProcedure.
                bool check = merge.checkRule();
                if (check)
                {
                    s.Addtable(new tableSendObj(oldID, "D01", EnumCommon.HandleTypes.cz));
                    s.Addtable(new tableSendObj(oldID, "partymana", EnumCommon.HandleTypes.cz));

                }

                string isZubie = "";
                string strTmp = "";
                // These lookups go through DataSource, outside the transaction, and run before any
                // change. The old code, the old and new category names and the current history are
                // therefore read from committed data.
                string D0121Old = DataSource.ExecuteScalar("select D0121 from d01 where d00='" + SqlEscape(oldID) + "'").ToString();
                string D0121OldType = DataSource.ExecuteScalar("select dmcpt from d01 left join zb62 on d01.d0121 = zb62.dmcod where d01.d00 = '" + SqlEscape(oldID) + "'").ToString();    //得到原类型的名称
                string D0121NewType = DataSource.ExecuteScalar("select dmcpt from zb62 where dmcod  = '" + SqlEscape(D0121_value) + "'").ToString();                  //得到新类型的名称
                string strSql9 = DataSource.ExecuteScalar("select bjxd0197 from d01 where d00 = '" + SqlEscape(oldID) + "'").ToString();
                if (D0144 == "")
                {
                    strTmp = System.DateTime.Now.ToString().Substring(0, 10);
                }
                else
                {
                    strTmp = D0144;
                }

                string chgDesc = strTmp + " 由 \"" + D0121OldType + "\" 改建为 \"" + D0121NewType + "\"";

                // The transaction starts only after all reads are done. Every write from here to
                // Commit goes through myConnection and myTransaction, so a failure rolls all of
                // them back together.
                myTransaction = myConnection.BeginTransaction();


                if (strSql9 == "")
                {
                    isZubie = " update d01 set d0121='" + SqlEscape(D0121_value) + "',d0101='" + SqlEscape(D0101) + "',D0104='" + SqlEscape(D0104) + "',D0144='" + SqlEscape(D0144) + "',D0147='" + SqlEscape(D0147) + "',D0151='" + SqlEscape(D0151) + "',BJXD0197='" + SqlEscape(chgDesc) + "' where d00='" + SqlEscape(oldID) + "'";
                    SqlCommand myCommand9 = new SqlCommand(isZubie, myConnection, myTransaction);
                    myCommand9.ExecuteNonQuery();
                }
                else
                {
                    isZubie = " update d01 set d0121='" + SqlEscape(D0121_value) + "',d0101='" + SqlEscape(D0101) + "',D0104='" + SqlEscape(D0104) + "',D0144='" + SqlEscape(D0144) + "',D0147='" + SqlEscape(D0147) + "',D0151='" + SqlEscape(D0151) + "',BJXD0197='" + SqlEscape(strSql9) + ";'+char(13)+'" + SqlEscape(chgDesc) + "' where d00='" + SqlEscape(oldID) + "'";
                    SqlCommand myCommand9 = new SqlCommand(isZubie, myConnection, myTransaction);
                    myCommand9.ExecuteNonQuery();
                }



                // PartyMana.flag becomes 1 only when the new code is 631 or 632, and 0 otherwise.
                // It is spliced in unescaped, which is possible because it can only be one of
                // these two literals.
                string flag = "0";
                if (D0121_value == "631" || D0121_value == "632")
                {
                    flag = "1";
                }
                isZubie = " update partymana set  dmcpt='" + SqlEscape(D0101) + "',dmabr1='" + SqlEscape(D0104) + "',dmabr2='" + SqlEscape(D0104) + "', flag =" + flag + "  where dmcod='" + SqlEscape(oldID) + "'";
                SqlCommand myCommand8 = new SqlCommand(isZubie, myConnection, myTransaction);
                myCommand8.ExecuteNonQuery();
                // A move from the 631/632 group into the 611/621 group creates a substitute
                // organisation through FromZhiBuTODangWeiCZ inside the same transaction. Its id is
                // kept in TempID for sending after commit.
                if ((D0121_value == "611" || D0121_value == "621") && (D0121Old == "631" || D0121Old == "632"))//修改类型： 党支部到党委，组织机构到临时党支部
                {
                    //党委不能单独产生在专支部管理员的节点里，这时候需要产生临时党支部
                    TempID = new Organ().FromZhiBuTODangWeiCZ(oldID, myConnection, myTransaction);//队列自己发
                }

                else if ((D0121Old == "611" || D0121Old == "621") && (D0121_value == "631" || D0121_value == "632"))
                {
                    // The opposite move, from 611/621 into 631/632, folds the organisation's
                    // children and their people into it inside the transaction.
                    new Organ().FromDangWeiToZhiBu(oldID, myConnection, myTransaction, ref s);
                }
                if (check)
                {
                    s.AddProcedure("  synd01 @d00='" + SqlEscape(oldID) + "'");
                }
                // synd01 and then Dyxxgl_Org_ChangeName run for the changed organisation inside
                // the transaction, after the type-specific steps.
                SqlCommand myCommand7 = new SqlCommand("  synd01 @d00='" + SqlEscape(oldID) + "'", myConnection, myTransaction);
                myCommand7.ExecuteNonQuery();
                SqlCommand myCommand6 = new SqlCommand("  dbo.Dyxxgl_Org_ChangeName @D00 ='" + SqlEscape(oldID) + "'", myConnection, myTransaction);
                myCommand6.ExecuteNonQuery();
                // FromZhiBuTODangWeiCZ leaves a rename statement for the new organisation in the
                // static TempZBSql. Here it replaces the command before it runs, and the field is
                // cleared so a later call cannot pick it up again.
                if (TempZBSql != "")
                {
                    myCommand6 = new SqlCommand(TempZBSql, myConnection, myTransaction);
                    TempZBSql = "";
                }
                myCommand6.ExecuteNonQuery();

                // After Commit the transaction's Connection is null. An exception thrown while
                // sending below therefore skips the rollback in the catch block, and the method
                // still returns false.
                myTransaction.Commit();
                if ((D0121_value == "611" || D0121_value == "621") && (D0121Old == "631" || D0121Old == "632"))//修改类型：党支部到党委
                {
                    //产生临时党支部，叫队列直接下发
                    string dmvalue = ObbevikCommon.getKeys("a00", "a01", TempID, "bjxa0112", 1);
                    string hibervalue = ObbevikCommon.GetHiberPara(TempID, "partymana_HIBER");//分层设置

                    // types, names and the handle-type array are parallel. The seven entries pair
                    // d01 and PartyMana changes for oldID with additions for the new
                    // organisation's PartyMana, D01, node link and hierarchy rows, plus a change
                    // for the a01 keys.
                    string[] types = new string[] { oldID, oldID, TempID, TempID, TempID, hibervalue, dmvalue };
                    string names = "d01,partymana,partymana,D01,D01_Node_R,partymana_hiber,a01";
                    // One slot per comma-separated key, plus a final slot for synd01. For example,
                    // dmvalue "k1,k2" gives three slots. An empty dmvalue still splits into one
                    // empty element, so two slots are made.
                    string[] objects = new string[dmvalue.Split(',').Length + 1];
                    for (int i = 0; i < dmvalue.Split(',').Length; i++)
                    {
                        objects[i] = " SYNA01_Function_Dygl '" + dmvalue.Split(',')[i] + "','A01' ";
                    }
                    objects[objects.Length - 1] = "synd01 @d00='" + SqlEscape(oldID) + "'";

                    ObbevikCommon.DoObbevik(types, names, objects, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.cz, EnumCommon.HandleTypes.cz, EnumCommon.HandleTypes.add, EnumCommon.HandleTypes.add, EnumCommon.HandleTypes.add, EnumCommon.HandleTypes.add, EnumCommon.HandleTypes.cz }, true);

                }

                else if ((D0121Old == "611" || D0121Old == "621")  && (D0121_value == "631" || D0121_value == "632"))//修改类型：党委到党支部
                {
                    #region 发送消息
                    // The package filled before and during the transaction is sent as one bag.
                    // AppVariable is then rebuilt and the rule checked again before a relation
                    // send is set up.
                    s.FilerFlag = false;
                    s.SendSingleBag();
                    AppVariable.conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                    AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                    AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";
                    NodeRule dd = new NodeRule(oldID, "D01", EnumCommon.HandleTypes.cz);//这个主要是检查，不是用它去发送的
                    dd.CheckRuleVersion = true;
                    bool check2 = dd.checkRule();
                    if (check2)
                    {
                        FunctionTableRelationSend relsend = new FunctionTableRelationSend(new string[] { oldID }, "D01", new string[] { HttpContext.Current.Session["NODE_ID"].ToString() },
                            new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.cz }, 2000, HttpContext.Current.Session["NODE_ID"].ToString(), "", "", "InputOrganChangeTypeOperation",
                                new Message("2", HttpContext.Current.Session["NODE_ID"].ToString(), "", "", "", "1", ref AppVariable.conn, "2000"));

                    }
                    #endregion

                }
                else//都属于党委、工会等机构  或 党支部、临时党支部
                {


                    // Every other change, including one within the same group, sends just the d01
                    // and PartyMana changes and synd01 for this organisation.
                    string[] types = new string[] { oldID, oldID };
                    string names = "d01,partymana";
                    string[] objects = new string[]{ "synd01 @d00='" + SqlEscape(oldID) + "'" };

                    dypubDoObbevik(types, names, objects);

                }
                return true;

            }
            catch
            {
                // Any exception, whether from the reads, the writes or the sending, ends in false
                // rather than being thrown.
                if (myTransaction != null && myTransaction.Connection != null) myTransaction.Rollback();
                return false;
            }
            finally
            {
                myConnection.Close();
            }
        }
        /// <summary>
        /// 同步机构及其管理信息
        /// </summary>
        private static void dypubDoObbevik(string[] types, string names, string[] objects)
        {
            // The handle-type array is fixed at two change entries, so callers must pass exactly
            // two types and names, as changeType does.
            ObbevikCommon.DoObbevik(types, names, objects, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.cz, EnumCommon.HandleTypes.cz }, true);
        }
        /// <summary>
        /// 机构类别修改方法 
        /// </summary>
        public void FromZhiBuTODangWei(string DmID, SqlConnection objConnection, SqlTransaction objTransaction)
        { 
            // Creates a substitute organisation under DmID in one command on the given
            // transaction, and moves DmID's people to it. The new PartyMana row gets CanMana '0',
            // and only a single level-1 hierarchy row to DmID is written.
            Guid TempGuid=Guid.NewGuid();
            string strSql = string.Empty;
            strSql = "insert into PartyMana(Dmcod,dmgrp,dmcpt,dmabr1,dmabr2,inpabr,dmhnd," +
                        "  inpfrq,yesprv,Attribute,IsCanUse,CanMana,flag," +
                        "  dmlevcod)  values('" + TempGuid + "','PartyMana', '临时党支部','临时党支部','临时党支部','临时党支部','','',"+
                        "  '1','7','1','1','0',null)";
            strSql = strSql + " \n;\n  insert into PartyMana_hiber values ('" + TempGuid +
                            "','" + SqlEscape(DmID) + "',1) ";
            strSql = strSql + " \n;\n  insert into D01(D00,D0101,D0104,D0121,D0122,D0127)  values('"+ TempGuid +"','临时党支部','临时党支部',"+
                              "  '631','','" + SqlEscape(DmID) + "') ";
            strSql = strSql + " \n;\n  Insert into D01_Node_R(D00,NodeID)  Values('" + TempGuid +
                              "','" + HttpContext.Current.Session["NODE_ID"].ToString() + "') ";
            strSql = strSql + " \n;\n update a01 set bjxa0112 ='" + TempGuid + "'"+
                               "  where  bjxa0112 ='" + SqlEscape(DmID) + "'  ";
            SqlCommand myCommand = new SqlCommand(strSql, objConnection, objTransaction);
            myCommand.ExecuteNonQuery();
           
        }
        /// <summary>
        /// 返回临时党支部的ID号
        /// </summary>
        public string FromZhiBuTODangWeiCZ(string DmID, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            Guid TempGuid = Guid.NewGuid();
            string strSql = string.Empty;

            // The transaction-aware variant. Unlike FromZhiBuTODangWei, the new PartyMana row gets
            // CanMana '1', and the hierarchy is copied so the new organisation also sits under
            // every ancestor of DmID.
            strSql = "insert into PartyMana(Dmcod,dmgrp,dmcpt,dmabr1,dmabr2,inpabr,dmhnd," +
                        "  inpfrq,yesprv,Attribute,IsCanUse,CanMana,flag," +
                        "  dmlevcod)  values('" + TempGuid + "','PartyMana', '临时党支部','临时党支部','临时党支部','临时党支部','','',"+
                        " '1','7','1','1','1',null)";

            SqlCommand myCommand = new SqlCommand(strSql, objConnection, objTransaction);
            // The hierarchy is read through DataSource, not through the transaction passed in. It
            // therefore reflects data committed before changeType started.
            DataTable dt = DataSource.ExecuteQuery("select dmparentcod,dmparentlev from partymana_hiber where dmcod='" + SqlEscape(DmID) + "'");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each ancestor row of DmID is copied one level deeper. For example, rows (P,1)
                // and (G,2) become (P,2) and (G,3) for the new id. The single exception is when
                // DmID's only row is the placeholder parent at level 0: that copy gets level 2.
                if (dt.Rows[i].ItemArray[0].ToString() == "00000000-0000-0000-0000-000000000000" && dt.Rows[i].ItemArray[1].ToString() == "0" && dt.Rows.Count==1)
                {
                    strSql = strSql + "\n;\n insert into PartyMana_hiber values ('" + TempGuid +
                           "','" + dt.Rows[i].ItemArray[0].ToString() + "'," + (int.Parse(dt.Rows[i].ItemArray[1].ToString()) + 2) + ") ";
                }
                else
                    strSql = strSql + "\n;\n insert into PartyMana_hiber values ('" + TempGuid +
                           "','" + dt.Rows[i].ItemArray[0].ToString() + "'," + (int.Parse(dt.Rows[i].ItemArray[1].ToString())+1) + ") ";
                
            }
            // The direct link to DmID is written at level 1, making DmID the new organisation's
            // immediate parent.
            strSql = strSql + " \n;\n  insert into PartyMana_hiber values ('" + TempGuid +
                             "','" + SqlEscape(DmID) + "',1) ";

            // Stores the rename call for the new organisation. changeType runs it just before
            // Commit and then clears the field. Because the field is static, concurrent requests
            // share it.
            TempZBSql = "   dyxxgl_org_changename '" + TempGuid + "'";
            strSql = strSql + " \n;\n  insert into D01(D00,D0101,D0104,D0121,D0122,D0127)  values('" + TempGuid + "','临时党支部','临时党支部'," +
                            " '631','','" + SqlEscape(DmID) + "') ";
            // The new organisation is linked to the session's node, not to DmID's node.
            strSql = strSql + " \n;\n  Insert into D01_Node_R(D00,NodeID)  Values('" + TempGuid +
             "','" + HttpContext.Current.Session["NODE_ID"].ToString() + "') ";
            // Every person whose BJXA0112 was DmID is moved to the new organisation, all within
            // the same batch.
            strSql = strSql + " \n;\n update a01 set bjxa0112 ='" + TempGuid + "'" +
                               "  where  bjxa0112 ='" + SqlEscape(DmID) + "'  ";
            myCommand = new SqlCommand(strSql, objConnection, objTransaction);
            myCommand.ExecuteNonQuery();
            // Returned so changeType can find the new organisation's people and hierarchy after
            // commit.
            return TempGuid.ToString();
           }
        /// <summary>
        /// Shared, static call counter used by CheckUpOrganNode. Its value persists across calls
        /// and requests.
        /// </summary>
        static public int i = 0;
        /// <summary>
        /// 机构修改方法ok
        /// </summary>
        public void FromDangWeiToZhiBu(string DmID, SqlConnection objConnection, SqlTransaction objTransaction, ref SendParaObj spo)
        {
            string strSql = string.Empty;
            SqlCommand myCommanddelete = null;
            string hsql = "select * from partymana_hiber where dmparentcod = '" + SqlEscape(DmID) + "'";
            DataTable hdt = DataSource.ExecuteQuery(hsql);
            // If DmID appears as a parent in PartyMana_hiber at any level, the node links of the
            // people in those descendants are moved to the session node. Otherwise the node links
            // of DmID's own people are moved.
            if (hdt.Rows.Count > 0)
            {
                string s00 = " update a01_node_r  set nodeid ='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'"+
                           "   where  a00 in (select a00 from a01 where bjxa0112  in (select dmcod from partymana_hiber where dmparentcod = '" + SqlEscape(DmID) + "'))";
                strSql = strSql + s00 + " \n;\n ";
            }
            else
            {
                string s50 = " update a01_node_r  set nodeid ='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'"+
                           "   where  a00 in (select a00 from a01  where bjxa0112='" + SqlEscape(DmID) + "' )";
                strSql = strSql + s50 + " \n;\n ";
            }
            //没有子的，就归属当前节点
            string s1 = " update a01 set bjxa0112 ='" + SqlEscape(DmID) + "'"+
                         "    where  bjxa0112 in (select dmcod from partymana_hiber  where dmparentcod='" + SqlEscape(DmID) + "' )";
            // After the node links change, people of every descendant are reassigned to DmID
            // itself. Both updates run as one command on the transaction.
            strSql = strSql + s1 + " \n;\n ";
            myCommanddelete = new SqlCommand(strSql, objConnection, objTransaction);
            myCommanddelete.ExecuteNonQuery();




            // Each descendant code is read through the transaction and passed to organDelete. The
            // reader is closed before the hierarchy rows naming DmID as parent are deleted.
            s1 = " select dmcod from partymana_hiber where dmparentcod='" + SqlEscape(DmID) + "' ";
            myCommanddelete = new SqlCommand(s1, objConnection, objTransaction);
            SqlDataReader dr1 = myCommanddelete.ExecuteReader();
            while (dr1.Read())
            {

                this.organDelete(dr1[0].ToString(),  objConnection, objTransaction);
            }
            dr1.Close();
            // Removing these rows leaves DmID with no entries as a parent in PartyMana_hiber.
            s1 = "  delete from  partymana_hiber where dmparentcod='" + SqlEscape(DmID) + "'";
            myCommanddelete = new SqlCommand(s1, objConnection, objTransaction);
            myCommanddelete.ExecuteNonQuery();
        }

        public void organDelete(string id, SqlConnection objConnection, SqlTransaction objTransaction)
        {

            string strSql = string.Empty;
            try
            {
                // The procedure call and the D01 and PartyMana deletes for one id are joined into
                // a single batch run through DataSource. The connection and transaction arguments
                // are not used in the body.
                string s0 = "    Dyxxgl_DeleteOrg '" + SqlEscape(id) + "'";
                ArrayList str = new ArrayList();
                str.Add(s0);
                s0 = " delete from D01 where D00 = '" + SqlEscape(id) + "'";
                str.Add(s0);
                s0 = " delete from PartyMana where DmCod= '" + SqlEscape(id) + "'";
                str.Add(s0);
                s0 = " delete from PartyMana where DmCod= '" + SqlEscape(id) + "'";
                str.Add(s0);
                for (int i = 0; i < str.Count; i++)
                {
                    strSql = strSql + str[i] + " \n;\n ";
                }
                DataSource.ExecuteNonQuery(strSql);  
            }
            catch (Exception ex)
            {
                // Only the message survives in the rethrown ApplicationException; the inner
                // exception is not attached.
                throw new ApplicationException(ex.Message);
            } 
        }

        /*在其他功能删除一个机构的方法*/
        public static bool organDelete(string id )
        {
            string strSql = string.Empty;
            string s0 = " Dyxxgl_DeleteOrg '" + SqlEscape(id) + "'";
            ArrayList str = new ArrayList();
            str.Add(s0);
            s0 = " delete from D01 where D00 = '" + SqlEscape(id) + "'";
            str.Add(s0);
            s0 = " delete from PartyMana where DmCod= '" + SqlEscape(id) + "'";
            str.Add(s0);
            s0 = " delete from PartyMana where DmCod= '" + SqlEscape(id) + "'";
            str.Add(s0);
            // Besides what the instance overload removes, this also deletes the hierarchy rows
            // where the id is a parent. It returns true or throws.
            s0 = "  delete from  partymana_hiber where dmparentcod ='" + SqlEscape(id) + "'";
            str.Add(s0);
            try
            {
                for (int i = 0; i < str.Count; i++)
                {
                    strSql = strSql + str[i] + " \n;\n ";
                }
                DataSource.ExecuteNonQuery(strSql);
                return true;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 机构撤销方法
        /// </summary>
        /// <param name="id">撤销的机构id</param>
        /// <param name="parentid">撤销到哪个机构类别下的id</param>
        /// <param name="removereason">撤销原因</param>
        /// <param name="date">撤销日期</param>
        /// <param name="wenhao">撤销文号</param>
        /// <returns></returns>
        /*撤销机构的操作*/
        public static bool organChangeField(string id, string parentid, string removereason, string date, string wenhao)
        {
            // Revocation keeps the organisation's rows. CanMana 0 hides it from every query here
            // that filters on canmana.
            string strSql = "update PartyMana set CanMana = 0 where dmcod = '" + SqlEscape(id) + "';\n ";
            // Removes its report-unit relations, but only for Uid values found in a period row
            // that matches a node state row on both NodeId and Pid.
            strSql = strSql + "   DELETE  FROM dbo.Stat_RptUnitRel WHERE   RelB00 = '" + SqlEscape(id) + "'  AND Uid IN ( " +
                " SELECT  Uid  FROM    dbo.Stat_RptUnits_Periods_R  INNER JOIN ( SELECT *   FROM   dbo.Stat_RptNodeState ) a" +
                " ON a.NodeId = dbo.Stat_RptUnits_Periods_R.NodeId        AND a.Pid = dbo.Stat_RptUnits_Periods_R.Pid ); ";
            // Records the target organisation, date, document number and reason on the D01 row.
            // The D01_B01_R links are then dropped, and all four statements run as one batch.
            strSql = strSql + " update d01 set d0134='" + SqlEscape(parentid) + "',d0154='" + SqlEscape(date) + "',d0157='" + SqlEscape(wenhao) + "',d0161='" + SqlEscape(removereason) + "' where d00 = '" + SqlEscape(id) + "';\n ";
            strSql = strSql + " delete from D01_B01_R where d00 = '" + SqlEscape(id) + "';\n";
            try
            {
                DataSource.ExecuteNonQuery(strSql);
                return true;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// 以下几个类是有关组织机构撤销的操作类
        /// </summary>
        /// <param name="name">组织机构名称或简称</param>
        /// <returns></returns>
        public static DataTable GetOrganCount(string name)
        {
            // Lists top-level organisations whose D0121 is outside the listed codes. The parent
            // counts as present when it has any node link.
            string strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.YesPrv,a.Attribute,a.DmHnd,a.DmAbr1,"+ 
                "a.DmAbr2,a.IsCanUse,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,b.D0121 as D0121,"+
                "ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,"+
                "dbo.GetOrgLev(a.dmcod) as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild from " +
                "partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on "+
                "b.d00 = r.D00  and d0121 not in ('621','631','632','7','711','799')   inner join partymana_hiber c on a.dmcod = c.dmcod "+
                "and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d on c.dmparentcod = d.d00 "+
                "  left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod"+
                "   ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' and Dmcod not in (select dmcod from partymana where canmana = 0) ";

            if (name != null && name != "")
            {
                strSQL = strSQL + " and (dmcpt like '%" + SqlEscape(name) + "%' or dmabr1 like '%" + SqlEscape(name) + "%') ";
                // With a search term, the top-level condition is swapped for 1=1 by exact text
                // replacement. The search then covers every level and matches the term anywhere in
                // the caption or abbreviation. The replacement relies on the predicate text
                // matching character for character.
                strSQL = strSQL.Replace("ParentCod = '{00000000-0000-0000-0000-000000000000}'", "1=1");
            }
            return DataSource.ExecuteQuery(strSQL);
        }
        /// <summary>
        /// Same as GetOrganCount, including the search behaviour, but with no D0121 exclusion.
        /// </summary>
        public static DataTable GetOrganCountForOut(string name)
        {
            string strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.YesPrv,a.Attribute,a.DmHnd,a.DmAbr1,a.DmAbr2,a.IsCanUse,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00  inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d on c.dmparentcod = d.d00   left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod   ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' and Dmcod not in (select dmcod from partymana where canmana = 0) ";

            if (name != null && name != "")
            {
                strSQL = strSQL + " and (dmcpt like '%" + SqlEscape(name) + "%' or dmabr1 like '%" + SqlEscape(name) + "%') ";
                strSQL = strSQL.Replace("ParentCod = '{00000000-0000-0000-0000-000000000000}'", "1=1");
            }
            return DataSource.ExecuteQuery(strSQL);
        }

        /*判断当前选中的组织机构节点是否与当前登录人的节点一致。一致返回true,不一致返回false*/
        public static bool CheckUpOrganNode(string upOrganId, string nodeid)
        {
            // Every call, including the recursive ones, bumps the shared counter before any query
            // runs.
            i++;
            string strSql2 = "select nodeid from d01_node_r where d00='" + SqlEscape(upOrganId) + "'";
            DataTable dt2 = DataSource.ExecuteQuery(strSql2);
            if (dt2.Rows.Count > 0)
            {
                string loginnodeid = dt2.Rows[0].ItemArray[0].ToString();
                // Takes the first node linked to upOrganId and asks dbo.IsParentChildNode about it
                // and nodeid. Only a result that prints as "True" succeeds. An organisation with
                // no node link returns false.
                strSql2 = "select dbo.IsParentChildNode('" + SqlEscape(loginnodeid) + "','" + SqlEscape(nodeid) + "')";
                dt2 = DataSource.ExecuteQuery(strSql2);
                if (dt2.Rows[0].ItemArray[0].ToString() == "True")
                {
                    return true;
                }
                else //判断上级节点的上级节点
                {
                    // On a miss, the parent of nodeid is looked up in z_nodetree, to retry one
                    // level up.
                    strSql2 = "select parentid from z_nodetree where nodeid = '" + SqlEscape(nodeid) + "'";
                    dt2 = DataSource.ExecuteQuery(strSql2);
                    if(dt2.Rows.Count > 0)
                    {
                        // The retry happens only once the shared counter is above 2. For example,
                        // when it starts at 0, the first call raises it to 1 and returns false on
                        // a miss.
                        if(i > 2)
                        {
                            return CheckUpOrganNode(upOrganId, dt2.Rows[0].ItemArray[0].ToString());
                        }
                        else
                        { 
                            return false;
                        }                        
                    }
                    else
                    { 
                        return false; 
                    }
                }
            }
            else return false;
        }

        /*传入组织机构节点节点，若节点下还有子节点返回true,没有则返回false*/
        public static bool CheckHaveUnderNode(string checkNode)
        {
            // True when at least one z_nodetree row names checkNode as its parent.
            string strSql2 = "select parentid from z_nodetree where parentid='" + SqlEscape(checkNode) + "'";
            DataTable dt2 = DataSource.ExecuteQuery(strSql2);
            if (dt2.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal, for
            // example a'b becomes a''b. A null stays null, and string concatenation then inserts
            // nothing, which gives an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
