/*
 * Chooses the column set for the mini grid and hands it to the view together with an add-mode
 * flag. When isHis is empty, the columns come from the posted Cols list or from the default code
 * list. When isHis is set, they come from the column set saved under the posted UserID and
 * SaveDate.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    class CreateColumn : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            BAP_PersonListName_SelfDefining spl_name = new BAP_PersonListName_SelfDefining();
            string Cols = request["Cols"] == null ? "" : request["Cols"];
            string isHis = request["isHis"] == null ? "" : request["isHis"];
            string AddType = "";
            DataTable dt = new DataTable();
           
            if (isHis == "")
            {
                // An empty Cols falls back to the default codes, and that set is marked as a
                // default set.
                if (Cols == "")
                {

                    Cols = spl_name.GetDefaultDmcods();
                    AddType = "default";

                }
                else if (Cols != "" && Cols.Split(',').Length > 1)
                {
                    AddType = "default";
                }
                dt = spl_name.GetColDt4CreateCol2MiniGrid(Cols);
            }
            else
            {

                string his_UserID = request["UserID"] == null ? "" : request["UserID"];
                string his_SaveDate = request["SaveDate"] == null ? "" : request["SaveDate"];
                // A saved history column set is always loaded as a default set.
                AddType = "default";
                dt = spl_name.GetHistoryColumnSet(his_UserID, his_SaveDate);
            }
            
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("AddType", AddType);

            return mapping.FindForward("success");
        }
    }
}
