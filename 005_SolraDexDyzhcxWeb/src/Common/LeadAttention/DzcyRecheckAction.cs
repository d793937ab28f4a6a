/*
 * Builds a list of data rows for the selected node and one lead-attention item, chosen by
 * classFlag, and puts it in the view context under "objects". Execute resolves the item's query
 * template and stores its template SQL, join clause and qualified main field in instance fields,
 * then reads the template's WhereSQL. One of three query methods wraps that template query as a
 * derived table named cdttable, limited to the node itself or its direct children in
 * partymana_hiber. The query methods read TemplateSQL, JoinClause and MainField, so Execute must
 * set them before any of them runs.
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
	class DzcyRecheckAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// Set by Execute from TemplateSQLClause and spliced by every query method as the inner
		/// select of cdttable, so it must return a column named col1.
		/// </summary>
		public string TemplateSQL;
		/// <summary>
		/// Template output column qualified by its table, compared in each query against the node
		/// and its children.
		/// </summary>
		public string MainField;
		public string JoinClause;
		public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,
			ActionForm form,ActionMapping mapping)
		{
			string strOrgID = SolraDex.Dyzhcx.Web.Util.Common.GetContextValue_GUID(form, request, "D00");//选中的节点D00
			string strItemKey=SolraDex.Dyzhcx.Web.Util.Common.GetContextValue(form,request,"ItemKey");
            string classFlag = SolraDex.Dyzhcx.Web.Util.Common.GetContextValue(form, request, "classFlag");
			string strTemplateID;//名录查询ID
            string strOutFieldName, strFromTable;

			//取得名录查询模板的对应信息
			strTemplateID=s_LeadAttention_Item_Query_Template_R.GetTemplateIDByItemKey(strItemKey);
			strOutFieldName="";
			strFromTable="";
			// Only a template ID that passes this check fills the clauses; otherwise TemplateSQL
			// and JoinClause keep whatever they held before.
			if(strTemplateID!=string.Empty && strTemplateID!="00000000-0000-0000-0000-000000000000")
			{
				TemplateSQLClause tsc=new TemplateSQLClause(strTemplateID);
				strOutFieldName = tsc.SelectClause;
				strFromTable = tsc.FromClause;
				JoinClause = tsc.JoinClause;
                TemplateSQL = tsc.TemplateSQL;
			}
            // With a FromClause of D01 and a SelectClause of D00, MainField becomes D01.D00.
            MainField = strFromTable + "." + strOutFieldName;
            // The template ID goes into the query as a quoted literal, and only the first column
            // of the first row is used as the template's WHERE text.
            string sql = "select WhereSQL from BAP_QUERY_TEMPLATE "+"where TemplateID = '"+strTemplateID+"'";
            DataTable dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);
            // A null result or no template row still forwards to success, with classFlag set but
            // no "objects" entry.
            if (dt == null || dt.Rows.Count == 0)
            {
                form.Ctx.Put("classFlag", classFlag);
                return mapping.FindForward("success");
            }
            string TemplateWhereSQL = dt.Rows[0][0].ToString();
			// classFlag 1, 2 and 3 pick the three queries; any other value forwards to success
			// with "objects" unset.
			if(classFlag=="1")
			{
                IList listYP = GetYPpositionByOrgId(strOrgID, TemplateWhereSQL);
				form.Ctx.Put("objects",listYP);
			}
			if(classFlag=="2")
			{
                IList listSP = GetSPpositionByOrgId(strOrgID, TemplateWhereSQL);
                form.Ctx.Put("objects", listSP);
			}
			if(classFlag=="3")
			{
                IList listWP = GetWPpositionByOrgId(strOrgID, TemplateWhereSQL);
                form.Ctx.Put("objects", listWP);
			}
            form.Ctx.Put("classFlag", classFlag);
			return mapping.FindForward("success");
		}

        /// <summary>
        /// Returns d0101 and zhishu for each D01 row whose d00 matches col1 of the filtered
        /// template result, highest zhishu first. A null or empty node ID returns null, because
        /// null plus "" compares equal to "". A null query result also returns null; otherwise the
        /// list holds the DataRow objects and is empty when nothing matches.
        /// </summary>
        public IList GetYPpositionByOrgId(string strOrgID, string whereSql)
		{
			if(strOrgID+""=="")
				return null;
			// Doubling single quotes keeps the node ID inside its quoted literal.
			strOrgID = strOrgID.Replace("'", "''");
			string strSql	= "";

            DataTable dt;
            int rowsLength;
            IList list;
			// Besides col1, which is joined to d01.d00, the template SQL has to supply a zhishu
			// column for the select and the sort.
			strSql=@"select d01.d0101 as d0101,cdttable.zhishu as zhishu from d01 " + 
                 @" inner join ( " + this.TemplateSQL + @"  " + this.JoinClause + @" where "+whereSql 
                 + @" and ("+this.MainField+@" in (select dmcod from partymana_hiber where dmParentcod ='"+strOrgID+" ')"
                 + @" or "+this.MainField+@" = '"+strOrgID+@"'))"+
                 @" cdttable on cdttable.col1 =d01.d00 order by zhishu desc";
            dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
            if (dt != null)
            {
                rowsLength = dt.Rows.Count;
                // The list is sized to the row count and holds the table's DataRow objects
                // themselves, which the view iterates.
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
        /// Joins A01 with C05, PartyMana and GB22611 to return names, decoded codes and dates,
        /// keeping only C05 rows whose C0501B matches col1. Convert style 21 cut to 10 characters
        /// gives yyyy-mm-dd. Null rules match GetYPpositionByOrgId.
        /// </summary>
        public IList GetSPpositionByOrgId(string strOrgID, string whereSql)
		{
			if(strOrgID+""=="")
				return null;
			strOrgID = strOrgID.Replace("'", "''");
			string strSql="";

            DataTable dt;
            int rowsLength;
            IList list;
            // Here the inner template query is grouped by d00, so every column it selects, col1
            // included, must be valid under that grouping.
            strSql = @"select p.dmcpt as C0501B,convert(varchar(10),c05.C0514,21) as C0514,A0101,g.dmcpt as  A0104,convert(varchar(10),A0107,21) as A0107, convert(varchar(10),A0144,21) as A0144  from A01"+
                     @" inner join c05 on c05.A00 = A01.A00 " +
                     @" inner join PartyMana as p on p.dmcod = C05.C0501B"+
                     @" inner join GB22611 as g on g.dmcod = A01.A0104"+
                     @" inner join ( "+this.TemplateSQL + @"  " + this.JoinClause + @" where " + whereSql 
                     + @" and ("+this.MainField +@" in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + @"')"
                     + @" or "+this.MainField+@" = '" + strOrgID + @"') group by d00 ) cdttable on cdttable.col1 =C05.C0501B ";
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
        /// Like GetYPpositionByOrgId, but a node also needs a matching D01_Function row, the
        /// template's Weipei column is added, and rows are sorted by d01.d00.
        /// </summary>
        public IList GetWPpositionByOrgId(string strOrgID, string whereSql)
		{
			if(strOrgID+""=="")
				return null;
			strOrgID = strOrgID.Replace("'", "''");
			string strSql="";

            DataTable dt;
            int rowsLength;
            IList list;
            strSql = @"select d01.d0101,cdttable.zhishu,cdttable.Weipei from d01 " + 
                 @" inner join D01_Function df on df.d00 = d01.d00"+
                 @" inner join ( " + this.TemplateSQL + @"  " + this.JoinClause + @" where " + whereSql
                 + @" and ("+this.MainField+@" in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + @"')"
                 + @" or "+this.MainField+@" = '" + strOrgID + @"'))"+
                 @" cdttable on cdttable.col1 =d01.d00 order by d01.d00";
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
