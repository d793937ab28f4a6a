/*
 * Reads person rows from table a01 for display and builds one update statement for a01. Every
 * value is put into SQL text after SqlText.Escape doubles its quotes, and the query runs through
 * the static DataSource.ExecuteQuery or ExecuteScalar. The three Gets_ queries share one select
 * list that joins code tables to turn codes into dmcpt captions and adds a tuixiu flag. They
 * differ only in how rows are picked: by an id list, by a branch and its child branches, or by a
 * branch plus a c01 value. GetPersonLstByOrgId sorts one branch by BJXA0113, the column that
 * updateinpfrq's statement sets.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.ezWeb;
using NHibernate;
using SolraDex.DXA.Adapter.Common;

namespace SolraDex.Dyxxgl.Data
{
	public class A01Dao
	{
		/// <summary>
		/// Set once by the constructor. The query methods below go through the static DataSource
		/// helpers rather than this field.
		/// </summary>
		private ISessionFactory factory;
		private ISession session;
		/// <summary>
		/// Fetches the session factory each time an instance is created.
		/// </summary>
		public A01Dao()
		{
			factory = SolraDex.Dyxxgl.Data.DataSource.GetSessionFactory();
		}

        /// <summary>
        /// Returns null when ids holds no non-blank entry. Otherwise it returns one row per
        /// matching A00, and distinct removes duplicates that the joins create.
        /// </summary>
        public DataTable Gets_A01ByIds(string[] ids)
        {
            string wherestr = "";
            for (int i = 0; i < ids.Length; i++)
            {
                // Blank or whitespace-only ids are skipped. A null element would throw on Trim.
                if (ids[i].Trim() != "")
                {
                    wherestr = wherestr + "'" + SqlText.Escape(ids[i].ToString()) + "',";
                }
            }
            if (wherestr.Length != 0)
            {
                // Drops the final comma, so ids {"a"," ","b"} become 'a','b' for the in (...)
                // list.
                if (wherestr.LastIndexOf(',') == wherestr.Length - 1)
                {
                    wherestr = wherestr.Substring(0, wherestr.Length - 1);
                }
            }

            if (wherestr.Trim() == "" || wherestr.Trim() == null)
            {
                return null;
            }
            else
            {
                string sqlstr = "";
                string condition = wherestr;


                // The left joins keep a person even when a code has no caption, and IsNull turns
                // the missing caption into ''. tuixiu is 'True' when BJXA0101 starts with 5.
                sqlstr = "select distinct a01.a00,a01.a0101 as a0101,IsNull(gb22611_A0104.dmcpt,'') as A0104,CONVERT(varchar(10) , A0107, 20) as A0107 ,IsNull(gb3304_A0117.dmcpt,'') as A0117,IsNull(gb4762_A0141.dmcpt,'') as A0141,A01_Function.BJJA08_BJJA0801_Closed  as A0801,A01_Function.BJJA08_BJJA0830_Closed as A0901,IsNull(partymana_BJXA0112.dmcpt,'') as BJXA0112,dbo.D01_C05_A0101(a01.BJXA0112) as D01_C05_A0101, IsNull(BJ050.dmcpt,'') as BJJA9911,case when A01.BJXA0101 like '5%' then 'True' else 'False' end as tuixiu from a01  left join A01_Function on a01.A00 = A01_Function.A00 left join gb22611 as gb22611_A0104 on a01.a0104=gb22611_A0104.dmcod left join gb3304 as gb3304_A0117 on a01.a0117 = gb3304_A0117.dmcod  left join gb4762 as gb4762_A0141 on a01.a0141 = gb4762_A0141.dmcod  left join partymana  as partymana_BJXA0112 on a01.BJXA0112 = partymana_BJXA0112.dmcod  left join BJJA99 on BJJA99.A00 =a01.A00  left join BJ050 on BJ050.dmcod = BJJA99.BJJA9911  left join A31 on A01.A00 = A31.A00  where a01.A00 in (" + condition + ")";
                DataTable Dt = DataSource.ExecuteQuery(sqlstr);
                return Dt;
            }
        }

        /// <summary>
        /// Matches people whose branch BJXA0112 is organid, or whose branch has organid as
        /// DmParentCod in PartyMana_Hiber, and who have status bjxa0111.
        /// </summary>
        public DataTable Gets_A01ByOrganID(string organid, string bjxa0111)
        {
            string sqlstr = "";
            sqlstr = "select distinct a01.a00,a01.a0101 as a0101,IsNull(gb22611_A0104.dmcpt,'') as A0104,CONVERT(varchar(10) , A0107, 20) as A0107 ,IsNull(gb3304_A0117.dmcpt,'') as A0117,IsNull(gb4762_A0141.dmcpt,'') as A0141,A01_Function.BJJA08_BJJA0801_Closed  as A0801,A01_Function.BJJA08_BJJA0830_Closed as A0901,IsNull(partymana_BJXA0112.dmcpt,'') as BJXA0112,dbo.D01_C05_A0101(a01.BJXA0112) as D01_C05_A0101, IsNull(BJ050.dmcpt,'') as BJJA9911,case when A01.BJXA0101 like '5%' then 'True' else 'False' end as tuixiu from a01  left join A01_Function on a01.A00 = A01_Function.A00 left join gb22611 as gb22611_A0104 on a01.a0104=gb22611_A0104.dmcod left join gb3304 as gb3304_A0117 on a01.a0117 = gb3304_A0117.dmcod  left join gb4762 as gb4762_A0141 on a01.a0141 = gb4762_A0141.dmcod  left join partymana  as partymana_BJXA0112 on a01.BJXA0112 = partymana_BJXA0112.dmcod  left join PartyMana_Hiber on PartyMana_Hiber.dmcod = partymana_BJXA0112.dmcod  left join BJJA99 on BJJA99.A00 =a01.A00  left join BJ050 on BJ050.dmcod = BJJA99.BJJA9911  left join A31 on A01.A00 = A31.A00 ";
            if (String.IsNullOrEmpty(organid))
            {
                // where 1=0 returns an empty table that still has every column, rather than null.
                sqlstr = sqlstr + " where 1=0";
            }
            else
            {
                // A null bjxa0111 escapes to null, which concatenates as an empty string, so the
                // filter becomes BJXA0111 = ''.
                sqlstr = sqlstr + " where (a01.BJXA0112 = '" + SqlText.Escape(organid) + "' or PartyMana_Hiber.DmParentCod = '" + SqlText.Escape(organid) + "') and a01.BJXA0111 = '" + SqlText.Escape(bjxa0111) + "'";
            }
            DataTable Dt = DataSource.ExecuteQuery(sqlstr);
            return Dt;
        }
        /// <summary>
        /// Uses the same branch and status filter as Gets_A01ByOrganID, and also joins c01 to keep
        /// only people whose c0117 equals the given value.
        /// </summary>
        public DataTable Gets_A01ByOrganIDJiaoYu(string organid, string bjxa0111,string c0117)
        {
            string sqlstr = "";
            sqlstr = "select distinct a01.a00,a01.a0101 as a0101,IsNull(gb22611_A0104.dmcpt,'') as A0104,CONVERT(varchar(10) , A0107, 20) as A0107 ,IsNull(gb3304_A0117.dmcpt,'') as A0117,IsNull(gb4762_A0141.dmcpt,'') as A0141,A01_Function.BJJA08_BJJA0801_Closed  as A0801,A01_Function.BJJA08_BJJA0830_Closed as A0901,IsNull(partymana_BJXA0112.dmcpt,'') as BJXA0112,dbo.D01_C05_A0101(a01.BJXA0112) as D01_C05_A0101, IsNull(BJ050.dmcpt,'') as BJJA9911,case when A01.BJXA0101 like '5%' then 'True' else 'False' end as tuixiu from a01  left join A01_Function on a01.A00 = A01_Function.A00 left join gb22611 as gb22611_A0104 on a01.a0104=gb22611_A0104.dmcod left join gb3304 as gb3304_A0117 on a01.a0117 = gb3304_A0117.dmcod  left join gb4762 as gb4762_A0141 on a01.a0141 = gb4762_A0141.dmcod  left join partymana  as partymana_BJXA0112 on a01.BJXA0112 = partymana_BJXA0112.dmcod  left join PartyMana_Hiber on PartyMana_Hiber.dmcod = partymana_BJXA0112.dmcod  left join BJJA99 on BJJA99.A00 =a01.A00  left join BJ050 on BJ050.dmcod = BJJA99.BJJA9911  left join A31 on A01.A00 = A31.A00 LEFT JOIN D01  ON a01.BJXA0112 = D01.D00 left join c01 on a01.a00 = c01.a00";
            if (String.IsNullOrEmpty(organid))
            {
                sqlstr = sqlstr + " where 1=0";
            }
            else
            {
                // isnull(c01.c0117,'') lets an empty c0117 match people with no c01 row or a null
                // c0117.
                sqlstr = sqlstr + " where (a01.BJXA0112 = '" + SqlText.Escape(organid) + "' or PartyMana_Hiber.DmParentCod = '" + SqlText.Escape(organid) + "') and a01.BJXA0111 = '" + SqlText.Escape(bjxa0111) + "'and isnull(c01.c0117,'') = '"+SqlText.Escape(c0117) +"'";
            }
            DataTable Dt = DataSource.ExecuteQuery(sqlstr);
            return Dt;
        }
        /// <summary>
        /// Name is a substring match within one branch. top 1 without order by returns any one
        /// match. No match makes ExecuteScalar return null, and the method then returns null.
        /// </summary>
        public String getPersonIdByNameandOrgion(String name, String orgionid)
        {
            
            // Escape only doubles quotes, so any % or _ in name still act as LIKE wildcards.
            string sqlstr = "select top 1 A00  from a01 where BJXA0112='" + SqlText.Escape(orgionid) + "' and A0101 like '%"+SqlText.Escape(name)+"%'";
            object result = DataSource.ExecuteScalar(sqlstr);
            String Dt = result == null ? null : result.ToString();
            return Dt;
        }

        /// <summary>
        /// Returns the branch's people as DataRow objects in an IList, or null when no branch id is
        /// given or the query returns no table.
        /// </summary>
        public IList GetPersonLstByOrgId(string strFlag,string strOrgID)
        {
            if((strFlag??"")=="")
            {
                // A missing or empty status falls back to P1.
                strFlag = "P1";
            }
            if((strOrgID??"")=="")
            {
                return null;
            }
            else
            {
                string strSql = "";
                // Only direct members of the branch are read, with no child branches, ordered by
                // BJXA0113 and then a00. C05_C0504 is computed per person and branch.
                strSql = "select a01.a00,a01.a0101 as a0101,IsNull(gb22611_A0104.dmcpt,'') as A0104,CONVERT(varchar(10) , A0107, 20) as A0107 ,IsNull(gb3304_A0117.dmcpt,'') as A0117,IsNull(gb4762_A0141.dmcpt,'') as A0141,A01_Function.BJJA08_BJJA0801_Closed  as A0801,A01_Function.BJJA08_BJJA0830_Closed as A0901,dbo.C05_C0504(a01.a00,a01.BJXA0112) as C05_C0504 from a01  left join A01_Function on a01.A00 = A01_Function.A00 left join gb22611 as gb22611_A0104 on a01.a0104=gb22611_A0104.dmcod left join gb3304 as gb3304_A0117 on a01.a0117 = gb3304_A0117.dmcod  left join gb4762 as gb4762_A0141 on a01.a0141 = gb4762_A0141.dmcod  where a01.BJXA0111 = '"+SqlText.Escape(strFlag)+"' and a01.BJXA0112 = '"+SqlText.Escape(strOrgID)+"' order by a01.BJXA0113,a01.a00";
                DataTable dt = DataSource.ExecuteQuery(strSql);
                if(dt!=null)
                {
                    int rowCount = dt.Rows.Count;
                    // Sized to the row count, and rows are copied in query order so the sort is
                    // kept.
                    IList coll = new ArrayList(rowCount);
                    for(int i=0; i<rowCount; i++)
                    {
                        coll.Add(dt.Rows[i]);
                    }
                    return coll;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only builds the update text and does not run it. The caller must execute it. The value
        /// goes into BJXA0113, the sort key used above.
        /// </summary>
        public static String updateinpfrq(String dmcod, String inpfrq)
        {
            return "update  A01 set BJXA0113 = '" + SqlText.Escape(inpfrq) + "' where A00 = '" + SqlText.Escape(dmcod) + "'";
        }
	}
}
