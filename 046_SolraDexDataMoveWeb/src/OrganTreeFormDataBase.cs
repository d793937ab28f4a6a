/*
 * Serves one level of the database organisation tree: for a parentid with its "Local_" prefix
 * removed, it puts the result of D01.GetD01sByParentContainCanHaveNextLevel under Organs, skipping
 * an empty id and the all-zero root GUID.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using NVelocity.Context;

namespace SolraDex.DataMove.Web
{
    public class OrganTreeFormDataBase : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string parentid = request["parentid"] ?? "";
            parentid = parentid.Replace("Local_", "");
            if (parentid == "" || parentid == "00000000-0000-0000-0000-000000000000" || parentid==null)
            {
            }
            else
            {
                form.Ctx.Put("Organs", D01.GetD01sByParentContainCanHaveNextLevel(parentid));
            }
            return mapping.FindForward("success");
        }
    }
}
