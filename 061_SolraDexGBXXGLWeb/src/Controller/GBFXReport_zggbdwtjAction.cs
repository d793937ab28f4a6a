/*
 * Builds the person-level dataset for a statistics view of Party cadres. A single query runs
 * twice: once on a SqlConnection from "DBConStrQY", with the result stored as "dtt", and once
 * through DataSource.ExecuteQuery, with the result stored as "dt". An escaped copy of the
 * connection string is stored as "Conn".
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
    /// <summary>
    /// The query keeps people with bjxa0109 = '1' who either hold an active post (a0255 &lt;&gt;
    /// '0') in a unit whose bjxb0113 is '103', 'A02', 'A05' or 'A06', or have BJXA0133 = '1'. UNION
    /// removes duplicates between the two routes. The left join to a29 keeps people without a29
    /// rows, with NULL columns, but repeats a person once per a29 row. Year columns use whole
    /// months divided by 12 in integer arithmetic, so 35 months yields 2.
    /// </summary>
    public class GBFXReport_zggbdwtjAction : ezWeb.Controller.Action
    {
        //中共干部队伍情况统计表Action
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            //提取人员数据
            string sql1 = @"select DISTINCT
                        a02_a0215_dpc_dmcod as [A02_A0215_DPC_DmCod],
                        a01.A0104 as [A0104],
                        A0117 as [A0117],
                        a01_function.bjja08_bjja0814_bjja0830_qrz as [bjja08_bjja0814_bjja0830_qrz],
                        a01_function.BJJA08_BJJA0814_DmCod as [BJJA08_BJJA0814_DmCod],
                        a01_function.BJJA08_BJJA0835_DmCod as [BJJA08_BJJA0835_DmCod],
                        dbo.age(a01.a00) as [dbo.age(a01.a00)],
                        datediff(month, a01_function.curdutytime, getdate()) / 12 as [datediff(month,curdutytime, getdate()) / 12],
                        datediff(month, a01_function.curgradetime, getdate()) / 12 as [datediff(month,curgradetime, getdate()) / 12],
                        datediff(month, a01.a0144, getdate()) / 12 as [datediff(month,a0144,getdate()) / 12],
                        left(a01_function.BJJA08_BJJA0814_BJJA0810_DmCod, 2) as [left(BJJA08_BJJA0814_BJJA0810_DmCod, 2)],
                        a29.A2911 AS [A2911], a29.A2927 AS [A2927],a29.A2931 AS [A2931], a29.A2934 AS [A2934],
                        dbo.BJJA16_BJXB0113(a01.a00) AS [dbo.BJJA16_BJXB0113(a01.a00)],
                        dbo.B01_GetzzbmTime(a01.a00) as [dbo.B01_GetzzbmTime(a01.a00)],
                        b01.BJXB0107 AS [BJXB0107]
                        from  a01
                        inner join a01_function on a01.a00 = a01_function.a00
                        inner join ( select distinct a02.a00  from   a02
                        inner join b01 on b01.b00 = a02.a0201b
                        and a02.a0255 <> '0' and b01.bjxb0113 in ( '103', 'A02', 'A05', 'A06' )
                        union select a00 from   a01 where  a01.bjxa0109 = '1' and a01.BJXA0133 = '1') b01_zg on b01_zg.a00 = a01.a00
                        LEFT OUTER JOIN a29 on a29.a00=a01.a00
                        inner join b01 on b01.b00=a01.bjxa0118
                        where  a01.bjxa0109 = '1'  ";
            DataTable dtt = null;
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Backslashes are doubled, e.g. srv\inst becomes srv\\inst; only the context receives
            // this copy.
            string connStr = ConfigurationSettings.AppSettings["DBConStrQY"].Replace("\\", "\\\\");
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // The timeout is 50000 seconds, roughly 13.9 hours.
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql1;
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
            string singleMember = sql1;

            // Same SQL as the direct run above, so "dt" and "dtt" differ only if DataSource reads
            // different data than DBConStrQY.
            DataTable dt = DataSource.ExecuteQuery(singleMember);


            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dtt", dtt);
            form.Ctx.Put("Conn", connStr);
            return mapping.FindForward("success");
        }
    }
}
