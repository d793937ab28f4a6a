/*
 * Collects the people whose a02.BJXA0205 is '1' and whose A4917 falls in the current year, joined
 * with their a49 and unit data. The rows go to the view twice: once fetched through a
 * SqlDataAdapter here, once through DataSource.ExecuteQuery. A backslash-escaped copy of the
 * DBConStrQY connection string is stored under the key Conn.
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
    public class GBFXReport_gbjlqktjb : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            DataTable dtt=null;
            // Style 112 formats a date as yyyymmdd, and NVARCHAR(4) keeps the first four
            // characters. Both sides therefore reduce to a four-digit year, and the filter keeps
            // A4917 values in the year of GETDATE(). b01 is LEFT joined, so a person whose
            // a02.A0201B has no b01 row stays, with null B01 columns; a49 and a02 are inner joins.
            // Selecting a01.a00 makes DISTINCT keep a row per person and per differing combination
            // of the other columns.
            string sql = @"SELECT  distinct a01.a00, A49.A4914 AS [A49.A4914],A49.A4911 AS [A49.A4911],A49.A4901  AS [A49.A4901],a02.a0221 AS [a02.a0221],
                        B01.B0131 AS [B01.B0131],B01.B0127 AS [B01.B0127],B01.BJXB0107  AS [B01.BJXB0107],A02.BJXA0205 as [交流标识],b01.B0124 as [b01.B0124] FROM dbo.A01 
                        INNER JOIN a49 ON dbo.A01.A00 = dbo.A49.A00
                        INNER JOIN a02 ON a01.a00=a02.a00   LEFT OUTER JOIN b01 ON a02.A0201B=b01.b00
                        where A02.BJXA0205='1' and  CONVERT(NVARCHAR(4),A4917,112)=CONVERT(NVARCHAR(4),GETDATE(),112) ";
            System.Data.SqlClient.SqlConnection adoConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Each backslash is doubled, for example a\b becomes a\\b.
            string strDBcon = System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"].Replace("\\","\\\\");
            try
            {
                adoConn.Open();
                System.Data.SqlClient.SqlCommand sqlComm = adoConn.CreateCommand();
                sqlComm.CommandTimeout = 50000;
                sqlComm.CommandType = System.Data.CommandType.Text;
                sqlComm.CommandText = sql;

                //获取记录集
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlComm);
                DataSet ds = new DataSet();
                da.Fill(ds);

                dtt = ds.Tables[0];
             }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the connection on success and on failure alike.
                adoConn.Close();
            }
           
            DataTable dt=DataSource.ExecuteQuery(sql);
                form.Ctx.Put("dt", dt);
            form.Ctx.Put("dtt", dtt);
            form.Ctx.Put("Conn", strDBcon);
            return mapping.FindForward("success");

        }


      }
}
