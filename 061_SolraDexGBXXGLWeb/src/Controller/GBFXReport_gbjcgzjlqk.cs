/*
 * Runs one query joining a01 people to their a02, b01 and bjja16 rows and puts two copies of the
 * result in form.Ctx. dtt comes from a SqlDataAdapter on a connection opened and closed here, and
 * dt comes from DataSource.ExecuteQuery on the same text.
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
    public class GBFXReport_gbjcgzjlqk : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            DataTable dtt = null;
            // The inner joins drop any a01 person lacking an a02 row, a b01 match or a bjja16 row.
            // The WHERE keeps a02 rows with A0255 not '0' and people whose bjxa0109 is '1'. No
            // person key is selected, so DISTINCT merges people whose selected values coincide.
            string sql = @"SELECT DISTINCT  A02.a0221 AS[职级],A02.BJXA0203 AS[领导职务标识],BJJA16.BJJA1615 as [基层经历], A02.BJXA0204 as [非班子成员标识]
                         ,'' AS [基层工作时间],B01.B0131 AS [单位性质类别],B01.B0127 AS [单位级别] ,
                         B01.BJXB0107 AS [单位统计标识] ,b01.B0124 as [单位隶属关系],A02.A0255 as[任职状态]
                         FROM dbo.A01
                         INNER JOIN a02 ON dbo.A01.A00 = dbo.A02.A00
                         inner JOIN b01 ON a02.A0201B=b01.b00
                         INNER  JOIN bjja16 ON a01.a00=dbo.BJJA16.a00
                          where A02.A0255<>'0' and a01.bjxa0109 = '1'";
            System.Data.SqlClient.SqlConnection adoConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            try
            {
                adoConn.Open();
                System.Data.SqlClient.SqlCommand sqlComm = adoConn.CreateCommand();
                // 50000 seconds, about 13.9 hours.
                sqlComm.CommandTimeout = 50000;
                sqlComm.CommandType = System.Data.CommandType.Text;
                sqlComm.CommandText = sql;

                //获取记录集
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlComm);
                DataSet ds = new DataSet();
                da.Fill(ds);

                // The query is a single SELECT, so the DataSet holds exactly one table.
                dtt = ds.Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether Fill succeeded or threw, so the connection is closed before any
                // exception leaves Execute.
                adoConn.Close();
            }

            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dtt", dtt);
            return mapping.FindForward("success");
        }
    }
}
