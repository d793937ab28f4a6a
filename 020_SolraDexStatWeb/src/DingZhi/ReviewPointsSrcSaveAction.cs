    /*
     * Saves the SQL text for one cell of a review point, which is picked out by RecordID, RowID
     * and ColID. It builds a batch that deletes any existing row for that cell in
     * Stat_RptKeyReviewPointsRCDfn and then inserts the new one, and it runs that batch. It puts
     * "success" or the exception under "result" in the form context, and always forwards to
     * "success".
     */
    using System;
    using SolraDex.ezWeb.Action;
    using System.Data.SqlClient ;
using SolraDex.ezWeb.Controller;

    namespace SolraDex.Stat.Web.DingZhi
    {
        class ReviewPointsSrcSaveAction : SolraDex.ezWeb.Controller.Action
        {
            public ReviewPointsSrcSaveAction()
			{
			}
            public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
			{

                string sRecordID = request["RecordID"] == null ? "" : request["RecordID"];
                string sRowId = request["RowID"] == null ? "" : request["RowID"];
                string sColId = request["ColID"] == null ? "" : request["ColID"];
                string sSQL = request["SQL"] == null ? "" : request["SQL"];
                string sIsUname = request["IsUname"] == null ? "" : request["IsUname"];

                // The SQL text arrives with <br> and <br1> markers, which become a newline and a
                // carriage return, so "a<br1><br>b" turns into "a\r\nb". Single quotes are doubled
                // so that each value fits inside the quoted literals below.
                sSQL = sSQL.Replace("<br>","\n").Replace("<br1>", "\r").Replace("'","''");
                sRecordID = sRecordID.Replace("'", "''");
                sRowId = sRowId.Replace("'", "''");
                sColId = sColId.Replace("'", "''");
                sIsUname = sIsUname.Replace("'", "''");

                // Delete and insert share one key and run as one batch, so saving the same cell
                // twice still leaves a single row.
                string sql = " delete from Stat_RptKeyReviewPointsRCDfn  where RecordID='{0}' and RowID='{1}' and ColID='{2}';insert into Stat_RptKeyReviewPointsRCDfn([RecordID],[RowId],[ColId],[SQL],[IsUname]) select '{0}','{1}','{2}','{3}','{4}'";
                sql = string.Format(sql,sRecordID,sRowId,sColId,sSQL,sIsUname);


                try
                {
                    DataSource.ExecuteNonQuery(sql);
                    form.Ctx.Put("result", "success");
                }
				catch(Exception  ex)
				{
					// The exception object itself is stored, and the forward below is the same
					// whether or not the save failed.
					form.Ctx.Put("result", ex);
				}

                
					return mapping.FindForward("success")	  ;
			}
			
        }
    }
