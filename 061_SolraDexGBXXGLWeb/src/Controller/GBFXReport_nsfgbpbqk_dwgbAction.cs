/*
 * Builds two views of unit staffing and passes each to the view twice. The first query flags every
 * b01 row with whether any qualifying a02_function person is attached to it; the second lists
 * those people with their unit attributes. Both run on one open connection through a shared
 * SqlDataAdapter, giving dtcjbz and dtcjbzcy. They run again through DataSource.ExecuteQuery,
 * giving dtsggbbz and dtsggbbzcy.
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
    public class GBFXReport_nsfgbpbqk_dwgbAction : SolraDex.ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {

            // The subquery is DISTINCT on a0201b, so each b01 row LEFT joins at most one row and
            // is never duplicated. hasA0104 is '1' when some a02_function row for that b00 passes
            // the filters (A0141 not '01', bjxa0109 '1', function result '0'), otherwise '0'. For
            // example, a b00 with no such person gets '0'.
            string sql = @"SELECT DISTINCT b01.b00 as [b01.b00],  b01.B0124 as [b01.B0124], B01.B0131 AS [B01.B0131],B01.B0127 AS [B01.B0127] ,
                        B01.BJXB0107 AS [B01.BJXB0107],[hasA0104] = case when B00_a0104.a0201b is null then '0' else '1' end
                        FROM b01
                        LEFT OUTER JOIN (select distinct a02_function.a0201b from a02_function inner join a01 on a01.a00 = a02_function.a00 and a01.A0141 <>'01' 
                        and a01.bjxa0109 = '1' where dbo.a02_a0201b_bjxa0204(a01.a00,a02_function.a0201b)='0') B00_a0104 ON B00_a0104.a0201b=B01.B00  where 1=1";
            // b01 is joined through a01.bjxa0118, while the function filter uses
            // a02_function.a0201b. Joining a02 on a00 alone repeats a person once per a02 row with
            // a0255 not '0'. DISTINCT merges repeats that are identical across all selected
            // columns. The GB3304 join is LEFT, so it cannot remove rows.
            string sql1 = @"SELECT DISTINCT b01.b00 as [b01.b00], a01.a00, A01.A0141 AS [A01.A0141],dbo.A02_A0201B_A0219(a01.a00, b01.b00) AS [dbo.A02_A0201B_A0219(a01.a00, b01.b00)],b01.b0131 [b01.b0131], 
                            B01.B0127 AS [B01.B0127] ,B01.BJXB0107 AS [B01.BJXB0107],b01.B0124 as [b01.B0124] ,a01.a0101 AS  [姓名]  
                            FROM a02_function
                            inner join a01 on a01.a00 = a02_function.a00 and a01.bjxa0109='1'
                            inner join b01 on a01.bjxa0118 = b01.b00 
                            inner join a02 on a02_function.a00=a02.a00
                            LEFT OUTER JOIN GB3304 ON GB3304.Dmcod=a01.A0117 
                            where dbo.a02_a0201b_bjxa0204(a01.a00,a02_function.a0201b)='0' and a02.a0255<>'0'";
            DataTable dtcjbz=null;
            DataTable dtcjbzcy = null;
            System.Data.SqlClient.SqlConnection adoConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            // Doubles backslashes: a\b becomes a\\b.
            string strDBcon = System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"].Replace("\\","\\\\");
            try
            {
                adoConn.Open();
                System.Data.SqlClient.SqlCommand sqlComm = adoConn.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.Text;
                sqlComm.CommandTimeout = 50000;
                sqlComm.CommandText = sql;

                //获取记录集
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlComm);
                DataSet ds = new DataSet();
                da.Fill(ds);
                dtcjbz = ds.Tables[0];
                // The adapter's SelectCommand is this same SqlCommand, so changing its text makes
                // the next Fill run sql1. Fill leaves an already open connection open, so the
                // second query reuses it.
                sqlComm.CommandText = sql1;

                // A fresh DataSet keeps sql1's rows apart. Filling the old one would merge them
                // into the table that already holds sql's result.
                ds = new DataSet();
                da.Fill(ds);
                dtcjbzcy = ds.Tables[0];
             }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the connection after both queries, or after whichever one failed.
                adoConn.Close();
            }
            string strsql = sql;
            string strsql1= sql1;
            DataTable dtsggbbz = DataSource.ExecuteQuery(strsql);
            DataTable dtsggbbzcy = DataSource.ExecuteQuery(strsql1);
            form.Ctx.Put("dtcjbz", dtcjbz);
            form.Ctx.Put("dtcjbzcy", dtcjbzcy);
            form.Ctx.Put("dtsggbbz", dtsggbbz);
            form.Ctx.Put("dtsggbbzcy", dtsggbbzcy);
            form.Ctx.Put("ConnectionString", strDBcon);
            return mapping.FindForward("success");
	


          }
    }
}
