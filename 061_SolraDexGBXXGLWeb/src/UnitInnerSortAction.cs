/*
 * Lists the people whose BJXA0118 equals the given unit, together with the unit name from B01 and
 * a sort key. The rows are ordered by A01_Order. The table and unit id are put into the view
 * context, and a "moveTo" request is forwarded to a separate view with the selected person's id.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity;
using System.Data.SqlClient;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Controller;

namespace SolraDex.GBXXGL.Web
{
    public class UnitInnerSortAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string UnitId = WebCommon.GetContextValue(form, request, "UnitID");
            string ForwardType = WebCommon.GetContextValue(form, request, "forwardType");
            string selectPersonId = WebCommon.GetContextValue(form, request, "selectPersonId");
            // A session without USER_ID throws here before the query runs.
            string user_id = HttpContext.Current.Session["USER_ID"].ToString();

            // A0225 reports a fixed default key when a01_order is null, but the ORDER BY uses the
            // raw a01_order column.
            string sql2 = @"SELECT distinct A01.A00,A01.A0101, a01.A0201B, 
                B01.b0101, ifnull(a01_order,'0000000000-0000000000-0000000000-0000001000') as A0225
                FROM a01
                INNER JOIN B01 ON B01.B00=A01.BJXA0118 
                WHERE BJXA0118 ='{0}'
                ORDER  BY a01.A01_Order";

            // Backslashes are doubled and single quotes doubled before the id goes inside '{0}',
            // and null becomes empty. For example, A'1 becomes A''1.
            sql2 = string.Format(sql2, (UnitId ?? "").Replace("\\", "\\\\").Replace("'", "''"));

            DataTable dt = DataSource.ExecuteQuery(sql2);

            form.Ctx.Put("DT", dt);
            form.Ctx.Put("UnitID", UnitId);

            if (ForwardType == "moveTo")
            {
                form.Ctx.Put("selectPersonId", selectPersonId);
                return mapping.FindForward("moveToSuccess");
            }
            return mapping.FindForward("success");
        }
    }
}
