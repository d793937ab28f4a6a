/*
 * Writes to the response, as plain text, one entry for each distinct unit B00 found in a saved
 * history roster, ordered by ZB02 InpFrq. Rows with a non-empty mctype are left out, and an empty
 * roster writes an empty string.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using NVelocity.Context;
using System.Data;

using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    class GetHistoryStandardPersonListUnits : SolraDex.ezWeb.Controller.Action
    {
        public GetHistoryStandardPersonListUnits()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard Data_Standard = new BAP_PersonListData_Standard();
            
            Unit UnitInfo = new Unit();
            
            //获取名册记录ID
            string ListRecordID = request["RecordID"] == null ? "" : request["RecordID"];

            string strSql = @"SELECT DISTINCT B00,zb02.Dmcpt,zb02.InpFrq FROM dbo.BAP_PersonListData_Standard_History LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListData_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.PersonRecordID LEFT JOIN dbo.ZB02 ON B00 = DmCod LEFT JOIN dbo.A01_Function ON dbo.A01_Function.A00 = dbo.BAP_PersonListData_Standard_History.A00 WHERE ListRecordID = '" + ListRecordID.Replace("'", "''") + "' and isnull(BAP_PersonListData_Standard_History.mctype,'')='' ORDER BY zb02.InpFrq";
            
            DataTable Dt = DataSource.ExecuteQuery(strSql);

            string TempStr="";

            // Each entry is GetDWExpandLevCod("gk3", B00) + "Name:" + the Dmcpt caption + "|#", so
            // two units give two entries, each ending in "|#".
            for (int i = 0; i <Dt.Rows.Count; i++)
            {
                string B00 = Dt.Rows[i]["B00"].ToString();
                string UnitName = Dt.Rows[i]["Dmcpt"].ToString();
                TempStr += UnitInfo.GetDWExpandLevCod("gk3", B00) + "Name:" + UnitName + "|#";
    
            }

            // ToUpper applies to the whole string, so the marker arrives as "NAME:" and the
            // captions are upper-cased too.
            response.Write(TempStr.ToUpper());

            return mapping.FindForward("success");
        }
    }
}
