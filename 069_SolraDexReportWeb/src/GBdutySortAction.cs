/*
 * Renumbers the A0223 values of one fixed person's A02 rows whose a0255 is nonzero into a dense
 * sequence 0, 1, 2 and so on that keeps their current order, then passes the person ID, an empty
 * name and the rows to the view.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.Report.Data;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Report.ExcelReport;

namespace SolraDex.Report.Web
{
   class GBdutySortAction:SolraDex.ezWeb.Controller.Action
   {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string PersonID = "60EE6CF1-47F7-8EC3-F038-81BE4052D021";//管理员
            string PersonName = "";
            SqlConnection myConnection1 = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION); 
            // Ordering by A0223 fixes the order in which the loop below hands out new numbers;
            // column 5 of each row is RecordId.
            string sqlString = @"select ZB08.DmCpt,ZB02.Dmcpt, A0223,A0225 ,A00 ,RecordId,ZB02.Dmcod   from A02 LEFT OUTER JOIN ZB08 ON A02.A0215B = ZB08.Dmcod  left outer join ZB02 on A02.A0201B=ZB02.Dmcod  where A00='" + PersonID + "' and a0255<>0 order by A0223";
            SqlDataAdapter myCommand1 = new SqlDataAdapter(sqlString, myConnection1);
            DataSet ds1 = new DataSet();
            myCommand1.Fill(ds1, "Duty");
            DataTable dt1 = ds1.Tables["Duty"];

            int iSort = 0;

            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                // Example: current A0223 values 3, 7, 7, 12 become 0, 1, 2, 3, and the two rows
                // tied at 7 keep whatever order the query returned.
                string strUpdateSort = @"Update A02 set A0223=" + iSort + " where RecordId=@RecordId";
                SqlCommand updateCommand = new SqlCommand(strUpdateSort, myConnection1);
                updateCommand.Parameters.AddWithValue("@RecordId", dt1.Rows[i][5].ToString());
                updateCommand.Connection.Open();
                updateCommand.ExecuteNonQuery();
                updateCommand.Connection.Close();
                iSort++;
            }
            form.Ctx.Put("PersonID", PersonID);
            // dt1 is not refilled after the updates, so the view sees the A0223 values read before
            // renumbering.
            form.Ctx.Put("DT", dt1);
            form.Ctx.Put("PersonName", PersonName);
            return mapping.FindForward("success");
        }
    }
}
