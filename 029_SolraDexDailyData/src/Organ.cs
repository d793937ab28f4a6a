/*
 * Reads organization data for tree and detail views by sending fixed parameterized SQL through
 * DataSource.ExecuteQuery, returning either the DataTable or one looked-up name. The child queries
 * all select from the same derived table of organs with their parent code, level and child flag,
 * differing only in the D0121 filter. The Top queries do the same for organs without a matched
 * parent under a given node and its direct children. Every argument reaches SQL through
 * CreateParameter, and any database failure surfaces as the ApplicationException raised by
 * DataSource.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Daily.Data
{
    public class Organ
    {
        /// <summary>
        /// A null value is sent as an empty string rather than DBNull, so a null id is compared
        /// against '' in SQL and matches no non-empty code.
        /// </summary>
        private static SqlParameter CreateParameter(string name, string value)
        {
            return new SqlParameter(name, (object)value ?? string.Empty);
        }

        //以节点+机构编码作为查询条件，查询出基本信息人员表
        public static DataTable GetOrganD01(string organid,string nodeid)
        {
            // The inner joins drop the organ entirely when it lacks a PartyMana row or a
            // D01_Node_R link; the left joins keep it and leave code names null. Style 20 cut to
            // 10 characters gives D0144 as yyyy-mm-dd. For dmlevcod 001002003 (length 9),
            // parentDmLevcod is the first 6 characters, 001002, and last3DmLevcod starts at
            // position 7, giving 003.
            String sql = "select D01.D0101 as D01_D0101,"
          + "D01.D0104 as D01_D0104, "
          + "ZB62.Dmcod as D01_D0121_Hidden,ZB62.Dmcpt as D01_D0121, "
          + "ZB95.Dmcod as D01_D0122_Hidden,ZB95.Dmcpt as D01_D0122, "
          + "D01.BJXD0104 as D01_BJXD0104,"
          + "D01.BJXD0105 as D01_BJXD0105, "
          + "D01.BJXD0102 as D01_BJXD0102,"
          + "D01.BJXD0103 as D01_BJXD0103, "
          + "D0127_PartyMana.Dmcod as D01_D0127_Hidden,"
          + "D0127_PartyMana.Dmcpt as D01_D0127, "
          + "D0134_PartyMana.Dmcod as D01_D0134_Hidden,"
          + "D0134_PartyMana.Dmcpt as D01_D0134, "
          + "convert(varchar(10),D01.D0144,20) as D01_D0144,"
          + "D01.D0147 as D01_D0147, "
          + "D01.D0151 as D01_D0151,"
          + "D01.BJXD0111 as D01_BJXD0111,"
          + " PM.dmlevcod as dmlevcod,"
          + " substring(PM.dmlevcod,1,len(PM.dmlevcod)-3) as parentDmLevcod,"
          + " substring(PM.dmlevcod,len(PM.dmlevcod)-2,len(PM.dmlevcod)) as last3DmLevcod "
          + "from D01 inner join PartyMana on D01.D00 = PartyMana.Dmcod "
          + "inner join D01_Node_R as DNR on D01.D00= DNR.D00 "
          + "left join ZB62 on D01.D0121 = ZB62.Dmcod "
          + "left join ZB95 on D01.D0122 = ZB95.Dmcod "
          + "left join PartyManaA as D0127_PartyMana on D01.D0127 = D0127_PartyMana.Dmcod "
          + "left join PartyManaA as D0134_PartyMana on D01.D0134 = D0134_PartyMana.Dmcod "
          + "left join PartyMana as PM on d01.d00=PM.dmcod "
          + "where D01.D00=@organid and (DNR.NodeID =@nodeid or dbo.IsParentChildNode(@nodeid,DNR.NodeID) = 1)";
            // The organ matches through each D01_Node_R link whose node equals nodeid or for which
            // dbo.IsParentChildNode returns 1; with no distinct, several such links give several
            // rows.
            DataTable dt=DataSource.ExecuteQuery(sql, CreateParameter("@organid", organid), CreateParameter("@nodeid", nodeid));
           
            return dt;
        }
            

        public static string GetOrgDmAbr1ByID(string OrgID)
        {

            string sql = "";
            string sName = "";
            DataTable drDT = null;
            DataRow drDr = null;
            // Appending an empty string makes a null OrgID equal to the empty string, so both skip
            // the query and return an empty name.
            if (OrgID + "" != "")
            {
                sql = "select DmAbr1 from PartyMana where DmCod = @OrgID";
                drDT = DataSource.ExecuteQuery(sql, CreateParameter("@OrgID", OrgID));
                if (drDT != null && drDT.Rows.Count > 0)
                {
                    drDr = drDT.Rows[0];
                    // Only the first matching row is read; a DBNull DmAbr1 becomes an empty string
                    // through ToString.
                    sName = drDr["DmAbr1"].ToString();
                }
            }
            return sName;
        }

        public static DataTable GetChildOrgan(string nodeid, string parentid)
        {

            // Only an empty string returns null here; a null id passes on and is sent as an empty
            // string. nodeid does no filtering: the nodeid given to dbo.OrganhasChild below is the
            // D01_Node_R column, not this argument.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }

            // The derived table lets the outer WHERE filter on the ParentCod alias. c limits the
            // hierarchy rows to dmparentlev 0 or 1. When no D01 row matches the parent code,
            // IsNull substitutes a fixed GUID literal, and the Top queries select exactly that
            // literal. distinct folds rows repeated through several node links only while every
            // selected column agrees.
            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,"
            + "a.DmLevCod as DmLevCod,"
            + "a.dmabr1,"
            + "a.Dmabr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,"
            + "a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "dbo.GetOrgLev(a.dmcod) as [Level] ,"
            + "dbo.OrganhasChild(nodeid,a.dmcod) as hasChild "
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on a.Dmcod = r.D00 "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01 d on c.dmparentcod = d.d00 "
            + " left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + ") as OrgCod "
            + "where ParentCod = @parentid order by inpfrq";
            // Children of parentid come back ordered by inpfrq; when there are none the result is
            // an empty table, not null.
            return DataSource.ExecuteQuery(strSql, CreateParameter("@parentid", parentid));
        }

        /// <summary>
        /// Same query as GetChildOrgan, narrowed to organs whose D0121 is exactly 136 or 141.
        /// </summary>
        public static DataTable Get2032ChildOrgan(string nodeid, string parentid)
        {

            if (nodeid == "" || parentid == "")
            {
                return null;
            }

            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,"
            + "a.DmLevCod as DmLevCod,"
            + "a.dmabr1,"
            + "a.Dmabr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,"
            + "a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "dbo.GetOrgLev(a.dmcod) as [Level] ,"
            + "dbo.OrganhasChild(nodeid,a.dmcod) as hasChild"
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on a.Dmcod = r.D00 "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01 d on c.dmparentcod = d.d00 "
            + " left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + ") as OrgCod "
            + "where d0121 in('136','141') and ParentCod = @parentid order by inpfrq";
            return DataSource.ExecuteQuery(strSql, CreateParameter("@parentid", parentid));
        }

        /// <summary>
        /// Same as GetChildOrgan, but keeps only D0121 codes beginning with 1; a null D0121 fails
        /// the LIKE and is dropped.
        /// </summary>
        public static DataTable Get2031dfChildOrgan(string nodeid, string parentid)
        {

            if (nodeid == "" || parentid == "")
            {
                return null;
            }

            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,"
            + "a.DmLevCod as DmLevCod,"
            + "a.dmabr1,"
            + "a.Dmabr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,"
            + "a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "dbo.GetOrgLev(a.dmcod) as [Level] ,"
            + "dbo.OrganhasChild(nodeid,a.dmcod) as hasChild"
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on a.Dmcod = r.D00 "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01 d on c.dmparentcod = d.d00 "
            + " left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + ") as OrgCod "
            + "where d0121 like('1%') and ParentCod = @parentid order by inpfrq";
            return DataSource.ExecuteQuery(strSql, CreateParameter("@parentid", parentid));
        }

        /// <summary>
        /// Keeps D0121 codes beginning with 1, 2 or 3, so for the same parent it returns a superset
        /// of the Get2031dfChildOrgan rows.
        /// </summary>
        public static DataTable Get2031dzChildOrgan(string nodeid, string parentid)
        {

            if (nodeid == "" || parentid == "")
            {
                return null;
            }

            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,"
            + "a.DmLevCod as DmLevCod,"
            + "a.dmabr1,"
            + "a.Dmabr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,"
            + "a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "dbo.GetOrgLev(a.dmcod) as [Level] ,"
            + "dbo.OrganhasChild(nodeid,a.dmcod) as hasChild"
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on a.Dmcod = r.D00 "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01 d on c.dmparentcod = d.d00 "
            + " left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + ") as OrgCod "
            + "where (d0121 like('1%') or d0121 like('2%') or d0121 like('3%')) and ParentCod = @parentid order by inpfrq";
            return DataSource.ExecuteQuery(strSql, CreateParameter("@parentid", parentid));
        }

        /// <summary>
        /// NOT LIKE '3%' drops codes beginning with 3. Because NOT of an unknown comparison stays
        /// unknown in SQL, rows with a null D0121 are dropped as well.
        /// </summary>
        public static DataTable Get2031jcChildOrgan(string nodeid, string parentid)
        {

            if (nodeid == "" || parentid == "")
            {
                return null;
            }

            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,"
            + "a.DmLevCod as DmLevCod,"
            + "a.dmabr1,"
            + "a.Dmabr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,"
            + "a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "dbo.GetOrgLev(a.dmcod) as [Level] ,"
            + "dbo.OrganhasChild(nodeid,a.dmcod) as hasChild"
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on a.Dmcod = r.D00 "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01 d on c.dmparentcod = d.d00 "
            + " left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + ") as OrgCod "
            + "where not d0121 like('3%') and ParentCod = @parentid order by inpfrq";
            return DataSource.ExecuteQuery(strSql, CreateParameter("@parentid", parentid));
        }


        /// <summary>
        /// Top-level organs under nodeid. m keeps organs linked either to that node or to a node
        /// whose Parentid is that node, one level down only. Level comes from D01_Function.OrgLev
        /// rather than dbo.GetOrgLev. There is no empty-id check, so a null nodeid is queried as an
        /// empty string.
        /// </summary>
        public static DataTable GetTopOrganUnderAll(string nodeid)
        {
            // The parent join only counts a parent linked to a node in the same set. An organ
            // whose parent sits outside nodeid and its direct children therefore gets the fixed
            // GUID as ParentCod and is listed here as top-level.
            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "e.OrgLev as [Level],"
            + "dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild"
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on b.d00 = r.D00 "
            + "inner join z_nodetree as m on r.nodeid = m.nodeid "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01_Node_R d on c.dmparentcod = d.d00 "
            + " and d.NodeID in (select nodeid from z_nodetree where NodeID = @nodeid or Parentid = @nodeid) "
            + "left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "   
            + "where m.NodeID = @nodeid or m.Parentid = @nodeid "
            + ") as OrgCod "
            + "where ParentCod = '{00000000-0000-0000-0000-000000000000}' order by inpfrq";
            // hasChild is computed per linked node r.nodeid, so an organ linked to both nodeid and
            // a child node can appear in two rows when those flags differ.
            return DataSource.ExecuteQuery(strSql, CreateParameter("@nodeid", nodeid));
        }
        /// <summary>
        /// Same top-level query as GetTopOrganUnderAll, kept to D0121 codes beginning with 1.
        /// </summary>
        public static DataTable GetTopdfOrganUnderAll(string nodeid)
        {
            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "e.OrgLev as [Level],"
            + "dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild"
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on b.d00 = r.D00 "
            + "inner join z_nodetree as m on r.nodeid = m.nodeid "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01_Node_R d on c.dmparentcod = d.d00 "
            + " and d.NodeID in (select nodeid from z_nodetree where NodeID = @nodeid or Parentid = @nodeid) "
            + "left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + "where m.NodeID = @nodeid or m.Parentid = @nodeid "
            + ") as OrgCod "
            + "where d0121 like('1%') and ParentCod = '{00000000-0000-0000-0000-000000000000}' order by inpfrq";
            return DataSource.ExecuteQuery(strSql, CreateParameter("@nodeid", nodeid));
        }
        /// <summary>
        /// Keeps only D0121 codes beginning with 3, unlike Get2031dzChildOrgan, which also accepts
        /// codes beginning with 1 and 2.
        /// </summary>
        public static DataTable GetTopdzOrganUnderAll(string nodeid)
        {
            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.dmAbr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + "a.Flag as Flag,a.inpfrq,"
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,"
            + "p.Dmcpt as ParentName,"
            + "e.OrgLev as [Level],"
            + "dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild"
            + ",e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on b.d00 = r.D00 "
            + "inner join z_nodetree as m on r.nodeid = m.nodeid "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01_Node_R d on c.dmparentcod = d.d00 "
            + " and d.NodeID in (select nodeid from z_nodetree where NodeID = @nodeid or Parentid = @nodeid) "
            + "left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + "where m.NodeID = @nodeid or m.Parentid = @nodeid "
            + ") as OrgCod "
            + "where d0121 like('3%') and ParentCod = '{00000000-0000-0000-0000-000000000000}' order by inpfrq";
            return DataSource.ExecuteQuery(strSql, CreateParameter("@nodeid", nodeid));
        }
        /// <summary>
        /// Complement of GetTopdzOrganUnderAll except for nulls: codes beginning with 3 are
        /// dropped, and a null D0121 is dropped too, because NOT LIKE on null is not true.
        /// </summary>
        public static DataTable GetTopjcOrganUnderAll(string nodeid)
        {
            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod, a.dmAbr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + " a.Flag as Flag,a.inpfrq, "
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod, "
            + "p.Dmcpt as ParentName, "
            + "e.OrgLev as [Level],"
            + "dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,"
            + " e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on b.d00 = r.D00 "
            + "inner join z_nodetree as m on r.nodeid = m.nodeid "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01_Node_R d on c.dmparentcod = d.d00 "
            + " and d.NodeID in (select nodeid from z_nodetree where NodeID = @nodeid or Parentid = @nodeid) "
            + "left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + "where m.NodeID = @nodeid or m.Parentid = @nodeid "
            + ") as OrgCod "
            + "where not d0121 like('3%') and ParentCod = '{00000000-0000-0000-0000-000000000000}' order by inpfrq";
            return DataSource.ExecuteQuery(strSql, CreateParameter("@nodeid", nodeid));
            
        }
        /// <summary>
        /// Same top-level query, narrowed to organs whose D0121 equals the exact code 123.
        /// </summary>
        public static DataTable GetBJTopOrganUnderAll(string nodeid)
        {
            string strSql = "select * from "
            + "(select distinct a.Dmcod as Dmcod,"
            + "a.DmLevCod as DmLevCod, a.dmAbr1 as Dmcpt,"
            + "b.D0121 as D0121,"
            + "ZB62_D0121.DmCpt as D0121_DmCpt,"
            + " a.Flag as Flag,a.inpfrq, "
            + "IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod, "
            + "p.Dmcpt as ParentName, "
            + "e.OrgLev as [Level],"
            + "dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,"
            + " e.OrgTypeOfjB006 as otype "
            + "from partymana a "
            + "inner join d01 b on a.dmcod = b.d00 "
            + "inner join D01_Node_R as r on b.d00 = r.D00 "
            + "inner join z_nodetree as m on r.nodeid = m.nodeid "
            + "inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join D01_Node_R d on c.dmparentcod = d.d00 "
            + " and d.NodeID in (select nodeid from z_nodetree where NodeID = @nodeid or Parentid = @nodeid) "
            + "left join PartyMana as p on d.d00 = p.Dmcod "
            + "left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
            + "left join D01_Function as e on a.dmcod = e.D00 "
            + "where m.NodeID = @nodeid or m.Parentid = @nodeid "
            + ") as OrgCod "
            + "where D0121 ='123' and ParentCod = '{00000000-0000-0000-0000-000000000000}' order by inpfrq";
            // As in the other Top queries, an organ whose parent was matched within the node set
            // never appears here, even when it carries this code.
            return DataSource.ExecuteQuery(strSql, CreateParameter("@nodeid", nodeid));

        }
    }
}
