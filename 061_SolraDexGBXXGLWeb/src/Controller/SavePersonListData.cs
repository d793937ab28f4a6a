/*
 * Saves edited self-defined person list rows. BAP_PersonListData_SelfDefining turns the posted
 * JSON and the list of present columns into SQL statements, which run as one batch. If anything
 * throws, result is set to failed and the action forwards to failed.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    class SavePersonListData : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string listData = request["listData"] == null ? "" : request["listData"];
            // The trailing comma is removed so the split yields no empty column name. ExistColumns
            // must be posted, because it is read without a null check outside the try.
            string ExistColumns = request["ExistColumns"].ToString().TrimEnd(',');
            SelfDefiningPersonList.BAP_PersonListData_SelfDefining spl = new SelfDefiningPersonList.BAP_PersonListData_SelfDefining();
            string[] ExistColumnsArray = ExistColumns.Split(',');
            try
            {
                DataSource.ExecuteNonQueryLst(spl.GetSqlList(listData, ExistColumnsArray));
            }
            catch
            { 
                form.Ctx.Put("result", "failed");
                return mapping.FindForward("failed");
            }
            
            
            return mapping.FindForward("success");
        }
    }
}
