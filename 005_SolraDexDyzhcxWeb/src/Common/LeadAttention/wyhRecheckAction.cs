/*
 * Produces org- or person-level lists for a lead-attention template, scoped to one organisation
 * and the organisations listed under it. Execute resolves the template from ItemKey and keeps its
 * full SQL, join clause and main column in fields. It then reads the template's WhereSQL and runs
 * the query chosen by classFlag. Each query wraps the template SQL as a derived table, so that SQL
 * must yield a col1 column plus the extra columns the chosen query reads.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Collections;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyzhcx.Web.Common.Query;

namespace SolraDex.Dyzhcx.Web.Common.LeadAttention
{
    class wyhRecheckAction:Action
    {
        /// <summary>
        /// The template's own select, used as the derived table. The outer queries read
        /// cdttable.col1, cdttable.zhishu ("1" and "3") and cdttable.Weipei ("3").
        /// </summary>
        public string TemplateSQL;
        /// <summary>
        /// Set by Execute to "&lt;from&gt;.&lt;select&gt;"; scopes the derived table to the org and
        /// its listed children.
        /// </summary>
        public string MainField;
        /// <summary>
        /// Inserted after TemplateSQL and before its where, in all three queries.
        /// </summary>
        public string JoinClause;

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

            // Any id other than this literal, an empty one included, loads the clauses. For the
            // literal, select_field and from_field stay "" and the fields keep their earlier
            // values.
            if (TemplateID != "00000000-0000-0000-0000-000000000000")
            {
                TemplateSQLClause tsqlCls = new TemplateSQLClause(TemplateID);
                select_field = tsqlCls.SelectClause;
                from_field = tsqlCls.FromClause;
                JoinClause = tsqlCls.JoinClause;
                TemplateSQL = tsqlCls.TemplateSQL;
            }
            // Example: from "T" and select "C" give "T.C". With no clauses loaded it is just ".".
            MainField = from_field + "." + select_field;
            //根据模板id  得到模板查询条件
            string str_strWhere = "select WhereSQL from BAP_QUERY_TEMPLATE where TemplateID = '" + TemplateID + "'";
            DataTable dt_strWhere = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(str_strWhere);
            // The view still receives classFlag on this path, but no "objects".
            if (dt_strWhere.Rows.Count == 0)
            {
                form.Ctx.Put("classFlag", classFlag);
                return mapping.FindForward("success");
            }
            string strWhere = dt_strWhere.Rows[0][0].ToString();
            IList result_sql;


            // "1".."3" each pick one query. Other values leave "objects" unset but still pass
            // classFlag on.
            if (classFlag == "1")
            {
                result_sql = GetYPpositionByOrgId(D00, strWhere);
                form.Ctx.Put("objects", result_sql);
            }
            if (classFlag == "2")
            {
                result_sql = GetSPpositionByOrgId(D00, strWhere);
                form.Ctx.Put("objects", result_sql);
            }
            if (classFlag == "3")
            {
                result_sql = GetWPpositionByOrgId(D00, strWhere);
                form.Ctx.Put("objects", result_sql);
            }
            form.Ctx.Put("classFlag", classFlag);        
       
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取某个组织机构下面的干部或，给定查询条件
        /// </summary>
        /// <param name="strOrgID">单位ID</param>
        /// <returns>该单位的人员列表ilist对象</returns>
        public IList GetYPpositionByOrgId(string strOrgID, string whereSql)
        {
            // An empty or null org id returns null without querying.
            if (strOrgID + "" == "")
            {
                return null;
            }
            string strSql = "";
            // Concatenating a null TemplateSQL or JoinClause inserts nothing. The result is
            // D01.d0101 names with the template's zhishu value, matched on col1 and ordered by
            // d00.
            strSql = "select d01.d0101 as d0101,cdttable.zhishu as zhishu from d01  inner join ( " + TemplateSQL+"  "+JoinClause+ " where " + whereSql + " and (" + MainField + " in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + "') or " + MainField+ " = '" + strOrgID + "')) cdttable on cdttable.col1 =d01.d00 order by d01.d00";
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
        public IList GetSPpositionByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
            {
                return null;
            }
            string strSql = "";
            // The derived table is grouped by d00, so TemplateSQL must select d00 or aggregates
            // under that grouping. Its col1 is matched to C05.C0501B to list each organisation's
            // C05 people, whereSql is applied a second time on the outer query, and rows are
            // ordered by C0501B.
            strSql = "select p.dmcpt as C0501B,convert(varchar(10),c05.C0514,21) as C0514,A0101,g.dmcpt as  A0104,convert(varchar(10),A0107,21) as A0107, convert(varchar(10),A0144,21) as A0144  from A01 inner join c05 on c05.A00 = A01.A00  inner join PartyMana as p on p.dmcod = C05.C0501B  inner join d01 on d01.d00 = C05.C0501B   inner join GB22611 as g on g.dmcod = A01.A0104  inner join ( " + TemplateSQL + "  " + JoinClause + " where " + whereSql + " and (" + MainField + " in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + "') or " + MainField + " = '" + strOrgID + "') group by d00 ) cdttable on cdttable.col1 =C05.C0501B where " + whereSql + " order by C0501B";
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
        public IList GetWPpositionByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
            {
                return null;
            }
            string strSql = "";
            // Like the "1" query, but it also requires a D01_Function row for each organisation
            // and reads Weipei from the template result.
            strSql = "select d01.d0101,cdttable.zhishu,cdttable.Weipei from d01  inner join D01_Function df on df.d00 = d01.d00 inner join ( " + TemplateSQL + "  " + JoinClause + " where " + whereSql + " and (" + MainField + " in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + "') or " + MainField + " = '" + strOrgID + "')) cdttable on cdttable.col1 =d01.d00 order by d01.d00";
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
