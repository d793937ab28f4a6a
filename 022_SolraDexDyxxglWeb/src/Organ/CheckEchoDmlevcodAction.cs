/*
 * Checks whether a level code is already taken. It reads dmlevcod and ap0101 from the request and
 * puts isEcho into the page context before forwarding to success.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class CheckEchoDmlevcodAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            bool isEcho = false;
            // ToString is called directly on each parameter, so dmlevcod, ap0101 and nodeid must
            // all be sent or the call throws.
            string dmlevcod = request["dmlevcod"].ToString();
            string dmcod = request["ap0101"].ToString();
            string nodeid = request["nodeid"].ToString();
            // An empty dmlevcod skips the query, and isEcho stays false.
            if (dmlevcod != "")
            {
                // The row whose dmcod equals ap0101 is left out, so an organisation that keeps its
                // own code is not reported as a duplicate.
                DataTable dt = DataSource.ExecuteQuery("select dmlevcod from partymana where dmlevcod='"+dmlevcod.Replace("'", "''")+"' and dmcod <>'"+dmcod.Replace("'", "''")+"'");
                if (dt.Rows.Count > 0)
                {
                    isEcho = true;
                }
            }
            form.Ctx.Put("isEcho", isEcho);
            return mapping.FindForward("success");
        }
    }
}
