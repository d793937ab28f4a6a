/*
 * Lists dues records for one organisation. The organisation ID is read through WebCommon, echoed
 * back to the view, and used to load the rows shown as 'objects'.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    public class DangfeiListAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strOrgID = WebCommon.GetContextValue(request, form, "fd_A01_AP0101");
            form.Ctx.Put("strOrgID", strOrgID);
            BJXC0401Dao dao = new BJXC0401Dao();
            String csql = "";
            DataTable objt = new BJXC0401Dao().Get_BJXC0411ByOrgId(strOrgID);
            form.Ctx.Put("objects",objt);
            // csql is always passed to the view as an empty string.
            form.Ctx.Put("csql", csql);
            return mapping.FindForward("success");
        }
    }
}
