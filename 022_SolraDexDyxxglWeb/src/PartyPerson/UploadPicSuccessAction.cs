/*
 * Records the outcome of a photo upload. When isSuccess is "true", it sets the person's BJXA0106
 * in A01 to {personid}.jpg; otherwise it clears that field. It then issues the a01 modify obbevik
 * operation for the session's node_id and passes isSuccess to the view.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class UploadPicSuccessAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            String personid = (request["personid"] ?? "").Replace("'", "''");
            // isSuccess must be posted, or ToString throws. Any value other than exactly "true"
            // clears the photo name.
            String isSuccess = request["isSuccess"].ToString();
            String sql;

            if (isSuccess == "true")
            {
                // Example: personid abc stores {abc}.jpg, the same file-name pattern the P4
                // display action looks for under ZHAOPIAN_PATH.
                sql = "Update A01 set BJXA0106='{" + personid + "}.jpg' where A00='" + personid + "'";
            }
            else
            {
                sql = "Update A01 set BJXA0106='' where A00='" + personid + "'";
            }

            DataSource.ExecuteNonQuery(sql);

            // node_id must be in the session, or ToString throws after the update has already run.
            DataSource.obbevikOperation("a01", personid, EnumCommon.HandleTypes.Modify, HttpContext.Current.Session["node_id"].ToString(), "", true);


            form.Ctx.Put("isSuccess", isSuccess);
            return mapping.FindForward("success");
        }




    }
}
