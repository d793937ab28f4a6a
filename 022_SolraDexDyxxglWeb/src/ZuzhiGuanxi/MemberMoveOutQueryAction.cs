/*
 * Forwards straight to the "success" mapping without reading the request or touching the database.
 * The page it maps to gets no data from this action.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.BAP.Util;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveOutQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
