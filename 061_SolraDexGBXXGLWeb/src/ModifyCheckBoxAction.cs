/*
 * Writes a posted value into one of two flag columns of a single A02 record, chosen by type. It
 * then passes the person and record keys to ObbevikCommon.DoObbevik as a modification of A01 and
 * A02. Both the update and the notification use the same type test, and every outcome forwards to
 * "success".
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using NVelocity;

namespace SolraDex.GBXXGL.Web
{
    class ModifyCheckBoxAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // All four parameters must be present; ToString on a missing one throws before
            // anything is written.
            string type = request["type"].ToString();
            string val = request["val"].ToString();
            string RecordID = request["RecordID"].ToString();
            string PersonId = request["PersonID"].ToString();

            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);

            string strsql = "";
            // Only "BJXA0204" updates that column; any other type, including unexpected ones,
            // updates BJXA0202.
            if (type == "BJXA0204")
            {
                strsql = "update A02 set BJXA0204=@val where RecordID =@RecordID";

                SqlCommand command = new SqlCommand(strsql, conn);
                command.Parameters.AddWithValue("@val", val);
                command.Parameters.AddWithValue("@RecordID", RecordID);
                command.Connection.Open();
                // The connection is closed even if the update throws, but the exception still
                // propagates and no notification is sent.
                try { command.ExecuteNonQuery(); } finally { command.Connection.Close(); }
            }
            else
            {
                strsql = "update A02 set BJXA0202=@val where RecordID =@RecordID";

                SqlCommand command = new SqlCommand(strsql, conn);
                command.Parameters.AddWithValue("@val", val);
                command.Parameters.AddWithValue("@RecordID", RecordID);
                command.Connection.Open();
                try { command.ExecuteNonQuery(); } finally { command.Connection.Close(); }
            }

            //发送信息
            try
            {
                // pkCol, tableName and handleTypes line up by position: PersonId belongs to A01
                // and RecordID to A02, and both are MODIFY. Single quotes are stripped from the
                // keys first.
                String[] pkCol = new String[] { PersonId.Replace("'", ""), RecordID.Replace("'", "") };
                String tableName = "A01,A02";
                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleTypes = { 
									SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.MODIFY, 
									SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.MODIFY 
									 };
                if (type == "BJXA0204")
                {
                    SolraDex.GBXXGL.Data.ObbevikCommon.DoObbevik(pkCol, tableName, null, handleTypes, "更新非班子成员标识:" + tableName);
                }
                else
                {
                    SolraDex.GBXXGL.Data.ObbevikCommon.DoObbevik(pkCol, tableName, null, handleTypes, "更新上名册职务标识:" + tableName);
                }
            }
            catch (Exception)
            {
                return mapping.FindForward("success");
            }

            return mapping.FindForward("success");
        }
    }
}
