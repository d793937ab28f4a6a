/*
 * Reads and changes organisation records by building T-SQL text through string concatenation and
 * running it with DataSource. Every caller value that is placed inside a quoted literal goes
 * through EscapeSql first. The tree queries join PartyMana, D01, D01_Node_R for node membership
 * and partymana_hiber for the parent link, then filter on a derived ParentCod to walk one level at
 * a time. The GetAll* and GetPage wrappers copy DataTable rows into an ArrayList. changeType opens
 * one connection and transaction and passes both to FromZhiBuTODangWei, FromDangWeiToZhiBu and the
 * instance organDelete, so their statements commit or roll back together.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using SolraDex.BAP.Util;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Security.Cryptography;
using System.Web; 

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// The class declares no fields, so an instance carries no state, and changeType creates a
    /// throwaway new Organ() only to reach the instance helpers.
    /// </summary>
    public class Organ 
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted T-SQL literal; for
        /// example O'Neil becomes O''Neil. A null input returns null, and concatenating null in C#
        /// adds nothing, so a null argument becomes an empty literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns DmCpt from the first PartyMana row whose DmCod equals OrgID. The result is ""
        /// when OrgID is null or empty (no query runs), when ExecuteQuery returns null, or when no
        /// row matches.
        /// </summary>
        public static string GetOrgNameByID(string OrgID)
        {
            String strSQL = "";
            String strOrgName = "";
            System.Data.DataTable dt = null;
            DataRow dr = null;
            if ((OrgID ?? "") != "")
            {
                strSQL = "select DmCpt from PartyMana where DmCod = '" + EscapeSql(OrgID) + "'";
                dt = DataSource.ExecuteQuery(strSQL);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        dr = dt.Rows[0];
                        strOrgName = dr["DmCpt"].ToString();
                    }
                }
            }
            return strOrgName;

        }

       public   string  GetOrgTypeOfJB006(string D00)
        {

            // The query only calls the scalar database function dbo.GetOrgTypeOfJB006 with D00.
            // The (string) cast below needs ExecuteScalar to return a string or null; any other
            // object type makes the cast throw.
            string strSql = "select dbo.GetOrgTypeOfJB006( '" + EscapeSql(D00) + "')";

            string strJB006 = (string)DataSource.ExecuteScalar(strSql);

            return strJB006;
        }

        /// <summary>
        /// The result is true when D03 has no row with this D00 and D0301 pair, and false once one
        /// exists, so true means the combination is not yet present. A null table also gives true.
        /// Each IN list holds one quoted value and so works as an equality test. GROUP BY only
        /// folds duplicate rows together and does not change the result.
        /// </summary>
        public static bool GetOrgJieciByID(string o_id, string thisjc)
        {
            String strSQL = "";
            String strd00 = o_id;
            String strd0301 = thisjc;
           bool IsTrue = true;
            
            System.Data.DataTable dt;
            strSQL = "select D00 as o_id,D0301 as thisjc from D03  where D00 in ('"+EscapeSql(strd00)+"')and D0301 in ('"+EscapeSql(strd0301)+"')group by d00,d0301";
            dt = null;
            dt = DataSource.ExecuteQuery(strSQL);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    IsTrue = false;
                }
            }
            return IsTrue;

        }

        /// <summary>
        /// Does the reverse of GetOrgNameByID and finds DmCod by exact DmCpt match. If several
        /// organisations share the name, only the first returned row's code comes back, and the
        /// query has no ORDER BY. A null or empty Org returns "" without a query.
        /// </summary>
        public string GetIDByOrgName(string Org)
        {
            String strSQL = "";
            String strOrgID = "";
            System.Data.DataTable dt = null;
            DataRow dr = null;
            if ((Org ?? "") != "")
            {
                strSQL = "select DmCod from PartyMana where DmCpt = '" + EscapeSql(Org) + "'";
                dt = DataSource.ExecuteQuery(strSQL);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        dr = dt.Rows[0];
                        strOrgID = dr["DmCod"].ToString();
                    }
                }
            }
            return strOrgID;
        }
        /// <summary>
        /// 检测机构OrganID是否挂在nodeid节点下
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <param name="OrganID">机构ID</param>
        /// <returns></returns>
        public static bool CheckOrganCurrentNode(string nodeid, string OrganID)
        {
            String strSQL;
            bool blnFlag = false;
            // An empty or null OrganID returns false without a query. An empty nodeid is still
            // sent and only matches links stored with NodeID ''. The organisation counts as on the
            // node when count(*) is 1 or more.
            if ((OrganID ?? "") != "")
            {
                strSQL = " select count(*)  from D01_Node_R  where     D01_Node_R.D00 = '" + EscapeSql(OrganID) + "' and NodeID='" + EscapeSql(nodeid) + "'";
                int NodeNum = Convert.ToInt32(DataSource.ExecuteScalar(strSQL));
                if (NodeNum > 0)
                {
                    blnFlag = true;
                }
            }
            return blnFlag;
        }

        /// <summary>
        /// 检测类下是否有例
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="OrganID"></param>
        /// <returns></returns>
        public static bool FlagOfOrgan(string nodeid, string OrganID)
        {
            string strSQL;
            bool blnFlag = false;
            System.Data.DataTable dt;
            DataRow dr;
            if ((OrganID ?? "") != "")
            {
                // The inner joins require the organisation to exist in D01 and PartyMana and to be
                // linked to the node; if any link is missing, no row comes back and the result is
                // false. IsNull turns a missing Flag into 0, so only a stored Flag of 1 yields
                // true. D0121 is selected but not read here.
                strSQL = "select IsNull(Flag,0) as Flag,IsNull(D0121,'799') as D0121 from D01 inner join PartyMana on d01.d00 = partymana.dmcod inner join D01_Node_R as r on D01.D00=r.D00"
                        + " where D01.D00 = PartyMana.DmCod and D01.D00 = '"
                        + EscapeSql(OrganID) + "' and NodeID='" + EscapeSql(nodeid) + "'";
                dt = null;
                dr = null;
                dt = DataSource.ExecuteQuery(strSQL);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        dr = dt.Rows[0];
                        if (dr["Flag"].ToString() == "1")
                        {
                            blnFlag = true;
                        }
                    }
                }
            }
            return blnFlag;
        }

        /// <summary>
        /// 从类表查询出最高级机构信息
        /// </summary>
        /// <returns>最高级机构</returns>
        public static DataTable GetTopOrgan(string nodeid)
        {
            string strSQL;
            // The derived table gives one row per organisation linked to the node, with its parent
            // taken from partymana_hiber at dmparentlev 0 or 1. The left join to D01_Node_R d is
            // also bound to the same node, so a parent that is not on this node leaves d.D00 null.
            // IsNull then turns that null into the same all-zero GUID string the outer WHERE tests
            // for. The result therefore keeps organisations whose parent is absent or lies outside
            // the node, ordered by inpfrq, with Level and otype read from D01_Function.
            strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,b.D0121 as D0121,"
                + "ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                + "p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype from partymana a"
                + " inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1)"
                + " left join D01_Node_R d on c.dmparentcod = d.d00 and d.NodeID = '"+EscapeSql(nodeid)+"'"
                + " left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod"
                + " left join D01_Function as e on a.dmcod = e.D00 where r.NodeID = '"
                + EscapeSql(nodeid)
                + "' ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' order by inpfrq";
            return DataSource.ExecuteQuery(strSQL);
        }
        /// <summary>
        ///  从类表查询出最高级机构信息
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <returns>最高级机构</returns>
        public static DataTable GetTopOrganDesc(string nodeid)
        {
            // Unlike GetTopOrgan, the parent side joins plain D01 with no node condition. An
            // organisation is therefore top-level only when its parent code has no D01 row at all.
            // Level comes from dbo.GetOrgLev, rows are ordered by Level and then inpfrq, and
            // several columns carry Chinese aliases instead of field names.
            String strSQL = "select * from (select distinct a.Dmcod as 编码,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,a.Flag as Flag,"
                + "a.inpfrq,dbo.GetOrgLev(a.dmcod) as [Level],a.Dmcpt as 组织名称,a.DmLevCod as 有效代码,ZB62_D0121.DmCpt as 组织类别,p.Dmcpt as 上级组织名称 from "
                + "partymana a inner join D01_Node_R as DNR on a.Dmcod = DNR.D00 inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join "
                + "D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on "
                + "b.D0121 = ZB62_D0121.DmCod where DNR.NodeID = '" + EscapeSql(nodeid) + "') as OrgCod  where ParentCod = '{00000000-0000-0000-0000-000000000000}' order by [Level],inpfrq";
            return DataSource.ExecuteQuery(strSQL);
        }

        public static DataTable GetChildOrgan(string nodeid, string parentid)
        {
            // Only empty strings are rejected here; null arguments pass this check. The query text
            // filters children by ParentCod alone and does not include nodeid. The nodeid inside
            // dbo.OrganhasChild refers to the NodeID column of the joined D01_Node_R r.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            else
            {
                string strSQL;
                strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,"
                    + "ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                    + "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild from partymana a "
                    + "inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left"
                     + " join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
                     + ") as OrgCod where ParentCod = '" + EscapeSql(parentid) + "' order by inpfrq";

                return DataSource.ExecuteQuery(strSQL);
            }
        }

        public static DataTable GetChildOrganInNodes(string nodeid, string parentid)
        {
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            else
            {
                string strSQL;
                // Same columns as GetChildOrgan, but r.NodeID is bound to nodeid inside the
                // derived table. Only children linked to that node are returned, and hasChild is
                // worked out for that node.
                strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,"
                    + "ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                    + "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild from partymana a "
                    + "inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left"
                     + " join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod"
                     + " where r.NodeID='" + EscapeSql(nodeid)
                     + "' ) as OrgCod where ParentCod = '" + EscapeSql(parentid) + "' order by inpfrq";

                return DataSource.ExecuteQuery(strSQL);
            }
        }
        /// <summary>
        /// 从类表中获取子机构信息
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <param name="parentid">父ID</param>
        /// <returns>子机构</returns>
        public static DataTable GetChildOrganDesc(string nodeid, string parentid)
        {
            // A null or empty parentid returns null. nodeid is not used in the query, so the DNR
            // join only requires the child to be linked to some node. Children of parentid come
            // back with the same Chinese aliases as GetTopOrganDesc, ordered by Level and then
            // inpfrq.
            if (parentid == "" || parentid == null)
            {
                return null;
            } 
            else
            {
                String strSQL = "select * from (select distinct a.Dmcod as 编码,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,a.Flag as Flag,"
                    + "a.inpfrq,dbo.GetOrgLev(a.dmcod) as [Level], a.Dmcpt as 组织名称,a.DmLevCod as 有效代码,"
                    + "ZB62_D0121.DmCpt as 组织类别,p.Dmcpt as 上级组织名称 from partymana a inner join D01_Node_R as DNR on a.Dmcod = DNR.D00 " 
                    + "inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join "
                     + "D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on "
                     + "b.D0121 = ZB62_D0121.DmCod) as OrgCod where ParentCod = '" + EscapeSql(parentid) + "' order by [Level],inpfrq";
                return DataSource.ExecuteQuery(strSQL);
                
            }
        }

        /// <summary>
        /// 从类表中获取子机构信息
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <param name="parentid">父ID</param>
        /// <returns>子机构</returns>
        public static DataTable GetOrgan(string nodeid, string parentid)
        {
            // The outer filter compares dmcod, not ParentCod, with parentid. The result is
            // therefore the organisation whose own code is parentid, limited to the node, together
            // with its parent name, level and hasChild.
            String strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,"
                 + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level],dbo.OrganhasChild(nodeid,a.dmcod) as hasChild from partymana a "
                 + "inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 " 
                 + " inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
                 + "left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p "
                 + "on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where r.NodeID = '"
                 + EscapeSql(nodeid)
                 + "') as OrgCod  where dmcod = '" + EscapeSql(parentid) + "' order by [Level],inpfrq";
            return DataSource.ExecuteQuery(strSQL);
        }

        /// <summary>
        /// 先点击所有,根据node_id 和 父id取数据源
        /// </summary>
        /// <param name="fd_nodeid">节点ID</param>
        /// <param name="parentID">父ID</param>
        /// <returns></returns>
        public System.Collections.IList GetAllNodeForLeader(string fd_nodeid, string parentID, ref string strSQL)
        {
            // strSQL is passed by ref so the caller gets back the exact SQL text
            // GetChildNodeForLeader ran. Rows are copied into an ArrayList sized to the row count,
            // and a null table gives null.
            System.Data.DataTable preBudget = GetChildNodeForLeader(fd_nodeid ,parentID , ref  strSQL);
            if (preBudget != null)
            {
                int total = preBudget.Rows.Count;
                System.Collections.IList ret = new System.Collections.ArrayList(total);
                for (int i = 0; i < total; i++)
                {
                    ret.Add(preBudget.Rows[i]);
                }
                return ret;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 从类表中获取子机构信息(用来抄送领导查询数据略)
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <param name="parentid">父ID</param>
        /// <returns>子机构</returns>
        public static DataTable GetChildNodeForLeader(string nodeid, string parentid,ref string strSQL)
        {
            if (parentid == "" || parentid == null)
            {
                // A null or empty parentid becomes the all-zero GUID without braces, while the
                // IsNull in the SQL uses the braced form.
                parentid = "00000000-0000-0000-0000-000000000000";
            }
            if (nodeid == "" || nodeid == null)
            {
                // A null or empty nodeid is read from the NODE_ID session value. This needs a
                // current HttpContext and a stored NODE_ID, because ToString on a missing session
                // entry throws NullReferenceException.
                nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            }

            if (parentid == "00000000-0000-0000-0000-000000000000")
            {
                // For the default parent, the query is limited to the node and to rows whose
                // derived parent equals parentid. Each D0347…D0377 column is computed per row by
                // dbo.C05_C0504_Url from the organisation code and a fixed second argument. Rows
                // are ordered by DmLevCod and then inpfrq, and there is no DISTINCT.
                strSQL = "select a.Dmcod as Dmcod,a.Dmcpt as Dmcpt,ZB62_D0121.dmcpt as D0121,"
                    + "dbo.C05_C0504_Url(a.DmCod,'001A') as D0347,dbo.C05_C0504_Url(a.DmCod,'001B') as D0354,dbo.C05_C0504_Url(a.DmCod,'002K') as D0344,"
                    + "dbo.C05_C0504_Url(a.DmCod,'002A') as BJXD0304,dbo.C05_C0504_Url(a.DmCod,'002P') as BJXD0307,"
                    + "dbo.C05_C0504_Url(a.DmCod,'T71A') as BJXD0311,dbo.C05_C0504_Url(a.DmCod,'T71B') as BJXD0313,dbo.C05_C0504_Url(a.DmCod,'') as D0384,"
                    + "dbo.C05_C0504_Url(a.DmCod,'') as D0377,"
                    + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod from partymana a "
                    + "inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left "
                    + "join D01 d on c.dmparentcod = d.d00 left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where r.NodeID = '"
                    + EscapeSql(nodeid) + "' and IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') = '" + EscapeSql(parentid)
                    + "' order by a.DmLevCod,a.inpfrq";
                return DataSource.ExecuteQuery(strSQL);
            }
            else
            {
                // For any other parent, the WHERE has no node condition. Its OR returns both the
                // children of parentid and the parentid row itself. For example, with parentid P,
                // the row for P and every row whose parent is P come back, ordered by DmLevCod and
                // then inpfrq.
                strSQL = "select a.Dmcod as Dmcod,a.Dmcpt as Dmcpt,ZB62_D0121.dmcpt as D0121,"
                    + "dbo.C05_C0504_Url(a.DmCod,'001A') as D0347,dbo.C05_C0504_Url(a.DmCod,'001B') as D0354,dbo.C05_C0504_Url(a.DmCod,'002K') as D0344,"
                    + "dbo.C05_C0504_Url(a.DmCod,'002A') as BJXD0304,dbo.C05_C0504_Url(a.DmCod,'002P') as BJXD0307,"
                    + "dbo.C05_C0504_Url(a.DmCod,'T71A') as BJXD0311,dbo.C05_C0504_Url(a.DmCod,'T71B') as BJXD0313,dbo.C05_C0504_Url(a.DmCod,'') as D0384,"
                    + "dbo.C05_C0504_Url(a.DmCod,'') as D0377,"
                    + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod from partymana a "
                    + "inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r on a.Dmcod = r.D00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left "
                    + "join D01 d on c.dmparentcod = d.d00 left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod where "
                    + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') = '" + EscapeSql(parentid)
                    + "' or IsNull(a.dmcod ,'{00000000-0000-0000-0000-000000000000}') = '" + EscapeSql(parentid)
                    + "' order by a.DmLevCod,a.inpfrq";
                return DataSource.ExecuteQuery(strSQL);
            }
        }

        public static DataTable GetPersonByOrganID(string nodeid, string organid)
        {
            if (nodeid == "" || organid == "")
            {
                return null;
            }
            else
            {
                // Selects people whose A01.BJXA0112 equals organid and who are linked to the node
                // through A01_Node_R. Code tables are left joined, so an unknown code gives a null
                // description instead of dropping the person. CONVERT style 20 cut to varchar(10)
                // gives the birth date as yyyy-mm-dd. The BJJA0812 = 1 test sits in the zb64 join
                // rather than the WHERE, so a person with several BJJA08 rows can appear once per
                // row.
                string strSQL = "select a01.a00,a0101,gb22611.dmcpt as xingbie, gb3304.dmcpt as minzu,CONVERT(varchar(10) , A0107, 20)"
                    + " as birthday, gb4762.dmcpt as zhengzhimianmao,zb64.dmcpt as xueli,GB6864.Dmcpt as xuewei, partymana.dmcpt as dangzuzhimingcheng from a01 inner join A01_Node_R as ANR"
                              + " on A01.A00 = ANR.A00 left join gb22611 on a01.a0104=gb22611.dmcod left join gb3304 on a01.a0117=gb3304.dmcod left join gb4762 on a01.a0141=gb4762.dmcod "
                              + "left join BJJA08 on a01.a00=BJJA08.A00 left join zb64 on BJJA08.BJJA0801=zb64.dmcod and BJJA0812=1 left join GB6864 on BJJA08.BJJA0830 = GB6864.Dmcod left join partymana on a01.BJXA0112=partymana.dmcod where BJXA0112 ='"
                              + EscapeSql(organid) + "' and ANR.NodeID = '" + EscapeSql(nodeid) + "'";
                return DataSource.ExecuteQuery(strSQL);
            }
        }
        /// <summary>
        /// 分页获取类型为节点的机构数据。
        /// </summary>
        /// <param name="pageno">Current page no, which is based by zero.</param>
        /// <param name="pagesize">Row size of page.</param>
        /// <param name="total">Total record.</param>
        /// <param name="ret">Rows to return.</param>
        /// <returns>A IList object</returns>
        public System.Collections.IList GetPage(int pageno, int pagesize, ref int total, System.Collections.IList ret)
        {
            total = ret.Count;
            return ret;
        }

        public System.Collections.IList GetPage(int pageno, int pagesize, ref int total, string fd_nodeid)
        {
            System.Data.DataTable preBudget = GetChildOrgan(fd_nodeid, fd_nodeid);
            total = preBudget.Rows.Count;
            System.Collections.IList ret = new System.Collections.ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                ret.Add(preBudget.Rows[i]);
            }
            return ret;
        }
        /// <summary>
        /// 先点击所有,根据node_id 和 父id取数据源
        /// </summary>
        /// <param name="fd_nodeid">节点ID</param>
        /// <param name="parentID">父ID</param>
        /// <returns></returns>
        public System.Collections.IList GetAllNode(string fd_nodeid, string parentID)
        {
            // Returns null when GetChildOrgan does, which happens for empty node or parent ids.
            // Otherwise the rows are copied one by one into an ArrayList in query order.
            System.Data.DataTable preBudget = GetChildOrgan(fd_nodeid, parentID);
            if (preBudget != null)
            {
                int total = preBudget.Rows.Count;
                System.Collections.IList ret = new System.Collections.ArrayList(total);
                for (int i = 0; i < total; i++)
                {
                    ret.Add(preBudget.Rows[i]);
                }
                return ret;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 先点击所有,根据node_id 和 父id取数据源（按排序码排序）
        /// </summary>
        /// <param name="fd_nodeid">节点ID</param>
        /// <param name="parentID">父ID</param>
        /// <returns></returns>
        public System.Collections.IList GetAllNodeForOrder(string fd_nodeid, string parentID)
        {
            // Has the same copying logic as GetAllNode, but takes its rows from
            // GetChildOrganForOrder, which returns no hasChild column.
            System.Data.DataTable preBudget = GetChildOrganForOrder(fd_nodeid, parentID);
            if (preBudget != null)
            {
                int total = preBudget.Rows.Count;
                System.Collections.IList ret = new System.Collections.ArrayList(total);
                for (int i = 0; i < total; i++)
                {
                    ret.Add(preBudget.Rows[i]);
                }
                return ret;
            }
            else
            {
                return null;
            }
        }
        public static DataTable GetChildOrganForOrder(string nodeid, string parentid)
        {
            // Only an empty string is replaced by the all-zero GUID. A null parentid stays null,
            // which EscapeSql passes through, so the query compares ParentCod with an empty
            // literal.
            if (parentid == "")
            {
                parentid = "00000000-0000-0000-0000-000000000000";
            }
            string strSQL;
            if (parentid == "00000000-0000-0000-0000-000000000000")
            {
                // In the default-parent branch, the join to D01_Node_R limits results to
                // organisations on nodeid. Rows are ordered by inpfrq, the sort code that
                // updateinpfrq writes.
                strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,"
                    + "ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                    + " p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] from partymana a "
                    + "inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left"
                     + " join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod"
                     + " inner join D01_Node_R as r on a.Dmcod = r.D00 and r.nodeid='" + EscapeSql(nodeid) + "'  "
                     + ") as OrgCod where ParentCod = '" + EscapeSql(parentid) + "' order by  inpfrq";
                return DataSource.ExecuteQuery(strSQL);
            }
            else
            {
                // For a named parent, the query has no D01_Node_R join. It returns every child of
                // parentid whatever node the child is linked to, ordered by inpfrq.
                strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmabr1,a.Dmcpt as Dmcpt,b.D0121 as D0121,"
                    + "ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
                    + "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] from partymana a "
                    + "inner join d01 b on a.dmcod = b.d00 inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left"
                     + " join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod"
                     + "  ) as OrgCod where ParentCod = '" + EscapeSql(parentid) + "' order by  inpfrq";

                return DataSource.ExecuteQuery(strSQL);
            }
        }

        /// <summary>
        /// 更改排序码
        /// </summary>
        /// <param name="dmcod">机构ID</param>
        /// <param name="inpfrq">排序码</param>
        /// <returns></returns>
        public static string updateinpfrq(string dmcod, string inpfrq)
        {
            // Builds and returns the UPDATE text only and executes nothing, so the caller must run
            // it.
            return "update  partymana set inpfrq='" + EscapeSql(inpfrq) + "' where dmcod='" + EscapeSql(dmcod) + "'";
        }
        /// <summary>
        /// 根据机构ID获取职位信息
        /// </summary>
        /// <param name="strOrganID">机构ID</param>
        /// <param name="strD0301">届次，为空时取当前届次</param>
        /// <returns>职位信息</returns>
        public static System.Data.DataTable GetD03_PositionByOrganID(string strOrganID, string strD0301)
        {
            String strSQL;
            string strWhere = "";
            // A null or empty organisation id returns null without a query.
            if (strOrganID == "" || strOrganID == null)
            {
                return null;
            }
            else
            {
                strWhere = " where D00 = '" + EscapeSql(strOrganID) + "'";
                // With no D0301 given, the "current" rows are those whose D0371 is set and not
                // earlier than the database server's GETDATE(). For example, a row whose D0371 is
                // yesterday is left out. With a D0301 given, only that exact term is matched,
                // whatever its D0371.
                if ((strD0301 ?? "") == "")
                {
                    strWhere = strWhere + " and Not D0371 Is Null and D0371 >= GETDATE()";
                }
                else
                {
                    strWhere = strWhere + " and D0301 = '" + EscapeSql(strD0301) + "'";
                } 
                strSQL = "select D00,D0301,D0304,BJXD0305,D0361,D0357,BJXD0308, BJXD0309,BJXD0310,BJXD0314 from D03";
                strSQL = strSQL + " " + strWhere;
                return DataSource.ExecuteQuery(strSQL);
            }
        }
 
        public string GetD0301ByID(string strOrganID)
        {
            String strSQL = "";
            String strD0301 = "";
            System.Data.DataTable dt = null;
            DataRow dr = null;
            if ((strOrganID ?? "") != "")
            {
                // Uses the same "current term" rule as GetD03_PositionByOrganID. When several
                // current rows exist, the first returned one is used, and there is no ORDER BY to
                // fix which. No match, or a null or empty id, returns "".
                strSQL = "select IsNull(D0301,'') as D0301 from d03 where D00 = '" + EscapeSql(strOrganID) + "' and Not D0371 Is Null and D0371 >= GETDATE()"; 
                dt = DataSource.ExecuteQuery(strSQL);

                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        dr = dt.Rows[0];
                        strD0301 = dr["D0301"].ToString();
                    }
                }
            }
            return strD0301;
        }
        /// <summary>
        /// 检查是否已经存在同名机构
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <param name="organname">机构名称</param>
        /// <returns>是否存在同名机构　存在返回　"organnameEcho",存在同名机构简称返回 “organnamejianEcho”,不存在返回"False"</returns>
        public static string isExistByName(string nodeid,string organname,string organnamejian,string upId)
        {
            // The check runs in order and stops at the first hit. First it looks for an exact full
            // name (Dmcpt) anywhere on the node, whatever the parent. Then it looks for the
            // abbreviation dmabr1 only among organisations on the node whose partymana_hiber
            // parent is upId. A full-name clash therefore returns "organnameEcho" even when the
            // abbreviation also clashes.
            String strSQL = "select dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00 "
                + " inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + EscapeSql(nodeid)  + "' where Dmcpt ='" + EscapeSql(organname) + "'";
            System.Data.DataTable dt = DataSource.ExecuteQuery(strSQL);
            if (dt.Rows.Count > 0)
            {
                return "organnameEcho";
            }
            else
            {
                strSQL = "select a.dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00 "
                        + " inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + EscapeSql(nodeid)
                        + "' inner join partymana_hiber ph on a.dmcod=ph.dmcod"
                        + "  where dmabr1 ='" + EscapeSql(organnamejian)
                        + "' and ph.dmparentcod='"+EscapeSql(upId)+"'";
                dt = DataSource.ExecuteQuery(strSQL);
                if (dt.Rows.Count > 0)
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
        /// 检查是否已经存在除自身同名机构
        /// </summary>
        /// <param name="nodeid">节点ID</param>
        /// <param name="organname">机构名称</param>
        /// <param name="organid">机构ID</param>
        /// <returns>是否存在同名机构　存在返回　"organnameEcho",存在同名机构简称返回 “organnamejianEcho”,不存在返回"False"</returns>
        public static string isExistByNameExceptself(string nodeid, string organname, string organnamejian, string organid, string upId)
        {
            // Follows the same two-step check as isExistByName, but every query excludes organid.
            // An organisation saved under its own current name or abbreviation returns "False".
            String strSQL = "select dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00 "
                    + " inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + EscapeSql(nodeid) + "' where Dmcpt ='" + EscapeSql(organname) + "' and dmcod <>'" + EscapeSql(organid) + "'";
            System.Data.DataTable dt = DataSource.ExecuteQuery(strSQL);
            if (dt.Rows.Count > 0)
            {
                return "organnameEcho";
            }
            else
            {
                strSQL = "select a.dmcod from partymana as a inner join D01 as b on a.dmcod = b.D00 "
  + " inner join D01_Node_R as r on a.Dmcod = r.D00 and r.NodeID ='" + EscapeSql(nodeid) + "' inner join partymana_hiber ph on a.dmcod=ph.dmcod  where Dmabr1 ='" + EscapeSql(organnamejian) + "' and a.dmcod <>'" + EscapeSql(organid) + "' and ph.dmparentcod='"+EscapeSql(upId)+"'";
                dt = DataSource.ExecuteQuery(strSQL);
                if (dt.Rows.Count > 0)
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
        /// 检查是否已经存在子机构
        /// </summary>
        /// <param name="strDmcod">机构ID</param>
        /// <returns>是否存在子机构　存在返回“True”,不存在返回"False"</returns>
        public static bool isExistChildOrganByOrganID(string nodeid, string strDmcod)
        {
            // Uses GetChildOrgan, whose query filters only by ParentCod. A child of strDmcod
            // linked to any node therefore makes the result true.
            System.Data.DataTable dt = GetChildOrgan(nodeid, strDmcod);  
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 检测是否存在人员
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="strOrganid"></param>
        /// <returns></returns>
        public static bool isExistPersonByDirectOrganID(string nodeid, string strOrganid)
        {
            // People are only looked up when FlagOfOrgan returns true. An organisation whose Flag
            // is not 1, or which is not linked to the node, reports false without the person query
            // running.
            bool blnFlag = FlagOfOrgan(nodeid, strOrganid);
            if (blnFlag)
            {
                DataTable dt = GetPersonByNodeIDAndOrganID(nodeid, strOrganid);
                if (dt.Rows.Count > 0)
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
        /// 根据机构编码取被直接任职于此机构的人员信息
        /// </summary>
        /// <param name="strOrganid">机构编码</param>
        /// <returns>返回该机构下组织类型是党支部的所有人员信息</returns>
        public static System.Data.DataTable GetPersonByNodeIDAndOrganID(string nodeid, string strOrganid)
        {
            System.Data.DataTable dt;
            string strSQL;
            // Selects people directly assigned to the organisation through a01.BJXA0112. They must
            // be linked either to nodeid itself or to a node for which
            // dbo.IsParentChildNode(nodeid, thatNode) returns 1. DISTINCT folds the repeats that
            // come from several node links. Education and degree come from stored columns in
            // A01_Function rather than from joins.
            strSQL = "select distinct a01.a00,a0101 as [姓名],gb22611.dmcpt as [性别],gb3304.dmcpt as [民族],CONVERT(varchar(10) , A0107, 20) as [出生日期]"
            + ",gb4762.dmcpt as [政治面貌],A01_Function.BJJA08_BJJA0801_Closed  as [学历],A01_Function.BJJA08_BJJA0830_Closed as [学位],A01_Function_Dygl.A01_BJXA0112 as [党组织名称]"
            + "from a01 left join a01_node_r on a01.a00 = a01_node_r.a00 left join A01_Function on a01.A00 = A01_Function.A00 left join A01_Function_Dygl on a01.A00 = A01_Function_Dygl.A00 left join gb22611 on a01.a0104=gb22611.dmcod left join gb3304 on a01.a0117=gb3304.dmcod "
            + "left join gb4762 on a01.a0141=gb4762.dmcod where a01.BJXA0112 ='"
           + EscapeSql(strOrganid) + "' and (a01_node_r.nodeid ='" + EscapeSql(nodeid) + "' or dbo.IsParentChildNode('" + EscapeSql(nodeid) + "',a01_node_r.nodeid) = 1)";


                   
            dt = DataSource.ExecuteQuery(strSQL);
            return dt;
        }

        /// <summary>
        /// 变更组织名称
        /// </summary>
        /// <param name="oldname_value">旧的dmcod码</param>
        /// <param name="D0101">新的组织名称</param>
        /// <param name="D0104">新组织简称</param>
        /// <param name="D0144">批准日期</param>
        /// <param name="D0147">批准文号</param>
        /// <param name="D0151">批准机关</param>
        /// <returns></returns>
        public static bool OrganChangeName(string oldname_value, string D0101, string D0104, string D0144, string D0147, string D0151,string newpinyin)
        {

            string sql1;

            // Three statements are queued in this order: the D01 fields, then PartyMana's name,
            // both abbreviations (dmabr1 and dmabr2 both get D0104) and the pinyin field dmhnd,
            // then the DataMove_Org_ChangeName procedure for the same code. Any exception from
            // ExecuteNonQueryLst is swallowed and reported as false.
            sql1 = " update d01 set D0101='" + EscapeSql(D0101) + "',D0104='" + EscapeSql(D0104) + "',D0144='" + EscapeSql(D0144) + "',D0147='" + EscapeSql(D0147) + "',D0151='" + EscapeSql(D0151) + "', BJXD0106 ='"+EscapeSql(newpinyin)+"' where d00='" + EscapeSql(oldname_value) + "'";
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            list.Add(sql1);
            sql1 = " update partymana set  dmcpt='" + EscapeSql(D0101) + "',dmabr1='" + EscapeSql(D0104) + "',dmabr2='" + EscapeSql(D0104) + "' ,dmhnd='" + EscapeSql(newpinyin) + "' where dmcod='" + EscapeSql(oldname_value) + "'";
            list.Add(sql1);

            sql1 = "exec DataMove_Org_ChangeName @D00='" + EscapeSql(oldname_value) + "'";
            list.Add(sql1);

            try
            {

                DataSource.ExecuteNonQueryLst(ref list);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// 变更机构类型
        /// </summary>
        /// <param name="oldID">旧的dmcod码</param>
        /// <param name="D0121_value">新的组织类型</param>
        /// <param name="D0101">新的组织名称</param>
        /// <param name="D0104">新组织简称</param>
        /// <param name="D0144">批准日期</param>
        /// <param name="D0147">批准文号</param>
        /// <param name="D0151">批准机关</param>
        /// <returns></returns>
        public static bool changeType(string oldID, string D0121_value,string D0101, string D0104, string D0144, string D0147, string D0151)
        {

            // Opens its own connection from the DBConStr application setting. The transaction
            // starts only after the old D0121 has been read through DataSource. If oldID has no
            // D01 row, ToString on the null scalar throws before the transaction exists; the catch
            // then skips Rollback and returns false.
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;

            objConnection.Open();
            try
            {

                //取原组织类型，用于判断是否需要一并调整下级支部及人员
                string strD0121Old = DataSource.ExecuteScalar("select D0121 from d01 where d00='" + EscapeSql(oldID) + "'").ToString(); 
                 
                objTransaction = objConnection.BeginTransaction();

                string sql1;
                //修改基本信息组表
                sql1 = " update d01 set d0121='" + EscapeSql(D0121_value) + "',d0101='" + EscapeSql(D0101) + "',D0104='" + EscapeSql(D0104) + "',D0144='" + EscapeSql(D0144) + "',D0147='" + EscapeSql(D0147) + "',D0151='" + EscapeSql(D0151) + "' where d00='" + EscapeSql(oldID) + "'";
                SqlCommand com = new SqlCommand(sql1, objConnection, objTransaction);
                com.ExecuteNonQuery();

                string flag;
                flag = "0";
                // PartyMana.flag becomes 1 only for D0121 631 or 632, and 0 for every other type.
                // It is written unquoted as a number, and FlagOfOrgan reads it back to decide
                // whether people are checked.
                if (D0121_value == "631" || D0121_value == "632" )
                {
                    flag = "1";
                }

                //修改机构表
                sql1 = " update partymana set  dmcpt='" + EscapeSql(D0101) + "',dmabr1='" + EscapeSql(D0104) + "',dmabr2='" + EscapeSql(D0104) + "', flag =" + flag + "  where dmcod='" + EscapeSql(oldID) + "'";
                com = new SqlCommand(sql1, objConnection, objTransaction);
                com.ExecuteNonQuery();
                         
                //如果由支部升为委员会，需要新建下级临时党支部并把原隶属于支部的人员转到新支部中
                if ((D0121_value == "611" || D0121_value == "621") && (strD0121Old == "631" || strD0121Old == "632"))
                {
                    new Organ().FromZhiBuTODangWei(oldID, objConnection, objTransaction);
                }
                //如果由委员会降为支部，需要把下级机构的人员转到本机构中并删除下级机构
                else if ((strD0121Old == "611" || strD0121Old == "621") && (D0121_value == "631" || D0121_value == "632"))
                {
                    new Organ().FromDangWeiToZhiBu(oldID, objConnection, objTransaction);
                }


                objTransaction.Commit();
                return true;
            }
            catch
            {
                if (objTransaction != null)
                {
                    objTransaction.Rollback();
                }
                return false;
            }
            finally
            {
                objConnection.Close();
            }
        }
        /// <summary>
        /// 由支部到党委的改变
        /// </summary>
        /// <param name="DmID"></param>
        public void FromZhiBuTODangWei(string DmID, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // A fresh GUID becomes the code of the new organisation. It is used in every insert
            // below and in the final reassignment of people, all inside the caller's transaction.
            Guid newid = System.Guid.NewGuid();
            //插入新机构
            string strSQL = "insert into PartyMana(Dmcod,dmgrp,dmcpt,dmabr1,dmabr2,inpabr,dmhnd,  inpfrq,yesprv,Attribute,IsCanUse,CanMana,flag,  dmlevcod)  values('" + newid + "','PartyMana',  '临时党支部','临时党支部','临时党支部','临时党支部','','',  '1','7','1','1','0','')";
            SqlCommand com = new SqlCommand(strSQL, objConnection, objTransaction);
            com.ExecuteNonQuery();

            // The hierarchy row links the new organisation to DmID as its parent at level 1. The
            // tree queries read only parent levels 0 and 1, so this level lets them see the child.
            strSQL = " insert into PartyMana_hiber values ('" + newid + "','" + EscapeSql(DmID) + "',1) ";
            com = new SqlCommand(strSQL, objConnection, objTransaction);
            com.ExecuteNonQuery();

            //插入新机构基本分组
            strSQL = " insert into D01(D00,D0101,D0104,D0121,D0122,D0127)  values('" + newid + "','临时党支部','临时党支部',  '631','','" + EscapeSql(DmID) + "') ";
            com = new SqlCommand(strSQL, objConnection, objTransaction);
            com.ExecuteNonQuery();

            //挂类
            strSQL = " Insert into D01_Node_R(D00,NodeID)  Values('" + newid + "','" + EscapeSql(HttpContext.Current.Session["NODE_ID"].ToString())  + "') ";
            com = new SqlCommand(strSQL, objConnection, objTransaction);
            com.ExecuteNonQuery();




            //更改所属关系
            strSQL = "update a01 set bjxa0112 ='" + newid + "'  where  bjxa0112 ='" + EscapeSql(DmID) + "'  ";
            com = new SqlCommand(strSQL, objConnection, objTransaction);
            com.ExecuteNonQuery();


            



        }

        /// <summary>
        /// 由党委到支部的改变
        /// </summary>
        /// <param name="DmID"></param>
        public void FromDangWeiToZhiBu(string DmID,  SqlConnection objConnection, SqlTransaction objTransaction)
        {
            string strSQL;
            SqlCommand com;
            SqlDataReader dr;

            //将下级机构的所有人员归入被转换而成的支部中
            strSQL = " update a01 set bjxa0112 ='" + EscapeSql(DmID) + "'    where  bjxa0112 in (select dmcod from partymana_hiber  where dmparentcod='" + EscapeSql(DmID) + "' )";
            com = new SqlCommand(strSQL, objConnection, objTransaction);
            com.ExecuteNonQuery();

            //将下级机构删除
            strSQL = " select dmcod from partymana_hiber where dmparentcod='" + EscapeSql(DmID) + "' ";
            com = new SqlCommand(strSQL, objConnection, objTransaction);
            // Each child code read is passed to the instance organDelete on the same connection
            // and transaction. The reader is closed before the next command runs.
            dr = com.ExecuteReader();
            while (dr.Read())
            {
                organDelete(dr[0].ToString(), objConnection, objTransaction);
            }
            dr.Close();

            // Removing the hierarchy rows that name DmID as parent is left until last, because the
            // reader above needs them to find the child codes.
            strSQL = "  delete from  partymana_hiber where dmparentcod='" + EscapeSql(DmID) + "'";
            com = new SqlCommand(strSQL, objConnection, objTransaction);
            com.ExecuteNonQuery();
        }


        /// <summary>
        /// 删除一个机构
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objConnection"></param>
        /// <param name="objTransaction"></param>
        public void organDelete(string id, SqlConnection objConnection, SqlTransaction objTransaction)
        {

            // Runs the DataMove_DeleteOrg procedure first, then deletes the D01 and PartyMana
            // rows. All statements run through the caller's connection and transaction.
            // partymana_hiber rows are not touched here; FromDangWeiToZhiBu deletes them after the
            // loop.
            string strSql = " Execute  DataMove_DeleteOrg '" + EscapeSql(id) + "'";
            ArrayList lst = new ArrayList();
            lst.Add(strSql);
            strSql = " delete from D01 where D00 = '" + EscapeSql(id) + "'";
            lst.Add(strSql);
            strSql = " delete from PartyMana where DmCod= '" + EscapeSql(id) + "'";
            lst.Add(strSql);
            strSql = " delete from PartyMana where DmCod= '" + EscapeSql(id) + "'";
            lst.Add(strSql);

            DataSource.ExecuteNonQueryLst(ref lst, objConnection, objTransaction);
        }

        /// <summary>
        /// 单独执行删除的时候，调用此方法
        /// </summary>
        /// <param name="id"></param>
        public static bool organDelete(string id)
        {

            // Has the same sequence as the instance overload but runs through DataSource without a
            // caller transaction. It also removes the partymana_hiber rows that name id as parent.
            // Any exception is swallowed and reported as false.
            string strSql = " Execute  DataMove_DeleteOrg '" + EscapeSql(id) + "'";
            ArrayList lst = new ArrayList();
            lst.Add(strSql);
            strSql = " delete from D01 where D00 = '" + EscapeSql(id) + "'";
            lst.Add(strSql);
            strSql = " delete from PartyMana where DmCod= '" + EscapeSql(id) + "'";
            lst.Add(strSql);
            strSql = " delete from PartyMana where DmCod= '" + EscapeSql(id) + "'";
            lst.Add(strSql);
            strSql = "  delete from  partymana_hiber where dmparentcod ='" + EscapeSql(id) + "'";
            lst.Add(strSql);
            try
            {
                DataSource.ExecuteNonQueryLst(ref lst);
                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }

        /// <summary>
        /// 获取单位个数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetOrganCount(string name)
        {
            // Returns rows, not a number. The rows are top-level organisations whose D0121 is not
            // one of the six listed codes. The parent side joins D01_Node_R d with no node
            // condition, so an organisation counts as top only when its parent has no node link at
            // all.
            string strSQL = "select * from (select distinct a.Dmcod as Dmcod,a.YesPrv,a.Attribute,a.DmHnd,a.DmAbr1,a.DmAbr2,a.IsCanUse,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,b.D0121 as D0121,"
               + "ZB62_D0121.DmCpt as D0121_DmCpt,a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
               + "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild from partymana a inner join d01 b on a.dmcod = b.d00"
               + " inner join D01_Node_R as r on b.d00 = r.D00  and d0121 not in ('621','631','632','7','711','799') "
               + "  inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d "
               + "on c.dmparentcod = d.d00   left join PartyMana as p on d.d00 = p.Dmcod left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
               + "  ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' "
               + "";
            if (name != null && name != "")
            {
                // A non-empty name adds a contains-match on dmcpt after the outer WHERE; for
                // example, "abc" becomes like '%abc%'. EscapeSql leaves % and _ as they are, so
                // those characters in name act as LIKE wildcards.
                strSQL = strSQL + " and dmcpt like '%" + EscapeSql(name) + "%' ";
            }

            return DataSource.ExecuteQuery(strSQL);
        }
        
    }
}
