/*
 * Builds the branch member lists and the monthly payment sheets from a01, joined to the c04
 * payment rows and to BJJA99. Person ids come in as a string array and are joined into a quoted,
 * comma-separated in list. Year and month are matched against unpadded text made by casting
 * year(c0407) and month(c0407). Each query keeps only status P1, except the single-person history,
 * and orders rows by the length of PartyMana.DmLevCod, then InpFrq, then BJXA0113. Each method
 * returns null without querying when its required input is empty.
 */
using System;
using System.Data;
using SolraDex.ezWeb;
using NHibernate;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.Dyxxgl.Data
{
	public class BJXC0401Dao
	{	
		/// <summary>
		/// Returns null for a null or empty branch id. Otherwise it returns the P1 members of the
		/// branch and of its direct children listed in partymana_hiber.
		/// </summary>
		public DataTable Get_BJXC0411ByOrgId(string strOrgID)
		{
			string strSql = "";
			DataTable dt = null;
			if((strOrgID??"")!="")
			{
                // Age is whole years from a month count, so 30 months gives 30/12 = 2. c04 is
                // joined only on rows with C0499 = 1.
                strSql = "select a01.a00 as selectedid,a0101 as A0101,IsNull(gb22611_A0104.dmcpt,'') as A0104,(ltrim(rtrim(str(datediff(month,A0107,Getdate()) / 12)))+'岁') as A0107,dbo.D01_D0101_FullName(a01.BJXA0112) as BJXA0112,(cast(year(c0407) as varchar(4)) + '年' + cast(month(c0407) as varchar(2)) + '月') as C0407 from a01 left join gb22611 as gb22611_A0104 on a01.a0104 = gb22611_A0104.dmcod left join PartyMana on a01.BJXA0112 = PartyMana.DmCod left join c04 on a01.a00 = c04.a00 and C0499 = 1 where a01.BJXA0111 = 'P1' and (a01.BJXA0112 = '"+SqlText.Escape(strOrgID)+"' or a01.BJXA0112 in (select dmcod from partymana_hiber where dmParentcod = '"+SqlText.Escape(strOrgID)+"')) order by len(PartyMana.DmLevCod),PartyMana.InpFrq,BJXA0113";
				dt=DataSource.ExecuteQuery(strSql);
			}
			return dt;
		}
		
		/// <summary>
		/// Produces one sheet row per P1 person for the given year and month. The base BJJA9901
		/// sets the rate text.
		/// </summary>
		public DataTable Get_DangfeiDengjibiao(string strYear,string strMonth,string[] ids)
		{
			string strSql = "";
			string strA00 = "";
			string strA003 = "";
			DataTable dt = null;
			for(int i=0; i<ids.Length; i++)
			{
				if(ids[i].Trim()!="")
				{
					// Each non-blank id is quoted and escaped, and a comma is added only between
					// entries, so no trailing comma needs trimming.
					strA00 = "'" + SqlText.Escape(ids[i].ToString()) + "'";
					if(strA003 =="")
					{
						strA003 = strA00;
					}
					else
					{
						strA003 = strA003 + "," +strA00;
					}
				}
			}
			strYear  = strYear??"";
			strMonth = strMonth??"";
			// The id list, year and month must all be non-empty, or null is returned.
			if(strA003 !="" && strYear!="" && strMonth!="")
			{
                // Month text must be unpadded, so 3 matches and 03 does not. The rate depends on
                // whether BJXA0101 starts with 5. If not, a base of 4000 gives 1%; if it does,
                // 4000 gives 0.5%. A base that is null or 0 gives ''. Left joining c04 keeps
                // people who have no payment that month.
                strSql = "select a01.a00 as selectedid,a0101 as [姓名],PartyMana.DmAbr1 as [所属支部],convert(varchar(500),BJJA99.BJJA9901,10) as [党费缴纳基数],case when BJJA99.BJJA9901 is Null or BJJA99.BJJA9901 = 0 then '' when BJJA99.BJJA9901 > 0 and BJJA99.BJJA9901 <= 3000 and case when A01.BJXA0101 like '5%' then 'true'   else 'false' end = 'false' then '0.5%' when BJJA99.BJJA9901 > 3000 and BJJA99.BJJA9901 <= 5000 and case when A01.BJXA0101 like '5%' then 'true'   else 'false' end = 'false' then '1%' when BJJA99.BJJA9901 > 5000 and BJJA99.BJJA9901 <= 10000 and case when A01.BJXA0101 like '5%' then 'true'   else 'false' end = 'false' then '1.5%' when BJJA99.BJJA9901 > 10000 and case when A01.BJXA0101 like '5%' then 'true'   else 'false' end = 'false' then '2%' when BJJA99.BJJA9901 > 0 and BJJA99.BJJA9901 <= 5000 and case when A01.BJXA0101 like '5%' then 'true'   else 'false' end = 'true' then '0.5%' when BJJA99.BJJA9901 > 5000 and case when A01.BJXA0101 like '5%' then 'true'   else 'false' end = 'true' then '1%' end as [党费缴纳比例],convert(varchar(500),BJJA99.BJJA9914,10) as [每月应交党费(元)],convert(varchar(500),C04.C0404,10) as [本月实交党费(元)],[党员签名] = '',dbo.DateFmt4(c04.BJXC0401) as [缴纳日期],[备注] = '' from a01 left join PartyMana on a01.BJXA0112 = PartyMana.DmCod left join BJJA99 on a01.a00 = BJJA99.a00 left join c04 on a01.a00 = c04.a00 and cast(year(c0407) as varchar(4)) = '" + SqlText.Escape(strYear) + "' and cast(month(c0407) as varchar(4)) = '" + SqlText.Escape(strMonth) + "' where a01.BJXA0111 = 'P1' and a01.a00 in ("+strA003+") order by len(PartyMana.DmLevCod),PartyMana.InpFrq,BJXA0113";
                dt=DataSource.ExecuteQuery(strSql);
			}
			return dt;
		}
		/// <summary>
		/// Returns one row per P1 person for the given year and month, showing c04 amounts, time
		/// and note. The c04 fields are null when nothing is recorded.
		/// </summary>
		public DataTable Get_BJXC04ByPersonIdLst(string strYear,string strMonth,string[] ids)
		{
			string strSql = "";
			string strA00 = "";
			string strA003 = "";
			DataTable dt = null;
			for(int i=0; i<ids.Length; i++)
			{
				if(ids[i].Trim()!="")
				{
					strA00 = "'" + SqlText.Escape(ids[i].ToString()) + "'";
					if(strA003 =="")
					{
						strA003 = strA00;
					}
					else
					{
						strA003 = strA003 + "," +strA00;
					}
				}
			}
			strYear  = strYear??"";
			strMonth = strMonth??"";
			if(strA003 !="" && strYear!="" && strMonth!="")
			{
				// Year and month are echoed back as constant columns, so every row shows the
				// requested period even when c04 has no row.
				strSql = "select a01.a00 as selectedid,a0101 as [姓名],[年份] = '"+SqlText.Escape(strYear)+"',[月份] = '"+SqlText.Escape(strMonth)+"',convert(varchar(10),C04.C0401,10) as [应缴金额],convert(varchar(10),C04.C0404,10) as [实缴金额],CONVERT(varchar(10),c04.bjxc0401,20) as [缴纳时间],c04.c0414 as [备注],dbo.D01_D0101_FullName(a01.BJXA0112) as [所属支部]  from a01 left join c04 on a01.a00 = c04.a00 and cast(year(c0407) as varchar(4)) = '"+SqlText.Escape(strYear)+"' and cast(month(c0407) as varchar(4)) = '"+SqlText.Escape(strMonth)+"' left join PartyMana on a01.BJXA0112 = PartyMana.DmCod where a01.BJXA0111 = 'P1' and a01.a00 in ("+strA003+") order by len(PartyMana.DmLevCod),PartyMana.InpFrq,BJXA0113";
                dt=DataSource.ExecuteQuery(strSql);
			}
			return dt;
		}
        /// <summary>
        /// Returns a person's c04 rows for one year, ordered by month. It returns null when the id
        /// or the year is empty.
        /// </summary>
        public DataTable Get_BJXC04ByPersonId(string strYear, string strA00)
        {
            string strSql = "";
            DataTable dt = null;
            strA00 = strA00 ?? "";
            strYear = strYear ?? "";
            if (strA00 != "" && strYear != "")
            {
                // A T-SQL if/else: with no c04 rows at all, it returns the person once with blank
                // columns. With c04 rows, but none in that year, the inner join returns an empty
                // table.
                strSql = "if(select count(*) from c04 where a00 = '" + SqlText.Escape(strA00) + "')=0select a01.a00,a0101 as [姓名], '' as [月份],'' as [应缴金额],'' as [实缴金额],'' as [缴纳时间],'' as [备注],dbo.D01_D0101_FullName(a01.BJXA0112) as [所属支部]  from a01 where a01.a00 = '" + SqlText.Escape(strA00) + "'else select a01.a00,a0101 as [姓名], + cast(month(c0407) as varchar(4)) as [月份],convert(varchar(10),C04.C0401,10) as [应缴金额],convert(varchar(10),C04.C0404,10) as [实缴金额],CONVERT(varchar(10),c04.bjxc0401,20) as [缴纳时间],c04.c0414 as [备注],dbo.D01_D0101_FullName(a01.BJXA0112) as [所属支部]  from a01 inner join c04 on a01.a00 = c04.a00 where a01.a00 = '" + SqlText.Escape(strA00) + "' and cast(year(c0407) as varchar(4)) = '" + SqlText.Escape(strYear) + "' order by month(c0407)";
                dt = DataSource.ExecuteQuery(strSql);
            }
            return dt;
        }	
	}
}
