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
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new DataSource();
            }
            return mapping.FindForward("success");
        }
    }
}
