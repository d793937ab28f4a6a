/*
 * Builds the data for a per-unit roster report of people. The unit id from the context is
 * quote-escaped and used in a main person query, which runs here and is stored as "dt", and in
 * three display queries that are stored only as SQL text for the view to run. The three display
 * queries share the same joins and filters and differ only in which value dbo.a02_a0201b_a0219
 * must return. The unit's b0101 value is read from b01 and stored as "dtdwname".
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    ///     描述： 标准具备情况统计表
    /// </summary>
    public class BZJBQKTJBAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        ///     标准具备情况统计表
        /// </summary>
        /// <returns></returns>
        public override ActionForward Execute
            (HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // 获取单位
            string b0101 = QueryWebCommon.GetContextValue(request, form, "dw");
            string b00 = QueryWebCommon.GetContextValue(request, form, "dwid");
            // A null id becomes empty, and each single quote is doubled so the value stays inside
            // the quoted SQL literals below; for example a'b becomes a''b.
            b00 = (b00 ?? "").Replace("'", "''");

            // Both placeholders receive the same escaped id. The inner join to a01_jb03_r keeps
            // only people with one of the listed dmcod values, and the WHERE keeps rows where
            // a01.bjxa0109 is '1' and dbo.A02_A0201B_BJXA0204 returns '0' for this unit.
            string strSql = string.Format(
                @"select  A01.a0101 as [姓名], a01.a0104 AS [性别], dbo.age(A01.A00) as [年龄],a01.a0117 as [民族], a01.A0107 as [出生年月],  a01.a0141 as [政治面貌],  ZB01.DmAbr1 as [籍贯], a01_function.BJJA08_BJJA0801_Closed as [文化程度], dbo.a02_a0201b_a0219(a01.a00,'{0}') AS [职级] , a01_function.BJJA08_BJJA0801 as [学历]  from    a01  inner join a01_function on a01.a00 = a01_function.a00  left outer join GB4762 on GB4762.Dmcod = a01.A0141   LEFT OUTER JOIN zb01 ON zb01.Dmcod = a01.A0111B  inner  join a01_jb03_r ar on ar.a00 = a01.a00  and ( ar.dmcod = '01' or ar.dmcod = '02'  or ar.dmcod = '03'  or ar.dmcod = '05')   WHERE   a01.bjxa0109 = '1'  and dbo.A02_A0201B_BJXA0204(a01.a00,'{1}') = '0'",
                b00, b00);
            string strB01 = string.Format("select * from b01 where b00='{0}'", b00);
            DataTable dt2 = DataSource.ExecuteQuery(strB01);
            // Uses the same person filter as strSql, with coded columns resolved to captions
            // through left joins and a 序号 column numbered by ROW_NUMBER in a0101 order. This
            // variant adds the condition that dbo.a02_a0201b_a0219 returns '1'.
            string sqlfx =
                string.Format(@"select ROW_NUMBER()OVER(ORDER BY A0101) AS [序号], A01.a0101 as [姓名], GB22611.Dmcpt AS [性别] ,GB3304.Dmcpt as [民族], a01.A0107 as [出生年月],GB4762.Dmcpt as [政治面貌],ZB01.DmAbr1 as [籍贯],a01_function.BJJA08_BJJA0801_Closed as [文化程度] ,       CASE  dbo.a02_a0201b_a0219(a01.a00, '{0}') WHEN '1' THEN '正职'  WHEN '3' THEN '副职'    WHEN 'z' THEN '其他'   ELSE  'null'   end AS [职级] from a01 inner join a01_function on a01.a00 = a01_function.a00  left outer join GB22611 on a01.a0104=GB22611.Dmcod   left outer join GB4762 on  GB4762.Dmcod=a01.A0141  LEFT OUTER JOIN zb01 ON zb01.Dmcod=a01.A0111B inner  join a01_jb03_r  ar  on ar.a00 = a01.a00    and ( ar.dmcod = '01' or ar.dmcod = '02'  or ar.dmcod = '03'  or ar.dmcod = '05'  )  left outer join GB3304 on GB3304.Dmcod=a01.a0117  WHERE   a01.bjxa0109 = '1' and dbo.A02_A0201B_BJXA0204(a01.a00 , '{1}')='0' and dbo.a02_a0201b_a0219(a01.a00, '{2}')='1'",
                    b00, b00, b00);
            // Identical to sqlfx except that the last condition compares with '3'.
            string sqlfz =
                string.Format(@"select ROW_NUMBER()OVER(ORDER BY A0101) AS [序号], A01.a0101 as [姓名], GB22611.Dmcpt AS [性别] ,GB3304.Dmcpt as [民族], a01.A0107 as [出生年月],GB4762.Dmcpt as [政治面貌],ZB01.DmAbr1 as [籍贯],a01_function.BJJA08_BJJA0801_Closed as [文化程度] ,       CASE  dbo.a02_a0201b_a0219(a01.a00, '{0}') WHEN '1' THEN '正职'  WHEN '3' THEN '副职'    WHEN 'z' THEN '其他'   ELSE  'null'   end AS [职级] from a01 inner join a01_function on a01.a00 = a01_function.a00  left outer join GB22611 on a01.a0104=GB22611.Dmcod   left outer join GB4762 on  GB4762.Dmcod=a01.A0141  LEFT OUTER JOIN zb01 ON zb01.Dmcod=a01.A0111B  inner  join a01_jb03_r  ar  on ar.a00 = a01.a00    and ( ar.dmcod = '01' or ar.dmcod = '02'  or ar.dmcod = '03'  or ar.dmcod = '05'  ) left outer join GB3304 on GB3304.Dmcod=a01.a0117 WHERE   a01.bjxa0109 = '1' and dbo.A02_A0201B_BJXA0204(a01.a00 , '{1}')='0' and dbo.a02_a0201b_a0219(a01.a00, '{2}')='3'",
                    b00, b00, b00);
            // Identical to sqlfx except that the last condition compares with 'Z'.
            string sqlqt =
                string.Format(@"select ROW_NUMBER()OVER(ORDER BY A0101) AS [序号], A01.a0101 as [姓名], GB22611.Dmcpt AS [性别] ,GB3304.Dmcpt as [民族], a01.A0107 as [出生年月],GB4762.Dmcpt as [政治面貌],ZB01.DmAbr1 as [籍贯],a01_function.BJJA08_BJJA0801_Closed as [文化程度] ,       CASE  dbo.a02_a0201b_a0219(a01.a00, '{0}') WHEN '1' THEN '正职'  WHEN '3' THEN '副职'    WHEN 'z' THEN '其他'   ELSE  'null'   end AS [职级] from a01 inner join a01_function on a01.a00 = a01_function.a00  left outer join GB22611 on a01.a0104=GB22611.Dmcod   left outer join GB4762 on  GB4762.Dmcod=a01.A0141  LEFT OUTER JOIN zb01 ON zb01.Dmcod=a01.A0111B inner  join a01_jb03_r  ar  on ar.a00 = a01.a00    and ( ar.dmcod = '01' or ar.dmcod = '02'  or ar.dmcod = '03'  or ar.dmcod = '05'  ) left outer join GB3304 on GB3304.Dmcod=a01.a0117 WHERE   a01.bjxa0109 = '1' and dbo.A02_A0201B_BJXA0204(a01.a00 , '{1}')='0' and dbo.a02_a0201b_a0219(a01.a00, '{2}')='Z'",
                    b00, b00, b00);
            DataTable dt = DataSource.ExecuteQuery(strSql);
            // Only dt is executed here; the three strings go into the context as text.
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("sqlfx", sqlfx);
            form.Ctx.Put("sqlfz", sqlfz);
            form.Ctx.Put("sqlqt", sqlqt);
            // Assumes the unit lookup found at least one row; with an empty result, indexing row 0
            // throws.
            form.Ctx.Put("dtdwname", dt2.Rows[0]["b0101"]);

            return mapping.FindForward("success");
        }
    }
}
