/*
 * Runs one fixed SQL Server query that lists people with personal, education, post and delegation
 * columns under Chinese column aliases, and passes the resulting DataTable to the view through the
 * form context under "dt". The connection string is read from the HBGBDBConStr app setting.
 * Success and failure both forward to "success", so the view must handle a missing "dt".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.OleDb;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    class JSDDBYSJJHBGBRYMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Inner joins keep only A01 rows that have an A01_Function row, an A01_JB03_R row with
            // Dmcod '06' and a BJJA60 row with the shown code and BJJA6004 = 1. Every code table
            // is left-joined, so a missing code gives NULL in that column instead of dropping the
            // person. REPLACE strips CHAR(10) and CHAR(13) from the birth-date text.
            string SQL="SELECT A01.A0101 AS [姓名],GB22611.dmcpt AS [性别],REPLACE(REPLACE(A01_function.A01_A0107,CHAR(10),''),CHAR(13),'') AS [出生日期],GB3304.dmcpt AS [民族],GB4762.dmcpt AS [政治面貌],A01_function.BJJA08_BJJA0801_Closed AS [学历],\r\n                                isnull(dbo.GB22613.dmcpt,'') + isnull(A01.A0128,'') AS [健康状况],zb02.dmcpt AS [工作单位],dbo.A01_Function.A02_A0215_All AS [职务],dbo.ZB86.dmcpt AS [在岗情况], \r\n                                dbo.BJ075.dmcpt AS [职称],dbo.BJJA60.BJJA6015 AS [所在代表团],bj558.DmCpt AS [委员代表类别] FROM a01 \r\n                                INNER JOIN dbo.A01_Function ON dbo.A01.A00=dbo.A01_Function.A00 \r\n                                INNER JOIN dbo.A01_JB03_R ON A01.A00=dbo.A01_JB03_R.A00 AND dbo.A01_JB03_R.Dmcod='06' \r\n                                INNER JOIN bjjA60 ON A01.A00=BJJA60.A00 AND dbo.BJJA60.bjja6003B='337A' AND dbo.BJJA60.BJJA6004=1 \r\n                                LEFT OUTER JOIN dbo.GB22611 ON a01.A0104=dbo.GB22611.Dmcod \r\n                                LEFT OUTER JOIN dbo.GB3304 ON dbo.A01.A0117=dbo.GB3304.dmcod \r\n                                LEFT OUTER JOIN dbo.GB4762 ON a01.A0141=dbo.GB4762.dmcod \r\n                                LEFT OUTER JOIN dbo.GB22613 ON dbo.A01.A0127=dbo.GB22613.dmcod \r\n                                LEFT OUTER JOIN dbo.ZB02 ON dbo.A01.A0157B=dbo.ZB02.dmcod \r\n                                left outer join A39\ton A39.A00 = A01.A00\r\n\t                            left outer join dbo.ZB86 on A39.A3944 = dbo.ZB86.dmcod \r\n                                LEFT OUTER JOIN dbo.BJ075 ON dbo.A01_Function.A06_BJXA0601_DmCod=bj075.dmcod \r\n                                LEFT OUTER JOIN bj558 ON dbo.BJJA60.bjja6016=bj558.dmcod ";
            DataTable dt=null;
            System.Data.SqlClient.SqlConnection conn = null;

            try
            {
              
                string connstr = System.Configuration.ConfigurationManager.AppSettings["HBGBDBConStr"];
                
                conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.AppSettings["HBGBDBConStr"]);
                conn.Open();
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = SQL;
                // CommandTimeout is in seconds; a query that runs longer throws and ends up in the
                // catch.
                cmd.CommandTimeout = 1000;
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                da.Fill(ds);
               
                 // The single SELECT fills Tables[0], whose column names are the bracketed
                 // aliases.
                 dt = ds.Tables[0];

                form.Ctx.Put("dt", dt);
                conn.Close();
            
                
                // The connection is also closed in the finally block when an exception follows Open.
                return mapping.FindForward("success");

            }
            catch (Exception e)
            {
                // The message is read into a local and dropped; no "dt" is stored, yet the view is
                // still sent to "success".
                string s = e.Message;
                return mapping.FindForward("success");
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
    }
}
