/*
 * Builds SQL text for the organization tables, runs it through DataSource, and returns DataTables,
 * a scalar or status strings; updateinpfrq instead returns an update statement for the caller to
 * run. The tree queries come in matching pairs: a GetTopUnit variant returns units whose ParentCod
 * falls back to the placeholder GUID, and a GetChildUnit variant returns the units whose ParentCod
 * equals a given code. Both are ordered by inpfrq and carry a hasChild column, so a caller can
 * load the root level first and then expand one level per call. The variants differ in the b01
 * flag they require (bjxb0198 or bjxb0199), in which node links limit the unit and its parent, and
 * in the database function that computes hasChild. Text values from callers pass through SqlText
 * before being spliced in, except the two table names of GetAllParentCodes, while updateinpfrq
 * re-formats its number instead. GetUnitByID also leaves a log string of its result in a static
 * field that all callers share.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace SolraDex.Dyxxgl.Data
{
    /// <summary>
    /// Every member is static except GetUnitTypeOfJB005, which needs an instance. Each method
    /// builds its SQL and hands it to DataSource in one round trip, and nothing is cached apart
    /// from the log field.
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// Static, so one value is shared by every caller in the process. GetUnitByID overwrites it
        /// on each call with a log string built from its result, so any reader must take it before
        /// the next GetUnitByID call.
        /// </summary>
        public static string strLogOldB01B99 = "";
        public static string strLogNewB01 = "";
        public static string strLogNewB99 = "";

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in the SQL text; for
        /// example a'b becomes a''b. Null is returned as null, and string concatenation then adds
        /// nothing, which leaves an empty literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        //获取顶层组织
        public static DataTable GetTopUnit(string nodeid)
        {
            // An empty or null nodeid yields null rather than an empty table, so callers must
            // check for null before reading Rows.
            if (nodeid == "" || nodeid == null)
            {
                return null;
            }
            
            // The inner query takes each unit's ParentCod from f, which matches only when the
            // parent is linked to the same node in B01_Node_R and has b01.bjxb0198 = 1; otherwise
            // IsNull substitutes the placeholder GUID. The outer filter keeps only placeholder
            // rows, so a unit counts as top-level when its parent is outside this node or lacks
            // the flag. Here Dmcpt carries a.Dmabr1, unlike the other tree queries, which return
            // a.Dmcpt.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmabr1 as Dmcpt,a.inpfrq,IsNull(f.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00 and b.bjxb0198=1 " +
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) " +
                            "left join B01_Node_R d on c.dmparentcod=d.b00 and d.nodeid='" + SqlText(nodeid) + "' " +
                            "left join B01 as f on d.B00=f.B00 and f.bjxb0198=1  " +
                            "left join zb02 as p on c.dmcod=p.Dmcod where r.NodeID='" + SqlText(nodeid) + "') as UnitCod " +
                            "where ParentCod='{00000000-0000-0000-0000-000000000000}' " +
                            " order by inpfrq";


                    
            return DataSource.ExecuteQuery(strSQL);
        }
        //获取顶层组织--干部
        public static DataTable GetTopUnit_gb_T0(string nodeid)
        {
            if (nodeid == "" || nodeid == null)
            {
                return null;
            }

            // This differs from GetTopUnit in three ways. Units are filtered on
            // IsNull(b.bjxb0199,0)=1, so a null flag counts as 0. ParentCod comes straight from
            // the parent's node link d, with no flag check on the parent's B01 row. And hasChild
            // comes from dbo.UnithasChild_gb with a third argument of 0.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.inpfrq,IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild_gb(r.nodeid,a.dmcod,0) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00 and IsNull(b.bjxb0199,0)=1 " +
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) " +
                            "left join B01_Node_R d on c.dmparentcod=d.b00 and d.nodeid='" + SqlText(nodeid) + "' " +
                            "left join zb02 as p on c.dmcod=p.Dmcod where r.NodeID='" + SqlText(nodeid) + "') as UnitCod " +
                            "where ParentCod='{00000000-0000-0000-0000-000000000000}' " +
                            " order by inpfrq";



            return DataSource.ExecuteQuery(strSQL);
        }
        //获取顶层组织--干部
        public static DataTable GetTopUnit_gb_T1(string nodeid)
        {
            if (nodeid == "" || nodeid == null)
            {
                return null;
            }

            // Builds the same query text as GetTopUnit_gb_T0 apart from whitespace, so both return
            // the same rows.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.inpfrq,IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild_gb(r.nodeid,a.dmcod,0) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00 and IsNull(b.bjxb0199,0) =1 " +
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) " +
                            "left join B01_Node_R d on c.dmparentcod=d.b00 and d.nodeid='" + SqlText(nodeid) + "' " +
                            "left join zb02 as p on c.dmcod=p.Dmcod where r.NodeID='" + SqlText(nodeid) + "') as UnitCod " +
                            "where ParentCod='{00000000-0000-0000-0000-000000000000}' " +
                            " order by inpfrq";



            return DataSource.ExecuteQuery(strSQL);
        }
        //获取顶层组织--根据管理的节点进行获取
        public static DataTable GetTopUnitUnderAll(string nodeid)
        {
            if (nodeid == "" || nodeid == null)
            {
                return null;
            }

            // Widens the scope to a node and its children in the party hierarchy. A unit is
            // included when its node is nodeid or its z_nodetree_partyhiber parent is nodeid. A
            // parent counts only when it is linked to a node that Z_NodeTree_PartyHiber lists as
            // nodeid or as a child of it, and it is flagged bjxb0198 = 1. Example: with node N and
            // child node M, a unit whose parent is linked to M gets a real ParentCod and is not
            // returned as top-level.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.inpfrq,IsNull(f.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00 and b.bjxb0198=1 " +
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 " +
                            "inner join z_nodetree as m on r.nodeid=m.nodeid " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) " +                            
                            "left join z_nodetree_partyhiber k on r.nodeid=k.nodeid " + 
                            "left join B01_Node_R d on c.dmparentcod=d.b00 and d.NodeID in (select nodeid from Z_NodeTree_PartyHiber where NodeID='" + SqlText(nodeid) + "' or ParentNodeID='" + SqlText(nodeid) + "') " +
                            "left join zb02 as p on c.dmcod=p.Dmcod " +
                            "left join B01 as f on d.B00=f.B00 and f.bjxb0198=1  where m.NodeID='" + SqlText(nodeid) + "' or k.parentnodeid='" + SqlText(nodeid) + "' ) as UnitCod " +
                            "where ParentCod='{00000000-0000-0000-0000-000000000000}' " +
                            " order by inpfrq";

            return DataSource.ExecuteQuery(strSQL);
        }

        //根据部门编码获取子部门
        public static DataTable GetChildUnit(string nodeid, string parentid)
        {
            // Only parentid is checked, and only for null or empty; passing the placeholder GUID
            // lists units whose parent has no B01 row.
            if (parentid == "" || parentid == null)
            {
                return null;
            }

            // ParentCod is the parent's B01 key, or the placeholder when the parent has no B01
            // row, and only units with b01.bjxb0198 = 1 are kept. ParentName is read from
            // PartyMana for the parent code. Because the node link is not filtered, DISTINCT
            // leaves one row per distinct hasChild value when a unit is linked to several nodes.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.DmAbr1 as DmAbr1,a.inpfrq,IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00  and b.bjxb0198=1 " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1)  " +
                            "left join B01 d on c.dmparentcod=d.b00 " +
                            "left join PartyMana as p on d.b00=p.Dmcod " +
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 ) as UnitCod " +
                            "where ParentCod='" + SqlText(parentid) + "'  " +
                            " order by inpfrq";            

                     
            return DataSource.ExecuteQuery(strSQL);
        }
        //根据部门编码获取子部门--干部
        public static DataTable GetChildUnit_gb_T0(string nodeid, string parentid)
        {
            if (parentid == "" || parentid == null)
            {
                return null;
            }

            // The B01_Node_R join restricts both the unit and the hasChild evaluation to the given
            // nodeid, and units are filtered on IsNull(b.bjxb0199,0)=1. The parent itself only
            // needs a B01 row, with no flag or node check.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.DmAbr1 as DmAbr1,a.inpfrq,IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild_gb(r.nodeid,a.dmcod,0) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00 and IsNull(b.bjxb0199,0)=1 " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1)  " +
                            "left join B01 d on c.dmparentcod=d.b00 " +
                            "left join PartyMana as p on d.b00=p.Dmcod " +
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 and nodeid='" + SqlText(nodeid) + "' ) as UnitCod " +
                            "where ParentCod='" + SqlText(parentid) + "'  " +
                            " order by inpfrq";
            return DataSource.ExecuteQuery(strSQL);
        }
        //根据部门编码获取子部门--干部
        public static DataTable GetChildUnit_gb_T1(string nodeid, string parentid)
        {
            if (parentid == "" || parentid == null)
            {
                return null;
            }

            // Builds the same query text as GetChildUnit_gb_T0, so both return the same rows.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.DmAbr1 as DmAbr1,a.inpfrq,IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild_gb(r.nodeid,a.dmcod,0) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00 and IsNull(b.bjxb0199,0)=1 " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1)  " +
                            "left join B01 d on c.dmparentcod=d.b00 " +
                            "left join PartyMana as p on d.b00=p.Dmcod " +
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 and nodeid='" + SqlText(nodeid) + "' ) as UnitCod " +
                            "where ParentCod='" + SqlText(parentid) + "'  " +
                            " order by inpfrq";
            return DataSource.ExecuteQuery(strSQL);
        }
        //根据部门编码和管理的节点来获取子部门，不考虑节点管理范围
        public static DataTable GetChildUnitInNodes(string nodeid, string parentid)
        {
            if (parentid == "" || parentid == null)
            {
                return null;
            }

            // The unit must be linked to nodeid, and ParentCod comes from f. A parent whose B01
            // row lacks bjxb0198 = 1 therefore maps to the placeholder GUID, and its children are
            // listed under the placeholder instead of under that parent's code.
            string strSQL = "select * from " +
                            "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.DmAbr1 as DmAbr1,a.inpfrq,IsNull(f.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild " +
                            "from zb02 a " +
                            "inner join b01 b on a.dmcod=b.b00  and b.bjxb0198=1 " +
                            "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) " +                            
                            "left join B01 d on c.dmparentcod=d.b00 " +
                            "left join PartyMana as p on d.b00=p.Dmcod " +
                            "left join B01 as f on d.B00=f.B00 and f.bjxb0198=1  " +                            
                            "inner join B01_Node_R as r on a.Dmcod = r.B00 and r.NodeID='" + SqlText(nodeid) + "') as UnitCod " +
                            "where ParentCod='" + SqlText(parentid) + "' order by inpfrq";     
            return DataSource.ExecuteQuery(strSQL);
        }

        public static DataTable GetChildUnitInNodes2(string nodeid, string parentid)
        {
            string strSQL;

            if (parentid == "" || parentid == null)
            {

                return null;

            }
            // Chooses the query by whether parentid contains the zero-GUID text, so the root
            // marker matches both with and without braces.
            if (parentid.IndexOf("00000000-0000-0000-0000-000000000000") != -1)
            {
                // Root branch. A parent counts only when it is linked to nodeid and flagged
                // bjxb0198 = 1, so units whose parent falls outside the node come back as roots.
                // The unit itself must also be linked to nodeid.
                strSQL = "select * from " +
                "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.DmAbr1 as DmAbr1,a.inpfrq,IsNull(f.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild " +
                "from zb02 a " +
                "inner join b01 b on a.dmcod=b.b00  and b.bjxb0198=1 " +
                "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) " +
                "left join B01 d on c.dmparentcod=d.b00 and c.dmparentcod in (select b00 from b01_node_r where nodeid='" + SqlText(nodeid) + "') " +
                "left join B01 as f on d.B00=f.B00 and f.bjxb0198=1  " +
                "left join PartyMana as p on d.b00=p.Dmcod " +
                "inner join B01_Node_R as r on a.Dmcod = r.B00 and (r.NodeID='" + SqlText(nodeid) + "')) as UnitCod " +
                "where ParentCod='" + SqlText(parentid) + "' order by inpfrq";
            }
            else
            {
                // Child branch. The node link is a left join with no node filter, so children are
                // listed whatever nodes they are linked to. hasChild is evaluated once per linked
                // node, and with a null node argument when the unit has no link.
                strSQL = "select * from " +
                "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.DmAbr1 as DmAbr1,a.inpfrq,IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild " +
                "from zb02 a " +
                "inner join b01 b on a.dmcod=b.b00  and b.bjxb0198=1 " +
                "inner join zb02_hiber c on a.dmcod=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) " +
                "left join B01 d on c.dmparentcod=d.b00 " +
                "left join PartyMana as p on d.b00=p.Dmcod " +
                " left join b01_node_r as r on r.b00=a.dmcod ) as UnitCod " +
                "where ParentCod='" + SqlText(parentid) + "' order by inpfrq";
            }
            return DataSource.ExecuteQuery(strSQL);
        }




        /// <summary>
        /// Passes the value straight through from the scalar SQL function. A database NULL is
        /// returned as null.
        /// </summary>
        public String GetUnitTypeOfJB005(String B00)
        {
            String strSQL = "select  dbo.GetUnitTypeOfJB005 ('" + SqlText(B00) + "')";
            object result = DataSource.ExecuteScalar(strSQL);
            // The cast expects the scalar function to return text; any other non-null type would
            // throw InvalidCastException.
            String count = result == DBNull.Value ? null : (String)result;
            return count;
        }



        //根据组织id判断该组织是否存在子组织
        public static bool isExistChildUnitByUnitID(string nodeid, string strDmcod) 
        {
            DataTable dtb;
            // Reuses GetChildUnit, so "has children" follows its rule: units with bjxb0198 = 1
            // whose ParentCod equals strDmcod. A null or empty strDmcod makes GetChildUnit return
            // null, which gives false.
            dtb = GetChildUnit(nodeid,strDmcod);
            if (dtb != null && dtb.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //根据部门编码获取所有父级的信息
        //参数：
        //      string strDmCode：部门编码        
        //      string strHiberTableName:当前所在程序的机构层次表的名称
        //      string strCodeTableName:当前所在程序的机构代码表名称
        //      SqlTransaction trans:连接事务
        public static DataTable GetAllParentCodes(string strDmCode, string strHiberTableName, string strCodeTableName, SqlTransaction trans)
        {            	
	        string strSQL ;
	        DataTable dtb = new DataTable();
	        // Joins the hierarchy rows of strDmCode with DmParentLev other than 0 back to the code
	        // table. Each result row is one ancestor's full code row plus DmParentCod and
	        // DmParentLev, lowest level first; for example, hierarchy rows at levels 0, 1 and 2
	        // give two rows, level 1 then level 2. The two table names are spliced in as given, so
	        // they must be valid identifiers.
	        strSQL = "select a.*,b.DmParentCod,b.DmParentLev from " + strCodeTableName + " as a,(select DmParentCod,DmParentLev from " + strHiberTableName + " where DmParentLev <> 0 and DmCod = '" + SqlText(strDmCode) + "') as b where a.DmCod = b.DmParentCod order by b.DmParentLev";
	        // Passes trans through so the query can take part in the caller's transaction.
	        dtb = DataSource.ExecuteQuery(strSQL, trans);
	        return dtb;
        }

        #region 根据组织id来删除本地机构信息

        //判断组织下是否关联机构信息
        public static Boolean IsExistOrganbyUnitID(string unitid)
        {
            DataTable dtb;
            string strSql = "";
            // Returns true when at least one ZB02 code row exists for a D01 entry linked to the
            // unit through D01_B01_R; the whole row set is fetched only to be counted.
            strSql = "select ZB02.* from ZB02 inner join D01 on ZB02.Dmcod = D01.D00 inner join D01_B01_R as DBR on D01.D00 = DBR.D00 where B00='" + SqlText(unitid) + "'";
            dtb = DataSource.ExecuteQuery(strSql);
            if (dtb.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        //通过组织查询机构信息
        public static DataTable GetOrganByUnitID(string nodeid, string unitid)
        {
            DataTable dtb;
            string strSql = "";
            // Returns PartyMana rows only for D01 entries linked both to the unit through
            // D01_B01_R and to the node through D01_Node_R. An entry linked to the unit but not to
            // this node is left out.
            strSql = "select PartyMana.* from PartyMana inner join D01 on PartyMana.Dmcod = D01.D00 inner join D01_B01_R as DBR on PartyMana.Dmcod = DBR.D00 inner join D01_Node_R as DNR on PartyMana.Dmcod = DNR.D00 where DBR.B00='" + SqlText(unitid) + "' and DNR.NodeID='" + SqlText(nodeid) + "'";
            dtb = DataSource.ExecuteQuery(strSql);
            return dtb;
        }

        //通过组织查询下级组织信息
        public static DataTable GetSubUnitsByUnitID(string nodeid, string unitid)
        {
            DataTable dtb;
            string strSql = "";
            // Direct children are found through b01.b0144b, not through zb02_hiber, and only units
            // linked to nodeid are returned. Each row gives b00 and the ZB02 caption under the
            // alias b0101.
            strSql = "select b01.b00,ZB02.Dmcpt as b0101 from b01 inner join ZB02 on B01.B00 = ZB02.Dmcod inner join B01_Node_R as DNR on B01.B00 = DNR.B00 where b01.b0144b='" + SqlText(unitid) + "' and DNR.NodeID='" + SqlText(nodeid) + "'";
            dtb = DataSource.ExecuteQuery(strSql);
            return dtb;
        }

        #endregion

        #region 根据部门代码和本节点获取组织信息
        public static DataTable GetUnitByID(string unitid, string nodeid)
        {
            // parentDmLevcod drops the last three characters of dmlevcod and last3DmLevcod keeps
            // them. For example, 001002003 gives 001002 and 003, while a three-character code such
            // as 001 gives an empty parent part and 001 as its last part.
            string strSQL = "";
            // Builds one flat row for the unit, with columns prefixed by their source table (B01_,
            // B99_, B04_). Each coded field appears twice: the caption under its plain alias and
            // the code under its _Hidden alias. Every lookup is a left join, so a missing code
            // entry gives null instead of dropping the row. B04 joins only rows with B0499 = 1, so
            // more than one such row would give more than one result row.
            strSQL = "select B01.B00 as B01_B00,B01.B0101 as B01_B0101,B01.B0104 as B01_B0104,ZB90_D1660.Dmcpt as B01_D1660,ZB90_D1660.Dmcod as B01_D1660_Hidden,KZ18.Dmcpt as B01_D1681,KZ18.Dmcod as B01_D1681_Hidden,KZ40.Dmcpt as B01_D1689,KZ40.Dmcod as B01_D1689_Hidden, ZB02_B0144B.Dmcod as B01_B0144B_Hidden,ZB02_B0144B.Dmcpt as B01_B0144B, ZB87.Dmcod as B01_B0124_Hidden,ZB87.Dmcpt as B01_B0124, ZB04.Dmcod as B01_B0131_Hidden,ZB04.Dmcpt as B01_B0131, GBT4754.Dmcod as B01_B0134_Hidden,GBT4754.Dmcpt as B01_B0134, ZB03.Dmcod as B01_B0127_Hidden,ZB03.Dmcpt as B01_B0127, ZB01.Dmcod as B01_B0117_Hidden,ZB01.Dmcpt as B01_B0117, ZB015.Dmcod as B01_B01036_Hidden,ZB015.Dmcpt as B01_B01036, B01.B0194 as B01_B0194, B01.B0137 as B01_B0137, B01.B0161 as B01_B0161, B01.B0191 as B01_B0191, ZB88.Dmcod as B99_B9901_Hidden,ZB88.Dmcpt as B99_B9901, ZB89.Dmcod as B99_B9904_Hidden,ZB89.Dmcpt as B99_B9904, ZB90.Dmcod as B99_B9907_Hidden,ZB90.Dmcpt as B99_B9907, ZB91.Dmcod as B99_B9911_Hidden,ZB91.Dmcpt as B99_B9911, BJ087.Dmcod as B99_B9914_Hidden,BJ087.Dmcpt as B99_B9914, KZ22.Dmcpt as B99_B9917,KZ22.Dmcod as B99_B9917_Hidden, B99.B9921 as B99_B9921,B99.B9924 as B99_B9924, B99.B9931 as B99_B9931,B99.B9934 as B99_B9934,B04.B0407 B04_B0407,B04.B0404 B04_B0404, B99.B9927 as B99_B9927,B99.B9936 as B99_B9936,B99.B9937 as B99_B9937,B99.B9938 as B99_B9938,ZB02.dmlevcod as dmlevcod,substring(ZB02.dmlevcod,1,case when len(ZB02.dmlevcod)-3>0 then len(ZB02.dmlevcod)-3 else 0 end) as parentDmLevcod,substring(ZB02.dmlevcod,len(ZB02.dmlevcod)-2,case when len(ZB02.dmlevcod)>0 then len(ZB02.dmlevcod) else 0 end) as last3DmLevcod,BJP12.Dmcod as B01_BP0102_Hidden,BJP12.Dmcpt as B01_BP0102,BJXB0177_BJ087.Dmcod as B01_BJXB0177_hidden,BJXB0177_BJ087.Dmcpt as B01_BJXB0177,B01.PB01A25 as B01_PB01A25 " +
            " from B01 " +
            " inner join ZB02 on B01.B00=ZB02.Dmcod " +
            " inner join B01_Node_R as BNR on B01.B00 = BNR.B00 " +
            " left join B99 on B01.B00 = B99.B00" +
            " left join ZB02 as ZB02_B0144B on B01.B0144B = ZB02_B0144B.Dmcod " +
            " left join ZB015 on B01.B01036 = ZB015.Dmcod " +
            " left join ZB87 on B01.B0124 = ZB87.Dmcod " +
            " left join ZB04 on B01.B0131 = ZB04.Dmcod " +
            " left join B04 on B01.B00 = B04.B00 and B04.B0499 =1 " +
            " left join gbt4754 on B01.B0134 = GBT4754.Dmcod " +
            " left join ZB03 on B01.B0127 = ZB03.Dmcod " +
            " left join ZB01 on B01.B0117 = ZB01.Dmcod " +
            " left join ZB88 on B99.B9901 = ZB88.Dmcod " +
            " left join ZB89 on B99.B9904 = ZB89.Dmcod " +
            " left join ZB90 on B99.B9907 = ZB90.Dmcod " +
            " left join ZB91 on B99.B9911 = ZB91.Dmcod " +
            " left join BJ087 on B99.B9914 = BJ087.Dmcod " +
            " left join KZ22 on B99.B9917 = KZ22.Dmcod " +
            " left join BJP12 on B01.BP0102 = BJP12.Dmcod " +
            " left join BJ087 BJXB0177_BJ087 on B01.BJXB0177 = BJXB0177_BJ087.Dmcod " +
            " left join ZB90 ZB90_D1660 on B01.D1660 = ZB90_D1660.Dmcod " +
            " left join KZ18 on B01.D1681 = KZ18.Dmcod "+
            " left join KZ40 on B01.D1689 = KZ40.Dmcod "+
            " where B01.B00='" + SqlText(unitid) + "'  and B01.bjxb0198=1 " ;

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            // Stores a log string built from row 0 into the shared static field; this call is made
            // whatever the row count.
            strLogOldB01B99 = CodeSimple.getLogStringByDataTable(dt,0);

            return dt;
        }

        #region 生成更新排序号的语句
        public static string updateinpfrq(string dmcod,string inpfrq)
        {
            // Parses with NumberStyles.Number and the invariant culture, then prints back
            // invariantly, so the spliced value is a plain number with a dot separator; for
            // example "1,234.50" becomes 1234.50. A value that does not parse throws
            // FormatException, and null throws ArgumentNullException, before any SQL is built.
            string sortValue = decimal.Parse(inpfrq, NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            // The statement is only returned here; running it is left to the caller.
            string strSQL = "update  zb02 set inpfrq=" + sortValue + " where dmcod='"+SqlText(dmcod)+"'";
            return strSQL;
        }
        #endregion
        #endregion

        #region 根据组织名称判断是否存在
        public static string isExistByName(string nodeid, string unitname,string unitnameJian,string upId)
        {
            // A null or empty upId becomes Guid.Empty in its default unbraced form, which the
            // short-name check then compares with zh.dmparentcod.
            if (string.IsNullOrEmpty(upId))
            {
                upId = Guid.Empty+"";
            }
            // The full name Dmcpt must be unique among all units linked to the node, whatever
            // their parent. A match returns "unitnameEcho" without checking the short name.
            string strSQL="select dmcod from zb02 inner join B01 on zb02.dmcod = B01.B00  inner join B01_Node_R as r on ZB02.Dmcod = r.B00 and r.NodeID ='"+SqlText(nodeid)+"' where Dmcpt ='"+SqlText(unitname)+"'";
            DataTable dtb = DataSource.ExecuteQuery(strSQL);
            if(dtb.Rows.Count > 0)
            {
                return "unitnameEcho";
            }
            else
            {
                // The short name Dmabr1 only has to be unique among units whose hierarchy row
                // names upId as parent, so units under different parents may share it. "False"
                // means neither check matched.
                strSQL = "select zh.dmcod from zb02 inner join B01 on zb02.dmcod = B01.B00  inner join B01_Node_R as r on ZB02.Dmcod = r.B00 and r.NodeID ='"+SqlText(nodeid)+"' inner join zb02_hiber zh on zb02.dmcod=zh.dmcod  where Dmabr1 ='"+SqlText(unitnameJian)+"' and zh.dmparentcod='"+SqlText(upId)+"'";
                dtb = DataSource.ExecuteQuery(strSQL);
                if(dtb.Rows.Count >0)
                {
                    return "unitnameJianEcho";
                }
                else
                {
                    return "False";
                }
            }
        }

        public static string isExistByNameExceptself(string nodeid, string unitname,string unitnameJian, string unitid,string upId)
        {
            // Only an empty string is replaced. A null upId goes through SqlText as null, so the
            // parent literal ends up as ''.
            if("" == upId)
            {
                upId = "00000000-0000-0000-0000-000000000000";
            }
            // Runs the same two checks as isExistByName, but each one excludes the unit's own row
            // through unitid, so a unit keeps its current names without reporting a clash with
            // itself. This full-name query also requires a zb02_hiber row for the matching unit.
            string strSQL="select zb02.dmcod from zb02 inner join B01 on zb02.dmcod = B01.B00  inner join B01_Node_R as r on ZB02.Dmcod = r.B00 and r.NodeID ='"+SqlText(nodeid)+"' inner join zb02_hiber zh on zb02.dmcod=zh.dmcod  where Dmcpt ='"+SqlText(unitname)+"' and zb02.dmcod <> '" + SqlText(unitid) + "'";
            DataTable dtb = DataSource.ExecuteQuery(strSQL);
            if(dtb.Rows.Count > 0)
            {
                return "unitnameEcho";
            }
            else
            {
                strSQL = "select zb02.dmcod from zb02 inner join B01 on zb02.dmcod = B01.B00  inner join B01_Node_R as r on ZB02.Dmcod = r.B00 and r.NodeID ='"+SqlText(nodeid)+"' inner join zb02_hiber zh on zb02.dmcod=zh.dmcod  where Dmabr1 ='"+SqlText(unitnameJian)+"' and zb02.dmcod <> '"+SqlText(unitid)+"' and zh.dmparentcod='"+SqlText(upId)+"'";
                dtb = DataSource.ExecuteQuery(strSQL);
                if(dtb.Rows.Count >0)
                {
                    return "unitnameJianEcho";
                }
                else
                {
                    return "False";
                }
            }
        }
        #endregion

        #region 根据组织名称返回组织
        public static DataTable GetUnitByName(string unitname, string nodeid)
        {
            string strSQL = "";
            // Prefix match on b0101, so an empty unitname matches every unit linked to the node.
            // Only b00 is returned.
            strSQL = "select b01.b00 from b01 inner join B01_Node_R as BNR on B01.B00 = BNR.B00 where b0101 like '" + SqlText(unitname) + "%' and BNR.NodeID = '" + SqlText(nodeid) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSQL);
            return dt;
        }
        #endregion
    }
}
