/*
 * Lists people whose time counted from A16_BJJA1601_GetPersonInSW_Time exceeds five whole years.
 * It queries the connection from the "DBConStrSWZZB" setting, not "DBConStrQY". It also stores a
 * formatted current date from DataSource next to the list.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GBFXReport_zswzzbgzm5nlistAction : ezWeb.Controller.Action
    {
        //领导干部任职5年以上名单表Action
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {

            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSWZZB"]);
            DataTable dtt = null;
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = 50000;
                // The per-person time goes into a temp table first, so the function runs once per
                // person. With integer years, >5 means 72 months or more: 71 months yields 5 and
                // is excluded, while 72 yields 6. People with a NULL time drop out because the
                // comparison is not true.
                cmd.CommandText = @"
select a01.A00,dbo.A16_BJJA1601_GetPersonInSW_Time(a01.A00) as sw_time into #tempSW_time from a01 WHERE a01.bjxa0109 = '1' 
SELECT DISTINCT a01.a00,a01.a0101 as a0101,GB22611.dmcpt as dmcpt,dbo.datefmt1(a01.a0107) as a0107, 
                             A01_Function.A02_A0215_All as A02_A0215,dbo.datefmt1(#tempSW_time.sw_time) AS RBTime, 
                             datediff(month,#tempSW_time.sw_time,getdate())/12 AS RBNX,
                             dbo.datefmt1(a01_function.CurDutyTime) as a02_a0243_a0253,dbo.datefmt1(a01_function.curgradetime) as curgradetime 
                             FROM a01 
                            INNER JOIN dbo.A01_Function ON dbo.A01.A00 = dbo.A01_Function.A00 
                            left join #tempSW_time on a01.a00 = #tempSW_time.a00
                            LEFT OUTER JOIN dbo.GB22611 ON a01.A0104=dbo.GB22611.dmcod 
                            WHERE a01.bjxa0109 = '1'
                            AND datediff(month,#tempSW_time.sw_time,getdate())/12>5  
                            drop table #tempSW_time";
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                dtt = ds.Tables[0];
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                conn.Close();
            }
            //更新日期
            string sqlDate = @"SELECT DATENAME(yy,GETDATE())+'年'+ DATENAME(mm,GETDATE())+'月'+DATENAME(dd,GETDATE())+'日'";
            DataTable dtsjdate = DataSource.ExecuteQuery(sqlDate);

            // The date query has no FROM clause, so it always returns exactly one row and
            // Rows[0][0] exists.
            form.Ctx.Put("date", dtsjdate.Rows[0][0]);
            form.Ctx.Put("dt", dtt);
            return mapping.FindForward("success");
        }
    }
}
