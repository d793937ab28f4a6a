/*
 * Moves people up or down in a unit's A0225 order. The unit's active rows are read and runs
 * sharing an A0225 are merged into one row per number with their ZB08 texts joined; then each
 * person id from the |-separated request value swaps its A0225 with the neighbouring row. After
 * each swap the rows are reread and merged again, so the next id and the view see the new order,
 * and the view finally receives the merged table, UnitName and CurrentPersonName.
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
using System.Collections;

namespace SolraDex.Report.Web
{
    class UpDateUnitSortResultAction:SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string UnitName = request["UnitName"].ToString();
            string CurrentUnitID = request["CurrentUnitID"].ToString();
            string CurrentPersonName = request["CurrentPersonName"].ToString();
            SqlConnection myConnection1 = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            string strSql = "";
            // Column indexes used below: 1 is ZB08.DmCpt, 2 is A0225, 7 is A01.A00 and 8 is
            // ZB02.Dmcod.
            strSql = @"SELECT A0101, ZB08.DmCpt, A0225, ZB02.Dmcpt,a0255,BJXA0204,BJXA0202,A01.A00,ZB02.Dmcod"
            +" FROM A02 LEFT OUTER JOIN ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00 "         
            +" WHERE ZB02.Dmcod = @UnitID AND a0255 <> 0 "        
            +"   ORDER BY A0225 ";
            SqlDataAdapter myCommand1 = new SqlDataAdapter(strSql, myConnection1);
            myCommand1.SelectCommand.Parameters.AddWithValue("@UnitID", CurrentUnitID);
            DataSet ds1 = new DataSet();
            myCommand1.Fill(ds1, "Persons");
            DataTable dt1 = ds1.Tables["Persons"];
            ArrayList arrDelete = new ArrayList();
            // Merges each run of equal A0225 values into its first row, appending the later rows'
            // ZB08 text after a semicolon and noting their indexes. Example: values 0, 0, 1 with
            // duties X, Y, Z give X; Y in row 0 and index 1 to delete.
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                string sortNum = dt1.Rows[i][2].ToString();
                int j = i++;
                if (i < dt1.Rows.Count)
                {
                    while (dt1.Rows[i][2].ToString() == sortNum)
                    {
                        dt1.Rows[j][1] = dt1.Rows[j][1] + "; " + dt1.Rows[i][1].ToString();
                        arrDelete.Add(i);
                        i++;
                        if (i >= dt1.Rows.Count)
                        {
                            break;
                        }
                    }
                }
                // Steps back so the loop's increment lands on the first row of the next run.
                i--;
            }
            // Subtracting i makes up for rows already removed, since each removal shifts later
            // indexes down by one; [1, 2, 4] removes at 1, 1, 2.
            for (int i = 0; i < arrDelete.Count; i++)
                dt1.Rows.RemoveAt(int.Parse(arrDelete[i].ToString()) - i);
            
            string Orient = request["Orient"].ToString();
            string PersonName = request["PersonName"].ToString();
            // The ids are compared with column 7, A01.A00, so they select people, not single A02
            // rows.
            string sRecordID = request["CurrentPersonIDinUnitSort"].ToString();
            string RecordID = "";
            string[] arrRecordID = sRecordID.Split('|');
            int len = arrRecordID.Length;
            // Split always returns at least one entry, so DT is always set before returning.
            for (int k = 0; k < len; k++)
            {
                RecordID = arrRecordID[k];
                int iFirst = 0;
                int iLast = 0;
                bool first = false;
                bool last = false;
                // These edge checks use the merged table, where each row stands for one A0225
                // value; an empty unit throws here.
                if (RecordID == dt1.Rows[iFirst][7].ToString()) first = true;
                int row = dt1.Rows.Count;
                if (RecordID == dt1.Rows[row - 1 - iLast][7].ToString()) last = true;
                // The top person moving up or the bottom person moving down writes nothing and
                // republishes the current table.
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
                            if (dt1.Rows[i][7].ToString() == RecordID) break;
                        }
                        // The two A0225 values are swapped. Example: merged rows P at 0, Q at 1, R
                        // at 2 with Q moving Up give Q 0 and P 1, so the reread order is Q, P, R.
                        string lastUpSort = dt1.Rows[i - 1][2].ToString();
                        string curUpSort = dt1.Rows[i][2].ToString();
                        string strUpdateUpSort = "";
                        // The subquery matches every active row of that person in the unit, so all
                        // their duty rows move together.
                        strUpdateUpSort = @"update A02  set A0225=" + lastUpSort + " where   RecordID in (SELECT  RecordID FROM A02 LEFT OUTER JOIN   ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00  WHERE ZB02.Dmcod = @UnitID and  A01.A00=@RecordID  AND a0255 <> 0   )";
                        SqlCommand myCommand2 = new SqlCommand(strUpdateUpSort, myConnection1);
                        myCommand2.Parameters.AddWithValue("@UnitID", CurrentUnitID);
                        myCommand2.Parameters.AddWithValue("@RecordID", RecordID);
                        myCommand2.Connection.Open();
                        myCommand2.ExecuteNonQuery();
                        myCommand2.Connection.Close();

                        string strUpdateDownSort = "";
                        strUpdateDownSort = @"update A02  set A0225=" + curUpSort + " where   RecordID in (SELECT  RecordID FROM A02 LEFT OUTER JOIN   ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00  WHERE ZB02.Dmcod = @UnitID and  A01.A00=@RecordID  AND a0255 <> 0  )";
                        SqlCommand myCommand3 = new SqlCommand(strUpdateDownSort, myConnection1);
                        // The neighbour is matched by its own row's Dmcod, which equals
                        // CurrentUnitID because the query filters on it.
                        myCommand3.Parameters.AddWithValue("@UnitID", dt1.Rows[i - 1][8].ToString());
                        // A merged row keeps only its first row's person id, so when two people
                        // share one A0225 value only that first person is moved.
                        myCommand3.Parameters.AddWithValue("@RecordID", dt1.Rows[i - 1][7].ToString());
                        myCommand3.Connection.Open();
                        myCommand3.ExecuteNonQuery();
                        myCommand3.Connection.Close();
                    }
                    else
                    {

                        int i = 0;
                        for (i = 0; i < row; i++)
                        {
                            if (dt1.Rows[i][7].ToString() == RecordID) break;
                        }
                        // Down mirrors Up using the following row.
                        string lastDownSort = dt1.Rows[i + 1][2].ToString();
                        string curDownSort = dt1.Rows[i][2].ToString();
                        string strUpdateUpSort = "";
                        strUpdateUpSort = @"update A02  set A0225=" + lastDownSort + " where   RecordID in (SELECT  RecordID FROM A02 LEFT OUTER JOIN   ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00  WHERE ZB02.Dmcod = @UnitID and  A01.A00=@RecordID  AND a0255 <> 0   )";
                        SqlCommand myCommand2 = new SqlCommand(strUpdateUpSort, myConnection1);
                        myCommand2.Parameters.AddWithValue("@UnitID", CurrentUnitID);
                        myCommand2.Parameters.AddWithValue("@RecordID", RecordID);
                        myCommand2.Connection.Open();
                        myCommand2.ExecuteNonQuery();
                        myCommand2.Connection.Close();

                        string strUpdateDownSort = "";
                        strUpdateDownSort = @"update A02  set A0225=" + curDownSort + " where   RecordID in (SELECT  RecordID FROM A02 LEFT OUTER JOIN   ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00  WHERE ZB02.Dmcod = @UnitID and  A01.A00=@RecordID  AND a0255 <> 0   )";
                        SqlCommand myCommand3 = new SqlCommand(strUpdateDownSort, myConnection1);
                        myCommand3.Parameters.AddWithValue("@UnitID", dt1.Rows[i + 1][8].ToString());
                        myCommand3.Parameters.AddWithValue("@RecordID", dt1.Rows[i + 1][7].ToString());
                        myCommand3.Connection.Open();
                        myCommand3.ExecuteNonQuery();
                        myCommand3.Connection.Close();
                    }

                   
                    // Reread and merge again with the same rules so the next id in the list sees
                    // the swapped positions.
                    SqlDataAdapter myCommand4 = new SqlDataAdapter(strSql, myConnection1);
                    myCommand4.SelectCommand.Parameters.AddWithValue("@UnitID", CurrentUnitID);
                    DataSet ds4 = new DataSet();
                    myCommand4.Fill(ds4, "Persons");
                    DataTable dt4 = ds4.Tables["Persons"];
                    ArrayList arrDelete4 = new ArrayList();
                    for (int i = 0; i < dt4.Rows.Count; i++)
                    {
                        string sortNum = dt4.Rows[i][2].ToString();
                        int j = i++;
                        if (i < dt4.Rows.Count)
                        {
                            while (dt4.Rows[i][2].ToString() == sortNum)
                            {
                                dt4.Rows[j][1] = dt4.Rows[j][1] + "; " + dt4.Rows[i][1].ToString();
                                arrDelete4.Add(i);
                                i++;
                                if (i >= dt4.Rows.Count)
                                {
                                    break;
                                }
                            }
                        }
                        i--;
                    }
                    // Same index adjustment as above for the rows removed from dt4.
                    for (int i = 0; i < arrDelete4.Count; i++)
                        dt4.Rows.RemoveAt(int.Parse(arrDelete4[i].ToString()) - i);
                    form.Ctx.Put("DT", dt4);
                    dt1 = dt4;
                }
            }
            form.Ctx.Put("UnitName", UnitName);
            // The view receives CurrentPersonName under the key PersonName.
            form.Ctx.Put("PersonName", CurrentPersonName);
            return mapping.FindForward("success");
        }
    }
}
