/*
 * Looks up the display name of a fixed person in A01 and of a fixed unit in ZB02, picks the sort
 * page URL from the type parameter, and passes the IDs, names and URL to the view.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.Report.Data;
using System.Data.SqlClient;
using SolraDex.Report.ExcelReport;

namespace SolraDex.Report.Web
{
    class ShowUnitsAction:SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string PersonID = "60EE6CF1-47F7-8EC3-F038-81BE4052D021";//管理员
            string PersonName = "";
            string UnitID = "60EE6CF1-47F7-8EC3-F038-81BE4052D021";//卫生厅
            string UnitName = "";
            // type is required; duty leads to GBdutySort.do and any other value to
            // UnitInnerSort.do.
            string type=request["type"].ToString();
            string url="";
            if(type=="duty") url="/report/GBdutySort.do";
            else url="/report/UnitInnerSort.do";

            SqlConnection myConnection1 = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // Both lookups share this one open connection, so each reader is closed before the
            // next ExecuteReader.
            myConnection1.Open();
            SqlCommand myCommand1 = new SqlCommand();
            myCommand1.Connection = myConnection1;
            SqlDataReader myReader;
            string sqlString1 = @"select A0101 from A01  where A00='" + PersonID + "'";
            
            myCommand1.CommandText = sqlString1;
            // If several rows match, the last one's value is kept; if none match, PersonName stays
            // empty.
            myReader = myCommand1.ExecuteReader();
            while (myReader.Read()) PersonName = myReader[0].ToString();
            myReader.Close();
            sqlString1 = @"select Dmcpt from ZB02 where Dmcod='" + UnitID + "'";
            myCommand1.CommandText = sqlString1;
            // Same rule for UnitName: the last match wins, and no match leaves it empty.
            myReader = myCommand1.ExecuteReader();
            while (myReader.Read()) UnitName = myReader[0].ToString();
            myReader.Close();

            form.Ctx.Put("PersonID", PersonID);
            form.Ctx.Put("PersonName", PersonName);
            form.Ctx.Put("UnitName", UnitName);
            form.Ctx.Put("UnitID", UnitID);
            form.Ctx.Put("url", url);
            return mapping.FindForward("success");
        }
    }
}
