/*
 * Runs the check computation selected by type for the given uid, cid, gid and tid, and reports
 * whether any check failed. The parameters are read from the request, with type upper-cased, and
 * passed to ComUtil.Compute. Its Hashtable result holds ArrayList entries. A non-empty
 * "comExpDesc" list marks the result "failed" and is handed to the view under "ExpDesc".
 */
using System.Web;
using System.Web.UI;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Util;
using System.Collections;
using System.Xml.Xsl;
using System;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// ComputeAction
    /// </summary>
    class ComputeAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Implementation of Action method, which will call the handler managed custom business logic.
        /// </summary>
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string rst = "success";
            string Uid = "";
            string Cid = "";
            string Gid = "";
            string Tid = "";
            string type = "";
            if ((request["uid"] ?? "") != "")
            {
                Uid = request["uid"].ToString();
            }
            if ((request["cid"] ?? "") != "")
            {
                Cid = request["cid"].ToString();
            }
            if ((request["gid"] ?? "") != "")
            {
                Gid = request["gid"].ToString();
            }
            if ((request["tid"] ?? "") != "")
            {
                Tid = request["tid"].ToString();
            }
            if ((request["type"] ?? "") != "")
            {
                // Because of the upper-casing, "c" and "C" select the same computation.
                type = request["type"].ToString().ToUpper();
            }
            ComUtil comUtil = new ComUtil();


            Hashtable hsExpDesc = new Hashtable();
            hsExpDesc = comUtil.Compute(type, Uid, Cid, Gid, Tid);
            ArrayList	comExpDesc1 = (ArrayList)hsExpDesc["comExpDesc"];
            ArrayList	comDfnExpDesc1 = (ArrayList)hsExpDesc["comDfnExpDesc"];
            ArrayList	comDBExpDesc1 = (ArrayList)hsExpDesc["comDBExpDesc"];
            // Only comExpDesc decides the outcome.
            if (comExpDesc1.Count > 0)
            {
                rst = "failed";
            }
            form.Ctx.Put("ExpDesc", comExpDesc1);
            form.Ctx.Put("result", rst);
            // Forwards to "result" whether the check passed or failed.
            return mapping.FindForward("result");
        }


    }
}
