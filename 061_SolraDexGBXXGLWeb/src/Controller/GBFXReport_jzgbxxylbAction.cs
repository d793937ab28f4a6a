/*
 * Lists people from a01 who have both a bjja94 row and an A01_Function row, with formatted dates
 * and a single-line text column. The rows go to the view as dt via DataSource.ExecuteQuery.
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
    public class GBFXReport_jzgbxxylbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {

            // CONVERT style 120 cut to nvarchar(10) gives yyyy-mm-dd. The REPLACE calls strip
            // CHAR(10) and CHAR(13), so the dbo.a17_jianli text becomes one line. The BJXA0249 =
            // '38' test sits in the ON clause, so people without such an a02 row still appear with
            // null a02 columns; in the WHERE it would drop them. isnull turns missing parts into
            // '', so azjb is then just the separating space.
            string sql = @"SELECT DISTINCT  a01.A0101 AS A0101,GB22611.dmcpt as dmcpt,dbo.datefmt1(a01.a0107) as a0107,bj545.DmCpt AS bdjz,
                        dbo.BJJA94.BJJA9409 AS BJJA9409,bjja94.BJJA9410 AS BJJA9410,CONVERT(nvarchar(10),bjja94.BJJA9411,120) AS BJJA9411,bjja94.BJJA9412 AS BJJA9412,
                        bjja94.BJJA9413 AS BJJA9413,CONVERT(nvarchar(10),bjja94.BJJA9414,120) AS BJJA9414 ,a01_function.a01_a0111b_bjxa0111c AS bjxa0111c,
                        a01_function.bjja08_bjja0812_bjja0830 AS bjja0830, REPLACE(REPLACE(dbo.a17_jianli(a01.a00),CHAR(10),''),CHAR(13),'') AS GetPersonBaseInf,
                        isnull(zb02_a0201b.dmcpt,'')+isnull(a02.bjxa0201c,'') AS azdw ,
                        isnull(zb08_a0215b.DmCpt, '')+' '+ISNULL(A0221,'') AS azjb,
                       a02.A0243 AS aztime
                         
                        FROM dbo.A01
                        LEFT OUTER JOIN dbo.GB22611 ON a01.A0104=dbo.GB22611.dmcod 
                        INNER JOIN bjja94 ON dbo.A01.a00=dbo.BJJA94.A00
                        left JOIN  bj545 ON dbo.BJ545.Dmcod=dbo.BJJA94.BJJA9408
                        INNER JOIN dbo.A01_Function ON a01.a00=dbo.A01_Function.A00
                        left join a02 on a01.a00 = a02.a00 and a02.BJXA0249='38'
                        left join zb02 zb02_a0201b  on zb02_a0201b.dmcod = a02.a0201b 
                        LEFT OUTER JOIN zb08 zb08_a0215b ON zb08_a0215b.DmCod = a02.A0215B
                        ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dt", dt);


            return mapping.FindForward("success");
        }

    }
}
