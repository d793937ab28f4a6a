/*
 * Chooses the forward by deployment mode: "successOnline" when Common.VersinInfo reports the
 * online version, "successOffline" for the offline version, and "success" otherwise. Online is
 * tested first, so it wins if both flags are true.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Controller;
using SolraDex.Report.Data;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi.zzgxIn
{
    class MemberMoveInHeadAction: Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if (Common.VersinInfo.IsOnlineVersion)
            {
                return mapping.FindForward("successOnline");
            }
            else if (Common.VersinInfo.IsOfflineVersion)
            {
                return mapping.FindForward("successOffline");
            }
            return mapping.FindForward("success");
        }
    }
  
}
