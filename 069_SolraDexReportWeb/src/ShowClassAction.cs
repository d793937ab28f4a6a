/*
 * Loads the BJ015 code list, plus the given person's current class and name from A01, for the
 * view, and echoes PersonID back.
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
using SolraDex.Report.Data;

namespace SolraDex.Report.Web
{
    class ShowClassAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // PersonID is required; a missing one makes ToString throw.
            string str_PersonID = request["PersonID"].ToString();
            SqlConnection sqlcon = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            string str_sql = "select Dmcod,DmCpt from BJ015";
            SqlDataAdapter sda = new SqlDataAdapter(str_sql, sqlcon);
            DataSet myDataSet = new DataSet();
            sda.Fill(myDataSet, "Classes");
            DataTable myDataTable = myDataSet.Tables["Classes"];
            form.Ctx.Put("Classes", myDataTable);

            // The ID is placed in the query text with single quotes doubled; the person must
            // exist, since Rows[0] is read directly and becomes firstClass and PersonName.
            DataTable ClassCodeInfo = DataSource.ExecuteQuery("select BJXA0109,A0101 from A01 where A00='" + str_PersonID.Replace("'", "''") + "'");

            form.Ctx.Put("firstClass", ClassCodeInfo.Rows[0][0]);
            form.Ctx.Put("PersonName", ClassCodeInfo.Rows[0][1]);
            form.Ctx.Put("PersonID", str_PersonID);

            return mapping.FindForward("success");
        }
    }
}
