/*
 * Prepares the photo upload page by putting helpers into the context. These are a DataSource
 * instance, today's date as yyyy-MM-dd, the number 0, comma and semicolon char arrays, a
 * ReflectionUtil, a freshly generated GUID string under NewID, the ZHAOPIAN_PATH setting, and the
 * posted personid (empty when absent). It always forwards to success.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Configuration;
using SolraDex.DataMove.Data;
using SolraDex.BAP.Util;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class UploadPicAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("now", DateTime.Now.ToString("yyyy-MM-dd"));
            form.Ctx.Put("int", 0);
            form.Ctx.Put("commer", ",".ToCharArray());
            form.Ctx.Put("spliter", ";".ToCharArray());


            form.Ctx.Put("reflector", new ReflectionUtil());

            // A new GUID is generated on every request, so NewID changes with each page load.
            Guid id = Guid.NewGuid();
            string NewID = id.ToString();
            form.Ctx.Put("NewID", NewID);

            form.Ctx.Put("ZPPath", ConfigurationManager.AppSettings["ZHAOPIAN_PATH"]);

            string strPersonId = request["personid"] ?? "";

            form.Ctx.Put("personid", strPersonId);


            return mapping.FindForward("success");
        }

    }
}
