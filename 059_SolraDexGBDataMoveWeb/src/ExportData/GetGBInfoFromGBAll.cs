/*
 * Collects the info set table codes for groups A and B under system id 1011 and passes them, with
 * an empty D list and a new DataSource, to the success view.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Util;
using System.Web.Caching;
using System.Data.SqlClient;
using SolraDex.DataMove.Data;

namespace SolraDex.GBDataMove.Web.ExportData
{
    class GetGBInfoFromGBAll : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tblcodA = "";
            string tblcodB = "";
            string tblcodD = "";

            tblcodA=InfsetDefineDao.GetAllInfsets("A","1011");
            tblcodB=InfsetDefineDao.GetAllInfsets("B","1011");
            // Group D is never queried, so the view always gets an empty D list.
            tblcodD = "";
            form.Ctx.Put("tblcodA", tblcodA);
            form.Ctx.Put("tblcodB", tblcodB);
            form.Ctx.Put("tblcodD", tblcodD);
            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward("success");
        }
    }
}
