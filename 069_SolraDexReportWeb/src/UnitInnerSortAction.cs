/*
 * Renumbers A0225 for the active rows of one unit so each person gets one dense number in the
 * current order, then reloads the rows and merges runs that share an A0225 into one row whose ZB08
 * text lists all their duties, and passes that table with the posted names to the view.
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
    class UnitInnerSortAction:SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string UnitName = request["UnitName"].ToString();
            string PersonName = request["PersonName"].ToString();
            string UnitID = request["UnitID"].ToString();
            SqlConnection myConnection1 = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // Both session values must be set, or ToString throws before any database work.
            string userID = HttpContext.Current.Session["USER_ID"].ToString();
            string roleID = HttpContext.Current.Session["ROLE_ID"].ToString();
            string strSql = "";
            // Column indexes used below: 1 is ZB08.DmCpt, 2 is A0225, 7 is A01.A00.
            strSql = @"SELECT A0101, ZB08.DmCpt, A0225, ZB02.Dmcpt,a0255,BJXA0204,BJXA0202,A01.A00 FROM A02 LEFT OUTER JOIN ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00 "
            +" WHERE ZB02.Dmcod = @UnitID AND a0255 <> 0 "
            +   "   ORDER BY A0225 ";
            SqlDataAdapter myCommand1 = new SqlDataAdapter(strSql, myConnection1);
            myCommand1.SelectCommand.Parameters.AddWithValue("@UnitID", UnitID);
            DataSet ds1 = new DataSet();
            myCommand1.Fill(ds1, "Persons");
            DataTable dt1 = ds1.Tables["Persons"];
            //修改排序
            int sort = 0;
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                // The subquery matches every active row of the person in the unit, so all of that
                // person's rows get the same number at once.
                string strUpdateSort = @"update A02  set A0225=" + sort + " where   RecordID in (SELECT  RecordID FROM A02 LEFT OUTER JOIN   ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00  WHERE ZB02.Dmcod = @UnitID and  A01.A00=@PersonID  AND a0255 <> 0  )";
                SqlCommand updateCommand = new SqlCommand(strUpdateSort, myConnection1);
                updateCommand.Parameters.AddWithValue("@UnitID", UnitID);
                updateCommand.Parameters.AddWithValue("@PersonID", dt1.Rows[i][7].ToString());
                updateCommand.Connection.Open();
                updateCommand.ExecuteNonQuery();
                updateCommand.Connection.Close();
                // The counter only advances when the next row belongs to another person. Example:
                // persons P, P, Q, R read as 5, 5, 8, 9 become 0, 0, 1, 2; if one person's rows
                // are not adjacent, that person's later update overwrites the earlier number.
                if(i<dt1.Rows.Count-1 && dt1.Rows[i][7].ToString()!=dt1.Rows[i+1][7].ToString()) sort++;
            }
            // Reread so the table shows the new numbers; this query also returns ZB02.Dmcod as
            // column 8.
            strSql = @"SELECT A0101, ZB08.DmCpt, A0225, ZB02.Dmcpt,a0255,BJXA0204,BJXA0202,A01.A00,ZB02.Dmcod"
                  + "  FROM A02 LEFT OUTER JOIN ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00 "
            +" WHERE ZB02.Dmcod = @UnitID AND a0255 <> 0 "
            +   "  ORDER BY A0225 ";
            myCommand1 = new SqlDataAdapter(strSql, myConnection1);
            myCommand1.SelectCommand.Parameters.AddWithValue("@UnitID", UnitID);
            ds1 = new DataSet();
            myCommand1.Fill(ds1, "Persons");
            dt1 = ds1.Tables["Persons"];//以覆盖上面的值
            ArrayList arrDelete = new ArrayList();
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                string sortNum = dt1.Rows[i][2].ToString();
                // j keeps the first row of the run while i moves on to the row after it.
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
                // Steps back so the for loop's increment lands on the first row with a different
                // number. Example: values 0, 0, 1 with duties X, Y, Z leave row 0 as X; Y and
                // record index 1 for deletion.
                i--;
            }
            // Indexes are stored in ascending order and each removal shifts later rows down by
            // one, so subtracting the count already removed hits the right row; [1, 2, 4] removes
            // at 1, 1, 2.
            for (int i = 0; i < arrDelete.Count; i++)
                dt1.Rows.RemoveAt(int.Parse(arrDelete[i].ToString()) - i);

            form.Ctx.Put("DT", dt1);
            form.Ctx.Put("UnitName", UnitName);
            form.Ctx.Put("PersonName", PersonName);
            return mapping.FindForward("success");
        }
    }
}
