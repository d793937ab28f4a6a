/*
 * Builds the data for one report page by running three SQL texts against the database named by the
 * DBConStrQY setting, then hands every result to the view through form.Ctx. The b01-only query and
 * the temp-table batch each run twice: once through DataSource.ExecuteQuery, and once through a
 * SqlDataAdapter on a connection this method opens and closes itself. A third batch, written
 * inline, repeats the temp-table work with an age filter. The tables go in under dt, dtt, dtbz,
 * dtcjbz and dtqxbz, with the escaped connection string, before the "success" forward is returned.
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
    public class GBFXReport_bzpbqktjbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            // Reads only b01, so every distinct combination of b01.b0101 and the four aliased b01
            // columns appears, whether or not any person is linked to it.
            string sql = @"SELECT DISTINCT
                            b01.b0101,
                            B01.B0131 AS [任职机构性质类别],
                            B01.B0127 AS [任职机构级别],
                            B01.BJXB0107 AS [单位统计标识],
                            b01.B0124 as [单位隶属关系]
                    FROM    b01";
            // This is a three-statement batch. The two SELECT INTO statements fill session temp
            // tables, and only the final SELECT returns rows, so an adapter gets a single table.
            // #tempb00_a0104 holds a02_function people whose a01.bjxa0109 is '1' and whose
            // dbo.a02_a0201b_bjxa0204 result is '0'. #tempb01 counts a02 rows per a0201b where
            // A0255 is not empty. Both are LEFT joined, so a b01 row with no match still appears,
            // with null age, rank and count values. The closing DROPs let the batch run again on
            // the same session without SELECT INTO failing on an existing table.
            string sql1 = @" select DISTINCT a02.a0201b, a02.A0221,a01.a00,a01.bjxa0118 INTO #tempb00_a0104
                          from    a02_function
                                    inner join a01 on a01.a00 = a02_function.a00  and a01.bjxa0109 = '1'
                                   INNER JOIN a02 ON a02.a00=dbo.A02_Function.A00
                          where     dbo.a02_a0201b_bjxa0204(a01.a00, a02_function.a0201b) = '0'
                     SELECT DISTINCT a02.A0201b,count(*) A00_count  into #tempb01  FROM a02 
                     INNER JOIN a01 ON a01.a00=a02.a00  WHERE a02.A0255<>'' GROUP BY a0201b
                     SELECT DISTINCT
                            b01.b00,
                            B01.B0131 AS [任职机构性质类别],
                            B01.B0127 AS [任职机构级别],
                            B01.BJXB0107 AS [单位统计标识],
                            b01.B0124 as [单位隶属关系],
                            dbo.Age(B00_a0104.a00) AS [年龄],
                            dbo.a02_a0201b_a0219(B00_a0104.a00,b01.b00) AS [职级],
                            b01_a0201b.A00_count as [干部人数]
                    FROM    b01
                    LEFT OUTER JOIN #tempb00_a0104 AS B00_a0104 ON B00_a0104.bjxa0118 = B01.B00  
                    Left outer join #tempb01 b01_a0201b on b01_a0201b.a0201b=b01.b00 where   1 = 1 
                    DROP TABLE #tempb00_a0104 
                    Drop table #tempb01";
            DataTable dt = DataSource.ExecuteQuery(sql1);
            DataTable dtbz = DataSource.ExecuteQuery(sql);
            DataTable dtt=null;
            // One connection object serves all three direct queries below. Each block opens it and
            // its finally closes it, which the next block needs because Open on an already open
            // SqlConnection throws.
            System.Data.SqlClient.SqlConnection adoConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Doubles every backslash, so a\b becomes a\\b. The view receives this escaped form,
            // not the text used to open adoConn.
            string strDBcon = System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"].Replace("\\","\\\\");

            try
            {
                adoConn.Open();
                System.Data.SqlClient.SqlCommand sqlComm = adoConn.CreateCommand();
                // CommandTimeout is in seconds, so 50000 allows about 13.9 hours before the
                // command is cancelled; each of the three commands here uses the same value.
                sqlComm.CommandTimeout = 50000;
                sqlComm.CommandType = System.Data.CommandType.Text;
                sqlComm.CommandText = sql1;

                //获取记录集
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlComm);
                DataSet ds = new DataSet();
                da.Fill(ds);

                // Tables[0] is the final SELECT of sql1, because the SELECT INTO and DROP
                // statements return no result set.
                dtt = ds.Tables[0];
             }
            catch(Exception ex)
            {
                // A failure leaves Execute only after the finally block has closed the connection,
                // so no forward is returned.
                throw ex;
            }
            finally
            {
                adoConn.Close();
            }
            DataTable dtcjbz = null;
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

                dtcjbz = ds.Tables[0];
             }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                adoConn.Close();
            }
            DataTable dtqxbz = null;
            try
            {
                adoConn.Open();
                System.Data.SqlClient.SqlCommand sqlComm = adoConn.CreateCommand();
                sqlComm.CommandTimeout = 50000;
                sqlComm.CommandType = System.Data.CommandType.Text;
                // Same batch as sql1, except that the age and rank columns are not selected and
                // the WHERE keeps only rows whose dbo.Age value for the left-joined person
                // compares less than the string '43'.
                sqlComm.CommandText = @" select DISTINCT a02.a0201b, a02.A0221,a01.a00,a01.bjxa0118 INTO #tempb00_a0104
                          from    a02_function
                                    inner join a01 on a01.a00 = a02_function.a00  and a01.bjxa0109 = '1'
                                   INNER JOIN a02 ON a02.a00=dbo.A02_Function.A00
                          where     dbo.a02_a0201b_bjxa0204(a01.a00, a02_function.a0201b) = '0'
                     SELECT DISTINCT a02.A0201b,count(*) A00_count  into #tempb01  FROM a02 
                     INNER JOIN a01 ON a01.a00=a02.a00  WHERE a02.A0255<>'' GROUP BY a0201b
                     SELECT DISTINCT
                            b01.b00,
                            B01.B0131 AS [任职机构性质类别],
                            B01.B0127 AS [任职机构级别],
                            B01.BJXB0107 AS [单位统计标识],
                            b01.B0124 as [单位隶属关系],
                            b01_a0201b.A00_count as [干部人数]
                    FROM    b01
                    LEFT OUTER JOIN #tempb00_a0104 AS B00_a0104 ON B00_a0104.bjxa0118 = B01.B00  
                    Left outer join #tempb01 b01_a0201b on b01_a0201b.a0201b=b01.b00 where   1 = 1 and dbo.Age(B00_a0104.a00)<'43'
                    DROP TABLE #tempb00_a0104 
                    Drop table #tempb01";

                //获取记录集
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlComm);
                DataSet ds = new DataSet();
                da.Fill(ds);

                dtqxbz = ds.Tables[0];
             }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                adoConn.Close();
            }

            // dt and dtt both come from the sql1 text, and dtbz and dtcjbz both from sql. In each
            // pair, one table comes through DataSource.ExecuteQuery and the other through adoConn.
            form.Ctx.Put("ConnectionString", strDBcon);
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dtt", dtt);
            form.Ctx.Put("dtbz", dtbz);
            form.Ctx.Put("dtcjbz", dtcjbz);
            form.Ctx.Put("dtqxbz", dtqxbz);
           
           
            return mapping.FindForward("success");
           
        }

    }         
        
    }
