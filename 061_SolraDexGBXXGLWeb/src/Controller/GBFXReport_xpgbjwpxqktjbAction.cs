/*
 * Prepares the data for a cadre training statistics view. It reads personnel rows with training
 * category, unit rows for people whose posts carry codes '0121'/'0122', and units that pass a
 * per-unit count threshold from a temp-table batch. The three queries run one after another on a
 * single SqlConnection from "DBConStrQY", which each block reopens and closes. The personnel query
 * then runs again through DataSource.ExecuteQuery, and all tables plus an escaped connection
 * string go into the form context.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GBFXReport_xpgbjwpxqktjbAction : ezWeb.Controller.Action
    {
        //干部教育培训情况统计表
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            //提取人员数据
            string sql1 = @"SELECT DISTINCT a01.a00, a01.a0101 AS [姓名],  b01.b0101,  b01.B0124 AS [单位隶属关系],
                                    B01.B0131 AS [单位性质类别],   B01.BJXB0107 AS [单位统计标识],   B01.B0127 [单位级别],
                                    A11.A1101 AS [培训类别],   a01_function.a05_a0501b_dmcod AS [职级],   A01.BJXA0110 AS [干部类别]
                                    FROM    dbo.A01
                                    inner join a01_function on a01.a00 = a01_function.a00
                                    left JOIN dbo.A11 ON dbo.A01.A00 = dbo.A11.A00
                                    INNER JOIN b01 ON a01.bjxa0118 = b01.B00
                                    WHERE   a01.bjxa0109 = '1' ";

      // Distinct unit rows for units that have a person assigned via bjxa0118 and a post (a0201b)
      // with a0221 in '0121'/'0122'. The Chinese aliases are the column names the result carries.
      string sql3 = @"SELECT  distinct  B01.B0101 AS [单位名称], b01.B0124 AS [单位隶属关系],B01.B0131 AS [单位性质类别],B01.BJXB0107 AS [单位统计标识],
                                    B01.B0127 [单位级别]
                                    FROM    b01
                                    inner JOIN dbo.A01 ON a01.BJXA0118 = dbo.b01.b00
                                    inner JOIN A02 ON A02.A0201B = B01.B00
                                    LEFT OUTER JOIN a11 ON a01.a00 = a11.a00
                                    where A02.a0221 in('0121','0122')   ";
            DataTable dt = null;
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Doubling backslashes turns srv\inst into srv\\inst; this copy is stored under "Conn"
            // and is never used to connect.
            string connStr = ConfigurationSettings.AppSettings["DBConStrQY"].Replace("\\", "\\\\");
            try
            {

                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql1;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                // The left join to A11 gives one row per training record, so a person with several
                // A11 rows appears several times, each with a different A1101.
                dt = ds.Tables[0];
                
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                conn.Close();
            }

            DataTable dtbz = null;
            try
            {

                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql3;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                dtbz = ds.Tables[0];

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                conn.Close();
            }
            DataTable dtbzjw = null;
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                // COUNT(*) counts joined rows, not people: a person with two qualifying a02 rows
                // adds 2. The A1101 = '08' condition in WHERE discards A11 non-matches, and
                // a00_count >= 2 discards units absent from #tempb01, so both left joins act as
                // inner joins. A unit counting 3 is kept; one counting 1 or 0 is dropped.
                cmd.CommandText = @"SELECT  A01.bjxa0118, COUNT(*) a00_count INTO #tempb01
                                    FROM  a01
                                    INNER JOIN a02 ON a02.a00 = a01.a00
                                    LEFT OUTER JOIN A11 ON A01.a00=A11.a00
                                    WHERE   a02.a0255 <>'0'   AND A02.BJXA0204 = 0 AND a02.a0221 IN ('0121','0122') AND A11.A1101='08'
                                    GROUP BY bjxa0118
                                    SELECT  distinct
                                    B01.B0101 AS [单位名称], b01.B0124 AS [单位隶属关系],B01.B0131 AS [单位性质类别],
                                    B01.BJXB0107 AS [单位统计标识], B01.B0127 [单位级别]
                                    FROM    b01
                                    LEFT OUTER JOIN #tempb01 ON #tempb01.bjxa0118=b01.b00
                                    WHERE   b01.B0124 in('45','61') and  b01.bjxb0107 in ('101','121','131','141') and b01.b0131='1'  and  #tempb01.a00_count>=2 
                                    ORDER BY  B01.B0101
                                    drop table #tempb01";
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                // Tables[0] is the final SELECT, because SELECT INTO and DROP TABLE return no
                // result sets. The temp table is dropped in the same batch, so a pooled session
                // can run it again without a name clash.
                dtbzjw = ds.Tables[0];
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                conn.Close();
            }

            string dtsgbz = sql1;

            // Same text as sql1, so "dtsgbz" holds the personnel rows again, read through
            // DataSource instead of the DBConStrQY connection.
            DataTable dts2 = DataSource.ExecuteQuery(dtsgbz);

            form.Ctx.Put("dtsgbz", dts2);
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dtbz", dtbz);
            form.Ctx.Put("dtbzjw", dtbzjw);
            // This view receives the escaped string under "Conn", not "ConnectionString".
            form.Ctx.Put("Conn", connStr);
            return mapping.FindForward("success");
        }
    }
}
