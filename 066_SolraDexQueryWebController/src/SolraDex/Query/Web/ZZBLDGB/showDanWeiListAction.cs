/*
 * Lists units from b01 with their type caption, order and parent unit name, either searched by
 * name or as the children of one unit. The root unit named in s_constant is excluded, and the rows
 * and their count are stored for a list view.
 */
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;

namespace SolraDex.Query.Web.ZZBLDGB
{
    /// <summary>
    ///     描述：查询单位列表
    /// </summary>
    public class showDanWeiListAction : Action
    {
        public override ActionForward Execute
            (HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            var B0101 = request["B0101"] ?? "";
            var B00 = request["B00"] ?? "";

            var sql = "";


            var dt = new DataTable();

            // Both placeholders get the same escaped value: b0101 matches anywhere as a substring,
            // but b0104 must match the whole value, since its pattern has no % wildcards.
            sql = @"SELECT B00,B0101,B0104,ZB04.dmcpt as B0131,b01_order AS 单位排序,
                    (select B0101 from B01 TP where TP.B00=b01.B0144B ) AS ParentUnitName
                    from b01 left join ZB04 on b01.B0131=ZB04.Dmcod
                    where  (b0101 like'%{0}%' or b0104 like '{0}') and b00<>(select cvalue from s_constant where cname='RootB00')
                    ORDER BY 单位排序";

            sql = string.Format(sql, B0101.Replace("'", "''"));

            // A non-blank B00 replaces the name search entirely and selects the units whose B0144B
            // equals it.
            if (!string.IsNullOrWhiteSpace(B00))
            {
                sql = @"SELECT B00,B0101,B0104,ZB04.dmcpt as B0131,b01_order AS 单位排序,
                        (select B0101 from B01 TP where TP.B00=b01.B0144B ) AS ParentUnitName
                        from b01 left join ZB04 on b01.B0131=ZB04.Dmcod
                        where B0144B='{0}' and b00<>(select cvalue from s_constant where cname='RootB00')
                        ORDER BY 单位排序";

                sql = string.Format(sql, B00.Replace("'", "''"));
            }

            dt = DataSource.ExecuteQuery(sql);

            form.Ctx.Put("data", dt);
            // AllCount is the number of rows returned, 0 when nothing matches.
            form.Ctx.Put("AllCount", dt.Rows.Count);
            form.Ctx.Put("dataliststyle", "list");

            return mapping.FindForward("success");
        }
    }
}
