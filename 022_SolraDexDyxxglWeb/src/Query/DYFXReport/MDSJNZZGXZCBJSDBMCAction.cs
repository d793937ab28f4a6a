/*
 * Lists people from A01 whose BJJA60 record has bjja6003B '337A' and BJJA6004 1 and who also have
 * a C03 row with C0321 in a fixed code list. The optional date window applies to C03.C0317.
 * Execute builds the SQL from startT and endT, runs it with DataSource.ExecuteQuery and puts the
 * table as "dt" in the form context. It forwards to "success", or to "failure" if anything throws.
 */
using System;
using System.Web;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using NVelocity.Exception;
using NVelocity.Context;
using NVelocity.App;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    class MDSJNZZGXZCBJSDBMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string startT = WebCommon.GetContextValue(form, request, "startT");
            string endT = WebCommon.GetContextValue(form, request, "endT");
            // The C03 join is inner, so a person without a C03 row whose C0321 is in the list is
            // excluded. A person with several such C03 rows is listed once per row. The other
            // lookups are outer joins, so an unmatched code only leaves that column NULL.
            string strSQL = @"SELECT A01.A0101 AS [姓名],GB22611.dmcpt AS [性别],REPLACE(REPLACE(A01_function.A01_A0107,CHAR(10),''),CHAR(13),'') AS [出生日期],GB3304.dmcpt AS [民族],GB4762.dmcpt AS [政治面貌],A01_function.BJJA08_BJJA0801_Closed AS [学历], isnull(dbo.GB22613.dmcpt,'') + isnull(A01.A0128,'') AS [健康状况],zb02.dmcpt AS [工作单位],dbo.A01_Function.A02_A0215_All AS [职务],dbo.ZB86.dmcpt AS [在岗情况], dbo.BJ075.dmcpt AS [职称],dbo.BJJA60.BJJA6015 AS [所在代表团],bj558.DmCpt AS [委员代表类别] FROM a01 INNER JOIN dbo.A01_Function ON dbo.A01.A00=dbo.A01_Function.A00 INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6003B='337A' AND dbo.BJJA60.BJJA6004=1 INNER JOIN dbo.C03 ON dbo.A01.A00=c03.A00 AND dbo.C03.C0321 IN ('211','221','223','241') LEFT OUTER JOIN dbo.GB22611 ON a01.A0104=dbo.GB22611.Dmcod LEFT OUTER JOIN dbo.GB3304 ON dbo.A01.A0117=dbo.GB3304.dmcod LEFT OUTER JOIN dbo.GB4762 ON a01.A0141=dbo.GB4762.dmcod LEFT OUTER JOIN dbo.GB22613 ON dbo.A01.A0127=dbo.GB22613.dmcod LEFT OUTER JOIN dbo.ZB02 ON dbo.A01.A0157B=dbo.ZB02.dmcod left outer join A39	on A39.A00 = A01.A00 left outer join dbo.ZB86 on A39.A3944 = dbo.ZB86.dmcod LEFT OUTER JOIN dbo.BJ075 ON dbo.A01_Function.A06_BJXA0601_DmCod=bj075.dmcod LEFT OUTER JOIN bj558 ON dbo.BJJA60.bjja6016=bj558.dmcod WHERE 1=1 ";
            if (startT != null && startT != "" && endT != null && endT != "")
            {
                // The window is tested on C03.C0317, not on the BJJA60 date. Each date is cut to
                // yyyy-mm-dd text and compared as a string, with both ends included.
                strSQL = strSQL + " and convert(varchar(10),C03.C0317,120) between '" + startT.Replace("'", "''") + "' and '" + endT.Replace("'", "''") + "'";
            }
            else
            {
                if (startT != null && startT != "")
                {
                    // Only the lower bound is given, so there is no upper limit.
                    strSQL = strSQL + " and convert(varchar(10),C03.C0317,120) >= '" + startT.Replace("'", "''") + "'";
                }
                else if (endT != null && endT != "")
                {
                    // Only the upper bound is given.
                    strSQL = strSQL + " and convert(varchar(10),C03.C0317,120) <= '" + (endT ?? "").Replace("'", "''") + "'";
                }
            }
            // Ties in A01_Order, such as repeated rows for one person, come back in no fixed
            // order.
            strSQL += " ORDER BY dbo.A01_Function.A01_Order ";
            try
            {
                DataTable dtUser = DataSource.ExecuteQuery(strSQL);
                form.Ctx.Put("dt", dtUser);
                return mapping.FindForward("success");
            }
            catch (Exception)
            {
                // The exception is discarded without logging.
                return mapping.FindForward("failure");
            }
        }
    }
}
