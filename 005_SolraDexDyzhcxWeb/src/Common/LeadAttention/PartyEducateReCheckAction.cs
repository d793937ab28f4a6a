/*
 * Builds drill-down lists for a lead-attention template, restricted to one organisation and its
 * children. Execute resolves the template from the ItemKey, loads its select, from and join
 * clauses, and reads the template's WhereSQL. It then runs one of four fixed queries chosen by
 * classFlag and stores the rows as "objects". The public fields carry state from Execute into the
 * query methods, so those methods only work after Execute has set them.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using System.Data;
using System.Collections;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyzhcx.Web.Common.Query;

namespace SolraDex.Dyzhcx.Web.Common.LeadAttention
{
    public class PartyEducateReCheckAction:Action
    {
        /// <summary>
        /// Set by Execute as "select distinct &lt;from&gt;.&lt;select&gt; as col1 from
        /// &lt;from&gt;". GetEducateOrgLstByOrgId wraps it as a subquery and joins on col1.
        /// </summary>
        public string sql_select;
        /// <summary>
        /// The qualified "&lt;from&gt;.&lt;select&gt;" column. The org-scope filter in
        /// GetEducateOrgLstByOrgId tests it against the org id.
        /// </summary>
        public string MainField;
        /// <summary>
        /// The template's join clause. Only GetEducatePersonLstByOrgId inserts it, after "from
        /// BJJA11_B01".
        /// </summary>
        public string JoinClause;
        
        /// <summary>
        /// Reads D00, ItemKey and classFlag through Util.Common, so each value can come from the
        /// request or from the context. The resolved template supplies both the subquery shape (the
        /// fields) and the filter (WhereSQL).
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //模板
            string D00 = Util.Common.GetContextValue_GUID(form, request, "D00");
            
            string TemplateGroupItemKey = Util.Common.GetContextValue(form, request, "ItemKey");
            string classFlag = Util.Common.GetContextValue(form, request, "classFlag");

            //根据模板GroupItemKey求出模板id 和模板名称
            string TemplateID = s_LeadAttention_Item_Query_Template_R.GetTemplateIDByItemKey(TemplateGroupItemKey);
            string select_field = "";
            string from_field = "";

            // Template clauses are loaded only for a non-empty id that differs from this literal.
            // Otherwise select_field and from_field stay "", sql_select degrades to "select
            // distinct . as col1 from ", and JoinClause keeps whatever it held.
            if (TemplateID != string.Empty && TemplateID != "00000000-0000-0000-0000-000000000000")
            {
                TemplateSQLClause tsqlCls = new TemplateSQLClause(TemplateID);
                select_field = tsqlCls.SelectClause;
                from_field = tsqlCls.FromClause;
                JoinClause = tsqlCls.JoinClause;
            }
            
           // Example: from "T" and select "C" give "select distinct T.C as col1 from T".
           sql_select =  "select  distinct " + from_field + "." + select_field + 
                " as col1 from " + from_field;

           // Same example gives "T.C".
           MainField = from_field + "." + select_field;

            //根据模板id  得到模板查询条件
            string str_strWhere = "select WhereSQL from BAP_QUERY_TEMPLATE where TemplateID = '" + TemplateID + "'";
            DataTable dt_strWhere = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(str_strWhere);
            // No WhereSQL row for the id means no query runs and "objects" is never set, yet the
            // result is still "success".
            if (dt_strWhere.Rows.Count == 0)
                return mapping.FindForward("success");
            // Only the first column of the first row is used as the filter text. It is spliced
            // unchanged into every query below.
            string strWhere = dt_strWhere.Rows[0][0].ToString();
            IList result_sql;

            // The flags are tested independently, but only one can match. A value outside "1".."4"
            // leaves "objects" unset.
            if (classFlag == "1")
            {
                //学历信息概况
                result_sql = GetEducateLstByOrgId(D00, strWhere);
                form.Ctx.Put("objects", result_sql);
            }
            if (classFlag == "2")
            {
                //干部学历详情
                result_sql = GetPersonEducateLstByOrgId(D00, strWhere);
                form.Ctx.Put("objects", result_sql);
            }
            if (classFlag == "3")
            {
                //组织机构信息详情
                result_sql = GetEducateOrgLstByOrgId(D00, strWhere);
                form.Ctx.Put("objects", result_sql);
            }
            if (classFlag == "4")
            {
                //干部信息详情
                result_sql = GetEducatePersonLstByOrgId(D00, strWhere);
                form.Ctx.Put("objects", result_sql);
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 获取某个组织机构下面的干部或，给定查询条件
        /// </summary>
        /// <param name="strOrgID">单位ID</param>
        /// <returns>该单位的人员列表ilist对象</returns>
        public IList GetEducateLstByOrgId(string strOrgID, string whereSql)
        {
            // An empty org id ends with null and no query. Appending "" makes a null id count as
            // empty too.
            if (strOrgID + "" == "")
            {
                return null;
            }
            //学历信息概况
            string strSql = "";
            // The inner derived table collects the org ids from BJJA11_B01 that pass whereSql and
            // are the given org or listed under it in partymana_hiber. The outer query joins back
            // on those ids and applies whereSql again, then returns the distinct zb02/zb03
            // captions and the two dates as yyyy-mm-dd text (style 20, first 10 chars).
            strSql = "select distinct zb02.dmcpt as BJJA1114B,zb03.dmcpt as BJJA1117,CONVERT(varchar(10),BJJA1107,20) as BJJA1107,CONVERT(varchar(10),BJJA1111,20) as BJJA1111 from BJJA11_B01  left join partymana_hiber ph on ph.dmcod = BJJA11_B01.BJJA1114B_D01 left join zb02 on zb02.dmcod = BJJA11_B01.BJJA1114B left join zb03 on zb03.dmcod = BJJA11_B01.BJJA1117 inner join ( select  distinct BJJA11_B01.BJJA1114B_D01 as col1 from BJJA11_B01 where " + whereSql + " and (BJJA1114B_D01 in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + " ') or BJJA1114B_D01 = '"+strOrgID+"')) cdttable on cdttable.col1 =BJJA11_B01.BJJA1114B_D01 where " + whereSql + "";
            DataTable ds2 = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
            // A null table gives null, while a table with no rows gives an empty list. Callers
            // store either one in "objects".
            if (ds2 != null)
            {
                int nodenum = ds2.Rows.Count;
                // Capacity matches the row count. The list holds the DataRow objects themselves,
                // in query order.
                IList result = new ArrayList(nodenum);
                for (int i = 0; i < nodenum; i++)
                {
                    result.Add(ds2.Rows[i]);
                }
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取某个组织机构下面的干部或，给定查询条件
        /// </summary>
        /// <param name="strOrgID">单位ID</param>
        /// <returns>该单位的人员列表ilist对象</returns>
        public IList GetPersonEducateLstByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
            {
                return null;
            }
            //干部学历详情
            string strSql = "";           
            // Joins BJJA11_B01 to BJJA11 on all four key columns (1107, 1111, 1114B, 1114C) to
            // reach each person. A person is kept only when their A01.BJXA0112 organisation has
            // canmana=1 and is the given org or one listed under it. whereSql is applied once, in
            // the outer where.
            strSql = "select distinct a01.a0101 as a0101,IsNull(partymana.dmcpt,'') as BJXA0112,CONVERT(varchar(10),BJJA11.BJJA1107,20) as BJJA1107,CONVERT(varchar(10),BJJA11.BJJA1111,20) as BJJA1111,zb02.dmcpt as BJJA1114B,BJJA11.BJJA1155 as BJJA1155 from BJJA11_B01 inner join BJJA11 on BJJA11.BJJA1107 = BJJA11_B01.BJJA1107 and BJJA11.BJJA1111 = BJJA11_B01.BJJA1111 and BJJA11.BJJA1114B = BJJA11_B01.BJJA1114B and BJJA11.BJJA1114C = BJJA11_B01.BJJA1114C left join A01 on A01.A00 = BJJA11.a00 left join partymana on a01.BJXA0112 = partymana.dmcod and partymana.canmana=1 inner join partymana_hiber ph on partymana.dmcod=ph.dmcod left join zb02 on zb02.dmcod = BJJA11.BJJA1114B  where " + whereSql + " and (ph.dmcod in  (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + " ') or ph.dmcod = '"+strOrgID+"')";
            DataTable ds2 = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
            if (ds2 != null)
            {
                int nodenum = ds2.Rows.Count;
                IList result = new ArrayList(nodenum);
                for (int i = 0; i < nodenum; i++)
                {
                    result.Add(ds2.Rows[i]);
                }
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取某个组织机构下面的干部或，给定查询条件
        /// </summary>
        /// <param name="strOrgID">单位ID</param>
        /// <returns>该单位的人员列表ilist对象</returns>
        public IList GetEducateOrgLstByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
            {
                return null;
            }
            //组织机构信息详情
            string strSql = "";
            // Uses the fields Execute built. sql_select plus whereSql and the MainField scope test
            // form the derived table, whose col1 values are matched to D01.D00. The rows describe
            // organisations, with captions from PartyMana and ZB62, ordered by level code, InpFrq
            // and name.
            strSql = " Select distinct D01.D00 as d00,PartyMana_D00.DmLevCod AS DmLevCod,PartyMana_D00.InpFrq AS InpFrq, PartyMana_D00.DmCpt as dname,dbo.D01_B01_B0101(D01.D00) as b0101, ZB62_D0121.DmCpt as D0121 ,CONVERT(varchar(10),D0144, 20) as D0144, IsNull(D0147,'') as D0147,IsNull(PartyMana_D0134.DmCpt,'') as D0134 from D01 Left Outer Join PartyMana as PartyMana_D00 on PartyMana_D00.Dmcod = D01.D00   Left Outer Join ZB62 as ZB62_D0121 on ZB62_D0121.Dmcod = D01.D0121  Left Outer Join PartyMana as PartyMana_D0134 on PartyMana_D0134.Dmcod = D01.D0134 and PartyMana_D0134.canmana=1 inner join ( "+sql_select+" where "+whereSql+" and ("+MainField+" in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + " ') or "+MainField+" = '"+strOrgID+"')) cdttable on cdttable.col1 = D01.d00 where 1 = 1  Order By DmLevCod,InpFrq,dname";
            DataTable ds2 = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
            if (ds2 != null)
            {
                int nodenum = ds2.Rows.Count;
                IList result = new ArrayList(nodenum);
                for (int i = 0; i < nodenum; i++)
                {
                    result.Add(ds2.Rows[i]);
                }
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取某个组织机构下面的干部或，给定查询条件
        /// </summary>
        /// <param name="strOrgID">单位ID</param>
        /// <returns>该单位的人员列表ilist对象</returns>
        public IList GetEducatePersonLstByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
            {
                return null;
            }
            //干部信息详情
            string strSql = "";
            // The derived table takes the distinct BJJA11.A00 values that pass whereSql, with
            // JoinClause inserted so the filter can reach the template's other tables. The outer
            // query shows A01 details for those people. The org scope is applied outside the
            // derived table, through ph, the organisation in BJXA0112. Order is inpFrq,
            // organisation, BJXA0113, name.
            strSql = " Select distinct A01.A00 as A00,PartyMana_BJXA0112.inpFrq as inpFrq,A01.BJXA0113 as BJXA0113, A01.A0101 as A0101,GB22611_A0104.DmCpt as A0104, CONVERT(varchar(10),A0107, 20) as A0107, GB3304_A0117.DmCpt as A0117, GB4762_A0141.DmCpt as A0141,BJJA08_BJJA0801_Closed  as BJJA0801, BJJA08_BJJA0830_Closed as BJJA0830,convert(char(10),A01.A0144,21) as A0144, ZB80_BJXA0101.DmCpt as BJXA0101,PartyMana_BJXA0112.DmCpt as BJXA0112  from A01 left join a01_function on a01.a00 = a01_function.a00  Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104  Left Outer Join GB3304 as GB3304_A0117 on GB3304_A0117.Dmcod=A01.A0117  Left Outer Join GB4762 as GB4762_A0141 on GB4762_A0141.Dmcod=A01.A0141  Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101 Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112 and PartyMana_BJXA0112.canmana=1 inner join d01 on d01.d00 = A01.BJXA0112 inner join bjja11 on  bjja11.A00 = A01.a00 inner join PartyMana_hiber as ph on PartyMana_BJXA0112.dmcod=ph.dmcod  inner join ( select  distinct BJJA11.A00 as col1 from BJJA11_B01 "+JoinClause+" where "+whereSql+
                ") cdttable on cdttable.col1 =a01.a00  where   (ph.dmcod in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + " ') or ph.dmcod = '"+strOrgID+"')  Order By inpFrq,BJXA0112,BJXA0113,A0101";
            DataTable ds2 = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
            if (ds2 != null)
            {
                int nodenum = ds2.Rows.Count;
                IList result = new ArrayList(nodenum);
                for (int i = 0; i < nodenum; i++)
                {
                    result.Add(ds2.Rows[i]);
                }
                return result;
            }
            else
            {
                return null;
            }
        }
    }
}
