/*
 * Runs one fixed query over a01 joined to a01_function and passes the whole table to the view as
 * "dt". No request value is read, so every call returns the same rows for the same data.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using System;
    using SolraDex.ezWeb.Action;

    public class GBFXReport_bzjgqktjbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // DISTINCT keeps one row for each distinct combination of the selected columns, not
            // one row per person. Both database functions get the same fixed identifier. Rows pass
            // only when bjxa0109 is '1' and the second function returns '0'.
            string str = " SELECT DISTINCT a01.A0104 AS [性别], a01.A0117 as [民族],a01.a0141 AS [政治面貌],a01_function.age as [年龄],\r\n                        a01_function.BJJA08_BJJA0801 as [学历],dbo.a02_a0201b_a0219(a01.a00,'A795FBD9-267F-4315-9D17-A4DA2BD9846C') AS [职级]\r\n                        FROM a01 \r\n                        inner join a01_function on a01.a00 = a01_function.a00 \r\n                        WHERE   a01.bjxa0109 = '1' and dbo.A02_A0201B_BJXA0204(a01.a00 , 'A795FBD9-267F-4315-9D17-A4DA2BD9846C')='0' ";
            System.Data.DataTable table = DataSource.ExecuteQuery(str);
            form.Ctx.Put("dt", table);
            return mapping.FindForward("success");
        }
    }
}
