/*
 * Selects each person whose bjxa0109 is 1 and who has an a02 row with a0255 not '0' and BJXA0204
 * '0', with age, rank and the b01 unit found through a01.bjxa0118. The same text runs through
 * DataSource.ExecuteQuery into dt and through a direct SqlDataAdapter into dtt. The escaped
 * connection string is stored as ConnectionString.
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
    public class GBFXReport_ldbznljgqktjbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            // t1 serves only as a filter, since none of its columns are selected. A person with
            // several qualifying a02 rows joins several times, and DISTINCT collapses those rows
            // because a01.a00 and the other columns repeat. b01 is matched on a01.bjxa0118, not on
            // t1.a0201b, so the unit shown is the one recorded on the person's a01 row.
            string sql = @" SELECT DISTINCT a01.a00,dbo.A02_A0201B_A0219(a01.a00,b01.b00) AS [职务类别], dbo.age(a01.a00) AS [年龄], dbo.GetB01_BJXA0118(a01.A00)  as [职级],
                            b01.B0131 AS [任职机构性质类别],b01.B0127 AS [任职机构级别],B01.BJXB0107 AS [单位统计标识],b01.B0124 as [单位隶属关系]
                            FROM dbo.A01 
                           
							INNER JOIN  ( select distinct a00,a0201b,A0219,a0221 from a02 where a0255<>'0' and BJXA0204='0' ) t1 on a01.a00 = t1.a00   and a01.bjxa0109=1
                            INNER JOIN  b01 ON a01.bjxa0118=b01.b00  ";
            DataTable dt = DataSource.ExecuteQuery(sql);

            DataTable dtt=null;
            System.Data.SqlClient.SqlConnection adoConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Backslashes are doubled, so a\b becomes a\\b.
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

                // Single SELECT, so Tables[0] is its whole result.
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
            form.Ctx.Put("ConnectionString", strDBcon);
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dtt", dtt);
           
           
            return mapping.FindForward("success");
        }
      
    }
}
