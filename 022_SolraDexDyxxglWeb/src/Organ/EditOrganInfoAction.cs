/*
 * Prepares the organisation edit page. It makes sure the session holds a DataSource and, when an
 * organid is sent, supplies that organisation's party groups.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;


namespace SolraDex.Dyxxgl.Web.Organ
{
    public class EditOrganInfoAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A new DataSource goes into session slot ds only when none is there. An existing
            // instance is kept.
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new DataSource();
            }
            // the organisation's party groups (D01_PartyGroup_R), for its page
            string organid = request["organid"] ?? "";
            if (organid != "")
            {
                // The id is passed as the @D00 parameter, and groups are sorted by name. Without
                // organid, partyGroups is never put.
                form.Ctx.Put("partyGroups", DataSource.ExecuteQuery("select DGroupID, DGroupName from D01_PartyGroup_R where D00 = @D00 order by DGroupName",
                    System.Data.CommandType.Text, new[] { new SqlParameter("@D00", organid) }));
            }
            return mapping.FindForward("success");
        }
    }
}
