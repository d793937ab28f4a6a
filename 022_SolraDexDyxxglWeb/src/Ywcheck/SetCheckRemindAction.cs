/*
 * Records a check result for one item. It reads the item id and template id from personInfo, the
 * pass value from type, and a suggestion. It picks the remind table by maintable (A01, B01 or
 * D01), then updates the existing row for that id and template or inserts a new one. A non-integer
 * type stops the request with an error message. A database error during the write is put into
 * error, and the request forwards to success in both cases.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using SolraDex.Dyxxgl.Data;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Dyxxgl.Web.Ywcheck
{
    class SetCheckRemindAction: SolraDex.ezWeb.Controller.Action
    {
        public SetCheckRemindAction () { }

        /// <summary>
        /// Doubles each single quote so the value fits inside a single-quoted SQL string literal;
        /// O'Brien becomes O''Brien, and null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personInfo = request["personInfo"] ?? "";
            string IsPass = request["type"] ?? "";
            string suggestion = SqlText(request["suggestion"] ?? "");
            // personInfo is expected in the form id:templateId; "123:T9" gives personId 123 and
            // templteId T9.
            string[] personInfoTmp = personInfo.Split(':');
            string personId = SqlText(personInfoTmp[0]);
            string templteId = SqlText(personInfoTmp[1]);
            string UserId = UserRight.GetUserId();
            string SQL = "";
            string NodeID =UserRight.GetNodeId() ;
            string mainTable = (request["maintable"]) ?? "";
            string Msg = string.Empty;
            int passValue;
            if (!int.TryParse(IsPass, out passValue))
            {
                form.Ctx.Put("error", "Invalid type value");
                return mapping.FindForward("success");
            }
            // Replacing the text with the parsed number puts only an integer into the unquoted
            // ispass position of the SQL; " 1 " parses to 1 and is written as 1.
            IsPass = passValue.ToString();
            if (mainTable.ToUpper() == "A01")
            {
           
                Msg = "select * from BAP_DATACHECK_REMIND where A00 = '" + personId + "' and TemplateID = '" + templteId + "'";
                DataTable dt = DataSource.ExecuteQuery(Msg);
                // A select first decides between update and insert, so a repeated call for the
                // same id and template updates the row it found instead of adding another.
                if (dt.Rows.Count > 0)
                    SQL = "update BAP_DATACHECK_REMIND set ispass = " + IsPass + ",Suggestion='" + suggestion + "' where A00 = '" + personId + "' and TemplateID = '" + templteId + "'";
                else
                    SQL = "insert BAP_DATACHECK_REMIND (Rid,A00,TemplateID,ispass,UserId,Suggestion) values( newid(),'" + personId + "','" + templteId + "'," + IsPass + ",'" + UserId + "','" + suggestion + "')";
            }
            else if (mainTable.ToUpper() == "B01")
            {
                Msg = "select * from BAP_DATACHECK_REMIND_B01 where B00 = '" + personId + "' and TemplateID = '" + templteId + "'";
                DataTable dt = DataSource.ExecuteQuery(Msg);
                if (dt.Rows.Count > 0)
                    SQL = "update BAP_DATACHECK_REMIND_B01 set ispass = " + IsPass + ",Suggestion='" + suggestion + "' where B00 = '" + personId + "' and TemplateID = '" + templteId + "'";
                else
                    SQL = "insert BAP_DATACHECK_REMIND_B01 (Rid,B00,TemplateID,ispass,UserId,Suggestion) values( newid(),'" + personId + "','" + templteId + "'," + IsPass + ",'" + UserId + "','" + suggestion + "')";
            }
                else  if(mainTable.ToUpper()=="D01")
            {
                Msg = "select * from BAP_DATACHECK_REMIND_D01 where D00 = '" + personId + "' and TemplateID = '" + templteId + "'";
                DataTable dt = DataSource.ExecuteQuery(Msg);
                if (dt.Rows.Count > 0)
                    SQL = "update BAP_DATACHECK_REMIND_D01 set ispass = " + IsPass + ",Suggestion='" + suggestion + "' where D00 = '" + personId + "' and TemplateID = '" + templteId + "'";
                else
                    SQL = "insert BAP_DATACHECK_REMIND_D01 (Rid,D00,TemplateID,ispass,UserId,Suggestion) values( newid(),'" + personId + "','" + templteId + "'," + IsPass + ",'" + UserId + "','" + suggestion + "')";
            }
                // A failure here is reported through error, but the forward is still success, so
                // the view must check error to show it.
                try
                {
                    DataSource.ExecuteNonQuery(SQL);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("error", ex.Message);
                }
                return mapping.FindForward("success");
        }
    }
}
