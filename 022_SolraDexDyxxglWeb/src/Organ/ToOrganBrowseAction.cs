/*
 * Entry action for the organization browse page: it sets Session["phrestore"] to 1 only when the
 * session has no value yet, so a value set earlier in the session is kept, then stores the
 * module's system id in the session and forwards to "success".
 */
using System;
using System.Web;
using System.Resources;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
namespace SolraDex.Dyxxgl.Web.Organ
{
    /// <summary>
    /// 获取机构浏览页面Action
    /// </summary>
    class ToOrganBrowseAction : SolraDex.ezWeb.Controller.Action
    {
        public ToOrganBrowseAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if(System.Web.HttpContext.Current.Session["phrestore"]==null)
            {
                System.Web.HttpContext.Current.Session["phrestore"] = 1;
            }
            System.Web.HttpContext.Current.Session["SYSTEM_ID"] = SolraDex.Dyxxgl.Data.DataSource.systemid; // entering the module enters the party system; the rights SQL reads it
            return mapping.FindForward("success");
        }
    }
}
