/*
 * Sets bjja9017 to the posted kndyconfirmtype for every selected person inside one transaction,
 * then notifies obbevikOperation about each changed A01 and bjja90 row. All updates share one
 * SqlCommand bound to the transaction. Either every update commits, or an exception before the
 * commit rolls them all back. The view reads bsuccess.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using NVelocity.Context;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    class ConfirmKndyBySelectedIdAction : SolraDex.ezWeb.Controller.Action 
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
        ActionMapping mapping)
        {
            AbstractContext context = (AbstractContext)form.Ctx;
            string strGuid = request["selectedid"];
            string nodeid = request["nodeid"];
            string kndyconfirmType = request["kndyconfirmtype"];
            // selectedid is a run of 36-character ids with no separator and must be present, since
            // this runs before the try. Integer division drops a partial tail: a 75-character
            // value yields 2 ids, and its last 3 characters are ignored.
            int rowCount = strGuid.Length / 36;
            //开启事务

            SqlConnection cnn = DataSource.Connection();
            SqlCommand cmd = new SqlCommand();
            SqlTransaction myTransaction = cnn.BeginTransaction();
            cmd.Connection = cnn;
            cmd.Transaction = myTransaction;
            try
            {
                for (int i = 0; i < rowCount; i++)
                {
                    string strID = strGuid.Substring(36 * i, 36);
                    ConfirmKndyByID(strID, kndyconfirmType, cmd);
                }
                myTransaction.Commit();
                cnn.Close();
                // Notifications run only after the commit. Each id is wrapped on its own, so a
                // failure such as a missing session node_id skips that id without changing
                // bsuccess.
                for (int i = 0; i < rowCount; i++)
                {
                    string strID = strGuid.Substring(36 * i, 36);
                    try
                    {
                        SolraDex.Dyxxgl.Data.DataSource.obbevikOperation("A01", strID,
                            SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.to_Modify,System.Web.HttpContext.Current.Session["node_id"].ToString(), "", true);
                        SolraDex.Dyxxgl.Data.DataSource.obbevikOperation("bjja90", strID,
                            SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.to_Modify, System.Web.HttpContext.Current.Session["node_id"].ToString(), "", true);
                    }
                    catch (Exception) { }
                }
                context.Put("bsuccess", true);
                return (mapping.FindForward("success"));
            }
            catch (Exception e)
            {
                // SqlTransaction.Connection is null once the transaction has been committed or
                // rolled back, so Rollback is attempted only on a transaction still pending.
                if (myTransaction.Connection != null)
                {

                    myTransaction.Rollback();
                }
                context.Put("bsuccess", false);
                return (mapping.FindForward("success"));
            }

        }
        /// <summary>
        /// Builds one UPDATE with the quotes in both values doubled and runs it through the shared
        /// command, so it joins the caller's transaction.
        /// </summary>
        private void ConfirmKndyByID(string strGuid, string kndyType, SqlCommand cmd)
        {
            string strSql = "";

            strSql = "update bjja90 set bjja9017='" + kndyType.Replace("'", "''") + "' where a00='" + strGuid.Replace("'", "''") + "'";
            SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(strSql, cmd);

        }

    }
}
