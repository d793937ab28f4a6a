/*
 * Opens the person sorting page: it reads pclass and ap0101 through WebCommon.GetContextValue and
 * puts them in the view as nodeid and parentid, the same values PersonOrderDivAction and
 * MoveUpDownAction read; no data is loaded here.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
/// <summary>
/// 信息采集员排序的Action 
/// </summary>
/// 

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class PersozenbeDexction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = WebCommon.GetContextValue(request, form, "pclass");
            string parentid = WebCommon.GetContextValue(request, form, "ap0101");

            form.Ctx.Put("nodeid", nodeid);
            form.Ctx.Put("parentid", parentid);

            return mapping.FindForward("success");
        }
    }
}
