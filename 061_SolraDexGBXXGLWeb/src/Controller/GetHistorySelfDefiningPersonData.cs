/*
 * Rebuilds a saved history grid. The saved column set supplies the columns in its row order. The
 * saved person data, stored one field per row as FldCod and Value pairs, is folded back into one
 * table row per person. The finished table and the column codes go to the view.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    class GetHistorySelfDefiningPersonData : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListName_SelfDefining shldata = new BAP_PersonListName_SelfDefining();
            string UserID = request["UserID"] == null ? "" : request["UserID"];
            string SaveDate = request["SaveDate"] == null ? "" : request["SaveDate"];


            DataTable dt_HistoryColumn = shldata.GetHistoryColumnSet(UserID, SaveDate);
            int ColCount = dt_HistoryColumn.Rows.Count;
            DataTable dt = new DataTable();

            string Cols = "";
            DataRow row = null;
            for (int j = 0; j < ColCount; j++)
            {
                dt.Columns.Add(dt_HistoryColumn.Rows[j]["Dmcod"].ToString());
                Cols += dt_HistoryColumn.Rows[j]["Dmcod"].ToString() + ",";
            }
            // With no saved columns, Cols stays empty and the split yields one empty string.
            string[] ColsArray = Cols.TrimEnd(',').Split(',');

            DataTable dt_HistoryPersonData = shldata.GetHistoryPersonData(UserID, SaveDate);


            // Every ColCount consecutive data rows make one output row, so the data must arrive
            // grouped per person in blocks of that size. With 3 columns, 7 data rows give 2 rows,
            // and the seventh row is never added.
            int TempIndex = 0;
            row = dt.NewRow();
            for (int i = 0; i < dt_HistoryPersonData.Rows.Count; i++)
            {

                

                string FldCod = dt_HistoryPersonData.Rows[i]["FldCod"].ToString();
                string DataValue = dt_HistoryPersonData.Rows[i]["Value"].ToString();
                // FldCod must name one of the columns added above, because the indexer looks the
                // column up by name.
                row[FldCod] = DataValue;

                if (TempIndex < ColCount - 1)
                {
                    TempIndex++;
                }
                else if (TempIndex == ColCount - 1)
                {
                    // ItemArray copies the values into a new table row before row is replaced for
                    // the next block.
                    dt.Rows.Add(row.ItemArray);
                    row = dt.NewRow();
                    TempIndex=0;
                }


            }



            

            form.Ctx.Put("dt", dt);
            form.Ctx.Put("Cols", ColsArray);
            


            return mapping.FindForward("success");
        }
    }
}
