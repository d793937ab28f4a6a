/*
 * Collects six tables and a connection string for one report view. First it runs a unit-level
 * query and a person-level query. It then runs two narrower copies of the person query, each
 * limited to a pair of GetB01_BJXA0118 codes. All four run one after another on a single
 * SqlConnection built from the "DBConStrQY" app setting, and each block opens and closes it. The
 * same two base queries then run again through DataSource.ExecuteQuery, and every result goes into
 * the form context before forwarding to "success".
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Security.Principal;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Security;
using NVelocity.Context;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GBFXReport_nsfgbpbqk_ssmzAction : ezWeb.Controller.Action
    {
        /// <summary>
        /// sql_singleMember returns one row per b01 unit. hasA0117 is '1' when at least one person
        /// with bjxa0109 = '1' and a0117 other than '01' has a function row on that unit for which
        /// a02_a0201b_bjxa0204 returns '0'; otherwise it is '0'.
        /// </summary>
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            // 数据库sql
            string sql_singleMember = @"SELECT DISTINCT b01.b00, b01.b0101, B01.B0131 AS [B01.B0131],B01.B0127 AS [B01.B0127] ,B01.BJXB0107 AS [B01.BJXB0107] ,B01.BJXB0118 as [B01.BJXB0118],B01.BJXB0119 AS [B01.BJXB0119],
                     b01.B0124 as [b01.B0124],[hasA0117] = case when B00_a0104.a0201b is null then '0' else '1' end
                     FROM b01
                     LEFT OUTER JOIN (select distinct a02_function.a0201b,A01.a00 from a02_function inner join a01 on a01.a00 = a02_function.a00 and a01.a0117 <>'01' 
                     and a01.bjxa0109 = '1' where dbo.a02_a0201b_bjxa0204(a01.a00,a02_function.a0201b)='0') B00_a0104 ON B00_a0104.a0201b=B01.B00 
                       where 1=1 ";
            // Person rows are distinct per person and unit, limited to bjxa0109 = '1', a0255 <>
            // '0' and the same function check. The bracketed aliases keep the expression text as
            // the column name, e.g. [B01.B0131], so readers of the table must use those literal
            // names.
            string sql1 = @"select distinct a01.a00, dbo.A02_A0201B_A0219(a01.a00, b01.b00) as [dbo.A02_A0201B_A0219(a01.a00, b01.b00)], a01.a0117 as a0117 ,
                             B01.B0131 AS [B01.B0131],B01.B0127 AS [B01.B0127] ,B01.BJXB0107 AS [B01.BJXB0107] ,b01.B0124 as [b01.B0124],B01.BJXB0118 [B01.BJXB0118],B01.BJXB0119 AS [B01.BJXB0119],
                             dbo.GetB01_BJXA0118(a01.a00) as [dbo.GetB01_BJXA0118(a01.a00)]
                             from a02_function
                             inner join a01 on a01.a00 = a02_function.a00 
                             inner join a02 on a02_function.a00=a02.a00
                             inner join b01 on a01.bjxa0118 = b01.b00 
                             LEFT OUTER JOIN GB3304 ON GB3304.Dmcod=a01.a0117 
                             where dbo.a02_a0201b_bjxa0204(a01.a00,a02_function.a0201b)='0' and a01.bjxa0109 = '1' and a02.a0255<>'0'";

            DataTable dtt = null;
            // This one connection object serves all four blocks below; Open works again on it only
            // because each finally block has closed it.
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Backslashes are doubled, so srv\inst becomes srv\\inst. Only this escaped copy goes
            // into the context as "ConnectionString"; the connection itself uses the raw setting.
            string connStr = ConfigurationSettings.AppSettings["DBConStrQY"].Replace("\\", "\\\\");
            DataTable dt;
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // CommandTimeout is in seconds, so 50000 allows about 13.9 hours per query.
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql_singleMember;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                // Only the first result set is kept; each SQL text here yields a single SELECT.
                dtt = ds.Tables[0];
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closing here is what lets the next block call Open on the same object.
                conn.Close();
            }
            dt = null;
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



            DataTable dtqxjj = null;
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                // This is sql1 without the BJXB0119 and GetB01_BJXA0118 columns, plus a filter on
                // codes '0121' and '0122'. Because the joins and the other conditions are
                // identical, every a00 in dtqxjj also appears in dt.
                cmd.CommandText = @"select distinct a01.a00, dbo.A02_A0201B_A0219(a01.a00, b01.b00) as [dbo.A02_A0201B_A0219(a01.a00, b01.b00)], a01.a0117 as a0117 , 
                                   B01.B0131 AS [B01.B0131],B01.B0127 AS [B01.B0127] ,B01.BJXB0107 AS [B01.BJXB0107] ,b01.B0124 as [b01.B0124],B01.BJXB0118 [B01.BJXB0118] 
                                   from a02_function 
                                   inner join a01 on a01.a00 = a02_function.a00  
                                   inner join a02 on a02_function.a00=a02.a00 
                                   inner join b01 on a01.bjxa0118 = b01.b00 
                                   LEFT OUTER JOIN GB3304 ON GB3304.Dmcod=a01.a0117  
                                   where dbo.a02_a0201b_bjxa0204(a01.a00,a02_function.a0201b)='0' and a01.bjxa0109 = '1' and a02.a0255<>'0' 
                                   and dbo.GetB01_BJXA0118(a01.a00) in ('0121','0122') ";
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                dtqxjj = ds.Tables[0];
            }
            catch (Exception e)
            {
                throw e;

            }
            finally
            {
                conn.Close();
            }


            DataTable dtqxcj = null;
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 50000;
                cmd.CommandType = CommandType.Text;
                // Identical to the previous query except that the code pair is '0131' and '0132'.
                // The two subsets share no rows because their codes do not overlap.
                cmd.CommandText = @"select distinct a01.a00, dbo.A02_A0201B_A0219(a01.a00, b01.b00) as [dbo.A02_A0201B_A0219(a01.a00, b01.b00)], a01.a0117 as a0117 , 
                                   B01.B0131 AS [B01.B0131],B01.B0127 AS [B01.B0127] ,B01.BJXB0107 AS [B01.BJXB0107] ,b01.B0124 as [b01.B0124],B01.BJXB0118 [B01.BJXB0118] 
                                   from a02_function 
                                   inner join a01 on a01.a00 = a02_function.a00  
                                   inner join a02 on a02_function.a00=a02.a00 
                                   inner join b01 on a01.bjxa0118 = b01.b00 
                                   LEFT OUTER JOIN GB3304 ON GB3304.Dmcod=a01.a0117  
                                   where dbo.a02_a0201b_bjxa0204(a01.a00,a02_function.a0201b)='0' and a01.bjxa0109 = '1' and a02.a0255<>'0' 
                                   and dbo.GetB01_BJXA0118(a01.a00) in ('0131','0132') ";
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                dtqxcj = ds.Tables[0];
            }
            catch (Exception e)
            {
                throw e;

            }
            finally
            {
                conn.Close();
            }


            string singleMember = sql_singleMember;
            string allMember = sql1;
            // dt1 and dt2 use the same SQL text as dtt and dt but go through DataSource rather
            // than the DBConStrQY connection. The pairs match only if both reach the same data.
            DataTable dtdt1 = DataSource.ExecuteQuery(singleMember);
            DataTable dtdt2 = DataSource.ExecuteQuery(allMember);

            // Keys map tables as dtt/dt1 = unit query, dt/dt2 = person query, dtqxjj/dtqxcj = the
            // two code-filtered subsets.
            form.Ctx.Put("dtt", dtt);
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dt1", dtdt1);
            form.Ctx.Put("dt2", dtdt2);
            form.Ctx.Put("dtqxjj", dtqxjj);
            form.Ctx.Put("dtqxcj", dtqxcj);
            form.Ctx.Put("ConnectionString", connStr);

            return mapping.FindForward("success");
        }
    }
}
