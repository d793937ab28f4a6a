/*
 * Loads every row of Rap_DBbackup, ordered by Backid, and hands the table to the view as
 * BackUpSet.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.ExcelReport;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;

namespace SolraDex.Report.Web
{
   class ShowBackUpAction : SolraDex.ezWeb.Controller.Action
   {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // Backid is the key that RestoreAction looks up from the posted SelectItem.
            string queryBackUp = @"select * from  Rap_DBbackup order by Backid";
            System.Data.DataTable dtBackUp = Report.Data.DataSource.ExecuteQuery(queryBackUp);
            form.Ctx.Put("BackUpSet", dtBackUp);
            return mapping.FindForward("success");
        }
    }
}
