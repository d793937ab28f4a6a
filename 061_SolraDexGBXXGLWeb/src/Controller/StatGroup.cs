/*
 * Passes only the user's unit-right text to the template as right and forwards to success; no
 * request values are read.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class StatGroup:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 参数
            string right = UserRight.GetUnitRight();
            form.Ctx.Put("right", right);
            #endregion
            return mapping.FindForward("success");
        }
    }
}
