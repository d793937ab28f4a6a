/*
 * Has no logic of its own: every request goes straight to the success forward, so the mapping
 * alone picks the page shown.
 */
using System;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;

namespace SolraDex.Dyxxgl.Web.Train
{
    class ActiveTrainConditionAction : SolraDex.ezWeb.Controller.Action
    {

        /// <summary>
        /// 执行入口
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");

        }
    }
}
