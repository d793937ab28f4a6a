/*
 * Produces a dues summary for an organisation and a date range. The query groups C04 payments per
 * person. Execute then adds the total amount, the number of people who paid and the organisation's
 * member count to the view context.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Data;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    public class ShowDangfeiQueryResultAction : Action
    {
        public ShowDangfeiQueryResultAction()
        {
        }

        /// <summary>
        /// A parse failure, a party ID that is not a GUID, or an exception from the query returns
        /// null instead of throwing.
        /// </summary>
        public DataTable GetFile(string startDate, string endDate, string partyID)
        {
            try
            {
                DateTime d1, d2;
                if (System.DateTime.TryParse(startDate, out d1) && System.DateTime.TryParse(endDate, out d2))
                {
                    Guid guid = new Guid(partyID);
                    return GetFile(d1, d2, guid);
                }
                else
                {
                    return null;
                }
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Returns one row per person. 起止年月 runs from the earliest C0407 to the latest C0411, 金额
        /// sums C0404, and 序号 numbers the rows by name.
        /// </summary>
        public DataTable GetFile(DateTime startDate, DateTime endDate, Guid partyID)
        {
            // In the inner filter AND binds before OR. It therefore takes the child organisations
            // of the party that have bjxa0111 'p1', or the party itself.
            string sql = @"
                SELECT 
                DISTINCT
                        a01.a00,
                        a01.a0101 AS 姓名,
                        dbo.DateFmt2(MIN(c0407)) + ' 至 ' + dbo.DateFmt2(MAX(c0411)) AS 起止年月,
                        SUM(C0404) AS 金额,
                        row_number() OVER ( ORDER BY a01.a0101 ) AS 序号,
                        '' AS 备注
                FROM    c04
                        INNER JOIN a01 ON a01.a00 = c04.a00
                        INNER JOIN d01 ON a01.bjxa0112 = d01.d00
                WHERE   BJXC0401 >= '{0}' and BJXC0401 <= '{1}'
                        AND d01.d00 in (select d01.d00 from d01 
inner join partymana on d01.d00=partymana.dmcod
inner join partymana_hiber on partymana.dmcod=partymana_hiber.dmcod
where dmparentcod='{2}' and bjxa0111='p1'
or d01.d00='{2}')
                GROUP BY a01.a00,
                        a01.A0101
            ";
            // The range is inclusive: it starts at 00:00:00 of the start date and runs to 23:59:59
            // of the end date.
            sql = string.Format(sql, startDate.ToString("yyyy-MM-dd") + " 00:00:00", endDate.ToString("yyyy-MM-dd") + " 23:59:59", partyID.ToString());
            System.Data.DataTable[] tables = { DataSource.ExecuteQuery(sql) };
            tables[0].TableName = "dt";
            return tables[0];
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string bjxc0411 = string.Empty;
            DataTable dt = new DataTable();
            string startTime = request["startTime"];
            string endTime = request["endTime"];
            bjxc0411 = request["organid"];
            // A null from GetFile becomes an empty table, so the counts below come out as zero.
            dt = GetFile(startTime, endTime, bjxc0411) ?? new DataTable();
            //計算Money總合
            float heji = 0;
            // 金额 values that do not parse as float are skipped, so the total covers only the sums
            // that parse.
            foreach (DataRow dr in dt.Rows)
            {
                float jinshu = 0;
                if (float.TryParse(dr["金额"].ToString(), out jinshu))
                {
                    heji = heji + jinshu;
                }
            }
            // The raw organid is quote-doubled for the count query. The summary query receives it
            // only after it has parsed as a GUID.
            string orgIdLiteral = (bjxc0411 ?? "").Replace("'", "''");
            form.Ctx.Put("startTime", startTime);
            form.Ctx.Put("endtime", endTime);
            form.Ctx.Put("totalNum", DataSource.ExecuteScalar2(@"select count(*) from( select distinct a00 from a01 
                                            inner join partymana on partymana.dmcod=a01.bjxa0112 
                                            inner join partymana_hiber on partymana.dmcod=partymana_hiber.dmcod
                                            where (bjxa0112 = '" + orgIdLiteral + @"' or dmparentcod='" + orgIdLiteral + @"') and bjxa0111='P1') a"));
            // Because the summary groups by person, the row count is the number of people who
            // paid.
            form.Ctx.Put("jiaonaNum", dt.Rows.Count);
            form.Ctx.Put("moneyTotal", heji);
            return mapping.FindForward("success");
        }
    }
}
