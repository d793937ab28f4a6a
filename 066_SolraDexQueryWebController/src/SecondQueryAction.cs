/*
 * Passes a query's SQL string and XML description from the form or request on to the view named by
 * "forward". It supplies defaults for the forward name and for the isWinOpen flag.
 */
using SolraDex.ezWeb.Action;
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web;

using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class SecondQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public SecondQueryAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获取参数值
            string resultxml = QueryWebCommon.GetContextValue(form, request, "resultxml");
            string sqlstr = QueryWebCommon.GetContextValue(form, request, "SqlString");
            string isWinOpen = QueryWebCommon.GetContextValue(form, request, "isWinOpen");

            string sys_id = HttpContext.Current.Session["System_ID"] + "";
            string forward=QueryWebCommon.GetContextValue(form, request, "forward");
            if (forward == "")
            {
                // When no forward is given, a session System_ID of "2000" selects a dedicated
                // forward. Any other system gets "success".
                if (sys_id == "2000")
                {
                    forward = "SecondQuery_1CB07401-6F33-4EF5-BFA7-DD06D357200E";
                }
                else
                {
                    forward = "success";
                }
            }

            if (isWinOpen == "")
            {
                // A missing isWinOpen becomes "0".
                isWinOpen = "0";
            }

            // The keys change on the way: SqlString is stored as "resultsql" and resultxml as
            // "SqlXml".
            form.Ctx.Put("resultsql", sqlstr);
            form.Ctx.Put("SqlXml", resultxml);
            form.Ctx.Put("isWinOpen", isWinOpen);                

            return mapping.FindForward(forward);
        }
    }
}
