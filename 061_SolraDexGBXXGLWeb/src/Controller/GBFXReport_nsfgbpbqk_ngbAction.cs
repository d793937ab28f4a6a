/*
 * Compares units with the people attached to them through a02_function. sql flags every b01 row
 * with whether a person with a01.a0104 '2' is attached; sql1 lists every qualifying person with
 * unit attributes and their a0104 value. Each text runs twice: directly on a connection opened and
 * closed per query (dtcjbz, dtt) and through DataSource.ExecuteQuery (dt, dtt2). The Ctx keys
 * differ from the variable names: dtt2 is stored as dtt, dtcjbz as dtbz, and the local dtt as
 * dtbzcy.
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
    public class GBFXReport_nsfgbpbqk_ngbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            DataTable dtcjbz = null;
            // hasFemale is '1' when the DISTINCT subquery finds an a02_function row for this b00
            // whose person has a0104 '2' and bjxa0109 '1' and passes the function test, otherwise
            // '0'. The subquery yields each a0201b once, so each b01 row appears once.
            string sql = @"SELECT DISTINCT b01.b00, b01.b0101, B01.B0131 AS [B0131],B01.B0127 AS [B0127] ,B01.BJXB0107 AS [BJXB0107] ,  b01.B0124 as [B0124],[hasFemale] = case when B00_a0104.a0201b is null then '0' else '1' end  FROM b01  LEFT OUTER JOIN (select distinct a02_function.a0201b from a02_function inner join a01 on a01.a00 = a02_function.a00 and a01.a0104 = '2'  and a01.bjxa0109 = '1' where dbo.a02_a0201b_bjxa0204(a02_function.a00,a02_function.a0201b)='0') B00_a0104 ON B00_a0104.a0201b=B01.B00  where 1=1 ";
            // Unlike sql, this does not filter on a0104; it returns a0104 so each person's value
            // can be read per row. The inner join to b01 drops a02_function rows whose a0201b has
            // no b01 match.
            string sql1 = @" select distinct a01.a00,a02_function.a0201b,dbo.A02_A0201B_A0219(a02_function.a00 ,a02_function.a0201b) as A0219, a01.a0104 as a0104 , B01.B0131 AS [B0131],B01.B0127 AS [B0127] ,B01.BJXB0107 AS [BJXB0107] ,b01.B0124 as [B0124] from a02_function inner join a01 on a01.a00 = a02_function.a00 and a01.bjxa0109='1' inner join b01 on a02_function.a0201b = b01.b00  where dbo.a02_a0201b_bjxa0204(a02_function.a00,a02_function.a0201b)='0' ";

            System.Data.SqlClient.SqlConnection adoConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Doubles backslashes: a\b becomes a\\b.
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

                // Single SELECT, so Tables[0] is the whole result.
                dtcjbz = ds.Tables[0];
             }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closing here lets the next block call Open again, since opening an already open
                // SqlConnection throws.
                adoConn.Close();
            }

            DataTable dtt=null;
            try
            {
                adoConn.Open();
                System.Data.SqlClient.SqlCommand sqlComm = adoConn.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.Text;
                // This second command uses the same timeout as the first.
                sqlComm.CommandTimeout = 50000;
                sqlComm.CommandText = sql1;

                //获取记录集
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlComm);
                DataSet ds = new DataSet();
                da.Fill(ds);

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

            string strsql=sql;
            string strsql1=sql1;
            DataTable dt = DataSource.ExecuteQuery(strsql);
            DataTable dtt2 = DataSource.ExecuteQuery(strsql1);
            form.Ctx.Put("connStr", strDBcon);
            form.Ctx.Put("dt", dt);
            // The ExecuteQuery copy of sql1 goes under dtt, while the direct copy held in the
            // local dtt goes under dtbzcy.
            form.Ctx.Put("dtt", dtt2);
            form.Ctx.Put("dtbz", dtcjbz);
            form.Ctx.Put("dtbzcy", dtt);
            return mapping.FindForward("success");
	
       }

    }
}
