/*
 * Sets one flag column of A02, BJXA0204 or BJXA0202, to the posted val on every active (a0255
 * nonzero) row that belongs to the posted person in the posted unit, then forwards to success.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.Report.Data;
using System.Data.SqlClient;
using SolraDex.Report.ExcelReport;

namespace SolraDex.Report.Web
{
    class ModifyCheckBoxAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // All six request values are required, because a missing key gives null and ToString
            // throws before anything is written.
            string UnitName = request["UnitName"].ToString();
            string CheckType = request["type"].ToString();
            string PersonName = request["PersonName"].ToString();
            string val = request["val"].ToString();
            string PersonID = request["PersonID"].ToString();
            string UnitID = request["UnitID"].ToString();

            SqlConnection myConnection1 = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            string sqlString1 = "";
            // Only the exact, case-sensitive text BJXA0204 selects that column; every other type
            // value, including an empty one, updates BJXA0202.
            if (CheckType == "BJXA0204")
            {
                // The subquery picks RecordIDs by joining to ZB02 and A01, and because its WHERE
                // tests ZB02.Dmcod and A01.A00, rows with no matching unit or person are left out
                // despite the outer joins.
                sqlString1 = @"update A02 set BJXA0204=@val where   RecordID in (SELECT  RecordID FROM A02 LEFT OUTER JOIN   ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00  WHERE ZB02.Dmcod = @UnitID and  A01.A00=@PersonID  AND a0255 <> 0 )";
                SqlCommand myCommand1 = new SqlCommand(sqlString1, myConnection1);
                // val is sent as a string parameter, so SQL Server converts it to the flag
                // column's type, and text it cannot convert makes ExecuteNonQuery throw.
                myCommand1.Parameters.AddWithValue("@val", val);
                myCommand1.Parameters.AddWithValue("@UnitID", UnitID);
                myCommand1.Parameters.AddWithValue("@PersonID", PersonID);
                myCommand1.Connection.Open();
                myCommand1.ExecuteNonQuery();
                myCommand1.Connection.Close();
               
            }
            else
            {
                sqlString1 = @"update A02 set BJXA0202=@val where   RecordID in (SELECT  RecordID FROM A02 LEFT OUTER JOIN   ZB08 ON A02.A0215B = ZB08.Dmcod LEFT OUTER JOIN  ZB02 ON A02.A0201B = ZB02.Dmcod LEFT OUTER JOIN A01 on A01.A00 = A02.A00  WHERE ZB02.Dmcod = @UnitID and  A01.A00=@PersonID  AND a0255 <> 0 )";
                SqlCommand myCommand1 = new SqlCommand(sqlString1, myConnection1);
                myCommand1.Parameters.AddWithValue("@val", val);
                myCommand1.Parameters.AddWithValue("@UnitID", UnitID);
                myCommand1.Parameters.AddWithValue("@PersonID", PersonID);
                myCommand1.Connection.Open();
                myCommand1.ExecuteNonQuery();
                myCommand1.Connection.Close();
            }
            return mapping.FindForward("success");
        }
    }
}
