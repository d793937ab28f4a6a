/*
 * Loads the display templates for three fixed IDs and puts the list into the context as options,
 * from which the view offers report choices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using System.Web;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.BAP.Util;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.report
{
    class dyReportBrowseAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            BAP_QUERY_DISPLAY_TEMPLATEDAO statdao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            // The IDs are passed as a single pre-quoted, comma-separated string. They are the same
            // three IDs that GetOrganPersonAction maps to num values.
            IList tjzqList = statdao.GetArray("'B5775725-AD96-4954-9136-BF91C710CE32','3F17180F-927D-446D-929E-4FF94541B593','D869BAE3-7A68-40A5-9B3C-655CD4D14497'");
            form.Ctx.Put("options", tjzqList);

            return mapping.FindForward("success");
        }
    }
}
