/*
 * Passes the posted personid, or an empty string when none is posted, to the upload frame view and
 * always forwards to success.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class UploadPicFrameAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strPersonId = request["personid"] ?? "";
            form.Ctx.Put("personid", strPersonId);
            return mapping.FindForward("success");
        }

    }
}
