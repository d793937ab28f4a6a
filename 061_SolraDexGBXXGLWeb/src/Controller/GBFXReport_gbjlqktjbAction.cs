/*
 * Fetches a01 people joined to their a02 rows, with the year of A0243 as a four-digit string, and
 * hands the result to the view as dt through DataSource.ExecuteQuery.
 */
using System;
using System.Data;
using System.Drawing.Imaging;
using System.Web;
using System.Web.SessionState;
using Aspose.Words;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GBFXReport_gbjlqktjbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            // where 1=1 adds no filter, and LEFT OUTER JOIN b01 keeps a02 rows whose A0201B has no
            // b01 row.
            string sql = @"SELECT DISTINCT BJXA0205 AS [交流标识],BJXA0249 AS [任职类别],CONVERT(NVARCHAR(4),A0243,112) AS [任职时间],A0205 AS [单位隶属关系] ,A0207 AS [单位级别],
                           A0209 AS [单位性质类别],BJXA0204 as [班子成员标识] FROM dbo.A01
                           INNER JOIN a02 ON dbo.A01.A00 = dbo.A02.A00  LEFT OUTER JOIN b01 ON a02.A0201B=b01.b00 where 1=1";
            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");

        }


      }
}
