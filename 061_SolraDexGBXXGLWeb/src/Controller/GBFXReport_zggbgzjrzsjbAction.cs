/*
 * Produces a table of service dates for Party cadres. A single batch builds three temp tables of
 * earliest dates per person and code, then left joins them onto the selected people and drops the
 * tables. The batch runs through DataSource.ExecuteQuery into "dt" and again on a SqlConnection
 * from "DBConStrQY" into "dtt".
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web.SessionState;
using System.Security.Principal;
using SolraDex.Security;
using SolraDex.GBXXGL.Data;
using NVelocity.Context;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GBFXReport_zggbgzjrzsjbAction : ezWeb.Controller.Action
    {
        //中共干部工作经历任职时间表
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            // #tempA05_A0501b_A0504 holds the earliest a0504 per person for six a0501b codes;
            // HAVING filters on the grouped column after grouping. #tempA02_A0221_A0243 holds the
            // earliest A0243 for bjxa0203 = '1' rows, and #tempa02_a0221 does the same for active
            // bjxa0203 = '0' rows. Each temp table has at most one row per person and code, and
            // each join fixes the code, so a join adds no duplicate rows. A person lacking a code
            // gets NULL in that date column. The drops at the end let the same session run the
            // batch again.
            string sql1 = @"
                        select a05.a00 ,a05.a0501b,min(a05.a0504) as a0504  into #tempA05_A0501b_A0504 from a05
                        inner join a01 on a05.a00 = a01.a00 and a01.bjxa0109 = '1' where  a05.a0504 is not null  
                        group by a05.a00 ,a05.a0501b having a05.a0501b in ('0150','0142','0141','0132','0131','0122')  
                        order by a05.a00 ,a05.a0501b

                        --最高领导职务的职务级别
                        select a02.a00 ,a02.a0221,min(a02.A0243) as A0243 into #tempA02_A0221_A0243 from a01 
                        inner join a02 on a01.a00 = a02.a00 and a01.bjxa0109 = '1' and a02.bjxa0203 = '1' and a02.a0221 in( '0132','0131','0122')
                        and a02.A0243 is not null
                        group by a02.a00 ,a02.a0221
                        order by a02.a00 ,a02.a0221

                        ----最高非领导职务的职务级别
                        select  min(a02.A0243) as A0243 ,a02.a00,a02.a0221 into #tempa02_a0221 from a02 
                        INNER join a01 on a01.a00=a02.a00 and a02.a0221 in( '0132','0131','0141','0142')
                        where  A0255<>'0' and BJXA0203='0'  and isnull(a0221,'') <>''
                        group by a02.a00,a02.a0221
                        order by a02.a0221,a02.a00

                        SELECT DISTINCT A01.A00,a01.a0101 AS a0101,dbo.DateFmt1(A01.A0107) as A0107,
                        A01_Function.A02_A0215_All_MingCe as A02_A0215 , dbo.datefmt1(a01_function.CurDutyTime) AS CurDutyTime,
                        dbo.datefmt1(a05_0150.a0504)     AS kydate,
                        dbo.datefmt1(a05_0142.a0504)     AS fkjdate,
                        dbo.datefmt1(a05_0141.a0504 )    AS zkjdate,
                        dbo.datefmt1(a05_0132.a0504)     AS fcjdate,
                        dbo.datefmt1(a05_0131.a0504)     AS zcjdate,
                        dbo.datefmt1(a02_0132.a0243) as  fczdate,
                        dbo.datefmt1(a02_0131.a0243)  zczdate,
                        dbo.datefmt1(a02_0122.a0243) as fjzdate,
                        dbo.datefmt1(a02_a0221.A0243) as fczzcjdate
                        FROM a01
                        INNER JOIN dbo.A01_Function ON dbo.A01.A00 = dbo.A01_Function.A00 and a01.bjxa0109 = '1'
                        inner join (
                        select distinct  a02.a00 from a02 
                        inner join b01 on b01.b00 = a02.a0201b and a02.a0255<>'0' and b01.bjxb0113 in ('103','A02','A05','A06')
                        )b01_zg on  b01_zg.a00 = a01.a00
                         left join #tempA05_A0501b_A0504 a05_0150 on a05_0150.a00 = a01.a00 and a05_0150.a0501b = '0150'
                         left join #tempA05_A0501b_A0504 a05_0142 on a05_0142.a00 = a01.a00 and a05_0142.a0501b = '0142'
                         left join #tempA05_A0501b_A0504 a05_0141 on a05_0141.a00 = a01.a00 and a05_0141.a0501b = '0141'
                         left join #tempA05_A0501b_A0504 a05_0132 on a05_0132.a00 = a01.a00 and a05_0132.a0501b = '0132'
                         left join #tempA05_A0501b_A0504 a05_0131 on a05_0131.a00 = a01.a00 and a05_0131.a0501b = '0131'
                         left join #tempA02_A0221_A0243 a02_0132 on a02_0132.a00 = a01.a00 and a02_0132.a0221 = '0132'
                         left join #tempA02_A0221_A0243 a02_0131 on a02_0131.a00 = a01.a00 and a02_0131.a0221 = '0131'
                         left join #tempA02_A0221_A0243 a02_0122 on a02_0122.a00 = a01.a00 and a02_0122.a0221 = '0122' 
						 left join #tempa02_a0221     a02_a0221 on  a02_a0221.a00=a01.a00  and a02_a0221.a0221='0131'  
                         ORDER BY a0101 

drop table #tempA05_A0501b_A0504 
drop table #tempA02_A0221_A0243 
drop table #tempa02_a0221



";
            // First run of the batch; its temp tables are created and dropped before the second
            // run starts.
            DataTable dt = DataSource.ExecuteQuery(sql1);
            DataTable dtt = null;
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                // The same batch runs on the DBConStrQY connection, whose temp tables are separate
                // from any session DataSource used.
                cmd.CommandText = sql1;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                // Tables[0] is the final SELECT, because SELECT INTO and DROP TABLE statements
                // return no result sets.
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
            
            
            
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dtt", dtt);
            return mapping.FindForward("success");
        }
    }
}
