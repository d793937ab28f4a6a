/*
 * Builds and runs a per-unit query from SQL fragments stored as JSON in BJJB60.BJJB6026C. The
 * unit's JSON is parsed into FCSqls items, and the fragment whose type equals the requested type
 * becomes the column list. That list is joined with the selectSql, whereSql and orderSql
 * fragments. A prefix before an underscore in the type chooses words that fill the placeholders in
 * the where fragment. The final SQL text and the resulting table go into the context, and every
 * path forwards to "success".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.GBXXGL.Data;
using System.Data;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// One stored fragment: a type key and its SQL text, filled from the JSON list.
    /// </summary>
    public class FCSqls {
        private string _type;

        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        private string _sql;

        public string sql
        {
            get { return _sql; }
            set { _sql = value; }
        }
    }
    public class JiBenQingKuangshowPersonFcAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing request parameters become empty strings.
            string B00 = request["dwid"] != null ? request["dwid"] : "";
            string type = request["type"] != null ? request["type"] : "";
            // 将type传进来 如果不为空 就是含有局字段的
            string json = "";
            string sqlSelect = "";
            string sqlWhere = "";
            string sqlOrder = "";
            string sql1 = "select BJJB6026C from BJJB60 where B00 = '" + B00.Replace("'", "''") + "'";
            DataTable tb = DataSource.ExecuteQuery(sql1);
            if (tb.Rows.Count > 0)
            {
                json = tb.Rows[0][0].ToString();
            }
            List<FCSqls> ls = new List<FCSqls>();
            ls = FCSqlsfunction.JSONStringToList<FCSqls>(json);
            string cha = ""; // 用于区分区局
            // Example: "dz_abc" gives the prefix "dz" and the type "abc"; any parts after a second
            // underscore are ignored.
            if (type.IndexOf('_') > -1)
            {
                cha = type.Split('_')[0];
                type = type.Split('_')[1];
            }
            foreach(FCSqls item in ls){
                string sqlType=item.type;
                string sqlText=item.sql;
                if (sqlType == type) {
                    sqlSelect = sqlText;//查询列
                } else if (sqlType == "selectSql") {
                    // sql1 is reused here, so the selectSql fragment replaces the lookup query
                    // text it held before.
                    sql1 = sqlText;
                } else if (sqlType == "orderSql") {
                    sqlOrder = sqlText;
                } else if (sqlType == "whereSql") {
                    sqlWhere = sqlText;
                    if (cha != "") {
                        if (cha == "dz") {//如果是区的，就把区局替换为区委和政府
                            sqlWhere = sqlWhere.Replace("{0}", "区委").Replace("{1}","政府");
                        } else if (cha == "rd") {//如果是人大的，就把区局替换为人大和政协
                            sqlWhere = sqlWhere.Replace("{0}", "人大").Replace("{1}", "政协");
                        }
                    }
                }
            }          
            // Fragments are joined with no separators, so each stored fragment must carry its own
            // leading spaces or keywords.
            sql1 += sqlSelect + sqlWhere + sqlOrder;
            // The @B00 placeholder is replaced as plain text with the quote-doubled unit id.
            sql1 = sql1.Replace("@B00",B00.Replace("'", "''"));
            DataTable dt = new DataTable();
            try {
                // The SQL text is stored before execution, so it is available even when the query
                // fails.
                form.Ctx.Put("sql",sql1);
                dt = DataSource.ExecuteQuery(sql1);
                form.Ctx.Put("dt", dt);
                return mapping.FindForward("success");
            } catch {//如果当前机构没有维护基本情况界面所需要的信息，则返回空结果
                form.Ctx.Put("dt", dt);
                return mapping.FindForward("success");
            }
        }
    }

}
