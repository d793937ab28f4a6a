/*
 * Checks an organisation's full and short names for a clash before saving. It reads the names, the
 * parent id upid, the node id and the organisation id, and puts the string returned by the Organ
 * data class into isChongming. All five parameters must be sent.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class CheckOrganNameAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string isChongming = "";
            string organname = request["organname"].ToString();
            string organnamejian = request["organnamejian"].ToString();
            string upid = request["upid"].ToString();
            string nodeid = request["nodeid"].ToString();
            string organid = request["organid"].ToString();
            // An empty organid means a new organisation, so every existing name under upid counts.
            // Otherwise isExistByNameExceptself leaves the organisation itself out, so saving it
            // with its own names is not reported.
            if (organid == "")
            {
                isChongming = SolraDex.Dyxxgl.Data.Organ.isExistByName(nodeid,organname, organnamejian, upid);
            }
            else
            {
                isChongming = SolraDex.Dyxxgl.Data.Organ.isExistByNameExceptself(nodeid, organname, organnamejian, organid, upid);
            }            
            form.Ctx.Put("isChongming", isChongming);
            return mapping.FindForward("success");
        }
    }
}
