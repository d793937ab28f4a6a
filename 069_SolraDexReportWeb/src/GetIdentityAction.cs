/*
 * Builds the list of JB03 codes for one person, flagging the ones already linked to them in
 * A01_JB03_R. It also tells the view whether the requested ClassId equals the person's current
 * BJXA0109.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NVelocity;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Report.Web
{
    class GetIdentityAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Both parameters are required; a missing one makes ToString throw.
            string str_PersonID = request["PersonID"].ToString();
            string str_ClassId = request["ClassId"].ToString();
            SqlConnection sqlcon = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // The constant 0 adds a third column that is used below as the selected flag.
            string str_sql = "select Dmcod,DmCpt,0 from JB03";
            SqlDataAdapter sda = new SqlDataAdapter(str_sql, sqlcon);
            DataSet myDataSet = new DataSet();
            // Fill opens and closes the connection itself, so no explicit Open is needed.
            sda.Fill(myDataSet, "Identitys");
            DataTable myDataTable = myDataSet.Tables["Identitys"];

            string str_sql_classcode = "select BJXA0109 from A01 where A00=@PersonID";
            SqlDataAdapter sda_classcode = new SqlDataAdapter(str_sql_classcode, sqlcon);
            sda_classcode.SelectCommand.Parameters.AddWithValue("@PersonID", str_PersonID);
            DataSet myDataSet_classcode = new DataSet();
            sda_classcode.Fill(myDataSet_classcode, "BJXA0109");
            DataTable myDataTable_classcode = myDataSet_classcode.Tables["BJXA0109"];

            string str_IsSelected = "0";
            // Assumes the person has an A01 row, since Rows[0] is read directly. IsSelected is put
            // only when the class matches, so otherwise the view gets no value for it.
            if (myDataTable_classcode.Rows[0][0] != null && myDataTable_classcode.Rows[0][0].ToString() == str_ClassId)
            {
                str_IsSelected = "1";
                form.Ctx.Put("IsSelected", str_IsSelected);
            }

            string str_sql_Selected = "select Dmcod from A01_JB03_R where A00=@PersonID";
            SqlDataAdapter sda_Selected = new SqlDataAdapter(str_sql_Selected, sqlcon);
            sda_Selected.SelectCommand.Parameters.AddWithValue("@PersonID", str_PersonID);
            DataSet myDataSet_Selected = new DataSet();
            sda_Selected.Fill(myDataSet_Selected, "Dmcod");
            DataTable myDataTable_Selected = myDataSet_Selected.Tables["Dmcod"];
            if (myDataTable_Selected.Rows.Count > 0)
            {
                for (int i = 0; i < myDataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < myDataTable_Selected.Rows.Count; j++)
                    {
                        // Codes are compared as text, and a match sets the flag to 1; for example,
                        // codes 01, 02 and 03 with 02 linked give flags 0, 1, 0.
                        if (myDataTable.Rows[i][0].ToString() == myDataTable_Selected.Rows[j][0].ToString())
                        {
                            myDataTable.Rows[i][2] = 1;
                            break;
                        }
                    }
                }
                form.Ctx.Put("Identitys", myDataTable);
            }
            else
            {
                form.Ctx.Put("Identitys", myDataTable);
            }

            return mapping.FindForward("success");
        }
    }
}
