/*
 * Hands a new DataSource object to the view through the form context under "DataSource" and always
 * forwards to the success mapping.
 */
using System;
using SolraDex.ezWeb.Action;
using static SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;

using System.Web;
using SolraDex.DataMoveObbevik.Data;

namespace SolraDex.DataMoveObbevik.Web
{
    class ExportPanel: Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("DataSource", new DataSource());
            return mapping.FindForward("success");

        }
    }

}
