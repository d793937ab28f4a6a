/*
 * Fills the view's "objects" with rows from one of two BJJB tables for the selected node and item,
 * chosen by classFlag 1 or 2. Execute resolves the item's query template into instance fields,
 * building its own distinct select of the template output column as col1, then reads the
 * template's WhereSQL. Each query method nests that select, the template join clause and WhereSQL
 * as the derived table cdttable, limits it to B01_D01_R.d00 being the node or one of its direct
 * children in partymana_hiber, and joins it on B00. Execute has to set sql_select and JoinClause
 * before either method runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using NVelocity;
using NVelocity.Context;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyzhcx.Web.Common.Query;
using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using System.Collections;

namespace SolraDex.Dyzhcx.Web.Common.LeadAttention
{
	class jdsq_partialReCheckAction : SolraDex.ezWeb.Controller.Action
	{
        /// <summary>
        /// Built by Execute; the query methods join on its col1 alias.
        /// </summary>
        public string sql_select;
        public string MainField;
        public string JoinClause;
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string strOrgID = SolraDex.Dyzhcx.Web.Util.Common.GetContextValue_GUID(form, request, "D00");//选中的节点D00
            string strItemKey = SolraDex.Dyzhcx.Web.Util.Common.GetContextValue(form, request, "ItemKey");
            string classFlag = SolraDex.Dyzhcx.Web.Util.Common.GetContextValue(form, request, "classFlag");//判断是哪个页面，左边的列表还是右边的列表
            string strTemplateID;//名录查询ID
            string strOutFieldName, strFromTable;

            //取得名录查询模板的对应信息
            strTemplateID = s_LeadAttention_Item_Query_Template_R.GetTemplateIDByItemKey(strItemKey);
            strOutFieldName = "";
            strFromTable = "";
            // Only a template ID that passes this check fills the clause fields; otherwise
            // JoinClause keeps its earlier value.
            if (strTemplateID != string.Empty && strTemplateID != "00000000-0000-0000-0000-000000000000")
            {
                TemplateSQLClause tsc = new TemplateSQLClause(strTemplateID);
                strOutFieldName = tsc.SelectClause;
                strFromTable = tsc.FromClause;
                JoinClause = tsc.JoinClause;
            }
            // With FromClause B01_D01_R and SelectClause B00 this becomes "select  distinct
            // B01_D01_R.B00 as col1 from B01_D01_R".
            sql_select = "select  distinct "+strFromTable+"."+strOutFieldName+" as col1 from "+strFromTable;
            MainField = strFromTable + "." + strOutFieldName;
            string sql = "select WhereSQL from BAP_QUERY_TEMPLATE " + "where TemplateID = '" + strTemplateID + "'";
            DataTable dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);
            // With no template row, Execute forwards to success without setting "objects" or
            // classFlag.
            if (dt.Rows.Count == 0)
                return mapping.FindForward("success");
            string TemplateWhereSQL = dt.Rows[0][0].ToString();
            // Only classFlag 1 and 2 produce a list; any other value forwards with no "objects".
            if (classFlag == "1")
            {
                IList listYHTJ = GetXTWYHByOrgId(strOrgID, TemplateWhereSQL);
                form.Ctx.Put("objects", listYHTJ);
            }
            if (classFlag == "2")
            {
                IList listYHTJFH = GetXTWYHFHByOrgId(strOrgID, TemplateWhereSQL);
                form.Ctx.Put("objects", listYHTJFH);
            }

            return mapping.FindForward("success");
        }
        /// <summary>
        /// Returns B00, BJJB2305, BJJB2306 as yyyy-mm-dd (style 20 cut to 10 characters) and
        /// BJJB2307 to BJJB2309 for each BJJB23 row whose B00 matches col1. Returns null for a null
        /// or empty node ID or a null query result; otherwise the list holds DataRow objects and
        /// may be empty.
        /// </summary>
        public IList GetXTWYHByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
                return null;
            strOrgID = strOrgID.Replace("'", "''");
            string strSql = "";

            DataTable dt;
            int rowsLength;
            IList list;
            // The node filter names B01_D01_R.d00 directly, so the template's from and join
            // clauses must expose that table under that name.
            strSql = @"select BJJB23.B00,BJJB2305,CONVERT(varchar(10),BJJB2306,20) as BJJB2306,BJJB2307,BJJB2308,BJJB2309 from BJJB23 " +
                     @" inner join ( " + this.sql_select + @" " + this.JoinClause + @" where " + whereSql
                     + @" and (B01_D01_R.d00 in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + @" ')"
                     + @" or B01_D01_R.d00= '" + strOrgID + @"')) cdttable on cdttable.col1 = BJJB23.B00 ";
            dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
            if (dt != null)
            {
                rowsLength = dt.Rows.Count;
                list = new ArrayList(rowsLength);
                for (int j = 0; j < rowsLength; j++)
                {
                    list.Add(dt.Rows[j]);
                }

                return list;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same pattern over BJJB18, returning B00, BJJB1816 and BJJB1817 as yyyy-mm-dd; distinct
        /// collapses repeated rows produced by the join.
        /// </summary>
        public IList GetXTWYHFHByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
                return null;
            strOrgID = strOrgID.Replace("'", "''");
            string strSql = "";

            DataTable dt;
            int rowsLength;
            IList list;
            strSql = @"select distinct BJJB18.B00,BJJB1816,CONVERT(varchar(10),BJJB1817,20) as BJJB1817 from BJJB18 " +
                     @" inner join ( " + this.sql_select + @" " + this.JoinClause + @" where " + whereSql
                     + @" and (B01_D01_R.d00 in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + @" ')"
                     + @" or B01_D01_R.d00 = '" + strOrgID + @"')) cdttable on cdttable.col1 = BJJB18.B00 ";
            dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
            if (dt != null)
            {
                rowsLength = dt.Rows.Count;
                list = new ArrayList(rowsLength);
                for (int j = 0; j < rowsLength; j++)
                {
                    list.Add(dt.Rows[j]);
                }

                return list;
            }
            else
            {
                return null;
            }
        }
	}
}
