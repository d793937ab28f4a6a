/*
 * Prepares the unit-editing view by ensuring a session DataSource under "ds", exposing the utype
 * request value to the template as utype, and choosing the forward from type.
 */
using System;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System.Web;

using SolraDex.ezWeb.Util;
using SolraDex.Stat.Web.Model;
using System.Data.OleDb;


using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.Stat.Web.XinxiCheck
{
    class ToEditUnitInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute( System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping )
        {
            string type = request["type"];
            //获取当前session的ds，session为空则创建
            if (HttpContext.Current.Session["ds"] == null)
            {
                // Created once per session and reused afterward. An existing entry is never
                // replaced here.
                HttpContext.Current.Session["ds"] = new DataSource();
            }

            // utype is passed through unchanged, so a missing parameter reaches the template as
            // null.
            string utype = request["utype"];
            form.Ctx.Put("utype", utype);            
            // Only the exact, case-sensitive value "gb" selects the "gb" forward. Any other value,
            // or a missing type, falls through to "dy".
            if (type == "gb")
            {
                return mapping.FindForward( "gb" );
            }
            else
            {
                return mapping.FindForward( "dy" );

            }

        }
    }
}
