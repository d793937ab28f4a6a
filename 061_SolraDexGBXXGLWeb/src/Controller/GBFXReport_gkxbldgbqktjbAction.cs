/*
 * Counts the qualifying a02 rows per unit key, attaches the count to every b01 row, and passes the
 * result to the view twice. The adapter copy goes in as dtcjbz and the DataSource.ExecuteQuery
 * copy as dtsggbbz. A backslash-escaped connection string goes in as ConnectionString.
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
    public class GBFXReport_gkxbldgbqktjbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {

            // #tempb01 gets one row per A0201b, counting a02 rows where BJXA0204 is 0, BJXA0208 is
            // '1' and a0255 is not '0'. The LEFT join keeps every b01 row, so a unit with no such
            // row gets a null count rather than 0. The temp table is dropped at the end of the
            // batch, and only the middle SELECT yields a result set.
            string sql = @"SELECT DISTINCT a02.A0201b,count(*) A00_count  into #tempb01  FROM a02 
                                             WHERE A02.BJXA0204=0 AND A02.BJXA0208='1' and a02.a0255<>'0'
                                            GROUP BY A0201b  
                          SELECT DISTINCT b01.b0101, B01.B0131 AS [B01.B0131],B01.B0127 AS [B01.B0127] ,B01.B0127 AS [B01.B0127],                            b01.BJXB0107 AS [b01.BJXB0107],b01.B0124 as [b01.B0124],#tempb01.A00_Count as [#tempb01.A00_Count]
                          FROM B01
                          left outer join  #tempb01 ON #tempb01.A0201b=b01.b00 
                           drop table #tempb01";
            DataTable dtt=null;
            System.Data.SqlClient.SqlConnection adoConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Doubles backslashes: a\b becomes a\\b.
            string strDBcon = System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"].Replace("\\","\\\\");
            try
            {
                adoConn.Open();
                System.Data.SqlClient.SqlCommand sqlComm = adoConn.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.Text;
                // 50000 seconds, about 13.9 hours.
                sqlComm.CommandTimeout = 50000;
                sqlComm.CommandText = sql;

                //获取记录集
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlComm);
                DataSet ds = new DataSet();
                da.Fill(ds);

                // The only table in ds comes from the middle SELECT, since SELECT INTO and DROP
                // return no rows.
                dtt = ds.Tables[0];
             }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                adoConn.Close();
            }
            DataTable dt=DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dtsggbbz", dt);
            form.Ctx.Put("dtcjbz", dtt);
            form.Ctx.Put("ConnectionString", strDBcon);
            return mapping.FindForward("success");
        }
     
 }
}
