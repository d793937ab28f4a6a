/*
 * Supplies the report-template tree to the view. Without a gid every template is loaded; with one,
 * only the templates of that group are loaded. The DAO is put into the context so the template can
 * query it while rendering.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    ///	模板树Action
    /// </summary>
    class TemplatesTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public TemplatesTreeAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Gid = "";
            if (request["gid"] != null)
                Gid = request["gid"].ToString();

            Stat_RptTemplatesDAO dao = new Stat_RptTemplatesDAO();

            // An empty gid parameter is handled like a missing one and loads every template.
            if (Gid == "")
            {
                form.Ctx.Put("nodes", dao.GetStat_RptTemplatesTable());
            }
            else
                form.Ctx.Put("nodes", dao.GetStat_RptTemplatesTableByGid(Gid));


            form.Ctx.Put("dao", dao);


            return mapping.FindForward("success");
        }
    }
}
