/*
 * Builds the list behind one leader-attention item for an organisation, choosing the query by
 * classFlag. Execute resolves the query template for ItemKey and stores its main-table key
 * expression in sql_select and MainField and its join text in JoinClause. It then reads the
 * template's stored WHERE text. The list methods splice those fields and that WHERE text into SQL
 * scoped to organisation D00 and its child units. The result goes into the form context as
 * objects, together with classFlag, D00 and ItemKey; since the fields carry state from Execute
 * into the list methods, Execute must run first.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using System.Collections;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyzhcx.Web.Common.Query;


namespace SolraDex.Dyzhcx.Web.Common.LeadAttention
{
    #region 机构部门所有负责人开展民主生活会查询操作类 2007/10/27
    internal class LeaderLifeMeetReCheckAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Select of distinct main-table key values aliased col1, which the outer queries join on.
        /// </summary>
        public string sql_select;
        public string MainField;
        /// <summary>
        /// Assigned only when a template id is found; the person list uses it as well as the key
        /// subqueries.
        /// </summary>
        public string JoinClause;

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //登记表编码
            string D00 = Util.Common.GetContextValue_GUID(form, request, "D00");

            //取出关注项主键
            string ItemKey = Util.Common.GetContextValue(form, request, "ItemKey");

            //判断查询哪个信息项
            string classFlag = Util.Common.GetContextValue(form, request, "classFlag");

            //判断为机构可用参数
            string A00 = Util.Common.GetContextValue_GUID(form, request, "A00");
            string personFlag = Util.Common.GetContextValue(form, request, "personFlag");

            //取出模块主键
            string tempId = s_LeadAttention_Item_Query_Template_R.GetTemplateIDByItemKey(ItemKey);
            string Gouji01 = "";
            string Gouji02 = "";
            // Either sentinel skips loading the template, leaving the select and from parts empty.
            if (tempId != string.Empty && tempId != Guid.Empty.ToString())
            {
                TemplateSQLClause SqlClause = new TemplateSQLClause(tempId);
                Gouji01 = SqlClause.SelectClause;
                Gouji02 = SqlClause.FromClause;
                JoinClause = SqlClause.JoinClause;
            }

            // Example: SelectClause "D00" and FromClause "D01" give "select  distinct D01.D00 as
            // col1 from D01" and MainField "D01.D00".
            sql_select = "select  distinct " + Gouji02 + "." + Gouji01 + " as col1 from " + Gouji02;
            MainField = Gouji02 + "." + Gouji01;


            // Quotes in the template id are doubled before it is placed in the SQL literal.
            string sql = "select WhereSQL from BAP_QUERY_TEMPLATE where TemplateID = '" + (tempId + "").Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // A missing template row gives an empty list, except for member details, which need no condition.
            if ((dt == null || dt.Rows.Count == 0) && classFlag != "6")
            {
                form.Ctx.Put("objects", new ArrayList());
                form.Ctx.Put("classFlag", classFlag);
                form.Ctx.Put("D00", D00);
                form.Ctx.Put("ItemKey", ItemKey);
                return mapping.FindForward("success");
            }
            // Takes the first column of the first row; this is only empty here for classFlag 6,
            // which does not use it.
            string whereSql = (dt != null && dt.Rows.Count > 0) ? dt.Rows[0][0].ToString() : "";

            // A single space, so appending it to the person query leaves the query unfiltered for
            // classFlag 2.
            string whereSql2 = " ";
            // Flags are checked independently; a value matching none of 1 to 7 writes no objects
            // entry in this call.
            if (classFlag == "1")
            {
                IList LeaderLifeMeetLst = GetLeaderLifeMeetLstByOrgId(D00, whereSql);
                form.Ctx.Put("objects", LeaderLifeMeetLst);
            }
            if (classFlag == "2" || classFlag == "3" || classFlag == "4")
            {
                // BJJC07 is left-joined, so a person with no BJJC07 row has a null BJJC0703 and
                // falls under flag 3.
                if (classFlag == "3")
                    whereSql2 = " where IsNull(BJJC0703,'') = ''";//没反馈
                if (classFlag == "4")
                    whereSql2 = " where not IsNull(BJJC0703,'') = ''";//已反馈
                IList LeaderLifeMeetPersonLst = GetLeaderLifeMeetPersonLstByOrgId(D00, whereSql, whereSql2);
                form.Ctx.Put("objects", LeaderLifeMeetPersonLst);
            }
            if (classFlag == "5"||classFlag =="7")
            {
                IList LeaderLifeMeetOrgLst = GetLeaderLifeMeetOrgLstByOrgId(D00, whereSql);
                form.Ctx.Put("objects", LeaderLifeMeetOrgLst);
            }
            if (classFlag == "6")
            {
                IList LeaderLifeMeetPersonDetail = GetLeaderLifeMeetPersonDetailByOrgId(A00, personFlag);
                form.Ctx.Put("objects", LeaderLifeMeetPersonDetail);
            }
            form.Ctx.Put("classFlag", classFlag);
            form.Ctx.Put("D00", D00);
            form.Ctx.Put("ItemKey", ItemKey);
            return mapping.FindForward("success");

        }
        /// <summary>
        /// Returns d10 rows whose d00 is among the template's key values that meet the stored WHERE
        /// text and are either the organisation itself or a unit listed under it in
        /// partymana_hiber. Returns null for an empty id or when the query yields no table.
        /// </summary>
        public IList GetLeaderLifeMeetLstByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
                return null;
            // Doubling quotes keeps the id a single string literal in the SQL built below.
            strOrgID = strOrgID.Replace("'", "''");

            string _sql;
            _sql = "select convert(varchar(10),D1001,20) as D1001,convert(varchar(10),D1004,20) as D1004,D1007,D1011,D1021,D1014,D1017 from d10 "
                 + " inner join ( "
                 + sql_select + "  " + JoinClause + " where " + whereSql + " and (" + MainField + " in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + " ') or " + MainField + " = '" + strOrgID + "')"
                 + ") cdttable on cdttable.col1 =d10.d00";

            DataTable _datatable = DataSource.ExecuteQuery(_sql);
            //将数据集(DataTable)转换为链表(IList)    
            if (_datatable != null)
            {
                // Rows are added in table order, so the list keeps the order the query returned.
                int len = _datatable.Rows.Count;
                IList list = new ArrayList(len);

                for (int i = 0; i < len; i++)
                {
                    list.Add(_datatable.Rows[i]);
                }
                return list;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Lists distinct persons with code tables resolved to captions. It is limited to persons
        /// whose A01 row, joined through the template's JoinClause, meets the stored WHERE text and
        /// whose D01.d00 is the organisation or a unit under it. whereSql2 is appended after the
        /// last join, so it filters the whole result.
        /// </summary>
        public IList GetLeaderLifeMeetPersonLstByOrgId(string strOrgID, string whereSql, string whereSql2)
        {
            if (strOrgID + "" == "")
                return null;
            strOrgID = strOrgID.Replace("'", "''");


            string _sql;
            _sql = "select distinct A01.A00,A0101,GB22611.dmcpt as A0104,convert(varchar(10),A0107,20) as A0107,"
                 + "GB3304.dmcpt as A0117, A01_Function_Dygl.C05_C0504 as c0504,PartyMana.dmcpt as BJXA0112 "
                 + " from  A01" +
                 " inner join A01_Function_Dygl on A01_Function_Dygl.A00 = A01.A00 "
                 + " inner join GB22611 on A01.A0104 = GB22611.dmcod "
                 + " inner join GB3304 on A01.A0117 = GB3304.dmcod " 
                 + " inner join PartyMana on A01.BJXA0112 = PartyMana.dmcod "
                 + " left join BJJC07 on A01.A00 = BJJC07.A00"
                 + " inner join ("
                 + " select  distinct A01.A00 as col1 from A01 " + JoinClause + " where " + whereSql + " and (D01.d00 in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + " ') or D01.d00 = '" + strOrgID + "')"
                 + ") cdttable on cdttable.col1 =a01.a00 " + whereSql2;

            DataTable _datatable = DataSource.ExecuteQuery(_sql);
            //将数据集(DataTable)转换为链表(IList)    
            if (_datatable != null)
            {
                int len = _datatable.Rows.Count;
                IList list = new ArrayList(len);

                for (int i = 0; i < len; i++)
                {
                    list.Add(_datatable.Rows[i]);
                }
                return list;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Lists organisation units from partymana with captions, restricted to those whose key is
        /// in the template subquery scoped to the organisation and its children. The
        /// partymana_hiber join keeps hierarchy rows with dmparentlev 0 or 1, and their dmparentcod
        /// supplies the parent caption d0127 through the left joins.
        /// </summary>
        public IList GetLeaderLifeMeetOrgLstByOrgId(string strOrgID, string whereSql)
        {
            if (strOrgID + "" == "")
                return null;
            strOrgID = strOrgID.Replace("'", "''");




            string _sql;
            _sql = " select distinct a.Dmcod as D00,a.Dmcpt as d0101,a.DmAbr1 as d0104,ZB62_D0121.DmCpt as d0121,p.Dmcpt as d0127,a.DmLevCod as DmLevCod "
                 + " from partymana a"
                 + " inner join D01_Node_R as r on a.Dmcod = r.D00 "
                 + "  inner join d01 b on a.dmcod = b.d00  "
                 + " inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1)"
                 + "  left join D01 d on c.dmparentcod = d.d00"
                 + "  left join PartyMana as p on d.d00 = p.Dmcod"
                 + "  left join D01_Function as e on a.dmcod = e.D00"
                 + " left join ZB62 as ZB62_D0121 on b.D0121 = ZB62_D0121.DmCod "
                 + " inner join ( "
                 + sql_select + "  " + JoinClause + " where " + whereSql + " and (" + MainField + " in (select dmcod from partymana_hiber where dmParentcod ='" + strOrgID + " ') or " + MainField + " = '" + strOrgID + "')"
                 + ") cdttable on cdttable.col1 = b.d00 where 1 = 1  ";
            DataTable _datatable = DataSource.ExecuteQuery(_sql);
            //将数据集(DataTable)转换为链表(IList)    
            if (_datatable != null)
            {
                int len = _datatable.Rows.Count;
                IList list = new ArrayList(len);

                for (int i = 0; i < len; i++)
                {
                    list.Add(_datatable.Rows[i]);
                }
                return list;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns one person's BJJC07 rows matched to d10 by BJJC0701, with code captions.
        /// personFlag 3 gives distinct rows without BJJC0703. personFlag 4 adds its caption through
        /// an inner join on BJ054, which drops rows with no matching code.
        /// </summary>
        public IList GetLeaderLifeMeetPersonDetailByOrgId(string strA00, string personFlag)
        {
            if (strA00 + "" == "")
                return null;
            strA00 = strA00.Replace("'", "''");


            string _sql = "";
            if (personFlag == "3")
            {
                _sql = "  select distinct convert(varchar(10),BJJC0701,20) as BJJC0701, BJ053.dmcpt as BJJC0702,BJJC0704,BJJC0721 from BJJC07 inner join d10 on d10.d1001 = BJJC07.BJJC0701 "
                     + " inner join BJ053 on BJ053.dmcod = BJJC07.BJJC0702"
                     + " where A00 = '" + strA00 + "'";
            }
            if (personFlag == "4")
            {
                _sql = "  select convert(varchar(10),BJJC0701,20) as BJJC0701,BJ053.dmcpt as BJJC0702,BJJC0704,BJJC0721,BJ054.dmcpt as BJJC0703 " 
                      + "from BJJC07 inner join d10 on d10.d1001 = BJJC07.BJJC0701 "
                     + " inner join BJ053 on BJ053.dmcod = BJJC07.BJJC0702"
                     + " inner join BJ054 on BJJC07.BJJC0703 = BJ054.dmcod "
                     + " where A00 = '" + strA00 + "'";
            }


            DataTable _datatable = DataSource.ExecuteQuery(_sql);
            //将数据集(DataTable)转换为链表(IList)    
            if (_datatable != null)
            {
                int len = _datatable.Rows.Count;
                IList list = new ArrayList(len);

                for (int i = 0; i < len; i++)
                {
                    list.Add(_datatable.Rows[i]);
                }
                return list;
            }
            else
            {
                return null;
            }
        }
    }
    #endregion
}
