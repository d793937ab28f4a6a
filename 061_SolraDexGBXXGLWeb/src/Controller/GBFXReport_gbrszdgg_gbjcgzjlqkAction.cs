/*
 * Returns, under the key dt, the distinct combinations of a02 unit, rank and leadership codes,
 * b01.BJXB0107 and the bjja16 value for people whose a02.a0255 is '1'. The rows are fetched
 * through DataSource.ExecuteQuery.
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
    public class GBFXReport_gbrszdgg_gbjcgzjlqkAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            // The inner join to bjja16 drops anyone without a bjja16 row, while the LEFT joins
            // keep rows lacking b01 or code-table matches. With no person key in the SELECT,
            // DISTINCT returns one row per distinct combination of the six output values, not one
            // per person.
            string sql = @"SELECT DISTINCT a02.a0209 AS [任职机构性质类别],a02.a0207 AS [任职机构级别],b01.BJXB0107 AS [单位统计标识] ,
                         A02.a0221 AS[职级],A02.BJXA0203 AS[领导职务标识],BJJA16.BJJA1615 as [基层经历]
                         FROM dbo.A01 
                         INNER JOIN a02 ON dbo.A01.A00 = dbo.A02.A00 
                         LEFT OUTER JOIN b01 ON a02.A0201B=b01.b00 
                         LEFT OUTER JOIN BJ008 ON b01.BJXB0107=dbo.BJ008.Dmcod
                         LEFT OUTER JOIN zb09 ON zb09.Dmcod=a02.A0221
                         LEFT OUTER JOIN BJ001 ON BJ001.Dmcod=a02.BJXA0203
                         LEFT OUTER JOIN zb04 ON dbo.ZB04.Dmcod=A02.A0209
                         LEFT OUTER JOIN zb03 ON zb03.Dmcod=a02.A0207
                         inner  JOIN bjja16 ON a01.a00=dbo.BJJA16.a00
                         LEFT OUTER JOIN BJ555 ON BJ555.Dmcod=BJJA16.BJJA1615
                         where a02.a0255='1' ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }
    }
}
