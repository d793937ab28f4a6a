/*
 * Builds SQL statements for organisation lookups and runs each one through
 * DataSource.ExecuteQuery, returning the resulting DataTable. Every value placed in a statement
 * first passes through SqlText and is then put between single quotes, and every query keeps only
 * rows with canMana=1. The child-organ methods share one derived-table query that works out each
 * organisation's parent code, then keep rows whose parent matches parentid; they differ only in
 * their D0121 filter. The top-organ methods share another query that treats an organisation as
 * top-level when no parent is found among the given node and its direct children. The methods are
 * static and hold no state, so they can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb;

namespace SolraDex.Dyzhcx.Data.Organ
{
	/// <summary>
	/// Organ 党员库工具类。
	/// </summary>
	public class Organ
	{
		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
		/// O'Neil becomes O''Neil. A null comes back as null, and C# string concatenation turns it
		/// into nothing, so the statement receives an empty literal ''.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Returns the D01 data for organid. Each looked-up code comes as a pair: the _Hidden alias
		/// carries the code and the plain alias carries its caption. A row is kept only when its
		/// D01_Node_R link is nodeid itself or dbo.IsParentChildNode(nodeid, link) returns 1. No
		/// distinct is applied, so an organisation linked to several qualifying nodes comes back
		/// once per link.
		/// </summary>
		public static DataTable GetOrganD01(string organid,string nodeid)
		{
			string sql;
            // Inner joins on PartyMana and D01_Node_R drop the organisation when either row is
            // missing, while a missing lookup row only leaves its columns null. Style 20 cut to
            // varchar(10) keeps only the yyyy-mm-dd part. For a dmlevcod of 001002003 (length 9),
            // parentDmLevcod is characters 1 to 6, giving 001002, and last3DmLevcod starts at 7,
            // giving 003. dmlevcod is expected to have at least three characters, because a
            // negative length makes substring raise an error.
            sql = "select D01.D0101 as D01_D0101,D01.D0104 as D01_D0104, " +
            " ZB62.Dmcod as D01_D0121_Hidden,ZB62.Dmcpt as D01_D0121, " +
            " ZB95.Dmcod as D01_D0122_Hidden,ZB95.Dmcpt as D01_D0122, " +
            " D01.BJXD0104 as D01_BJXD0104,D01.BJXD0105 as D01_BJXD0105, " +
            " D01.BJXD0102 as D01_BJXD0102,D01.BJXD0103 as D01_BJXD0103, " +
            " D0127_PartyMana.Dmcod as D01_D0127_Hidden,D0127_PartyMana.Dmcpt as D01_D0127, " +
            " D0134_PartyMana.Dmcod as D01_D0134_Hidden,D0134_PartyMana.Dmcpt as D01_D0134, " +
            " convert(varchar(10),D01.D0144,20) as D01_D0144,D01.D0147 as D01_D0147, " +
            " D01.D0151 as D01_D0151,D01.BJXD0111 as D01_BJXD0111, " +
            " PM.dmlevcod as dmlevcod, substring(PM.dmlevcod,1,len(PM.dmlevcod)-3) as parentDmLevcod, " +
            " substring(PM.dmlevcod,len(PM.dmlevcod)-2,len(PM.dmlevcod)) as last3DmLevcod " +
            " from D01 inner join PartyMana on D01.D00 = PartyMana.Dmcod inner join D01_Node_R as DNR on D01.D00= DNR.D00 " +
            " left join ZB62 on D01.D0121 = ZB62.Dmcod  left join ZB95 on D01.D0122 = ZB95.Dmcod " +
            " left join PartyManaA as D0127_PartyMana on D01.D0127 = D0127_PartyMana.Dmcod " +
            " left join PartyManaA as D0134_PartyMana on D01.D0134 = D0134_PartyMana.Dmcod " +
            " left join PartyMana as PM on d01.d00=PM.dmcod " +
            " where partyMana.canMana=1 and D01.D00='" + SqlText(organid) + "' and (DNR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',DNR.NodeID) = 1)";
			return DataSource.ExecuteQuery(sql);
		}
		
		/// <summary>
		/// Returns the DmAbr1 of the canMana=1 PartyMana row whose DmCod is OrgID. It returns an
		/// empty string when OrgID is null or empty, when the query yields null, or when no row
		/// matches.
		/// </summary>
		public static string GetOrgDmAbr1ByID(string OrgID)
		{
			string DmAbr1 = "";
			string sql = "";
			DataTable dt = null;
			DataRow dr = null;
			// Appending "" turns null into "", so this one test skips the query for both null and
			// empty ids.
			if(OrgID + ""!= "")
			{
				sql = "select DmAbr1 from PartyMana where canMana=1 and DmCod = '" + SqlText(OrgID) + "'";
				dt = DataSource.ExecuteQuery(sql);
				if(dt != null && dt.Rows.Count > 0)
				{
					// Only the first row is read if more than one row matches DmCod.
					dr = dt.Rows[0];
					DmAbr1 = dr["DmAbr1"].ToString();
				}
			}
			return DmAbr1 ;
		}
		/// <summary>
		/// 获取机构的直接下级D01表信息
		/// </summary>
        public static DataTable GetChildOrgan(string nodeid, string parentid)
		{
			// Only empty strings are rejected here; null passes, since null == "" is false.
			// Callers must expect null, not an empty table, for empty input.
			if(nodeid == "" ||  parentid == "")
			{
				return null ;
			}
			// The inner select works out ParentCod for each organisation from its partymana_hiber
			// rows at dmparentlev 0 or 1. A parent code with no D01 row becomes the placeholder
			// GUID through IsNull, and distinct folds identical rows. Wrapping the select in a
			// derived table lets the outer where filter on the ParentCod alias, which a where
			// inside the same select could not reference. As a result only direct children of
			// parentid remain, ordered by inpfrq.
			string sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
				"a.dmabr1,a.Dmabr1 as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt," +
"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod," +
                "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild ,e.OrgTypeOfjB006 as otype" +
				" from partymana a inner join d01 b on a.dmcod = b.d00 " +
                " inner join D01_Node_R as r on a.Dmcod = r.D00  " +
			" inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1)" +
			" left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod " +
			" left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
"where a.canMana=1) as OrgCod where ParentCod = '" + SqlText(parentid) +
				"' order by inpfrq";
			return DataSource.ExecuteQuery(sql);
		}
		/// <summary>
		/// 获取机构的直接下级D01表信息
		/// </summary>
        public static DataTable Get2032ChildOrgan(string nodeid, string parentid)
        {
            // Uses the same guard as GetChildOrgan, so empty input again returns null.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            // The query is identical to GetChildOrgan's except for the outer filter, which also
            // requires d0121 to be exactly 136 or 141. A null d0121 never matches the in list.
            string sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
                "a.dmabr1,a.Dmabr1 as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt," +
"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod," +
                "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype" +
                " from partymana a inner join d01 b on a.dmcod = b.d00 " +
                " inner join D01_Node_R as r on a.Dmcod = r.D00  " +
            " inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1)" +
            " left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod " +
            " left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
"where a.canMana=1) as OrgCod where d0121 in('136','141') and ParentCod = '" + SqlText(parentid) +
                "' order by inpfrq";
            return DataSource.ExecuteQuery(sql);
        }
		/// <summary>
		/// 获取机构的直接下级D01表信息
		/// </summary>
        public static DataTable Get2031dfChildOrgan(string nodeid, string parentid)
        {
            // Uses the same guard as GetChildOrgan.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            // The query matches GetChildOrgan's, with the outer filter narrowed to d0121 values
            // starting with 1. For example, 136 is kept and 210 is dropped.
            string sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
                "a.dmabr1,a.Dmabr1 as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt," +
"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod," +
                "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype" +
                " from partymana a inner join d01 b on a.dmcod = b.d00 " +
                " inner join D01_Node_R as r on a.Dmcod = r.D00  " +
            " inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1)" +
            " left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod " +
            " left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
"where a.canMana=1) as OrgCod where d0121 like('1%') and ParentCod = '" + SqlText(parentid) +
                "' order by inpfrq";
            return DataSource.ExecuteQuery(sql);
        }
		/// <summary>
		/// 获取机构的直接下级D01表信息
		/// </summary>
        public static DataTable Get2031dzChildOrgan(string nodeid, string parentid)
        {
            // Uses the same guard as GetChildOrgan.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            // Keeps d0121 values starting with 1, 2 or 3; for example, 210 and 305 pass while 410
            // does not. A null d0121 fails all three like tests and is dropped.
            string sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
                "a.dmabr1,a.Dmabr1 as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt," +
"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod," +
                "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype" +
                " from partymana a inner join d01 b on a.dmcod = b.d00 " +
                " inner join D01_Node_R as r on a.Dmcod = r.D00  " +
            " inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1)" +
            " left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod " +
            " left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
"where a.canMana=1) as OrgCod where (d0121 like('1%') or d0121 like('2%') or d0121 like('3%')) and ParentCod = '" + SqlText(parentid) +
                "' order by inpfrq";
            return DataSource.ExecuteQuery(sql);
        }
		/// <summary>
		/// 获取机构的直接下级D01表信息
		/// </summary>
        public static DataTable Get2031jcChildOrgan(string nodeid, string parentid)
        {
            // Uses the same guard as GetChildOrgan.
            if (nodeid == "" || parentid == "")
            {
                return null;
            }
            // The not ... like '3%' test drops codes starting with 3. Because NOT applied to an
            // unknown result stays unknown, rows with a null d0121 are dropped as well.
            string sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
                "a.dmabr1,a.Dmabr1 as Dmcpt,b.D0121 as D0121,ZB62_D0121.DmCpt as D0121_DmCpt," +
"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod," +
                "p.Dmcpt as ParentName,dbo.GetOrgLev(a.dmcod) as [Level] ,dbo.OrganhasChild(nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype" +
                " from partymana a inner join d01 b on a.dmcod = b.d00 " +
                " inner join D01_Node_R as r on a.Dmcod = r.D00  " +
            " inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1)" +
            " left join D01 d on c.dmparentcod = d.d00  left join PartyMana as p on d.d00 = p.Dmcod " +
            " left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
                "where a.canMana=1) as OrgCod where not d0121 like('3%') and ParentCod = '" + SqlText(parentid) +
                "' order by inpfrq";
            return DataSource.ExecuteQuery(sql);
        }
/// <summary>
/// Returns organisations attached to nodeid, or to its direct children in z_nodetree, that have no
/// parent inside that same node set. Unlike the child queries, Level comes from
/// D01_Function.OrgLev, and hasChild is given the row's own r.nodeid. There is no empty-input
/// guard: an empty nodeid simply matches z_nodetree rows whose NodeID or Parentid is empty.
/// </summary>
public static DataTable GetTopOrganUnderAll(string nodeid)
		{
			string sql;
			// The parent join on D01_Node_R d succeeds only when the parent is linked to a node in
			// the set. A parent found only outside the set leaves d.D00 null, so ParentCod becomes
			// the placeholder and the outer filter keeps that organisation as top-level. For
			// example, with node N and child node C, an organisation under C whose parent sits on
			// N is excluded, while one whose parent sits on an unrelated node is returned.
			sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
					"a.dmAbr1 as Dmcpt,b.D0121 as D0121" +
					",ZB62_D0121.DmCpt as D0121_DmCpt," +
	"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod" +
		",p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype from partymana a inner join d01 b " +
				"on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join z_nodetree as m on r.nodeid = m.nodeid " +
	"inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) " +
	"left join D01_Node_R d on c.dmparentcod = d.d00  " + 
    "and d.NodeID in (select nodeid from z_nodetree where NodeID = '" + SqlText(nodeid) + "' or " +
                    "Parentid = '" + SqlText(nodeid) + "') " +
					"left join PartyMana as p on d.d00 = p.Dmcod " +
			" left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
                    "where a.canMana=1 and (m.NodeID = '" + SqlText(nodeid) + "' or " +
                    "m.Parentid = '" + SqlText(nodeid) + "') ) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' " +
							    "order by inpfrq";
			return DataSource.ExecuteQuery(sql);
		}
		/// <summary>
		/// Works like GetTopOrganUnderAll but keeps only organisations whose d0121 starts with 1.
		/// </summary>
		public static DataTable GetTopdfOrganUnderAll(string nodeid)
		{
			string sql;
			// Only the outer where differs from GetTopOrganUnderAll; the node-set test appears
			// twice, once to scope the parent lookup and once to scope the organisations
			// themselves.
			sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
					"a.dmAbr1 as Dmcpt,b.D0121 as D0121" +
					",ZB62_D0121.DmCpt as D0121_DmCpt," +
	"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod" +
		",p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype from partymana a inner join d01 b " +
				"on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join z_nodetree as m on r.nodeid = m.nodeid " +
	"inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) " +
	"left join D01_Node_R d on c.dmparentcod = d.d00  " + 
    "and d.NodeID in (select nodeid from z_nodetree where NodeID = '" + SqlText(nodeid) + "' or " +
                    "Parentid = '" + SqlText(nodeid) + "') " +
					"left join PartyMana as p on d.d00 = p.Dmcod " +
			" left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
                    "where a.canMana=1 and (m.NodeID = '" + SqlText(nodeid) + "' or " +
                    "m.Parentid = '" + SqlText(nodeid) + "') ) as OrgCod where d0121 like('1%') and ParentCod = '{00000000-0000-0000-0000-000000000000}' " +
							    "order by inpfrq";
			return DataSource.ExecuteQuery(sql);
		}
		/// <summary>
		/// Works like GetTopOrganUnderAll but keeps only d0121 values starting with 3, whereas
		/// Get2031dzChildOrgan accepts the prefixes 1, 2 and 3.
		/// </summary>
		public static DataTable GetTopdzOrganUnderAll(string nodeid)
		{
			string sql;
			sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod," +
					"a.dmAbr1 as Dmcpt,b.D0121 as D0121" +
					",ZB62_D0121.DmCpt as D0121_DmCpt," +
	"a.Flag as Flag,a.inpfrq,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod" +
		",p.Dmcpt as ParentName,e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild,e.OrgTypeOfjB006 as otype from partymana a inner join d01 b " +
				"on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join z_nodetree as m on r.nodeid = m.nodeid " +
	"inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) " +
	"left join D01_Node_R d on c.dmparentcod = d.d00  " + 
    "and d.NodeID in (select nodeid from z_nodetree where NodeID = '" + SqlText(nodeid) + "' or " +
                    "Parentid = '" + SqlText(nodeid) + "') " +
					"left join PartyMana as p on d.d00 = p.Dmcod " +
			" left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
                    "where a.canMana=1 and (m.NodeID = '" + SqlText(nodeid) + "' or " +
                    "m.Parentid = '" + SqlText(nodeid) + "') ) as OrgCod where d0121 like('3%') and ParentCod = '{00000000-0000-0000-0000-000000000000}' " +
							    "order by inpfrq";
			return DataSource.ExecuteQuery(sql);
		}
		/// <summary>
		/// Works like GetTopOrganUnderAll but keeps d0121 values that do not start with 3. As in
		/// Get2031jcChildOrgan, rows with a null d0121 are dropped too.
		/// </summary>
		public static DataTable GetTopjcOrganUnderAll(string nodeid)
		{
			string sql;
			sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod, " +
			" a.dmAbr1 as Dmcpt,b.D0121 as D0121, " +
			" ZB62_D0121.DmCpt as D0121_DmCpt, " +
			" a.Flag as Flag,a.inpfrq, " +
			" IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod, " +
			" p.Dmcpt as ParentName, e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild, e.OrgTypeOfjB006 as otype from partymana a inner join d01 b " +
			" on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join z_nodetree as m on r.nodeid = m.nodeid " +
			" inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) " +
"left join D01_Node_R d on c.dmparentcod = d.d00  " +
                "and d.NodeID in (select nodeid from z_nodetree where NodeID = '" + SqlText(nodeid) + "' or " +
                    "Parentid = '" + SqlText(nodeid) + "') " +
			" left join PartyMana as p on d.d00 = p.Dmcod " +
			" left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
                    "where a.canMana=1 and (m.NodeID = '" + SqlText(nodeid) + "' or " +
                    "m.Parentid = '" + SqlText(nodeid) + "') ) as OrgCod where not d0121 like('3%') and ParentCod = '{00000000-0000-0000-0000-000000000000}' " +
			" order by inpfrq";
			return DataSource.ExecuteQuery(sql);
		}
		/// <summary>
		/// Works like GetTopOrganUnderAll but keeps only organisations whose D0121 is exactly 123.
		/// A null D0121 is excluded.
		/// </summary>
		public static DataTable GetBJTopOrganUnderAll(string nodeid)
		{
			string sql;
			sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod, " +
			" a.dmAbr1 as Dmcpt,b.D0121 as D0121, " +
			" ZB62_D0121.DmCpt as D0121_DmCpt, " +
			" a.Flag as Flag,a.inpfrq, " +
			" IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod, " +
			" p.Dmcpt as ParentName, e.OrgLev as [Level],dbo.OrganhasChild(r.nodeid,a.dmcod) as hasChild, e.OrgTypeOfjB006 as otype from partymana a inner join d01 b " +
			" on a.dmcod = b.d00 inner join D01_Node_R as r on b.d00 = r.D00 inner join z_nodetree as m on r.nodeid = m.nodeid " +
			" inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) " +
"left join D01_Node_R d on c.dmparentcod = d.d00  " +
                "and d.NodeID in (select nodeid from z_nodetree where NodeID = '" + SqlText(nodeid) + "' or " +
                    "Parentid = '" + SqlText(nodeid) + "') " +
			" left join PartyMana as p on d.d00 = p.Dmcod " +
			" left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod left join D01_Function as e on a.dmcod = e.D00 " +
                    "where a.canMana=1 and (m.NodeID = '" + SqlText(nodeid) + "' or " +
                    "m.Parentid = '" + SqlText(nodeid) + "') ) as OrgCod where D0121 ='123' and ParentCod = '{00000000-0000-0000-0000-000000000000}' " +
			" order by inpfrq";
			return DataSource.ExecuteQuery(sql);
		}
	}
}
