/*
 * Replaces a person's links in A01_JB03_R with the comma-separated codes in Identity and stores
 * the same string in A01.p0108. When ClassId differs from the person's current BJXA0109, the new
 * class is stored too. An empty Identity only removes all links, and a non-empty one for a person
 * without an A01 row forwards to error before anything changes. Afterwards it rebuilds the flagged
 * JB03 list the same way GetIdentityAction does.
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
    class UpDateOfIdentityAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // All three parameters are required; a missing one makes ToString throw.
            string str_PersonID = request["PersonID"].ToString();
            string str_ClassId = request["ClassId"].ToString();
            string str_Identity = request["Identity"].ToString();
            SqlConnection sqlcon = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            string str_sql_classcode = "select BJXA0109 from A01 where A00=@PersonID";
            SqlDataAdapter sda_classcode = new SqlDataAdapter(str_sql_classcode, sqlcon);
            sda_classcode.SelectCommand.Parameters.AddWithValue("@PersonID", str_PersonID);
            DataSet myDataSet_classcode = new DataSet();
            // The person's current class is read first and decides which update runs below.
            sda_classcode.Fill(myDataSet_classcode, "BJXA0109");
            DataTable myDataTable_classcode = myDataSet_classcode.Tables["BJXA0109"];

            // An empty Identity deletes every link and leaves A01 untouched.
            if (str_Identity == "")
            {
                string str_sql = "delete from A01_JB03_R where  A00=@PersonID";
                SqlCommand sqlcom = new SqlCommand(str_sql, sqlcon);
                sqlcom.Parameters.AddWithValue("@PersonID", str_PersonID);
                // Each command opens and closes the shared connection itself, and no transaction
                // spans the statements, so a failure part way leaves the earlier ones applied.
                sqlcom.Connection.Open();
                sqlcom.ExecuteNonQuery();
                sqlcom.Connection.Close();
            }
            else
            {
                string IdentityCode = str_Identity;
                char[] sp = { ',' };
                // Codes are split on commas as given. A repeated code is inserted once per
                // occurrence, and an empty piece, for example from a trailing comma, is inserted
                // as an empty code.
                string[] array = str_Identity.Split(sp);
                if (myDataTable_classcode.Rows.Count > 0)
                {
                    // Same class: the links are replaced and only p0108 is updated.
                    if (myDataTable_classcode.Rows[0][0] != null && myDataTable_classcode.Rows[0][0].ToString() == str_ClassId)
                    {
                        string str_sql = "delete from A01_JB03_R where  A00=@PersonID";
                        SqlCommand sqlcom = new SqlCommand(str_sql, sqlcon);
                        sqlcom.Parameters.AddWithValue("@PersonID", str_PersonID);
                        sqlcom.Connection.Open();
                        sqlcom.ExecuteNonQuery();
                        sqlcom.Connection.Close();
                        for (int i = 0; i < array.GetLength(0); i++)
                        {
                            // NodeID is filled with the person ID as well.
                            string str_sql_identity = "insert into A01_JB03_R(Dmcod,A00,NodeID) values(@Dmcod,@PersonID,@PersonID)";
                            SqlCommand sqlcom_identity = new SqlCommand(str_sql_identity, sqlcon);
                            sqlcom_identity.Parameters.AddWithValue("@Dmcod", array[i]);
                            sqlcom_identity.Parameters.AddWithValue("@PersonID", str_PersonID);
                            sqlcom_identity.Connection.Open();
                            sqlcom_identity.ExecuteNonQuery();
                            sqlcom_identity.Connection.Close();

                        }
                        // p0108 keeps the whole comma-separated string, for example "01,03", while
                        // each code also gets its own link row.
                        string str_sql_Identity = "update A01 set p0108 = @Identity where A00=@PersonID";
                        SqlCommand sqlcom_updateidentity = new SqlCommand(str_sql_Identity, sqlcon);
                        sqlcom_updateidentity.Parameters.AddWithValue("@Identity", IdentityCode);
                        sqlcom_updateidentity.Parameters.AddWithValue("@PersonID", str_PersonID);
                        sqlcom_updateidentity.Connection.Open();
                        sqlcom_updateidentity.ExecuteNonQuery();
                        sqlcom_updateidentity.Connection.Close();
                    }
                    else
                    {
                        // Different class: the links are replaced the same way, and the update
                        // below also writes ClassId into BJXA0109.
                        string str_sql = "delete from A01_JB03_R where  A00=@PersonID";
                        SqlCommand sqlcom = new SqlCommand(str_sql, sqlcon);
                        sqlcom.Parameters.AddWithValue("@PersonID", str_PersonID);
                        sqlcom.Connection.Open();
                        sqlcom.ExecuteNonQuery();
                        sqlcom.Connection.Close();

                        for (int i = 0; i < array.GetLength(0); i++)
                        {
                            string str_sql_identity = "insert into A01_JB03_R(Dmcod,A00,NodeID) values(@Dmcod,@PersonID,@PersonID)";
                            SqlCommand sqlcom_identity = new SqlCommand(str_sql_identity, sqlcon);
                            sqlcom_identity.Parameters.AddWithValue("@Dmcod", array[i]);
                            sqlcom_identity.Parameters.AddWithValue("@PersonID", str_PersonID);
                            sqlcom_identity.Connection.Open();
                            sqlcom_identity.ExecuteNonQuery();
                            sqlcom_identity.Connection.Close();

                        }
                        string str_sql_upClass = "update A01 set BJXA0109=@ClassId , p0108 = @Identity where A00=@PersonID";
                        SqlCommand sqlcom_updateclass = new SqlCommand(str_sql_upClass, sqlcon);
                        sqlcom_updateclass.Parameters.AddWithValue("@ClassId", str_ClassId);
                        sqlcom_updateclass.Parameters.AddWithValue("@Identity", IdentityCode);
                        sqlcom_updateclass.Parameters.AddWithValue("@PersonID", str_PersonID);
                        sqlcom_updateclass.Connection.Open();
                        sqlcom_updateclass.ExecuteNonQuery();
                        sqlcom_updateclass.Connection.Close();
                    }
                }
                else
                {
                    // Reached only when the person has no A01 row; nothing has been changed at
                    // this point.
                    return mapping.FindForward("error");
                }

            }
            string str_sql_identitytemp = "select Dmcod,DmCpt,0 from JB03";
            SqlDataAdapter sda_identitytemp = new SqlDataAdapter(str_sql_identitytemp, sqlcon);
            DataSet myDataSet_identitytemp = new DataSet();
            sda_identitytemp.Fill(myDataSet_identitytemp, "Identitys");
            DataTable myDataTable_identitytemp = myDataSet_identitytemp.Tables["Identitys"];

            // IsSelected is set to 1 on every path that reaches here, unlike GetIdentityAction,
            // which compares the classes.
            string str_IsSelected = "1";
            form.Ctx.Put("IsSelected", str_IsSelected);

            string str_sql_Selected = "select Dmcod from A01_JB03_R where A00=@PersonID";
            SqlDataAdapter sda_Selected = new SqlDataAdapter(str_sql_Selected, sqlcon);
            sda_Selected.SelectCommand.Parameters.AddWithValue("@PersonID", str_PersonID);
            DataSet myDataSet_Selected = new DataSet();
            sda_Selected.Fill(myDataSet_Selected, "Dmcod");
            DataTable myDataTable_Selected = myDataSet_Selected.Tables["Dmcod"];
            if (myDataTable_Selected.Rows.Count > 0)
            {
                for (int i = 0; i < myDataTable_identitytemp.Rows.Count; i++)
                {
                    for (int j = 0; j < myDataTable_Selected.Rows.Count; j++)
                    {
                        // Same marking as in GetIdentityAction: a linked code sets column 2 to 1.
                        if (myDataTable_identitytemp.Rows[i][0].ToString() == myDataTable_Selected.Rows[j][0].ToString())
                        {
                            myDataTable_identitytemp.Rows[i][2] = 1;
                            break;
                        }
                    }
                }
                form.Ctx.Put("Identitys", myDataTable_identitytemp);

            }
            else
            {
                form.Ctx.Put("Identitys", myDataTable_identitytemp);
            }

            return mapping.FindForward("success");
        }
    }
}
