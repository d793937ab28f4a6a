/*
 * Moves one or more of a person's active A02 rows up or down in A0223 order by swapping A0223 with
 * the neighbouring row, rereading the rows after each swap so the next move sees the new order,
 * then runs the stored procedure SYNA02 for that person. The view gets the last table read and the
 * posted person name.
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
    class UpDateSortResultAction:SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string PersonID = request["PersonID"].ToString();
            string PersonName = request["PersonName"].ToString();
            SqlConnection myConnection1 = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // Same columns and order as the duty sort query: 2 is A0223 and 5 is RecordId.
            string sqlString = @"select ZB08.DmCpt,ZB02.Dmcpt, A0223,A0225 ,A00 ,RecordId,ZB02.Dmcod   from A02 LEFT OUTER JOIN ZB08 ON A02.A0215B = ZB08.Dmcod  left outer join ZB02 on A02.A0201B=ZB02.Dmcod  where A00=@PersonID and a0255<>0 order by A0223";
            SqlDataAdapter myCommand1 = new SqlDataAdapter(sqlString, myConnection1);
            myCommand1.SelectCommand.Parameters.AddWithValue("@PersonID", PersonID);
            DataSet ds1 = new DataSet();
            myCommand1.Fill(ds1, "Duty");
            DataTable dt1 = ds1.Tables["Duty"];
             
            string Orient = request["Orient"].ToString();
            string sRecordID = request["RecordID"].ToString();
            // RecordID holds ids joined by |, and Split always gives at least one entry, so the
            // loop runs at least once and DT is always set. Example: r1|r2 with Up moves r1,
            // rereads, then moves r2.
            string[] arrRecordID = sRecordID.Split('|');
            int len = arrRecordID.Length;
            string RecordID = "";
            for (int k = 0; k < len; k++)
            {
                RecordID = arrRecordID[k];
                // These are reset to zero on every pass, so the checks below always compare with
                // the first and last rows of the current table.
                int iFirst = 0;
                int iLast = 0;
                bool first = false;
                bool last = false;
                // An empty result throws here, since row 0 is read unconditionally.
                if (RecordID == dt1.Rows[iFirst][5].ToString()) first = true;
                int row = dt1.Rows.Count;
                if (RecordID == dt1.Rows[row - 1 - iLast][5].ToString()) last = true;
                // Moving the top row up or the bottom row down writes nothing, and the current
                // table is published unchanged.
                if (first && Orient == "Up")
                {
                    form.Ctx.Put("DT", dt1);
                    iFirst++;
                }
                else if (last && Orient == "Down")
                {
                    form.Ctx.Put("DT", dt1);
                    iLast++;
                }
                else
                {
                    if (Orient == "Up")
                    {
                        int i = 0;
                        for (i = 0; i < row; i++)
                        {
                            if (dt1.Rows[i][5].ToString() == RecordID) break;
                        }
                        // The moving row takes the previous row's A0223 and the previous row takes
                        // the moving row's. Example: A at 1 and B at 2 with B moving Up give B 1
                        // and A 2; if both share a value, nothing changes.
                        string lastUpSort = dt1.Rows[i - 1][2].ToString();
                        string curUpSort = dt1.Rows[i][2].ToString();
                        string strUpdateUpSort = "";
                        // The A0223 value is put into the text as read from the table; only
                        // RecordId is a parameter.
                        strUpdateUpSort = @"Update A02 set A0223=" + lastUpSort + " where RecordId=@RecordId";
                        SqlCommand myCommand2 = new SqlCommand(strUpdateUpSort, myConnection1);
                        myCommand2.Parameters.AddWithValue("@RecordId", RecordID);
                        myCommand2.Connection.Open();
                        myCommand2.ExecuteNonQuery();
                        myCommand2.Connection.Close();

                        string strUpdateDownSort = "";
                        strUpdateDownSort = @"Update A02 set A0223=" + curUpSort + " where RecordId=@RecordId";
                        SqlCommand myCommand3 = new SqlCommand(strUpdateDownSort, myConnection1);
                        myCommand3.Parameters.AddWithValue("@RecordId", dt1.Rows[i - 1][5].ToString());
                        myCommand3.Connection.Open();
                        myCommand3.ExecuteNonQuery();
                        myCommand3.Connection.Close();

                    }
                    else
                    {


                        int i = 0;
                        for (i = 0; i < row; i++)
                        {
                            if (dt1.Rows[i][5].ToString() == RecordID) break;
                        }
                        // Down mirrors Up with the following row instead of the previous one.
                        string lastDownSort = dt1.Rows[i + 1][2].ToString();
                        string curDownSort = dt1.Rows[i][2].ToString();
                        string strUpdateUpSort = "";
                        strUpdateUpSort = @"Update A02 set A0223=" + lastDownSort + " where RecordId=@RecordId";
                        SqlCommand myCommand2 = new SqlCommand(strUpdateUpSort, myConnection1);
                        myCommand2.Parameters.AddWithValue("@RecordId", RecordID);
                        myCommand2.Connection.Open();
                        myCommand2.ExecuteNonQuery();
                        myCommand2.Connection.Close();

                        string strUpdateDownSort = "";
                        strUpdateDownSort = @"Update A02 set A0223=" + curDownSort + " where RecordId=@RecordId";
                        SqlCommand myCommand3 = new SqlCommand(strUpdateDownSort, myConnection1);
                        myCommand3.Parameters.AddWithValue("@RecordId", dt1.Rows[i + 1][5].ToString());
                        myCommand3.Connection.Open();
                        myCommand3.ExecuteNonQuery();
                        myCommand3.Connection.Close();
                    }


                    // Reload with the same query so the next id in the list, and the view, see the
                    // swapped order.
                    SqlDataAdapter myCommand4 = new SqlDataAdapter(sqlString, myConnection1);
                    myCommand4.SelectCommand.Parameters.AddWithValue("@PersonID", PersonID);
                    DataSet ds4 = new DataSet();
                    myCommand4.Fill(ds4, "Duty");
                    DataTable dt4 = ds4.Tables["Duty"];
                   
                    form.Ctx.Put("DT", dt4);
                    dt1 = dt4;
                }
            }
            form.Ctx.Put("PersonName", PersonName);
            string ss = "hello world";
            form.Ctx.Put("hi", ss);
            // SYNA02 runs once after all moves, with the same PersonID, even when every requested
            // move was at an edge and nothing was written.
            string str = @"exec SYNA02    @PersonID";
            SqlCommand SCmd = new SqlCommand(str, myConnection1);
            SCmd.Parameters.AddWithValue("@PersonID", PersonID);
            SCmd.Connection.Open();
            SCmd.ExecuteNonQuery();
            SCmd.Connection.Close();
            return mapping.FindForward("success");
        }
    }
}
