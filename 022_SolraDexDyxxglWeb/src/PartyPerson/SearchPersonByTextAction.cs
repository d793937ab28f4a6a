/*
 * Searches A01 for people whose name starts with the given text or whose A0102 equals it. It turns
 * the code columns into display names through the code tables and puts one page of rows into the
 * context as personInfo, together with pager data.
 */
using System;
using System.Web;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using SolraDex.Dyxxgl.Web.Util;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    class SearchPersonByTextAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string key = request["text"];
            // Single quotes are doubled so the text stays inside the SQL literal. A missing text
            // becomes empty, and like '%' then matches every name.
            string safeKey = (key ?? "").Replace("'", "''");

            int pageSize = PageHelper.GetPageSize();
            int pageNo = 0;
            // The page number is 0 when none is given.
            if (request["pageno"] != null) pageNo = int.Parse(request["pageno"] ?? "");
            int total = 0;

            string sql = "select a00,a0101,gb22611.dmcpt as xingbie,gb3304.dmcpt as minzu,CONVERT(varchar(10) , A0107, 20) as birthday,"+
				"gb4762.dmcpt as zhengzhimianmo,zb64.dmcpt as xueli,a01.pa0901 as xuewei,partymana.dmcpt as dangzuzhimingcheng "+
				"from a01 left join gb22611 on a01.a0104=gb22611.dmcod left join gb3304 on a01.a0117=gb3304.dmcod left join "+
				"gb4762 on a01.a0141=gb4762.dmcod left join zb64 on a01.a0128a=zb64.dmcod left join partymana on "+
				"a01.ap0101=partymana.dmcod where a0101 like '"+safeKey+"%' or a01.a0102 = '"+safeKey +"'";

            // Wraps the query for the requested page sorted on a0101, and fills total with the
            // full match count that the pager needs.
            sql = SqlUtil.GetPageSql(pageSize, pageNo, sql, "a0101", true, ref total);

            DataTable result = DataSource.ExecuteQuery(sql);
            object rows = result.Rows;
            form.Ctx.Put("personInfo", rows);
			
            PageHelper.SetPagerData(form, total, pageSize, pageNo);
            return mapping.FindForward("success");
        }
    }
}
